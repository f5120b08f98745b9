// Stand-in for the device's push notification tray. No push ever arrives here, so there is
// nothing to clear.
using UnityEngine;

public static class NativeRemoteNotification
{
	public static void ClearAll()
	{
		Debug.Log("push notifications cleared");
	}
}
