/*
 * Shows a singleton popup with a message and either one OK button or an OK/Cancel pair, and
 * remembers the callbacks to run on the chosen button. The static Show overloads fill the texts
 * through the scene instance and pick the layout. The convenience methods below them take button
 * labels from the UI text table. Either click runs its callback, if one is set, and then hides the
 * window through the TweenUIAnimator fetched in Awake.
 */
using System;
using UnityEngine;

public class PVPConfirmWindow : MonoSingle<PVPConfirmWindow>
{
    #region UnityCallback
    [SerializeField] STText m_DescText = null;
    [SerializeField] STText m_OKText = null;
    [SerializeField] STText m_CancelText = null;
    [SerializeField] STText m_OKText2 = null;
    [SerializeField] GameObject m_OneButton = null;
    [SerializeField] GameObject m_TowButtonGroup = null;
    #endregion

    Action OkCB = null;
    Action CancelCB = null;

    TweenUIAnimator m_Ani = null;
    protected override void Awake()
    {
        base.Awake();
        m_Ani = GetComponent<TweenUIAnimator>();
    }

    #region OnClickFucntions

    public void OnClck_OK()
    {
        if (OkCB != null)
            OkCB();
        Hide();
    }
    public void OnClick_Cancel()
    {
        if (CancelCB != null)
            CancelCB();
        Hide();
    }


    private void ShowTwoButton()
    {
        m_OneButton.SetActive(false);
        m_TowButtonGroup.SetActive(true);
        m_Ani.Show();
    }

    private void ShowOneButton()
    {
        m_OneButton.SetActive(true);
        m_TowButtonGroup.SetActive(false);
        m_Ani.Show();
    }

    void Hide() 
    {
        m_Ani.Hide();
    }

    #endregion

    /// <summary>
    /// This goes through mThis, so the window instance must already exist in the scene.
    /// </summary>
    public static void Show(string descText, string ok_text, string cancel_text, Action _OKCB, Action _CancelCB = null)
    {
        mThis.m_DescText.text = descText;
        // Both OK labels get the text, since the one-button and two-button layouts each have their
        // own.
        mThis.m_OKText2.text = mThis.m_OKText.text = ok_text;
        mThis.m_CancelText.text = cancel_text;
        mThis.OkCB = _OKCB;
        mThis.CancelCB = _CancelCB;
        mThis.ShowTwoButton();
    }

    public static void Show(string descText, string ok_text, Action _OKCB)
    {
        mThis.m_DescText.text = descText;
        mThis.m_OKText2.text = mThis.m_OKText.text = ok_text;
        mThis.OkCB = _OKCB;
        // The two-button group is deactivated here, so only the single OK button and its callback
        // are shown.
        mThis.ShowOneButton();
    }

    public static void Show_OK(string descText, Action _OKCB = null)
    {
        string ok_text = DatatableManager.GetUIText(UIText.ALERT_YES);
        Show(descText, ok_text, _OKCB);
    }

    public static void Show_OK_CANCEL(string descText, Action _OKCB, Action _CancelCB = null)
    {
        string ok_text = DatatableManager.GetUIText(UIText.ALERT_YES);
        string cancel_text = DatatableManager.GetUIText(UIText.ALERT_NO);
        Show(descText, ok_text, cancel_text, _OKCB, _CancelCB);
    }

    public static void ErrorMsg(string errorText)
    {
        string ok_text = DatatableManager.GetUIText(UIText.ALERT_YES);
        // Wraps the message in a rich-text colour tag so it renders red, and shows it in the
        // single-button layout with no callback.
        string err_msg = SUtil.Format("<color=#FF0000>{0}</color>", errorText);
        Show(err_msg, ok_text, null);
    }
}
