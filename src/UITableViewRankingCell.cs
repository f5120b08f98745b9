/*
 * Fills one ranking row from a rank entry and the matching friend record. It highlights the
 * player's own row and shows a trophy for the top three.
 */
using UnityEngine;

public class UITableViewRankingCell : UITableViewCell {
    [SerializeField] private UIImageView backgroundImage = null;
    [SerializeField] private ServantThumbnail servantThumbnail = null;
    [SerializeField] private UserNameRollingView userNameRollingView = null;
    [SerializeField] private UIImageLabel levelLabel = null;
    [SerializeField] private UIImageLabel pointLabel = null;
    [SerializeField] private UIImageView trophyImage = null;
    [SerializeField] private GameObject rankObject = null;
    [SerializeField] private UIImageLabel rankLabel = null;

    public void SetData(LSHandler.MileageRank.Rank rank, LSHandler.Friend friend) {
        // The player's own row is detected by comparing the friend id with the logged-in user's
        // id.
        backgroundImage.SetTk2dImage(LSHandler.Inst.user.uidUser == friend.uidFriend ? "ranking_mylist" : "ranking_list");
        // A friend without a leader passes servant id 0.
        servantThumbnail.setData(friend.leader != null ? friend.leader.idServant : 0, false, false);
     
        userNameRollingView.SetData(friend.sName, friend.idTrophyItem);
        levelLabel.text = friend.iLV.ToString();
        pointLabel.text = rank.score.ToString();

        // Ranks 1 to 3 show the sprites ranking_1 to ranking_3 and hide the number. All other
        // ranks, including 0 or negative ones, show the number instead.
        if (rank.rank >= 1 && rank.rank <= 3) {
            trophyImage.gameObject.SetActive(true);
            trophyImage.SetTk2dImage(string.Format("ranking_{0}", rank.rank));
            rankObject.SetActive(false);
        }
        else {
            trophyImage.gameObject.SetActive(false);
            rankObject.SetActive(true);
            rankLabel.text = rank.rank.ToString();
        }
    }
}
