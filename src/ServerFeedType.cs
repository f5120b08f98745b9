/// <summary>
/// Feed kinds numbered 1 to 8; a default 0 matches no member.
/// </summary>
public enum ServerFeedType
{
	Servant = 1,
	Item,
	Battle,
	Explore,
	Quest,
	Notice,
	Custom,
	Goods
}
