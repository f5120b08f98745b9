/*
 * Chooses a video ad network and hands the caller a two-step callback handshake. Show rebuilds the
 * enabled networks from GameSetting on every call, keyed by each network's configured number, then
 * sorts the keys so networks are tried from the lowest number up. ShowVideo stops at the first
 * network that reports ready and passes willShowDelegate an error type plus a play action; the
 * caller runs play to show the ad, whose completion reaches resultDelegate. Both delegates are
 * static and cleared after one call, so a second Show before the first finishes replaces the
 * pending callbacks. When nothing can play, play only reports false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class FeedVideoADManager : MonoBehaviour
{
    private enum VideoAdType
    {
        UnityAds,
        AdColony,
        VungleAd,
    }

    public enum VideoErrorType
    {
        NoError,
        NotUsedAD,
        NotAbleAD,
    }

    /// <summary>
    /// One-shot completion callback, cleared by CallResult after it fires.
    /// </summary>
    static Action<bool> _resultDelegate = null;
    /// <summary>
    /// One-shot callback that receives the error type and the play action, cleared by CallWillShow.
    /// </summary>
    static Action<VideoErrorType, Action> _willShowDelegate = null;
    /// <summary>
    /// Keyed by configured number, so two networks sharing a number keep only the later one written
    /// in Init (Vungle over AdColony over UnityAds).
    /// </summary>
    static Dictionary<int, VideoAdType> _videoAdData = new Dictionary<int, VideoAdType>();
    static List<VideoAdType> _showVideoTypeList = new List<VideoAdType>();

    public static void Show(Action<VideoErrorType, Action> willShowDelegate, Action<bool> resultDelegate)
    {
        Init();

        _resultDelegate = resultDelegate;
        _willShowDelegate = willShowDelegate;

        if (_videoAdData == null || _videoAdData.Count <= 0)
        {
            // No network is enabled, so the caller gets NotUsedAD with a play action that reports
            // false.
            CallWillShow(VideoErrorType.NotUsedAD, CallFailResult);
        }
        else
        {
            // group の値で昇順ソートしてVideoAdTypeListにAdTypeを格納

            var sortList = _videoAdData.Keys.ToList();
            // With AdColony set to 1 and Vungle set to 2, the list becomes AdColony, Vungle and
            // AdColony is tried first.
            sortList.Sort();

            // The list is static, so it is cleared to drop the order left by an earlier call.
            _showVideoTypeList.Clear();
            for (int i = 0; i < sortList.Count; i++)
            {
                _showVideoTypeList.Add(_videoAdData[sortList[i]]);
            }

            ShowVideo();
        }
    }

    static void Init()
    {
        // Cleared first so a network disabled since the last call is not tried again.
        _videoAdData.Clear();

        if (GameSetting.Inst.IsEnableUnityAds)
        {
            _videoAdData[GameSetting.Inst.EnableUnityAds] = VideoAdType.UnityAds;
        }

        if (GameSetting.Inst.IsEnableAdColony)
        {
            _videoAdData[GameSetting.Inst.EnableAdColony] = VideoAdType.AdColony;
        }

        if (GameSetting.Inst.IsEnableVungleAd)
        {
            _videoAdData[GameSetting.Inst.EnableVungleAd] = VideoAdType.VungleAd;
        }
    }

    static void CallWillShow(VideoErrorType errorType, Action play)
    {
        if (_willShowDelegate != null)
            _willShowDelegate(errorType, play);

        _willShowDelegate = null;
    }

    static void CallFailResult()
    {
        CallResult(false);
    }

    static void CallResult(bool result)
    {
        if (_resultDelegate != null)
            _resultDelegate(result);

        _resultDelegate = null;
    }

    static void ShowVideo()
    {
        // The first network whose Show method returns true has already called CallWillShow, so the
        // loop returns at once.
        for (int i = 0; i < _showVideoTypeList.Count; i++)
        {
            switch (_showVideoTypeList[i])
            {
                case VideoAdType.UnityAds:
                    if (ShowUnityAdsVideo())
                        return;
                    break;
                case VideoAdType.AdColony:
                    if (ShowAdColonyVideo())
                        return;
                    break;
                case VideoAdType.VungleAd:
                    if (ShowVungleAdVideo())
                        return;
                    break;
            }
        }

        // Every network in the list failed its check, so the caller gets NotAbleAD.
        CallWillShow(VideoErrorType.NotAbleAD, CallFailResult);
    }

    static bool ShowUnityAdsVideo()
    {
        return false;
    }

    static bool ShowAdColonyVideo()
    {
        if (!STAdColonyAdManager.IsReady())
            return false;
        // The ad is not shown here; it plays only when the caller runs the passed action, and
        // CallResult receives its outcome.
        CallWillShow(VideoErrorType.NoError, () => { STAdColonyAdManager.Show(CallResult); });
        return true;
    }

    static bool ShowVungleAdVideo()
    {
        if (!STVungleAdManager.IsReady())
        {
            return false;
        }
        CallWillShow(VideoErrorType.NoError, () => { STVungleAdManager.Show(CallResult); });
        return true;
    }

    static bool ShowIronVideo()
    {
        return true;
    }
}
