/*
 * Singleton pass-through to Android helpers for the advertising id, limit-ad-tracking flag,
 * country code and clipboard.
 */
using UnityEngine;

public class STPluginManager
{
	private static STPluginManager _inst = new STPluginManager();

	public static STPluginManager inst
	{
		get
		{
			return _inst;
		}
	}

	public string GetAdvertisingIdentifier()
	{
		return AdvertisingIdentifierAndroid.AdvertisingIdentifier();
	}

	public bool IsLimitAdTrackingEnabled()
	{
		return AdvertisingIdentifierAndroid.IsLimitAdTrackingEnabled();
	}

	public string GetCountryCode()
	{
		return CountryCodeAndroid.GetCountryCode();
	}

	public bool SetClipboard(string clipboardStr)
	{
		return ClipboardAndroid.SetClipboard(clipboardStr);
	}
}
