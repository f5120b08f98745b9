/// <summary>
/// One day in milliseconds: 24 × 60 × 60 × 1000 = 86,400,000.
/// </summary>
public static class Defines
{
	public const long OneDayMillis = 86400000L;
}
