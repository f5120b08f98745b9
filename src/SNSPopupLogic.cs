/*
 * Builds a brag popup with one button per enabled SNS target for a servant, then routes button
 * taps to Facebook, Twitter or the clipboard popup. ShowPopUp packs the enabled entries into the
 * first slots of SNSButtonList and stores the SNS index in each button's marker. It then grows the
 * background and shifts the button group to match the number of buttons shown. TouchBragButton
 * dispatches on that marker, using the servant uid saved by ShowPopUp.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class SNSPopupLogic : MonoBehaviour
{
    /// <summary>
    /// These values are indexes into buttonEnableList and iconEnableList. They are also the offset
    /// added to the title text id and the number in the icon name.
    /// </summary>
    enum SNS
    {
        FACEBOOK = 0,
        TWITTER = 1,
        KAKAOTALK = 2,
        KAKAOSTORY = 3,
        CLIPBOARD = 4
    }

    [SerializeField]
    private UIView ButtonGroup;
    [SerializeField]
    private UISlicedImageView BackgroundImageView;
    [SerializeField]
    private ClipboardPopup ClipboarPopupView;

    private Int64 uidServant;

    // 버튼단위 처리를 위해 추가함
    [SerializeField]
    private List<UIButton> SNSButtonList = new List<UIButton>();
    [SerializeField]
    private List<UIImageView> SNSIconList = new List<UIImageView>();
    /// <summary>
    /// Both lists are in SNS order, and the clipboard entry has no icon.
    /// </summary>
    private List<bool> buttonEnableList = new List<bool>() { true, true, true, true, true };
    private List<bool> iconEnableList = new List<bool>() { true, true, true, true, false };

    /// <summary>
    /// Background height with no buttons, the button group's base Y, and the height each shown
    /// button adds.
    /// </summary>
    float basicHeightOfBackgroundImage = 224.0f;
    float basicYOfButtonGroup = 428.0f;
    float moveHeightButton = 90.0f;

    public void ShowPopUp(Int64 cardID)
    {
        // 개발 편의를 위해 true, false 값을 변경해서 원하는 버튼 활성화 비활성화 시킴
        #region HACK :: 편한 TEST를 위한 숨기기
        buttonEnableList[0] = buttonEnableList[2] = buttonEnableList[3] = buttonEnableList[4] = false;
        #endregion

        uidServant = cardID;

        int button_index = 0;

        // Enabled entries are packed into consecutive button slots, so with only TWITTER enabled,
        // slot 0 gets marker 1. The loop stops once either UI list runs out of slots.
        for (int i = 0; i < buttonEnableList.Count; i++)
        {
            if(button_index < SNSButtonList.Count && button_index < SNSIconList.Count)
            {
                if (buttonEnableList[i])
                {
                    // The marker keeps the SNS index rather than the slot, so TouchBragButton
                    // still knows which service a packed button stands for.
                    SNSButtonList[button_index].marker = i;
                    SNSButtonList[button_index].SetTitle(UIControl.UIControlState.Normal, DatatableManager.GetUIText(UIText.FACEBOOK_SNSPOPUP_FACKBOOK + i));
                    SNSButtonList[button_index].gameObject.SetActive(true);
                    if (iconEnableList[i])
                    {
                        // For example, index 1 asks for the image "icon_sns_1".
                        SNSIconList[button_index].SetTk2dImage(LSUIHandler.Inst.StringBuilderAppendFormat("icon_sns_{0}", i));
                    }
                    else
                    {
                        SNSIconList[button_index].gameObject.SetActive(false);
                    }
                    button_index++;
                }
            }
            else
            {
                break;
            }
            

        }

        // With one button, the height is 224 + 90 = 314 and the group's Y is 428 + 45 = 473. The
        // group moves up half a step per button as the background grows.
        BackgroundImageView.height = basicHeightOfBackgroundImage + moveHeightButton * button_index;
        ButtonGroup.transform.localPosition = new Vector3(ButtonGroup.transform.localPosition.x, basicYOfButtonGroup + moveHeightButton / 2.0f * button_index, ButtonGroup.transform.localPosition.z);

        AnimationEffect.PopupShowAnimation(this.gameObject.GetComponent<UIView>());
        ALTwitterManager.GetInstance();
    }

    private void TouchPopUpCloseButton(UIGestureRecognizer gestureRecognizer)
    {
        Hide();
    }

    private void Hide()
    {
        AnimationEffect.PopupHideAnimation(this.gameObject.GetComponent<UIView>());
    }




    // SNS버튼별 이벤트 포인터
    private void TouchBragButton(UIButton button)
    {
        // Markers 2 and 3 have no case here, so a tap on such a button does nothing.
        switch ((SNS)button.marker)
        {

            case SNS.FACEBOOK:
                TouchFacebookButton(button);
                break;
            case SNS.TWITTER:
                TouchTwitterButton(button);
                break;
            case SNS.CLIPBOARD:
                TouchClipboardButton(button);
                break;
        } 
    }

    // Facebook 자랑하기
    private void TouchFacebookButton(UIButton button)
    {
        // The brag request is sent only after this popup's hide animation completes.
        AnimationEffect.PopupHideAnimation(this.gameObject.GetComponent<UIView>(), () => {
            ALFacebookManager.Inst.FBBrag(uidServant);
        });
    }

    // Twitter 자랑하기
    private void TouchTwitterButton(UIButton button)
    {
        // The code string and the message are built as in the clipboard popup, then passed to the
        // Twitter manager before the popup hides.
        string codeStr = ALFacebookManager.Inst.GetCodeString(Datatable.Inst.dtServant[LSHandler.Inst.servants[uidServant].idServant].typeID);
        string formattedStr = string.Format(DatatableManager.GetUIText(UIText.TWITTER_BRAG_MESSAGE), DatatableManager.GetUIText(UIText.SERVANT_RARITY_0 + Datatable.Inst.dtServant[LSHandler.Inst.servants[uidServant].idServant].Card_Rarity), Datatable.Inst.dtServant[LSHandler.Inst.servants[uidServant].idServant].Name, codeStr);
        ALTwitterManager.GetInstance().BragForTwitter(formattedStr);
        Hide();
    }

    void TouchClipboardButton( UIButton button )
	{
		// This popup stays open behind the clipboard popup.
		this.ClipboarPopupView.ShowCopyClipboardPopup( this.uidServant);
	}
}
