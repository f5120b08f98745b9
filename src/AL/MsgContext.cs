/*
 * A message channel to the game server: JSON over HTTP POST. A request body is
 * {"args": [command, args...]} (plus "ch", the channel id, on a WSClient); the reply is
 * {"error": code or null, "result": value, "events": [[name, args...], ...]}. Each event is a push
 * the handler applies: its method of that name is called with those arguments. Messages leave one
 * after another; each reply is applied on the main thread in the next frame (Global.Update), in
 * the order the messages were sent, events first and then the callback with the error code. A
 * server that cannot be reached or does not answer in time gives the context's failCode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace AL
{
	public class MsgContext
	{
		static readonly HttpClient _http = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

		protected string _url;
		protected object _handler;
		protected bool _closed;
		protected string failCode = "NETWORK_ERROR";

		Task<string> _last = Task.FromResult<string>(null);

		public MsgContext(string url, object handler)
		{
			_url = url;
			_handler = handler;
		}

		public virtual void Request(object[] args, Action<object> cb)
		{
			var body = new Dictionary<string, object>();
			body["args"] = args;
			Send(_url, body, (reply) =>
			{
				object err = Apply(reply);
				if (cb != null)
					cb(err);
			});
		}

		public virtual void Notify(object[] args)
		{
			Request(args, null);
		}

		public virtual void Close()
		{
			_closed = true;
		}

		// The reply comes back as null when there was none.
		protected void Send(string url, IDictionary body, Action<IDictionary> reply)
		{
			if (_closed || string.IsNullOrEmpty(url))
			{
				Global.Inst.PushTask(() => reply(null));
				return;
			}
			string json = Util.JsonEncode2(body);
			Task<string> post = _last.ContinueWith(_ => Post(url, json), TaskScheduler.Default);
			_last = post;
			Global.Inst.PushTask(() => reply(Util.JsonDecode(post.Result) as IDictionary));
		}

		static string Post(string url, string json)
		{
			try
			{
				var message = new HttpRequestMessage(HttpMethod.Post, url);
				message.Content = new StringContent(json, Encoding.UTF8, "application/json");
				using (HttpResponseMessage response = _http.Send(message))
				{
					if (!response.IsSuccessStatusCode)
						return null;
					return response.Content.ReadAsStringAsync().Result;
				}
			}
			catch (Exception)
			{
				return null;
			}
		}

		// Calls the handler's event methods that the reply carries and returns its error code.
		protected object Apply(IDictionary reply)
		{
			if (reply == null)
				return failCode;
			IList events = reply["events"] as IList;
			if (events != null && _handler != null)
			{
				foreach (IList e in events)
					Dispatch((string)e[0], e.Cast<object>().Skip(1).ToArray());
			}
			return reply["error"];
		}

		void Dispatch(string name, object[] args)
		{
			MethodInfo[] methods = _handler.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
				.Where(m => m.Name == name && m.GetParameters().Length == args.Length).ToArray();
			if (methods.Length == 0)
			{
				Debug.LogWarning(Logger.Write("no handler for", name, args.Length));
				return;
			}
			MethodInfo method = methods.FirstOrDefault(m => Fits(m.GetParameters(), args)) ?? methods[0];
			ParameterInfo[] ps = method.GetParameters();
			try
			{
				object[] values = new object[args.Length];
				for (int i = 0; i < args.Length; i++)
					values[i] = Util.CastValue(ps[i].ParameterType, args[i]);
				method.Invoke(_handler, values);
			}
			catch (Exception e)
			{
				Debug.LogException(e is TargetInvocationException ? e.InnerException : e);
			}
		}

		static bool Fits(ParameterInfo[] ps, object[] args)
		{
			for (int i = 0; i < ps.Length; i++)
			{
				Type type = ps[i].ParameterType;
				object arg = args[i];
				if (arg == null || type == typeof(object) || type.IsInstanceOfType(arg))
					continue;
				if ((arg is long || arg is double) && type.IsPrimitive && type != typeof(bool) && type != typeof(char))
					continue;
				return false;
			}
			return true;
		}
	}
}
