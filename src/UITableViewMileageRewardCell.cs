/*
 * Fills one row of a mileage reward list with thumbnail, frame, name and required points. It also
 * sets a marker from state: 0 shows the next-reward marker, a positive state shows the obtained
 * marker, and a negative state shows neither.
 */
using UnityEngine;

public class UITableViewMileageRewardCell : UITableViewCell {
    [SerializeField] private UIImageView thumbImage = null;
    [SerializeField] private UIImageView frameImage = null;
    [SerializeField] private UIImageLabel countImage = null;
    [SerializeField] private UILabel nameLabel = null;
    [SerializeField] private UIImageLabel accPointLabel = null;
    [SerializeField] private GameObject listGetObject = null;
    [SerializeField] private GameObject nextRewardObject = null;

    public void SetData(_Datatable.MileageRwd mileageRwd, int state) {
        ResourceManager.Inst.LoadTexture(mileageRwd.ThumbImage, tex => thumbImage.image = tex);
        // FrameAttr 0 to 5 picks frame_0 to frame_5. Every other value, including 9, uses the
        // plain frame.
        if (mileageRwd.FrameAttr >= 0 && mileageRwd.FrameAttr <= 5) {
            frameImage.SetTk2dImage("frame_" + mileageRwd.FrameAttr);
        }
        else {
            frameImage.SetTk2dImage("frame_normal");
        }

        nameLabel.text = mileageRwd.RwdName;
        accPointLabel.text = mileageRwd.AccPoint.ToString();

        if (state == 0) {
            listGetObject.SetActive(false);
            nextRewardObject.SetActive(true);
        }
        else {
            listGetObject.SetActive((state > 0));
            nextRewardObject.SetActive(false);
        }
    }
}
