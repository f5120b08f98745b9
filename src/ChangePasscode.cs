/*
 * Collects a new passcode and its confirmation through the touch screen keyboard. Each frame it
 * copies what the user types into one of two labels. Once both entries match and pass the length
 * and character rule, it sends the first entry to the server. A tap on either label background
 * stores that label's marker and opens the keyboard, and Update uses the stored marker to pick the
 * label that receives keyboard text. OnEnable clears both entries so each showing starts empty,
 * and a successful change closes the popup.
 */
using System;
using System.Globalization;
using UnityEngine;

public class ChangePasscode : MonoBehaviour
{
    [SerializeField] private UILabel passcode1Label;
    [SerializeField] private UILabel passcode2Label;

    private string passcode1 = string.Empty;
    private string passcode2 = string.Empty;
    /// <summary>
    /// Marker of the label the keyboard is editing; Update compares it with both labels' markers,
    /// so if the two labels shared a marker the first branch would always take the text.
    /// </summary>
    private int labelMarker;

    private TouchScreenKeyboard keyboard;

    private void OnEnable()
    {
        passcode1 = string.Empty;
        passcode1Label.text = passcode1;

        passcode2 = string.Empty;
        passcode2Label.text = passcode2;
    }

    private void Update()
    {
        // Text is copied only while the keyboard is visible, so nothing is mirrored after the
        // system keyboard closes.
        if (null != keyboard && TouchScreenKeyboard.visible)
        {
            if (passcode1Label.marker == labelMarker)
            {
                passcode1 = keyboard.text;
                passcode1Label.text = passcode1;
            }

            else if (passcode2Label.marker == labelMarker)
            {
                passcode2 = keyboard.text;
                passcode2Label.text = passcode2;
            }
        }
    }

    #region UIGesture methods
    /// <summary>
    /// Returns only the first entry; it is not compared with the confirmation or checked against
    /// the rule here.
    /// </summary>
    public void GetPasscode(ref string passcode)
    {
        passcode = passcode1;
    }

    private void TappedPasscode1Background(UITapGestureRecognizer tapGestureRecognizer)
    {
        labelMarker = passcode1Label.marker;
        // Opens with the label's current text so editing continues from it, and the fifth argument
        // (true) requests secure, masked input.
        keyboard = TouchScreenKeyboard.Open(passcode1Label.text, TouchScreenKeyboardType.Default, false, false, true, false, string.Empty);
    }

    private void TappedPasscode2Background(UITapGestureRecognizer tapGestureRecognizer)
    {
        labelMarker = passcode2Label.marker;
        keyboard = TouchScreenKeyboard.Open(passcode2Label.text, TouchScreenKeyboardType.Default, false, false, true, false, string.Empty);
    }

    private void TouchChangeButton(UIButton button)
    {
        // CheckPasscode shows its own alert when it fails, so returning here needs no further
        // message.
        if (!CheckPasscode())
            return;

        // 비밀번호 변경
        SceneManager.Inst.ShowLoadingView(0.3f);

        LSHandler.Inst.doPasswordSet(passcode1, (doPasswordSetResult) =>
        {
            SceneManager.Inst.HideLoadingView();

            // A null result from doPasswordSet counts as success; any other value counts as
            // failure and leaves the popup open.
            if (doPasswordSetResult == null)
            {
                HideKeyboard();
                SSAlertView.ShowConfirmAlertView(UIText.GAMESETTING_PASSCODECHANGED, alertView =>
                {
                    // Passes null because the close handler does not use its button argument.
                    TouchCloseButton(null);
                });
            }
            else
            {
                SSAlertView.ShowConfirmAlertView(UIText.GAMESETTING_PASSCODENOTCHANGED);
            }
        });
    }

    private void TouchCloseButton(UIButton button)
    {
        AnimationEffect.PopupHideAnimation(GetComponent<UIView>(), null);

        HideKeyboard();
    }

    private void TouchMenuButton(UIButton button)
    {
        HideKeyboard();
    }
    #endregion

    private void HideKeyboard()
    {
        if (null == keyboard)
            return;

        // Deactivating hides the system keyboard, and clearing the reference stops Update from
        // copying any more text.
        keyboard.active = false;
        keyboard = null;
    }
    #region PasscodeRule
    public bool CheckPasscode()
    {
        // The match check runs first, so two different entries report as not matching even if each
        // would also break the rule.
        if (passcode1 != passcode2)
        {
            SSAlertView.ShowConfirmAlertView(UIText.GAMESETTING_NOTSAMEPASSCODE);
            return false;
        }

        if (!CheckPasscodeRule(passcode1))
        {
            SSAlertView.ShowConfirmAlertView(UIText.GAMESETTING_INVALIDPASSCODE);
            return false;
        }

        return true;
    }
    private bool CheckPasscodeRule(string passcode)
    {
        // Accepts 8 to 16 characters inclusive: "abc12345" (8) passes the length check, while a 7-
        // or 17-character entry fails.
        if (passcode.Length < 8 || 16 < passcode.Length)
            return false;

        //영문자 + 숫자
        for (int i = 0; i < passcode.Length; i++)
        {
            char c = passcode[i];

            // Char.IsDigit accepts any Unicode decimal digit, and the category test accepts any
            // uppercase or lowercase letter, not only ASCII; spaces, symbols and letters without
            // case are rejected.
            if (Char.IsDigit(c))
                continue;

            UnicodeCategory category = Char.GetUnicodeCategory(c);

            if (category != UnicodeCategory.LowercaseLetter && category != UnicodeCategory.UppercaseLetter)
                return false;
        }

        return true;
    }
    #endregion
}
