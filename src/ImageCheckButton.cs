/*
 * Toggles a check mark on click, keeping its state only in the mark's active flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageCheckButton : MonoBehaviour
{
    [SerializeField]
    private GameObject m_CheckMark;

    public bool Checked
    {
        set
        {
            // Fires before the mark changes, and on every set, even when the value is unchanged.
            OnSetState?.Invoke(value);
            m_CheckMark.SetActive(value);
        }

        get
        {
            return m_CheckMark.activeSelf;
        }
    }

    public System.Action<bool> OnSetState;

    public void OnClick()
    {
        Checked = !Checked;
    }
}
