using UnityEngine;

public class StartMenuLogic : LSSceneLogic
{
	enum StartMenu
	{
		First,
		Continue,
		NicknameConfirm,
		NicknameCancel,
		ContinueConfirm,
		ContinueCancel,
		PasscodeConfirm,
		PasscodeCancel,
		InformationUID,
		ContinueFormUID,
		ContinueFormFacebook,
		ContinueFormBack,
		CodeConfirm,
		CodeCancel,
		InformationVoice = 15,
		CountinueFormGoogle,
		CountinueFormGameCenter,
	};

	enum Popup
	{
		Select = 0,
		InputNickname,
		InputUID,
		InputPasscode,
		InformationUID,
		ContinueForm = 8,
		InputCode = 6,
		InformationVoice,
		None,
	}

	[SerializeField] UILabel stateLabel;
	[SerializeField] UILabel versionLabel;
	[SerializeField] UIView[] popups;

	[SerializeField] UILabel nicknameLabel;
	[SerializeField] UILabel emailLabel;
	[SerializeField] UILabel uidLabel;
	[SerializeField] UILabel codeLabel;

	ServantCardGetPlayer _servantCardGetPlayer = null;


	protected override void SceneInit()
	{
		base.SceneInit();
		Global.Inst.evtUpdateState += OnUpdateState;

		var versionText = DatatableManager.GetUIText(UIText.GAMESETTING_VERSION);
		versionLabel.text = string.Format(versionText, LSUIHandler.GetAppVersionString());

		SSEventChecker.inst.CheckStep(SSEventChecker.Step.Show_StartMenu);
	}

	protected override void ShowAnimation( System.Action endOfShowAnimation, System.Action endedShowAnimationEvent )
	{
		endOfShowAnimation();
		ShowPopup((LSHandler.Inst.IsExistAccountConfig()) ? Popup.InputUID : Popup.Select, null);
	}

	protected override void HideAnimationAfterLodeNewScene( System.Action endOfHideAnimation )
	{
		base.HideAnimationAfterLodeNewScene(endOfHideAnimation);

		if(SceneManager.Inst.nextSceneName == "Home" || SceneManager.Inst.nextSceneName == "Notice")
		{
			TopBar.Inst.ShowAnimation(true, 0.3f);
			BottomBar.Inst.ShowAnimation(true, 0.3f);
		}
	}

	public override bool WillHideScene()
	{
		Global.Inst.evtUpdateState -= OnUpdateState;
		return base.WillHideScene();
	}


	public void OnDestroy()
	{
		Global.Inst.evtUpdateState -= OnUpdateState;
	}


	void OnUpdateState(Global.LoadState state)
	{
		stateLabel.text = ResourceMakerLogic.GetStateMessage(state);
	}	



	void ShowPopup(Popup index, System.Action endOfAnimation)
	{
		if (index == Popup.InputNickname)
		{
			SSEventChecker.inst.CheckStep(SSEventChecker.Step.Show_NewAndNickMenu);
		}

		AnimationEffect.PopupShowAnimation(popups[ (int)index ], endOfAnimation);
	}

	void HidePopup(Popup index, System.Action endOfAnimation)
	{
		AnimationEffect.PopupHideAnimation(popups[ (int)index ], endOfAnimation);
	}

