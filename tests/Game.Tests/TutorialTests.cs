// The tutorials: the new user of the fixture has played the main tutorial from the start (its
// lines read, what each waiting line asks done on its screen); a sub tutorial plays on its screen.
using UnityEngine;
using Xunit;

[Collection("Game")]
public class TutorialTests : System.IDisposable
{
	readonly GameFixture _game;
	readonly int _exceptions = Engine.ExceptionCount;

	public TutorialTests(GameFixture game)
	{
		_game = game;
	}

	public void Dispose() { GameFixture.NoExceptionSince(_exceptions); }

	static int Step(string clientData) { return System.Convert.ToInt32(((System.Collections.IDictionary)AL.Util.JsonDecode(clientData))["tutorialStep"]); }

	[Fact]
	public void ANewUserEndsTheMainTutorialAndHomeShowsItsFirstPopup()
	{
		const int end = (int)NewTutorial.TUTORIAL_STEP.ENHANCEMENT_COMPLETE;
		Assert.Equal(end, LSHandler.Inst.clientData.tutorialStep);
		Assert.Equal(end, Step((string)_game.Server.Read(LSHandler.Inst.user.uidUser, null)["sClientData"]));
		Assert.False(TutorialManager.isProgress);
		// What its steps gave: the partner chosen, the enemy fought, the partner summoned, the skill raised.
		Assert.True(LSHandler.Inst.servants.Count >= 4);
		Assert.Contains(LSHandler.Inst.servants.Values, s => s.iSkillLV == 2);

		GameFixture.WaitFor("Home");
		HomeSceneLogic home = GameFixture.Screen<HomeSceneLogic>();
		GameFixture.Until(() => User.Field<DailyRewardDaysPopupView>(home, "dailyRewardDaysPopupView").gameObject.activeSelf);
	}

	[Fact]
	public void ASubTutorialPlaysOnceOnItsScreenAndItsHelpButtonReplaysIt()
	{
		int bit = 1 << (int)TutorialManager.Sub_Type.ServantSkillUp;
		Assert.Equal(0, LSHandler.Inst.clientData.tutorialSubValue & bit);
		User.Press(GameFixture.Screen<HomeSceneLogic>(), "TouchHomeMenuButton", User.Button(2 /* HomeMenu.Dormitory */));
		GameFixture.WaitFor("Dorm");
		User.Press(GameFixture.Screen<DormLogic>(), "TouchDromButton", User.Button(2));
		GameFixture.WaitFor("SkillUPSelect");
		Assert.NotEqual(0, LSHandler.Inst.clientData.tutorialSubValue & bit);

		UILabel script = User.Field<UILabel>(TutorialManager.Inst, "scriptLabel");
		for (int i = 0; i < 2; i++)
		{
			User.Press(GameFixture.Screen<SkillUPSelectLogic>(), "TouchHelpButton", User.Button(0));
			Assert.True(TutorialManager.isProgress);
			Assert.Equal(Datatable.Inst.dtTutorial[10901].Script, script.text);
			User.ReadTips();
			Assert.False(TutorialManager.isProgress);
		}
		Assert.NotEqual(0, LSHandler.Inst.clientData.tutorialSubValue & 1 << (int)TutorialManager.Sub_Type.ServantSkillUpHelp);
		User.Press(BottomBar.Inst, "TouchHomeButton", (UIButton)null);
		GameFixture.WaitFor("Home");
	}
}
