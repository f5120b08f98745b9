/*
 * Lets the user type a numeric UID and a passcode through the touch screen keyboard. Each frame it
 * copies keyboard text into one of two labels, cutting the UID at 9 characters and the passcode at
 * 16. A tap on a label background picks which label Update feeds by storing that label's marker.
 * GetUIDAndPasscode parses the UID label and returns it with the stored passcode, and the public
 * rule check lets a caller validate the passcode.
 */
using System;
using System.Globalization;
using UnityEngine;

public class ChangeUID : MonoBehaviour
{
    [SerializeField] private UILabel uidLabel;
    [SerializeField] private UILabel passcodeLabel;

    private string passcode;
    private int labelMarker;

    private TouchScreenKeyboard keyboard;

    /// <summary>
    /// The UID label is cleared only once at Start, while the passcode is cleared on every enable,
    /// so a typed UID survives hiding and reshowing.
    /// </summary>
    private void Start()
    {
        uidLabel.text = string.Empty;
    }

    private void OnEnable()
    {
        passcode = string.Empty;
        passcodeLabel.text = passcode;
    }

    private void Update()
    {
        if (null != keyboard && TouchScreenKeyboard.visible)
        {
            if (uidLabel.marker == labelMarker)
            {
                // Writing the trimmed text back also cuts the keyboard's own text, so a 10th digit
                // vanishes from the input itself.
                if (keyboard.text.Length > 9)
                    keyboard.text = keyboard.text.Substring(0, 9);

                uidLabel.text = keyboard.text;
            }
            else if (passcodeLabel.marker == labelMarker)
            {
                if (keyboard.text.Length > 16)
                    keyboard.text = keyboard.text.Substring(0, 16);

                passcode = keyboard.text;
                passcodeLabel.text = passcode;
            }
        }
    }

    #region UIGesture methods

    public void GetUIDAndPasscode(ref long uid, ref string passcode)
    {
        // Empty or unparsable label text yields 0.
        if (!long.TryParse(uidLabel.text, out uid))
            uid = 0;
        passcode = this.passcode;
    }
    
    private void TappedUIDBackground(UITapGestureRecognizer tapGestureRecognizer)
    {
        labelMarker = uidLabel.marker;
        // The UID uses a number pad with secure input off, so it shows in plain digits, unlike the
        // masked passcode keyboard below.
        keyboard = TouchScreenKeyboard.Open(uidLabel.text, TouchScreenKeyboardType.NumberPad, false, false, false, false, string.Empty);
    }

    private void TappedPasscodeBackground(UITapGestureRecognizer tapGestureRecognizer)
    {
        labelMarker = passcodeLabel.marker;
        keyboard = TouchScreenKeyboard.Open(passcodeLabel.text, TouchScreenKeyboardType.Default, false, false, true, false, string.Empty);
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

        keyboard.active = false;
        keyboard = null;
    }
    #region PasscodeRule
    public bool CheckPasscodeRule(string passcode)
    {
        // Same rule as the passcode change screen: 8 to 16 characters, each a digit or a cased
        // letter. Because Update caps typed input at 16, the upper bound only affects strings
        // passed in from elsewhere.
        if (passcode.Length < 8 || 16 < passcode.Length)
            return false;

        //영문자 + 숫자
        for (int i = 0; i < passcode.Length; i++)
        {
            char c = passcode[i];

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
