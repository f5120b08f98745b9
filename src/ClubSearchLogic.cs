/*
 * SceneInit starts with the recommended list. The table shows dataList, which each successful
 * fetch replaces with LSHandler.Inst.guildApplyRecommand, whether the recommend or the search
 * request filled it. Typing goes through the device keyboard: Update copies its text, cut to the
 * club name length limit, into the label, and enables search only for non-empty text. Most touch
 * handlers do nothing while the keyboard is visible. LoadClubInformation is static and is shared
 * with the invitation scene; it passes the club uid and mode through LSUIHandler.Inst.dicSceneData
 * before loading the next scene.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finding a club to join: the clubs the server recommends, or those whose name holds the text
/// searched for. Touching one opens its information (ClubInformation), where the player applies.
/// </summary>
public class ClubSearchLogic : LSSceneLogic
{
	[SerializeField]
	UITableView clubTableView;
	[SerializeField]
	GameObject clubTableViewCellPrefab;
	[SerializeField]
	UILabel nameLabel;
	[SerializeField]
	UIButton searchButton;

	/// <summary>
	/// Set when the label is tapped and kept after the keyboard closes; Update reads it only while
	/// a keyboard is visible.
	/// </summary>
	TouchScreenKeyboard _keyboard;

	List<LSHandler.GuildInfo> dataList = new List<LSHandler.GuildInfo>();

	protected override void SceneInit()
	{
		base.SceneInit();
		SceneManager.Inst.SetDefaultBackbuttonDelegate();

		nameLabel.text = string.Empty;
		// Stays disabled until Update sees typed text.
		searchButton.isDisabled = true;
		clubTableView.makeCellDelegate = MakeCell;
		clubTableView.countOfCellDelegate = CountOfCell;
		clubTableView.selectCellDelegate = SelectCellDelegate;

		makeDataList(null);
	}

	public override void Update()
	{
		base.Update();

		if (_keyboard != null && TouchScreenKeyboard.visible)
		{
			// Cutting the keyboard's own text drops extra input at its source; with a limit of 10,
			// typing 12 characters keeps the first 10.
			if (_keyboard.text.Length > LSUIHandler.maxClubNamingLength)
			{
				_keyboard.text = _keyboard.text.Substring(0, LSUIHandler.maxClubNamingLength);
			}
			nameLabel.text = _keyboard.text;
			searchButton.isDisabled = nameLabel.text.Length <= 0;
		}
	}

	void TouchNamingLabel(UITapGestureRecognizer tapGestureRecognizer)
	{
		// A tap while the keyboard is already up is ignored.
		if (!TouchScreenKeyboard.visible)
			_keyboard = TouchScreenKeyboard.Open(nameLabel.text, TouchScreenKeyboardType.Default);
	}

	// The recommended clubs, or with a name those found by it.
	void makeDataList(string name)
	{
		SceneManager.Inst.ShowLoadingView(0.3f);
		System.Action<object> result = (obj) =>
		{
			SceneManager.Inst.HideLoadingView();
			if (obj == null)
			{
				dataList = LSHandler.Inst.guildApplyRecommand;
				clubTableView.Reload(true);
			}
			else
			{
				SSAlertView.ShowConfirmAlertView((string)obj, null);
			}
		};

		// null asks for the recommended clubs; any other string, even an empty one, is sent as a
		// search.
		if (name == null)
			LSHandler.Inst.doGuildApplyRecommand(result);
		else
			LSHandler.Inst.doGuildApplySearch(name, result);
	}

	GameObject MakeCell(UITableView tableView, int index)
	{
		GameObject cell = tableView.GetCellObjectInReusedPool("ClubTableViewCell");
		if (cell == null)
		{
			cell = Instantiate(clubTableViewCellPrefab) as GameObject;
		}
		cell.GetComponent<ClubTableViewCell>().setData(dataList[index]);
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

		LoadClubInformation(dataList[index].uidGuild, ClubInformationType.CLUB_INFORMATION_APPLY);
	}

	/// <summary>
	/// Opens a club's information once its details are in: to apply (from the search) or to accept
	/// or refuse its invitation (from the invitations received).
	/// </summary>
	public static void LoadClubInformation(long uidGuild, ClubInformationType type)
	{
		SceneManager.Inst.ShowLoadingView(0.3f);
		LSHandler.Inst.doGuildInfoDetail(uidGuild, (obj) =>
		{
			SceneManager.Inst.HideLoadingView();
			if (obj == null)
			{
				LSUIHandler.Inst.dicSceneData["ClubInformation"] = uidGuild;
				// The mode is stored as a long beside the uid in the same dictionary.
				LSUIHandler.Inst.dicSceneData["ClubInformationType"] = (long)type;
				SceneManager.Inst.LoadSceneAsync("ClubInformation");
			}
			else
			{
				SSAlertView.ShowConfirmAlertView((string)obj, null);
			}
		});
	}

	void TouchSearchButton(UIButton button)
	{
		if (TouchScreenKeyboard.visible || nameLabel.text.Length <= 0)
			return;

		makeDataList(nameLabel.text);
	}

	void TouchRecommendButton(UIButton button)
	{
		if (TouchScreenKeyboard.visible)
			return;

		makeDataList(null);
	}

	void TouchBackButton(UIButton button)
	{
		if (TouchScreenKeyboard.visible)
			return;

		SceneManager.Inst.BackSceneAsync();
	}
}
