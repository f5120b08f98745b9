/*
 * Shows a reward's icon together with a count label. The label is formatted only for Gold,
 * DarkCrystal, DarkEther and GuildPoint rewards, and any other type leaves countText as it was.
 */
using UnityEngine;

public class PackBigRewardSlot : MonoBehaviour {

    [SerializeField]
    RewardThumbnail_U rewardThumbnail;
    [SerializeField]
    STText countText;

    LSHandler.Reward _reward;

    public void SetData(LSHandler.Reward reward)
    {
        _reward = reward;
        SetCountText();
        rewardThumbnail.Setdata(reward);
    }

    void SetCountText()
    {
        // Each case parses values[0] with int.Parse, so text that is missing or not numeric throws
        // before the label changes.
        switch (_reward.type)
        {
            case "Gold":
                countText.text = LSUIHandler.GoldNameFormat(int.Parse(_reward.values[0]));
                break;
            case "DarkCrystal":
                countText.text = LSUIHandler.DarkCrystalNameFormat(int.Parse(_reward.values[0]));
                break;
            case "DarkEther":
                countText.text = LSUIHandler.DarkEtherNameFormat(int.Parse(_reward.values[0]));
                break;
            case "GuildPoint":
                countText.text = LSUIHandler.ClubPointNameFormat(int.Parse(_reward.values[0]));
                break;
            default:
                break;
        }
    }

    #region ItemValues
    /// <summary>
    /// These helpers write the raw string values with no formatting.
    /// </summary>
    void SetCountBySecondValue()
    {
        countText.text = _reward.values[1];
    }
    void SetCountByFirstValue()
    {
        countText.text = _reward.values[0];
    }
    #endregion
}
