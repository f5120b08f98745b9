// The start's scene table for the club screens (see Player.Table).
public static partial class Player
{
	static Table ClubTable()
	{
		var t = new Table();
		return t;
	}
}
