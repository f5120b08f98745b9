/*
 * SceneInit wires the table view's delegates and then fetches the invitations. The table and the
 * reject-all button are drawn from LSHandler.Inst.guildInviteList only after that fetch succeeds.
 * Each server call follows one pattern: a loading view, then a callback in which null means
 * success and any other value is an error string shown in an alert. Refusing all sends every
 * invited club's uid in one request and reloads the list afterwards.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The invitations the player received: the inviting clubs. Touching one opens its information
/// (ClubInformation), where the player accepts or refuses it; all can be refused at once.
/// </summary>
public class ClubRequestLogic : LSSceneLogic
{
	[SerializeField]
	UITableView clubTableView;
	[SerializeField]
	GameObject clubTableViewCellPrefab;
	[SerializeField]
	GameObject rejectAllButton;

	protected override void SceneInit()
	{
		base.SceneInit();
		SceneManager.Inst.SetDefaultBackbuttonDelegate();

		// The delegates are set before the fetch so that the reload in its callback can build
		// cells.
		clubTableView.makeCellDelegate = MakeCell;
		clubTableView.countOfCellDelegate = CountOfCell;
		clubTableView.selectCellDelegate = SelectCellDelegate;

		SceneManager.Inst.ShowLoadingView(0.3f);
		LSHandler.Inst.doGuildInviteList((obj) =>
		{
			SceneManager.Inst.HideLoadingView();
			if (obj == null)
			{
				Reload();
			}
			else
			{
				SSAlertView.ShowConfirmAlertView((string)obj, null);
			}
		});
	}

	void Reload()
	{
		// The button shows only while at least one invitation is left.
		rejectAllButton.SetActive(LSHandler.Inst.guildInviteList.Count > 0);
		clubTableView.Reload(true);
	}

	GameObject MakeCell(UITableView tableView, int index)
	{
		GameObject cell = tableView.GetCellObjectInReusedPool("ClubTableViewCell");
		if (cell == null)
		{
			cell = Instantiate(clubTableViewCellPrefab) as GameObject;
		}
		cell.GetComponent<ClubTableViewCell>().setData(LSHandler.Inst.guildInviteList[index].guild);
		return cell;
	}

	int CountOfCell(UITableView tableView)
	{
		return LSHandler.Inst.guildInviteList.Count;
	}

	void SelectCellDelegate(UITableView tableView, int index, UITableViewCell cell)
	{
		ClubSearchLogic.LoadClubInformation(LSHandler.Inst.guildInviteList[index].guild.uidGuild, ClubInformationType.CLUB_INFORMATION_ACCEPT);
	}

	void TouchRejectAllButton(UIButton button)
	{
		List<long> uidGuilds = LSHandler.Inst.guildInviteList.ConvertAll((LSHandler.GuildInvite invite) => invite.guild.uidGuild);
		// With no invitations, nothing is sent.
		if (uidGuilds.Count <= 0)
			return;

		SceneManager.Inst.ShowLoadingView(0.3f);
		LSHandler.Inst.doGuildInviteRefuse(uidGuilds.ToArray(), (obj) =>
		{
			SceneManager.Inst.HideLoadingView();
			if (obj == null)
			{
				Reload();
			}
			else
			{
				SSAlertView.ShowConfirmAlertView((string)obj, null);
			}
		});
	}

	void TouchBackButton(UIButton button)
	{
		SceneManager.Inst.BackSceneAsync();
	}
}
