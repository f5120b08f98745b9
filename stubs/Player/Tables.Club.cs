// The start's scene table for the club screens (see Player.Table).
public static partial class Player
{
	static Table ClubTable()
	{
		var t = new Table();
		// The club settings are the club tab of the managing screen (its TouchClubSettingButton()).
		t.logicNames["ClubSetting"] = "ClubManagingLogic";
		// The summon screen has a level button for each of the Raid sheet's levels.
		t.slots["ClubRaidSummon"] = new[] { new Slots { field = "lvButtonList", count = 3 } };
		// The table cells, the summon animation's player and the dismiss popup's view.
		t.prefabs["ClubRankRewardLogic.clubRewardCellPrefab"] = new[] { "UITableViewClubRankRewardCell" };
		t.prefabs["EmblemsPopupLogic.emblemsCellPrefab"] = new[] { "UITableViewEmblemsCell" };
		t.prefabs["ClubBoardLogic.nextMoreClubBoardCellPrefab"] = new[] { "UITableViewCell" };
		t.prefabs["ClubBoardLogic.prevMoreClubBoardCellPrefab"] = new[] { "UITableViewCell" };
		t.prefabs["ClubMember/UserInformation.clubDismissPopupView"] = new[] { "+", "UIView" };
		t.prefabs["ClubHelpLogic.noticeTableVIewCellPrefab"] = new[] { "UITableViewNoticeCell" };
		t.prefabs["ClubRewardPopupView.itemTableViewCellPrefab"] = new[] { "UITableViewItemPopupCell" };
		t.prefabs["ClubRaidBossLogic.raidBossTableViewPrefab"] = new[] { "UITableViewRaidBossListCell" };
		t.prefabs["ClubRaidSummonLogic.raidSummonAnimation"] = new[] { "RaidSummonPlayer" };
		t.prefabs["ReadyForClubRaidBattleLogic.readyForBattleRaidAllianceCellPrefab"] = new[] { "UITableViewReadyForBattleAllianceCell" };
		t.prefabs["ReadyForClubRaidBattleLogic.battleReportCellPrefab"] = new[] { "UITableViewBattleReportCell" };
		// The popup scripts lie on shown objects with their parts; only their views wait hidden.
		foreach (string field in new[] { "ClubMenuLogic.clubMakingPopupLogic", "ClubMineLogic.clubPointPopupLogic", "ClubMineLogic.sendMessagePopUpView",
			"ClubMineLogic.sortingPopupview", "ClubMine/FilterAndSorterPopup.popupBackgruondImageView", "ClubManagingLogic.clubNamingPopup",
			"ClubManagingLogic.emblemsPopupLogic", "ClubManagingLogic.minPointSettingPopup", "ClubMinPointSettingPopup.popupDescription",
			"EmblemsPopupLogic.emblemsPopupTableView", "ClubBoardLogic.clubBoardPopupLogic", "ClubBoardPopupLogic.clubPointPopupLogic",
			"ClubHelpLogic.noticePopupLogic", "ClubHelp/NoticePopupLogic.PopUpTitleLabel", "ClubHelp/NoticePopupLogic.PopupButton",
			"ClubHelp/NoticePopupLogic.PopupScrollViewViewScrollBarBackgroundView", "ClubRankRewardLogic.bonusRewardListPopup",
			"ClubRankRewardLogic.clubRewardPopupView", "StudentCouncilRewardLogic.clubRewardPopupView", "StudentCouncilRewardLogic.itemPopupView",
			"ClubRaidBossLogic.itemPopupView", "ClubRaidSummonLogic.raidBossSummonBossListPopupView", "ReadyForClubRaidBattleLogic.crystalEnterPopup" })
			t.prefabs[field] = new[] { "+" };
		return t;
	}
}
