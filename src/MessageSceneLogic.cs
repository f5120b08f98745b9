/*
 * Shows the player's message inbox as a table, sorted by descending iDate (newest first, since the
 * cells read it as epoch milliseconds), with a message count label. SceneInit wires the table,
 * popup and new-message callbacks, then builds _messageList from the handler's message store. The
 * table reads _messageList through CountOfCell, MakeMessageListTableViewCell and SelectOfCell, so
 * the list and the rows share one index. Arriving messages only reveal the reload button, and the
 * list is rebuilt when that button is tapped or all messages are deleted. Tapping a sender's
 * thumbnail opens that user's information panel, fetching the friend record first when it isn't
 * cached.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MessageSceneLogic : LSSceneLogic
{
    [SerializeField]
    private UITableView messageTableView;

    [SerializeField]
    private UIImageLabel countOfMessageLabel;

    [SerializeField]
    private GameObject messageCellPrefab;

    [SerializeField]
    private ShowMessagePopUpView showMessagePopupView;

    [SerializeField]
    private UIButton reloadButton;

    [SerializeField]
    private UserInformation userInformation;

    /// <summary>
    /// Sorted copy of the handler's messages, indexed the same way as the table rows by the count,
    /// make and select callbacks.
    /// </summary>
    private List<LSHandler.Message> _messageList = new List<LSHandler.Message>();

    /// <summary>
    /// True until the first show animation ends; while true, ReloadMessage only refreshes the data
    /// and the table is filled once, without animation, at the end of that animation.
    /// </summary>
    private bool isFirst = true;

    #region Scene Delegate
    protected override void SceneInit()
    {
        base.SceneInit();

        SceneManager.Inst.SetDefaultBackbuttonDelegate();

        // Added here and removed in WillHideScene; each arriving message then only reveals the
        // reload button.
        LSUIHandler.Inst.messageData.addMessageDelegate += new LSUIHandler.MessageData.AddMessageDelegate(OnNewMessagePopupButton);

        showMessagePopupView.deleteMessageDelegate = new ShowMessagePopUpView.DeleteMessageDelegateMethod(DeleteMessage);
 
        // The table pulls its row count, its cells and its taps through these callbacks, and all
        // of them read _messageList.
        messageTableView.countOfCellDelegate = new UITableView.CountOfCellDelegateMethod(CountOfCell);
        messageTableView.makeCellDelegate = new UITableView.MakeCellDelegateMethod(MakeMessageListTableViewCell);
        messageTableView.selectCellDelegate = new UITableView.SelectCellDelegateMethod(SelectOfCell);

        ReloadMessage();
    }

    protected override void ShowAnimation(System.Action endOfAnimation, System.Action endOfShowAnimationEvent)
    {
        // Fills the table the first time the show animation ends; later shows leave the rows as
        // they are.
        base.ShowAnimation(endOfAnimation, delegate ()
        {
            if (isFirst)
            {
                messageTableView.Reload(true, false);
                isFirst = false;
            }
        });
    }

    public override bool WillHideScene()
    {
        // Undoes the += from SceneInit so the message data holds no callback into the hidden
        // scene.
        LSUIHandler.Inst.messageData.addMessageDelegate -= OnNewMessagePopupButton;

        userInformation.touchButtonDelegate = null;
        userInformation.endOfHideAnimationDelegate = null;

        // The user information panel is left up only when the next scene is Home.
        if(SceneManager.Inst.nextSceneName != "Home")
        {
            userInformation.Hide(true);
        }

        return base.WillHideScene();
    }

    private int CountOfCell(UITableView tableView)
    {
        return _messageList.Count;
    }

    private GameObject MakeMessageListTableViewCell(UITableView tableView, int index)
    {
        // Reuses a pooled cell when there is one; the tap callback is attached only when a cell is
        // instantiated here.
        GameObject cellObject = tableView.GetCellObjectInReusedPool("MessageTableViewCell");
        if (cellObject == null)
        {
            cellObject = Instantiate(messageCellPrefab);
            cellObject.GetComponent<MessageTableViewCell>().SetTapServantThumbnail(new System.Action<long>(TapServantThumbnail));
        }
        cellObject.GetComponent<MessageTableViewCell>().SetData(_messageList[index].uidMsg);

        return cellObject;
    }

    private void SelectOfCell(UITableView tableView, int index, UITableViewCell cell)
    {
        // Opens the popup, marks the message read, then sets the cell's data again so its read
        // look updates at once.
        showMessagePopupView.Show(_messageList[index].uidMsg);
        LSUIHandler.Inst.messageData.ReadMessage(_messageList[index].uidMsg);
        cell.GetComponent<MessageTableViewCell>().SetData(_messageList[index].uidMsg);
    }
    #endregion

    #region Scene Button Delegate
    private void TouchBackButton(UIButton button)
    {
        SceneManager.Inst.BackSceneAsync(1, true);
    }

    private void TouchDeleteButton(UIButton button)
    {
        // Deletes every key in the handler's message store, not only the rows shown, and reloads
        // the list on success.
        DeleteAllMessage(LSHandler.Inst.messages.Keys.ToArray(), ReloadMessage);
    }

    private void DeleteAllMessage(long[] messageUid, System.Action successDelegate)
    {
        // With an empty list no confirmation is shown and nothing is deleted.
        if (_messageList.Count == 0)
        {
            return;
        }

        SSAlertView.ShowConfirmCancelAlertView(UIText.USER_INFO_MESSAGE_DELETE_ALL_CONFIRM, delegate (UIAlertView alertView)
        {
            SceneManager.Inst.ShowLoadingView();
            LSUIHandler.Inst.messageData.DeleteMessage(messageUid, delegate (object obj)
            {
                SceneManager.Inst.HideLoadingView();
                // A null result means success; any other result is an error text that is shown
                // instead.
                if (obj == null)
                {
                    if (successDelegate != null)
                    {
                        successDelegate();
                    }
                }
                else
                {
                    SSAlertView.ShowConfirmAlertView((string)obj);
                }
            });
        });
    }

    private void ShowFriendInformation(LSHandler.Friend friend)
    {
        userInformation.ShowFriendInformation(friend, UserInformation.ClubType.Default);
        // The back button closes the panel instead of leaving the scene, until
        // HideUserInformationView restores the default.
        SceneManager.Inst.SetBackButtonDelegate(HideUserInformationView);
    }

    private void TapServantThumbnail(long uidMessage)
    {
        if (!LSHandler.Inst.messages.ContainsKey(uidMessage))
        {
            return;
        }
        else
        {
            LSHandler.Message message = LSHandler.Inst.messages[uidMessage];
            // A sender uid of 0 or less has no profile to open; the cells show uid 0 with the
            // operator image.
            if (message.uidSender <= 0)
            {
                return;
            }

            // A cached friend opens at once; any other sender is fetched with doFriendInfo and
            // then looked up in friendInfos.
            LSHandler.Friend friend = LSHandler.Inst.friends.ContainsKey(message.uidSender) ? LSHandler.Inst.friends[message.uidSender] : null;
            if (friend != null)
            {
                ShowFriendInformation(friend);
            }
            else
            {
                SceneManager.Inst.ShowLoadingView();
                LSHandler.Inst.doFriendInfo(message.uidSender, delegate (object doFriendInfoResult)
                {
                    SceneManager.Inst.HideLoadingView();
                    if (doFriendInfoResult == null)
                    {
                        // A successful fetch that leaves no entry for this sender is reported as
                        // not found.
                        if (LSHandler.Inst.friendInfos.Values.Count == 0 || !LSHandler.Inst.friendInfos.ContainsKey(message.uidSender))
                        {
                            SSAlertView.ShowConfirmAlertView(UIText.FRIEND_SEARCH_NOT_FOUND);
                        }
                        else
                        {
                            ShowFriendInformation(LSHandler.Inst.friendInfos[message.uidSender]);
                        }
                    }
                    else
                    {
                        SSAlertView.ShowConfirmAlertView((string)doFriendInfoResult);
                    }
                });
            }
        }
    }

    private void HideUserInformationView()
    {
        userInformation.Hide(true);
        SceneManager.Inst.SetDefaultBackbuttonDelegate();
    }
    #endregion

    #region Show MessagePopup Delegate

    private void OnNewMessagePopupButton(long messageUid, LSHandler.Message message)
    {
        // The list isn't refreshed here; new messages appear only after the reload button is
        // tapped.
        if (!reloadButton.gameObject.activeSelf)
        {
            reloadButton.PopupShowAnimation();
        }

    }

    private void TouchReloadButton(UIButton button)
    {
        ReloadMessage();
        reloadButton.PopupHideAnimation();
    }

    private void DeleteMessage(long messageUid)
    {
        // The found index is the same row index in the table, so removing it from both keeps them
        // aligned before the count label is updated.
        int index = _messageList.FindIndex(delegate (LSHandler.Message message)
        {
            return message.uidMsg == messageUid;
        });

        _messageList.RemoveAt(index);
        messageTableView.RemoveCell(new int[] { index }, UITableView.UITableAnimationDirection.Bottom);

        countOfMessageLabel.text = string.Format(DatatableManager.GetUIText(UIText.USER_INFO_MESSAGE_COUNT_MESSAGE), _messageList.Count, GameSetting.Inst.MsgMax);
    }

    #endregion

    #region Private Method
    private void ReloadMessage()
    {
        // Copies the store's values into a new list, so later changes to the store show only after
        // the next reload.
        _messageList = new List<LSHandler.Message>(LSHandler.Inst.messages.Values);
        _messageList.Sort(new System.Comparison<LSHandler.Message>(SortList));

        // Before the first show animation ends the table is left alone, because ShowAnimation does
        // the first fill.
        if (!isFirst)
        {
            messageTableView.Reload(true, true);
        }
        countOfMessageLabel.text = string.Format(DatatableManager.GetUIText(UIText.USER_INFO_MESSAGE_COUNT_MESSAGE), _messageList.Count, GameSetting.Inst.MsgMax);
    }

    private int SortList(LSHandler.Message message1, LSHandler.Message message2)
    {
        // Reversed compare puts the larger iDate first: for iDate 100 and 200, 200.CompareTo(100)
        // is 1, so the 200 message sorts ahead.
        return message2.iDate.CompareTo(message1.iDate);
    }
    #endregion
}
