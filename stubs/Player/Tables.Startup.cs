// The start's scene table for the startup screens (see Player.Table).
public static partial class Player
{
	static Table StartupTable()
	{
		var t = new Table();
		t.objects["StartMenu"] = new[] { "FictionNotice" };
		// The start menu's popups, by their index (StartMenuLogic.Popup); the input ones carry their
		// keyboard scripts, which fill the screen's own labels (the UID popup's labels are its own).
		t.prefabs["StartMenuLogic.popups"] = new[] { "SelectPopup", "InputNicknamePopup", "InputUIDPopup", "InputPasscodePopup", "InformationUIDPopup",
			"Popup5", "InputCodePopup", "InformationVoicePopup", "ContinueFormPopup", "NonePopup" };
		t.prefabs["StartMenu/InputNicknamePopup"] = new[] { "NicknameInputPopup" };
		t.prefabs["StartMenu/InputUIDPopup"] = new[] { "ChangeUID" };
		t.prefabs["StartMenu/InputCodePopup"] = new[] { "CodeInputPopup" };
		t.prefabs["NicknameInputPopup.nicknameLabel"] = new[] { "=nicknameLabel" };
		t.prefabs["NicknameInputPopup.emailLabel"] = new[] { "=emailLabel" };
		t.prefabs["CodeInputPopup.codeLabel"] = new[] { "=codeLabel" };
		t.prefabs["ChangeUID.passcodeLabel"] = new[] { "!_marker=1" };
		t.slots["CI"] = new[] { new Slots { field = "_ciObjectList" } };
		t.prefabs["Prefab/AlertViewManager"] = new[] { "UIView" };
		// The tutorial's servant select: three slots, each a card image with its tap.
		t.prefabs["TutorialServantSelect.slots"] = new[] { "slot0", "slot1", "slot2", "UIImageView", "UITapGestureRecognizer" };
		// The card it deals: the end of its movie ends the card's animation.
		t.prefabs["BattleRewardCard.lwfRewardCard"] = new[] { "!endOfAnimationMethodName=EndOfRewardCardAnimation" };
		t.prefabs["TutorialServantSelect/SimpleLwfObject.endOfAnimationTarget"] = new[] { "=rewardCard" };
		return t;
	}
}
