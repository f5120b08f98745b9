/*
 * Runs a message popup. Show stores the recipient kind and uid, clears the text label and opens
 * the view. Every frame, Update works out how many seconds have passed since the user's last
 * message, shows the remaining time on the disabled send button, and enables the button only when
 * the interval is over and text exists. On send, the text is checked, flattened and cut to length,
 * then passed to one of three senders chosen by type. Each sender shows a loading view and calls
 * the server handler; a null result closes the popup and shows a success alert.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SendMessagePopUpView : MonoBehaviour
{
    [SerializeField]
    private UIView thisView;

    [SerializeField]
    private ScrollableLabelView messageLabelView;

    // 보내기
    [SerializeField]
    private UIButton sendingButton;

    // 채팅 보낼 타입
    private MessageTyep messageType;
    // 프렌드 uid
    private long friendUid;
    // 보내진 시간 체크
    private long remainSec;

    // 보내기 버튼 활성화, 비활성화 체크
    private bool isRemain;

    // 한 줄에 보낼 수 있는 글자 수
    private int maxContentLength = 400;

    /// <summary> 채팅 보낼 타입 </summary>
    public enum MessageTyep
    {
        /// <summary> 1:1 채팅 </summary>
        ToFriend,
        /// <summary> 길드 단체 채팅 </summary>
        ToGuild,
        /// <summary> 길드 1명 채팅 </summary>
        ToOneGuildMember,
    }

    #region 외부 공개 함수

    /// <summary> 외부 공개 함수 </summary>
    public void Show(long _friendUid, MessageTyep messageType)
    {
        // Both values must be set before sending, because the send handlers read them; friendUid
        // is not read on the whole-guild path.
        this.messageType = messageType;
        this.friendUid = _friendUid;

        // 우선 메시지 셋팅 해주기 
        SetSendMessage();
        
        AnimationEffect.PopupShowAnimation(thisView, null);
    }

    /// <summary> 외부 공개 함수 </summary>
    public void Hide()
    {
        AnimationEffect.PopupHideAnimation(thisView, null);
    }

    #endregion

    /// <summary> 메시지 부분 셋팅 </summary>
    void SetSendMessage()
    {
        messageLabelView.Init(string.Empty, maxContentLength, true, true);

        CheckSendingButtonDisable();
    }

    /// <summary> 시간 셋팅 </summary>
    void UpdateRemainTime()
    {
        // Subtracts the stored send time from the current milliseconds and divides by 1000, giving
        // whole elapsed seconds.
        remainSec = ((UIUtility.Millis - LSHandler.Inst.user.iMsgDate) / 1000);

        if (remainSec >= GameSetting.Inst.MsgIntervalSec)
        {
            sendingButton.SetTitle(UIControl.UIControlState.Disabled, DatatableManager.GetUIText(UIText.USER_INFO_MESSAGE_SENDING));
        }
        else
        {
            // The title is set only for the Disabled state, so the countdown appears while the
            // button is disabled. With 125 seconds of the interval left, this shows "2:05".
            sendingButton.SetTitle(UIControl.UIControlState.Disabled, string.Format("{0:0}:{1:00}", Mathf.Max(0f, (float)((GameSetting.Inst.MsgIntervalSec - remainSec) / 60)), Mathf.Max(0f, (float)((GameSetting.Inst.MsgIntervalSec - remainSec) % 60))));
        }
    }

    /// <summary> 보내기 버튼 상태 확인 </summary>
    void CheckSendingButtonDisable()
    {
        // An iMsgDate of 0 means no earlier send is recorded, so the interval is not enforced.
        if (remainSec < GameSetting.Inst.MsgIntervalSec && LSHandler.Inst.user.iMsgDate != 0)
        {
            isRemain = false;
        }
        else
        {
            isRemain = true;
        }

        if (isRemain == true && messageLabelView.text.Length > 0)
        {
            sendingButton.isDisabled = false;
        }
        else
        {
            sendingButton.isDisabled = true;
        }
    }

    #region button select event

    /// <summary> 닫기 </summary>
    void TouchCloseButton(UIButton button)
    {
        Hide();
    }

    /// <summary> 보내기 </summary>
    void TouchSendButton(UIButton button)
    {
        // Input made only of whitespace is rejected here, although a non-empty label already
        // enabled the button.
        if (messageLabelView.text.Trim().Length == 0)
        {
            SSAlertView.ShowConfirmAlertView(UIText.USER_INFO_MESSAGE_NULL_INPUT, null);
            return;
        }

        // Line breaks become spaces, so the message is sent as one line.
        string sendMessage = messageLabelView.text.Replace(Environment.NewLine, " ");

        if (sendMessage.Length > maxContentLength)
        {
            // Keeps only the first 400 characters; for example, a 450-character text loses its
            // last 50.
            sendMessage = sendMessage.Remove(maxContentLength);
        }

        switch (messageType)
        {
            case MessageTyep.ToFriend:
                MessageToFriend(sendMessage);
                break;
            case MessageTyep.ToGuild:
                MessageToGuild(sendMessage);
                break;
            case MessageTyep.ToOneGuildMember:
                MessageToOneGuildMember(sendMessage);
                break;
        }
    }

    /// <summary> 친구 에게 보내기 </summary>
    void MessageToFriend(string sendMessage)
    {
        // A friend can receive a message only if present in the friends map with iTrust equal to
        // 1.
        if (LSHandler.Inst.friends.ContainsKey(friendUid) == false || LSHandler.Inst.friends[friendUid].iTrust != 1)
        {
            // 날릴 수 없는 유저
            SSAlertView.ShowConfirmAlertView(UIText.USER_INFO_MESSAGE_FALSE_TARGET, null);

            return;
        }

        SceneManager.Inst.ShowLoadingView(0.3f);

        LSHandler.Inst.doSendMsg(friendUid, sendMessage, (obj) =>
        {
            // A null result means success. Any other value is logged as a warning, and the popup
            // stays open.
            if (obj == null)
            {
                Hide();

                // 전송 성공했습니다. 
                SSAlertView.ShowConfirmAlertView(UIText.USER_INFO_MESSAGE_SUCCESS, null);
                SceneManager.Inst.HideLoadingView();
            }
            else
            {
                Debug.LogWarning(obj);
                SceneManager.Inst.HideLoadingView();
            }
        });
    }

    /// <summary> 길드 모든 유저에게 보내기 </summary>
    void MessageToGuild(string sendMessage)
    {
        SceneManager.Inst.ShowLoadingView(0.3f);

        LSHandler.Inst.doGuildSendMessage(sendMessage, (obj) =>
        {
            if (obj == null)
            {
                Hide();

                // 전송 성공했습니다. 
                SSAlertView.ShowConfirmAlertView(UIText.USER_INFO_MESSAGE_SUCCESS, null);
                SceneManager.Inst.HideLoadingView();
            }
            else
            {
                Debug.LogWarning(obj);
                SceneManager.Inst.HideLoadingView();
            }
        });
    }

    /// <summary> 길드에 속한 한 명에게만 메시지를 보내기 </summary>
    void MessageToOneGuildMember(string sendMessage)
    {
        // 요청한 길드원이 우리 길드에 속해 있는 길드원이 맞는지 체크 
        LSHandler.GuildFriend member = LSHandler.Inst.guildInfoDetails[LSHandler.Inst.user.uidGuild].users.Find(friend => friendUid == friend.info.uidFriend);

        // Sends only when the found member belongs to the user's own guild; otherwise no request
        // is sent and no alert is shown.
        if (member != null && LSHandler.Inst.user.uidGuild == member.info.uidGuild)
        {
            SceneManager.Inst.ShowLoadingView(0.3f);

            LSHandler.Inst.doSendMsg(friendUid, sendMessage, (obj) =>
            {
                if (obj == null)
                {
                    Hide();

                    // 전송 성공했습니다. 
                    SSAlertView.ShowConfirmAlertView(UIText.USER_INFO_MESSAGE_SUCCESS, null);
                    SceneManager.Inst.HideLoadingView();
                }
                else
                {
                    Debug.LogWarning(obj);
                    SceneManager.Inst.HideLoadingView();
                }
            });
        }
    }

    #endregion

    /// <summary> 업데이트를 통해 지속적인 시간 갱신 </summary>
    void Update()
    {
        // The time is refreshed first so that the button check uses the current remainSec.
        UpdateRemainTime();
        CheckSendingButtonDisable();
    }
}
