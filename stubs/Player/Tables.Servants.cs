// The start's scene table for the servants screens (see Player.Table).
public static partial class Player
{
	static Table ServantsTable()
	{
		var t = new Table();
		// The fusion entry of the dorm menu (HomeDormMenu) is the base servant pick (jobs.md 2);
		// the menu sits on Home, as its name says.
		t.logicNames["FusionServants"] = "FusionServantsSelectLogic";
		t.objects["Home"] = new[] { "HomeDormMenu" };
		// The brag popup animates its own view (PopupManager.ShowSNSPopup); a container view, since
		// a plain UIView on the root would keep the placeholder from filling its UIView fields.
		t.prefabs["prefab/ui/SNSPopup"] = new[] { "UIViewContainer" };
		return t;
	}
}
