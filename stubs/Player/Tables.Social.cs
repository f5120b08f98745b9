// The start's scene table for the social screens (see Player.Table).
public static partial class Player
{
	static Table SocialTable()
	{
		var t = new Table();
		t.prefabs["FriendListLogic.friendListPrefab"] = new[] { "FriendTableViewCell" };
		t.prefabs["FriendSearchLogic.friendPrefab"] = new[] { "FriendTableViewCell" };
		t.prefabs["MessageSceneLogic.messageCellPrefab"] = new[] { "MessageTableViewCell" };
		return t;
	}
}
