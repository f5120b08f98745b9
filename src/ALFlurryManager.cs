/*
 * Passes the Flurry key and user IDs to the Android Flurry plugin for session tracking.
 */
#region Using Directives

using UnityEngine;

#endregion

public class ALFlurryManager
{
    static private string flurryKey = string.Empty;

    static public void OnStartSession()
    {
        FlurryAndroid.onStartSession(flurryKey, false, false);
    }

    static public void SetUserID(string userId)
    {
        FlurryAndroid.setUserID(userId);
    }

    /// <summary>
    /// Runs before the first static member is used, so OnStartSession already sees the key.
    /// </summary>
    static ALFlurryManager()
    {
        flurryKey = ((ALSetting.AndroidData)ALSetting.inst.data).flurryKey;
    }

    public ALFlurryManager()
    {
    }
}
