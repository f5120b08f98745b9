// The start's scene table for the pvp screens (see Player.Table).
public static partial class Player
{
	static Table PvpTable()
	{
		var t = new Table();
		t.logicNames["AlterSidianClassList"] = "AlterSidianClassLogic";
		t.objects["PVPMain"] = new[] { "DarkBravatiaRewardScreen" };
		t.objects["BattleLobby"] = new[] { "TouchBlockForPopUp", "PvpActorSelectUI" };
		t.objects["BattlePVP"] = new[] { "PvpPauseWindow", "BattleElapseTimeText", "DarkBravatiaRewardScreen", "PVPBattleOptionButtonGroup" };
		t.objects["PVPRanking"] = new[] { "PackListPopup", "DarkBravatiaRewardScreen" };
		t.objects["DarkBravatiaSummon"] = new[] { "TouchBlockForPopUp" };
		t.objects["AlterSidianList"] = new[] { "TouchBlockForPopUp" };
		t.objects["AlterSidianClassList"] = new[] { "TouchBlockForPopUp" };
		return t;
	}
}
