/*
 * Shows one saved alliance of three teams of three servants and sums each team's multipleHP and
 * multipleATK into per-team and overall totals. SetExpectResult reads those stored totals, so
 * SetData or ResetCell must run first for the same row.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UITableViewReadyForRaidBossBattleCell : UITableViewCell
{
	[SerializeField] private UIImageLabel allianceHPImageLabel;
	[SerializeField] private UIImageLabel allianceAKImageLabel;
	[SerializeField] private List<ServantThumbnail> servantThumbnailList;
	[SerializeField] private List<UIImageLabel> teamHPImageLabelList;
	[SerializeField] private List<UIImageLabel> teamAKImageLabelList;

	private int totalHP = 0;
	private int totalATK = 0;
	private int[] teamHPs = new int[3]{ 0, 0, 0 };
	private int[] teamATKs = new int[3]{ 0, 0, 0 };


	public void SetData(int index)
	{
		// An index past the saved alliances clears the cell and zeroes the totals.
		if (LSUIHandler.Inst.clientData.alliance.Count <= index)
		{
			ResetCell();
			return;
		}

		// Each of the three long[] entries holds servant keys. Team i slot j maps to thumbnail
		// i*3+j, e.g. team 1 slot 2 is thumbnail 5.
		List<long[]> alliance = LSUIHandler.Inst.clientData.alliance[index];
		bool isMultipleHP = false;
		bool isMultipleATK = false;
		totalHP = totalATK = 0;

		for (int i = 0; i < 3; ++i)
		{
			teamHPs[i] = teamATKs[i] = 0;
			bool isNewMultipleHP = false;
			bool isNewMultipleATK = false;

			for (int j = 0; j < 3; ++j)
			{
				int teamIndex = i * 3 + j;

				// Keys not in the servant dictionary show a blank thumbnail and add nothing to the
				// sums.
				if (LSHandler.Inst.servants.ContainsKey(alliance[i][j]))
				{
					servantThumbnailList[teamIndex].setData(LSHandler.Inst.servants[alliance[i][j]].idServant
					                                        , LSHandler.Inst.servants[alliance[i][j]].isLeader);
					teamHPs[i] += LSHandler.Inst.servants[alliance[i][j]].multipleHP;
					teamATKs[i] += LSHandler.Inst.servants[alliance[i][j]].multipleATK;

					if (!isMultipleHP && LSHandler.Inst.servants[alliance[i][j]].hpMultipleValue > 1)
						isMultipleHP = true;
					if (!isMultipleATK && LSHandler.Inst.servants[alliance[i][j]].atkMultipleValue > 1)
						isMultipleATK = true;
					if (!isNewMultipleHP && LSHandler.Inst.servants[alliance[i][j]].hpMultipleValue > 1)
						isNewMultipleHP = true;
					if (!isNewMultipleATK && LSHandler.Inst.servants[alliance[i][j]].atkMultipleValue > 1)
						isNewMultipleATK = true;
				}
				else
				{
					servantThumbnailList[teamIndex].setData(0, false, false);
				}
			}

			teamHPImageLabelList[i].text = teamHPs[i].ToString();
			teamAKImageLabelList[i].text = teamATKs[i].ToString();

			totalHP += teamHPs[i];
			totalATK += teamATKs[i];
		}

		allianceHPImageLabel.text = totalHP.ToString();
		allianceAKImageLabel.text = totalATK.ToString();
	}
	
	public void SetExpectResult(int enemyHP, int enemyATK)
	{
		// Alliance health measured in how many enemy attacks it can absorb.
		float allianceTotalHealthRemaining = (float)totalHP / enemyATK;

		float rivalTotalHealthRemaining = 0;
		int index = 0;

		// Without this guard the loop below would never end when no team deals damage.
		if (totalATK <= 0)
			return;
		
		// Cycles through teams 0, 1, 2, skipping teams with neither HP nor attack, and counts the
		// attacks needed to bring enemyHP to zero, with the last one counted as a fraction. For
		// example, enemyHP 250 against three teams of 100 attack gives 1 + 1 + 0.5 = 2.5.
		while (enemyHP > 0)
		{
			if (teamHPs[index] != 0 || teamATKs[index] != 0)
			{
				if (enemyHP < teamATKs[index])
					rivalTotalHealthRemaining += (float)enemyHP / teamATKs[index];
				else
					rivalTotalHealthRemaining += 1;

				enemyHP -= teamATKs[index];
			}

			index++;
			if (index >= 3)
				index = 0;
		}

		float point = allianceTotalHealthRemaining - rivalTotalHealthRemaining;
		
		if (point > 2)
		{
		}
		else if (point < -2)
		{
		}
		else
		{
		}
	}

	void ResetCell()
	{
		foreach (UIImageLabel imageLabel in teamHPImageLabelList)
			imageLabel.text = "0";
		
		foreach (UIImageLabel imageLabel in teamAKImageLabelList)
			imageLabel.text = "0";
		
		foreach (ServantThumbnail thumbnail in servantThumbnailList)
			thumbnail.setData(0, false, false);

		teamHPs[0] = teamHPs[1] = teamHPs[2] = 0;
		teamATKs[0] = teamATKs[1] = teamATKs[2] = 0;
		totalHP = totalATK = 0;
		allianceHPImageLabel.text = "0";
		allianceAKImageLabel.text = "0";
	}
}
