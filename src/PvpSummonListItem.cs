/*
 * Shows one alter summon shop entry with a servant thumbnail and a price, and remembers its list
 * index and touch callback. SetGraySlot fills the same data as SetData and then tints the cell
 * gray. Touching the cell calls the stored callback with the stored index.
 */
using UnityEngine;
using System;

public class PvpSummonListItem : MonoBehaviour {

    public AlterServantThumnail alterServantThumnail;
    public STText priceText;
    _Datatable.PvPPackShop _pvppackShop;
    Action<int> touchAction;
    int _index;
    public void SetData(int index, _Datatable.PvPPackShop pvppackShop, Action<int> action)
    {
        _index = index;
        
        _pvppackShop = pvppackShop;
        touchAction = action;

        alterServantThumnail.SetData(_pvppackShop.ServantID, null);

        // The price is read from the shop table by the entry's ID. If the ID is missing, priceText
        // keeps its previous value.
        if (Datatable.Inst.dtPvPPackShop.ContainsKey(_pvppackShop.ID) == true)
        {
            priceText.text = Datatable.Inst.dtPvPPackShop[_pvppackShop.ID].PriceValue.ToString();
        }
    }

    public void SetGraySlot(int index, _Datatable.PvPPackShop pvpPackShop, Action<int> action)
    {
        _index = index;

        _pvppackShop = pvpPackShop;
        touchAction = action;

        alterServantThumnail.SetData(_pvppackShop.ServantID, null);

        if (Datatable.Inst.dtPvPPackShop.ContainsKey(_pvppackShop.ID) == true)
        {
            priceText.text = Datatable.Inst.dtPvPPackShop[_pvppackShop.ID].PriceValue.ToString();
        }

        SetGray();

    }

    public _Datatable.PvPPackShop GetPvpPackShop()
    {
        return _pvppackShop;
    }
    /// <summary>
    /// Only Image components on direct children are tinted, so deeper descendants keep their colour
    /// unless the thumbnail's own SetGray covers them.
    /// </summary>
    public void SetGray()
    {
        for(int i =0; i < this.transform.childCount; i++)
        {
            UnityEngine.UI.Image image = this.transform.GetChild(i).GetComponent<UnityEngine.UI.Image>();
            if(image != null)
            {
                image.color = Color.grey;
            }
        }
        priceText.color = Color.gray;
        alterServantThumnail.SetGray();
    }

    /// <summary>
    /// This throws NullReferenceException if neither SetData nor SetGraySlot has set touchAction.
    /// </summary>
    public void TouchShowInfoPopup()
    {
        touchAction(_index);
    }

}
