// The start's scene table for the pvp screens (see Player.Table).
public static partial class Player
{
	static Table PvpTable()
	{
		var t = new Table();
		t.logicNames["AlterSidianClassList"] = "AlterSidianClassLogic";
		t.objects["PVPMain"] = new[] { "DarkBravatiaRewardScreen" };
		// The listed classes become extra objects in each named scene, beside its logic. Unity's
		// player places such objects from the scene file instead.
		t.objects["BattleLobby"] = new[] { "TouchBlockForPopUp", "PvpActorSelectUI", "AlterSidianInfoDetailUI", "PVPConfirmWindow" };
		t.objects["BattlePVP"] = new[] { "PvpPauseWindow", "BattleElapseTimeText", "DarkBravatiaRewardScreen", "PVPBattleOptionButtonGroup", "PvpButtonCanvas", "PVPBattleResultPopup", "PVPConfirmWindow", "PVPSkillDirectionImage" };
		t.objects["PVPRanking"] = new[] { "PackListPopup", "DarkBravatiaRewardScreen", "PVPRankRewardPopup" };
		t.objects["DarkBravatiaSummon"] = new[] { "TouchBlockForPopUp", "AlterManageUI" };
		t.objects["AlterSidianList"] = new[] { "TouchBlockForPopUp", "AlterManageUI" };
		t.objects["AlterSidianClassList"] = new[] { "TouchBlockForPopUp", "AlterManageUI" };
		// What an object of a class carries beside it (by class name): the screens' animators and
		// thumbnail frames, a scroll view's scroll rect; UI objects.
		foreach (string screen in new[] { "PvpActorSelectUI", "AlterSidianInfoDetailUI", "PVPConfirmWindow", "PVPRankRewardPopup", "AlterManageUI", "PVPBattleResultPopup" })
			t.prefabs[screen] = new[] { "TweenUIAnimator" };
		// Here the components an object carries are fixed per class name. Unity's player builds
		// each object with the components saved in its scene or prefab.
		t.prefabs["TweenUIAnimator"] = new[] { "RectTransform" };
		t.prefabs["VScrollView"] = new[] { "ScrollRect", "RectTransform" };
		t.prefabs["Pvp_LobbyCharacterInfo"] = new[] { "PvpTumbnailFrameUI", "RectTransform" };
		t.prefabs["AlterSidianList_CharacterInfo"] = new[] { "PvpTumbnailFrameUI", "RectTransform" };
		foreach (string item in new[] { "PackSmallRewardSlot", "PackBigRewardSlot", "PackSlot", "PackListItem", "PvpSummonListItem", "AlterSidianInfoSlot", "AlterSidianClassSlot", "AlterSidianEnchantResultSlot" })
			t.prefabs[item] = new[] { "RectTransform" };
		// Lists of a fixed length: the team's six places (each told its index), their art.
		t.prefabs["PvpLobbyTeamUI.m_PvpCharacterInfos"] = new[] { "PvpTumbnailFrameUI", "#m_PlaceIndex", "Place1", "Place2", "Place3", "Place4", "Place5", "Place6" };
		t.prefabs["Pvp_LobbyCharacterInfo.m_PlaceSprites"] = new[] { "Place1", "Place2", "Place3", "Place4", "Place5", "Place6" };
		t.prefabs["TeamPositions.m_Positions"] = new[] { "Position1", "Position2", "Position3", "Position4", "Position5", "Position6" };
		t.prefabs["RankListItem.m_BackImageSources"] = new[] { "MyRank", "OtherRank" };
		t.prefabs["RankListItem.m_RankImageSource"] = new[] { "Rank1", "Rank2", "Rank3" };
		// Objects the scene holds hidden until its code shows them.
		t.prefabs["BattlePVPLogic.m_WinObject"] = new[] { "-" };
		t.prefabs["BattlePVPLogic.m_LoseObject"] = new[] { "-" };
		// The top bar's dark-crystal popup stands ready, its view hidden until shown.
		t.prefabs["TopBar.darkCrystalPurchasePopup"] = new[] { "+" };
		t.prefabs["DarkCrystalPurchasePopup.thisView"] = new[] { "-" };
		t.prefabs["VScrollView.panelObj"] = new[] { "GridLayoutGroup" };
		t.prefabs["DarkBravatiaRewardScreen.smallRewardSlotPrefab"] = new[] { "PackSmallRewardSlot" };
		t.prefabs["DarkBravatiaRewardScreen.bigRewardSlotPrefab"] = new[] { "PackBigRewardSlot" };
		t.prefabs["DarkBravatiaSummonLogic.packListItemPrefab"] = new[] { "PackSlot", "Image", "CanvasGroup" };
		t.prefabs["PackListPopup.itemPrefab"] = new[] { "PackListItem" };
		t.prefabs["DarkBravatiaSummonLogic.pvpSummonListItemPrefab"] = new[] { "PvpSummonListItem" };
		t.prefabs["AlterSidianListLogic.alterSidianListItemPrefab"] = new[] { "AlterSidianInfoSlot" };
		t.prefabs["AlterSidianClassLogic.classListItemPrefab"] = new[] { "AlterSidianClassSlot" };
		t.prefabs["AlterManageUI.enchantClassSlotPreFab"] = new[] { "AlterSidianClassSlot" };
		t.prefabs["AlterManageUI.summonButton"] = new[] { "Text" };
		t.prefabs["AlterSidianEnchantResultPopup.enchantResultClassSlotPrefab"] = new[] { "AlterSidianEnchantResultSlot" };
		return t;
	}
}
