/// <summary>
/// Push notifications shown by the device (NativeRemoteNotification).
/// </summary>
public class ALRemoteNotificationManager
{
	/// <summary>
	/// Takes the game's push notifications off the device once the game is open.
	/// </summary>
	public static void ClearAllNotification()
	{
		NativeRemoteNotification.ClearAll();
	}
}
