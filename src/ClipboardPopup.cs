/*
 * Fills a copy popup with a servant's brag text and code, and copies that text to the system
 * clipboard on request. ShowCopyClipboardPopup must run first, because it builds _codeStr, the
 * string that TouchCopyButton copies. Each copy result shows a confirm alert, and dismissing the
 * alert closes this object and hides the parent view. The confirm button hides only this popup's
 * own view.
 */
using UnityEngine;

public class ClipboardPopup : MonoBehaviour
{
    [SerializeField]
    private UILabel _codeLabel1;

    [SerializeField]
    private UILabel _codeLabel2;

    [SerializeField]
    private UIView _parentView;
    [SerializeField]
    private UIView _thisView;

    /// <summary>
    /// Holds the full brag message after ShowCopyClipboardPopup has run, and this is the text
    /// placed on the clipboard.
    /// </summary>
    private string _codeStr;

    public void ShowCopyClipboardPopup(long uidServant)
    {
        // The rarity text id is SERVANT_RARITY_0 shifted by the card's rarity, so rarity 2 selects
        // SERVANT_RARITY_0 + 2. The servant is found through the player's servant uid, then
        // through its idServant in the datatable.
        _codeLabel1.text = string.Format(DatatableManager.GetUIText(UIText.FACEBOOK_SNSPOPUP_POPUP_MESSAGE), DatatableManager.GetUIText(UIText.SERVANT_RARITY_0 + Datatable.Inst.dtServant[LSHandler.Inst.servants[uidServant].idServant].Card_Rarity), Datatable.Inst.dtServant[LSHandler.Inst.servants[uidServant].idServant].Name);
        // The second label shows only the bare code string, which is briefly stored in _codeStr
        // too.
        _codeLabel2.text = _codeStr = ALFacebookManager.Inst.GetCodeString(Datatable.Inst.dtServant[LSHandler.Inst.servants[uidServant].idServant].typeID);

        // _codeStr is replaced by the Twitter brag template filled with rarity, name and the code,
        // so the clipboard gets the whole message rather than the code shown in the label.
        _codeStr = string.Format(DatatableManager.GetUIText(UIText.TWITTER_BRAG_MESSAGE), DatatableManager.GetUIText(UIText.SERVANT_RARITY_0 + Datatable.Inst.dtServant[LSHandler.Inst.servants[uidServant].idServant].Card_Rarity), Datatable.Inst.dtServant[LSHandler.Inst.servants[uidServant].idServant].Name, _codeStr);

        AnimationEffect.PopupShowAnimation(_thisView);
    }

    public void TouchCopyButton(UIButton button)
    {
        // With no text prepared, a tap does nothing and no alert appears.
        if (_codeStr != null && _codeStr != string.Empty)
        {
            // Success and failure differ only in the alert text. Both close the popup once the
            // alert is confirmed.
            if (STPluginManager.inst.SetClipboard(_codeStr))
            {
                SSAlertView.ShowConfirmAlertView(UIText.FACEBOOK_SNSPOPUP_COPY_SUCCESS, alertView =>
                {
                    gameObject.SetActive(false);
                    // 텍스트 복사버튼 후에 애니메이션 종료
                    AnimationEffect.PopupHideAnimation(_parentView);
                });
            }
            else
            {
                SSAlertView.ShowConfirmAlertView(UIText.FACEBOOK_SNSPOPUP_COPY_FAIL, alertView =>
                {
                    gameObject.SetActive(false);
                    // 실패시에도 팝업창 종료
                    AnimationEffect.PopupHideAnimation(_parentView);
                });
            }
        }
    }

    public void TouchConfirmButton(UIButton button)
    {
        Hide();
    }

    private void Hide()
    {
        AnimationEffect.PopupHideAnimation(_thisView);
    }
}
