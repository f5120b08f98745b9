/*
 * Drives the apply button for one mate. SetData finds the player's servant contract for the mate's
 * servant id and picks either an available look or a locked look. A repeating once-per-second
 * Invoke writes the remaining contract time into the button's disabled-state title. Pressing the
 * button opens the application popup and hands it SetPaidMate, which switches the button to the
 * locked look.
 */
using System.Collections.Generic;
using UnityEngine;

public class MateApplicationButton : MonoBehaviour {
	#region serializeField
	[SerializeField] private UIButton mateApplicationButton;
	[SerializeField] private UIImageView mateContractIcon;
	[SerializeField] private UIImageView decoButton;
	[SerializeField] private MateApplicationPopup mateApplicationPopup;
	#endregion

	private LSHandler.MateServant _mateServant;
	private _Datatable.Mate _dtMate;

	private const string normalButtonName = "mate_buttonicon_brown";
	private const string disableButtonName = "mate_buttonicon_disable";
	private bool _isAvailableContract;

	public void SetData(_Datatable.Mate dtMate)
	{
		_dtMate = dtMate;
		LSHandler.MateServant _checkedMateServant = null;
		// The loop does not break, so if several servants share the mate's ServantID, the last one
		// enumerated is kept.
		foreach (KeyValuePair<int, LSHandler.MateServant> ms in LSHandler.Inst.mateServants)
		{
			if (Datatable.Inst.dtMate[ms.Value.idMate].ServantID == _dtMate.ServantID)
			{
				_checkedMateServant = ms.Value;
			}
		}
		_mateServant = _checkedMateServant;

		if (_mateServant == null)
		{
			// 계약이 끝
			mateApplicationButton.isDisabled = false;
			decoButton.SetTk2dImage(normalButtonName);
			mateContractIcon.gameObject.SetActive(false);
			mateApplicationButton.SetTitle(UIControl.UIControlState.Normal, DatatableManager.GetUIText(UIText.MATE_APPLY));
			_isAvailableContract = true;
			// No matching servant exists, so any timer left running from a previously shown mate
			// is stopped.
			CancelInvoke("UpdateRemainTime");
		}
		else if (LSHandler.Inst.serverTime < _mateServant.iExpire)
		{
			// 무료 메이트 제약 계약
			mateApplicationButton.isDisabled = true;
			decoButton.SetTk2dImage(disableButtonName);
			mateContractIcon.gameObject.SetActive(true);
			_isAvailableContract = false;
			// Writes the title once right away, then again every second after a one-second delay.
			// The instance UpdateRemainTime cancels this repetition once the static version
			// returns false.
			UpdateRemainTime();
			InvokeRepeating("UpdateRemainTime", 1.0f, 1.0f);
		}
		else
		{
			// 계약 가능
			mateApplicationButton.isDisabled = false;
			decoButton.SetTk2dImage(normalButtonName);
			mateContractIcon.gameObject.SetActive(false);
			_isAvailableContract = true;
			// The timer also runs for an expired contract and is cancelled at the first update
			// that returns false.
			UpdateRemainTime();
			InvokeRepeating("UpdateRemainTime", 1.0f, 1.0f);
		}
	}

	private void SetPaidMate()
	{
		// Shows the free mate item's Value minus one, followed by the days text. For example, a
		// Value of 7 shows "6" plus the days label.
		mateApplicationButton.SetTitle(UIControl.UIControlState.Disabled,( Datatable.Inst.dtItem[MateSetting.Inst.FreeMateItem].Value - 1).ToString() + DatatableManager.GetUIText(UIText.USER_INFO_PERIOD_ITEM_DAYS));
		mateApplicationButton.isDisabled = true;
		decoButton.SetTk2dImage(disableButtonName);
		mateContractIcon.gameObject.SetActive(true);
		_isAvailableContract = false;
	}
	/// <summary>
	/// Writes a servant's remaining time into the button's disabled title and returns isRemain. A
	/// null button returns false and changes nothing. A null servant shows 00:00:00 and returns
	/// false.
	/// </summary>
	public static bool UpdateRemainTime(LSHandler.MateServant mateServant, UIButton remainTimeButton)
	{
		if (remainTimeButton == null)
			return false;

		if (mateServant == null)
		{
			remainTimeButton.SetTitle(UIControl.UIControlState.Disabled, "00:00:00");
			return false;
		}

		string remainTimeString = string.Empty;
		// Whole days take precedence. Otherwise it shows hours:minutes:seconds in two-digit
		// fields, with minutes and seconds taken modulo 60. For example, 1 hour, 125 minutes and
		// 3725 seconds shows 01:05:05.
		if (mateServant.iRemainDay > 0)
		{
			remainTimeString = mateServant.iRemainDay + DatatableManager.GetUIText(UIText.USER_INFO_PERIOD_ITEM_DAYS);
		}
		else
		{
			remainTimeString
			   = string.Format("{0:00}:{1:00}:{2:00}",
							   mateServant.iRemainHour,
							   (mateServant.iRemainMinute % 60),
							   (mateServant.iRemainSecond % 60));
		}
		remainTimeButton.SetTitle(UIControl.UIControlState.Disabled, remainTimeString);

		return mateServant.isRemain;
	}
	/// <summary>
	/// Parameterless wrapper so the timer can be started and cancelled by name through Invoke.
	/// </summary>
	private void UpdateRemainTime()
	{
		if (!UpdateRemainTime(_mateServant , mateApplicationButton))
		{
			CancelInvoke("UpdateRemainTime");
		}
	}
	
	#region callbackMethod
	private void TouchUpMateApplication(UIButton btn)
	{
		// The popup receives SetPaidMate as its callback.
		mateApplicationPopup.Show(_dtMate, SetPaidMate);
	}
	#endregion
}
