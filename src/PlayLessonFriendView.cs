/*
 * Offers the player a possible friend found during a lesson, and reports through isShow and a
 * delegate when the offer ends. ShowFriendView requests the friend's info, fills in the name,
 * greeting, level and leader image, then pops the view in. The request and skip buttons respond
 * only after that animation finishes, and both end with the hide animation. Every exit path,
 * including a disabled setting, a failed fetch or missing data, passes through EndOfFriendView,
 * which clears the id and isShow before calling the delegate.
 */
using UnityEngine;

public class PlayLessonFriendView : MonoBehaviour, TooltipEventer.IServantTooltipEventer
{
    public UIView friendView;
    public UIImageView friendImageView;
    public UserNameRollingView userNameRollingView;

    [SerializeField] private UIScrollView friendCommentContentScrollView;
    public UILabel friendCommentLabel;
    public UILabel friendLvLabel;

    /// <summary>
    /// Called by EndOfFriendView on every exit path, including the ones where the view never
    /// appeared.
    /// </summary>
    public System.Action endOfHideFriendViewAnimationDelegate;

    private long _uidFriend;
    /// <summary>
    /// True only between the end of the show animation and the start of the hide animation, so the
    /// buttons cannot act during animations or fire twice.
    /// </summary>
    private bool _isEnableTouch = false;
    private bool _isShow = false;

    public bool isShow
    {
        get { return _isShow; }
    }

    public void ShowFriendView(long uidFriend)
    {
        _uidFriend = uidFriend;

        // isShow turns true before any check, so callers polling it wait until EndOfFriendView
        // clears it, even when recommendations are off and the offer ends at once.
        _isShow = true;

        if (!LSUIHandler.Inst.gameSettingData.enableFriendReccomend)
        {
            EndOfFriendView();
            return;
        }

        SceneManager.Inst.ShowLoadingView(0.3f);

        LSHandler.Inst.doFriendInfo(_uidFriend, (object doFriendInfoResult) =>
        {
            SceneManager.Inst.HideLoadingView();

            // A null result counts as success; any other value ends the offer.
            if (doFriendInfoResult == null)
            {
                ReadyFriendView();
            }
            else
            {
                EndOfFriendView();
            }
        });
    }

    #region TooltipEventer.IServantTooltipEventer

    public int GetIDTooltipServant(TooltipEventer tooltipEventer)
    {
        // Returns 0 when there is no cached info or no leader for the current friend.
        if (LSHandler.Inst.friendInfos.ContainsKey(_uidFriend)
            && LSHandler.Inst.friendInfos[_uidFriend].leader != null)
        {
            return LSHandler.Inst.friendInfos[_uidFriend].leader.idServant;
        }

        return 0;
    }

    #endregion // TooltipEventer.IServantTooltipEventer

    private void ReadyFriendView()
    {
        // Ends the offer when the friend's info is not cached or the leader's servant id is
        // missing from the servant table.
        LSHandler.Friend friend = LSHandler.Inst.friendInfos.ContainsKey(_uidFriend) ? LSHandler.Inst.friendInfos[_uidFriend] : null;

        if (friend == null)
        {
            EndOfFriendView();
            return;
        }

        int idServnat = friend.leader.idServant;
        if (!Datatable.Inst.dtServant.ContainsKey(idServnat))
        {
            EndOfFriendView();
            return;
        }

        userNameRollingView.SetData(friend.sName, friend.idTrophyItem);
        friendImageView.image = null;
        friendCommentLabel.text = friend.sGreeting;
        // Sizes the scroll content to the rendered label height and offsets it by the height
        // difference; a label 120 high in a scroll view 80 high gives a y of -40.
        friendCommentContentScrollView.contentView.height = friendCommentLabel.renderer.bounds.size.y;
        friendCommentContentScrollView.contentView.transform.localPosition = new Vector3(
            friendCommentContentScrollView.contentView.transform.localPosition.x,
            -(friendCommentLabel.renderer.bounds.size.y - friendCommentContentScrollView.height),
            friendCommentContentScrollView.contentView.transform.localPosition.z);
        friendCommentLabel.height = friendCommentLabel.renderer.bounds.size.y;
        friendLvLabel.text = string.Format(DatatableManager.GetUIText(UIText.PLAYLESSON_FRIEND_LEVEL), friend.iLV);

        string imageName = DatatableManager.GetServantImageNameByID(idServnat, ServantImageType.Battle);
        ResourceManager.Inst.LoadTexture(imageName, delegate(Texture tex)
        {
            friendImageView.image = tex;
            // Starts the popup animation through Invoke with no delay, rather than calling it
            // directly inside the texture callback.
            Invoke("ShowFriendViewAnimation", 0f);
        });
    }

    private void ShowFriendViewAnimation()
    {
        AnimationEffect.PopupShowAnimation(friendView, delegate
        {
            _isEnableTouch = true;
        });
    }

    private void HideFriendViewAnimation()
    {
        _isEnableTouch = false;

        AnimationEffect.PopupHideAnimation(friendView, delegate
        {
            friendImageView.image = null;
            EndOfFriendView();
        });
    }

    /// <summary>
    /// A full friend list shows an alert and leaves the view open. After the request, null means
    /// success and hides the view. The request-limit code shows an alert whose confirmation skips
    /// this friend. Any other string becomes the alert message and the view stays open.
    /// </summary>
    private void TouchRequestFriendButton(UIButton button)
    {
        if (!_isEnableTouch)
            return;

        if (LSHandler.Inst.CountOfFriend() >= LSHandler.Inst.user.FriendMaxCount)
        {
            SSAlertView.ShowConfirmAlertView(UIText.FRIEND_MAX_FRIEND_MESSAGE);
            return;
        }

        SceneManager.Inst.ShowLoadingView(0.3f);

        LSHandler.Inst.doFriendRequest(_uidFriend, (object doFriendRequestResult) =>
        {
            SceneManager.Inst.HideLoadingView();

            if (doFriendRequestResult == null)
            {
                HideFriendViewAnimation();
            }
            else if((string) doFriendRequestResult == "FRIEND_REQUEST_MAX")
            {
                SSAlertView.ShowConfirmAlertView(UIText.FRIEND_MAX_REQUEST_FRIEND_MESSAGE, (UIAlertView alertView) =>
                {
                    TouchSkipFriendButton(null);
                });            
            }
            else
            {
                SSAlertView.ShowConfirmAlertView((string)doFriendRequestResult);
            }
        });
    }

    private void TouchSkipFriendButton(UIButton button)
    {
        // Ignored while touch is disabled, so it has no effect during the show or hide animation.
        if (!_isEnableTouch)
            return;

        HideFriendViewAnimation();
    }

    private void EndOfFriendView()
    {
        // State is cleared before the delegate runs, so the delegate already sees isShow as false.
        _uidFriend = 0;
        _isShow = false;

        if (endOfHideFriendViewAnimationDelegate != null)
        {
            endOfHideFriendViewAnimationDelegate();
        }
    }
}
