// The program started once for the job tests, as a new user would start it: the game server
// stand-in on loopback, the first scene, terms, sign-up, the prologue and the main tutorial, up
// to Home. Each job test then walks from Home to its screen through the screens' own handlers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("GameFirst", "Game.Tests")]

public class GameFixture : IDisposable
{
	public readonly GameServer.Server Server;

	public GameFixture()
	{
		Server = StartDevice();
		Assert.True(Engine.RunUntil(() => { User.NewUser("Tester"); return Player.CurrentSceneName() == "Home" && LSHandler.Inst.IsTutorialComplete(); }, 6000), "start-up did not reach Home with the main tutorial over");
	}

	public void Dispose()
	{
		Server.Stop();
		Engine.Reset();
	}

	/// <summary>The program started on a device with an empty data folder, the server stand-in on loopback.</summary>
	public static GameServer.Server StartDevice()
	{
		Engine.Reset();
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		GameServer.Server server = GameServer.Server.Start((int)Global.cfg.GetNumber("serverPort", 0));
		server.StoreKey = NativeInAppBilling.PublicKey;
		Player.Start();
		return server;
	}

	/// <summary>
	/// Runs frames until the screen of that name is shown and open; a tutorial tip it opens with is
	/// read (tapped), as a user does.
	/// </summary>
	public static void WaitFor(string scene, int frames = 600)
	{
		Assert.True(Engine.RunUntil(() => Player.CurrentSceneName() == scene, frames), "not at " + scene + " but " + Player.CurrentSceneName());
		Engine.RunUntil(() => !User.Busy(), frames);
		User.ReadTips();
	}

	/// <summary>
	/// Text typed on the keyboard that the screen's tap opens; a frame later the screen shows it,
	/// and the keyboard's Done closes it.
	/// </summary>
	public static void Type(Component screen, string tapHandler, string text)
	{
		User.Type(screen, tapHandler, text);
		Engine.RunUntil(() => false, 1);
		User.Done(screen);
		Engine.RunUntil(() => false, 1);
	}

	/// <summary>The logic of the screen shown now.</summary>
	public static T Screen<T>() where T : SceneLogic { return Assert.IsType<T>(User.Screen); }

	// What the server pushes of its own accord (an operators' publish) reaches the client as a
	// reply on its channel does: the project's own channel code applies it.
	class Channel : AL.MsgContext
	{
		public Channel() : base(null, LSHandler.Inst) { }

		public void Deliver(string reply) { Apply((System.Collections.IDictionary)AL.Util.JsonDecode(reply)); }
	}

	public static void Deliver(string pushed) { new Channel().Deliver(pushed); }

	/// <summary>Sends through a callback-taking request and runs frames until its answer.</summary>
	public static object Wait(Action<Action<object>> send)
	{
		object result = "no reply";
		bool done = false;
		send(r => { result = r; done = true; });
		Until(() => done);
		return result;
	}

	static string _lastException;

	static GameFixture()
	{
		Debug.Logged += (type, text) => { if (type == LogType.Exception) _lastException = text; };
	}

	/// <summary>No script has logged an exception since the count was taken (Engine.ExceptionCount).</summary>
	public static void NoExceptionSince(int count)
	{
		Assert.True(Engine.ExceptionCount == count, (Engine.ExceptionCount - count) + " exception(s) logged, the last: " + _lastException);
	}

	/// <summary>Runs frames until the view shows, its show animation over.</summary>
	public static void UntilShown(UIView view)
	{
		Until(() => view.gameObject.activeInHierarchy && !view.isAnimationPlaying);
	}

	/// <summary>Runs frames until the condition holds.</summary>
	public static void Until(Func<bool> condition, int frames = 300)
	{
		Assert.True(Engine.RunUntil(condition, frames), "condition not met within " + frames + " frames");
	}
}

[CollectionDefinition("Game")]
public class GameCollection : ICollectionFixture<GameFixture> { }

// The game's own singletons live as long as the process: the started program's tests run first,
// before the tests that drive LSHandler by hand.
public class GameFirst : ITestCollectionOrderer
{
	public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections)
	{
		return collections.OrderBy(c => c.DisplayName.EndsWith("Game") ? 0 : 1).ThenBy(c => c.DisplayName);
	}
}
