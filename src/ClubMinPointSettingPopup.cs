/*
 * Lets the user enter a new club minimum point value on a numeric on-screen keyboard and send it
 * to the server. Show fills in the current value and the description, disables the submit button
 * and animates the popup in. Tapping the input hides the placeholder and opens the keyboard. While
 * the keyboard is visible, Update copies its text into the label every frame and enables the
 * button only for values from 0 to ClubRankRwdHurdleMax. TouchChangeButton sends the parsed value;
 * a null result runs the success callback and hides the popup.
 */
using System;
using UnityEngine;

public class ClubMinPointSettingPopup : MonoBehaviour {
	
	[SerializeField]
	private UILabel originalMinPointLabel;

	[SerializeField]
	private UILabel placeholderLabel;

	[SerializeField]
	private UILabel pointLabel;

	[SerializeField]
	private UIButton changeButton;

	[SerializeField]
	private UIView view;

	[SerializeField]
	private UILabel popupDescription;

	private TouchScreenKeyboard keyboard;

	private bool isCheckedFiltering;

	private Action successAction;

	private void Awake() {
		// Only the disabled-state title is set, because the button stays disabled until Update
		// sees a value in range.
		changeButton.SetTitle(UIControl.UIControlState.Disabled, DatatableManager.GetUIText(UIText.CLUB_MINPOINT_SETTING_POPUP_SUBMIT));
	}

	private void Update() {
		if (keyboard == null) {
			return;
		}

		if (TouchScreenKeyboard.visible == false) {
			return;
		}
		isCheckedFiltering = false;

		pointLabel.text = keyboard.text;
        int maxReward = 0;
		// Empty or unparseable text leaves maxReward at 0, which passes the lower bound, while
		// "-5" or any value above the max disables the button.
		int.TryParse(pointLabel.text, out maxReward);
		changeButton.isDisabled = maxReward < 0 || ClubSetting.Inst.ClubRankRwdHurdleMax < maxReward;
	}

	public void Show(Action successAction) {
		originalMinPointLabel.text = LSHandler.Inst.guildInfoDetails[LSHandler.Inst.user.uidGuild].guild.iRewardHurdleMin.ToString();
		placeholderLabel.gameObject.SetActive(true);
		pointLabel.text = string.Empty;
		popupDescription.text = LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.CLUB_MINPOINT_SETTING_POPUP_DESCRIPTION), ClubSetting.Inst.ClubRankRwdHurdleMax);
        changeButton.isDisabled = true;

		this.successAction = successAction;

		AnimationEffect.PopupShowAnimation(view);
	}

	public void Hide() {
		AnimationEffect.PopupHideAnimation(view);
		HideKeyboard();
	}

	public void TouchChangeButton(UIButton button) {
		int point = 0;
		int.TryParse(pointLabel.text, out point);
		LSHandler.Inst.doGuildRewardHurdleMinSet(point, (result) => {
			if (result == null) {
				successAction();
				Hide();
			} else {
				SSAlertView.ShowConfirmAlertView(result as string);
			}
		});
	}

	public void TapInputLabel(UITapGestureRecognizer tapGestureRecognizer) {
		placeholderLabel.gameObject.SetActive(false);
		ShowKeyboard(pointLabel.text);
	}

	public void TapBackgroundImage(UITapGestureRecognizer tapGestureRecognizer) {
		// Background taps are ignored while the keyboard is up, so the popup closes only once the
		// keyboard is gone.
		if (keyboard != null && TouchScreenKeyboard.visible == true) {
			return;
		}

		Hide();
	}

	private void ShowKeyboard(string text) {
		if (TouchScreenKeyboard.visible == true) {
			return;
		}
		keyboard = TouchScreenKeyboard.Open(text, TouchScreenKeyboardType.NumberPad, false, false, false, false, string.Empty);
	}

	private void HideKeyboard() {
		if (keyboard == null) {
			return;
		}

		keyboard.active = false;
		keyboard = null;
	}
}
