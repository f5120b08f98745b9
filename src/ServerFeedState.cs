/// <summary>
/// Feed states numbered 1 to 4; a default 0 matches no member.
/// </summary>
public enum ServerFeedState
{
	Before = 1,
	After,
	Ing,
	End
}
