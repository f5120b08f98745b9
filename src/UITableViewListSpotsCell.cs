/*
 * Renders one spot row from a dtSpot entry: thumbnail, two reward thumbnails, name, clear time,
 * and markers for the spot being explored and the user's current spot. setData fills every view
 * and keeps the info-button action. TouchInformationButton runs that action unless a tutorial is
 * in progress.
 */
using System;
using UnityEngine;
using STExtensions;

public class UITableViewListSpotsCell : UITableViewCell
{
    [SerializeField]
    private UIImageView BackgroundImage;

    [SerializeField]
    private UIImageView SpotImage;

    [SerializeField]
    private RewardThumbnail itemThumbnail;

    [SerializeField]
    private RewardThumbnail oneTimeThumbnail;

    [SerializeField]
    private UILabel SpotNameLabel;

    [SerializeField]
    private UILabel SpotClearTimeLabel;

    [SerializeField]
    private UILabel ItemNameLabel;

    [SerializeField]
    private UIImageView NewImage;

    [SerializeField]
    private UIButton InformationButton;

    [SerializeField]
    private UISpriteAnimationImageView Magnifier;

    private Action _buttonAction;

    public void setData(_Datatable.Spot data, Action buttonAction = null)
    {
        ResourceManager.Inst.LoadTexture(data.ThumbImage,
        delegate (Texture obj)
        {
            SpotImage.image = obj;
        });

        // 보상 썸네일 데이터 세팅
        SetRewardThumnailData(data);

        SpotNameLabel.text = data.Name;

        // Only the largest non-zero unit is shown, e.g. 0 hours, 30 minutes and 10 seconds reads
        // as 30 with the minutes text; if all three are zero, the label is not set.
        if (data.Time_Hour > 0)
        {
            SpotClearTimeLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("{0} {1}", data.Time_Hour,
                DatatableManager.GetUIText(UIText.MAPSPOTS_HOURS));
        }
        else if (data.Time_Min > 0)
        {
            SpotClearTimeLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("{0} {1}", data.Time_Min,
                DatatableManager.GetUIText(UIText.MAPSPOTS_MINUTES));
        }
        else if (data.Time_Sec > 0)
        {
            SpotClearTimeLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("{0} {1}", data.Time_Sec,
                DatatableManager.GetUIText(UIText.MAPSPOTS_SECONDS));
        }

        // (232) 탐험 돋보기
        Magnifier.gameObject.SetActive(data.ID == LSHandler.Inst.user.idExploreSpot);

        // The new marker appears on the user's current spot only while iSpotRepeat is not
        // positive.
        NewImage.gameObject.SetActive(data.ID == LSHandler.Inst.user.idSpot && !(LSHandler.Inst.user.iSpotRepeat > 0));

        // (107) 스팟 색 변경을 10으로 확인하여, 현재 스팟의 색만 변경하도록 수정
        BackgroundImage.backgroundColor = Color.white;
        // The color is reset to white just above on every call because cells come from a reuse
        // pool; the tint needs the same current-spot condition plus a non-zero ClearDialog.
        if (data.ID == LSHandler.Inst.user.idSpot && !(LSHandler.Inst.user.iSpotRepeat > 0) && data.ClearDialog != 0)
        {
            BackgroundImage.backgroundColor = new Color(254 / 255f, 199 / 255f, 104 / 255f);
        }

        InformationButton.gameObject.SetActive(!data.RWD_Info.IsEmpty());

        _buttonAction = buttonAction;
    }

    private void SetRewardThumnailData(_Datatable.Spot data)
    {
        this.itemThumbnail.SetData(this.MakeRewardData(data), false);
        // The one-time thumbnail gets whether exploreRewards already holds this spot's ID; the
        // item thumbnail always gets false.
        this.oneTimeThumbnail.SetData(this.MakeOneTimeRewardData(data), LSHandler.Inst.exploreRewards.ContainsKey(data.ID));
    }

    private LSHandler.Reward MakeRewardData(_Datatable.Spot data)
    {
        // A single Item reward with the spot's Item id and count 1.
        return LSHandler.MakeReward(null, "Item", new string[] { data.Item.ToString(), "1" });
    }

    private LSHandler.Reward MakeOneTimeRewardData(_Datatable.Spot data)
    {
        char seperater = ',';
        // OneTime_RWD is read again from dtSpot by ID and split on commas, type first; e.g.
        // "Item,301,2" gives Item with 301 and 2, and "Gold,500" gives Gold with 500.
        string[] OneTimeRewardArr = Datatable.Inst.dtSpot[data.ID].OneTime_RWD.Split(seperater);

        switch (OneTimeRewardArr[0])
        {
            case "Item":
                return LSHandler.MakeReward(null, "Item", new string[] { OneTimeRewardArr[1], OneTimeRewardArr[2] });
            case "Ticket":
                return LSHandler.MakeReward(null, "Ticket", new string[] { OneTimeRewardArr[1] });
            case "Gold":
                return LSHandler.MakeReward(null, "Gold", new string[] { OneTimeRewardArr[1] });
            case "Crystal":
                return LSHandler.MakeReward(null, "Crystal", new string[] { OneTimeRewardArr[1] });
            case "Servant":
                return LSHandler.MakeReward(null, "Servant", new string[] { OneTimeRewardArr[1] });
            default:
                // An unknown type gives a reward with a null type and one empty field.
                return LSHandler.MakeReward(null, null, new string[] { string.Empty });
        }
    }

    private void TouchInformationButton(UIButton button)
    {
        // Taps are ignored while a tutorial is in progress.
        if (TutorialManager.isProgress)
        {
            return;
        }

        if (null != _buttonAction)
        {
            _buttonAction();
        }
    }
}
