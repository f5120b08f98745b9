// The start's scene table for the social screens (see Player.Table).
public static partial class Player
{
	static Table SocialTable()
	{
		var t = new Table();
		t.prefabs["FriendListLogic.friendListPrefab"] = new[] { "FriendTableViewCell" };
		t.prefabs["FriendSearchLogic.friendPrefab"] = new[] { "FriendTableViewCell" };
		t.prefabs["MessageSceneLogic.messageCellPrefab"] = new[] { "MessageTableViewCell" };
		// Popups whose view (thisView) hides and shows, on objects that are there from the start.
		t.prefabs["MessageSceneLogic.showMessagePopupView"] = new[] { "+" };
		t.prefabs["ShowMessagePopUpView.sendMessagePopupView"] = new[] { "+" };
		t.prefabs["UserInformation.sendMessagePopUpView"] = new[] { "+" };
		t.prefabs["MateSettingSceneLogic.mateQuestTableViewCellPrefab"] = new[] { "UITableViewMateQuestCell" };
		t.prefabs["MateSettingSceneLogic.cookieItemPrefab"] = new[] { "UIImageView" };
		t.prefabs["Mate.cookieItemPrefab"] = new[] { "UIImageView" };
		t.prefabs["ElectionRankingLogic.electionRankingCellPrefab"] = new[] { "UITableViewElectionRankingCell" };
		t.prefabs["ElectionRankingLogic.prevMoreRankingCellPrefab"] = new[] { "UITableViewMoreRankingCell" };
		t.prefabs["ElectionRankingLogic.nextMoreRankingCellPrefab"] = new[] { "UITableViewMoreRankingCell" };
		t.prefabs["RankingLogic.rankingCellPrefab"] = new[] { "UITableViewRankingCell" };
		t.prefabs["RankingLogic.prevMoreRankingCellPrefab"] = new[] { "UITableViewMoreRankingCell" };
		t.prefabs["RankingLogic.nextMoreRankingCellPrefab"] = new[] { "UITableViewMoreRankingCell" };
		t.prefabs["MileageRewardLogic.rewardCellPrefab"] = new[] { "UITableViewMileageRewardCell" };
		// Popups that show and hide their own view, set up (awake) in the scene from the start.
		t.prefabs["Mate.mateQuestGenPopup"] = new[] { "UIView", "+" };
		t.prefabs["Mate.mateActionBuffPopup"] = new[] { "UIView", "+" };
		t.prefabs["BuffBoxManager.mateBuffDetailPopup"] = new[] { "UIView", "+" };
		// The buff box's slots, each a buff's thumbnail that opens its detail.
		t.prefabs["BuffBoxManager._periodIteSlot"] = new[] { "MatePeriodItemSlot" };
		t.prefabs["MatePeriodItemSlot.buffThumbnail"] = new[] { "UIImageView", "UITapGestureRecognizer" };
		t.prefabs["MateApplicationButton.mateApplicationPopup"] = new[] { "UIView", "+" };
		t.prefabs["MateApplicationSceneLogic.mateApplicationPopup"] = new[] { "UIView", "+" };
		return t;
	}
}
