/*
 * Two popups mirror text typed on the on-screen touch keyboard into labels. Tapping a label's
 * background opens the keyboard, seeded with that label's current text. While the keyboard is
 * visible, Update copies its text into the label every frame. The menu button closes the keyboard
 * and drops the reference so copying stops. The nickname popup shares one keyboard between two
 * labels and uses the marker recorded when the keyboard opened to decide which label receives the
 * input.
 */
using UnityEngine;


public class CodeInputPopup : MonoBehaviour {
    [SerializeField]
    UILabel codeLabel;

    TouchScreenKeyboard keyboard;

    void Start() {
        codeLabel.text = string.Empty;
    }

    void Update() {
        if (keyboard != null && TouchScreenKeyboard.visible == true) {
            codeLabel.text = keyboard.text;
        }
    }

    void TouchMenuButton(UIButton button) {
        if (keyboard != null && TouchScreenKeyboard.visible == true) {
            // This runs only while the keyboard is visible. Clearing the field also makes Update
            // skip copying from then on.
            keyboard.active = false;
            keyboard = null;
        }
    }

    void TappedCodeBackground(UITapGestureRecognizer tapGestureRecognizer) {
        keyboard = TouchScreenKeyboard.Open (codeLabel.text, TouchScreenKeyboardType.Default, false, false, false, false, string.Empty);
    }
}

public class NicknameInputPopup : MonoBehaviour {
    [SerializeField]
    UILabel nicknameLabel;

    [SerializeField]
    UILabel emailLabel;

    /// <summary>
    /// Holds the marker of the label whose tap opened the keyboard. Update compares it with each
    /// label's marker, so the two labels need distinct markers.
    /// </summary>
    int labelMarker;
    TouchScreenKeyboard keyboard;

    void Start() {
        nicknameLabel.text = string.Empty;
        emailLabel.text = string.Empty;
    }

    void Update() {
        if (keyboard != null && TouchScreenKeyboard.visible == true) {
            if (nicknameLabel.marker == labelMarker) {
                // The cap is written back into the keyboard itself, so after typing 12 characters
                // both the keyboard and the label show only the first 10.
                if (keyboard.text.Length > 10) {
                    keyboard.text = keyboard.text.Substring (0, 10);
                }
                nicknameLabel.text = keyboard.text;
            } else if (emailLabel.marker == labelMarker) {
                emailLabel.text = keyboard.text;
            }
        }
    }

    void TouchMenuButton(UIButton button) {
        if (keyboard != null && TouchScreenKeyboard.visible == true) {
            keyboard.active = false;
            keyboard = null;
        }
    }

    void TappedNickBackground(UITapGestureRecognizer tapGestureRecognizer) {
        labelMarker = nicknameLabel.marker;
        keyboard = TouchScreenKeyboard.Open (nicknameLabel.text, TouchScreenKeyboardType.Default, false, false, false, false, string.Empty);
    }

    void TappedEmailBackground(UITapGestureRecognizer tapGestureRecognizer) {
        labelMarker = emailLabel.marker;
        keyboard = TouchScreenKeyboard.Open (emailLabel.text, TouchScreenKeyboardType.EmailAddress, false, false, false, false, string.Empty);
    }
}
