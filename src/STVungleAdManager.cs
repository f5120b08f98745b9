using System;
using System.Collections.Generic;
using UnityEngine;

public class STVungleAdManager : MonoBehaviour {

	private static Dictionary<string, object> options = new Dictionary<string, object>();
	private static Action<bool> _resultDelegate = null;

	public static void Init()
	{
		Vungle.init(ALSetting.inst.data.vungleAdsAppID, string.Empty, string.Empty);
		Vungle.onAdFinishedEvent -= FinishEvent;
		Vungle.onAdFinishedEvent += FinishEvent;

		options.Clear();
		options.Add("incentivized", true);
		options.Add("userTag", LSHandler.Inst.user.sUidUser);
	}

	/// <summary>
	/// 광고가 재생 가능한 상태인지 여부 리턴.
	/// </summary>
	public static bool IsReady()
	{
		return Vungle.isAdvertAvailable();
	}

	/// <summary>
	/// 광고 재생.
	/// </summary>
	/// <param name="finishedDelegate"> 인자값은 보상여부</param>
	public static void Show(Action<bool> finishedDelegate)
	{
		_resultDelegate = finishedDelegate;
		Vungle.playAdWithOptions(options);
	}

	/// <summary>
	/// 광고 재생 이벤트.
	/// </summary>
	public static void FinishEvent(AdFinishedEventArgs eventParameter)
	{
		if (_resultDelegate != null)
		{
			_resultDelegate(eventParameter.IsCompletedView);
		}
	}



}
