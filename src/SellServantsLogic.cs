/*
 * Runs the scene where the player picks owned servants to sell, keeping a running preview of the
 * gold and two reward items they would hold after the sale. makeDataList builds dataList from the
 * player's servants. FilteringList, Sorting and SetNameSearchFilter then narrow it into
 * _showDataList, which feeds the table view. Taps from the table, the all-select button and the
 * confirmation popup each keep dicSelectingCard, rareCardCountInSelectingCardList and the three
 * total labels in step. The label texts serve as the running totals and are parsed back for the
 * limit checks. A separate lock mode makes cell taps lock or unlock servants, and the lock list is
 * saved when that mode ends or the scene is left.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class SellServantsLogic : LSSceneLogic
{
  [SerializeField]
  private UITableView sellTableView;
  [SerializeField]
  private GameObject servantsTableVIewCellPrefab;
  [SerializeField]
  private UIImageLabel selectingServantTotalLabel;
  [SerializeField]
  private UIImageLabel selectingTotalSandPowderLabel;
  [SerializeField]
  private UIImageLabel selectingTotalSandCrystalLabel;
  [SerializeField]
  private UIButton lockButton;
  [SerializeField]
  private UIImageView lockImage;
  [SerializeField]
  private UIButton lockFilterButton;
  [SerializeField]
  private FilterAndSorterPopup sortPopup;
  [SerializeField]
  private UIButton sellButton;
  [SerializeField]
  private ServantsPopupLogic servantsPopupLogic;
  [SerializeField]
  private ItemPopupView itemPopupView;
  [SerializeField]
  private UIButton filterButton;
  [SerializeField]
  private UIButton allSelectButton;
  [SerializeField]
  private UIView inputView;
  [SerializeField]
  private ScrollableLabelView inputLabelView;

  /// <summary>
  /// Shared colours applied by CheckAmount: red when a projected total exceeds its cap, white
  /// otherwise.
  /// </summary>
  private static Color redColor = UnityEngine.Color.red;
  private static Color whiteColor = UnityEngine.Color.white;

  /// <summary>
  /// Every sellable servant, rebuilt by makeDataList; _showDataList holds the entries that pass the
  /// filters, sort and name search, in display order.
  /// </summary>
  private List<ServantsInfo> dataList = new List<ServantsInfo>();
  private List<ServantsInfo> _showDataList = new List<ServantsInfo>();

  /// <summary>
  /// Selected cards keyed by card id, with their row index in _showDataList as the value (-1 when
  /// added from the popup while the card is not shown). Its Count alone decides whether the sell
  /// button is enabled.
  /// </summary>
  private Dictionary<long, int> dicSelectingCard = new Dictionary<long, int>();

  /// <summary>
  /// Number of selected servants whose table rarity is above 2; when non-zero, SellServant puts an
  /// extra text row in front of the confirmation title.
  /// </summary>
  private int rareCardCountInSelectingCardList = 0;
  private string searchText = string.Empty;
  /// <summary>
  /// Filter bit mask handed to the FilterAndSorterPopup checks; 0 means no filter is active, which
  /// SetFilterButtonState shows as an unselected filter button.
  /// </summary>
  private int filterState = 0;

  /// <summary>
  /// Servant table ids that ServantPopupListFilter always treats as worth listing in the
  /// confirmation popup, loaded once when the object is created.
  /// </summary>
  private List<int> servantPopupFilterList = DatatableManager.GetServantPopupFilterList();

  /// <summary>
  /// Sort type is kept in LSUIHandler.sceneSortData rather than on this object, so the chosen sort
  /// outlives this scene instance.
  /// </summary>
  private int currentSorter
  {
    get
    {
      return LSUIHandler.Inst.sceneSortData.sellServant;
    }
    set
    {
      LSUIHandler.Inst.sceneSortData.sellServant = value;
    }
  }

  private FilterRightCheckButton.CheckBoxState currentSorterState
  {
    get
    {
      return LSUIHandler.Inst.sceneSortData.sellServantState;
    }
    set
    {
      LSUIHandler.Inst.sceneSortData.sellServantState = value;
    }
  }

  /// <summary>
  /// SetUsedFilterState, SetUsedOneShotFilterData and SetUsedNameSerchState take their targets by
  /// ref and pair with the Save calls in HideAnimationBeforeLoadNewScene and WillHideScene. They
  /// run before CustomInit because its filtering reads filterState, lockFilterButton and
  /// searchText.
  /// </summary>
  protected override void SceneInit()
  {
    base.SceneInit();

    SceneManager.Inst.SetDefaultBackbuttonDelegate();

    sellButton.SetTitle(UIControl.UIControlState.Disabled, DatatableManager.GetUIText(UIText.SELL_SERVANTS_SELL));
    SetUsedFilterState(ref filterState);
    SetUsedOneShotFilterData(ref lockFilterButton);
    SetUsedNameSerchState(ref searchText);
    // A saved search is shown in the input field here, and SetNameSearchFilter applies it to the
    // list inside CustomInit.
    if (searchText != string.Empty)
    {
      inputLabelView.text = searchText;
    }

    Mate.Inst.LoadMate(42, 0, null, null);

    CustomInit();
    sellTableView.Reload(true);
  }

  /// <summary>
  /// Returns false while lock mode is on, so the scene stays put until the lock list is saved. The
  /// save callback then turns lock mode off and repeats the pending navigation, forward to
  /// nextSceneName or back one scene. On failure the server message is shown and the scene remains.
  /// </summary>
  public override bool WillHideScene()
  {
    if (lockButton.isSelected)
    {
      SceneManager.Inst.ShowLoadingView(0.3f);
      saveLockingServantList((obj) =>
      {
        SceneManager.Inst.HideLoadingView();
        if (obj == null)
        {
          lockButton.isSelected = !lockButton.isSelected;
          lockImage.ChangeAlphaAnimation(0.3f, 0, UIView.AnimationCurveOption.EaseOut);
          if(SceneManager.Inst.nextLoadDirection == SceneManager.LoadDirection.Next)
          {
            SceneManager.Inst.LoadSceneAsync(SceneManager.Inst.nextSceneName);
            SaveNameSerchSate(searchText);
          }
          else
          {
            SceneManager.Inst.BackSceneAsync(1);
          }
        }
        else
        {
          SSAlertView.ShowConfirmAlertView((string)obj);
        }
      });
    }

    return lockButton.isSelected == false;
  }

  /// <summary>
  /// Saves the filter state and lock filter for the next visit. On forward navigation it also
  /// stores the table scroll offset under "SellServants"; Remove comes first because Dictionary.Add
  /// throws on an existing key.
  /// </summary>
  protected override void HideAnimationBeforeLoadNewScene(Action endOfHideAnimation)
  {
    SaveFilterState(filterState);
    SaveOneShotFilterData(lockFilterButton);
    if(SceneManager.Inst.nextLoadDirection == SceneManager.LoadDirection.Next)
    {
      LSUIHandler.Inst.dicTableViewPositionY.Remove("SellServants");
      LSUIHandler.Inst.dicTableViewPositionY.Add("SellServants", sellTableView.GetContentOffset().y);
    }
    endOfHideAnimation();
  }

  /// <summary>
  /// Leaves out servants missing from the servant table, leaders and servants that are exploring,
  /// so none of these can ever be selected for sale.
  /// </summary>
  private void makeDataList()
  {
    dataList.Clear();
    foreach (LSHandler.Servant card in LSHandler.Inst.servants.Values)
    {
      if (!Datatable.Inst.dtServant.ContainsKey(card.idServant))
      {
        continue;
      }

      if(card.isLeader || card.isExploring)
      {
        continue;
      }

      ServantsInfo sInfo = makeServantTypeData(card);
      dataList.Add(sInfo);
    }
  }

  private ServantsInfo makeServantTypeData(LSHandler.Servant card)
  {
    ServantsInfo serverInfo = new ServantsInfo(card);
    return serverInfo;
  }

  /// <summary>
  /// Resets the screen to an empty selection, and also runs after a completed sale. The three
  /// labels start at the player's current gold and item counts, so each selection adds its reward
  /// onto real holdings. The order matters: labels before CheckAmount, then filter, sort and name
  /// search before the table delegates are set.
  /// </summary>
  private void CustomInit(bool isInitPosition = false)
  {
    sortPopup.SetConfirmButtonAction(TouchConfirmButton);
    dicSelectingCard.Clear();

    rareCardCountInSelectingCardList = 0;
    selectingServantTotalLabel.text = LSHandler.Inst.user.iGold.ToString();
    selectingTotalSandPowderLabel.text = LSHandler.Inst.GetItemCount(GameSetting.Inst.SellRewardItem1).ToString();
    selectingTotalSandCrystalLabel.text = LSHandler.Inst.GetItemCount(GameSetting.Inst.SellRewardItem2).ToString();
    sellButton.isDisabled = true;

    makeDataList();
    FilteringList();
    Sorting();
    SetFilterButtonState();
    CheckAmount();
    SetNameSearchFilter();

    sellTableView.makeCellDelegate = MakeCell;
    sellTableView.countOfCellDelegate = CountOfCell;
    sellTableView.selectCellDelegate = SelectCellDelegate;

    if(TutorialManager.Inst)
    {
      TutorialManager.Inst.CheckAndStartSubTutorial(TutorialManager.Sub_Type.ServantSell);
    }
  }

  /// <summary>
  /// Reuses a pooled "ServantsCell" if one exists, otherwise instantiates the prefab. When the
  /// row's card is selected, its stored index is refreshed to this row, since filtering or sorting
  /// may have moved it.
  /// </summary>
  private GameObject MakeCell(UITableView tableView, int index)
  {
    GameObject cellItem = null;

    cellItem = tableView.GetCellObjectInReusedPool("ServantsCell");
    if (cellItem == null)
    {
      cellItem = Instantiate(servantsTableVIewCellPrefab) as GameObject;
    }

    if (_showDataList.Count > index)
    {
      cellItem.gameObject.GetComponent<UITableViewServantsCell>().setData(_showDataList[index]);
      if (dicSelectingCard.ContainsKey(_showDataList[index].cardID))
      {
        dicSelectingCard[_showDataList[index].cardID] = index;
      }
    }

    return cellItem;
  }

  private int CountOfCell(UITableView tableView)
  {
    return _showDataList.Count;
  }

  /// <summary>
  /// True only while the effect named by dtMateReward row 26 exists in the player's effects and its
  /// iFinish is still later than server time. While true, every gold amount gets that row's Value
  /// added on top.
  /// </summary>
  private bool CheckGoldBuff()
  {
    if (LSHandler.Inst.effects.ContainsKey(Datatable.Inst.dtMateReward[26].Effect_ID) && (LSHandler.Inst.serverTime < LSHandler.Inst.effects[Datatable.Inst.dtMateReward[26].Effect_ID].iFinish))
    {
      return true;
    }
    return false;
  }

  /// <summary>
  /// Handles a tap on a row and does nothing while "ServantDetail" scene data is present. In normal
  /// mode it toggles selection, and locked servants cannot be selected. In lock mode it toggles the
  /// lock and drops the servant from the selection. Each change adds or subtracts the same gold and
  /// item amounts, so the labels stay equal to holdings plus selected rewards.
  /// </summary>
  private void SelectCellDelegate(UITableView tableView, int index, UITableViewCell cell)
  {
    if (LSUIHandler.Inst.dicSceneData.ContainsKey("ServantDetail"))
    {
      return;
    }

    if (!lockButton.isSelected)
    {
      if (_showDataList[index].bLock)
      {
        return;
      }

      _showDataList[index].isSelecting = !_showDataList[index].isSelecting;
      if (_showDataList[index].isSelecting)
      {
        // Remove before Add keeps Dictionary.Add from throwing if the id is already a key.
        dicSelectingCard.Remove(_showDataList[index].cardID);
        dicSelectingCard.Add(_showDataList[index].cardID, index);
        if (Datatable.Inst.dtServant.ContainsKey(_showDataList[index].ServantID))
        {
          if (Datatable.Inst.dtServant[_showDataList[index].ServantID].Card_Rarity > 2)
          {
            rareCardCountInSelectingCardList++;
          }

          if (LSHandler.Inst.servants.ContainsKey(_showDataList[index].cardID))
          {
            // Gold is the type's SellPrice times the servant's iFusion. For example, SellPrice 100
            // and iFusion 3 give 300, and with the buff active and Value 0.1, RoundToInt(30) + 300
            // = 330.
            int gold = Datatable.Inst.dtServantType[Datatable.Inst.dtServant[_showDataList[index].ServantID].typeID].SellPrice * LSHandler.Inst.servants[_showDataList[index].cardID].iFusion;
            if (CheckGoldBuff())
            {
              gold = Mathf.RoundToInt((float)(gold * Datatable.Inst.dtMateReward[26].Value)) + gold;
            }
            selectingServantTotalLabel.text = (int.Parse(selectingServantTotalLabel.text) + gold).ToString();

            // SellRewardItem is read as "itemId,amount". For example, "5,2" with iFusion 3 adds 6
            // to whichever label's configured item id equals 5, and changes neither label if it
            // matches neither.
            String[] ItemTypeValue = Regex.Split(Datatable.Inst.dtServantType[Datatable.Inst.dtServant[_showDataList[index].ServantID].typeID].SellRewardItem, ",");
            int SellItemValue = int.Parse(ItemTypeValue[1]) * LSHandler.Inst.servants[_showDataList[index].cardID].iFusion;

            if (int.Parse(ItemTypeValue[0]) == GameSetting.Inst.SellRewardItem1)
            {
              selectingTotalSandPowderLabel.text = (int.Parse(selectingTotalSandPowderLabel.text) + SellItemValue).ToString();
            }
            else if (int.Parse(ItemTypeValue[0]) == GameSetting.Inst.SellRewardItem2)
            {
              selectingTotalSandCrystalLabel.text = (int.Parse(selectingTotalSandCrystalLabel.text) + SellItemValue).ToString();
            }
          }

        }
      }
      else
      {
        dicSelectingCard.Remove(_showDataList[index].cardID);
        if (Datatable.Inst.dtServant.ContainsKey(_showDataList[index].ServantID))
        {
          if (Datatable.Inst.dtServant[_showDataList[index].ServantID].Card_Rarity > 2)
          {
            rareCardCountInSelectingCardList--;
          }

          if (LSHandler.Inst.servants.ContainsKey(_showDataList[index].cardID))
          {
            int gold = Datatable.Inst.dtServantType[Datatable.Inst.dtServant[_showDataList[index].ServantID].typeID].SellPrice * LSHandler.Inst.servants[_showDataList[index].cardID].iFusion;
            if (CheckGoldBuff())
            {
              gold = Mathf.RoundToInt((float)(gold * Datatable.Inst.dtMateReward[26].Value)) + gold;
            }
            selectingServantTotalLabel.text = (int.Parse(selectingServantTotalLabel.text) - gold).ToString();

            String[] ItemTypeValue = Regex.Split(Datatable.Inst.dtServantType[Datatable.Inst.dtServant[_showDataList[index].ServantID].typeID].SellRewardItem, ",");
            int SellItemValue = int.Parse(ItemTypeValue[1]) * LSHandler.Inst.servants[_showDataList[index].cardID].iFusion;

            if (int.Parse(ItemTypeValue[0]) == GameSetting.Inst.SellRewardItem1)
            {
              selectingTotalSandPowderLabel.text = (int.Parse(selectingTotalSandPowderLabel.text) - SellItemValue).ToString();
            }
            else if (int.Parse(ItemTypeValue[0]) == GameSetting.Inst.SellRewardItem2)
            {
              selectingTotalSandCrystalLabel.text = (int.Parse(selectingTotalSandCrystalLabel.text) - SellItemValue).ToString();
            }
          }

        }
      }
    }
    else
    {
      // In lock mode the tap locks or unlocks through LSHandler, and the returned flag is stored
      // as the row's new lock state.
      _showDataList[index].bLock = LSHandler.Inst.LockAndUnlockServant(_showDataList[index].cardID);
      // Subtracts this servant from the selection and the totals, since the lock-mode tap has just
      // locked or unlocked it.
      if (_showDataList[index].isSelecting)
      {
        _showDataList[index].isSelecting = !_showDataList[index].isSelecting;
        dicSelectingCard.Remove(_showDataList[index].cardID);
        if (Datatable.Inst.dtServant.ContainsKey(_showDataList[index].ServantID))
        {
          if (Datatable.Inst.dtServant[_showDataList[index].ServantID].Card_Rarity > 2)
          {
            rareCardCountInSelectingCardList--;
          }

          if (LSHandler.Inst.servants.ContainsKey(_showDataList[index].cardID))
          {
            int gold = Datatable.Inst.dtServantType[Datatable.Inst.dtServant[_showDataList[index].ServantID].typeID].SellPrice * LSHandler.Inst.servants[_showDataList[index].cardID].iFusion;
            if (CheckGoldBuff())
            {
              gold = Mathf.RoundToInt((float)(gold * Datatable.Inst.dtMateReward[26].Value)) + gold;
            }
            selectingServantTotalLabel.text = (int.Parse(selectingServantTotalLabel.text) - gold).ToString();

            String[] ItemTypeValue = Regex.Split(Datatable.Inst.dtServantType[Datatable.Inst.dtServant[_showDataList[index].ServantID].typeID].SellRewardItem, ",");
            int SellItemValue = int.Parse(ItemTypeValue[1]) * LSHandler.Inst.servants[_showDataList[index].cardID].iFusion;

            if (int.Parse(ItemTypeValue[0]) == GameSetting.Inst.SellRewardItem1)
            {
              selectingTotalSandPowderLabel.text = (int.Parse(selectingTotalSandPowderLabel.text) - SellItemValue).ToString();
            }
            else if (int.Parse(ItemTypeValue[0]) == GameSetting.Inst.SellRewardItem2)
            {
              selectingTotalSandCrystalLabel.text = (int.Parse(selectingTotalSandCrystalLabel.text) - SellItemValue).ToString();
            }
          }
        }
      }
    }

    if (dicSelectingCard.Count > 0)
    {
      sellButton.isDisabled = false;
    }
    else
    {
      sellButton.isDisabled = true;
    }

    // Redraws only the tapped cell with its new selection or lock state; CheckAmount then
    // recolours the totals.
    cell.gameObject.GetComponent<UITableViewServantsCell>().setData(_showDataList[index]);

    CheckAmount();
  }

  /// <summary>
  /// Rebuilds _showDataList from dataList, honouring the lock filter and each filter bit group. The
  /// multiplier check keeps a servant if either its attack or its HP multiplier passes. Name search
  /// is applied separately by SetNameSearchFilter afterwards.
  /// </summary>
  private void FilteringList()
  {
    _showDataList.Clear();

    foreach (ServantsInfo sInfo in dataList)
    {
      if (lockFilterButton.isSelected && sInfo.bLock)
      {
        continue;
      }

      if (FilterAndSorterPopup.CheckAttributeFilterBit(filterState, sInfo.Attribute) == false)
      {
        continue;
      }

      if (FilterAndSorterPopup.CheckRarityFilterBit(filterState, (int)sInfo.Card_Rarity) == false)
      {
        continue;
      }

      if (FilterAndSorterPopup.CheckSkillFilterBit(filterState, sInfo.skillType) == false)
      {
        continue;
      }

      if(FilterAndSorterPopup.CheckMultipleFilterBit(filterState, sInfo.AkMultipleValue) == false && FilterAndSorterPopup.CheckMultipleFilterBit(filterState, sInfo.HpMultipleValue) == false)
      {
        continue;
      }

      _showDataList.Add(sInfo);
    }
  }

  /// <summary>
  /// Sorts _showDataList in place using the sort keys that SSSortMagician builds from the stored
  /// sort type and direction.
  /// </summary>
  private void Sorting()
  {
    string[] sortingString = SSSortMagician.SortString(currentSorter, currentSorterState);

    SSSortMagician.SortMagic<ServantsInfo>(ref _showDataList, sortingString);
  }

  private void SetFilterButtonState()
  {
    if (filterState == 0)
    {
      filterButton.isSelected = false;
    }
    else
    {
      filterButton.isSelected = true;
    }
  }

  private void TouchFilterButton(UIButton button)
  {
    sortPopup.ShowPopUp(filterState, currentSorter, currentSorterState);
  }

  private void TouchBackButton(UIButton button)
  {
    SceneManager.Inst.BackSceneAsync(1, true);
  }

  /// <summary>
  /// Checks item totals over the cap before gold over the cap. Each warning still lets the player
  /// sell through its confirm action, while the extra button leaves for the Atelier or ServantShop
  /// scene instead.
  /// </summary>
  private void TouchSellButton(UIButton button)
  {
    if (CheckTimeItem())
    {
      SSAlertView.ShowConfirmCancelExtraButtonAlertView(UIText.SELL_SERVANTS_AMOUNT_LIMIT, UIText.SELL_SERVANTS_CHANGE_ATELIER,
      alertView =>
      {
        SellServant();
      }, null,
      alertView =>
      {
        SceneManager.Inst.LoadSceneAsync("Atelier");
      });
    }
    else if (CheckGold())
    {
      SSAlertView.ShowConfirmCancelExtraButtonAlertView(UIText.SELL_SERVANTS_AMOUNT_LIMIT, UIText.SELL_SERVANTS_CHANGE_SUMMON,
      alertView =>
      {
        SellServant();
      }, null,
      alertView =>
      {
        SceneManager.Inst.LoadSceneAsync("ServantShop");
      });
    }
    else
    {
      SellServant();
    }
  }

  /// <summary>
  /// FindAll predicate used by SellServant: unselected servants return false without being counted.
  /// Selected ones above the fusion, rarity or level thresholds, or whose table id is in
  /// servantPopupFilterList, are kept for the popup. Every other selected one only increments
  /// noImportanceCardCount.
  /// </summary>
  private bool ServantPopupListFilter(ServantsInfo obj, ref int noImportanceCardCount)
  {
    if (obj.isSelecting == false)
    {
      return false;
    }

    if (obj.currentFusion > __Datatable.GameSettingEx.Inst.FilterFusionValue)
    {
      return true;
    }

    if (obj.Card_Rarity > __Datatable.GameSettingEx.Inst.FilterRarityValue)
    {
      return true;
    }

    if (obj.LV > __Datatable.GameSettingEx.Inst.FilterLvValue)
    {
      return true;
    }

    LSHandler.Servant servantData = LSHandler.Inst.servants[obj.cardID];
    for (int i = 0; i < servantPopupFilterList.Count; i++)
    {
      if (servantPopupFilterList[i] == servantData.idServant)
      {
        return true;
      }
    }

    noImportanceCardCount++;
    return false;
  }

  /// <summary>
  /// Builds the confirmation title from text rows 1203 and 1202 when present, then chooses the
  /// dialog. With no notable selected servants a plain confirm shows the plain count. Otherwise a
  /// popup lists the notable ones and the total count.
  /// </summary>
  private void SellServant()
  {
    string title = string.Empty;

    if (Datatable.Inst.dtUIText.ContainsKey(1203))
    {
      title = Datatable.Inst.dtUIText[1203].Text;
    }

    if (rareCardCountInSelectingCardList > 0)
    {
      if (Datatable.Inst.dtUIText.ContainsKey(1202))
      {
        title = LSUIHandler.Inst.StringBuilderAppendFormat("{0} {1}", Datatable.Inst.dtUIText[1202].Text, title);
      }
    }

    List<ServantsInfo> sellingServants = new List<ServantsInfo>();
    int noImportanceCardCount = 0;

    // The predicate also sets cellType to SellServant on every dataList entry it visits, selected
    // or not, before filtering.
    sellingServants = dataList.FindAll(obj =>
    {
      obj.cellType = ServantsInfo.CellType.SellServant;
      return ServantPopupListFilter(obj, ref noImportanceCardCount);
    });

    if (sellingServants.Count == 0)
    {
      if(Datatable.Inst.dtUIText.ContainsKey(1211))
      {
        title = LSUIHandler.Inst.StringBuilderAppendFormat(Datatable.Inst.dtUIText[1211].Text, noImportanceCardCount.ToString(), title);
      }

      SSAlertView.ShowConfirmCancelAlertView(title, alertView =>
      {
        SellSelectServant();
      });
    }
    else
    {
      if(Datatable.Inst.dtUIText.ContainsKey(1210))
      {
        title = LSUIHandler.Inst.StringBuilderAppendFormat(Datatable.Inst.dtUIText[1210].Text, (sellingServants.Count + noImportanceCardCount).ToString(), title);
      }

      // Inside the popup, rows can be toggled through TouchServantPopupList. So button 0 rechecks
      // dicSelectingCard and sells nothing if the selection has been emptied.
      servantsPopupLogic.ShowPopUp(title, ref sellingServants, true, delegate (int buttonIndex)
      {
        if (buttonIndex == 0)
        {
          if (dicSelectingCard.Count == 0)
          {
            return;
          }
          SellSelectServant();
        }
      }, TouchServantPopupList);
    }
  }

  /// <summary>
  /// Sends every selected card id to the server. On success it shows the rewards and, once that
  /// popup hides, resets the screen through CustomInit, adds the sold count to
  /// SellServant_AccumulateCount and saves client data. On failure the returned message is shown.
  /// The loading view is hidden in both cases.
  /// </summary>
  private void SellSelectServant()
  {
    SceneManager.Inst.ShowLoadingView(0.3f);
    List<long> deleteCardList = new List<long>();
    foreach (long deleteCard in dicSelectingCard.Keys)
    {
      deleteCardList.Add(deleteCard);
    }
    // The loop leaves count equal to deleteCardList.Count; the callback captures it because
    // CustomInit clears dicSelectingCard before the count is added.
    int count = 0;
    for (int i = 0; i < deleteCardList.Count; ++i)
    {
      ++count;
    }
    LSHandler.Inst.doServantDisposal(deleteCardList.ToArray(), (obj) =>
    {
      if (obj == null)
      {
        LSUIHandler.Inst.rewards = LSHandler.Inst.rewards;
        itemPopupView.endOfHideItemPopupViewAnimationDelegate = () =>
        {
          CustomInit();
          sellTableView.Reload(false);
          LSHandler.Inst.clientData.SellServant_AccumulateCount += count;
          LSHandler.Inst.doClientDataSet((callback)=>{});
          Mate.Inst.LoadMate(35);
        };
        itemPopupView.Show(LSUIHandler.Inst.rewards,false,true);
        if (allSelectButton.isSelected)
        {
          allSelectButton.isSelected = false;
        }
      }
      else
      {
        SSAlertView.ShowConfirmAlertView((string)obj);
      }
      SceneManager.Inst.HideLoadingView();
    });
  }

  /// <summary>
  /// The labels hold holdings plus selected rewards, so true here means the sale would push either
  /// item above ItemMaxCount.
  /// </summary>
  private bool CheckTimeItem()
  {
    int SellRewardSandPowder = int.Parse(selectingTotalSandPowderLabel.text);
    int SellRewardSandCrystal = int.Parse(selectingTotalSandCrystalLabel.text);
    if (SellRewardSandPowder > GameSetting.Inst.ItemMaxCount || SellRewardSandCrystal > GameSetting.Inst.ItemMaxCount)
    {
      return true;
    }

    return false;
  }

  /// <summary>
  /// True when the projected gold in the label is above GoldMax.
  /// </summary>
  private bool CheckGold()
  {
    int SellRewardGold = int.Parse(selectingServantTotalLabel.text);
    if (SellRewardGold > GameSetting.Inst.GoldMax)
    {
      return true;
    }

    return false;
  }

  /// <summary>
  /// Marks any projected total above its cap in red and resets it to white otherwise. The item
  /// labels change font colour while the gold label changes background colour.
  /// </summary>
  private void CheckAmount()
  {
    int SellRewardSandPowder = int.Parse(selectingTotalSandPowderLabel.text);
    int SellRewardSandCrystal = int.Parse(selectingTotalSandCrystalLabel.text);
    int SellRewardGold = int.Parse(selectingServantTotalLabel.text);

    if(SellRewardSandPowder > GameSetting.Inst.ItemMaxCount)
    {
      selectingTotalSandPowderLabel.fontColor = redColor;
    }
    else
    {
      selectingTotalSandPowderLabel.fontColor = whiteColor;
    }

    if (SellRewardSandCrystal > GameSetting.Inst.ItemMaxCount)
    {
      selectingTotalSandCrystalLabel.fontColor = redColor;
    }
    else
    {
      selectingTotalSandCrystalLabel.fontColor = whiteColor;
    }

    if(SellRewardGold > GameSetting.Inst.GoldMax)
    {
      selectingServantTotalLabel.backgroundColor = redColor;
    }
    else
    {
      selectingServantTotalLabel.backgroundColor = whiteColor;
    }
  }

  private void TouchHelpButton(UIButton button)
  {
    if(TutorialManager.Inst != null)
    {
      TutorialManager.Inst.StartSubTutorial(TutorialManager.Sub_Type.ServantSell);
    }
  }

  /// <summary>
  /// Turning lock mode off first saves the lock list and flips the button only when the save
  /// succeeds; on failure it stays in lock mode. Turning it on needs no save and just fades the
  /// lock overlay in to 0.9 alpha.
  /// </summary>
  private void TouchLockButton(UIButton button)
  {
    if (button.isSelected)
    {
      SceneManager.Inst.ShowLoadingView(0.3f);
      saveLockingServantList((obj) =>
      {
        if (obj == null)
        {
          button.isSelected = !button.isSelected;
          lockImage.ChangeAlphaAnimation(0.3f, 0, UIView.AnimationCurveOption.EaseOut);
        }
        else
        {
          SSAlertView.ShowConfirmAlertView((string)obj);
        }
        SceneManager.Inst.HideLoadingView();
      });
    }
    else
    {
      button.isSelected = !button.isSelected;
      lockImage.ChangeAlphaAnimation(0.3f, 0.9f, UIView.AnimationCurveOption.EaseOut);
    }
  }

  /// <summary>
  /// Removes ids of servants the player no longer owns from the client lock list, then saves client
  /// data and passes the result to afterEndAction, where null means success. It iterates a copy
  /// because removing from a list during its own foreach throws.
  /// </summary>
  private void saveLockingServantList(Action<object> afterEndAction = null)
  {
    foreach (long cardid in new List<long>(LSHandler.Inst.clientData.lockingServantList))
    {
      if (!LSHandler.Inst.servants.ContainsKey(cardid))
      {
        LSHandler.Inst.clientData.lockingServantList.Remove(cardid);
      }
    }
    LSHandler.Inst.doClientDataSet(afterEndAction);
  }

  /// <summary>
  /// Called when a row in the confirmation popup is tapped, toggling that card's selection even if
  /// the current filters hide it. tableViewCellIndex stays -1 for a hidden card, and that -1 is
  /// what gets stored in dicSelectingCard.
  /// </summary>
  private void TouchServantPopupList(long cardId)
  {
    int tableViewCellIndex = -1;
    int dataIndex = -1;

    for (int i = 0; i < dataList.Count; i++)
    {
      if (dataList[i].cardID == cardId)
      {
        dataIndex = i;
        break;
      }
    }

    for (int i = 0; i < _showDataList.Count; i++)
    {
      if (_showDataList[i].cardID == cardId)
      {
        tableViewCellIndex = i;
        break;
      }
    }

    if (tableViewCellIndex != -1)
    {
      _showDataList[tableViewCellIndex].isSelecting = !_showDataList[tableViewCellIndex].isSelecting;
      dataList[dataIndex].isSelecting = _showDataList[tableViewCellIndex].isSelecting;
    }
    else
    {
      dataList[dataIndex].isSelecting = !dataList[dataIndex].isSelecting;
    }

    // Same total bookkeeping as SelectCellDelegate, but keyed by card id through
    // LSHandler.Inst.servants, since the card may not be in _showDataList.
    if (!dataList[dataIndex].isSelecting)
    {
      dicSelectingCard.Remove(cardId);
      if (Datatable.Inst.dtServant.ContainsKey(LSHandler.Inst.servants[cardId].idServant))
      {
        if (Datatable.Inst.dtServant[LSHandler.Inst.servants[cardId].idServant].Card_Rarity > 2)
        {
          rareCardCountInSelectingCardList--;
        }

        if (LSHandler.Inst.servants.ContainsKey(cardId))
        {
          int gold = Datatable.Inst.dtServantType[Datatable.Inst.dtServant[LSHandler.Inst.servants[cardId].idServant].typeID].SellPrice * LSHandler.Inst.servants[cardId].iFusion;
          if (CheckGoldBuff())
          {
            gold = Mathf.RoundToInt((float)(gold * Datatable.Inst.dtMateReward[26].Value)) + gold;
          }
          selectingServantTotalLabel.text = (int.Parse(selectingServantTotalLabel.text) - gold).ToString();

          String[] ItemTypeValue = Regex.Split(Datatable.Inst.dtServantType[Datatable.Inst.dtServant[LSHandler.Inst.servants[cardId].idServant].typeID].SellRewardItem, ",");
          int SellItemValue = int.Parse(ItemTypeValue[1]) * LSHandler.Inst.servants[cardId].iFusion;

          if (int.Parse(ItemTypeValue[0]) == GameSetting.Inst.SellRewardItem1)
          {
            selectingTotalSandPowderLabel.text = (int.Parse(selectingTotalSandPowderLabel.text) - SellItemValue).ToString();
          }
          else if (int.Parse(ItemTypeValue[0]) == GameSetting.Inst.SellRewardItem2)
          {
            selectingTotalSandCrystalLabel.text = (int.Parse(selectingTotalSandCrystalLabel.text) - SellItemValue).ToString();
          }
        }
      }
    }
    else
    {
      dicSelectingCard.Add(cardId, tableViewCellIndex);
      if (Datatable.Inst.dtServant.ContainsKey(LSHandler.Inst.servants[cardId].idServant))
      {
        if (Datatable.Inst.dtServant[LSHandler.Inst.servants[cardId].idServant].Card_Rarity > 2)
        {
          rareCardCountInSelectingCardList++;
        }

        int gold = Datatable.Inst.dtServantType[Datatable.Inst.dtServant[LSHandler.Inst.servants[cardId].idServant].typeID].SellPrice * LSHandler.Inst.servants[cardId].iFusion;
        if (CheckGoldBuff())
        {
          gold = Mathf.RoundToInt((float)(gold * Datatable.Inst.dtMateReward[26].Value)) + gold;
        }
        selectingServantTotalLabel.text = (int.Parse(selectingServantTotalLabel.text) + gold).ToString();

        String[] ItemTypeValue = Regex.Split(Datatable.Inst.dtServantType[Datatable.Inst.dtServant[LSHandler.Inst.servants[cardId].idServant].typeID].SellRewardItem, ",");
        int SellItemValue = int.Parse(ItemTypeValue[1]) * LSHandler.Inst.servants[cardId].iFusion;

        if (int.Parse(ItemTypeValue[0]) == GameSetting.Inst.SellRewardItem1)
        {
          selectingTotalSandPowderLabel.text = (int.Parse(selectingTotalSandPowderLabel.text) + SellItemValue).ToString();
        }
        else if (int.Parse(ItemTypeValue[0]) == GameSetting.Inst.SellRewardItem2)
        {
          selectingTotalSandCrystalLabel.text = (int.Parse(selectingTotalSandCrystalLabel.text) + SellItemValue).ToString();
        }
      }
    }

    if (dicSelectingCard.Count > 0)
    {
      sellButton.isDisabled = false;
    }
    else
    {
      sellButton.isDisabled = true;
    }

    CheckAmount();
    // Reloads the main table so rows behind the popup show the new selection.
    sellTableView.Reload(false);
  }

  /// <summary>
  /// Selects every shown, unlocked, not yet selected servant and adds each one's rewards to the
  /// totals. Servants hidden by filters or search are not touched.
  /// </summary>
  private void AllSelect(UIButton button)
  {
    for (int i = 0; i < _showDataList.Count; i++)
    {
      if (_showDataList[i].bLock)
      {
        continue;
      }

      if (!dicSelectingCard.ContainsKey(_showDataList[i].cardID))
      {
        dicSelectingCard.Add(_showDataList[i].cardID, i);
        _showDataList[i].isSelecting = true;

        if (Datatable.Inst.dtServant.ContainsKey(_showDataList[i].ServantID))
        {
          if (Datatable.Inst.dtServant[_showDataList[i].ServantID].Card_Rarity > 2)
          {
            rareCardCountInSelectingCardList++;
          }

          if (LSHandler.Inst.servants.ContainsKey(_showDataList[i].cardID))
          {
            int gold = Datatable.Inst.dtServantType[Datatable.Inst.dtServant[_showDataList[i].ServantID].typeID].SellPrice * LSHandler.Inst.servants[_showDataList[i].cardID].iFusion;
            if (CheckGoldBuff())
            {
              gold = Mathf.RoundToInt((float)(gold * Datatable.Inst.dtMateReward[26].Value)) + gold;
            }
            selectingServantTotalLabel.text = (int.Parse(selectingServantTotalLabel.text) + gold).ToString();

            String[] ItemTypeValue = Regex.Split(Datatable.Inst.dtServantType[Datatable.Inst.dtServant[_showDataList[i].ServantID].typeID].SellRewardItem, ",");
            int SellItemValue = int.Parse(ItemTypeValue[1]) * LSHandler.Inst.servants[_showDataList[i].cardID].iFusion;

            if (int.Parse(ItemTypeValue[0]) == GameSetting.Inst.SellRewardItem1)
            {
              selectingTotalSandPowderLabel.text = (int.Parse(selectingTotalSandPowderLabel.text) + SellItemValue).ToString();
            }
            else if (int.Parse(ItemTypeValue[0]) == GameSetting.Inst.SellRewardItem2)
            {
              selectingTotalSandCrystalLabel.text = (int.Parse(selectingTotalSandCrystalLabel.text) + SellItemValue).ToString();
            }
          }
        }
      }
    }
    button.isSelected = !button.isSelected;
  }

  /// <summary>
  /// Clears the selection only for shown, unlocked servants. Selected servants hidden by the
  /// current filters stay selected and keep their share of the totals.
  /// </summary>
  private void ResetAllSelect(UIButton button)
  {
    for (int i = 0; i < _showDataList.Count; i++)
    {
      if (_showDataList[i].bLock)
      {
        continue;
      }

      if (dicSelectingCard.ContainsKey(_showDataList[i].cardID))
      {
        dicSelectingCard.Remove(_showDataList[i].cardID);
        _showDataList[i].isSelecting = false;

        if (Datatable.Inst.dtServant.ContainsKey(_showDataList[i].ServantID))
        {
          if (Datatable.Inst.dtServant[_showDataList[i].ServantID].Card_Rarity > 2)
          {
            rareCardCountInSelectingCardList--;
          }

          if (LSHandler.Inst.servants.ContainsKey(_showDataList[i].cardID))
          {
            int gold = Datatable.Inst.dtServantType[Datatable.Inst.dtServant[_showDataList[i].ServantID].typeID].SellPrice * LSHandler.Inst.servants[_showDataList[i].cardID].iFusion;
            if (CheckGoldBuff())
            {
              gold = Mathf.RoundToInt((float)(gold * Datatable.Inst.dtMateReward[26].Value)) + gold;
            }
            selectingServantTotalLabel.text = (int.Parse(selectingServantTotalLabel.text) - gold).ToString();

            String[] ItemTypeValue = Regex.Split(Datatable.Inst.dtServantType[Datatable.Inst.dtServant[_showDataList[i].ServantID].typeID].SellRewardItem, ",");
            int SellItemValue = int.Parse(ItemTypeValue[1]) * LSHandler.Inst.servants[_showDataList[i].cardID].iFusion;

            if (int.Parse(ItemTypeValue[0]) == GameSetting.Inst.SellRewardItem1)
            {
              selectingTotalSandPowderLabel.text = (int.Parse(selectingTotalSandPowderLabel.text) - SellItemValue).ToString();
            }
            else if (int.Parse(ItemTypeValue[0]) == GameSetting.Inst.SellRewardItem2)
            {
              selectingTotalSandCrystalLabel.text = (int.Parse(selectingTotalSandCrystalLabel.text) - SellItemValue).ToString();
            }
          }
        }
      }
    }
    button.isSelected = !button.isSelected;
  }

  /// <summary>
  /// isAllSelect is always true, so an unselected button selects all and a selected one clears.
  /// Each branch flips the button itself before the sell button, colours and table are refreshed.
  /// </summary>
  private void AllSelectButton(UIButton button)
  {
    bool isAllSelect = true;
    bool state = button.isSelected;
    if (!state)
    {
      AllSelect(button);
    }
    else if (state == isAllSelect)
    {
      ResetAllSelect(button);
    }

    if (dicSelectingCard.Count > 0)
    {
      sellButton.isDisabled = false;
    }
    else
    {
      sellButton.isDisabled = true;
    }

    CheckAmount();
    sellTableView.Reload(false);
  }

  /// <summary>
  /// Flips the lock filter, then rebuilds the shown list in the same filter, sort, name-search
  /// order as CustomInit.
  /// </summary>
  private void TouchLockFilterButton(UIButton button)
  {
    button.isSelected = !button.isSelected;

    FilteringList();
    Sorting();
    SetNameSearchFilter();

    sellTableView.Reload(true, true);
  }

  /// <summary>
  /// Callback from the sort/filter popup. It does nothing when the mask, sort type and direction
  /// all match the current ones, so the table keeps its scroll position.
  /// </summary>
  private void TouchConfirmButton(int filterBitMask, int sortType, FilterRightCheckButton.CheckBoxState sorterState)
  {
    if (currentSorterState == sorterState && filterState == filterBitMask && currentSorter == sortType)
    {
      return;
    }

    filterState = filterBitMask;
    currentSorter = sortType;
    currentSorterState = sorterState;
    FilteringList();
    Sorting();
    SetFilterButtonState();
    SetNameSearchFilter();

    sellTableView.Reload(true, true);
  }

  private void TouchSearchFilterButton(UIButton button)
  {
    if (!TouchScreenKeyboard.visible)
    {
      inputLabelView.Init("", 30, true, true);
      ShowInputViewAnimation();
    }
  }

  /// <summary>
  /// Does nothing if already shown. Otherwise it records the view's resting position, shifts it
  /// with MovePosition(0, 500, 0) and animates it back to that position.
  /// </summary>
  private void ShowInputViewAnimation()
  {
    if (inputView.gameObject.activeInHierarchy)
    {
      return;
    }
    float originalPositionX = inputView.transform.localPosition.x;
    float originalPositionY = inputView.transform.localPosition.y;

    inputView.gameObject.SetActive(true);
    inputView.MovePosition(0, 500, 0);
    inputView.ChangePositionAnimation(0.3f, originalPositionX, originalPositionY, UIView.AnimationCurveOption.EaseOut);
  }

  /// <summary>
  /// Slides the input view 500 units up, then deactivates it and restores its resting position so
  /// the next ShowInputViewAnimation starts from the same place.
  /// </summary>
  private void HideInputViewAnimation()
  {
    if (!inputView.gameObject.activeInHierarchy)
    {
      return;
    }
    float originalPositionX = inputView.transform.localPosition.x;
    float originalPositionY = inputView.transform.localPosition.y;
    float originalPositionZ = inputView.transform.localPosition.z;

    inputView.ChangePositionAnimation(0.3f, originalPositionX, originalPositionY + 500, UIView.AnimationCurveOption.EaseOut, () =>
    {
      inputView.gameObject.SetActive(false);
      inputView.transform.localPosition = new Vector3(originalPositionX, originalPositionY, originalPositionZ);
    });
  }

  /// <summary>
  /// Case-insensitive substring match on servantName over the already filtered list. i is
  /// decremented after RemoveAt so the element shifted into slot i is not skipped. An empty
  /// searchText leaves the list unchanged.
  /// </summary>
  private void SetNameSearchFilter()
  {
    if (searchText.Length == 0)
    {
      return;
    }

    for (int i = 0; i < _showDataList.Count; i++)
    {
      if (!_showDataList[i].servantName.ToLower().Contains(searchText.ToLower()))
      {
        _showDataList.RemoveAt(i);
        --i;
      }
    }

    inputLabelView.text = searchText;
    sellTableView.Reload(true, true);
  }

  /// <summary>
  /// Marker 0 confirms the typed text and marker 1 just closes the input view. Confirming identical
  /// text only closes it, while blank text clears the search and restores the filtered list. A
  /// search that matches nothing resets searchText to empty, rebuilds the unsearched list and shows
  /// an alert.
  /// </summary>
  private void TouchInputViewButton(UIButton button)
  {
    inputLabelView.HideKeyboard();
    if (button.marker == 0)
    {
      if (searchText.Equals(inputLabelView.text))
      {
        HideInputViewAnimation();
        return;
      }

      if (inputLabelView.text.Trim().Length == 0)
      {
        HideInputViewAnimation();
        searchText = string.Empty;
        FilteringList();
        Sorting();
        sellTableView.Reload(true, true);
        return;
      }

      FilteringList();
      Sorting();

      bool isValue = false;
      for (int i = 0; i < _showDataList.Count; i++)
      {
        if (!_showDataList[i].servantName.ToLower().Contains(inputLabelView.text.ToLower()))
        {
          _showDataList.RemoveAt(i);
          --i;
        }
        else
        {
          isValue = true;
        }
      }
      // searchText is stored before the match check so a successful search persists. The no-match
      // branch below then clears it again.
      searchText = inputLabelView.text;

      HideInputViewAnimation();

      if (isValue == false)
      {
        searchText = string.Empty;
        FilteringList();
        Sorting();
        SSAlertView.ShowConfirmAlertView(UIText.SERVANTS_SEARCH_EMPTY);
      }
      sellTableView.Reload(true, true);
    }
    else if (button.marker == 1)
    {
      HideInputViewAnimation();
    }
  }
}
