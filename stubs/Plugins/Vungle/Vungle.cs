// Stand-in for the Vungle plug-in: no ad is ever available; playAdWithOptions shows nothing and
// reports an ad that was not watched to the end.
using System;
using System.Collections.Generic;

public class AdFinishedEventArgs
{
	public bool IsCompletedView { get; set; }
}

public class Vungle
{
	public static event Action<AdFinishedEventArgs> onAdFinishedEvent;

	public static void init(string androidAppId, string iosAppId, string winAppId)
	{
	}

	public static bool isAdvertAvailable()
	{
		return false;
	}

	public static void playAdWithOptions(Dictionary<string, object> options)
	{
		onAdFinishedEvent?.Invoke(new AdFinishedEventArgs { IsCompletedView = false });
	}
}
