/// <summary>
/// Holds a single int constant, NO_CHECK_UI, set to zero.
/// </summary>
public static class MateType
{
	public const int NO_CHECK_UI = 0;
}
