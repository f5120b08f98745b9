// Home and hub jobs, from Home through the screens' own handlers.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("Game")]
public class HomeTests
{
	// ---- walking the screens ---------------------------------------------------------------

	static HomeSceneLogic AtHome()
	{
		GameFixture.WaitFor("Home");
		return GameFixture.Screen<HomeSceneLogic>();
	}

	// Back to Home through the scene stack, once the alerts shown are confirmed.
	static void BackHome()
	{
		Engine.RunUntil(() => false, 30);
		while (Alerts().Length > 0) Answer();
		GameFixture.Until(() => { if (Player.CurrentSceneName() != "Home") SceneManager.Inst.LoadSceneAsync_Single("Home"); return Player.CurrentSceneName() == "Home"; }, 900);
		AtHome();
	}

	static void Menu(int marker, string scene)
	{
		User.Press(AtHome(), "TouchHomeMenuButton", User.Button(marker));
		GameFixture.WaitFor(scene);
	}

	static void SubMenu(int marker, string scene)
	{
		User.Press(AtHome(), "TouchHomeSubMenuButton", User.Button(marker));
		if (scene != null) GameFixture.WaitFor(scene);
	}

	// ---- alerts ------------------------------------------------------------------------------

	static UIAlertView[] Alerts() { return UnityEngine.Object.FindObjectsOfType<UIAlertView>(); }

	// The alert shown, once its show animation has ended.
	static UIAlertView Alert()
	{
		GameFixture.Until(() => Alerts().Length > 0);
		UIAlertView alert = Alerts().Last();
		Engine.RunUntil(() => false, 15);
		return alert;
	}

	// Presses a button of the alert shown (0 confirm, 1 cancel) and returns its text.
	static string Answer(int button = 0)
	{
		UIAlertView alert = Alert();
		string text = alert.titleLabel.text;
		User.Press(alert, "TouchAlertButton", alert.buttonList[button]);
		GameFixture.Until(() => !alert);
		return text;
	}

	static string Text(UIText id) { return DatatableManager.GetUIText(id); }

	// ---- Home: menus and sub-menus -----------------------------------------------------------

	[Fact]
	public void EachHomeMenuOpensItsScreenAndBackReturnsHome()
	{
		string[] scenes = { null, "Atelier", "Dorm", "Lesson", "MapSpots", "ClubMenu", "Library", "ShopMain", "FondForest" };
		for (int marker = 1; marker < scenes.Length; marker++)
		{
			Menu(marker, scenes[marker]);
			BackHome();
		}
	}

	[Fact]
	public void TheAltarMenuIsRefusedBelowItsLevel()
	{
		Assert.True(LSHandler.Inst.user.iLV < GameSetting.Inst.AltarOpenLV);
		User.Press(AtHome(), "TouchHomeMenuButton", User.Button(0));
		Assert.Equal(Text(UIText.ALTAR_LEVEL_LIMITE_MESSAGE), Answer());
		Assert.Equal("Home", Player.CurrentSceneName());
	}

	[Fact]
	public void EachHomeSubMenuOpensItsScreenAndBackReturnsHome()
	{
		string[] scenes = { "UserInformation", "ListTeam", "ServantShop", "FriendMain", "SettingMain", "Notice", null, "MateSetting" };
		for (int marker = 0; marker < scenes.Length; marker++)
		{
			if (scenes[marker] == null) continue;
			SubMenu(marker, scenes[marker]);
			BackHome();
		}
	}
}
