/*
 * Runs the limited-time event popup, which holds up to three bundle panels (lite, normal, premium)
 * and a countdown to the end of the first schedule. EventPackagaePopupShowCheck is the gate: it
 * loads the current schedules and allows the popup only if an event is live, it has not been shown
 * on the current server day and some bundle is still unpurchased. Show and CustomInit depend on
 * the list that this check loads. The parameterless Show also saves the current day to client
 * data, so the popup appears automatically at most once a day. A purchase result is routed to the
 * matching panel through SetButtonChange.
 */
using UnityEngine;
using System.Collections.Generic;

public class PackagePopup : MonoBehaviour {
	[SerializeField]
	private EventPackage litePackage;
	[SerializeField]
	private EventPackage normalPackage;
	[SerializeField]
	private EventPackage premeumPackage;

	[SerializeField]
	private UIImageLabel leftTimeLabel;

	[SerializeField]
	private UILabel purchasePerAcountLabel;

	[SerializeField]
	private HomeSceneLogic homeSceneLogic;

	/// <summary>
	/// Only CheckIsEvent assigns this list, so it must run before CustomInit, including the call
	/// from Start; a null list makes SetData and SetLeftTime throw.
	/// </summary>
	private List<LSHandler.EventPackageSchedule> _packagelist = null;
	private long liteEventPackageUID = 0;
	private long normalEventPackageUID = 0;
	private long premiumEventPackageUID = 0;
	/// <summary>
	/// The values match idEventPackage in the schedules; a schedule with any other id is skipped
	/// both when filling panels and when checking purchases.
	/// </summary>
	private enum packageTypeId
	{
		LitePackage = 1,
		Normal = 2,
		Premium = 3,
	}

	private System.Action _hideDelegate;

