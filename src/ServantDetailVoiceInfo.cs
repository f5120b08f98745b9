/*
 * Shows the voice name from the servant's type row, leaving the label unchanged when either the
 * servant or its type is missing from the tables.
 */
using UnityEngine;

public class ServantDetailVoiceInfo : MonoBehaviour
{
    [SerializeField]
    private UILabel voiceName;

    public void setData(int servantID)
    {
        if (Datatable.Inst.dtServant.ContainsKey(servantID) && Datatable.Inst.dtServantType.ContainsKey(Datatable.Inst.dtServant[servantID].typeID))
        {
            voiceName.text = Datatable.Inst.dtServantType[Datatable.Inst.dtServant[servantID].typeID].ServantVoice;
        }
    }
}
