/// <summary>
/// The device's two-letter country code (NativeCountryCode).
/// </summary>
public static class CountryCodeAndroid
{
	public static string GetCountryCode()
	{
		return NativeCountryCode.GetCountryCode();
	}
}
