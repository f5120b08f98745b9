// The start's scene table for the shop screens (see Player.Table).
public static partial class Player
{
	static Table ShopTable()
	{
		var t = new Table();
		return t;
	}
}
