// Stand-in for the AppsFlyer plug-in: it records nothing and sends nothing outside the process,
// so no conversion data ever comes back.
using System.Collections.Generic;

public class AppsFlyer
{
	public static void init(string devKey)
	{
	}

	public static void setAppID(string appleAppId)
	{
	}

	public static void setCustomerUserID(string id)
	{
	}

	public static void setGCMProjectNumber(string googleGCMNumber)
	{
	}

	public static void loadConversionData(string callbackObject, string callbackMethod, string callbackFailedMethod)
	{
	}

	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
	}
}
