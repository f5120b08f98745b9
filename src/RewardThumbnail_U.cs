/*
 * Loads a reward icon into one Image, choosing the sprite source by the reward's type string. Each
 * setter asks SETool.LoadSprite for a sprite name, and the callback assigns the sprite when it is
 * delivered. Unknown types leave the previous sprite in place.
 */
using UnityEngine;
using System;

public class RewardThumbnail_U : MonoBehaviour
{
    [SerializeField]
    UnityEngine.UI.Image thumbnailIcon;

    LSHandler.Reward _reward;

    public void Setdata(LSHandler.Reward reward)
    {
        this._reward = reward;
        switch (reward.type)
        {
            case "Item":
                SetItem();
                break;
            case "Gold":
                // Gold, DarkCrystal, DarkEther and GuildPoint all share one lookup that is keyed
                // by the type string itself.
                SetResource();
                break;
            case "DarkCrystal":
                SetResource();
                break;
            case "DarkEther":
                SetResource();
                break;
            case "AlterSidian":
                SetAlterSidian();
                break;
            case "AlterSidianClass":
                SetAlterSidianClass();
                break;
            case "GuildPoint":
                SetResource();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// values[0] is parsed with Int32.Parse and passed to the item image lookup. Text that is not
    /// numeric throws before any load starts.
    /// </summary>
    void SetItem()
    {
        // 이미지 리소스 경로 알아내기
        SETool.LoadSprite(DatatableManager.GetItemImageName(Int32.Parse(_reward.values[0])), (Sprite sprite) => { thumbnailIcon.sprite = sprite; });
    }

    void SetResource()
    {
        SETool.LoadSprite(DatatableManager.GetRewardThumbnailImageName(_reward.type), (Sprite sprite) => { thumbnailIcon.sprite = sprite; });
    }
    void SetAlterSidian()
    {
        // The servant ID comes from values[0], and the thumbnail-size image is requested.
        SETool.LoadSprite(DatatableManager.GetServantImageNameByID(Int32.Parse(_reward.values[0]), ServantImageType.Thumb), (Sprite sprite) => { thumbnailIcon.sprite = sprite; });
    }
    void SetAlterSidianClass()
    {
        // A class ID that is not in dtPvPServantClass throws KeyNotFoundException.
        SETool.LoadSprite(Datatable.Inst.dtPvPServantClass[Int32.Parse(_reward.values[0])].EmblemBigSizeImage, (Sprite sprite) => { thumbnailIcon.sprite = sprite; });
    }
}
