/*
 * Settings scene. Menu buttons open other scenes, and two popups take a coupon or a code typed on
 * the touch-screen keyboard. Update polls the open keyboard each frame and mirrors its text into
 * either the coupon labels, four characters each, or the code label, depending on the _inputType
 * set by ShowKeyboard. Confirming sends the text to LSHandler and shows the loading view until the
 * callback returns. A null result counts as success, and a string result becomes an alert message.
 */
using UnityEngine;

public class SettingMainLogic : LSSceneLogic
{
	private enum InputType
	{
		COUPON,
		CODE
	}

	private enum MenuButton
	{
		BravatiaSetting,
		GameInformation,
		Coupon,
		Code,
		Help
	}

	[SerializeField]
	private UIViewContainer _viewContainer;

	[SerializeField]
	private UIView _couponPopupView;

	[SerializeField]
	private UILabel[] _couponLabels;

	[SerializeField]
	private UIView _codePopupView;

	[SerializeField]
	private UILabel _codeLabel;

	[SerializeField]
	private GameInformationPopup gameInformationPopup;

	private InputType _inputType;

	private TouchScreenKeyboard _keyboard;

	private ServantCardGetPlayer _servantCardGetPlayer;

	public override void Update()
	{
		base.Update();
		if (!(_keyboard != null))
		{
			return;
		}
		switch (_inputType)
		{
		case InputType.COUPON:
		{
			// Input is capped at 16 characters by writing the truncated text back to the keyboard.
			if (_keyboard.text.Length > 16)
			{
				_keyboard.text = _keyboard.text.Substring(0, 16);
			}
			// Example: ten characters give ceil(10 / 4) = 3 labels, holding characters 0-3, 4-7
			// and 8-9, and the later labels are cleared. The Min covers the case where there are
			// fewer labels than the text needs.
			int filledLabels = UnityEngine.Mathf.Min(_couponLabels.Length, UnityEngine.Mathf.CeilToInt((float)_keyboard.text.Length / 4f));
			for (int j = 0; j < filledLabels; j++)
			{
				_couponLabels[j].text = _keyboard.text.Substring(j * 4, UnityEngine.Mathf.Min(4, _keyboard.text.Length - 4 * j));
			}
			for (int k = filledLabels; k < _couponLabels.Length; k++)
			{
				_couponLabels[k].text = string.Empty;
			}
			break;
		}
		case InputType.CODE:
			_codeLabel.text = _keyboard.text;
			break;
		}
	}

	protected override void SceneInit()
	{
		base.SceneInit();
		SceneManager.Inst.SetDefaultBackbuttonDelegate();
		// These literals equal positions in MenuButton. Coupon (2) is added only while
		// IsAppStoreInReview is false and the coupon switch is on. Code (3) is added under the
		// same conditions, and only when uidFbPresent is 0.
		_viewContainer.SetViews(0, 1, 4);
		if (!GameSetting.Inst.IsAppStoreInReview && GameSetting.Inst.IsEnableCouponCodeAndroid)
		{
			bool hasNoFacebook = LSHandler.Inst.user.uidFbPresent == 0;
			_viewContainer.AddViews(2);
			if (hasNoFacebook)
			{
				_viewContainer.AddViews(3);
			}
		}
	}

	private void MakeServantCardGetPlayer()
	{
		// The player is made once and reused for later codes.
		if (_servantCardGetPlayer != null)
		{
			return;
		}
		_servantCardGetPlayer = ServantCardGetPlayer.Make(_guideObject.transform);
		// Its z is set to -1100, and it is left inactive after creation.
		_servantCardGetPlayer.transform.localPosition = new Vector3(_servantCardGetPlayer.transform.localPosition.x, _servantCardGetPlayer.transform.localPosition.y, -1100f);
		// When the card display hides, the code popup closes and the Code menu entry is removed.
		_servantCardGetPlayer.SetHideDelegate(delegate
		{
			TouchCodeCloseButton(null);
			_viewContainer.RemoveViews(3);
		});
		_servantCardGetPlayer.gameObject.SetActive(value: false);
	}

	public void TouchBackButton(UIButton button)
	{
		SceneManager.Inst.BackSceneAsync();
	}

	public void TouchGameInquiryButton(UIButton button)
	{
		SceneManager.Inst.LoadSceneAsync("GameInquiry");
	}

	public void TouchOfficialHomePageButton(UIButton button)
	{
		Application.OpenURL(GameSetting.Inst.OfficialHomePageText);
	}

	public void TouchGameSettingButton(UIButton button)
	{
		LSUIHandler.Inst.gameSettingTapType = GameSettingTapType.Common;
		SceneManager.Inst.LoadSceneAsync("GameSetting");
	}

	public void TouchHelpButton(UIButton button)
	{
		SceneManager.Inst.LoadSceneAsync("Help");
	}

	public void TouchNaverSettingButton(UIButton button)
	{
	}

	public void TouchGameInformationButton(UIButton button)
	{
		SceneManager.Inst.LoadSceneAsync("GameInformation");
	}

	public void TouchCouponButton(UIButton button)
	{
		UILabel[] couponLabels = _couponLabels;
		foreach (UILabel label in couponLabels)
		{
			label.text = string.Empty;
		}
		AnimationEffect.InputViewShowAnimation(_couponPopupView);
		ShowKeyboard(InputType.COUPON, string.Empty);
	}

