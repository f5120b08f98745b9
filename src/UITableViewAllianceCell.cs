/*
 * Fills an alliance row with its totals, then places each team in the slot given by index % 1000.
 * Teams whose team-state index modulo 1000 is past the slot count are skipped.
 */
using System.Collections.Generic;
using UnityEngine;

public class UITableViewAllianceCell : UITableViewCell
{
	[SerializeField]
	private ListTeamState allianceState;

	[SerializeField]
	private List<UITableViewListTeamCell> TeamTypeList;

	public void setData(ListTeamLogic.AllianceType data)
	{
		allianceState.setData(data.allianceState);
		foreach (ListTeamLogic.TeamType team in data.teamList)
		{
			if (team.teamState.index % 1000 < TeamTypeList.Count)
			{
				TeamTypeList[team.servantGroup.index % 1000].setData(team);
			}
		}
	}
}
