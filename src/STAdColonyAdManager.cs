/*
 * Wraps AdColony rewarded video for one configured zone: Init sets the user ID and configures the
 * app, IsReady checks availability, and Show stores a callback and plays the ad. The static
 * constructor hooks the result event, which passes only the success flag to the most recently
 * stored callback.
 */
using UnityEngine;

public class STAdColonyAdManager
{
	static private AdColony.V4VCResultDelegate _resultDelegate;
	static private System.Action<bool> _finishedDelegate = null;

	static STAdColonyAdManager()
	{
		AdColony.OnV4VCResult = OnV4VCResult;
	}

	static public void Init()
	{
		AdColony.SetCustomID( LSHandler.Inst.user.sUidUser );
		AdColony.Configure( LSUIHandler.GetAppVersionString(), ALSetting.inst.data.adColonyAppID, new string[] {ALSetting.inst.data.adColonyZoneID} );
	}

	static public bool IsReady()
	{
		return AdColony.IsV4VCAvailable( ALSetting.inst.data.adColonyZoneID );
	}

	static public void Show( System.Action<bool> finishedDelegate )
	{
		_finishedDelegate = finishedDelegate;
		AdColony.ShowV4VC( false, ALSetting.inst.data.adColonyZoneID );
	}

	static private void OnV4VCResult( bool success, string currencyName, int currencyAwarded )
	{
		if( _finishedDelegate != null )
		{
			_finishedDelegate( success );
		}
	}
}