	public void TapCouponLabel(UITapGestureRecognizer tapGestureRecognizer)
	{
		// Reopens the keyboard with the text already in the labels, so typing continues from
		// there.
		ShowKeyboard(InputType.COUPON, MakeCouponText());
	}

	public void TouchCouponConfirmButton(UIButton button)
	{
		string couponCode = MakeCouponText();
		// A code shorter than 16 characters is rejected locally without a request; a longer one is
		// cut to 16.
		if (couponCode.Length > 16)
		{
			couponCode = couponCode.Substring(0, 16);
		}
		else if (couponCode.Length < 16)
		{
			SSAlertView.ShowConfirmAlertView(UIText.GAMESETTING_COUPON_INVALID);
			return;
		}
		SceneManager.Inst.ShowLoadingView();
		LSHandler.Inst.doCoupon(couponCode, delegate(object doCouponResult)
		{
			SceneManager.Inst.HideLoadingView();
			string message = string.Empty;
			// A null result means success and also closes the popup. The three known error strings
			// map to UI texts, and any other string is shown as-is.
			if (doCouponResult == null)
			{
				message = DatatableManager.GetUIText(UIText.GAMESETTING_COUPON_SUCCESS);
				TouchCouponCloseButton(null);
			}
			else
			{
				switch ((string)doCouponResult)
				{
				case "INVALID_COUPON":
					message = DatatableManager.GetUIText(UIText.GAMESETTING_COUPON_INVALID);
					break;
				case "ALREADY_USED_COUPON":
					message = DatatableManager.GetUIText(UIText.GAMESETTING_COUPON_ALREADYUSED);
					break;
				case "COUPON_ERROR":
					message = DatatableManager.GetUIText(UIText.GAMESETTING_COUPON_ERROR);
					break;
				default:
					message = (string)doCouponResult;
					break;
				}
			}
			SSAlertView.ShowConfirmAlertView(message);
		});
	}

	public void TouchCouponCloseButton(UIButton button)
	{
		AnimationEffect.InputViewHideAnimation(_couponPopupView);
		HideKeyboard();
	}

	public void TouchCodeButton(UIButton button)
	{
		_codeLabel.text = string.Empty;
		AnimationEffect.InputViewShowAnimation(_codePopupView);
		ShowKeyboard(InputType.CODE, string.Empty);
	}

	public void TapCodeLabel(UITapGestureRecognizer tapGestureRecognizer)
	{
		ShowKeyboard(InputType.CODE, _codeLabel.text);
	}

	public void TouchCodeConfirmButton(UIButton button)
	{
		// An empty code is rejected before any request is made.
		if (_codeLabel.text.Length < 1)
		{
			SSAlertView.ShowConfirmAlertView(UIText.STARTMENU_ALERT_INVALIDCODE);
			return;
		}
		SceneManager.Inst.ShowLoadingView();
		LSHandler.Inst.doFbCode(_codeLabel.text, delegate(object doFbCodeResult)
		{
			SceneManager.Inst.HideLoadingView();
			if (doFbCodeResult == null)
			{
				long num = 0L;
				// Looks for a fbCode Servant reward. If several match, the last one wins; if none
				// match, num stays 0 and is still passed to Play.
				foreach (LSHandler.Reward reward in LSHandler.Inst.rewards)
				{
					if (LSHandler.isCorrectReward(reward, "fbCode", "Servant"))
					{
						num = long.Parse(reward.values[0]);
					}
				}
				MakeServantCardGetPlayer();
				_servantCardGetPlayer.Play(num);
			}
			else
			{
				// Only FB_CODE_INVALID is translated; any other result is shown raw.
				string text = (((string)doFbCodeResult == "FB_CODE_INVALID") ? DatatableManager.GetUIText(UIText.STARTMENU_ALERT_INVALIDCODE) : ((string)doFbCodeResult));
				SSAlertView.ShowConfirmAlertView(text);
			}
		});
	}

	public void TouchCodeCloseButton(UIButton button)
	{
		AnimationEffect.InputViewHideAnimation(_codePopupView);
		HideKeyboard();
	}

	private string MakeCouponText()
	{
		// Joins the label texts in array order, which reverses the split that Update performs.
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(16);
		UILabel[] couponLabels = _couponLabels;
		foreach (UILabel label in couponLabels)
		{
			stringBuilder.Append(label.text);
		}
		return stringBuilder.ToString();
	}

	private void ShowKeyboard(InputType type, string text)
	{
		// Does nothing while any keyboard is already visible, so the input type cannot switch
		// under an open keyboard.
		if (!TouchScreenKeyboard.visible)
		{
			_inputType = type;
			_keyboard = TouchScreenKeyboard.Open(text, TouchScreenKeyboardType.Default, autocorrection: false, multiline: false, secure: false, alert: false, string.Empty);
		}
	}

	private void HideKeyboard()
	{
		if (!(_keyboard == null))
		{
			// Nulling the field stops Update from polling the closed keyboard.
			_keyboard.active = false;
			_keyboard = null;
		}
	}
}
