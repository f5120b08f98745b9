// The start's scene table for the home screens (see Player.Table).
public static partial class Player
{
	static Table HomeTable()
	{
		var t = new Table();
		t.slots["Home"] = new[] { new Slots { field = "homeMenuList", count = 10, components = new[] { "HomeButton" }, children = new[] { "UIButton" } } };
		// The mission menu bar beside the logic: the mission boards and the tea time button.
		t.objects["Home"] = new[] { "MissionMenuBar" };
		// The feed list's cell prefabs.
		t.prefabs["FeedSceneLogic.feedItemPrefab"] = new[] { "UITableViewFeedItemCell" };
		t.prefabs["FeedSceneLogic.feedBattlePrefab"] = new[] { "UITableViewFeedBattleCell" };
		t.prefabs["FeedSceneLogic.feedNoticePrefab"] = new[] { "UITableViewFeedNoticeCell" };
		t.prefabs["FeedSceneLogic.feedPopupPrefab"] = new[] { "UITableViewFeedPopupCell" };
		t.prefabs["FeedSceneLogic.feedVideoADPrefab"] = new[] { "UITableViewFeedVideoADCell" };
		t.prefabs["FeedSceneLogic.feedGoodsPrefab"] = new[] { "UITableViewFeedGoodsCell" };
		t.prefabs["NoticeLogic.noticeTableVIewCellPrefab"] = new[] { "UITableViewNoticeCell" };
		t.prefabs["HelpSceneLogic.feedPopupPrefab"] = new[] { "UITableViewFeedPopupCell" };
		t.prefabs["RegainPopupView.regainPopupItemPrefab"] = new[] { "RegainPopupItemCell" };
		// The regain popup's view lies beside its script's object, which Show turns off again.
		t.prefabs["RegainPopupView.regainPopupView"] = new[] { "/" };
		// The attendance popups are views that show and hide themselves.
		t.prefabs["HomeSceneLogic.dailyRewardDaysPopupView"] = new[] { "UIView" };
		t.prefabs["HomeSceneLogic.dailyRewardSeqPopupView"] = new[] { "UIView" };
		// So are Home's other popups, and the tea time's reward slots.
		t.prefabs["HomeSceneLogic.teaTimePopupView"] = new[] { "UIView" };
		t.prefabs["MissionMenuBar._teatimePopupView"] = new[] { "UIView" };
		t.prefabs["HomeSceneLogic.jjRoulettePopup"] = new[] { "UIView" };
		t.prefabs["HomeSceneLogic.electionPopup"] = new[] { "UIView" };
		t.prefabs["HomeSceneLogic.eventPackagePopup"] = new[] { "UIView" };
		t.prefabs["TeaTimePopupView.rewardView"] = new[] { "TeaTimeRewardSlot", "UIView" };
		// The attendance calendar stamps a day as it is received; the days-in-a-row popup's effect.
		t.prefabs["DailyRewardDaysSlot.stampImage"] = new[] { "-" };
		t.prefabs["DailyRewardSeqPopupView.randomEffect02Blings"] = new[] { "UIView" };
		// The mission board waits hidden; its slots are copies of a slot prefab.
		t.prefabs["MissionBoard._thisView"] = new[] { "-" };
		t.prefabs["MissionBoard._slotPrefab"] = new[] { "MissionBoardSlot" };
		// A reward list's own view, inside the election popup's view too.
		t.prefabs["Home/ItemPopupView.mainView"] = new[] { "UIView" };
		// The election popup's buttons link back to it and show its reward list.
		t.prefabs["ElectionPopupButtonController.homeElectionPopup"] = new[] { "^" };
		t.prefabs["ElectionPopupButtonController.itemPopupView"] = new[] { "=itemPopupView" };
		// The roulette's board links back to its popup.
		t.prefabs["RouletteBoard.jjRoulettePopup"] = new[] { "^" };
		// A reward item's holder is shown, beside the popup that gives way to it; its view inside
		// waits hidden.
		t.prefabs["TeaTimePopupView.itemPopup"] = new[] { "+", "/" };
		t.prefabs["RouletteBoard.itemPopup"] = new[] { "+", "/" };
		t.prefabs["Home/BattleRewardItem.rewardItemView"] = new[] { "-" };
		// The bars' popups: their scripts on shown holders, their views waiting hidden.
		t.prefabs["BottomBar.homePopup"] = new[] { "+" };
		t.prefabs["HomePopup._thisView"] = new[] { "-" };
		t.prefabs["TopBar.darkCrystalPurchasePopup"] = new[] { "+" };
		t.prefabs["DarkCrystalPurchasePopup.thisView"] = new[] { "-" };
		// The direct shop popup is its own view (its Hide does nothing while it is hidden).
		t.prefabs["BottomBar.directShopPopup"] = new[] { "UIView" };
		t.prefabs["DirectShopPopup._thisView"] = new[] { "^" };
		// The notice popup's script on a shown holder (its view inside waits hidden).
		t.prefabs["NoticeLogic.noticePopupLogic"] = new[] { "+" };
		// The inquiry's e-mail input waits hidden.
		t.prefabs["GameInquirySceneLogic.inputView"] = new[] { "-" };
		// The settings' passcode popup carries its script; the language popup is its own view.
		t.prefabs["GameSettingSceneLogic.changePasscodePopup"] = new[] { "ChangePasscode" };
		t.prefabs["ChangePasscode.passcode2Label"] = new[] { "!_marker=1" };
		t.prefabs["GameSettingSceneLogic.languageCountryPopup"] = new[] { "UIView" };
		t.prefabs["GameSetting/LanguageCountryPopup._thisView"] = new[] { "^" };
		// A list popup's script lies on a shown holder; its view inside waits hidden.
		foreach (string field in new[] { "GameSettingSceneLogic.ChargeAlram_ListPopup", "GameSettingSceneLogic.GameAlram_ListPopup", "GameSettingSceneLogic.HelpAlram_ListPopup", "StoryListLogic._servantVoiceListPopup" })
			t.prefabs[field] = new[] { "+" };
		t.prefabs["ListPopup._thisView"] = new[] { "-" };
		// So are the sort, leader, item detail and decomposition popups', wherever they lie.
		foreach (string popup in new[] { "FilterAndSorterPopup", "SelectLeaderPopupLogic", "DetailPopupView", "DecompositionpopupView" })
			t.prefabs[popup] = new[] { "+" };
		t.prefabs["FilterAndSorterPopup.view"] = new[] { "-" };
		t.prefabs["SelectLeaderPopupLogic.PopUpView"] = new[] { "-" };
		t.prefabs["DetailPopupView.thisView"] = new[] { "-" };
		t.prefabs["DecompositionpopupView.thisView"] = new[] { "-" };
		// A list's rows stand a cell's height apart.
		t.prefabs["UITableView"] = new[] { "!heightOfCell=100" };
		return t;
	}
}
