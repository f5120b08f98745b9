/*
 * Runs the friend list scene, showing either accepted friends or pending requests. SceneInit
 * copies the handler's friends, keeps only those whose iTrust matches the chosen type, sorts them
 * with the stored sort settings and wires the table delegates. The table loads after the show
 * animation ends. Selecting a row opens a user information panel that is created on first use. A
 * button press in that panel records which row to drop, and the row is removed only after the
 * panel's hide animation finishes. The filter popup re-sorts and reloads only when the sort choice
 * changed.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendListLogic : LSSceneLogic {
	[SerializeField] private GameObject guideObject;

	[SerializeField] private UILabel titleLabel;
    [SerializeField] private UserNameRollingViewGroup userNameRollingViewGroup;


    public GameObject friendListPrefab;
	public UITableView friendListTableView;
	public UIButton filterButton;


	public FilterAndSorterPopup filterAndSorterPopup;

	private UserInformation userInformation;

	private List<LSHandler.Friend> _friendList;
	private LSUIHandler.FriendData.Type _currentFriendType;

	/// <summary>
	/// Row to remove once the info panel closes; -1 means there is nothing to remove.
	/// </summary>
	private int _removeIndex = -1;

	#region SERIALIZE
	/// <summary>
	/// Sort type and state live in the shared UI handler, so they persist across visits to this
	/// scene.
	/// </summary>
	private int currentSorter {
		get => LSUIHandler.Inst.sceneSortData.friendList;
		set => LSUIHandler.Inst.sceneSortData.friendList = value;
	}

	private FilterRightCheckButton.CheckBoxState currentSorterState {
		get => LSUIHandler.Inst.sceneSortData.friendListState;
		set => LSUIHandler.Inst.sceneSortData.friendListState = value;
	}
	#endregion

	protected override void SceneInit() {
		base.SceneInit();

		SceneManager.Inst.SetDefaultBackbuttonDelegate();

		_currentFriendType = LSUIHandler.Inst.friendData.friendType;
		// A copy, so removing rows here leaves the handler's dictionary untouched.
		_friendList = new List<LSHandler.Friend>(LSHandler.Inst.friends.Values);

		switch (_currentFriendType) {
			case LSUIHandler.FriendData.Type.Friend:
				titleLabel.text = DatatableManager.GetUIText(UIText.FRIEND_LIST_TITLE);
				// Friends are rows with iTrust 1 and requests are rows with iTrust 0; any other
				// type keeps the full list.
				_friendList.RemoveAll(oneFriend => oneFriend.iTrust != 1);
				break;
			case LSUIHandler.FriendData.Type.FriendRequest:
				titleLabel.text = DatatableManager.GetUIText(UIText.FRIEND_REQUEST_TITLE);
				_friendList.RemoveAll(oneFriend => oneFriend.iTrust != 0);
				break;
		}

		Sorting();

		friendListTableView.countOfCellDelegate = CountOfFriendListTableViewCell;
		friendListTableView.makeCellDelegate = MakeFriendListTableViewCell;
		friendListTableView.selectCellDelegate = SelectCell;

		filterAndSorterPopup.SetConfirmButtonAction(TouchConfirmButton);
	}

	protected override void ShowAnimation(System.Action endOfShowAnimation, System.Action endedShowAnimationEvent) {
		// The table reload and name rolling start only after the base show animation reports
		// completion.
		base.ShowAnimation(endOfShowAnimation, () => {
            friendListTableView.Reload(true);
            userNameRollingViewGroup.StartAnimation(true);
        });
	}

	public override bool WillHideScene() {
		// Clears the panel callbacks so they stop reaching this scene, and hides the panel unless
		// the next scene is named "Home".
		if (userInformation != null) {
			userInformation.touchButtonDelegate = null;
			userInformation.endOfHideAnimationDelegate = null;

			if (SceneManager.Inst.nextSceneName != "Home")
				userInformation.Hide(hideBridgeAnimation: true);
		}
		return base.WillHideScene();
	}

	private void MakeUserInformation() {
		if (userInformation != null)
			return;

		// Loaded from Resources on the first row selection, placed under the guide object at z
		// -100, and left inactive until shown.
		userInformation = Instantiate(Resources.Load<UserInformation>("prefab/ui/UserInformation"));
		userInformation.transform.parent = guideObject.transform;
		userInformation.transform.localPosition = new Vector3(0f, 0f, -100f);

		userInformation.gameObject.SetActive(false);

		userInformation.touchButtonDelegate = TouchFriendButtonInUserInformation;
		userInformation.endOfHideAnimationDelegate = EndOfHideUserInformationView;
	}

    private void Sorting() {
        var sortString = SSSortMagician.SortString(currentSorter, currentSorterState);
        SSSortMagician.SortMagic(ref _friendList, sortString);
    }

	#region TOUCH
	private void TouchBackButton(UIButton button) {
        // Goes back one scene.
        SceneManager.Inst.BackSceneAsync(1);
	}
	#endregion

	#region FRIEND LIST TABLE VIEW
	private int CountOfFriendListTableViewCell(UITableView tableView) {
		return _friendList.Count;
	}

	private GameObject MakeFriendListTableViewCell(UITableView tableView, int index) {
		GameObject cellObject = tableView.GetCellObjectInReusedPool(typeof(FriendTableViewCell).Name);
		if (cellObject == null) {

			cellObject = Instantiate(friendListPrefab);
		}

		cellObject.GetComponent<FriendTableViewCell>().SetData(_friendList[index]);
        // Each cell is registered with the rolling group when it is made or reused.
        userNameRollingViewGroup.Add(cellObject);
		return cellObject;
	}

	private void SelectCell(UITableView tableView, int index, UITableViewCell cell) {
		MakeUserInformation();
		userInformation.ShowFriendInformation(_friendList[index], UserInformation.ClubType.Default);

		// While the panel is open, the back button hides it instead of leaving the scene.
		SceneManager.Inst.SetBackButtonDelegate(HideUserInformationView);
	}

	private void HideUserInformationView() {
		if (userInformation != null)
			userInformation.Hide(hideBridgeAnimation: true);

		SceneManager.Inst.SetDefaultBackbuttonDelegate();
	}

	private void TouchFriendButtonInUserInformation(long uidFriend, UserInformation.ButtonType friendButtonType, string doResult) {
		// Reset first so that buttons which do not remove a row leave the list unchanged.
		_removeIndex = -1;

		switch (_currentFriendType) {

			case LSUIHandler.FriendData.Type.Friend:
				if (friendButtonType == UserInformation.ButtonType.FriendDismiss)
					_removeIndex = _friendList.FindIndex(oneFriend => oneFriend.uidFriend == uidFriend);
				break;
			case LSUIHandler.FriendData.Type.FriendRequest:
				if (friendButtonType == UserInformation.ButtonType.FriendAccept
				    || friendButtonType == UserInformation.ButtonType.FriendReject)
					_removeIndex = _friendList.FindIndex(oneFriend => oneFriend.uidFriend == uidFriend);
				break;
		}
	}

	private void EndOfHideUserInformationView() {

		SceneManager.Inst.SetDefaultBackbuttonDelegate();

		if (_removeIndex == -1)
			return;

		// The list and the table drop the same index, keeping cell indices aligned with
		// _friendList.
		_friendList.RemoveAt(_removeIndex);
		friendListTableView.RemoveCell(new int[] { _removeIndex }, UITableView.UITableAnimationDirection.Bottom);
		_removeIndex = -1;
	}
	#endregion

	#region FACTION POPUP
	private void TouchFilterButton(UIButton button) {
		filterAndSorterPopup.ShowPopUp(0, currentSorter, currentSorterState);
	}

	private void TouchConfirmButton(int filterBitMask, int sortType, FilterRightCheckButton.CheckBoxState sorterButtonState) {


		// The filter mask is not used; only a change in sort type or state triggers a re-sort and
		// reload.
		if (currentSorter == sortType && currentSorterState == sorterButtonState)
			return;

		currentSorter = sortType;
		currentSorterState = sorterButtonState;
        Sorting();
		friendListTableView.Reload(true, true);
	}
	#endregion

}
