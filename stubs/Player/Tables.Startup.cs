// The start's scene table for the startup screens (see Player.Table).
public static partial class Player
{
	static Table StartupTable()
	{
		var t = new Table();
		t.objects["StartMenu"] = new[] { "FictionNotice" };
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
