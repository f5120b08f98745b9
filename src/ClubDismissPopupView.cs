/*
 * Drives a popup for removing a club member that requires a message. Show stores the member's id
 * and a success callback, fills the receiver label, clears the message box and plays the show
 * animation. Every frame the confirm button stays disabled while the message is empty. Confirming
 * sends the id and message through LSHandler.doGuildKickOut, and the stored callback runs only
 * after a successful reply, once the hide animation ends.
 */
using UnityEngine;

public class ClubDismissPopupView : MonoBehaviour {
    [SerializeField]
    private UILabel receiverLabel;
    [SerializeField]
    private ScrollableLabelView messageLabelView;
    [SerializeField]
    private UIButton confirmButton;

    private long uidFriend;
    private System.Action dismissSuccess;
    
    private const int maxMessageLength = 400;

    // ----------------------------------------------------------------------------------------------
    // MonoBehaviour Start
    // ----------------------------------------------------------------------------------------------
    void Awake()
    {
        confirmButton.SetTitle(UIControl.UIControlState.Disabled, DatatableManager.GetUIText(UIText.USER_INFO_CLUB_DISMISS_SHORT));
    }

    void Update()
    {
        UpdateControls();
    }
    // ----------------------------------------------------------------------------------------------
    // MonoBehaviour End
    // ----------------------------------------------------------------------------------------------

    private void UpdateControls()
    {
        // Empty text (length 0) disables the button, and any single character enables it.
        confirmButton.isDisabled = messageLabelView.text.Length <= 0;
    }

    void TouchConfirmButton(UIButton button)
    {
        SceneManager.Inst.ShowLoadingView(0.3f);
        LSHandler.Inst.doGuildKickOut(uidFriend, messageLabelView.text, (object doGuildKickOutResult) =>
        {
            // The loading view is hidden before branching so that both outcomes clear it.
            SceneManager.Inst.HideLoadingView();
            
            // A null result means the kick-out succeeded. Any other result is cast to a string and
            // shown as an alert, and the popup stays open.
            if (doGuildKickOutResult == null)
            {
                Hide(dismissSuccess);
            }
            else
            {
                SSAlertView.ShowConfirmAlertView((string)doGuildKickOutResult, null);
            }
        });
    }
    
    void TouchCancelButton(UIButton button)
    {
        Hide();
    }
    
    public void Show(LSHandler.Friend friend, System.Action dismissSuccess)
    {
        uidFriend = friend.uidFriend;
        this.dismissSuccess = dismissSuccess;
        
        receiverLabel.text = string.Format(DatatableManager.GetUIText(UIText.USER_INFO_CLUB_DISMISS_RECEIVER), friend.sName);
        
        // Resets the message to empty with a 400-character limit each time the popup opens. The
        // button is then refreshed at once so it starts disabled instead of waiting for the next
        // Update.
        messageLabelView.Init(string.Empty, maxMessageLength, true, true);
        UpdateControls();
        
        AnimationEffect.PopupShowAnimation(gameObject.GetComponent<UIView>());
    }
    
    public void Hide(System.Action endOfAnimation = null)
    {
        AnimationEffect.PopupHideAnimation(gameObject.GetComponent<UIView>(), endOfAnimation);
    }
}
