/*
 * Shows one day of the attendance board and answers tooltip queries about its reward. SetData
 * stores the reward row, loads its thumbnail asynchronously, adds an attribute frame for servant
 * rewards and stamps days already passed; the tooltip methods read the stored row.
 */
using UnityEngine;

public class DailyRewardDaysSlot : MonoBehaviour, TooltipEventer.IServantTooltipEventer, TooltipEventer.ITextTooltipEventer
{
    [SerializeField]
    private UIImageLabel dayLabel;
    [SerializeField]
    private UIImageView thumbnailImage;
    [SerializeField]
    private GameObject stampImage;
    [SerializeField]
    private UIImageView frameImage;

    private static readonly string RWD_Type_Servant = "Servant";

    private _Datatable.DailyReward rewardData;

    public void SetData(int day, int iLoginDays, _Datatable.DailyReward data)
    {
        rewardData = data;

        dayLabel.text = day.ToString();
        ResourceManager.Inst.LoadTexture(data.RewardThumbImage(), (Texture tex) => {
            thumbnailImage.image = tex;
        });
        if (data.RWD_Type == RWD_Type_Servant)
        {
            // RWD_ID must parse as an integer here and in the tooltip methods, or int.Parse
            // throws; the frame is set only when the servant exists in the table.
            int idServant = int.Parse(data.RWD_ID);

            if (Datatable.Inst.dtServant.ContainsKey(idServant) == true)
            {
                frameImage.SetTk2dImage(string.Format("frame_{0}", Datatable.Inst.dtServant[idServant].Attribute));
                frameImage.transform.gameObject.SetActive(true);
            }
        }

        // Only days strictly below the passed count get a thumbnail and stamp here, e.g. with a
        // count of 5, days 1 to 4.
        if (day < iLoginDays)
        {
            thumbnailImage.gameObject.SetActive(true);
            stampImage.SetActive(true);
        }
    }

    public void ShowStampImage()
    {
        stampImage.SetActive(true);
    }

    public Transform GetStampImageTransform()
    {
        return stampImage.transform;
    }

    /// <summary>
    /// Returns the servant id for servant rewards and 0 for any other type.
    /// </summary>
    public int GetIDTooltipServant(TooltipEventer tooltipEventer)
    {
        if (rewardData.RWD_Type == RWD_Type_Servant)
        {
            return int.Parse(rewardData.RWD_ID);
        }

        return 0;
    }

    /// <summary>
    /// Returns a formatted name for Item, Crystal, Gold and Ticket rewards and null for every other
    /// type; item names use a count of 1.
    /// </summary>
    public string GetTextTooltip(TooltipEventer tooltipEventer)
    {
        switch (rewardData.RWD_Type)
        {
            case "Item":
                return LSUIHandler.ItemNameFormat(int.Parse(rewardData.RWD_ID), 1, false);

            case "Crystal":
                return LSUIHandler.CrystalNameFormat(int.Parse(rewardData.RWD_ID));

            case "Gold":
                return LSUIHandler.GoldNameFormat(int.Parse(rewardData.RWD_ID));

            case "Ticket":
                return LSUIHandler.TicketNameFormat(int.Parse(rewardData.RWD_ID));
        }

        return null;
    }
}
