// Stand-in for the AdColony plug-in: no rewarded video (V4VC) is ever available; ShowV4VC shows
// nothing and reports an unrewarded result at once.
public class AdColony
{
	public delegate void V4VCResultDelegate(bool success, string name, int amount);

	public static V4VCResultDelegate OnV4VCResult;

	public static void Configure(string appVersion, string appId, params string[] zoneIds)
	{
	}

	public static void SetCustomID(string customID)
	{
	}

	public static bool IsV4VCAvailable(string zoneID)
	{
		return false;
	}

	public static bool ShowV4VC(bool popup, string zoneID)
	{
		if (OnV4VCResult != null)
			OnV4VCResult(false, string.Empty, 0);
		return false;
	}
}
