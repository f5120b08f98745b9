/*
 * Writes the localized text for the chosen UIText key into a button, label or UI Text on the same
 * object once the datatable has loaded. Start and OnEnable launch a coroutine that waits frame by
 * frame for loading. _isInit stops that from repeating once text is set, and after that only
 * Reload re-applies it.
 */
using System.Collections;
using UnityEngine;

public class UILocalizationSetter : MonoBehaviour
{
    public UIText text;
    private bool _isInit;

    private void Start()
    {
        if (_isInit == false)
            StartCoroutine(SetTextCoroutine());
    }

    /// <summary>
    /// Unity stops coroutines when an object is deactivated, so a wait cut short that way is
    /// restarted here.
    /// </summary>
    private void OnEnable()
    {
        if (_isInit == false)
        {
            StopAllCoroutines();
            StartCoroutine(SetTextCoroutine());
        }
    }

    public void Reload()
    {
        if (_isInit)
            SetText();
    }

    IEnumerator SetTextCoroutine()
    {
        while (Datatable.Inst.isLoaded == false)
            yield return 0;

        SetText();
    }

    void SetText()
    {
        if (Datatable.Inst.isLoaded == false)
            return;

        var uiButton = GetComponent<UIButton>();
        var uiLabel = GetComponent<UILabel>();
        var uiText = GetComponent<UnityEngine.UI.Text>();

        // Only the first of button, label and Text that is found gets the text, and _isInit
        // becomes true even when none is present.
        if (uiButton)
        {
            uiButton.SetTitle(UIControl.UIControlState.Normal, DatatableManager.GetUIText(this.text));
            uiButton.SetTitle(UIControl.UIControlState.Selected, DatatableManager.GetUIText(this.text));
            uiButton.SetTitle(UIControl.UIControlState.Disabled, DatatableManager.GetUIText(this.text));
        }
        else if (uiLabel)
        {
            uiLabel.text = DatatableManager.GetUIText(this.text);
        }
        else if (uiText)
        {
            uiText.text = DatatableManager.GetUIText(this.text);
        }

        _isInit = true;
    }
}