	// Use this for initialization
	void Start () {
		CustomInit();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Unlike the parameterless Show, this overload does not record the display day.
	/// </summary>
	public void Show(System.Action hideDelegate = null)
	{
		_hideDelegate = hideDelegate;
		LSUIHandler.Inst.SetEventPackagePopup(this);
		CustomInit();
		
		AnimationEffect.PopupShowAnimation(GetComponent<UIView>(), delegate() {
			
		});
	}
	private bool CheckTodayEventPackage()
	{
		bool isAlreadyCheck = true;
		return isAlreadyCheck;
	}

	public bool EventPackagaePopupShowCheck()
	{
		bool isEvent = CheckIsEvent();
		bool isAlreadyShow = CheckAlreadyShow();
		// All three checks run before any early return, so _packagelist is reloaded even when the
		// popup will not be shown.
		bool isPurchaseAll = CheckPurchaseAllProduct();

		if(isEvent == false) return false;
		if(isAlreadyShow == true) return false;
		if(isPurchaseAll == true) return false;
		return true;
	}

	private bool CheckIsEvent()
	{
		// Loading the schedule list is a side effect that the other methods depend on.
		_packagelist = LSHandler.Inst.GetCurrentEventPackageSchedules();
		if(_packagelist.Count < 1)
		{
			return false;
		}
		return true;
	}

	private bool CheckAlreadyShow()
	{
		if(LSHandler.Inst.GetServerTimeDay() == LSHandler.Inst.clientData.checkEventPackageDay)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns true when every lite, normal or premium schedule has its purchase flag; an empty
	/// list, or one with only other ids, also returns true.
	/// </summary>
	private bool CheckPurchaseAllProduct()
	{
		foreach(LSHandler.EventPackageSchedule eps in _packagelist)
		{
			switch((packageTypeId)eps.idEventPackage)
			{
			case packageTypeId.LitePackage:
				if(LSHandler.Inst.flags.ContainsKey("eventPackage_" + eps.uidEventPackageSchedule) == false)
				{
					return false;
				}
				break;
			case packageTypeId.Normal:
				if(LSHandler.Inst.flags.ContainsKey("eventPackage_" + eps.uidEventPackageSchedule) == false)
				{
					return false;
				}
				break;
			case packageTypeId.Premium:
				if(LSHandler.Inst.flags.ContainsKey("eventPackage_" + eps.uidEventPackageSchedule) == false)
				{
					return false;
				}
				break;
			}
		}
		return true;
	}

	/// <summary>
	/// This overload clears any hide callback left by an earlier call.
	/// </summary>
	public void Show()
	{
		_hideDelegate = null;
		CustomInit();
		LSUIHandler.Inst.SetEventPackagePopup(this);
		AnimationEffect.PopupShowAnimation(GetComponent<UIView>(), delegate() {
			// The day is saved only after the show animation ends and is then written to the
			// server; the result of the write is ignored.
			LSHandler.Inst.clientData.checkEventPackageDay = LSHandler.Inst.serverOffsetTimeDay;
			LSHandler.Inst.doClientDataSet(delegate(object result) {
				
			});
		});		
	}

	private void CustomInit()
	{
		SetData();
		SetLeftTime();
	}

	private void SetLeftTime()
	{
		if(_packagelist.Count < 1) return;

		// Cancelling first keeps repeated calls from stacking several one-second timers.
		CancelInvoke("UpdateLeftTimeLabel");
		InvokeRepeating("UpdateLeftTimeLabel", 0f, 1f);
	}

	private void SetData ()
	{
		foreach (LSHandler.EventPackageSchedule eps in _packagelist)
		{
			switch((packageTypeId)eps.idEventPackage)
			{
			case packageTypeId.LitePackage:
				liteEventPackageUID = eps.uidEventPackageSchedule;
				litePackage.SetData(eps, HidePopup);
				break;
			case packageTypeId.Normal:
				normalEventPackageUID = eps.uidEventPackageSchedule;
				normalPackage.SetData(eps, HidePopup);
				break;
			case packageTypeId.Premium:
				premiumEventPackageUID = eps.uidEventPackageSchedule;
				premeumPackage.SetData(eps, HidePopup);
				break;
			}
		}
	}

	void TouchCloseButton(UIButton button)
	{
		HidePopup();
	}

	void HidePopup()
	{
		AnimationEffect.PopupHideAnimation(GetComponent<UIView>(), delegate() {
			if(_hideDelegate != null)
			{
				_hideDelegate();
			}
			_hideDelegate = null;
		});
	}

	void UpdateLeftTimeLabel()
	{
		// Only the first schedule's finish time drives the countdown, in milliseconds. For
		// 3,725,000 ms left the value becomes 3725 s, giving 1 h, 2 min and 5 s, shown as
		// 01:02:05; at zero the timer stops.
		long leftTime = (long)Mathf.Max(0, _packagelist[0].finish - LSHandler.Inst.serverTime);
		leftTime /= 1000;
		long hour = leftTime / 3600;
		long minute = (leftTime % 3600) / 60;
		long second = leftTime % 60;
		if(leftTime <= 0)
		{
			SetEndTime();
			return;
		}
		
		leftTimeLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("{0:00}:{1:00}:{2:00}", hour, minute, second);
	}

	public void SetEndTime()
	{
		CancelInvoke("UpdateLeftTimeLabel");
		leftTimeLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("{0:00}:{1:00}:{2:00}", 0, 0, 0);
	}

	/// <summary>
	/// The product id is matched against the configured ids to pick a panel; that panel still
	/// compares the id with its own IAPID before it disables the button.
	/// </summary>
	public void SetButtonChange(int productId)
	{
		if(productId == GameSetting.Inst.LitePackageId)
		{
			litePackage.SetAlreadyButton(productId);
		}
		else if (productId == GameSetting.Inst.PackageId)
		{
			normalPackage.SetAlreadyButton(productId);
		}
		else if (productId == GameSetting.Inst.PremiumPackageId)
		{
			premeumPackage.SetAlreadyButton(productId);
		}
	}
}
