/*
 * Fills a club summary panel from a GuildInfo: name, emblem, president name, member count, points,
 * rank and minimum reward points.
 */
using UnityEngine;

public class ClubInformation : MonoBehaviour
{
	[SerializeField] private UILabel ClubNameLabel;

	[SerializeField] private EmblemThumbnail emblemThumbnail;

	[SerializeField] private UILabel ClubPresidentNameLabel;

	[SerializeField] private UILabel MemberCountLabel;

	[SerializeField] private UILabel PointLabel;

	[SerializeField] private UILabel ClubRankingLabel;

	[SerializeField] private UILabel ClubMinPointLabel;

	public void setData(LSHandler.GuildInfo data)
	{
		ClubNameLabel.text = data.sName;		
		
		emblemThumbnail.setData(data.idMark, data.idFlag, data.iLeague);
		
		ClubPresidentNameLabel.text = data.master.sName;

		// The shown member count is capped at ClubMemberMax, so with a max of 30 a club of 32
		// shows "30 / 30".
		MemberCountLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("{0} / {1}", (data.iMember <= ClubSetting.Inst.ClubMemberMax) ? data.iMember : ClubSetting.Inst.ClubMemberMax, ClubSetting.Inst.ClubMemberMax);

		PointLabel.text = data.iPoint.ToString();

		ClubRankingLabel.text = data.rank.ToString();

		ClubMinPointLabel.text = data.iRewardHurdleMin.ToString();
	}		
}
