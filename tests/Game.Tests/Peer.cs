// Another player: an account signed up over the server stand-in's HTTP protocol, with a session
// of its own, as a client's (signup, login, join, commands).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using Xunit;

class Peer
{
	static readonly HttpClient Http = new HttpClient();
	static int _count;

	public readonly long uid;
	public readonly string name;
	readonly string _ch;
	readonly string _token;

	public Peer()
	{
		name = "Peer" + (++_count);
		string pw = "pass of " + name;
		uid = Event(Post("se", null, "signup", "peer-device", pw, name, name + "@example.com"), "evtSignup")[1].GetInt64();
		JsonElement[] login = Event(Post("se", null, "login", uid, pw, "peer-device", 1000), "evtLogin");
		_ch = Post("ch", null).GetProperty("result").GetString();
		Post("ch", _ch, "uid", uid);
		_token = login[2].GetString();
		Join();
	}

	/// <summary>Joins the session again; the records the server pushes, by event name.</summary>
	public Dictionary<string, JsonElement> Join()
	{
		return Post("ch", _ch, "join", _token, "google", "peer-device", 0).GetProperty("events").EnumerateArray().ToDictionary(e => e[0].GetString(), e => e[1]);
	}

	/// <summary>The UID players see (user.clientUidUser).</summary>
	public long clientUid { get { return LSHandler.ConvertUIDUser(uid); } }

	/// <summary>Sends a command on the peer's session; its error code (null on success).</summary>
	public string Send(params object[] args)
	{
		JsonElement error = Post("ch", _ch, args).GetProperty("error");
		return error.ValueKind == JsonValueKind.Null ? null : error.GetString();
	}

	static JsonElement Post(string path, string ch, params object[] args)
	{
		var body = new Dictionary<string, object>();
		if (ch != null) body["ch"] = ch;
		if (path != "ch" || ch != null) body["args"] = args;
		string url = Global.cfg.GetString("gatewayURL", null) + path;
		using (var content = new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json"))
			return JsonDocument.Parse(Http.PostAsync(url, content).Result.Content.ReadAsStringAsync().Result).RootElement.Clone();
	}

	static JsonElement[] Event(JsonElement reply, string name)
	{
		foreach (JsonElement e in reply.GetProperty("events").EnumerateArray())
			if (e[0].GetString() == name) return e.EnumerateArray().ToArray();
		throw new InvalidOperationException("no " + name + " in " + reply);
	}
}
