/*
 * Shows a countdown button while at least one current event package schedule exists, and hides it
 * otherwise. SetEventPackageButton refreshes _packagelist from LSHandler and then starts a
 * once-per-second tick. The tick formats the time left until the first schedule's finish, and when
 * that reaches zero it stops itself and hides the button.
 */
using System.Collections.Generic;
using UnityEngine;

public class EventPackageButtonSetter : MonoBehaviour
{
	[SerializeField]
	private UIImageLabel leftTimeLabel;

	private List<LSHandler.EventPackageSchedule> _packagelist;

	private float androidX = 477f;

	private float androidY = 299f;

	private float iosX = 572f;

	private float iosY = 299f;

	public void SetEventPackageButton()
	{
		if (CheckIsEventPackage())
		{
			base.gameObject.SetActive(value: true);
			SetTimer();
			SetPosition();
		}
		else
		{
			base.gameObject.SetActive(value: false);
		}
	}

	private void SetPosition()
	{
		Vector3 localPosition = base.transform.localPosition;
		localPosition.x = androidX;
		localPosition.y = androidY;
		localPosition.z = base.transform.localPosition.z;
		base.transform.localPosition = localPosition;
	}

	private bool CheckIsEventPackage()
	{
		_packagelist = LSHandler.Inst.GetCurrentEventPackageSchedules();
		if (_packagelist.Count < 1)
		{
			return false;
		}
		return true;
	}

	private void SetTimer()
	{
		if (_packagelist.Count < 1)
		{
			return;
		}
		// Cancelling first keeps repeated SetEventPackageButton calls from stacking several
		// repeating ticks.
		CancelInvoke("UpdateLeftTimeLabel");
		InvokeRepeating("UpdateLeftTimeLabel", 0f, 1f);
	}

	private void UpdateLeftTimeLabel()
	{
		long remainSec = (long)Mathf.Max(0f, _packagelist[0].finish - LSHandler.Inst.serverTime);
		// The difference is in milliseconds, and integer division drops the remainder, so 999 ms
		// left gives 0 and ends the countdown.
		remainSec /= 1000;
		long hours = remainSec / GameDefine.HOUR_SEC;
		long minutes = remainSec % GameDefine.HOUR_SEC / GameDefine.MIN_SEC;
		long seconds = remainSec % GameDefine.MIN_SEC;
		if (remainSec <= 0)
		{
			SetEndTime();
		}
		else
		{
			leftTimeLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("{0:00}:{1:00}:{2:00}", hours, minutes, seconds);
		}
	}

	private void SetEndTime()
	{
		CancelInvoke("UpdateLeftTimeLabel");
		base.gameObject.SetActive(value: false);
		leftTimeLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("{0:00}:{1:00}:{2:00}", 0, 0, 0);
	}
}
