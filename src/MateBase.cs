/// <summary>
/// User action ids of the mate (the MateCon sheet's UserActionType) that callers name.
/// </summary>
public class MateBase
{
	public static class MateType
	{
		/// <summary>The exploration has started: the mate comments on it or shows the webtoon.</summary>
		public const int CheckExploreOrWebtoon = 8;
	}
}
