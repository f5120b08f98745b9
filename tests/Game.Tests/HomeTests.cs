// Home and hub jobs, from Home through the screens' own handlers.
using UnityEngine;
using Xunit;

[Collection("Game")]
public class HomeTests
{
	[Fact]
	public void SettingsOpenFromHomeAndTheBackButtonReturns()
	{
		HomeSceneLogic home = GameFixture.Screen<HomeSceneLogic>();
		User.Press(home, "TouchHomeSubMenuButton", User.Button(4) /* HomeSubMenu.Setting */);
		GameFixture.WaitFor("SettingMain");
		SceneManager.Inst.BackSceneAsync();
		GameFixture.WaitFor("Home");
	}
}
