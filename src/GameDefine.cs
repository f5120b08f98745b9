/// <summary>
/// Seconds per hour (3600) and per minute (60), as long constants.
/// </summary>
public static class GameDefine
{
	public const long HOUR_SEC = 3600;
	public const long MIN_SEC = 60;
}
