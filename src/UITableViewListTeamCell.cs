/*
 * Fills a team row by passing the team's state and servant group to their display components.
 */
using UnityEngine;

public class UITableViewListTeamCell : UITableViewCell
{
	[SerializeField]
	private ListTeamState TeamState;

	[SerializeField]
	private ListTeamServantGroup servantGroup;

	public void setData(ListTeamLogic.TeamType data)
	{
		TeamState.setData(data.teamState);
		servantGroup.setData(data.servantGroup);
	}
}
