/*
 * Popup that shows one message's full text with reply and delete actions. Show fills it from the
 * handler's message store by uid and animates it in, keeping the message found in _message for the
 * buttons. Reply is enabled only when the sender is a friend with nonzero trust, and it opens the
 * send popup addressed to that sender. Delete asks for confirmation, removes the message through
 * the message data, and on success notifies the owner through deleteMessageDelegate before
 * closing.
 */
using UnityEngine;

public class ShowMessagePopUpView : MonoBehaviour
{
    [SerializeField]
    private UIView thisView;

    [SerializeField]
    private ScrollableLabelView messageLabelView;

    [SerializeField]
    private SendMessagePopUpView sendMessagePopupView;

    [SerializeField]
    private UITableView messageListTableView;

    [SerializeField]
    private UIButton replyButton;

    [SerializeField]
    private UIButton deleteMessageButton;

    private LSHandler.Message _message;

    #region ShowMessagePopup Delegate
    public delegate void DeleteMessageDelegateMethod(long messageUid);
    /// <summary>
    /// The scene sets this to drop the row from its list; it is called with the uid only after a
    /// successful delete.
    /// </summary>
    public DeleteMessageDelegateMethod deleteMessageDelegate;
    #endregion

    #region ShowMessagePopup Unity Method
    void Awake ()
    {
        // Gives the reply button's disabled state its title, the state used when the sender can't
        // be answered.
        replyButton.SetTitle(UIControl.UIControlState.Disabled, DatatableManager.GetUIText(UIText.USER_INFO_MESSAGE_REPLY));
    }
    #endregion

    #region ShowMessagePopup Public Method
    public void Show(long messageUid)
    {
        SetPopUpView(messageUid);
        thisView.PopupShowAnimation();
    }

    public void Hide()
    {
        thisView.PopupHideAnimation();
    }
    #endregion

    #region ShowMessagePopup Private Method 
    private void SetPopUpView(long messageUid)
    {
        if (LSHandler.Inst.messages.ContainsKey(messageUid))
        {
            _message = LSHandler.Inst.messages[messageUid];

            // Reply needs the sender in the friends store with iTrust other than 0; any other
            // sender leaves it disabled.
            if (LSHandler.Inst.friends.ContainsKey(_message.uidSender) && LSHandler.Inst.friends[_message.uidSender].iTrust != 0)
            {
                replyButton.isDisabled = false;
            }
            else
            {
                replyButton.isDisabled = true;
            }
            messageLabelView.Init(_message.sSafeMsg, -1, false, false);

            // The delete button is tagged with the uid, cast to int.
            deleteMessageButton.marker = (int)messageUid;
        }
        else
        {
            // An unknown uid shows empty text and leaves _message and the buttons as they were.
            messageLabelView.Init(string.Empty, -1, false, false);
        }


    }
    #endregion

    #region ShowMessagePopup Delegate
    private void TouchCloseButton(UIButton button)
    {
        Hide();
    }

    private void TouchReplyButton(UIButton button)
    {
        Hide();
        // Addresses the reply to the sender of the message last shown.
        sendMessagePopupView.Show(_message.uidSender, SendMessagePopUpView.MessageTyep.ToFriend);
    }

    private void TouchDeleteButton(UIButton button)
    {
        SSAlertView.ShowConfirmCancelAlertView(UIText.USER_INFO_MESSAGE_DELETE_CONFIRM, delegate (UIAlertView alertView)
        {
            SceneManager.Inst.ShowLoadingView();
            LSUIHandler.Inst.messageData.DeleteMessage(new long[] { _message.uidMsg }, delegate (object obj)
            {
                SceneManager.Inst.HideLoadingView();
                // Null means the delete succeeded; any other result is an error text, and the
                // popup stays open.
                if (obj == null)
                {
                    if (deleteMessageDelegate != null)
                    {
                        deleteMessageDelegate(_message.uidMsg);
                    }
                    Hide();
                }
                else
                {
                    SSAlertView.ShowConfirmAlertView((string)obj);
                }
            });
        });
    }
    #endregion
}
