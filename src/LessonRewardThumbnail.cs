/*
 * Shows a lesson's completion reward in a thumbnail, reading the reward type and id string from
 * the lesson sub-table for the given row's lesson. setData first resets to a placeholder image and
 * an empty count, then marks the reward as obtained once progress reaches its maximum. It loads
 * the reward texture asynchronously according to type, and finally falls back to the placeholder
 * when the count is zero or less. The tooltip methods reuse the stored row, so they need setData
 * to have passed its first check.
 */
using UnityEngine;
using static _Datatable;

public class LessonRewardThumbnail : MonoBehaviour, TooltipEventer.IServantTooltipEventer, TooltipEventer.ITextTooltipEventer
{
    [SerializeField]
    private UIImageView RewardImage;

    [SerializeField]
    private UIView BlindImage;

    [SerializeField]
    private UIImageLabel CountLabel;

    [SerializeField]
    private UIImageView GetImage;

    LessonListDataType _data;

    private string baseRewardImageName = "reward_empty";
    private string baseRewardCount = string.Empty;

    /// <summary>
    /// 報酬情報の設定
    /// </summary>
    /// <param name="data">レッスンのデータ</param>
    public void setData(LessonListDataType data)
    {
        // An unknown lesson returns before _data is set, which leaves the previous display in
        // place.
        if(false ==Datatable.Inst.dtLessonSubList.ContainsKey(data.idLesson))
        {
            return;
        }

        _data = data;
        initRewardThumbnail();

        // An unknown reward type stays on the placeholder set just above.
        if(false == Datatable.Inst.dtRewardType.ContainsKey(Datatable.Inst.dtLessonSubList[data.idLesson].RWD_Complete_Type))
        {
            return;
        }

        // Complete means current has reached max. For example, 5 of 5 shows the icon and dims the
        // thumbnail, while 4 of 5 does neither.
        GetImage.gameObject.SetActive(data.current >= data.max);

        // Type "none" gets the clear icon; every other type gets the get icon.
        if (Datatable.Inst.dtLessonSubList[data.idLesson].RWD_Complete_Type.Equals("none"))
        {
            GetImage.SetTk2dImage("icon_clear");
        }
        else
        {
            GetImage.SetTk2dImage("icon_get");
        }

        if (data.current >= data.max)
        {
            BlindImage.backgroundColor = new Color(0, 0, 0, 0.5f);
            CountLabel.backgroundColor = new Color(0.49019607843137254901960784313725f, 0.49019607843137254901960784313725f, 0.49019607843137254901960784313725f, 1);
        }
        else {
            BlindImage.backgroundColor = new Color(0, 0, 0, 0);
            CountLabel.backgroundColor = new Color(1, 1, 1, 1);
        }

        switch (Datatable.Inst.dtLessonSubList[data.idLesson].RWD_Complete_Type)
        {
            case "Item":
            case "ItemFeed":

                // The id string holds the item id followed by an optional count. For example,
                // "1203,5" loads item 1203 and shows 5; with no count, the label keeps the empty
                // placeholder.
                string[] itemString = Datatable.Inst.dtLessonSubList[data.idLesson].RWD_Complete_ID.Split(',');
                if (2 <= itemString.Length)
                {
                    CountLabel.text = itemString[1];
                }

                ResourceManager.Inst.LoadTexture(DatatableManager.GetItemImageName(int.Parse(itemString[0])), (Texture obj) =>
                {
                    // A failed load puts the placeholder back rather than leaving the old image.
                    if (null == obj)
                    {
                        initRewardThumbnail();
                    }
                    else
                    {
                        RewardImage.image = obj;
                    }
                });
                break;
            case "Servant":
            case "ServantFeed":
                string[] servantString = Datatable.Inst.dtLessonSubList[data.idLesson].RWD_Complete_ID.Split(',');
                if (2 <= servantString.Length)
                {
                    CountLabel.text = servantString[1];
                }

                ResourceManager.Inst.LoadTexture(Datatable.Inst.dtServant[int.Parse(servantString[0])].ThumbImage, (Texture obj) =>
                {
                    if (null == obj)
                    {
                        initRewardThumbnail();
                    }
                    else
                    {
                        RewardImage.image = obj;
                    }
                });
                break;
            default:
                // Other types store only an amount, which is shown as is, and use the reward
                // type's own thumbnail.
                CountLabel.text = Datatable.Inst.dtLessonSubList[data.idLesson].RWD_Complete_ID;
                ResourceManager.Inst.LoadTexture(Datatable.Inst.dtRewardType[Datatable.Inst.dtLessonSubList[data.idLesson].RWD_Complete_Type].ThumbImage, (Texture obj) =>
                {
                    if (null == obj)
                    {
                        initRewardThumbnail();
                    }
                    else
                    {
                        RewardImage.image = obj;
                    }
                });
                break;
        }
        int getCount = 0;
        // Only numeric labels are checked. A count of 0 or below reverts to the placeholder, while
        // an empty label does not parse and is left alone.
        if (int.TryParse(CountLabel.text, out getCount))
        {
            if (getCount <= 0)
            {
                initRewardThumbnail();
            }
        }


    }

    /// <summary>
    /// Placeholder state: the placeholder image, an empty count and the clear icon.
    /// </summary>
    private void initRewardThumbnail()
    {
        RewardImage.SetTk2dImage(baseRewardImageName);
        CountLabel.text = baseRewardCount;
        GetImage.SetTk2dImage("icon_clear");
    }

    public int GetIDTooltipServant(TooltipEventer tooltipEventer)
    {
        // Only the "Servant" type gives a servant tooltip, not "ServantFeed"; a return of 0 means
        // none.
        if (Datatable.Inst.dtLessonSubList[_data.idLesson].RWD_Complete_Type == "Servant")
        {
            return int.Parse(Datatable.Inst.dtLessonSubList[_data.idLesson].RWD_Complete_ID.Split(',')[0]);
        }
        return 0;
    }
    public string GetTextTooltip(TooltipEventer tooltipEventer)
    {
        switch (Datatable.Inst.dtLessonSubList[_data.idLesson].RWD_Complete_Type)
        {
            case "Item":
                // Items show the name for a single unit, while Crystal, Gold and Ticket parse the
                // whole id string as the amount. Other types return null.
                return LSUIHandler.ItemNameFormat(int.Parse(Datatable.Inst.dtLessonSubList[_data.idLesson].RWD_Complete_ID.Split(',')[0]), 1);
            case "Crystal":
                return LSUIHandler.CrystalNameFormat(int.Parse(Datatable.Inst.dtLessonSubList[_data.idLesson].RWD_Complete_ID));
            case "Gold":
                return LSUIHandler.GoldNameFormat(int.Parse(Datatable.Inst.dtLessonSubList[_data.idLesson].RWD_Complete_ID));
            case "Ticket":
                return LSUIHandler.TicketNameFormat(int.Parse(Datatable.Inst.dtLessonSubList[_data.idLesson].RWD_Complete_ID));
        }

        return null;
    }
}
