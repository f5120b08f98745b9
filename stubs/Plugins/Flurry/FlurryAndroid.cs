// Stand-in for the Flurry Analytics plug-in for Android: it records nothing outside the process.
public class FlurryAndroid
{
	public static void onStartSession(string apiKey, bool initializeAds, bool enableTestAds)
	{
	}

	public static void setUserID(string userId)
	{
	}
}
