/*
 * Snapshot of one class, used as a row in the enchant result list. The result popup checks the uid
 * against the owned classes to decide each row's state.
 */
using UnityEngine;

public class EnchantClassData
{
    public long uid;
    public int lv;
    public int skillLv;
    public int classID;
    public int gold;

    public void SetData(PVPClass _class,int goldValue)
    {
        uid = _class.uidAlterSidianClass;
        lv = _class.iLV;
        skillLv = Datatable.Inst.dtPvPServantSkill[_class.idSpecialSkill].Level;
        classID = _class.idClass;
        gold = goldValue;
    }
}
