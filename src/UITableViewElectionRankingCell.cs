/*
 * Fills one election ranking row from a rank entry and the matching friend record: background
 * tint, leader thumbnail, name with trophy, vote count and rank badge.
 */
using UnityEngine;

public class UITableViewElectionRankingCell : UITableViewCell
{
    [SerializeField]
    private UIImageView backgroundImage;
    [SerializeField]
    private ServantThumbnail servantThumbnail;
    [SerializeField]
    private UserNameRollingView userNameRollingView;
    [SerializeField]
    private UILabel voteLabel;
    [SerializeField]
    private UIImageView rankImageView;
    [SerializeField]
    private UIImageLabel rankImageLabel;

    public void SetData(LSHandler.ElectionServantRank.Rank rank, LSHandler.Friend friend)
    {
        // 나일경우에는 배경색을 다르게 한다.
        backgroundImage.backgroundColor = (LSHandler.Inst.user.uidUser == friend.uidFriend) ? new Color(1f, 0.8f, 0.4f) : Color.white;
        // A friend with no leader passes servant id 0 to the thumbnail.
        servantThumbnail.setData(friend.leader != null ? friend.leader.idServant : 0, false);
        userNameRollingView.SetData(friend.sName, friend.idTrophyItem);
        voteLabel.text = rank.iVote.ToString();
        // First place uses the top badge with an empty label. Every other rank uses the plain
        // badge with its number as text.
        if (rank.rank == 1)
        {
            rankImageView.SetTk2dImage("rankicon_top");
            rankImageLabel.text = string.Empty;
        }
        else
        {
            rankImageView.SetTk2dImage("rankicon");
            rankImageLabel.text = rank.rank.ToString();
        }

    }
}
