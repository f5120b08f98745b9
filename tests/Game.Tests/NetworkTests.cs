// Network tests: LSHandler and the AL framework against the game server stand-in
// (stubs/GameServer) on loopback, at the port of the setting "serverPort". Frames are run with
// Engine.Step / Engine.RunUntil; GlobalManager forwards each frame to Global.Update, which applies
// the replies and pushes.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[Collection("Network")]
public class NetworkTests : IDisposable
{
	readonly GameServer.Server _server;
	bool _serverStopped;

	public NetworkTests()
	{
		Engine.Reset();
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "network-tests-" + Guid.NewGuid().ToString("N"));
		SystemInfo.deviceUniqueIdentifier = "device-0001";
		_server = GameServer.Server.Start((int)Global.cfg.GetNumber("serverPort", 0));
		new GameObject("GlobalManager").AddComponent<GlobalManager>();
	}

	public void Dispose()
	{
		LSHandler.Inst.Logout();
		if (!_serverStopped)
			_server.Stop();
		Engine.Reset();
	}

	// Sends through the callback-taking call and runs frames until the callback has run.
	static object Wait(Action<Action<object>> send)
	{
		object result = "no reply";
		bool done = false;
		send((r) => { result = r; done = true; });
		Assert.True(Engine.RunUntil(() => done, 300), "no reply within 300 frames");
		return result;
	}

	static string AccountFile { get { return AL.PersistentStore.GetPath("private.json"); } }

	// Router, seed and resource index (Global.InitResourceData), then a new account.
	void RouteAndSignup(string name)
	{
		object serverURL = Wait((cb) => AL.HTTPGateway.Inst.Request("sing-router", Util.mkargs("init"), cb));
		Assert.StartsWith("http://127.0.0.1:", (string)serverURL);
		SingRouterHandler.Inst.serverURL = (string)serverURL;

		bool indexed = false;
		Global.Inst.InitResourceData(() => { indexed = true; }, () => { }, false);
		Assert.True(Engine.RunUntil(() => indexed, 300));
		Assert.Equal(Global.LoadState.ResourceManager, Global.Inst.loadState);
		Assert.StartsWith("http://127.0.0.1:", LSHandler.Inst.resourceURL);

		Assert.Null(Wait((cb) => LSHandler.Inst.doSignup(name, Util.ToSHA1("seed of " + name), name + "@example.com", cb)));
	}

	[Fact]
	public void SignupLoginJoinAndAScreenRequest()
	{
		RouteAndSignup("tester");

		// The account file is written (ALE-encoded, not plain JSON) and read back.
		Assert.True(File.Exists(AccountFile));
		Assert.NotEqual((byte)'{', File.ReadAllBytes(AccountFile)[0]);
		Assert.True(LSHandler.Inst.LoadAccount());
		Assert.False(LSHandler.Inst.isNeedSignup);

		// A new device: login on it sets the device through join (deviceSet).
		SystemInfo.deviceUniqueIdentifier = "device-0002";
		new GameObject("LoginManager").AddComponent<LoginManager>();
		bool loggedIn = false;
		LoginManager.Inst.Login(() => { loggedIn = true; });
		Assert.True(Engine.RunUntil(() => loggedIn, 300));
		Assert.True(LoginManager.Inst.isLogin);
		Assert.Equal(Global.LoadState.OK, Global.Inst.loadState);
		Assert.True(LSHandler.Inst.version.isAbleVersion);
		Assert.Equal("tester", LSHandler.Inst.user.sName);
		Assert.Equal(1, LSHandler.Inst.user.iLV);
		Assert.True(Engine.RunUntil(() => LSHandler.Inst.user.sUID == "device-0002", 30));

		// The settings screen's language change: the pushed user record changes what the client holds.
		int updates = 0;
		LSHandler.Inst.users.OnUpdated += (id, user) => { updates++; };
		Assert.Null(Wait((cb) => LSHandler.Inst.doLanguageSet("ko", cb)));
		Assert.Equal("ko", LSHandler.Inst.user.sLanguage);
		Assert.Equal(1, updates);

		// Logging in again with the uid and passcode saves the account again and reads back.
		long uid = LSHandler.ConvertUIDUser(LSHandler.Inst.signUpUID);
		Assert.Equal(uid, LSHandler.Inst.user.uidUser);
		Assert.Null(Wait((cb) => LSHandler.Inst.doLogin(cb)));
		Assert.True(LSHandler.Inst.LoadAccount());
		Assert.Equal(LSHandler.ConvertUIDUser(uid), LSHandler.Inst.signUpUID);
	}

	[Fact]
	public void WrongPasswordEndsInTheLoginError()
	{
		RouteAndSignup("wrong");
		long uid = LSHandler.ConvertUIDUser(LSHandler.Inst.signUpUID);
		byte[] saved = File.ReadAllBytes(AccountFile);

		object err = Wait((cb) => LSHandler.Inst.doLogin(uid, Util.ToSHA1("not the passcode"), cb));

		Assert.Equal("AUTH_INVALID", err);
		Assert.Equal(Global.LoadState.Login, Global.Inst.loadState);
		Assert.Equal(saved, File.ReadAllBytes(AccountFile));
		// With no session the screens' requests end in the network error text at once.
		Assert.Equal(DatatableManager.GetUIText(UIText.LOGIN_ALERT_NETWORKERROR2), Wait((cb) => LSHandler.Inst.doLanguageSet("ko", cb)));
	}

	[Fact]
	public void ServerThatDoesNotAnswerEndsInTheNetworkError()
	{
		RouteAndSignup("offline");
		Assert.Null(Wait((cb) => LSHandler.Inst.doLogin(cb)));
		Assert.Null(Wait((cb) => LSHandler.Inst.doJoin(cb)));
		int disconnected = 0;
		Global.Inst.evtNetworkDisconnected += () => { disconnected++; };

		_server.Stop();
		_serverStopped = true;

		// The session channel: the request gets the network error text and the channel closes.
		Assert.Equal(DatatableManager.GetUIText(UIText.LOGIN_ALERT_NETWORKERROR2), Wait((cb) => LSHandler.Inst.doLanguageSet("en", cb)));
		Assert.Equal(1, disconnected);
		// The session-less channel: NETWORK_ERROR reaches the caller, and the watchdog sends nothing more.
		Assert.Equal("NETWORK_ERROR", Wait((cb) => LSHandler.Inst.doVersion(cb)));
		Assert.Equal("NETWORK_ERROR", Wait((cb) => LSHandler.Inst.doLogin(cb)));
		for (int i = 0; i < 400; i++)
			Engine.Step();
		Assert.Equal(1, disconnected);
	}

	[Fact]
	public void StartPathRaisesGlobalInitialized()
	{
		bool initialized = false;
		Global.Inst.evtGlobalInitialized += () => { initialized = true; };
		Global.Inst.InitFirstResourceData();
		Assert.True(Engine.RunUntil(() => initialized, 1200));
		Assert.True(Datatable.Inst.isLoaded);
		Assert.StartsWith("http://127.0.0.1:", SingRouterHandler.Inst.serverURL);
	}
}
