/*
 * Wraps one language entry as a button. SetLanguageData stores the entry, writes its name into
 * both the normal and disabled titles, sets the disabled state and keeps the tap callback.
 * TouchButton forwards that callback with this button and its entry.
 */
using System;
using UnityEngine;

public class LanguageButton : MonoBehaviour
{
    [SerializeField]
    private UIButton _languageButton;

    private Action<LanguageButton, _Datatable.Language> _touchLanguageButtonDelegate;
    private _Datatable.Language _languageData;

    public void SetLanguageData(_Datatable.Language language, bool isDisable, Action<LanguageButton, _Datatable.Language> touchButtonDelegate)
    {
        _languageData = language;

        // With null data nothing else is set, so any earlier callback stays in place.
        if (_languageData == null)
            return;

        _languageButton.SetTitle(UIControl.UIControlState.Normal, language.LanguageName);
        _languageButton.SetTitle(UIControl.UIControlState.Disabled, language.LanguageName);

        _languageButton.isDisabled = isDisable;
        _touchLanguageButtonDelegate = touchButtonDelegate;
    }

    public void SetSelected(bool isSelected)
    {
        _languageButton.isDisabled = isSelected;
    }

    private void TouchButton(UIButton button)
    {
        if (_touchLanguageButtonDelegate != null)
            _touchLanguageButtonDelegate(this, _languageData);
    }
}
