/*
 * Three-tab switcher for the common, sound and push settings. Each Show method disables the
 * selected tab's button and shows only that tab's panel. The touch handlers do the same and then
 * report the tab as 0, 1 or 2 to the delegate set through SetTapButtonDelegate.
 */
using UnityEngine;

public class TapButtons : MonoBehaviour
{
	[SerializeField]
	private UIButton commonButton;

	[SerializeField]
	private UIButton soundButton;

	[SerializeField]
	private UIButton pushButton;

	[SerializeField]
	private GameObject commonGameObject;

	[SerializeField]
	private GameObject soundGameObject;

	[SerializeField]
	private GameObject pushGameObject;

	private System.Action<int> tapButtonDelegate;

	public void SetTapButtonDelegate(System.Action<int> action)
	{
		tapButtonDelegate = action;
	}

	/// <summary>
	/// Calling the public Show methods changes the tabs without notifying the delegate.
	/// </summary>
	public void ShowCommonTap()
	{
		commonButton.isDisabled = true;
		soundButton.isDisabled = false;
		pushButton.isDisabled = false;
		commonGameObject.SetActive(value: true);
		soundGameObject.SetActive(value: false);
		pushGameObject.SetActive(value: false);
	}

	public void ShowSoundTap()
	{
		commonButton.isDisabled = false;
		soundButton.isDisabled = true;
		pushButton.isDisabled = false;
		commonGameObject.SetActive(value: false);
		soundGameObject.SetActive(value: true);
		pushGameObject.SetActive(value: false);
	}

	public void ShowPushTap()
	{
		commonButton.isDisabled = false;
		soundButton.isDisabled = false;
		pushButton.isDisabled = true;
		commonGameObject.SetActive(value: false);
		soundGameObject.SetActive(value: false);
		pushGameObject.SetActive(value: true);
	}

	private void TouchCommonButton(UIButton button)
	{
		ShowCommonTap();
		// The delegate is optional; with none set, the tab still switches.
		if (tapButtonDelegate != null)
		{
			// 0, 1 and 2 stand for the common, sound and push tabs, and the receiver must use the
			// same numbering.
			tapButtonDelegate(0);
		}
	}

	private void TouchSoundButton(UIButton button)
	{
		ShowSoundTap();
		if (tapButtonDelegate != null)
		{
			tapButtonDelegate(1);
		}
	}

	private void TouchPushButton(UIButton button)
	{
		ShowPushTap();
		if (tapButtonDelegate != null)
		{
			tapButtonDelegate(2);
		}
	}
}
