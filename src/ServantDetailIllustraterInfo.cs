/*
 * Shows a servant's illustrator name, but only when both the servant id and its type exist in the
 * datatables; otherwise the label keeps its old text.
 */
using UnityEngine;
using static _Datatable;

public class ServantDetailIllustraterInfo : MonoBehaviour {

    [SerializeField] UILabel IllustraterName;
    
    public void setData(int servantID) {
        if(Datatable.Inst.dtServant.ContainsKey(servantID) && Datatable.Inst.dtServantType.ContainsKey(Datatable.Inst.dtServant[servantID].typeID)) {
            IllustraterName.text = Datatable.Inst.dtServantType[Datatable.Inst.dtServant[servantID].typeID].Illustrator;
        }
    }

}
