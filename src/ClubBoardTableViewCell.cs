/*
 * Fills one list cell from either a club board post or a club log entry, writing a shortened
 * title, a name and a formatted date into serialized labels. The post overload shows the author's
 * servant thumbnail. The log overload hides that thumbnail and shows the current user's club
 * emblem and club name, read from LSHandler's cached guild details. getLogText builds the log line
 * from a text table keyed by the log type, filling in zero, one or two values.
 */
using System;
using UnityEngine;

public class ClubBoardTableViewCell : UITableViewCell
{ 
    [SerializeField]
    private ServantThumbnail servantThumbnail;

    [SerializeField]
    private UILabel TitleLabel;

    [SerializeField]
    private GameObject NewImageView;

    [SerializeField]
    private UILabel NicknameLabel;

    [SerializeField]
    private UILabel PostLabel;

    [SerializeField]
    private EmblemThumbnail emblemThumbnail;


    public void setData(LSHandler.GuildBoard data)
    {
        servantThumbnail.setData(data.idServant);    
        // The title is the first line of the content; content without a newline is used whole.
        string title = data.sContent.Split('\n')[0];     
        
        // Titles longer than the configured limit are cut and marked, e.g. with a limit of 10 a
        // 14-character title becomes its first 10 characters plus "...".
        if(title.Length > ClubSetting.Inst.ClubBoardShowTitleLength)
        {
            title =  LSUIHandler.Inst.StringBuilderAppendFormat("{0}...", title.Substring(0, ClubSetting.Inst.ClubBoardShowTitleLength));
        }
        TitleLabel.text = title;

        NewImageView.SetActive(false);
        NicknameLabel.text = data.sName;
        PostLabel.text = LSUIHandler.Inst.GetBoardDate(data.dCreate);
    }

    public void setData(LSHandler.GuildLog data)
    {
        emblemThumbnail.gameObject.SetActive(true);
        servantThumbnail.gameObject.SetActive(false);

        // Requires guildInfoDetails to already hold an entry for the user's uidGuild, since the
        // indexer throws on a missing key.
        LSHandler.GuildInfo guildInfo = LSHandler.Inst.guildInfoDetails[LSHandler.Inst.user.uidGuild].guild;
        emblemThumbnail.setData(guildInfo.idMark, guildInfo.idFlag, guildInfo.iLeague);

        string title = getLogText(data);    

        if(title.Length > ClubSetting.Inst.ClubBoardShowTitleLength)
        {
            title =  LSUIHandler.Inst.StringBuilderAppendFormat("{0}...", title.Substring(0, ClubSetting.Inst.ClubBoardShowTitleLength));
        }
        TitleLabel.text = title;

        NewImageView.SetActive(false);
        NicknameLabel.text = guildInfo.sName;
        PostLabel.text = LSUIHandler.Inst.GetBoardDate(data.dCreate);
    }

    public string getLogText(LSHandler.GuildLog data)
    {
        Debug.LogWarning(data.sType);

        // A log with no type shows its creation value as plain text instead of a table message.
        if(data.sType == null)
            return data.dCreate.ToString();

        // The row's ParameterCount decides how many of d0 and d1 fill the format; a count outside
        // 0 to 2 gives an empty string.
        if(Datatable.Inst.dtClubLogText[data.sType].ParameterCount == 1)
        {
            return LSUIHandler.Inst.StringBuilderAppendFormat(Datatable.Inst.dtClubLogText[data.sType].Text, data.d0);
        }
        else if(Datatable.Inst.dtClubLogText[data.sType].ParameterCount == 2)
        {
            return LSUIHandler.Inst.StringBuilderAppendFormat(Datatable.Inst.dtClubLogText[data.sType].Text, data.d0, data.d1);
        }		
        else if(Datatable.Inst.dtClubLogText[data.sType].ParameterCount == 0)	
        {
            return Datatable.Inst.dtClubLogText[data.sType].Text;
        }
        else
        {
            return string.Empty;
        }
    }

}
