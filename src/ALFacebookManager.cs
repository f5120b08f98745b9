/*
 * Wraps the Facebook SDK in one scene singleton that initializes it on Awake, links the Facebook
 * login to the game account through LSHandler, fetches the user's name, posts screenshot brags and
 * logs app events. Login runs FBLogin, then CheckLoginResult, then the CheckFBUserId coroutine,
 * and every path out of that chain hides the loading view. The coroutines wait for both isInit and
 * the game login. The isCheckingLogin flag is shared so CheckFb stays out of an in-progress link.
 * Steps fired once are remembered as bits in a Base64 string in PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;

public class ALFacebookManager : MonoBehaviour 
{
    /// <summary>
    /// PlayerPrefs key holding the step bitset, stored as Base64 text.
    /// </summary>
    const string StepDataKey = "FacebookStepData";

    const string LevelEventName = "Level Achieved";

	/// <summary>
	/// Set by the first instance to reach Awake; later instances destroy themselves.
	/// </summary>
	static ALFacebookManager _inst = null;

	/// <summary>
	/// Becomes true only in OnInitComplete; it gates ActivateApp on resume and all event logging.
	/// </summary>
	bool isInit = false;
	/// <summary>
	/// Set when FBLogin starts and cleared on each path that ends the login check, so CheckFb bails
	/// out instead of logging out while a link is being made.
	/// </summary>
	bool isCheckingLogin = false;

	[HideInInspector]
	public string fbName = string.Empty;


	public static ALFacebookManager Inst
	{
		get { return _inst; }
	}
	
	[HideInInspector]
	public string userID
	{
		// Empty when the SDK has no current access token, so callers test with IsNullOrEmpty
		// rather than null.
		get { return AccessToken.CurrentAccessToken == null ? string.Empty : AccessToken.CurrentAccessToken.UserId; }
	}

	[HideInInspector]
	public string acccessToken
	{
		get { return AccessToken.CurrentAccessToken == null ? string.Empty : AccessToken.CurrentAccessToken.TokenString; }
	}


	void Awake()
	{
		useGUILayout = false;
		// A duplicate keeps the existing singleton, removes its own GameObject and never calls
		// Init.
		if (Inst)
		{
			Destroy(gameObject);
			return;
		}
		_inst = this;
		
		Init();
	}
	
	void OnApplicationPause(bool pauseStatus)
	{
		// Reports activation again only when resuming (pauseStatus false), and only after init has
		// completed.
		if(!pauseStatus && isInit)
			FB.ActivateApp();
	}
	
	void Init()
	{
		if(isInit)
			return;
		
		FB.Init(OnInitComplete, OnHideUnity);
	}
	
	void OnInitComplete()
	{
		Debug.Log(AL.Logger.Write("FB.Init completed: Is user logged in? " + FB.IsLoggedIn));
		isInit = true;

		FB.ActivateApp();
	}
	

	void OnHideUnity(bool isGameShown)
	{
		Debug.Log(AL.Logger.Write("FB.Hide"));
	}
	
	
	// Check User id.
	public IEnumerator CheckFb()
	{
		// Yielding 0 waits one frame per check until the SDK is initialized and the game account
		// is logged in.
		while(!isInit || LoginManager.Inst == null || !LoginManager.Inst.isLogin)
			yield return 0;
		// Tested after the wait, so a login started meanwhile also suppresses the check.
		if(isCheckingLogin)
			yield break;
				
		string FBUserId = this.userID;
		
		// When Facebook is logged in, a matching linked uidFb only refreshes the name; no linked
		// id or a different one logs out. When Facebook is not logged in, nothing happens.
		if(FB.IsLoggedIn && !string.IsNullOrEmpty(FBUserId))
		{
			if(!string.IsNullOrEmpty(LSHandler.Inst.uidFb) && LSHandler.Inst.uidFb == FBUserId)
			{
				// ok
				GetFBName(() => {});
			}
			else
			{
				FBLogout();
			}
		}
	}

	
	
	public void ShowLoginPopup()
	{
		if(FB.IsLoggedIn)
			return;
		
		PopupManager.Inst.ShowFBLoginPopup();
	}


	public void ShowLoginPopupForBrag(System.Action loginSuccess)
	{
		if(FB.IsLoggedIn)
			return;
		
		PopupManager.Inst.ShowFBLoginPopupForBrag(loginSuccess);
	}
	
	
	public void FBLogin(System.Action cb)
	{
		// Already logged in: the callback runs at once and no loading view is shown.
		if(FB.IsLoggedIn)
		{
			cb();
			return;
		}
		
		Debug.Log(AL.Logger.Write("FB.Login Call"));		
		SceneManager.Inst.ShowLoadingView(0.3f);
		
		// 게임 계정 로그인 상태 체크.
		bool isGameLogin = LoginManager.Inst.isLogin;
		isCheckingLogin = true;				

		// permission...
		FB.LogInWithPublishPermissions(new List<string>() { "publish_actions" }, delegate(ILoginResult result) {
			
			// The permission list asks for publish_actions, and the result is routed to
			// CheckLoginResult along with the callback.
			CheckLoginResult(result, isGameLogin, cb);
		});
	}
	

	void CheckLoginResult(ILoginResult result, bool isGameLogin, System.Action cb)
	{
		Debug.Log(AL.Logger.Write("FB.Login : " + userID));
		// An SDK error and a result with no login both hide the loading view, clear the flag and
		// show the same alert; cb is not called on either path.
		if(!string.IsNullOrEmpty(result.Error))
		{
			SceneManager.Inst.HideLoadingView();
			isCheckingLogin = false;

			Debug.Log(AL.Logger.Write("FB.Login Error : " + result.Error));

			SSAlertView.ShowConfirmAlertView(UIText.FACEBOOK_ALERT_LOGIN_FAIL_CANCEL);
		}
		else if(!FB.IsLoggedIn)
		{
			SceneManager.Inst.HideLoadingView();
			isCheckingLogin = false;
			
			SSAlertView.ShowConfirmAlertView(UIText.FACEBOOK_ALERT_LOGIN_FAIL_CANCEL);
		}
		else
		{
			if(isGameLogin == true || LoginManager.Inst.isLogin == true)
			{
				// The coroutine is started by its string name with one argument, so renaming
				// CheckFBUserId breaks this call without a compile error.
				StartCoroutine("CheckFBUserId", cb);
			}
			else
			{
				// Without a game account there is nothing to link, so the flow finishes and cb
				// runs directly.
				SceneManager.Inst.HideLoadingView();
				isCheckingLogin = false;
				cb();
			}
		}
	}
	
	IEnumerator CheckFBUserId(System.Action cb)
	{
		while(!isInit || LoginManager.Inst == null || !LoginManager.Inst.isLogin)
			yield return 0;
		
		string FBUserId = this.userID;
		// An empty uidFb means no link exists yet, so the Facebook id is sent to the server.
		// Otherwise the stored id is compared with the current one.
		if(string.IsNullOrEmpty(LSHandler.Inst.uidFb))
		{
			// The loading view is shown again because doFbSet is asynchronous; its callback hides
			// it.
			SceneManager.Inst.ShowLoadingView(0.3f);
			// 최초 1회 연동 중... 신규 연동 요청.
			LSHandler.Inst.doFbSet(FBUserId, delegate(object doFbSetResult) 
			{
				SceneManager.Inst.HideLoadingView();
				isCheckingLogin = false;
				
				// A null result means the link succeeded. Any other result is cast to string:
				// FB_NOT_UNIQUE maps to localized text and other strings are shown as they are. cb
				// is not called on failure.
				if(doFbSetResult == null)
				{
					GetFBName(cb);
				}
				else
				{
					string alertMessage;
					switch((string)doFbSetResult)
					{
					case "FB_NOT_UNIQUE":
						alertMessage = DatatableManager.GetUIText(UIText.FACEBOOK_ALERT_FB_NOT_UNIQUE);
						break;
					default:
						alertMessage = (string)doFbSetResult;
						break;
					}
					SSAlertView.ShowConfirmAlertView(alertMessage);
				}
			});
		}
		else
		{
			SceneManager.Inst.HideLoadingView();
			isCheckingLogin = false;
			
			// 연동된 계정과 다른 페이스북 계정 로그인 상황.
			if(LSHandler.Inst.uidFb == FBUserId)
			{
				GetFBName(cb);
			}
			else
			{
				// 연동된 계정과 다른 경우... 로그아웃 처리...
				SSAlertView.ShowConfirmAlertView(UIText.FACEBOOK_ALERT_DIFF_FB);
				// When the Facebook account differs from the linked one, the user is logged out
				// and cb is never called.
				FBLogout();
			}
		}
	}
	
	void GetFBName(System.Action cb)
	{
		// Cleared first so a failed request leaves no stale name; the request callback always ends
		// by calling cb.
		fbName = string.Empty;
		FB.API("me?fields=name", HttpMethod.GET, result => 
		{
			if (string.IsNullOrEmpty(result.Error))
			{
				var dictResult = result.ResultDictionary as Dictionary<string, object>;
				if (dictResult != null && dictResult.ContainsKey("name"))
				{
					fbName = dictResult["name"].ToString();
				}
			}
			else
			{
				// GetErrorCode yields -1 when no code is present, so only code 190 triggers a
				// logout.
				var errorCode = GetErrorCode(result.ResultDictionary as Dictionary<string, object>);
				
				//コード190はアクセストークンが無効(http://developers.facebook.com/docs/reference/api/errors/)
				if (errorCode == 190)
				{
					FBLogout();
				}
			}

			cb();
		});
	}
	
	
	public void FBLogout()
	{
		Debug.Log(AL.Logger.Write("FB.Logout Call"));
		FB.LogOut();
	}
	
	
	public void FBBrag(long uidServant) {
		if(FB.IsLoggedIn) {
			_Brag(uidServant);
		}
		else {
			// The popup callback checks the login again before posting, because the popup may
			// close without a login.
			ShowLoginPopupForBrag(() => {
				if(FB.IsLoggedIn) {
					_Brag(uidServant);
				}
			});
		}
	}
	
	void _Brag(long uidServant) 
	{
		// An unknown servant uid posts nothing.
		if(LSHandler.Inst.servants.ContainsKey(uidServant) == false)
			return;
		
		var dt = Datatable.Inst.dtServant[LSHandler.Inst.servants[uidServant].idServant];
		string storeCode = GetCodeString(dt.typeID);
		
		// Both bars are switched before MakeScrenShot, so the capture shows them in that state.
		TopBar.Inst.ApplySecretFilter();
		BottomBar.Inst.ApplySecretFilter();

		Texture2D tempTexture = Camera.main.GetComponent<UICamera>().MakeScrenShot();
		
		byte[] byteScreenShot = tempTexture.EncodeToPNG();		
		// Only the PNG bytes are needed after encoding, so the texture is destroyed at once.
		Object.Destroy (tempTexture);
		
		WWWForm form = new WWWForm();  		
		form.AddBinaryData("image", byteScreenShot);
		
		SceneManager.Inst.ShowLoadingView(0.3f);
		// Uploads the PNG as the multipart field "image". The two checks on res.Error are mutually
		// exclusive, so exactly one alert appears.
		FB.API("me/photos", HttpMethod.POST, (IGraphResult res) =>
		{
			SceneManager.Inst.HideLoadingView();
			if(res.Error != null)
			{
				SSAlertView.ShowConfirmAlertView(UIText.FACEBOOK_SHARE_PREPARE);
			}
			
			if(res.Error == null)
			{
				SSAlertView.ShowConfirmAlertView(UIText.FACEBOOK_BRAG_COMPLETE);
			}

		}, form);
	}
	
	/// <summary>
	/// Reads dic["error"]["code"] and returns -1 for a null dictionary, missing keys or a
	/// non-dictionary error. The (long) unboxing works only if the code is boxed as long; another
	/// numeric type throws InvalidCastException.
	/// </summary>
	long GetErrorCode(Dictionary<string, object> dic)
	{
		if (dic != null)
		{
			if (dic.ContainsKey("error"))
			{
				var errorDic = dic["error"] as Dictionary<string, object>;
				if (errorDic != null)
				{
					if (errorDic.ContainsKey("code"))
					{
						return (long)errorDic["code"];
					}
				}
			}
		}
		return -1;
	}

	public string GetCodeString(int idServant)
	{
		return GameSetting.Inst.StoreURLText;
	}

	public void FireLevelUpEvent(int level)
	{
        // Events raised before SDK init are dropped, not queued.
        if (!isInit)
            return;

        var logEvent = new Dictionary<string, object>();
        logEvent["UID"] = LSHandler.Inst.user.sUidUser;
        logEvent["LEVEL"] = level;
        // Logged with a valueToSum of 0 and the parameters UID and LEVEL.
        FB.LogAppEvent(LevelEventName, 0.0f, logEvent);
	}

	public void FirePurchaseEvent(float price)
	{
        if (!isInit)
            return;

        // The currency is fixed to USD whatever the price source.
        FB.LogPurchase(price, "USD");
    }

    public void FireStep(SSEventChecker.Step step)
    {
        if (!isInit)
            return;

        var logEvent = new Dictionary<string, object>();
        logEvent["UID"] = LSHandler.Inst.user.sUidUser;
        FB.LogAppEvent(step.ToString(), 0.0f, logEvent);

        // FireStep always logs and then sets the step's bit; only FireStepAtOnce consults that
        // bit.
        SaveStepData((int)step);
    }

    public void FireStepAtOnce(SSEventChecker.Step step)
    {
        // The event is logged only the first time on this device, as recorded in PlayerPrefs.
        if (IsCheckedStepData(step))
            return;

        FireStep(step);
    }

    // 스텝 하나당 비트를 대응시켜, 비트 길이안에서 발생시킨 스텝을 체크하도록 함.

    public bool IsCheckedStepData(SSEventChecker.Step step)
    {
        try
        {
            // Example: step 10 gives index 1 and flag 1 << 2 = 4, so it is checked when byte 1 has
            // bit 4. A byte past the end means unchecked, and any decode error falls to the catch
            // and returns false.
            int i = (int)step;
            int index = i / 8; // skip front bytes.
            int flag = 1 << (i % 8); // get flag for bit check.

            byte[] data = LoadStepData();
            return index < data.Length && (data[index] & flag) != 0;
        }
        catch (System.Exception)
        {
        }

        return false;
    }

    void SaveStepData(int step)
    {
        try
        {
            // Example: with no saved data, step 10 grows the array to 2 zero bytes and sets
            // data[1] to 4. Bits of other steps are kept, and an exception means nothing is
            // written.
            int index = step / 8; // skip front bytes.
            int flag = 1 << (step % 8); // get flag for bit marking.

            byte[] data = LoadStepData();

            if (data.Length <= index)
                System.Array.Resize(ref data, index + 1);

            data[index] |= (byte)flag;
            PlayerPrefs.SetString(StepDataKey, EncodeStepData(data));
        }
        catch (System.Exception)
        {
        }
    }

    byte[] LoadStepData()
    {
        // A missing key reads as an empty array. Text that is not valid Base64 throws
        // FormatException, which both callers catch.
        if (!PlayerPrefs.HasKey(StepDataKey))
            return new byte[0];

        return DecodeStepData(PlayerPrefs.GetString(StepDataKey, string.Empty));
    }

    string EncodeStepData(byte[] data)
    {
        // Base64 lets the raw bytes be stored through PlayerPrefs.SetString.
        return System.Convert.ToBase64String(data);
    }

    byte[] DecodeStepData(string data)
    {
        return System.Convert.FromBase64String(data);
    }
}
