/*
 * Drives the club invite screen: it lists either recommended players or the result of a numeric
 * UID search in a table view, and opens a player's profile when a row is selected. CustomInit
 * points the table delegates at the shared dataList. makeDataList and TouchSearchButton each
 * replace that list, then reload the table and restart the name roll animation. Update polls the
 * on-screen number pad every frame, keeping UIDLabel and the search button in step with what was
 * typed. Most touch handlers do nothing while the keyboard is visible or when
 * ClubMenuLogic.CheckAndLoadClubMenuFromOtherScene returns true.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using System;


public class ClubInviteLogic : LSSceneLogic
{
	[SerializeField]
	UITableView clubMembersTableView = null;
	[SerializeField]
	GameObject clubMemberTableVIewCellPrefab = null;

	[SerializeField]
	UILabel UIDLabel = null;
	[SerializeField]
	UIImageLabel myUIDLabel = null;
	[SerializeField]
	UIButton searchButton = null;

    [SerializeField]
    UserInformation userInformation = null;
	[SerializeField]
	UserNameRollingViewGroup userNameRollingViewGroup=null;

	/// <summary>
	/// Set by TouchNamingLabel and read in Update only while the system keyboard is visible.
	/// </summary>
	private TouchScreenKeyboard _keyboard;

	/// <summary>
	/// Rows behind all three table delegates; each fetch replaces the list before the table is
	/// reloaded.
	/// </summary>
	List<LSHandler.GuildFriend> dataList = new List<LSHandler.GuildFriend>();

	protected override void SceneInit()
    {
		base.SceneInit ();
		SceneManager.Inst.SetDefaultBackbuttonDelegate ();
		CustomInit ();
	}

	protected override void ShowAnimation (Action endOfShowAnimation, Action endedShowAnimationEvent)
	{
		// The caller's endedShowAnimationEvent is not passed on; once the show animation ends, the
		// club menu check runs instead.
		base.ShowAnimation (endOfShowAnimation, () => {
			ClubMenuLogic.CheckAndLoadClubMenuFromOtherScene();
		});
	}

	private void CustomInit()
	{
		UIDLabel.text = string.Empty;
		myUIDLabel.text = string.Format (LSUIHandler.Inst.uidFormatter, LSHandler.Inst.user.clientUidUser);
		searchButton.isDisabled = true;
		clubMembersTableView.makeCellDelegate = MakeCell;
		clubMembersTableView.countOfCellDelegate = CountOfCell;
		clubMembersTableView.selectCellDelegate = SelectCellDelegate;

		// Recommendations are requested only when uidGuild is non-zero; otherwise the table starts
		// empty.
		if (LSHandler.Inst.user.uidGuild != 0)
		{
			makeDataList();
		}
	}

	void makeDataList()
	{
		SceneManager.Inst.ShowLoadingView (0.3f);
		// A null callback argument means success; any other value is an error message string shown
		// in an alert.
		LSHandler.Inst.doGuildInviteRecommand (obj=>{
			SceneManager.Inst.HideLoadingView ();
			if (obj == null)
			{
				dataList = LSHandler.Inst.guildInviteRecommand;
				clubMembersTableView.Reload (true);
				userNameRollingViewGroup.StartAnimation(true);
			}
			else 
			{
				SSAlertView.ShowConfirmAlertView ((string)obj,null);
			}
		});
	}

	public override void Update ()
	{
		base.Update ();
		CheckKeyboardLabelLimit ();
	}

	/// <summary>
	/// check the word limit count 
	/// </summary>
	void CheckKeyboardLabelLimit()
	{
		if (_keyboard != null && TouchScreenKeyboard.visible)
		{
			// Input is capped at nine characters and then stripped to digits, so "12a345" becomes
			// "12345". Writing the result back to the keyboard keeps it the same as the label.
			if (_keyboard.text.Length > 9)
			{
				_keyboard.text = _keyboard.text.Substring (0, 9);
			}
			if (UIDLabel.text != _keyboard.text)
			{
				string now_string = NumericString (_keyboard.text);

				UIDLabel.text = now_string;
				_keyboard.text = now_string;
			}
			// Search stays disabled while the filtered text is empty.
			searchButton.isDisabled = (_keyboard.text.Length <= 0);
		}
	}

	void TouchNamingLabel(UITapGestureRecognizer tapGestureRecognizer)
	{
		if (!TouchScreenKeyboard.visible)
			_keyboard = TouchScreenKeyboard.Open (string.Empty, TouchScreenKeyboardType.NumberPad);
	}

	string NumericString(string originalString)
	{
		string return_str = string.Empty;
		foreach (char str in originalString)
		{
			if ('0' <= str && str <= '9')
				return_str += str;
		}

		return return_str;
	}

	GameObject MakeCell(UITableView tableView, int index)
	{
		GameObject cell = null;

		// A cell is taken from the reuse pool by this identifier, and the prefab is instantiated
		// only when none is available. Every returned cell is registered with the rolling name
		// group.
		cell = tableView.GetCellObjectInReusedPool ("ClubMemberTableViewCell");
		if (cell == null)
		{
			cell = Instantiate (clubMemberTableVIewCellPrefab) as GameObject;
		}

		cell.gameObject.GetComponent<ClubMemberTableViewCell>().setData(dataList [index],false);

		userNameRollingViewGroup.Add (cell);
		return cell;
	}
	int CountOfCell(UITableView tableView)
	{
		return dataList.Count;
	}

	void SelectCellDelegate(UITableView tableView, int index, UITableViewCell cell)
	{
		if (TouchScreenKeyboard.visible)
			return;

		if (ClubMenuLogic.CheckAndLoadClubMenuFromOtherScene())
			return;

        userInformation.ShowFriendInformation(dataList[index].info, UserInformation.ClubType.Default);
        // While the profile is open, Back closes it; HideUserInformationView then restores the
        // default back handler.
        SceneManager.Inst.SetBackButtonDelegate(HideUserInformationView);

    }
    void TouchBackButton(UIButton button)
	{
		if (TouchScreenKeyboard.visible)
			return;

        SceneManager.Inst.BackSceneAsync(1);
	}

    void HideUserInformationView()
    {
        userInformation.Hide(true);
        SceneManager.Inst.SetDefaultBackbuttonDelegate();
    }

    void TouchSearchButton(UIButton button)
	{
		if (TouchScreenKeyboard.visible)
			return;

		if (ClubMenuLogic.CheckAndLoadClubMenuFromOtherScene())
			return;

		if (UIDLabel.text == string.Empty)
			return;

		// Only digits reach long.Parse, so a nine-digit UID from the keyboard path always fits in
		// a long.
		string filteredString = NumericString (UIDLabel.text);

		if (filteredString == string.Empty)
			return;

		long lUid = long.Parse (filteredString);

		SceneManager.Inst.ShowLoadingView (0.3f);
		LSHandler.Inst.doFriendInfo (LSHandler.ConvertUIDUser(lUid), doFriendInfoResult =>{
			SceneManager.Inst.HideLoadingView ();
			if (doFriendInfoResult == null)
			{
				// An empty friendInfos after a successful request is reported as not found.
				if (LSHandler.Inst.friendInfos.Values.Count == 0)
				{
					SSAlertView.ShowConfirmAlertView (UIText.CLUB_INVITE_NOT_FOUND, null);
				}
				else 
				{
					// Search hits are wrapped as GuildFriend rows with zero points, so the same
					// cell type can show them.
					dataList = new List<LSHandler.GuildFriend>();
					foreach (LSHandler.Friend member in LSHandler.Inst.friendInfos.Values)
					{
						var recommand = new LSHandler.GuildFriend();
						recommand.info = member;
						recommand.iPoint = 0;
						dataList.Add (recommand);
					}

					clubMembersTableView.Reload (true);
					userNameRollingViewGroup.StartAnimation(true);
				}
			}
			else 
			{
				SSAlertView.ShowConfirmAlertView ((string)doFriendInfoResult,null);
			}
		});
	}

	void TouchRecommendButton(UIButton button)
	{
		if (TouchScreenKeyboard.visible)
			return;

		if (ClubMenuLogic.CheckAndLoadClubMenuFromOtherScene())
			return;

		makeDataList ();
	}
}
