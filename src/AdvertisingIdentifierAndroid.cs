/// <summary>
/// The device's advertising id and whether the user limits ad tracking (NativeAdvertisingIdentifier).
/// </summary>
public static class AdvertisingIdentifierAndroid
{
	public static string AdvertisingIdentifier()
	{
		return NativeAdvertisingIdentifier.GetAdvertisingId();
	}

	public static bool IsLimitAdTrackingEnabled()
	{
		return NativeAdvertisingIdentifier.IsLimitAdTrackingEnabled();
	}
}
