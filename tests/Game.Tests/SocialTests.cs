// Friends, messages, mate and election jobs, from Home through the screens' own handlers. Other
// players are further accounts on the server stand-in, made and played by Peer: a small client
// session of the test that speaks the server's HTTP protocol (signup, login, join, commands).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using UnityEngine;
using Xunit;

[Collection("Game")]
public class SocialTests
{
	// Another player: a session of its own on the server stand-in.
	class Peer
	{
		static readonly HttpClient Http = new HttpClient();
		static int _count;

		public readonly long uid;
		public readonly string name;
		readonly string _ch;

		public Peer()
		{
			name = "Peer" + (++_count);
			string pw = "pass of " + name;
			uid = Event(Post("se", null, "signup", "peer-device", pw, name, name + "@example.com"), "evtSignup")[1].GetInt64();
			JsonElement[] login = Event(Post("se", null, "login", uid, pw, "peer-device", 1000), "evtLogin");
			_ch = Post("ch", null).GetProperty("result").GetString();
			Post("ch", _ch, "uid", uid);
			Send("join", login[2].GetString(), "google", "peer-device", 0);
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

	static long TesterUid { get { return LSHandler.Inst.user.uidUser; } }

	// Tester comes back to the game: its client joins its session again, as at start (LSHandler.doJoin
	// after login), and so gets what other players sent it meanwhile.
	static void Rejoin()
	{
		object result = "no reply";
		LSHandler.Inst.doJoin((r) => { result = r; });
		GameFixture.Until(() => result as string != "no reply");
		Assert.Null(result);
		Global.Inst.loadState = Global.LoadState.OK;
	}

	static void Back()
	{
		SceneManager.Inst.BackSceneAsync();
		GameFixture.WaitFor("Home");
	}

	static T Open<T>(int homeSubMenu, string scene) where T : SceneLogic
	{
		User.Press(GameFixture.Screen<HomeSceneLogic>(), "TouchHomeSubMenuButton", User.Button(homeSubMenu));
		GameFixture.WaitFor(scene);
		return GameFixture.Screen<T>();
	}

	const int FriendMenu = 3, MateMenu = 7;

	[Fact]
	public void FriendMainCountsRequestsAndNewMessages()
	{
		var peer = new Peer();
		Assert.Null(peer.Send("friendRequest", TesterUid));
		Assert.Null(peer.Send("sendMsg", TesterUid, "hello from " + peer.name));
		Rejoin();

		FriendMainLogic main = Open<FriendMainLogic>(FriendMenu, "FriendMain");
		GameFixture.Until(() => User.Field<UIView>(main, "requestedFriendCountView").gameObject.activeSelf);
		Assert.Equal(LSHandler.Inst.CountOfRequestedFriend().ToString(), User.Field<UIImageLabel>(main, "requestedFriendCountImageLabel").text);
		Assert.True(User.Field<UIView>(main, "receiveMessageCountView").gameObject.activeSelf);
		Assert.Equal(LSUIHandler.Inst.messageData.countOfNewMessage.ToString(), User.Field<UIImageLabel>(main, "receiveMessageCountImageLabel").text);
		Assert.Contains(LSHandler.Inst.friends.Values, f => f.uidFriend == peer.uid && f.iTrust == 0);
		Assert.Contains(LSHandler.Inst.messages.Values, m => m.uidSender == peer.uid);

		User.Press(main, "TouchBackButton", (UIButton)null);
		GameFixture.WaitFor("Home");
	}
}
