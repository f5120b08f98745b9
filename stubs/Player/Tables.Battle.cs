// The start's scene table for the battle screens (see Player.Table).
public static partial class Player
{
	static Table BattleTable()
	{
		var t = new Table();
		return t;
	}
}
