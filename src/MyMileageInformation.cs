/*
 * Shows the player's leader servant art, score and rank for one mileage event, plus a preview of
 * the next reward and the points still needed. SetData reads LSHandler and Datatable directly,
 * while the rank arrives later through an asynchronous doMileageRank call whose callback reads the
 * shared LSHandler.Inst.mileageRank.
 */
using UnityEngine;

public class MyMileageInformation : MonoBehaviour {

    [SerializeField] private UIImageView servantImage = null;
    [SerializeField] private UILabel pointLabel = null;
    [SerializeField] private UILabel rankLabel = null;

    [SerializeField] private UIImageView thumbImage = null;
    [SerializeField] private UIImageView frameImage = null;
    [SerializeField] private UILabel nextRewardNameLabel = null;
    [SerializeField] private UILabel remainPointLabel = null;

    //--------------------------------------------------------------------------------------------

    public void SetData(int idMileage, int nextMileageRwdID) {
        // servant pic
        ResourceManager.Inst.LoadTexture(DatatableManager.GetServantImageNameByID(LSHandler.Inst.user.idLeaderServant, ServantImageType.Battle), tex => servantImage.image = tex);

        // point & rank
        LSHandler.Mileage mileage = LSHandler.Inst.mileages.ContainsKey(idMileage) ? LSHandler.Inst.mileages[idMileage] : null;
        // An unknown mileage id counts as score 0.
        long mileageScore = (mileage != null) ? mileage.iScore : 0;
        pointLabel.text = mileageScore.ToString();

        // Cleared first, so the label stays empty while the request runs and also when it fails.
        rankLabel.text = string.Empty;
        if (mileage != null && mileageScore > 0) {
            // Requests slot -1 with one entry, the same slot RankingLogic uses for the player's
            // own rank. The label is set only on a null (success) result with exactly one rank
            // entry.
            LSHandler.Inst.doMileageRank(-1, 1, doMileageRankResult => {
                if (doMileageRankResult == null && LSHandler.Inst.mileageRank.ranks.Count == 1) {
                    rankLabel.text = LSHandler.Inst.mileageRank.ranks[0].rank.ToString();
                }
            });
        }

        // next reward
        if (Datatable.Inst.dtMileageRwd.ContainsKey(nextMileageRwdID)) {
            _Datatable.MileageRwd dtMileageRwd = Datatable.Inst.dtMileageRwd[nextMileageRwdID];
            ResourceManager.Inst.LoadTexture(dtMileageRwd.ThumbImage, tex => thumbImage.image = tex);
            // FrameAttr 9 uses the plain frame, and 0 to 5 select frame_0 to frame_5. Any other
            // value keeps the current frame sprite.
            if (dtMileageRwd.FrameAttr == 9)
            { frameImage.SetTk2dImage("frame_normal"); }
            else if (dtMileageRwd.FrameAttr >= 0 && dtMileageRwd.FrameAttr <= 5)
            { frameImage.SetTk2dImage("frame_" + dtMileageRwd.FrameAttr); }

            nextRewardNameLabel.text = dtMileageRwd.RwdName;
            // This can be zero or negative once the score reaches AccPoint. For example, AccPoint
            // 1200 and score 1500 show -300.
            remainPointLabel.text = (dtMileageRwd.AccPoint - mileageScore).ToString();
        }
        else {
            // Without a next reward, the locked thumbnail and plain frame are shown and both texts
            // are cleared.
            ResourceManager.Inst.LoadTexture(GameSetting.Inst.LockedFeedThumbnail, tex => thumbImage.image = tex);
            frameImage.SetTk2dImage("frame_normal");
            nextRewardNameLabel.text = string.Empty;
            remainPointLabel.text = string.Empty;
        }
    }
}
