/*
 * Lists the player's owned items two per table row and acts on a touched item according to the
 * mode read from LSUIHandler.Inst.itemData. SceneInit first restores the saved filter bits, then
 * CustomInit sets up the screen for the mode, builds the lists and hooks up the table delegates.
 * UpdateData copies the owned items, drops those with zero count and keeps the ones the mode
 * allows. FilteringDataList then applies the filter bits and sorts the result into _showItemList,
 * which the table reads. The filter bits are saved again when the screen is left.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class MyItemLogic : LSSceneLogic
{
    public UILabel titleLabel;
    public UIImageView backgroundImageView;
    public UITableView itemTableView;
    public DetailPopupView itemDetailPopupView;
    public GameObject deleteTrophyButton;

    public GameObject myItemCellPrefab;
    
    /// <summary>
    /// Owned items with a nonzero count that the current mode allows, before the filter bits are
    /// applied.
    /// </summary>
    private List<LSHandler.Item> _itemList = new List<LSHandler.Item>();
    /// <summary>
    /// The filtered and sorted list that CountOfCell and MakeCell read. It is cleared and refilled
    /// rather than replaced.
    /// </summary>
    private List<LSHandler.Item> _showItemList = new List<LSHandler.Item>();

    // Filter
    public UIButton filterButton;
    public FilterAndSorterPopup filterAndSorterPopup;
    /// <summary>
    /// Bitmask of item-type filters passed to FilterAndSorterPopup. A value of zero leaves the
    /// filter button unselected.
    /// </summary>
    private int _filterState;

    // 에테르 재화
    public GameObject EtherCount;
    public UILabel EtherCountLabel;

    protected override void ShowAnimation(Action endOfShowAnimation, Action endedShowAnimationEvent)
    {
        // The table reload is deferred until the base show animation has finished.
        base.ShowAnimation(endOfShowAnimation, () => 
            {
                itemTableView.Reload(true, false);
            });
    }

    protected override void SceneInit()
    {
        base.SceneInit();

        // Passed by ref so the saved filter is loaded before CustomInit reads _filterState in
        // SetFilterButtonState and UpdateData.
        SetUsedFilterState(ref _filterState);

        CustomInit();
    }

    private void CustomInit()
    {
        SceneManager.Inst.SetDefaultBackbuttonDelegate();

        // Called back from the detail popup after an item is used, so the list can refresh its
        // counts.
        itemDetailPopupView.itemUseDelegate = ItemUseDelegate;

        // Each mode picks the background, clipping, visible buttons and whether the ether count
        // shows. Only Normal mode exposes the filter button.
        switch (LSUIHandler.Inst.itemData.myItemType)
        {
            case LSUIHandler.ItemData.MyItemType.Normal:
                {
                    backgroundImageView.isUseClipping = false;
                    backgroundImageView.SetTk2dImage("atelier_bg");

                    deleteTrophyButton.gameObject.SetActive(false);
                    filterButton.gameObject.SetActive(true);

                    EtherCount.SetActive(true);
                }
                break;

            case LSUIHandler.ItemData.MyItemType.SelectSummonStone:
                {
                    backgroundImageView.isUseClipping = true;
                    backgroundImageView.clippingRegionTop = 28f;
                    backgroundImageView.clippingRegionBottom = 26f;
                    backgroundImageView.SetTk2dImage("bg_altar");

                    deleteTrophyButton.gameObject.SetActive(false);
                    filterButton.gameObject.SetActive(false);

                    EtherCount.SetActive(false);
                }
                break;

            case LSUIHandler.ItemData.MyItemType.Trophy:
                {
                    backgroundImageView.isUseClipping = false;
                    backgroundImageView.SetTk2dImage("atelier_bg");

                    // Only Trophy mode replaces the title text. The other modes keep the label's
                    // existing text.
                    titleLabel.text = DatatableManager.GetUIText(UIText.USER_INFO_CHANGE_TROPHY);

                    deleteTrophyButton.gameObject.SetActive(true);
                    filterButton.gameObject.SetActive(false);

                    EtherCount.SetActive(false);
                }
                break;

            case LSUIHandler.ItemData.MyItemType.SelectRaidBossSummon:
                {
                    backgroundImageView.isUseClipping = true;
                    backgroundImageView.clippingRegionTop = 28f;
                    backgroundImageView.clippingRegionBottom = 26f;
                    backgroundImageView.SetTk2dImage("bg_altar");

                    deleteTrophyButton.gameObject.SetActive(false);
                    filterButton.gameObject.SetActive(false);

                    EtherCount.SetActive(false);
                }
                break;

        }

        filterAndSorterPopup.SetConfirmButtonAction(TouchFilterAndSorterPopupConfirmButton);
        SetFilterButtonState();

        UpdateData();

        // 에테르 재화 가져오기
        EtherCountLabel.text = LSHandler.Inst.user.iEther.ToString();

        // The table delegates are set only after the lists are built, and the first reload happens
        // later, when the show animation ends.
        itemTableView.countOfCellDelegate = CountOfCell;
        itemTableView.makeCellDelegate = MakeCell;
    }

    private void UpdateData()
    {
        // The values are copied into a new list, so the RemoveAll and FindAll below never change
        // the LSHandler.Inst.items dictionary.
        _itemList = new List<LSHandler.Item>(LSHandler.Inst.items.Values);
        _itemList.RemoveAll(oneItem => oneItem.iCount == 0);
        FilteringItemList();

        FilteringDataList();
    }

    private void ItemUseDelegate(int idItem)
    {
        // The lists are rebuilt only when the used item has run out, which removes its slot.
        // Otherwise a reload is enough to show the new count.
        if (LSHandler.Inst.GetItemCount(idItem) == 0)
        {
            UpdateData();
        }

        itemTableView.Reload(false, false);
    }
        
    /// <summary>
    /// Mode filter applied before the filter bits. For example, Normal mode keeps everything except
    /// trophies, while Trophy mode keeps only trophies.
    /// </summary>
    private void FilteringItemList()
    {
        switch (LSUIHandler.Inst.itemData.myItemType)
        {
            case LSUIHandler.ItemData.MyItemType.Normal:
                _itemList = _itemList.FindAll(item => item.itemType != (int)ItemType.Trophy);
                break;

            case LSUIHandler.ItemData.MyItemType.SelectSummonStone:
                _itemList = _itemList.FindAll(item => item.itemType == (int)ItemType.SummonStone);
                break;

            case LSUIHandler.ItemData.MyItemType.Trophy:
                _itemList = _itemList.FindAll(item => item.itemType == (int)ItemType.Trophy);
                break;

            case LSUIHandler.ItemData.MyItemType.SelectRaidBossSummon:
                _itemList = _itemList.FindAll(item => item.itemType == (int)ItemType.RaidBossSummonRecipe);
                break;
        }
    }

    /// <summary>
    /// Orders items by ascending priority from GetItemSortPriority. When the first item's effect is
    /// SummonStone, ties are broken by AltarRarity and then Attribute, both descending. Any
    /// remaining tie falls back to idItem descending. For example, priorities 100 and 200 give -1,
    /// so the potion comes first.
    /// </summary>
    private int ItemSortCompare(LSHandler.Item item1, LSHandler.Item item2)
    {
        _Datatable.Item data1 = Datatable.Inst.dtItem[item1.idItem];
        _Datatable.Item data2 = Datatable.Inst.dtItem[item2.idItem];

        int resultCompareResult = 0;

        // Sort Priority 설정
        int sortPriority1 = GetItemSortPriority(data1);
        int sortPriority2 = GetItemSortPriority(data2);
        resultCompareResult = sortPriority1.CompareTo(sortPriority2);

        // 각성 석판 ,이면 속성과 등급을 검색 해서 정렬 해 준다
        ItemEffect itemEffect = (ItemEffect)data1.Effect;
        switch (itemEffect)
        {
            case ItemEffect.SummonStone:
                {
                    if (resultCompareResult == 0)
                    {
                        resultCompareResult = data2.AltarRarity.CompareTo(data1.AltarRarity);
                    }
                    if (resultCompareResult == 0)
                    {
                        resultCompareResult = data2.Attribute.CompareTo(data1.Attribute);
                    }
                }
                break;
        }

        // 위 정렬 조건들에서 우선 순위가 같으면 아이디 순으로 비교해서 정렬 해 준다.
        if (resultCompareResult == 0)
            resultCompareResult = item2.idItem.CompareTo(item1.idItem);

        return resultCompareResult;
    }

    /// <summary>
    /// A lower number sorts earlier. Potions take 100 to 103 by effect, and listed types take fixed
    /// slots from 200 to 600. Any other type gets 700 if it is a recipe outcome, otherwise 701 (the
    /// TimeMaterial test never fires here, as that type already takes 500).
    /// </summary>
    private int GetItemSortPriority(_Datatable.Item data)
    {
        switch ((ItemType)data.Type)
        {
            // Type 별로 정렬
            case ItemType.Potion: return GetPotionItemSortPriority(data, 100);
            case ItemType.ServantEXP: return 200;
            case ItemType.LessonSpeed: return 201;
            case ItemType.ServantSlot: return 300;
            case ItemType.FriendSlot: return 301;
            case ItemType.ExploreSlot: return 302;

            case ItemType.FontForestLetter: return 400;
            case ItemType.FondForestBomb: return 401;

            case ItemType.TimeMaterial: return 500;

            case ItemType.SummonStone: return 600;

            default:
                if (DatatableManager.GetIsRecipeOutcomeItemID(data.ID) == true
                    || DatatableManager.GetItemType(data.ID) == (int)ItemType.TimeMaterial)
                    return 700;
                else
                    return 701;
        }
    }

    /// <summary>
    /// Offsets from start by effect. For example, RegainMPAmount with start 100 gives 102. An
    /// unlisted potion effect gives 9999, which places it after every other item.
    /// </summary>
    private int GetPotionItemSortPriority(_Datatable.Item data, int start)
    {
        switch ((ItemEffect)data.Effect)
        {
            // Effect 별로 정렬
            case ItemEffect.RegainAPAmount: return start;
            case ItemEffect.RegainAPRatio: return start + 1;

            case ItemEffect.RegainMPAmount: return start + 2;
            case ItemEffect.RegainMPRatio: return start + 3;

            default: return 9999;
        }
    }

    private void TouchBackButton()
    {
        SceneManager.Inst.BackSceneAsync(1, true);
    }

    private void TouchItem(int idItem)
    {

        switch (LSUIHandler.Inst.itemData.myItemType)
        {
            case LSUIHandler.ItemData.MyItemType.Normal:
                {
                    itemDetailPopupView.Show(idItem, false);
                }
                break;

            case LSUIHandler.ItemData.MyItemType.SelectSummonStone:
                {
                    // The choice is stored in shared altar state and the flag is raised before
                    // going one scene back.
                    LSUIHandler.Inst.altar.idSummonStoneItem = idItem;
                    LSUIHandler.Inst.altar.isStoneEffect = true;
                    SceneManager.Inst.BackSceneAsync(1, true);
                }
                break;

            case LSUIHandler.ItemData.MyItemType.Trophy:
                {
                    // Choosing the trophy already set returns at once without calling doTrophySet.
                    if (idItem != LSHandler.Inst.user.idTrophyItem)
                    {
                        SceneManager.Inst.ShowLoadingView(0.3f);
                        LSHandler.Inst.doTrophySet(idItem, (System.Object doTrophySetResult) =>
                            {
                                SceneManager.Inst.HideLoadingView();
                                // A null result means success. Otherwise the result is cast to a
                                // string and shown as the alert message.
                                if (doTrophySetResult == null)
                                {
                                    SceneManager.Inst.BackSceneAsync(1, true);
                                }
                                else
                                {
                                    SSAlertView.ShowConfirmAlertView((String)doTrophySetResult, null);
                                }
                            });
                    }
                    else
                    {
                        SceneManager.Inst.BackSceneAsync(1, true);
                    }
                }
                break;

            case LSUIHandler.ItemData.MyItemType.SelectRaidBossSummon:
                {
                    // The chosen raid summon item and its effect flag are left in shared state for
                    // the previous scene.
                    LSUIHandler.Inst.raidBossSummon.idRaidBossSummonItem = idItem;
                    LSUIHandler.Inst.raidBossSummon.isEffect = true;
                    SceneManager.Inst.BackSceneAsync(1, true);
                }
                break;
        }
    }

    /// <summary>
    /// Clears the trophy by setting id 0, and only when one is set. With no trophy it just goes
    /// back.
    /// </summary>
    private void TouchDeleteTrophy()
    {
        if (LSHandler.Inst.user.idTrophyItem != 0)
        {
            SceneManager.Inst.ShowLoadingView(0.3f);
            LSHandler.Inst.doTrophySet(0, (System.Object doTrophySetResult) =>
                {
                    SceneManager.Inst.HideLoadingView();
                    if (doTrophySetResult == null)
                    {
                        SceneManager.Inst.BackSceneAsync(1, true);
                    }
                    else
                    {
                        SSAlertView.ShowConfirmAlertView((String)doTrophySetResult, null);
                    }
                });
        }
        else
        {
            SceneManager.Inst.BackSceneAsync(1, true);
        }
    }

    protected override void HideAnimationBeforeLoadNewScene(Action endOfHideAnimation)
    {
        // 화면 넘어갈때 필터 정보를 파일에 저장한다
        SaveFilterState(_filterState);

        base.HideAnimationBeforeLoadNewScene(endOfHideAnimation);
    }

    private int CountOfCell(UITableView tableView)
    {
        // Each row holds two items, so the count is rounded up. For example, 5 items give
        // Ceil(2.5) = 3 rows.
        return (int)Mathf.Ceil(_showItemList.Count / 2.0f);
    }

    private GameObject MakeCell(UITableView tableView, int index)
    {
        GameObject cell = tableView.GetCellObjectInReusedPool("MyItemCell");

        if (cell == null)
        {
            cell = Instantiate(myItemCellPrefab);
        }

        UITableViewMyItemCell myItemCell = cell.GetComponent<UITableViewMyItemCell>();

        // Row index maps to list index * 2. With 5 items, row 2 gives addIndex 4. Since Count - 1
        // = 4 is less than 5, the second id is 0.
        int addIndex = index * 2;
        int idItem1 = _showItemList[addIndex].idItem;
        int idItem2 = (_showItemList.Count - 1 < addIndex + 1) ? 0 : _showItemList[addIndex + 1].idItem;
        myItemCell.SetData(idItem1, idItem2);
        // Assigned on every call because cells come back from the reuse pool.
        myItemCell.touchItemDelegate = TouchItem;

        return cell;
    }

    private void FilteringDataList()
    {
        // Rebuilt from _itemList each time, so changing the filter never loses items. Only entries
        // whose type passes the filter bit are kept.
        _showItemList.Clear();

        foreach (var item in _itemList)
        {
            if (FilterAndSorterPopup.CheckItemTypeFilterBit(_filterState, item.itemType))
            {
                _showItemList.Add(item);
            }
        }

        // Sorted after filtering, so only the shown items are compared.
        _showItemList.Sort(ItemSortCompare);
    }

    private void SetFilterButtonState()
    {
        if (_filterState == 0)
            filterButton.isSelected = false;
        else
            filterButton.isSelected = true;
    }

    private void TouchFilterButton(UIButton button)
    {
        // The popup opens preset with the current filter bits.
        filterAndSorterPopup.ShowPopUp(_filterState);
    }

    private void TouchFilterAndSorterPopupConfirmButton(int filter, int sort, FilterRightCheckButton.CheckBoxState sortState)
    {
        // The sort arguments are not used. The list is refiltered and reloaded only when the
        // filter bits actually change.
        if (_filterState != filter)
        {
            _filterState = filter;
            FilteringDataList();
            SetFilterButtonState();
            itemTableView.Reload(true, true);
        }
    }
}
