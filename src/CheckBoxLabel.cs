/*
 * Shows a check box whose state is simply whether the check icon object is active; a tap flips it
 * and reports the new state through onChangeDelegate.
 */
using UnityEngine;

public class CheckBoxLabel : MonoBehaviour
{
    public delegate void OnChangeDelegateMethod(CheckBoxLabel checkBoxLabel, bool checkboxState);

    [SerializeField]
    private UIImageView checkIconImage;

    public OnChangeDelegateMethod onChangeDelegate;

    /// <summary>
    /// Setting this property changes the icon without calling onChangeDelegate, unlike SetCheckBox.
    /// </summary>
    public bool CheckBoxState
    {
        get { return checkIconImage.gameObject.activeSelf; }

        set { checkIconImage.gameObject.SetActive(value); }
    }

    private void TapCheckBox(UITapGestureRecognizer tapGestureRecognizer)
    {
        checkIconImage.gameObject.SetActive(!checkIconImage.gameObject.activeSelf);

        if (onChangeDelegate != null)
        {
            onChangeDelegate(this, CheckBoxState);
        }
    }

    /// <summary>
    /// Notifies listeners even when the state is unchanged.
    /// </summary>
    public void SetCheckBox(bool checkboxState)
    {
        checkIconImage.gameObject.SetActive(checkboxState);

        if (onChangeDelegate != null)
        {
            onChangeDelegate(this, checkboxState);
        }
    }
}
