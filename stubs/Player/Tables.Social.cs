// The start's scene table for the social screens (see Player.Table).
public static partial class Player
{
	static Table SocialTable()
	{
		var t = new Table();
		return t;
	}
}
