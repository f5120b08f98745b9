/*
 * A table cell for one three-servant squad. It shows a numbered label, sums the squad's multiplied
 * HP and ATK, and later grades the matchup against an enemy with an icon. SetData fills totalHP
 * and totalATK, which SetExpectResult then reads, so the calls must come in that order. An index
 * past the squad list zeroes the cell.
 */
using UnityEngine;
using System.Collections.Generic;

public class UITableViewReadyForBattleTeamCell : UITableViewCell 
{
	private const string BattleResultEmptyImageName = "label_icon_empty";
	private const string BattleResultWinImageName 	= "label_icon_strength";
	private const string BattleResultLoseImageName 	= "label_icon_weakness";
	private const string BattleResultDrawImageName 	= "label_icon_equal";
	
	#region SerializeField
	[SerializeField]	private UIImageView					labelImageView;
	[SerializeField]	private UIImageLabel 					hpImageLabel;
	[SerializeField]	private UIImageLabel 					akImageLabel;
	[SerializeField]	private UIImageView 				battleResultIconImageView;
	[SerializeField]	private List<ServantThumbnail> 		servantThumbnailList;
	#endregion

	private int 			totalHP;
	private int 			totalATK;

	#region UIViewController
	#endregion

	#region Private Method
	#endregion

	#region Public Method  
	public void SetData(int index)
	{
		// The label sprite uses the one-based index (index 0 gives label_icon_1) and is set even
		// for an empty row.
		labelImageView.SetTk2dImage(string.Format("label_icon_{0}", index + 1));

		if (LSUIHandler.Inst.clientData.squads.Count <= index)
		{
			ResetCell();
			return;
		}
		
		long[] squad_l = LSUIHandler.Inst.clientData.squads[index];
		bool hpIsMulitple = false;
		bool atkIsMulitple = false;

		totalHP = totalATK = 0;

		for (int idx = 0; idx < 3; ++idx)
		{
			if (LSHandler.Inst.servants.ContainsKey(squad_l[idx]) == true)
			{
				servantThumbnailList[idx].setData(LSHandler.Inst.servants[squad_l[idx]].idServant, LSHandler.Inst.servants[squad_l[idx]].isLeader);
				totalHP += LSHandler.Inst.servants[squad_l[idx]].multipleHP;
				totalATK += LSHandler.Inst.servants[squad_l[idx]].multipleATK;
				
				if(!hpIsMulitple && LSHandler.Inst.servants[squad_l[idx]].hpMultipleValue > 1)
				{
					hpIsMulitple = true;
				}
				if(!atkIsMulitple && LSHandler.Inst.servants[squad_l[idx]].atkMultipleValue > 1)
				{
					atkIsMulitple = true;
				}
			}
			else
			{
				servantThumbnailList[idx].setData(0);
			}
		}

		hpImageLabel.text = totalHP.ToString();
		akImageLabel.text = totalATK.ToString();
	}
	
	public void SetExpectResult(int enemyHP, int enemyATK)
	{
		// A squad with neither HP nor ATK gets the empty icon and skips the division below.
		if (totalHP == 0 && totalATK == 0)
		{
			battleResultIconImageView.SetTk2dImage(BattleResultEmptyImageName);
			return;
		}

		float expectServerTurn 	= (float)totalHP / (float)enemyATK;
		float expectEnemyTurn 	= (float)enemyHP / (float)totalATK;

		// Positive when the squad survives longer than it needs to win. For example, HP 1000
		// against enemy ATK 100 gives 10 turns, enemy HP 800 against ATK 200 gives 4, and 10 - 4 =
		// 6 > 2 shows the win icon.
		float expectTurnValue 	= expectServerTurn - expectEnemyTurn;

		if (expectTurnValue > 2f)
		{
			battleResultIconImageView.SetTk2dImage(BattleResultWinImageName);
		}
		else if (expectTurnValue < -2f)
		{
			battleResultIconImageView.SetTk2dImage(BattleResultLoseImageName);
		}
		else
		{
			// Differences from -2 to 2 inclusive count as even.
			battleResultIconImageView.SetTk2dImage(BattleResultDrawImageName);
		}
	}
	#endregion	
	
	#region MonoBehaviour functions
	#endregion

	void ResetCell()
	{
		totalHP = totalATK = 0;

		hpImageLabel.text = "0";
		akImageLabel.text = "0";

		for (int i = 0; i < servantThumbnailList.Count; ++i)
		{
			servantThumbnailList[i].setData(0);
		}
	}
}
