// The start's scene table for the servants screens (see Player.Table).
public static partial class Player
{
	static Table ServantsTable()
	{
		var t = new Table();
		return t;
	}
}
