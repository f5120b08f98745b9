/*
 * Fills one club member row: leader servant thumbnail, rolling name with trophy, class icon,
 * level, an optional contribution share and a last-login text.
 */
using UnityEngine;

public class ClubMemberTableViewCell : UITableViewCell
{ 
	[SerializeField] private ServantThumbnail servantThumbnail;

	[SerializeField] private UserNameRollingView UserNameRollingView;

    [SerializeField] private UIImageView IconImageView;

	[SerializeField] private UIImageLabel levelLabel;

	[SerializeField] private GameObject Contributiveness;

	[SerializeField] private UIImageLabel ContributivenessLabel;

	[SerializeField] private UIImageLabel ContributivenessPointLabel;


	[SerializeField] private UILabel lastLoginLabel;


	public void setData(LSHandler.GuildFriend data, bool isShowContributiveness=false)
	{
		servantThumbnail.setData(data.info.leader.idServant, false, false);
		UserNameRollingView.SetData(data.info.sName, data.info.idTrophyItem);
		
		// The class icon shows only for classes 1 to 3, using the sprite name "member_icon" plus
		// the class, e.g. "member_icon2".
		IconImageView.gameObject.SetActive(data.info.iGuildClass > 0 && data.info.iGuildClass < 4);
        if(data.info.iGuildClass > 0 && data.info.iGuildClass < 4)
        {
            IconImageView.SetTk2dImage(LSUIHandler.Inst.StringBuilderAppendFormat("member_icon{0}", data.info.iGuildClass));
        }

		levelLabel.text = data.info.iLV.ToString();

		Contributiveness.SetActive(isShowContributiveness);
		ContributivenessLabel.text = "0 %";
		ContributivenessPointLabel.text = "0";
		// Contribution stays "0 %" and "0" unless the member's club details are cached and its
		// points are above zero, which also keeps the divisor non-zero; e.g. 250 of 1000 points
		// gives "25 %", and 12.345 shows as "12.35 %".
		if(LSHandler.Inst.guildInfoDetails.ContainsKey(data.info.uidGuild) && 
			(LSHandler.Inst.guildInfoDetails[data.info.uidGuild].guild.iPoint > 0))
		{			
			ContributivenessLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("{0:0.##} %", data.iPoint * 100f / LSHandler.Inst.guildInfoDetails[data.info.uidGuild].guild.iPoint);
			ContributivenessPointLabel.text = data.iPoint.ToString();		
		}


		// Times are treated as milliseconds; a negative gap is clamped to 0, then converted to
		// seconds and whole hours.
		long lastLogin = LSHandler.Inst.serverTime - data.info.iLastLogin;
		if (lastLogin < 0)
			lastLogin = 0;
		lastLogin = lastLogin / 1000;
		long hour = lastLogin / 3600;

		// A zero iLastLogin shows nothing; otherwise under 24 hours shows today, e.g. 50 hours
		// shows 2 days ago and 800 hours (33 days) shows 1 month ago.
		if (data.info.iLastLogin == 0)
		{
			lastLoginLabel.text = string.Empty;
		}
		else if (hour < 24)
		{
			lastLoginLabel.text = DatatableManager.GetUIText(UIText.FRIEND_LAST_LOGIN_TODAY);
		}
		else if (hour / 24 < 30)
		{
			lastLoginLabel.text = string.Format(DatatableManager.GetUIText(UIText.FRIEND_LAST_LOGIN_DAY_AGO), hour / 24);
		}
		else
		{
			lastLoginLabel.text = string.Format(DatatableManager.GetUIText(UIText.FRIEND_LAST_LOGIN_MONTH_AGO), hour / 24 / 30);
		}

	}
	
}
