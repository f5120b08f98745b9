// The start: does the Unity player's part and no more. It points the client's settings at this
// machine, creates the first scene's objects (the GameManager object with its manager prefabs,
// then the first scene, CI) and runs frames, printing the Debug log.
//   --frames N     run N frames, then exit 0 (default 900)
//   --scene NAME   after start-up (Home reached), load NAME through the project's SceneManager
//   --dump         at the end, print the active objects' hierarchy with each component's text
//   --data DIR     the persistent data folder (default: data/ beside the program)
//   --user NAME    play a new user: agree to the terms and sign up with that nickname
using System;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		int frames = 900;
		string scene = null;
		bool dump = false;
		string user = null;
		for (int i = 0; i < args.Length; i++)
		{
			switch (args[i])
			{
				case "--frames": frames = int.Parse(args[++i]); break;
				case "--scene": scene = args[++i]; break;
				case "--dump": dump = true; break;
				case "--user": user = args[++i]; break;
				case "--data": Application.persistentDataPath = args[++i]; break;
				default:
					Console.Error.WriteLine("unknown option " + args[i]);
					return 2;
			}
		}
		// The game server stand-in, at the port the client's settings name (config/config.json).
		// It keeps its accounts in the data folder too, so that a later start finds them.
		GameServer.Server server = GameServer.Server.Start((int)Global.cfg.GetNumber("serverPort", 0), System.IO.Path.Combine(Application.persistentDataPath, "server.json"));
		// The store's public key, which checks the receipts it signs (as the store's console gives it).
		server.StoreKey = NativeInAppBilling.PublicKey;
		Player.Start();
		bool sceneAsked = false;
		for (int i = 0; i < frames; i++)
		{
			Engine.Step();
			if (user != null) User.NewUser(user);
			if (scene != null && !sceneAsked && Player.CurrentSceneName() == "Home")
			{
				sceneAsked = true;
				Player.LoadScene(scene);
			}
		}
		if (dump) Console.Write(Engine.Dump());
		Console.WriteLine("placeholders: " + Engine.PlaceholderCount);
		Console.WriteLine("frames run: " + frames + ", scene: " + Player.CurrentSceneName()
			+ (LoginManager.Inst != null && LoginManager.Inst.isLogin ? ", user: " + LSHandler.Inst.user.sName + ", level " + LSHandler.Inst.user.iLV : ""));
		server.Stop();
		return 0;
	}
}
