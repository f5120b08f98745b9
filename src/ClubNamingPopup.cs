/*
 * Lets the player type a new club name on the on-screen keyboard and submits it to the server.
 * Show fills in the current name, clears the input and disables the button. Tapping the input
 * opens the keyboard, and Update copies its text into nameLabel each frame. When the keyboard
 * reports done, the name is checked against the filter table. TouchChangeButton checks again
 * before sending, then runs successAction and hides on a null result, or shows the returned
 * message otherwise.
 */
using System;
using UnityEngine;

public class ClubNamingPopup : MonoBehaviour
{
    [SerializeField]
    private UILabel originalNameLabel;
    [SerializeField]
    private UILabel placeholderLabel;
    [SerializeField]
    private UILabel nameLabel;
    [SerializeField]
    private UIButton changeButton;
    [SerializeField]
    private UIView view;

    private TouchScreenKeyboard keyboard;
    /// <summary>
    /// Cleared on every frame the keyboard is visible and set when the done check runs, so the
    /// filter alert appears once per finished edit rather than every frame that keyboard.done stays
    /// true.
    /// </summary>
    private bool isCheckedFiltering;
    private Action successAction;


    #region Lifecycle
    private void Awake()
    {
        changeButton.SetTitle(UIControl.UIControlState.Disabled, DatatableManager.GetUIText(UIText.CLUB_SETTING_NAMING_REQ));
    }

    private void Update()
    {
        if (keyboard != null && TouchScreenKeyboard.visible)
        {
            isCheckedFiltering = false;

            if (keyboard.text.Length > LSUIHandler.maxClubNamingLength)
            {
                // Trimming keyboard.text itself, not just the label, stops the text from growing
                // further; with a limit of 10, an 11th typed character is cut off on the next
                // frame.
                keyboard.text = keyboard.text.Substring(0, LSUIHandler.maxClubNamingLength);
            }

            nameLabel.text = keyboard.text;
            // The button stays disabled until the name reaches the minimum length.
            changeButton.isDisabled = nameLabel.text.Length < LSUIHandler.minClubNamingLength;
        }

        // 키보드 완료 후 비속어 체크
        if (keyboard != null && keyboard.done && !isCheckedFiltering)
        {
            isCheckedFiltering = true;
            // The result is ignored here; on a match the alert's confirm callback reopens the
            // keyboard for editing.
            CheckFiltering();
        }
    }
    #endregion

    #region Logic
    public void Show(Action successAction)
    {
        // Requires guildInfoDetails to already hold an entry keyed by the user's guild uid.
        originalNameLabel.text = LSHandler.Inst.guildInfoDetails[LSHandler.Inst.user.uidGuild].guild.sName;
        placeholderLabel.gameObject.SetActive(true);
        nameLabel.text = string.Empty;
        changeButton.isDisabled = true;
        this.successAction = successAction;

        AnimationEffect.PopupShowAnimation(view, null);
    }

    public void Hide()
    {
        AnimationEffect.PopupHideAnimation(view, null);
        // Dropping the keyboard reference also stops Update from mirroring text into the hidden
        // popup.
        HideKeyboard();
    }

    public void TouchChangeButton(UIButton button)
    {
        // The filter runs again because the button can be pressed without a completed keyboard
        // check.
        if (CheckFiltering() == false)
        {
            return;
        }

        LSHandler.Inst.doGuildNameSet(nameLabel.text, (doGuildNameSetResult) =>
        {
            // A null result means the server accepted the name; any other value is shown as a
            // message string.
            if (doGuildNameSetResult == null)
            {
                successAction();
                Hide();
            }
            else
            {
                SSAlertView.ShowConfirmAlertView((string)doGuildNameSetResult, null);
            }
        });
    }
    #endregion

    #region Event
    public void TapInputLabel(UITapGestureRecognizer tapGestureRecognizer)
    {
        placeholderLabel.gameObject.SetActive(false);
        ShowKeyboard(nameLabel.text);
    }

    public void TapBackgroundImage(UITapGestureRecognizer tapGestureRecognizer)
    {
        // While the keyboard is open, background taps do nothing, so a tap meant to leave the
        // keyboard keeps the popup open.
        if (keyboard != null && TouchScreenKeyboard.visible)
        {
            return;
        }

        Hide();
    }
    #endregion

    #region Etc.
    private void ShowKeyboard(string text)
    {
        // Keeps the current keyboard instead of opening a second one.
        if (TouchScreenKeyboard.visible) return;
        keyboard = TouchScreenKeyboard.Open(text, TouchScreenKeyboardType.Default, false, false, false, false, string.Empty);
    }

    private void HideKeyboard()
    {
        if (keyboard == null)
        {
            return;
        }

        keyboard.active = false;
        keyboard = null;
    }

    private bool CheckFiltering()
    {
        // Matches on substrings, so a filtered word anywhere in the name rejects it.
        if (Datatable.Inst.dtTextFiltering.FindIndex(textFiltering => nameLabel.text.Contains(textFiltering.Text)) >= 0)
        {
            SSAlertView.ShowConfirmAlertView(UIText.CLUB_SETTING_NAMING_DESC, alertView =>
            {
                ShowKeyboard(nameLabel.text);
            });

            return false;
        }
        else
        {
            return true;
        }
    }
    #endregion
}
