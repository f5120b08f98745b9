/*
 * Lists the player's PvP classes from LSHandler.m_MyPVPData.m_AlterSidianClasses in a scroll view
 * and handles buying extra class slots. CustomInit copies the dictionary values, sorts them,
 * clears the shared slot list in LSUIHandler, installs the cell factory and then adds one index
 * per class. Each created slot therefore shows the class at that sorted index and registers itself
 * in the shared list. Touching a slot stores it in LSUIHandler.classSlot and opens the manage
 * popup.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AlterSidianClassLogic : LSSceneLogic
{
    public VScrollView alterSidianListScrollView;
    public GameObject classListItemPrefab;
    public STText slotCountText;
    public STText no_ClassList_Text;
    private const string slotFormat = "{0} / {1}";

    private List<PVPClass> alterSidianClassList = new List<PVPClass>();

    protected override void SceneInit()
    {
        base.SceneInit();
        CustomInit();
        SceneManager.Inst.SetDefaultBackbuttonDelegate();
    }

    public void CustomInit()
    {
        // The empty-list text is only ever hidden here; with no classes it keeps whatever state
        // the scene gave it.
        if (LSHandler.m_MyPVPData.m_AlterSidianClasses.Count > 0)
        {
            no_ClassList_Text.gameObject.SetActive(false);
        }

        MakeData();
        SortClassData();

        alterSidianListScrollView.Init();
        // Cleared before any cell is created, because each new cell appends its slot to this list.
        LSUIHandler.Inst.alterSidianClassSlotList.Clear();
        alterSidianListScrollView.makeCellDelegate = MakeAlterSidianClassSlot;
        SetSlotCountText();
        SetData();
    }

    private void SortClassData()
    {
        alterSidianClassList.Sort(Compare);
    }
    
    /// <summary>
    /// Equipped classes (non-zero idServant) come first, then higher rarity, group, IV and enchant
    /// level, all descending. For example, two unequipped classes of equal rarity and group with IV
    /// 5 and 3 put IV 5 first. Full ties return 0, and List.Sort does not keep their original
    /// order.
    /// </summary>
    private int Compare(PVPClass obj1, PVPClass obj2)
    {
        if (obj1.idServant != 0 && obj2.idServant == 0)
        {
            return -1;
        }
        else if (obj1.idServant == 0 && obj2.idServant != 0)
        {
            return 1;
        }

        // rarity
        if (obj1.ClassTBL.Rarity > obj2.ClassTBL.Rarity)
        {
            return -1;
        }
        else if (obj1.ClassTBL.Rarity < obj2.ClassTBL.Rarity)
        {
            return 1;
        }

        // group
        if(obj1.ClassTBL.Group > obj2.ClassTBL.Group)
        {
            return -1;
        }
        else if(obj1.ClassTBL.Group < obj2.ClassTBL.Group)
        {
            return 1;
        }

        // IV
        if(obj1.ClassTBL.IV > obj2.ClassTBL.IV)
        {
            return -1;
        }
        else if(obj1.ClassTBL.IV < obj2.ClassTBL.IV)
        {
            return 1;
        }

        // enchant
        if (obj1.iEnchantLV > obj2.iEnchantLV)
        {
            return -1;
        }
        else if (obj1.iEnchantLV < obj2.iEnchantLV)
        {
            return 1;
        }

        return 0;
    }

    private void SetSlotCountText()
    {
        // Shows owned classes against the slot limit, for example "12 / 20".
        slotCountText.text = LSUIHandler.Inst.StringBuilderAppendFormat(slotFormat, LSHandler.m_MyPVPData.m_AlterSidianClasses.Count, LSHandler.Inst.user.AlterClassMaxCount);
    }

    private GameObject MakeAlterSidianClassSlot(int index)
    {
        // index is a position in the sorted list, matching the indices SetData adds.
        GameObject slotObject = Instantiate(classListItemPrefab);
        AlterSidianClassSlot slot = slotObject.GetComponent<AlterSidianClassSlot>();
        LSUIHandler.Inst.alterSidianClassSlotList.Add(slot);

        slot.SetData(alterSidianClassList[index], TouchClassSlot);
        return slotObject;
    }

    private void TouchClassSlot(AlterSidianClassSlot pvpClassSlot)
    {
        LSUIHandler.Inst.classSlot = pvpClassSlot;
        MonoSingle<TouchBlockForPopUp>.mThis.Block = true;

        AlterManageUI.m_this_manage.ShowClassManagePopup(pvpClassSlot.PvpClass, AlterManageUI.TapState.NoTap);
    }

    private void SetData()
    {
        for(int i = 0; i < alterSidianClassList.Count; ++i)
        {
            alterSidianListScrollView.AddItem(i);
        }
    }

    public void MakeData()
    {
        alterSidianClassList.Clear();
        foreach (KeyValuePair<long, PVPClass> item in LSHandler.m_MyPVPData.m_AlterSidianClasses)
        {
            alterSidianClassList.Add(item.Value);
        }
    }

    /// <summary>
    /// Refuses once the slot limit reaches the PvP maximum, then checks dark crystals before asking
    /// for confirmation. A null server callback means success and only refreshes the count text;
    /// any other value is shown as an error message.
    /// </summary>
    public void TouchChargeSlot()
    {
        if (LSHandler.Inst.user.AlterClassMaxCount >= PvPSetting.Inst.PvPServantClass_AddMax)
        {
            SSAlertView.ShowConfirmAlertView(UIText.ALTERSIDIAN_CLASS_SLOT_ADD_MAX);
            return;
        }

        if (LSHandler.Inst.user.iDarkCrystal >= PvPSetting.Inst.PvPServantClass_Add_DarkCrystal)
        {
            SSAlertView.ShowConfirmCancelAlertView(LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.ALTERSIDIAN_CLASS_PURCHASE_TEXT), SUtil.Text(PvPSetting.Inst.PvPServantClass_Add_DarkCrystal), SUtil.Text(PvPSetting.Inst.PvPServantClass_Add_Unit)), delegate (UIAlertView alertview)
            {
                 SceneManager.Inst.ShowLoadingView(0.3f);
                LSHandler.Inst.doAlterSidianClassSlotUP(delegate (object callback)
                 {
                    SceneManager.Inst.HideLoadingView();
                     if (callback == null)
                     {
                         SetSlotCountText();
                         SSAlertView.ShowConfirmAlertView(UIText.ALTERSIDIAN_CLASS_SLOT_ADD_SUCCES);
                     }
                     else
                     {
                         SSAlertView.ShowConfirmAlertView((string)callback);
                     }
                 });

            });
        }
        else
        {
            SSAlertView.ShowConfirmAlertView(UIText.DARKLUSSID_DARKCRYSTAL_NOT_ENOUGH);
        }
    }

    public void TouchBackButton()
    {
        SceneManager.Inst.BackSceneAsync();
    }
}
