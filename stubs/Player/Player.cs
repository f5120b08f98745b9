// The Unity player's part of the start, shared by Program and the tests: the scene builder that
// stands in for the scene files (a scene named N is a root object with the project's Scene and the
// SceneLogic class that serves N) and the first scene's objects. Classes are found by name, as the
// player finds a scene's scripts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Player
{
	static readonly Assembly Game = Assembly.Load("Game");

	/// <summary>Scenes whose logic class is not named after them.</summary>
	static readonly Dictionary<string, string> LogicNames = new Dictionary<string, string>();

	static Type Find(string name) { return Game.GetType(name); }

	public static void Start()
	{
		Engine.SceneBuilder = BuildScene;
		Engine.LoadNow("CI", false);
	}

	// The first scene also holds the GameManager object; its manager prefabs are placeholders
	// by the engine's convention (a field "_globalManagerPrefab" is a prefab with GlobalManager).
	static void BuildFirstScene()
	{
		Type gm = Find("GameManager");
		if (gm == null) { Debug.LogWarning("GameManager is not in the build yet"); return; }
		Engine.FinishPlaceholder(Engine.NewPlaceholder("GameManager", null, gm), true);
	}

	public static Type LogicType(string scene)
	{
		if (LogicNames.TryGetValue(scene, out string name)) return Find(name);
		return Find(scene + "Logic") ?? Find(scene + "SceneLogic");
	}

	static void BuildScene(string name)
	{
		if (name == "CI") BuildFirstScene();
		Type sceneType = Find("Scene");
		Type logic = LogicType(name);
		if (sceneType == null || logic == null)
		{
			Debug.LogWarning("scene " + name + " cannot be built: " + (sceneType == null ? "Scene" : "its logic") + " is not in the build");
			return;
		}
		GameObject root = Engine.NewPlaceholder(name, null, sceneType, logic);
		sceneType.GetField("sceneLogic").SetValue(root.GetComponent(sceneType), root.GetComponent(logic));
		Engine.FinishPlaceholder(root, true);
	}

	public static string CurrentSceneName()
	{
		Type sm = Find("SceneManager");
		object inst = sm?.GetProperty("Inst")?.GetValue(null);
		return inst == null ? UnityEngine.SceneManagement.SceneManager.GetActiveScene().name : (string)sm.GetProperty("currentSceneName").GetValue(inst);
	}

	public static void LoadScene(string name)
	{
		Type sm = Find("SceneManager");
		object inst = sm?.GetProperty("Inst")?.GetValue(null);
		if (inst == null) Engine.LoadNow(name, false);
		else sm.GetMethod("LoadSceneAsync", new[] { typeof(string) }).Invoke(inst, new object[] { name });
	}
}