	// The invitation code, offered to a new account (TutorialManager.CheckAndStart).
	public void ShowCodePopup()
	{
		ShowPopup(Popup.InputCode, null);
	}

	
	void TouchMenuButton(UIButton button)
	{
		StartMenu marker = (StartMenu)button.marker;
		switch(marker)
		{
		case StartMenu.First:
			HidePopup(Popup.Select, () => { ShowPopup(Popup.InputNickname, null); });
			break;

		case StartMenu.Continue:
			// 리뷰용 체크
			if(GameSetting.Inst.AppStoreInReview == 1)
			{
				HidePopup(Popup.Select, () => { ShowPopup(Popup.InputNickname, null); });
			}
			else
			{
				HidePopup(Popup.Select, () => { ShowPopup(Popup.ContinueForm, null); });
			}
			break;

		case StartMenu.NicknameConfirm:
			popups[(int)Popup.InputNickname].gameObject.SendMessage("TouchMenuButton", button);
			if(nicknameLabel.text.Length < 2)
			{
				SSAlertView.ShowConfirmAlertView(UIText.STARTMENU_INVALIDNICKNAME);
			}
			else
			{
				HidePopup(Popup.InputNickname, () => { 
					button.marker = (int)StartMenu.PasscodeConfirm;
					TouchMenuButton(button);
				});
			}
			break;

		case StartMenu.NicknameCancel:
			popups[(int)Popup.InputNickname].gameObject.SendMessage("TouchMenuButton", button);
			HidePopup(Popup.InputNickname, () => { ShowPopup(Popup.Select, null); });
			break;

		case StartMenu.ContinueConfirm:
			popups[(int)Popup.InputUID].gameObject.SendMessage("TouchMenuButton", button);
			var cu = popups[(int)Popup.InputUID].GetComponent<ChangeUID>();
			long uid = 0;
			string passcode = string.Empty;
			cu.GetUIDAndPasscode(ref uid, ref passcode);
			if(uid == 0)
			{
				SSAlertView.ShowConfirmAlertView(UIText.STARTMENU_INVALIDUID);
			}
			else if(!cu.CheckPasscodeRule(passcode))
			{
				SSAlertView.ShowConfirmAlertView(UIText.GAMESETTING_INVALIDPASSCODE);
			}
			else
			{
				Login(LSHandler.ConvertUIDUser(uid), passcode);
			}
			break;

		case StartMenu.ContinueCancel:
			popups[(int)Popup.InputUID].gameObject.SendMessage("TouchMenuButton", button);
			HidePopup(Popup.InputUID, () => { ShowPopup(Popup.ContinueForm, null); });
			break;

		case StartMenu.PasscodeConfirm:
			button.isDisabled = true;
			popups[(int)Popup.InputPasscode].gameObject.SendMessage("TouchMenuButton", button);
			Signup(nicknameLabel.text, AL.Util.ToSHA1(GeneratePasscodeSeed()), emailLabel.text);
			break;
		
		case StartMenu.PasscodeCancel:
			popups[(int)Popup.InputPasscode].gameObject.SendMessage("TouchMenuButton", button);
			HidePopup(Popup.InputPasscode, () => { ShowPopup(Popup.InputNickname, null); });
			break;

		case StartMenu.InformationUID:
			HidePopup(Popup.InformationUID, () => { LoginManager.Inst.Login(() => { TutorialManager.CheckAndStart(); }); });
			break;

		case StartMenu.InformationVoice:
			HidePopup(Popup.InformationVoice, () => { LoginManager.Inst.Login(() => { TutorialManager.CheckAndStart(); }); });
			break;

		case StartMenu.ContinueFormUID:
			HidePopup(Popup.ContinueForm, () => { ShowPopup(Popup.InputUID, null); });
			break;

		case StartMenu.ContinueFormFacebook:
			FBLogin();
			break;
		
		case StartMenu.ContinueFormBack:
			HidePopup(Popup.ContinueForm, () => { ShowPopup(Popup.Select, null); });
			break;

		case StartMenu.CodeConfirm: //코드 입력 화면에서 확인 버튼처리
		{
			popups[(int)Popup.InputCode].gameObject.SendMessage("TouchMenuButton", button);
			if(codeLabel.text.Length < 1)
			{
				SSAlertView.ShowConfirmAlertView(UIText.STARTMENU_ALERT_INVALIDCODE);
			}
			else
			{
				CheckCode(codeLabel.text);
			}
			break;
		}
		case StartMenu.CodeCancel: //코드 입력 취소 
		{
			popups[(int)Popup.InputCode].gameObject.SendMessage("TouchMenuButton", button);
			TutorialManager.SetSkipCode();
			TutorialManager.CheckAndStart();
			break;
		}
		case StartMenu.CountinueFormGoogle:
		{
			GoogleLogin();
			break;
		}
		}
	}

