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
		return t;
	}
}
