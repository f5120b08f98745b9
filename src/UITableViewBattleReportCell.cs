/*
 * A table cell that fills one battle-report row with a servant thumbnail, a rolling user name with
 * trophy, the level, the entry count and the total damage. The club-raid overload does the same
 * and also ranks the row by its zero-based index. It shows the rank image with a 1st, 2nd or 3rd
 * caption for the top three rows and hides it for the rest.
 */
using UnityEngine;
public class UITableViewBattleReportCell : UITableViewCell 
{
	#region SerializeField
	[SerializeField]	private ServantThumbnail		servantThumbnail;
	[SerializeField]	private UserNameRollingView 	userNameRollingView;
	[SerializeField]	private UILabel							levelLabel;
	[SerializeField]	private UILabel							encountLabel;
	[SerializeField]	private UILabel							damageLabel;
	[SerializeField]    private UIImageView rankImage;
	[SerializeField]    private UILabel rankUiLabel;
	#endregion

	/// <summary>
	/// Zero-based row index set only by the club-raid overload. The other overload leaves it at
	/// whatever value it last held.
	/// </summary>
	private int rank;

	#region UIViewController
	#endregion

	#region Private Method
	#endregion

	#region Public Method
	public void SetData(ReadyForBattleLogic.BattleReport battleReport)
	{
		servantThumbnail.setData(battleReport.idServant, false);
		userNameRollingView.SetData(battleReport.name, battleReport.idTrophyItem);
		levelLabel.text = battleReport.level.ToString();
		encountLabel.text = battleReport.enterCount.ToString();
		damageLabel.text = battleReport.totalDamage.ToString();
	}

	public void SetData(ReadyForClubRaidBattleLogic.BattleReport battleReport, int index)
	{
		servantThumbnail.setData(battleReport.idServant, false);
		userNameRollingView.SetData(battleReport.name, battleReport.idTrophyItem);
		levelLabel.text = battleReport.level.ToString();
		encountLabel.text = battleReport.enterCount.ToString();
		damageLabel.text = battleReport.totalDamage.ToString();
		rank = index;
		switch(rank)
		{
			case 0:
				rankImage.gameObject.SetActive(true);
				rankUiLabel.text="1st";
				break;
			case 1:
				rankImage.gameObject.SetActive(true);
				rankUiLabel.text = "2nd";
				break;
			case 2:
				rankImage.gameObject.SetActive(true);
				rankUiLabel.text = "3rd";
				break;
			// Index 3 and above hides the image but leaves rankUiLabel's earlier text unchanged.
			default:
				rankImage.gameObject.SetActive(false);
				break;
		}

	}
	#endregion   
    
	#region MonoBehaviour functions
	#endregion   
}
