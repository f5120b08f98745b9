/*
 * Lets the player type a numeric UID, look it up with LSHandler.doFriendInfo and list the results
 * in a table whose cells open the user information panel. Typing happens on a number-pad
 * TouchScreenKeyboard whose text Update mirrors into inputLabel, cut to nine characters and
 * reduced to digits. The OK button copies those digits into searchUIDImageLabel through
 * uidFormatter, and TouchSearchButton strips and parses that label again. After a successful
 * search, _friendList is rebuilt from friendInfos and backs the table delegates registered in
 * SceneInit.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendSearchLogic : LSSceneLogic
{
	[SerializeField]
	private UITableView friendSearchListTableView;

	[SerializeField]
	private UserInformation userInformation;

	[SerializeField]
	private UIImageLabel myUIDLabel;
	[SerializeField]
	private UIImageLabel searchUIDImageLabel; // Image에 ImageLabel을 올려놨기 때문에.. 어쩔수 없이..

	[SerializeField]
	private UIView inputView;
	[SerializeField]
	private UILabel inputLabel;

	[SerializeField]
	private GameObject friendPrefab; // TableViewCell에 들어갈 친구 정보 //

	[SerializeField]
	private UserNameRollingViewGroup userNameRollingViewGroup;

	private List<LSHandler.Friend> _friendList;

	TouchScreenKeyboard _keyboard;

	public override void Update()
	{
		base.Update();

		// Touch 키보드가 띄워진 경우 InputView의 Label을 하드코딩으로 변경한다. //
		if (_keyboard != null)
		{
			if (TouchScreenKeyboard.visible == true)
			{
				// 글자수가 최대값을 초과할 경우 최대값만큼만 가져온다. //
				if (_keyboard.text.Length > 9)
				{
					// Keeps only the first nine characters, e.g. "1234567890" becomes "123456789".
					_keyboard.text = _keyboard.text.Substring(0, 9);
				}

				// The filtered text is written back to the keyboard as well, so a non-digit does
				// not stay in its buffer, e.g. "12a3" becomes "123" in both places.
				if (inputLabel.text != _keyboard.text)
				{
					string numericString = NumericString(_keyboard.text);

					inputLabel.text = numericString;
					_keyboard.text = numericString;
				}				
			}
		}
	}

	protected override void SceneInit()
	{
		base.SceneInit();

		SceneManager.Inst.SetDefaultBackbuttonDelegate();

		myUIDLabel.text = string.Format(LSUIHandler.Inst.uidFormatter, LSHandler.Inst.user.clientUidUser);

		// 테이블을 구성하는 함수의 델리게이트 함수를 등록한다. //
		friendSearchListTableView.countOfCellDelegate = CountOfFriendListTableViewCell;
		friendSearchListTableView.makeCellDelegate = MakeFriendListTableViewCell;
		friendSearchListTableView.selectCellDelegate = SelectCell;
	}

	public override bool WillHideScene()
	{
		if (SceneManager.Inst.nextSceneName != "Home")
		{
			userInformation.Hide(true);
		}

		return base.WillHideScene();
	}

	void TouchBackButton(UIButton button)
	{
		SceneManager.Inst.BackSceneAsync(1, true);
	}

	#region TableView Delegate
	int CountOfFriendListTableViewCell(UITableView tableView)
	{
		// _friendList is assigned only in ReloadFriendSearchTableView, so this count comes from
		// the latest successful search.
		return _friendList.Count;
	}

	UnityEngine.GameObject MakeFriendListTableViewCell(UITableView tableView, int index)
	{
		// A pooled cell is reused when one exists, otherwise friendPrefab is instantiated. Every
		// returned cell is also added to userNameRollingViewGroup.
		UnityEngine.GameObject cell = tableView.GetCellObjectInReusedPool("FriendTableViewCell");
		
		if (cell == null)
		{
			cell = Instantiate(friendPrefab) as UnityEngine.GameObject;
		}

		cell.GetComponent<FriendTableViewCell>().SetData(_friendList[index]);

		userNameRollingViewGroup.Add(cell);

		return cell;
	}

	void SelectCell(UITableView tableView, int index, UITableViewCell cell)
	{
		userInformation.ShowFriendInformation(_friendList[index], UserInformation.ClubType.Default);
		
		// While the panel is open, the back button closes it and restores the default handler
		// instead of leaving the scene.
		SceneManager.Inst.SetBackButtonDelegate(HideUserInformationView);
	}
	#endregion

	void ReloadFriendSearchTableView() // 친구 리스트를 갱신한다. //
	{
		_friendList = new List<LSHandler.Friend>(LSHandler.Inst.friendInfos.Values);
		friendSearchListTableView.Reload(true, false);

		userNameRollingViewGroup.StartAnimation(true);
	}

	void HideUserInformationView()
	{
		userInformation.Hide(true);

		SceneManager.Inst.SetDefaultBackbuttonDelegate();
	}

	string NumericString(string originalString)
	{
		// Keeps only the ASCII digits, in order, e.g. "UID 0012-3" gives "00123". Input with no
		// digits gives an empty string.
		string numericString = string.Empty;

		foreach (var eachChar in originalString)
		{
			// 숫자만 입력되도록 체크한다. //
			if ('0' <= eachChar && eachChar <= '9')
			{
				numericString += eachChar;
			}
		}

		return numericString;
	}

	void EndOfHideUserInformationView()
	{
		SceneManager.Inst.SetDefaultBackbuttonDelegate();
	}

	void TouchTextInputButton(UIButton button)
	{
		if (TouchScreenKeyboard.visible == false)
		{
			AnimationEffect.InputViewShowAnimation(inputView, null);
			_keyboard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.NumberPad);
		}
	}

	void TouchSearchButton(UIButton button)
	{
		// UID를 입력하지 않았을 경우 //
		if (searchUIDImageLabel.text == string.Empty)
		{
			return;
		}

		// 유효한 UID인지 체크. 숫자만 남긴다. //
		string uid = NumericString(searchUIDImageLabel.text);

		// UID가 숫자가 아니면 //
		if (uid == string.Empty)
		{
			return;
		}

		// uid holds only digits here, and leading zeros disappear, e.g. "00123" becomes 123.
		long uidUser = long.Parse(uid);

		SceneManager.Inst.ShowLoadingView(0.3f);
		LSHandler.Inst.doFriendInfo(LSHandler.ConvertUIDUser(uidUser), (object doFriendInfoResult) => {

			SceneManager.Inst.HideLoadingView();
			
			// A null result means success. Any other result is the error text shown in the alert.
			if (doFriendInfoResult == null)
			{
				// 검색결과가 없을 경우 Alert을 띄워준다. //
				if (LSHandler.Inst.friendInfos.Values.Count == 0)
				{
					SSAlertView.ShowConfirmAlertView(UIText.FRIEND_SEARCH_NOT_FOUND);
				}
				else
				{
					ReloadFriendSearchTableView();
				}
			}
			else
			{
				SSAlertView.ShowConfirmAlertView(doFriendInfoResult as string);
			}
		});
	}

	// 입력 버튼 클릭 시 //
	void TapInputCommentLabel(UITapGestureRecognizer tapGestureRecognizer)
	{
		if (TouchScreenKeyboard.visible == false)
		{
			_keyboard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.NumberPad);
		}
	}

	void TouchInputViewButton(UIButton button)
	{
		// Closing and clearing the keyboard first stops Update from mirroring any more text into
		// inputLabel.
		_keyboard.active = false;
		_keyboard = null;

		if (button.marker == 0) // OK
		{
			string numericString = NumericString(inputLabel.text);

			if (numericString != string.Empty)
			{
				searchUIDImageLabel.text = string.Format(LSUIHandler.Inst.uidFormatter, long.Parse(numericString));
			}
		}

		AnimationEffect.InputViewHideAnimation(inputView, null);
	}
}
