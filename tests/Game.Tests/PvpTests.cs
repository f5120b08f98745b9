// PVP jobs (the dark-bravatia / alter-sidian screens), from Home through the screens' own handlers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[Collection("Game")]
public class PvpTests : IDisposable
{
	readonly GameFixture _game;
	readonly List<string> _log = new List<string>();

	public PvpTests(GameFixture game)
	{
		_game = game;
		PvpScenes.Install();
		Debug.Logged += Logged;
	}

	void Logged(LogType type, string text)
	{
		if (type == LogType.Exception || type == LogType.Error) _log.Add(type + ": " + text);
	}

	// A job ends with no script having thrown.
	public void Dispose()
	{
		Debug.Logged -= Logged;
		Assert.False(_log.Any(l => l.StartsWith("Exception")), string.Join("\n", _log));
	}

	static T Find<T>() where T : Component
	{
		return Engine.AllObjects().Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null && c.gameObject.activeInHierarchy);
	}

	// The alert shown last: its button of that index (0 confirm, 1 cancel) is pressed.
	static void Alert(int button)
	{
		GameFixture.Until(() => Find<UIAlertView>() != null);
		UIAlertView alert = Engine.AllObjects().Select(o => o.GetComponent<UIAlertView>()).Last(c => c != null && c.gameObject.activeInHierarchy);
		GameFixture.Until(() => !User.Field<bool>(alert, "_isAnimation"));
		Uninitialized(alert.gameObject);
		User.Press(alert, "TouchAlertButton", User.Button(button));
		GameFixture.Until(() => !alert);
	}

	// UIControlAction has no parameterless constructor, and the engine stand-in makes it without
	// one, so its base fields are unset and its destruction throws: they are set here (engine fix
	// requested).
	static void Uninitialized(GameObject go)
	{
		FieldInfo f = typeof(MonoBehaviour).GetField("_coroutines", BindingFlags.Instance | BindingFlags.NonPublic);
		foreach (UIControlAction a in go.GetComponentsInChildren<UIControlAction>(true))
			if (f.GetValue(a) == null) f.SetValue(a, new List<Coroutine>());
	}

	static void Home()
	{
		SceneManager.Inst.LoadSceneAsync_Single("Home");
		GameFixture.WaitFor("Home");
	}

	// Home -> the bottom bar's PVP button -> PVPMain, taking the first-visit reward once.
	static PVPMainSceneLogic PvpMain()
	{
		GameFixture.Until(() => User.Field<bool>(BottomBar.Inst, "_isShowComplete"));
		User.Press(BottomBar.Inst, "TouchDarkBravatiaMain", User.Button(0));
		GameFixture.WaitFor("PVPMain");
		PVPMainSceneLogic main = GameFixture.Screen<PVPMainSceneLogic>();
		if (!LSHandler.Inst.flags.ContainsKey("alterSidian_reward_0"))
		{
			Alert(0);
			GameFixture.Until(() => DarkBravatiaRewardScreen.mThis.gameObject.activeSelf);
			User.Press(DarkBravatiaRewardScreen.mThis, "On_Touch");
		}
		return main;
	}

	[Fact]
	public void PvpMainGivesTheFirstVisitRewardOnce()
	{
		PvpMain();
		Assert.Equal(1, LSHandler.Inst.flags["alterSidian_reward_0"].iValue);
		Assert.Equal(3, LSHandler.m_MyPVPData.m_AlterSidians.Count);
		Assert.True(LSHandler.Inst.user.iDarkCrystal > 0);
		Home();
		// A second visit asks nothing.
		PvpMain();
		Assert.Null(Find<UIAlertView>());
		Home();
	}
}

// What the scene files hold and the start's table cannot say yet: objects with several components
// (a screen, on a RectTransform, with the TweenUIAnimator it takes in Awake), components that stand
// beside another (a VScrollView's ScrollRect), and the components of an object a field refers to,
// where the field's name does not say them (a prefab field, a VScrollView's grid panel). Applied to
// each scene as it is built.
static class PvpScenes
{
	static readonly Dictionary<string, string[][]> Objects = new Dictionary<string, string[][]>
	{
	};

	static readonly Dictionary<string, string[]> Companions = new Dictionary<string, string[]>
	{
		{ "VScrollView", new[] { "ScrollRect" } },
	};

	static readonly Dictionary<string, string[]> FieldComponents = new Dictionary<string, string[]>
	{
		{ "VScrollView.panelObj", new[] { "GridLayoutGroup" } },
		{ "DarkBravatiaRewardScreen.smallRewardSlotPrefab", new[] { "PackSmallRewardSlot" } },
		{ "DarkBravatiaRewardScreen.bigRewardSlotPrefab", new[] { "PackBigRewardSlot" } },
	};

	static Action<string> _inner;

	public static void Install()
	{
		if (_inner != null) return;
		_inner = Engine.SceneBuilder;
		Engine.SceneBuilder = Build;
	}

	static Type Type(string name)
	{
		return System.Type.GetType(name + ", Game") ?? typeof(GameObject).Assembly.GetType("UnityEngine." + name) ?? typeof(GameObject).Assembly.GetType("UnityEngine.UI." + name);
	}

	static void Build(string name)
	{
		_inner(name);
		GameObject root = Engine.AllObjects().LastOrDefault(o => o.name == name && o.GetComponent<SceneLogic>() != null);
		if (root == null) return;
		if (Objects.TryGetValue(name, out string[][] objects))
			foreach (string[] components in objects)
			{
				var types = new List<Type> { typeof(RectTransform) };
				types.AddRange(components.Select(Type));
				GameObject go = Engine.NewPlaceholder(components[0], root.transform, types.ToArray());
				Engine.FinishPlaceholder(go, false);
				Patch(go);
				Engine.ActivatePlaceholder(go);
			}
		Patch(root);
	}

	static void Add(GameObject go, string component)
	{
		Type t = Type(component);
		if (go.GetComponent(t) == null) go.AddComponent(t);
		if (go.GetComponent(t) is UnityEngine.UI.ScrollRect scroll && scroll.viewport == null)
			scroll.viewport = new GameObject("viewport", typeof(RectTransform)).GetComponent<RectTransform>();
	}

	public static void Patch(GameObject tree)
	{
		foreach (Component c in tree.GetComponentsInChildren<Component>(true).ToArray())
		{
			if (c == null) continue;
			if (Companions.TryGetValue(c.GetType().Name, out string[] companions))
				foreach (string companion in companions) Add(c.gameObject, companion);
			foreach (var e in FieldComponents)
			{
				string[] f = e.Key.Split('.');
				if (c.GetType().Name != f[0]) continue;
				FieldInfo field = c.GetType().GetField(f[1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (f[1].IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0)
				{
					var types = new List<Type> { typeof(RectTransform) };
					types.AddRange(e.Value.Select(Type));
					GameObject prefab = Engine.NewPlaceholder(f[1], null, types.ToArray());
					Engine.FinishPlaceholder(prefab, false);
					Patch(prefab);
					field.SetValue(c, prefab);
				}
				else
				{
					object v = field.GetValue(c);
					GameObject target = v as GameObject ?? (v as Component)?.gameObject;
					if (target != null) foreach (string component in e.Value) Add(target, component);
				}
			}
		}
	}
}
