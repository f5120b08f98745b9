/*
 * Starts Unity Ads and shows video ads, passing each result to the caller of Show. Init must run
 * first: it sets the app ID and fills the shared options with the user id and the result callback,
 * and it does nothing on unsupported platforms.
 */
using System;
using UnityEngine;
using AL;

public class STUnityAdsManager : MonoBehaviour
{
    static System.Action<UnityEngine.Advertisements.ShowResult> _finishedDelegate = null;

    private static UnityEngine.Advertisements.ShowOptions _showOptions = new UnityEngine.Advertisements.ShowOptions();

    public static void Init()
    {
        if (UnityEngine.Advertisements.Advertisement.isSupported)
        {
            UnityEngine.Advertisements.Advertisement.Initialize(ALSetting.inst.data.unityAdsAppID);

            _showOptions.gamerSid = LSHandler.Inst.user.sUidUser;
            _showOptions.resultCallback = ResultCallBack;
        }
    }

	public static bool IsReady()
	{
        return UnityEngine.Advertisements.Advertisement.IsReady();
	}

	public static void Show(System.Action<UnityEngine.Advertisements.ShowResult> finishedDelegate)
	{
        // Only the latest delegate is kept, so a second Show before a result arrives replaces the
        // first one.
        STUnityAdsManager._finishedDelegate = finishedDelegate;
        UnityEngine.Advertisements.Advertisement.Show(null, _showOptions);
	}

	static void ResultCallBack(UnityEngine.Advertisements.ShowResult showResult)
	{
		if (STUnityAdsManager._finishedDelegate != null)
		{
			STUnityAdsManager._finishedDelegate(showResult);
		}
	}
}
