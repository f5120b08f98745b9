/*
 * Fills the name, album number and description labels for a servant id from the datatables; an
 * unknown id leaves the labels unchanged.
 */
using UnityEngine;

public class ServantDetailCharacterInfo : MonoBehaviour {

    [SerializeField] UILabel CharacterNameLabel;
    [SerializeField] UIImageLabel NOLabel;
    [SerializeField] UILabel CharacterInfoLabel;
	
	public void setData(int servantID) {
		if(Datatable.Inst.dtServant.ContainsKey(servantID)) {
			CharacterNameLabel.text = Datatable.Inst.dtServant[servantID].Name;
			// Album number padded to three digits, e.g. 7 becomes "007".
			NOLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("{0:000}", Datatable.Inst.dtServantType[Datatable.Inst.dtServant[servantID].typeID].AlbumNum);
			CharacterInfoLabel.text = Datatable.Inst.dtServantType[Datatable.Inst.dtServant[servantID].typeID].Desc;
		}
    }

}