	public static void OpeningMovivePlay()
	{
		#if UNITY_EDITOR
		#else
		Handheld.PlayFullScreenMovie ("Opening_movie.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput);
		#endif
	}

	static string GeneratePasscodeSeed()
	{
		byte[] bytes = new byte[32];
		System.Security.Cryptography.RandomNumberGenerator.Create().GetBytes(bytes);
		return System.BitConverter.ToString(bytes).Replace("-", "");
	}

	void Signup(string name, string passcode, string email)
	{
		LoginManager.Inst.Signup(name, passcode, email, () => {
			LoginManager.Inst.Login(() => {
				MonoSingle<FictionNotice>.mThis.Run(() => {
					StartMenuLogic.OpeningMovivePlay();
					TutorialManager.CheckAndStart();
				});
			});
		});
	}

	void Login(long uid, string passcode)
	{
		if(passcode != null && passcode != string.Empty)
		{
			passcode = AL.Util.ToSHA1(passcode);
		}

		LoginManager.Inst.Login(uid, passcode, () => {
			LoginSuccess();
		});
	}
	
	void FBLogin()
	{
		ALFacebookManager.Inst.FBLogin(() => {
			LSHandler.Inst.doFbLogin(ALFacebookManager.Inst.acccessToken, (object doFbLoginResult) => {
				if(doFbLoginResult == null)
				{
					LoginManager.Inst.Login(() => {
						LoginSuccess();
					});
				}
				else
				{
					ALFacebookManager.Inst.FBLogout();
					SSAlertView.ShowConfirmAlertView(DatatableManager.GetServerErrorText((string)doFbLoginResult));
				}
			});
		});
	}

	void GoogleLogin()
	{
		STGooglePlayGameServicesManager.inst.Authenticate((bool success ) => {
			if (!success) {
				SSAlertView.ShowConfirmAlertView(UIText.GOOGLE_LOGIN_FAIL);
			} else {
				DoGoogleLogin(STGooglePlayGameServicesManager.inst.userID);
			}
		}, false );
	}

	void DoGoogleLogin(string uidGoogle) {
		SceneManager.Inst.ShowLoadingView(0.3f);
		LSHandler.Inst.doGoogleLogin2(uidGoogle, (object googleLoginResult) => {
			SceneManager.Inst.HideLoadingView();
			if (googleLoginResult == null) {
				LoginManager.Inst.Login(() => {
					LoginSuccess();
				});
			} else {
				if ((string)googleLoginResult == "GOOGLE_LOGIN_FAIL") {
					googleLoginResult = DatatableManager.GetUIText(UIText.GOOGLE_NOT_FOUND_ID);
				}
				SSAlertView.ShowConfirmAlertView((string)googleLoginResult, (UIAlertView alertView) => {
					STGooglePlayGameServicesManager.inst.SignOut();
				});
			}
		});
	}

	void GameCenterLogin()
	{
		STGameCenterManager.inst.Authenticate((bool success ) => {
			if (!success) {
				SSAlertView.ShowConfirmAlertView(UIText.GAMECENTER_LOGIN_FAIL);
			} else {
				DoGameCenterLogin(STGameCenterManager.inst.userID);
			}
		}, false );
	}

	void DoGameCenterLogin(string uidGameCenter) {
		SceneManager.Inst.ShowLoadingView(0.3f);
		LSHandler.Inst.doGameCenterLogin(uidGameCenter, (object gameCenterLoginResult) => {
			SceneManager.Inst.HideLoadingView();
			if (gameCenterLoginResult == null) {
				LoginManager.Inst.Login(() => {
					LoginSuccess();
				});
			} else {
				if ((string)gameCenterLoginResult == "GAMECENTER_LOGIN_FAIL") {
					gameCenterLoginResult = DatatableManager.GetUIText(UIText.GAMECENTER_LOGIN_FAIL);
				}
				SSAlertView.ShowConfirmAlertView((string)gameCenterLoginResult);
			}
		});
	}

	

	void LoginSuccess()
	{
		TutorialManager.CheckAndStart();
	}

	void MakeServantCardGetPlayer()
	{
		if (_servantCardGetPlayer != null)
			return;

		_servantCardGetPlayer = ServantCardGetPlayer.Make (_guideObject.transform);
		_servantCardGetPlayer.transform.localPosition = new Vector3( _servantCardGetPlayer.transform.localPosition.x,
			_servantCardGetPlayer.transform.localPosition.y, -1100.0f
		);
		_servantCardGetPlayer.SetHideDelegate( () => {
			TutorialManager.CheckAndStart();
		});
		_servantCardGetPlayer.gameObject.SetActive (false);
	}

	void CheckCode(string code)
	{
		SceneManager.Inst.ShowLoadingView(0.3f);
		LSHandler.Inst.doFbCode(code, (object doFbCodeResult)=>{
			SceneManager.Inst.HideLoadingView();
			if (doFbCodeResult == null)	//성공
			{
				TutorialManager.SetSkipCode();
				long servantId = 0;
				foreach (LSHandler.Reward data in LSHandler.Inst.rewards)
				{
					if (LSHandler.isCorrectReward(data, "fbCode", "Servant")) {
						servantId = long.Parse(data.values[0]);
					}
				}
				MakeServantCardGetPlayer();
				_servantCardGetPlayer.Play( servantId );
			}
			else //실패
			{
				string alertMessage;
				if((string)doFbCodeResult == "FB_CODE_INVALID")
				{
					alertMessage = DatatableManager.GetUIText(UIText.STARTMENU_ALERT_INVALIDCODE);
				}
				else
				{
					alertMessage = (string)doFbCodeResult;
				}

				SSAlertView.ShowConfirmAlertView (alertMessage);
			}
		});
	}

}
