/*
 * Shows a reward's icon and a label, choosing the label format by the reward's type string. Types
 * that are not listed leave countText unchanged.
 */
using UnityEngine;

public class PackSmallRewardSlot : MonoBehaviour {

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
        switch (_reward.type)
        {
            case "Item":
                // Item and AlterSidian rewards need at least two entries in values, because both
                // are parsed as int and passed to the formatter.
                countText.text = LSUIHandler.ItemNameFormat(int.Parse(_reward.values[0]), int.Parse(_reward.values[1]));
                break;
            case "Gold":
                countText.text = LSUIHandler.GoldNameFormat(int.Parse(_reward.values[0]));
                break;
            case "DarkCrystal":
                countText.text = LSUIHandler.DarkCrystalNameFormat(int.Parse(_reward.values[0]));
                break;
            case "DarkEther":
                countText.text = LSUIHandler.DarkEtherNameFormat(int.Parse(_reward.values[0]));
                break;
            case "AlterSidian":
                countText.text = LSUIHandler.AlterSidianNameFormat(int.Parse(_reward.values[0]), int.Parse(_reward.values[1]));
                break;
            case "AlterSidianClass":
                // This shows the class name instead of a count. A class ID that is not in the
                // table throws KeyNotFoundException.
                countText.text = Datatable.Inst.dtPvPServantClass[int.Parse(_reward.values[0])].Name;
                break;
            default:
                break;
        }
	}

    #region ItemValues
    void SetOne()
    {
        // This sets a fixed label of 1 instead of reading the reward values.
        countText.text = SUtil.Text(1);
    }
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
