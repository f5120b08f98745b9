/*
 * Shows one entry of a pack's contents. SetData passes the entry to the thumbnail and then picks
 * the name lookup by PackType: servant, item or class. Any other PackType leaves the title text
 * unchanged.
 */
using UnityEngine;

public class PackListItem : MonoBehaviour {

    public STText rewardNameTitle;
    public PvpRewardThumbnail rewardThumbnail;

    _Datatable.PvPPackSummon _item;

    enum PackType
    {
        AlterSidian = 1,
        Item = 2,
        Class = 3,
    }

    public void SetData(_Datatable.PvPPackSummon item)
    {
        _item = item;
        rewardThumbnail.SetData(_item);
        SetItemName();
    }

    void SetItemName()
    {
        switch ((PackType)_item.PackType)
        {
            case PackType.AlterSidian:
                rewardNameTitle.text = DatatableManager.GetServantNameByID(_item.RewardID);
                break;
            case PackType.Class:
                rewardNameTitle.text = DarkBravatiaHelper.GetClassNameByID(_item.RewardID);
                break;
            case PackType.Item:
                rewardNameTitle.text = DatatableManager.GetItemName(_item.RewardID);
                break;
        }
    }
}
