/*
 * Sends AppsFlyer tracking events, each tagged with the current user's ID, through one scene
 * instance. FireStepAtOnce remembers already reported steps as a bit set saved in PlayerPrefs as
 * Base64, so each step is sent once while that data persists. Awake destroys any later duplicate,
 * so inst stays the first instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class STAppsFlyerManager : MonoBehaviour
{
	private const string StepDataKey = "AppsFlyerStepData";
	private const string LevelEventName = "Level Achieved ";
	private const string PurchaseEventName = "Purchase";
	private const string UIDDataName = "uid";

    static private STAppsFlyerManager _inst = null;
	static public STAppsFlyerManager inst { get { return _inst; } }

	void Awake()
	{
		if( _inst != null )
		{
			Destroy( gameObject );
			return;
		}
		_inst = this;
	}

	void Start()
	{
		AppsFlyer.init( ALSetting.inst.data.appsflyerKey );
		AppsFlyer.setAppID( Application.identifier );


		AppsFlyer.loadConversionData( "AppsFlyerTrackerCallbacks", "didReceiveConversionData", "didReceiveConversionDataWithError" );
	}

	public void SetUserID()
	{
		AppsFlyer.setCustomerUserID( LSHandler.Inst.user.sUidUser );
	}

	public void SetPushKey( string key )
	{
		AppsFlyer.setGCMProjectNumber( key );
	}

	public void FireLevelUpEvent( int level )
	{
		AppsFlyer.trackRichEvent( LevelEventName + level.ToString(), MakeDefaultEvent() );
	}

	public void FirePurchaseEvent( float price )
	{
		Dictionary<string, string> eventData = MakeDefaultEvent();
		eventData.Add( "af_currency", "USD" );
		eventData.Add( "af_revenue", price.ToString() );
		eventData.Add( "af_quantity", "1" );

		AppsFlyer.trackRichEvent( PurchaseEventName, eventData );
	}

	public void FireStep( SSEventChecker.Step step )
	{
		AppsFlyer.trackRichEvent( step.ToString() , MakeDefaultEvent() );
	}

	/// <summary>
	/// The saved bit is set before the event is sent, so repeated calls with the same step send it
	/// only once.
	/// </summary>
	public void FireStepAtOnce( SSEventChecker.Step step )
	{
		if( !IsCheckedStepData( step ) )
		{
			SaveStepData( (int)(step) );
			FireStep( step );
		}
	}

	private Dictionary<string, string> MakeDefaultEvent()
	{
		return new Dictionary<string, string>() {
										{ UIDDataName, LSHandler.Inst.user.sUidUser }
									};
	}

	/// <summary>
	/// Step n is bit n % 8 of byte n / 8; for step 10 that is mask 4 in byte 1. Bytes not yet saved
	/// count as unset, and any failure reading or decoding the data returns false.
	/// </summary>
	private bool IsCheckedStepData( SSEventChecker.Step step )
	{
		try
		{
			int idx = (int)(step);
			int divide = idx / 8;				// 1비트만 읽어도 되는데 round 가 걸리기 때문에 256 단위로 돌림
			int remainder = 1 << (idx % 8);
			byte[] data = LoadStepData();
			if( divide < data.Length && (data[divide] & remainder) != 0 )
			{
				return true;
			}
		}
		catch( System.Exception )
		{
		}
		return false;
	}

	/// <summary>
	/// The array grows only up to the byte this step needs, then the whole set is re-encoded and
	/// stored; any exception is swallowed and leaves the stored set as it was.
	/// </summary>
	private void SaveStepData( int step )
	{
		try
		{
			int divide = step / 8;				// 1비트만 읽어도 되는데 round 가 걸리기 때문에 256 단위로 돌림
			int remainder = 1 << (step % 8);
			byte[] data = LoadStepData();
			if( data.Length <= divide )
			{
				System.Array.Resize( ref data, divide + 1 );
			}
			data[divide] = (byte)(data[divide] | remainder);
			PlayerPrefs.SetString( StepDataKey, EncodeStepData( data ) );
		}
		catch( System.Exception )
		{
		}
	}
	
	private byte[] LoadStepData()
	{
		if( !PlayerPrefs.HasKey( StepDataKey ) )
		{
			return new byte[0];
		}
		return DecodeStepData( PlayerPrefs.GetString( StepDataKey, string.Empty ) );
	}

	private string EncodeStepData( byte[] data )
	{
		return System.Convert.ToBase64String( data );
	}

	private byte[] DecodeStepData( string data )
	{
		return System.Convert.FromBase64String( data );
	}
}
