/*
 * Fills one club list row from a Guild with name, emblem, member count, points, rank and minimum
 * reward points.
 */
using System.Linq;
using UnityEngine;

public class ClubTableViewCell : UITableViewCell
{ 
    [SerializeField]
	private UILabel ClubNameLabel;

	[SerializeField]
	private EmblemThumbnail emblemThumbnail;

	[SerializeField]
	private UILabel MemberCountLabel;

	[SerializeField]
	private UILabel PointLabel;

	[SerializeField]
	private UILabel ClubRankingLabel;

	[SerializeField]
	private UILabel ClubMinPointLabel;

	public void setData(LSHandler.Guild data)
	{
		ClubNameLabel.text = data.sName;		
		
		emblemThumbnail.setData(data.idMark, data.idFlag, data.iLeague);

		// Mathf.Min caps the shown count, e.g. 32 members with a max of 30 show "30 / 30".
		MemberCountLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("{0} / {1}", Mathf.Min(data.iMember, ClubSetting.Inst.ClubMemberMax), ClubSetting.Inst.ClubMemberMax);		

		PointLabel.text = data.iPoint.ToString();

		ClubRankingLabel.text = data.rank.ToString();

		ClubMinPointLabel.text = data.iRewardHurdleMin.ToString();
	}
}
