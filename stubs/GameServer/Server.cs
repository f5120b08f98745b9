// Stand-in for the game server, its router ("sing-router") and its resource host: an HTTP server
// on 127.0.0.1 at the port its host gives, speaking the protocol of the client's AL.WebClient,
// AL.WSClient and AL.HTTPGateway (JSON over HTTP POST):
//   POST /sing-router, /se (no session), /ch (session channels)
//     request {"args": [command, args...]} (+ "ch": channel id on /ch; no "ch" opens a channel)
//     reply   {"error": code or null, "result": value, "events": [[evtName, args...], ...]}
//   GET /res/<id>  a resource object (the resource index has the id "index")
// It keeps accounts and their records in memory (and, when its host names a file, in that file,
// so that a later start finds them), applies what a request plainly asks and pushes
// the changed records through the client's evtXxx handlers; it decides no game rules. Commands
// are the methods of Commands.cs, one per command (Router_x, Se_x, Ch_x for the three paths);
// an unknown command answers UNKNOWN_COMMAND.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

namespace GameServer
{
	public partial class Server
	{
		readonly HttpListener _listener = new HttpListener();
		readonly object _lock = new object();
		readonly string _base;
		string _file;

		readonly Dictionary<long, Account> _accounts = new Dictionary<long, Account>();
		readonly Dictionary<string, Channel> _channels = new Dictionary<string, Channel>();
		long _lastUid;
		long _lastChannel;
		long _lastToken;

		// Channel commands that run before the channel has joined an account.
		static readonly HashSet<string> BeforeJoin = new HashSet<string> { "uid", "syncTime", "join" };

		Server(int port)
		{
			_base = "http://127.0.0.1:" + port + "/";
			_listener.Prefixes.Add(_base);
		}

		public static Server Start(int port, string file = null)
		{
			var server = new Server(port);
			server._file = file;
			if (file != null && File.Exists(file))
				server.Load((IDictionary)Json.Parse(File.ReadAllText(file)));
			server._listener.Start();
			Task.Run(server.Listen);
			return server;
		}

		public void Stop()
		{
			_listener.Stop();
			_listener.Close();
		}

		void Load(IDictionary saved)
		{
			_lastUid = (long)saved["lastUid"];
			foreach (IDictionary a in (IList)saved["accounts"])
			{
				var account = new Account { uid = (long)a["uid"], pw = (string)a["pw"], user = (Dictionary<string, object>)a["user"] };
				foreach (DictionaryEntry r in (IDictionary)a["records"])
					account.records[(string)r.Key] = (Dictionary<string, object>)r.Value;
				_accounts[account.uid] = account;
			}
		}

		void Save()
		{
			var accounts = new List<object>();
			foreach (Account a in _accounts.Values)
				accounts.Add(new Dictionary<string, object> { { "uid", a.uid }, { "pw", a.pw }, { "user", a.user }, { "records", a.records } });
			File.WriteAllText(_file, Json.Write(new Dictionary<string, object> { { "lastUid", _lastUid }, { "accounts", accounts } }));
		}

		static long Now { get { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); } }

		async Task Listen()
		{
			while (_listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = await _listener.GetContextAsync();
				}
				catch (Exception)
				{
					return;
				}
				_ = Task.Run(() => Handle(context));
			}
		}

		void Handle(HttpListenerContext context)
		{
			int status = 200;
			byte[] body;
			try
			{
				string path = context.Request.Url.AbsolutePath.Trim('/');
				if (context.Request.HttpMethod == "GET" && path.StartsWith("res/"))
				{
					body = Resource(path.Substring(4));
					if (body == null)
						status = 404;
				}
				else
				{
					string text;
					using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
						text = reader.ReadToEnd();
					IDictionary reply;
					lock (_lock)
					{
						reply = Answer(path, Json.Parse(text) as IDictionary);
						if (_file != null)
							Save();
					}
					body = Encoding.UTF8.GetBytes(Json.Write(reply));
					context.Response.ContentType = "application/json";
				}
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("GameServer: " + e);
				status = 500;
				body = new byte[0];
			}
			try
			{
				context.Response.StatusCode = status;
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
			catch (Exception)
			{
			}
		}

		IDictionary Answer(string path, IDictionary request)
		{
			var call = new Call(request["args"] as IList ?? new List<object>());
			string prefix;
			switch (path)
			{
				case "sing-router": prefix = "Router_"; break;
				case "se": prefix = "Se_"; break;
				case "ch":
					prefix = "Ch_";
					if (!request.Contains("ch"))
					{
						var opened = new Channel { id = "ch" + (++_lastChannel) };
						_channels[opened.id] = opened;
						call.result = opened.id;
						return call.Reply(null);
					}
					Channel channel;
					if (!_channels.TryGetValue(request["ch"] as string ?? string.Empty, out channel))
						return call.Reply("NETWORK_CLOSE");
					call.channel = channel;
					call.account = channel.account;
					break;
				default: return call.Reply("UNKNOWN_COMMAND");
			}

			string command = call.args.Count > 0 ? call.args[0] as string : null;
			MethodInfo method = command == null ? null : GetType().GetMethod(prefix + command, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(Call) }, null);
			if (method == null)
				return call.Reply("UNKNOWN_COMMAND");
			if (prefix == "Ch_" && call.account == null && !BeforeJoin.Contains(command))
				return call.Reply("USER_INVALID");
			return call.Reply((string)method.Invoke(this, new object[] { call }));
		}
	}
}
