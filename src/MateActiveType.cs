/// <summary>
/// Activation modes numbered 1 to 4; a default 0 matches no member.
/// </summary>
public enum MateActiveType
{
	Random = 1,
	ConRandom,
	ConCertain,
	ConOneCertain_AfterConRanDom
}
