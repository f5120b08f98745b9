// Stand-in for the device's country (SIM and locale): a fixed two-letter country code, a setting
// the start may change.
public static class NativeCountryCode
{
	public static string countryCode = "US";

	public static string GetCountryCode()
	{
		return countryCode;
	}
}
