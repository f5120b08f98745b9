/*
 * A table cell that summarises an alliance of three teams with three servants each, using nine
 * thumbnails laid out team by team. Both SetData overloads look up each slot's id in LSHandler's
 * servant dictionary and fill its thumbnail. They sum HP and ATK per team into teamHPs and
 * teamATKs, then total them for the alliance labels. An index past the alliance list resets the
 * cell to zeros. SetExpectResult reads the sums left by the last SetData call, so it has to run
 * after it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class UITableViewReadyForBattleAllianceCell : UITableViewCell 
{
	#region SerializeField
	[SerializeField]	private UIImageLabel 				allianceHPImageLabel;
	[SerializeField]	private UIImageLabel 				allianceAKImageLabel;
	[SerializeField]	private List<ServantThumbnail> 		servantThumbnailList;
	[SerializeField]	private List<UIImageLabel> 		teamHPImageLabelList;
    [SerializeField]	private List<UIImageLabel> 		teamAKImageLabelList;
	[SerializeField]    private GameObject teamInfo;
	#endregion

	private int 			totalHP;
	private int 			totalATK;
	private bool _editFlag;
	#region UIViewController
	#endregion
	/// <summary>
	/// Optional callback that the raid overload calls with the total ATK and total HP as strings.
	/// </summary>
	private Action<string, string> _teamStateBar;
	#region Private Method
	/// <summary>
	/// Per-team sums for teams 0 to 2, kept between calls so SetExpectResult can walk them.
	/// </summary>
	private int[] teamHPs = new int[3];
	private int[] teamATKs = new int[3];
	#endregion

	#region Public Method  
	public void SetData(int index, bool isUseTeamInfoCell = true, Action<string, string> teamStateBar = null, int buffCount = 0, bool editTeamFlag = false) 
		{ 
			_editFlag = editTeamFlag;

            // The bound comes from currentRaidAlliance in both modes; an index at or past its
            // count clears the cell.
            if (LSUIHandler.Inst.clientData.currentRaidAlliance.Count <= index)
			{
				ResetCell();
				return;
			}
			
			List<long[]> alliance_l;

			// raidEditFlag picks the UI's raid alliance; otherwise LSHandler's raid alliance is
			// read.
			if(LSUIHandler.Inst.raidEditFlag)
			{
				alliance_l = LSUIHandler.Inst.clientData.currentRaidAlliance[index];
			}
			else
			{
				alliance_l = LSHandler.Inst.clientData.raidAlliance[index];
			}
            bool hpIsMulitple = false;
            bool atkIsMulitple = false;

			int hpBuffvalue = 1;

			  
            totalHP = totalATK = 0;
			_teamStateBar = teamStateBar;

            for (int round = 0; round < 3; round++)
			{
				teamHPs[round] = teamATKs[round] = 0;
				
				bool hpIsMulitple_l = false;
				bool atkIsMulitple_l = false;

				for (int idx = 0; idx < 3; idx++)
				{
					// Maps team and slot to the flat thumbnail list; for example, team 1, slot 2
					// gives 1*3+2 = 5.
					int num = round * 3 + idx;
					
					if(LSHandler.Inst.servants.ContainsKey(alliance_l[round][idx]) == true)
					{
							servantThumbnailList[num].setRaidServantData(LSHandler.Inst.servants[alliance_l[round][idx]].idServant,false);

						teamHPs[round] += LSHandler.Inst.servants[alliance_l[round][idx]].hp;
						
						//각 버프매니저의 length * 2 만큼 곱해줍니다.

						if (buffCount == 0)
						{
							teamATKs[round] += LSHandler.Inst.servants[alliance_l[round][idx]].atk;
						}
						else
						{
							// With buffs, attack is scaled by buffCount*2. For example, atk 50
							// with buffCount 3 adds 300, while buffCount 0 adds the plain 50. HP
							// is added unscaled.
							teamATKs[round] += (LSHandler.Inst.servants[alliance_l[round][idx]].atk *buffCount*2);
						}
					}
					else
					{
                        servantThumbnailList[num].setRaidServantData(0,false); //setData는 배경을 ON시키는 메서드이므로 지움
					}
				}
				
				teamHPImageLabelList[round].text = teamHPs[round].ToString();
                teamAKImageLabelList[round].text = teamATKs[round].ToString();
			  
				totalHP += teamHPs[round];
				totalATK += teamATKs[round];
			}
			allianceHPImageLabel.text = totalHP.ToString();
			allianceAKImageLabel.text = totalATK.ToString();

			if (_teamStateBar != null)
			{
				_teamStateBar(totalATK.ToString(), totalHP.ToString());
			}

			if (teamInfo != null)
			{ 
				// Shows or hides the team info block according to isUseTeamInfoCell; a missing
				// teamInfo is skipped.
				teamInfo.SetActive(isUseTeamInfoCell); 
			}

			  
		}

	public void SetData(int index)
	{
		if (LSUIHandler.Inst.clientData.alliance.Count <= index)
		{
			ResetCell();
			return;
		}
		List<long[]> alliance_l = LSUIHandler.Inst.clientData.alliance[index];
		bool hpIsMulitple = false;
		bool atkIsMulitple = false;

		totalHP = totalATK = 0;

		for (int round = 0; round < 3; round++)
		{
			teamHPs[round] = teamATKs[round] = 0;
			bool hpIsMulitple_l = false;
			bool atkIsMulitple_l = false;
			for (int idx = 0; idx < 3; idx++)
			{
				int num = round * 3 + idx;
				if (LSHandler.Inst.servants.ContainsKey(alliance_l[round][idx]))
				{
					servantThumbnailList[num].setData(LSHandler.Inst.servants[alliance_l[round][idx]].idServant, LSHandler.Inst.servants[alliance_l[round][idx]].isLeader);
					// Unlike the raid overload, this one sums the multiplied stats and passes
					// isLeader to the thumbnail.
					teamHPs[round] += LSHandler.Inst.servants[alliance_l[round][idx]].multipleHP;
					teamATKs[round] += LSHandler.Inst.servants[alliance_l[round][idx]].multipleATK;

					if (!hpIsMulitple && LSHandler.Inst.servants[alliance_l[round][idx]].hpMultipleValue > 1)
					{
						hpIsMulitple = true;
					}

					if (!atkIsMulitple && LSHandler.Inst.servants[alliance_l[round][idx]].atkMultipleValue > 1)
					{
						atkIsMulitple = true;
					}

					if (!hpIsMulitple_l && LSHandler.Inst.servants[alliance_l[round][idx]].hpMultipleValue > 1)
					{
						hpIsMulitple_l = true;
					}

					if (!atkIsMulitple_l && LSHandler.Inst.servants[alliance_l[round][idx]].atkMultipleValue > 1)
					{
						atkIsMulitple_l = true;
					}
				}
				else
				{
					servantThumbnailList[num].setData(0, false);
				}
			}

			teamHPImageLabelList[round].text = teamHPs[round].ToString();
            teamAKImageLabelList[round].text = teamATKs[round].ToString();

			totalHP += teamHPs[round];
			totalATK += teamATKs[round];
		}
		allianceHPImageLabel.text = totalHP.ToString();
		allianceAKImageLabel.text = totalATK.ToString();
	}
	
	public void SetExpectResult(int enemyHP, int enemyATK)
	{
		// Returns early when the summed attack is zero or less, because the loop below relies on
		// team attack to reduce enemyHP.
		if (totalATK <= 0)
		{
			return;
		}

		float expectServerTurn = (float)totalHP / (float)enemyATK;
		float expectEnemyTurn = 0f;
		int curRound = 0;

		// Teams attack in turn 0, 1, 2 and repeat, skipping any team with neither HP nor ATK. Each
		// hit that the remaining HP fully absorbs counts one turn, and the finishing hit counts
		// the fraction it uses. For example, enemyHP 250 against team ATK {100,100,100} gives 1 +
		// 1 + 0.5 = 2.5 turns.
		while(enemyHP > 0)
		{
			if(teamHPs[curRound] != 0 || teamATKs[curRound] != 0)
			{
				if(enemyHP < teamATKs[curRound])
				{
					expectEnemyTurn += (float)enemyHP / (float)teamATKs[curRound];
				}
				else
				{
					expectEnemyTurn = expectEnemyTurn + 1f;
				}
				enemyHP -= teamATKs[curRound];
			}
			curRound += 1;
			if(curRound >= 3) { curRound = 0; }
		}
		
		float expectTurnValue = expectServerTurn-expectEnemyTurn;
	}

	#endregion	
	
	#region MonoBehaviour functions
	#endregion

	/// <summary>
	/// Zeroes the stored sums and every label and blanks all thumbnails, so a reused cell shows
	/// nothing stale.
	/// </summary>
	void ResetCell()
	{
		teamHPs[0] = teamHPs[1] = teamHPs[2] = 0;
		teamATKs[0] = teamATKs[1] = teamATKs[2] = 0;
		totalHP = totalATK = 0;


		allianceHPImageLabel.text = "0";
		allianceAKImageLabel.text = "0";

		for (int i = 0; i < teamHPImageLabelList.Count; ++i)
		{
			teamHPImageLabelList[i].text = "0";
		}

		for (int i = 0; i < teamAKImageLabelList.Count; ++i)
		{
			teamAKImageLabelList[i].text = "0";
		}

		for (int i = 0; i < servantThumbnailList.Count; ++i)
		{
			servantThumbnailList[i].setData(0);
		}
	}
}
