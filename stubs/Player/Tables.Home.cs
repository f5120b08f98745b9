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
		// The attendance popups are views that show and hide themselves.
		t.prefabs["HomeSceneLogic.dailyRewardDaysPopupView"] = new[] { "UIView" };
		t.prefabs["HomeSceneLogic.dailyRewardSeqPopupView"] = new[] { "UIView" };
		return t;
	}
}
