// The start's scene table for the startup screens (see Player.Table).
public static partial class Player
{
	static Table StartupTable()
	{
		var t = new Table();
		t.objects["StartMenu"] = new[] { "FictionNotice" };
		t.slots["CI"] = new[] { new Slots { field = "_ciObjectList" } };
		t.prefabs["Prefab/AlertViewManager"] = new[] { "UIView" };
		return t;
	}
}
