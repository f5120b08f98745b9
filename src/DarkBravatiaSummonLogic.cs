/*
 * Builds the summon shop screen from the pack shop table and fills two scroll views.
 * MakePvpPackData sorts table entries into three lists by type, keeping time-limited entries only
 * inside their window and alter summons only when DarkBravatiaHelper.IsAlterList accepts the
 * servant. SortList orders each list, and SetData then fills the views. The alter view gets one
 * cell per alter summon. The pack view is filled in three passes: pack entries, blank padding,
 * then class entries. Touching an alter cell opens the AlterManageUI summon popup and registers
 * RemoveSummonAlterList as its summon callback. SceneInit runs these steps in this order through
 * CustomInit.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DarkBravatiaSummonLogic : LSSceneLogic
{
    public uPopup popup;
    public PackListPopup packListPopup;

    public VScrollView alterScrollView;
    public PvpRewardScreen rewardScreen;
    public GameObject pvpSummonListItemPrefab;

    public VScrollView packScrollView;
    public GameObject packListItemPrefab;
    public DarkBravatiaRewardScreen packRewardScreen;

    /// <summary>
    /// Indices handed to the scroll views' cell delegates index directly into these lists, so they
    /// must not change between SetData and cell creation.
    /// </summary>
    public List<_Datatable.PvPPackShop> pvpPackList = new List<_Datatable.PvPPackShop>();
    public List<_Datatable.PvPPackShop> classPackList = new List<_Datatable.PvPPackShop>();
    public List<_Datatable.PvPPackShop> alterSummonList = new List<_Datatable.PvPPackShop>();

    /// <summary>
    /// Every alter cell that MakeAlterSummon creates is kept here so that RemoveSummonAlterList can
    /// find a cell by its shop entry ID and destroy it.
    /// </summary>
    List<GameObject> alteritemList = new List<GameObject>();

    /// <summary>
    /// Values match the Type column of the pack shop table. MakePvpPackData ignores entries of any
    /// other Type.
    /// </summary>
    enum PackShopType
    {
        Pack = 1,
        AlterSummon = 2,
        Class = 3,
    }

    /// <summary>
    /// An IsEvent of 1 marks a time-limited entry that is checked with CheckEventTime. Any other
    /// value is treated as always available.
    /// </summary>
    enum EventType
    {
        None = 0,
        Event = 1,
    }

    protected override void SceneInit()
    {
        base.SceneInit();
        CustomInit();
    }

    protected override void HideAnimationBeforeLoadNewScene(Action endOfHideAnimation)
    {
        base.HideAnimationBeforeLoadNewScene(endOfHideAnimation);
    }

    /// <summary>
    /// The lists must be built before they are sorted, and sorted before SetData, because every
    /// cell looks up its entry by position.
    /// </summary>
    public void CustomInit()
    {
        MakePvpPackData();
        SortList();
        SetData();
    }

    public void SortList()
    {
       pvpPackList.Sort(CompareItem);
       classPackList.Sort(CompareItem);
       alterSummonList.Sort(CompareItem);
       
    }

    /// <summary>
    /// The entry whose SortNum equals the tutorial recipe ID goes first, and the rest go in
    /// ascending order. For example, SortNums 5, 2 and 9, with 9 as the tutorial ID, end up as 9,
    /// 2, 5.
    /// </summary>
    private int CompareItem(_Datatable.PvPPackShop shop1, _Datatable.PvPPackShop shop2)
    {
        if(shop1.SortNum == shop2.SortNum)
        {
            return 0;
        }
  
        if(shop1.SortNum == GameSetting.Inst.Tutorial_RecipeID)
        {
            return -1;
        }
        if (shop2.SortNum == GameSetting.Inst.Tutorial_RecipeID)
        {
            return 1;
        }

        return shop1.SortNum.CompareTo(shop2.SortNum);
    }

    #region alter scroll view
    public GameObject MakeAlterSummon(int index)
    {
        GameObject item = Instantiate(pvpSummonListItemPrefab) as GameObject;
        PvpSummonListItem summonListItem = item.GetComponent<PvpSummonListItem>();
        alteritemList.Add(item);
        // A result of -1 means no available servant was found for this ServantID, so the cell is
        // shown grayed but can still be touched.
        long uidAlterSidian = DarkBravatiaHelper.FindAlterAvailServantUidByServantID(alterSummonList[index].ServantID);

        if (uidAlterSidian != -1)
        {
            summonListItem.SetData(index, alterSummonList[index], TouchAlterListItem);
        }
        else
        {
            summonListItem.SetGraySlot(index, alterSummonList[index], TouchAlterListItem);
        }

        return item;
    }
    #endregion

    #region pack scroll view

    public GameObject MakePackList(int index)
    {
        GameObject item = Instantiate(packListItemPrefab) as GameObject;
        PackSlot packlistItem = item.GetComponent<PackSlot>();
        packlistItem.SetData(pvpPackList[index], ShowPackItemList, TouchAlterSidianSummon);

        return item;
    }

    /// <summary>
    /// The index is ignored, and each call produces a blank slot that is used only to pad the pack
    /// grid.
    /// </summary>
    public GameObject MakeEmpty(int index)
    {
        GameObject item = Instantiate(packListItemPrefab) as GameObject;
        PackSlot packlistItem = item.GetComponent<PackSlot>();
        packlistItem.SetEmptySlot();
        return item;
    }

    public GameObject MakeClassPackList(int index)
    {
        GameObject item = Instantiate(packListItemPrefab) as GameObject;
        PackSlot packlistItem = item.GetComponent<PackSlot>();
        packlistItem.SetData(classPackList[index], ShowPackItemList, TouchAlterSidianSummon);

        return item;
    }
    #endregion

    public void ShowPackItemList(_Datatable.PvPPackShop pvpPackShop)
    {
        packListPopup.ShowPopup(Datatable.Inst.dtPvPPack[pvpPackShop.PackID]);
    }

    /// <summary>
    /// An owned servant opens the popup with the player's own data. Otherwise a level-1 preview
    /// actor is built so that the popup can still show the servant.
    /// </summary>
    public void TouchAlterListItem(int index)
    {
        Debug.LogWarning(DatatableManager.GetServantNameByID(alterSummonList[index].ServantID)) ;
        if (LSHandler.m_MyPVPData.m_AlterSidians.ContainsKey(alterSummonList[index].ServantID) == true)
        {
            // Touches are blocked while the popup is open, and the summon callback is set before
            // the popup is shown so that it is in place when a summon completes.
            MonoSingle<TouchBlockForPopUp>.mThis.Block = true;
            AlterManageUI.m_this_manage.summonAction = RemoveSummonAlterList;
            AlterManageUI.m_this_manage.ShowSummonPopup(LSHandler.m_MyPVPData.m_AlterSidians[alterSummonList[index].ServantID], alterSummonList[index], AlterManageUI.TapState.Summon);
        }
        else
        {
            // The preview uses a fixed class row and a class uid of 0 rather than any data the
            // player owns.
            int ServantId = alterSummonList[index].ServantID;
            int ClassId = 900999;

            _Datatable.PvPServantClass AlterSidianClass = Datatable.Inst.dtPvPServantClass[ClassId];

            long uidAlterSidianClass = 0;

            PVPClass mv_AlterSidianClass = new PVPClass
            {
                uidAlterSidianClass = uidAlterSidianClass,
                idClass = ClassId,
                idSpecialSkill = Datatable.Inst.dtPvPServantClass[ClassId].SpecialSkillID,
                iLV = 1
            };

            PVPActor vo_Servant = new PVPActor
            {
                idServant = ServantId,
                uidAlterSidianClass = uidAlterSidianClass,
                iLV = 1
            };

            if (vo_Servant != null)
            {
                MonoSingle<TouchBlockForPopUp>.mThis.Block = true;
                AlterManageUI.m_this_manage.summonAction = RemoveSummonAlterList;
                AlterManageUI.m_this_manage.ShowSummonPopup(vo_Servant, alterSummonList[index], AlterManageUI.TapState.Summon);
            }
        }
    }

    /// <summary>
    /// Only the first cell with a matching shop ID is removed. The break also stops the loop before
    /// RemoveAt shifts the later indices.
    /// </summary>
    private void RemoveSummonAlterList(_Datatable.PvPPackShop pvpshop)
    {
        for(int i =0; i < alteritemList.Count; i++)
        {
            if(alteritemList[i].GetComponent<PvpSummonListItem>().GetPvpPackShop().ID == pvpshop.ID)
            {
                Destroy(alteritemList[i]);
                alteritemList.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// VScrollView.AddItem calls makeCellDelegate at once, so the delegate has to be swapped before
    /// each fill pass. The pack view's cells come out as packs, then padding, then classes, all in
    /// one grid.
    /// </summary>
    void SetData()
    {
        alterScrollView.Init();
        alterScrollView.makeCellDelegate = MakeAlterSummon;

        packScrollView.Init();
        packScrollView.makeCellDelegate = MakePackList;
        SetPackSlotData();

        packScrollView.makeCellDelegate = MakeEmpty;
        SetEmptySlot();

        packScrollView.makeCellDelegate = MakeClassPackList;
        SetClassPackSlotData();

        SetAlterSlotData();

    }

    /// <summary>
    /// This pads the pack cells to a multiple of three so that class packs start on a fresh row.
    /// For example, 7 packs give 7 % 3 = 1, which adds 2 blank cells. With 6 packs nothing is
    /// added.
    /// </summary>
    void SetEmptySlot()
    {
        int count = pvpPackList.Count % 3;

        if (count != 0)
        {
            int final = 3 - count;

            for (int i = 0; i < final; i++)
            {
                packScrollView.AddItem(i);
            }
        }
    }

    void SetAlterSlotData()
    {
        for (int i = 0; i < alterSummonList.Count; i++)
        {
            alterScrollView.AddItem(i);
        }
    }

    void SetPackSlotData()
    {
        for (int i = 0; i < pvpPackList.Count; i++)
        {
            packScrollView.AddItem(i);
        }
    }

    void SetClassPackSlotData()
    {
        for (int i = 0; i < classPackList.Count; i++)
        {
            packScrollView.AddItem(i);
        }
    }

    void SetEventPackSlotData() { }

    /// <summary>
    /// Dictionary order is not relied on, because SortList reorders every list afterwards.
    /// </summary>
    void MakePvpPackData()
    {
        foreach (KeyValuePair<int, _Datatable.PvPPackShop> item in Datatable.Inst.dtPvPPackShop)
        {
            switch ((PackShopType)item.Value.Type)
            {
                case PackShopType.AlterSummon:
                    {
                        if (item.Value.IsEvent == (int)EventType.Event)
                        {
                            //기간체크
                            if (CheckEventTime(item.Value.EventStart, item.Value.EventEnd) == true
                                && DarkBravatiaHelper.IsAlterList(item.Value.ServantID) == true)
                            {
                                alterSummonList.Add(item.Value);
                            }
                        }
                        else
                        {
                            if (DarkBravatiaHelper.IsAlterList(item.Value.ServantID) == true)
                            {
                                alterSummonList.Add(item.Value);
                            }
                        }
                    }
                    break;
                case PackShopType.Pack:
                    {
                        if (item.Value.IsEvent == (int)EventType.Event)
                        {
                            //기간체크
                            if (CheckEventTime(item.Value.EventStart, item.Value.EventEnd) == true)
                            {
                                pvpPackList.Add(item.Value);
                            }
                        }
                        else
                        {
                            {
                                pvpPackList.Add(item.Value);
                            }
                        }
                    }
                    break;
                case PackShopType.Class:
                    {
                        if (item.Value.IsEvent == (int)EventType.Event)
                        {
                            //기간체크
                            if (CheckEventTime(item.Value.EventStart, item.Value.EventEnd) == true)
                            {
                                classPackList.Add(item.Value);
                            }
                        }
                        else
                        {
                            {
                                classPackList.Add(item.Value);
                            }
                        }
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Both ends of the window are inclusive, and the window is compared against server time rather
    /// than the device clock. Convert.ToDateTime parses with the current culture and throws
    /// FormatException on text it cannot parse.
    /// </summary>
    public bool CheckEventTime(string startTime, string endTime)
    {
        DateTime startEventTime = Convert.ToDateTime(startTime);
        DateTime endEventTime = Convert.ToDateTime(endTime);
        DateTime now = LSHandler.Inst.GetServerDateTime();

        if (now.CompareTo(startEventTime) >= 0 && now.CompareTo(endEventTime) <= 0)
        {
            return true;
        }
        return false;
    }

    public void TouchShowPopup()
    {
        popup.ShowPopup();
    }

    public void TouchHidePopup()
    {
        popup.HidePopup();
    }
    public void TouchBackButton()
    {
        SceneManager.Inst.BackSceneAsync(1, true);
    }

    /// <summary>
    /// This shows the reward screen with whatever rewards LSHandler currently holds, and passes an
    /// empty completion callback.
    /// </summary>
    public void TouchAlterSidianSummon()
    {
        MonoSingle<DarkBravatiaRewardScreen>.mThis.Show(LSHandler.Inst.rewards, () => { });
    }
}
