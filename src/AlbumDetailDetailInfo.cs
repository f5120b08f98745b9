/*
 * Fills the detail panel's level, HP, attack and rarity icon for one servant at a given level. HP
 * and attack come from DatatableManager using the ID and level; an unknown ID returns early and
 * changes no label.
 */
using UnityEngine;
using UnityEngine.UI;

using static _Datatable;
using static __Datatable;


public class AlbumDetailDetailInfo : MonoBehaviour
{
	[SerializeField] private UIImageLabel LVLabel;
    [SerializeField] private UIImageLabel HPLabel;
    [SerializeField] private UIImageLabel AKLabel;
    [SerializeField] private UIImageView rareImage;


    public void setData(int servantID, int LV)
    {
		if (Datatable.Inst.dtServant.ContainsKey( servantID ) == false)
		{
			return;
		}
		__Datatable.Servant servant = Datatable.Inst.dtServant[servantID];
		
		this.HPLabel.text = DatatableManager.GetServantHP(servantID, LV).ToString();
		this.AKLabel.text = DatatableManager.GetServantATK(servantID, LV).ToString();
        this.LVLabel.text = LV.ToString();
        this.rareImage.SetTk2dImage(LSUIHandler.Inst.StringBuilderAppendFormat("rare_{0}", servant.Card_Rarity));
    }
}
