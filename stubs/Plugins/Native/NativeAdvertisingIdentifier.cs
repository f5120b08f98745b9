// Stand-in for the device's advertising id service: the user has limited ad tracking, so there is
// no advertising id.
public static class NativeAdvertisingIdentifier
{
	public static string GetAdvertisingId()
	{
		return string.Empty;
	}

	public static bool IsLimitAdTrackingEnabled()
	{
		return true;
	}
}
