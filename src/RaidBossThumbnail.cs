/*
 * Shows a raid boss thumbnail in one of two ways: a generic random-boss image on frame_0, or a
 * specific servant's thumbnail with a frame chosen by that servant's Attribute.
 */
using UnityEngine;

public class RaidBossThumbnail : MonoBehaviour {

    [SerializeField]
    private UIImageView randomBossThumbnail;

    [SerializeField]
    protected UIImageView ServantImage;

    [SerializeField]
    protected UIImageView ServantFrameImage;

    public void SetRandomRaidSummonData(bool randomFlag) {
        ServantFrameImage.SetTk2dImage("frame_0");
        randomBossThumbnail.gameObject.SetActive(true);
        ServantImage.gameObject.SetActive(false);
    }

    /// <summary>
    /// An unknown servant id hides the random image but leaves the servant image and frame
    /// unchanged. The texture loads asynchronously and is assigned in its callback.
    /// </summary>
    public void SetFixRaidSummonData(int servantID) {
        randomBossThumbnail.gameObject.SetActive(false);

        if (Datatable.Inst.dtServant.ContainsKey(servantID)) {
            ServantImage.gameObject.SetActive(true);
            ResourceManager.Inst.LoadTexture(Datatable.Inst.dtServant[servantID].ThumbImage, (obj) => {
                ServantImage.image = obj;
            });
            ServantFrameImage.SetTk2dImage(LSUIHandler.Inst.StringBuilderAppendFormat("frame_{0}",Datatable.Inst.dtServant[servantID].Attribute.ToString()));
        }
    }
}
