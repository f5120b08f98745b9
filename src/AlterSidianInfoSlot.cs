/*
 * One row of the servant list: it shows a servant's info and card count and passes touches to the
 * callback it was given.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
public class AlterSidianInfoSlot : MonoBehaviour
{
    public AlterSidianList_CharacterInfo list_CharacterInfo;
    PVPActor _pvpActor;
    [SerializeField] SliderController m_CardCountSlider;
    Action<PVPActor> _touchSlotAction;
    public void SetData(PVPActor pvpActor ,Action<PVPActor> touchSlotAction)
    {
        _pvpActor = pvpActor;
        _touchSlotAction = touchSlotAction;
        list_CharacterInfo.Init(pvpActor);
        m_CardCountSlider.SetData(pvpActor.iCount, pvpActor.CARD_MAX);
    }

    public void Reload()
    {
        list_CharacterInfo.Init(_pvpActor);
        m_CardCountSlider.SetData(_pvpActor.iCount, _pvpActor.CARD_MAX);
    }
    public void TouchSlot()
    {
        if(_touchSlotAction != null)
        {
            // The touched slot is recorded before the callback runs, so code reached from the
            // callback can find this row. Without a callback, a touch does nothing and no slot is
            // recorded.
            LSUIHandler.Inst.selectAlterSidianSlot = this;
            _touchSlotAction(_pvpActor);
        }
    }
}
