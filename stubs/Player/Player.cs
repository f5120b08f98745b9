// The Unity player's part of the start, shared by Program and the tests: the scene builder that
// stands in for the scene files (a scene named N is a root object with the project's Scene and the
// SceneLogic class that serves N) and the first scene's objects. Classes are found by name, as the
// player finds a scene's scripts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static partial class Player
{
	static readonly Assembly Game = Assembly.Load("Game");

	static Type Find(string name) { return Game.GetType(name); }

	// What the scene files would say where the conventions cannot tell, one table an area
	// (Tables.<Area>.cs): scenes whose logic class is not named after them, objects a scene holds
	// beside its logic (found by their callers, e.g. MonoSingle<T>.mThis), list slots a screen
	// indexes, and prefabs whose name does not say what they carry.
	class Table
	{
		public Dictionary<string, string> logicNames = new Dictionary<string, string>();
		public Dictionary<string, string[]> objects = new Dictionary<string, string[]>();
		public Dictionary<string, Slots[]> slots = new Dictionary<string, Slots[]>();
		public Dictionary<string, string[]> prefabs = new Dictionary<string, string[]>();
	}

	static readonly Table Tables = Merge(StartupTable(), HomeTable(), ServantsTable(), BattleTable(), PvpTable(), ShopTable(), ClubTable(), SocialTable());

	static Table Merge(params Table[] tables)
	{
		var all = new Table();
		foreach (Table t in tables)
		{
			foreach (var e in t.logicNames) all.logicNames[e.Key] = e.Value;
			foreach (var e in t.objects) all.objects[e.Key] = all.objects.TryGetValue(e.Key, out var o) ? o.Concat(e.Value).ToArray() : e.Value;
			foreach (var e in t.slots) all.slots[e.Key] = all.slots.TryGetValue(e.Key, out var l) ? l.Concat(e.Value).ToArray() : e.Value;
			foreach (var e in t.prefabs) all.prefabs[e.Key] = e.Value;
		}
		return all;
	}

	public static void Start()
	{
		foreach (var p in Tables.prefabs) Engine.PrefabComponents[p.Key] = p.Value;
		Engine.SceneBuilder = BuildScene;
		Engine.Filled = c => { BlankFrames(c); TitleLabel(c); StarClassClip(c); };
		Engine.LoadNow("CI", false);
	}

	// A sprite animation's frames are art the scene file lists; missing art is blank: one blank
	// frame of a tenth of a second, so that the animation ends (or loops) as it would.
	static void BlankFrames(Component c)
	{
		if (c.GetType().Name != "UISpriteAnimation") return;
		var names = (List<string>)c.GetType().GetField("tk2dTextureNameList").GetValue(c);
		if (names == null || names.Count > 0) return;
		names.Add(c.name);
		((List<float>)c.GetType().GetField("timeList").GetValue(c)).Add(0.1f);
		((List<float>)c.GetType().GetField("sumTimeList").GetValue(c)).Add(0.1f);
	}

	// A star class plays its animation's default clip, art of its prefab: a blank one here.
	static void StarClassClip(Component c)
	{
		if (c.GetType().Name != "ServantRarityPlayer") return;
		var animation = (Animation)c.GetType().GetField("_starClassAnimation", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(c);
		if (animation != null && animation.clip == null) animation.clip = new AnimationClip { name = "StarClass" };
	}

	// A button that shows a title (isUsingLabel, a scene value the table sets) carries its title
	// label in the scene file: a child label with the button's label marker.
	static void TitleLabel(Component c)
	{
		if (c.GetType().Name != "UIButton" || !(bool)c.GetType().GetField("isUsingLabel").GetValue(c)) return;
		GameObject label = Engine.NewPlaceholder("TitleLabel", c.transform, typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider), Find("UILabel"));
		Engine.FillPlaceholder(label);
		Find("UIView").GetProperty("marker").SetValue(label.GetComponent(Find("UILabel")), c.GetType().GetField("_labelMarker", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(c));
	}

	// The first scene also holds the GameManager object (its manager prefabs are placeholders by
	// the engine's convention: a field "_globalManagerPrefab" is a prefab with GlobalManager), the
	// event system, and the objects that live for the whole run: the bars, the mate, the font and
	// service managers.
	static readonly string[] FirstSceneObjects =
	{
		"GameManager", "TopBar", "BottomBar", "Mate", "FontManager", "ALFacebookManager", "STGooglePlayGameServicesManager",
		"STGameCenterManager", "STAppsFlyerManager", "STKochavaManager", "GameLocalNotificationManager",
	};

	// A list or array field of the scene's logic with that many elements, each carrying those
	// components and a child with each of the child components.
	class Slots
	{
		public string field;
		public int count;
		public string[] components = new string[0];
		public string[] children = new string[0];
	}

	static void SetSlots(Component logic, Slots slots)
	{
		FieldInfo f = null;
		for (Type t = logic.GetType(); f == null && t != null; t = t.BaseType)
			f = t.GetField(slots.field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
		Type element = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.GetGenericArguments()[0];
		var items = new System.Collections.ArrayList();
		for (int i = 0; i < slots.count; i++)
		{
			var types = new List<Type>();
			if (element != typeof(GameObject)) types.Add(element);
			foreach (string c in slots.components) types.Add(Find(c));
			GameObject go = Engine.NewPlaceholder(slots.field + i, logic.transform, types.ToArray());
			foreach (string c in slots.children) Engine.NewPlaceholder(c, go.transform, Find(c));
			Engine.FillPlaceholder(go);
			items.Add(element == typeof(GameObject) ? (object)go : go.GetComponent(element));
		}
		if (f.FieldType.IsArray) f.SetValue(logic, items.ToArray(element));
		else
		{
			var list = (System.Collections.IList)Activator.CreateInstance(f.FieldType);
			foreach (object o in items) list.Add(o);
			f.SetValue(logic, list);
		}
	}

	static void BuildFirstScene()
	{
		Engine.FinishPlaceholder(Engine.NewPlaceholder("MainEventSystem", null, typeof(UnityEngine.EventSystems.EventSystem)), true);
		foreach (string name in FirstSceneObjects)
		{
			Type t = Find(name);
			if (t != null) Engine.FinishPlaceholder(Engine.NewPlaceholder(name, null, t), true);
		}
	}

	public static Type LogicType(string scene)
	{
		if (Tables.logicNames.TryGetValue(scene, out string name)) return Find(name);
		return Find(scene + "Logic") ?? Find(scene + "SceneLogic");
	}

	// A scene is a root object with Scene and its logic, and a camera of its own beside it (the
	// first scene's camera becomes the shared "UIMainCamera"; Scene.Awake drops later ones).
	static void BuildScene(string name)
	{
		Debug.Log("scene " + name);
		if (name == "CI") BuildFirstScene();
		Type sceneType = Find(name == "BattlePVP" ? "Scene5" : "Scene");
		Type logic = LogicType(name);
		if (logic == null)
		{
			Debug.LogError("scene " + name + " has no logic class");
			return;
		}
		GameObject camera = Engine.NewPlaceholder("Camera", null, typeof(Camera), Find("UICamera"));
		camera.tag = "MainCamera";
		Engine.FinishPlaceholder(camera, true);
		GameObject root = Engine.NewPlaceholder(name, null, sceneType, logic);
		Component scene = root.GetComponent(sceneType);
		Set(scene, "sceneLogic", root.GetComponent(logic));
		Set(scene, "mainCamera", camera.GetComponent<Camera>());
		foreach (string field in new[] { "alertViewPrefab", "alertViewPrefab2", "alertViewPrefab3" })
			Set(scene, field, Prefab("UIAlertView"));
		if (Tables.objects.TryGetValue(name, out string[] extras))
			foreach (string extra in extras) Engine.FinishPlaceholder(Engine.NewPlaceholder(extra, root.transform, Find(extra)), false);
		Engine.FillPlaceholder(root);
		if (Tables.slots.TryGetValue(name, out Slots[] slots))
			foreach (Slots s in slots) SetSlots(root.GetComponent(logic), s);
		Engine.ActivatePlaceholder(root);
	}

	static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}

	static GameObject Prefab(string component)
	{
		GameObject prefab = Engine.NewPlaceholder(component, null, Find(component));
		Engine.FinishPlaceholder(prefab, false);
		return prefab;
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
