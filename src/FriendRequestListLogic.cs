/*
 * Shows the friend entries whose trust value is zero in a table, sorted by a chosen key, and opens
 * one entry's details on selection. SceneInit copies and filters the friend dictionary into
 * _friendList, which every table delegate indexes by row. Picking a sort key re-sorts that list in
 * place and reloads the table. Confirm or reject in the details view only records the row in
 * _removeIndex, and the row is removed after the details view finishes hiding.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class FriendRequestListLogic : SceneLogic
{
    #region 객체
    [SerializeField]
    private UserInformation userInformation;

    [SerializeField]
    private UserNameRollingViewGroup userNameRollingViewGroup;

    public GameObject friendRequestListPrefab;
    public UITableView friendRequestListTableView;

    public UIButton filterButton;
    public UIView sortingPopupView;
    public List<UIButton> sortingButtons = new List<UIButton>();
    #endregion

    private enum FriendSortType
    {
        ByDefault, ByLevel, ByLastLogin, ByName
    }
    /// <summary>
    /// Holds the rows the table shows, and row index equals list index for every delegate below.
    /// </summary>
    private List<LSHandler.Friend> _friendList;
    private FriendSortType _sortType = FriendSortType.ByLevel;
    /// <summary>
    /// Row chosen for removal while the details view is open, or -1 when none is pending.
    /// </summary>
    private int _removeIndex = -1;

    protected override void SceneInit()
    {
        base.SceneInit();

        SceneManager.Inst.SetDefaultBackbuttonDelegate();

        _friendList = new List<LSHandler.Friend>(LSHandler.Inst.friends.Values);
        for (int i = 0; i < _friendList.Count; i++)
        {
            if (_friendList[i].iTrust != 0)
            {
                // Stepping i back after RemoveAt rechecks the item that shifted into slot i; for
                // example, removing index 2 of five moves the old index 3 into slot 2.
                _friendList.RemoveAt(i);
                i--;
            }
        }
        _friendList.Sort(FriendSortBySortType);

        SetFilterButtonTitle();

        // Button and hide callbacks from the details view feed the deferred-removal path below.
        userInformation.touchButtonDelegate = new UserInformation.TouchButtonDelegateMethod(TouchFriendButtonInUserInformation);
        userInformation.endOfHideAnimationDelegate = new UserInformation.EndOfHideAnimationDelegateMethod(EndOfHideUserInformationView);
        friendRequestListTableView.countOfCellDelegate = new UITableView.CountOfCellDelegateMethod(CountOfFriendListTableViewCell);
        friendRequestListTableView.makeCellDelegate = new UITableView.MakeCellDelegateMethod(MakeFriendListTableViewCell);
        friendRequestListTableView.selectCellDelegate = new UITableView.SelectCellDelegateMethod(SelectCell);
    }

    protected override void ShowAnimation(Action endOfShowAnimation, Action endedShowAnimationEvent)
    {
        // The table reload and name rolling start only from the base class's second callback.
        base.ShowAnimation(endOfShowAnimation, delegate
        {
            friendRequestListTableView.Reload(true);
            userNameRollingViewGroup.StartAnimation(true);
        });
    }

    public override bool WillHideScene()
    {
        // Callbacks are cleared first so the details view no longer calls into this scene, and it
        // is hidden unless the next scene is Home.
        userInformation.touchButtonDelegate = null;
        userInformation.endOfHideAnimationDelegate = null;

        if (SceneManager.Inst.nextSceneName != "Home")
        {
            userInformation.Hide(true);
        }

        return base.WillHideScene();
    }

    private void TouchBackButton(UIButton button)
    {
        SceneManager.Inst.BackSceneAsync(1);
    }

    private int CountOfFriendListTableViewCell(UITableView tableView)
    {
        return _friendList.Count;
    }

    private GameObject MakeFriendListTableViewCell(UITableView tableView, int index)
    {
        // Cells are reused from the pool by identifier or else cloned from the prefab, and every
        // returned cell is added to the rolling group.
        GameObject cell = tableView.GetCellObjectInReusedPool("FriendTableViewCell");
        if (cell == null)
            cell = Instantiate(friendRequestListPrefab);

        cell.GetComponent<FriendTableViewCell>().SetData(_friendList[index]);

        //유저 이름 롤링 처리
        userNameRollingViewGroup.Add(cell);

        return cell;
    }

    private void SelectCell(UITableView tableView, int index, UITableViewCell cell)
    {
        userInformation.ShowFriendInformation(_friendList[index], UserInformation.ClubType.Default);
        // While details are open, back hides them instead of leaving the scene.
        SceneManager.Inst.SetBackButtonDelegate(HideUserInformationView);
    }

    private void HideUserInformationView()
    {
        userInformation.Hide(true);
        SceneManager.Inst.SetDefaultBackbuttonDelegate();
    }

    private void TouchFriendButtonInUserInformation(long uidFriend, UserInformation.ButtonType friendButtonType, string doResult)
    {
        // Only reject or confirm mark a row; the list is left untouched here, and removal waits
        // for the hide animation.
        if (friendButtonType != UserInformation.ButtonType.FriendReject && friendButtonType != UserInformation.ButtonType.Confirm)
            return;

        for (int i = 0; i < _friendList.Count; i++)
        {
            if (_friendList[i].uidFriend == uidFriend)
            {
                _removeIndex = i;
                break;
            }
        }
    }

    private void EndOfHideUserInformationView()
    {
        SceneManager.Inst.SetDefaultBackbuttonDelegate();

        if (_removeIndex != -1)
        {
            // List entry and table cell are removed at the same index, and the reset to -1 keeps a
            // later hide from removing again.
            _friendList.RemoveAt(_removeIndex);
            friendRequestListTableView.RemoveCell(new int[] { _removeIndex }, UITableView.UITableAnimationDirection.Bottom);
            _removeIndex = -1;
        }
    }

    #region 필터
    private void SetFilterButtonTitle()
    {
        switch (_sortType)
        {
            case FriendSortType.ByLevel:
                filterButton.SetTitle(UIControl.UIControlState.Normal, DatatableManager.GetUIText(UIText.FRIEND_SORT0));
                break;

            case FriendSortType.ByLastLogin:
                filterButton.SetTitle(UIControl.UIControlState.Normal, DatatableManager.GetUIText(UIText.FRIEND_SORT1));
                break;
        }
    }

    private int FriendSortBySortType(LSHandler.Friend friend1, LSHandler.Friend friend2)
    {
        // Friend ID order is the tie-breaker for every sort type and the only order for ByDefault.
        int compare = friend1.uidFriend.CompareTo(friend2.uidFriend);

        switch (_sortType)
        {
            case FriendSortType.ByLevel:
                // Level and last login sort descending and name ascending; for example, levels 10
                // and 7 put 10 first.
                if (friend1.iLV != friend2.iLV) return friend2.iLV.CompareTo(friend1.iLV);
                break;

            case FriendSortType.ByLastLogin:
                if (friend1.iLastLogin != friend2.iLastLogin) return friend2.iLastLogin.CompareTo(friend1.iLastLogin);
                break;

            case FriendSortType.ByName:
                if (friend1.sName != friend2.sName) return friend1.sName.CompareTo(friend2.sName);
                break;

            default:
                return compare;
        }
        return compare;
    }

    private void TouchFilterButton(UIButton button)
    {
        for (int i = 0; i < sortingButtons.Count; i++)
        {
            // Button markers share the enum values (ByLevel 1, ByLastLogin 2, ByName 3), so the
            // current type's button shows as selected.
            sortingButtons[i].isSelected = sortingButtons[i].marker == (int)_sortType;
        }

        AnimationEffect.PopupShowAnimation(sortingPopupView);
    }

    private void TouchSortButton(UIButton button)
    {
        AnimationEffect.PopupHideAnimation(sortingPopupView);

        // Any other marker keeps the current type, though the list is still re-sorted and
        // reloaded.
        switch (button.marker)
        {
            case 1: _sortType = FriendSortType.ByLevel; break;
            case 2: _sortType = FriendSortType.ByLastLogin; break;
            case 3: _sortType = FriendSortType.ByName; break;
        }

        SetFilterButtonTitle();
        _friendList.Sort(FriendSortBySortType);

        friendRequestListTableView.Reload(true);
    }

    private void TouchPopUpCloseButton()
    {
        HidePopUp();
    }

    private void HidePopUp()
    {
        AnimationEffect.PopupHideAnimation(sortingPopupView);
    }
    #endregion
}
