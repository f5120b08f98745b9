/*
 * Runs the servant shop scene: it builds the list of shop rows to show, feeds it to a table view
 * and handles buying from it. UpdateData filters the shop table by beginner groups, event
 * schedules, ticket balance and tutorial state, then sorts by SortNum. It fills two parallel
 * lists, shop IDs and optional first-purchase prices, which MakeCell, CountOfCell and SelectCell
 * read at the same index. Selecting a cell checks that the row is still valid and affordable, then
 * buys directly, opens ReplaceServants for transform rows, or asks for confirmation. A successful
 * reply plays the card animation, and when that hides the data is rebuilt and the table reloaded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static _Datatable;

public class ServantShopLogic : LSSceneLogic
{
    [SerializeField]
    private UITableView servantShopTableView;
    [SerializeField]
    private GameObject servantShopCellPrefab;
    [SerializeField]
    private GatchaMileageView gatchaMileageView;

    [SerializeField]
    ServantShopItemInfoPopup m_ServantShipItemInfoPopup;

    /// <summary>
    /// Created on the first purchase that plays it and reused afterwards.
    /// </summary>
    private ServantCardShopPlayer _servantCardShopPlayer;
    /// <summary>
    /// Shop row IDs in display order. servantShop1stPriceList holds, at the same index, that row's
    /// first-purchase price or null, so the two lists are always cleared and refilled together.
    /// </summary>
    private List<int> servantShopList = new List<int>();
    private List<ServantShop1stPrice> servantShop1stPriceList = new List<ServantShop1stPrice>();

    protected override void SceneInit()
    {
        base.SceneInit();

        SceneManager.Inst.SetDefaultBackbuttonDelegate();

        CustomInit();
    }

    protected override void HideAnimationBeforeLoadNewScene(Action endOfHideAnimation)
    {
        base.HideAnimationBeforeLoadNewScene(endOfHideAnimation);

        gatchaMileageView.Stop();
    }

    private void CustomInit()
    {
        UpdateData();

        // Sets the mileage view to the current ticket and mileage values; after purchases it is
        // updated again through Play or SetGatchaMileage.
        gatchaMileageView.SetGatchaMileage(LSHandler.Inst.user.iTicket, LSHandler.Inst.user.iGatchaMileage);

        servantShopTableView.makeCellDelegate = MakeCell;
        servantShopTableView.countOfCellDelegate = CountOfCell;
        servantShopTableView.selectCellDelegate = SelectCell;

        // The bars are shown here only when a TutorialManager instance exists.
        if(TutorialManager.Inst)
        {
            TopBar.Inst.ShowAnimation(true, 0.3f);
            BottomBar.Inst.ShowAnimation(true, 0.3f);
        }
    }

    private void UpdateData()
    {
        // The first pass collects groups that have a beginner row, plus the groups and IDs of
        // event rows that are currently on schedule.
        List<int> beginnerGroups = new List<int>();
        List<int> eventGroups = new List<int>();
        List<int> eventIds = new List<int>();

        foreach (ServantShop data in Datatable.Inst.dtServantShop.Values)
        {
            if (data.IsBeginner == 1)
            {
                beginnerGroups.Add(data.Group);
            }
            if ((data.IsEvent == 1) && LSHandler.Inst.IsServantShopSchedule(data.ID))
            {
                eventGroups.Add(data.Group);
                eventIds.Add(data.ID);
            }
        }

        List<ServantShop> serverList = new List<ServantShop>();
        // The second pass decides for each row whether it is listed.
        foreach (ServantShop data in Datatable.Inst.dtServantShop.Values)
        {
            if (data.Price_Type == "Ticket")
            {
                // Ticket-priced rows are hidden during the tutorial and whenever the user has no
                // tickets.
                if (TutorialManager.isProgress || LSHandler.Inst.user.iTicket <= 0)
                    continue;
            }

            // In a group that has a beginner row, the beginner row is listed only until the
            // group's shopServantBeginner flag exists, and the group's other rows only once it
            // exists, so one replaces the other. Beginner rows never reach the event checks below.
            if (FindIndexInList(data.Group, ref beginnerGroups) >= 0)
            {
                bool b = LSHandler.Inst.flags.ContainsKey("shopServantBeginner" + data.Group.ToString());
                if (data.IsBeginner == 1)
                {
                    if (!b)
                        serverList.Add(data);
                    continue;
                }
                if (!b)
                    continue;
            }

            // If the group has a scheduled event row, only that group's scheduled event rows are
            // listed, which hides its regular rows. In other groups every row whose IsEvent is not
            // 1 is listed, so unscheduled event rows stay hidden.
            if (FindIndexInList(data.Group, ref eventGroups) >= 0)
            {
                if ((data.IsEvent != 0) && (FindIndexInList(data.ID, ref eventIds) >= 0))
                {
                    serverList.Add(data);
                }
            }
            else if (data.IsEvent != 1)
            {
                serverList.Add(data);
            }

        }
        serverList.Sort(SortNumCompare);

        servantShopList.Clear();
        servantShop1stPriceList.Clear();
        for (int i = 0; i < serverList.Count; ++i)
        {
            servantShopList.Add(serverList[i].ID);

            int grp = serverList[i].Group;
            // A first-purchase price applies only while the group's beginner flag is absent and
            // the price table has an entry for the group. Otherwise null is added so the index
            // stays aligned with servantShopList.
            if (!LSHandler.Inst.flags.ContainsKey("shopServantBeginner" + grp.ToString()) && Datatable.Inst.dtServantShop1stPrice.ContainsKey(grp))
            {
                servantShop1stPriceList.Add(Datatable.Inst.dtServantShop1stPrice[grp]);
            }
            else
            {
                servantShop1stPriceList.Add(null);
            }
        }
    }

    int SortNumCompare(ServantShop data1, ServantShop data2)
    {
        // Sorts ascending by SortNum; for 3 and 7 it returns -4, so the row with 3 comes first.
        return data1.SortNum - data2.SortNum;
    }

    int FindIndexInList(int value, ref List<int> list)
    {
        // Returns the position of the first entry equal to value, or -1 when absent; callers only
        // test for >= 0.
        return list.FindIndex((int v) => { return v == value; });
    }

    protected override void ShowAnimation(Action endOfShowAnimation, Action endedShowAnimationEvent)
    {
        // After the show animation ends, reloads the table and then checks for a pending transform
        // purchase.
        base.ShowAnimation(endOfShowAnimation, () => {
            servantShopTableView.Reload(true, false);
            TransformPickedServant();
        });
    }

    // Back from ReplaceServants with the material of a transform row picked: the summon takes it.
    private void TransformPickedServant()
    {
        long id, uidServant;
        // Continues only when the previous scene was ReplaceServants and both the stored shop ID
        // and the servant chosen for it are present; otherwise nothing happens.
        if (SceneManager.Inst.beforeSceneName != "ReplaceServants" || !LSUIHandler.Inst.dicSceneData.TryGetValue("ReplaceServants", out id) || !LSUIHandler.Inst.dicSeletedServantChange.TryGetValue(id, out uidServant))
            return;
        // The choice is removed before the alert, so a later return to this scene doesn't offer
        // the same purchase again.
        LSUIHandler.Inst.dicSeletedServantChange.Remove(id);
        // No first-purchase price is passed, so the alert shows the row's own price; cancelling
        // sends nothing.
        SSAlertView.ShowConfirmCancelAlertView(GetAlertString(Datatable.Inst.dtServantShop[(int)id], null),
            delegate (UIAlertView alertView)
            {
                DoShopServant((int)id, uidServant);
            },
            null);
    }

    private void MakeServantCardShopPlayer()
    {
        if (_servantCardShopPlayer != null)
            return;

        _servantCardShopPlayer = Instantiate(Resources.Load<ServantCardShopPlayer>("prefab/animation/ServantCardShopPlayer"));

        Vector3 playerPos = _servantCardShopPlayer.transform.localPosition;
        // Setting the parent this way keeps the world position, so the saved local position is
        // reapplied afterwards with z moved to -1100.
        _servantCardShopPlayer.transform.parent = _guideObject.transform;
        _servantCardShopPlayer.transform.localPosition = new Vector3(playerPos.x, playerPos.y, -1100f);

        _servantCardShopPlayer.gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs when the card animation hides. It plays the mileage gain if the purchase granted any,
    /// rebuilds the lists and reloads the table so rows whose beginner flag or schedule changed
    /// appear or disappear, then restores the default back button.
    /// </summary>
    private void HideServantCardShopPlayerDelegate(bool isPlayGatchaMileage)
    {
        if (isPlayGatchaMileage)
        {
            gatchaMileageView.Play(LSHandler.Inst.user.iTicket, LSHandler.Inst.user.iGatchaMileage);
            Mate.Inst.LoadMate(24);
        }
        UpdateData();
        servantShopTableView.Reload(false);

        SceneManager.Inst.SetDefaultBackbuttonDelegate();
    }

    private void PlayServantCardShopPlayer(ServantCardShopPlayer.Type type, List<long> rewardServants, LSHandler.Reward rewardItem, bool isPlayGatchaMileage)
    {
        MakeServantCardShopPlayer();

        // The tutorial state is stored in the shop data and cleared before playback.
        LSUIHandler.Inst.servantShopData.isShopTutorial = TutorialManager.isProgress;
        TutorialManager.isProgress = false;        
        _servantCardShopPlayer.SetHideDelegate(delegate() {
            HideServantCardShopPlayerDelegate(isPlayGatchaMileage);
        });
        _servantCardShopPlayer.Play(rewardServants, rewardItem, type);

        // An empty back handler blocks the back button while the animation plays;
        // HideServantCardShopPlayerDelegate restores the default one.
        SceneManager.Inst.SetBackButtonDelegate(delegate() { });
    }

    private void TouchBackButton(UIButton button)
    {
        SceneManager.Inst.BackSceneAsync(1);
    }

    private void TouchDormitoryButton()
    {
        SceneManager.Inst.LoadSceneAsync("Dorm");
    }

    private GameObject MakeCell(UITableView tableView, int index)
    {
        GameObject cell = tableView.GetCellObjectInReusedPool("ServantShopCell");
        if (cell == null)
        {
            cell = Instantiate(servantShopCellPrefab);
        }
        UITableViewServantShopCell shopCell = cell.GetComponent<UITableViewServantShopCell>();      
        // Looks up the shop row by the ID in servantShopList and passes the first-purchase price
        // at the same index, which may be null.
        ServantShop data = Datatable.Inst.dtServantShop[servantShopList[index]];
        shopCell.setData(this, data, servantShop1stPriceList[index]);
        return cell;
    }

    private int CountOfCell(UITableView tableView)
    {
        return servantShopList.Count;
    }

    private void SelectCell(UITableView tableView, int index, UITableViewCell cell)
    {
        ServantShop shop = Datatable.Inst.dtServantShop[servantShopList[index]];
        ServantShop1stPrice firstPrice = servantShop1stPriceList[index];

        if (!CheckServantShop(shop))
        {
            return;
        }

        // The first-purchase price, when set for the row, overrides the row's own price type and
        // value.
        string priceType = firstPrice != null ? firstPrice.Price_Type : shop.Price_Type;
        int priceValue = firstPrice != null ? firstPrice.Price_Value : shop.Price_Value;

        // Rows that are free and can still be bought for free skip the balance check. All others
        // must pass CheckPrice, which shows its own alert on failure.
        if (GameExtend.IsFreeServant(shop) && GameExtend.IsEnableBuyFree(shop))
        {
        }
        else if (!CheckPrice(priceType, priceValue))
        {
            return;
        }  
        
        // During the tutorial the purchase is sent at once, without confirmation.
        if (TutorialManager.isProgress)
        {
            DoShopServant(servantShopList[index]);
        }
        else if(shop.IsTransform == 1)
        {
            // Removing first lets the entry be replaced. TransformPickedServant reads the stored
            // ID back when the user returns from ReplaceServants.
            LSUIHandler.Inst.dicSceneData.Remove("ReplaceServants");
            LSUIHandler.Inst.dicSceneData.Add("ReplaceServants", shop.ID);
            SceneManager.Inst.LoadSceneAsync("ReplaceServants");
        }
        else if (GameExtend.IsEnableBuyFree(shop))
        {
            DoShopServantFree(servantShopList[index]);
        }
        else
        {
            SSAlertView.ShowConfirmCancelAlertView(GetAlertString(shop, firstPrice),
                delegate (UIAlertView alertView)
                {
                    // The row is checked again on confirm, since its schedule may have ended while
                    // the alert was open.
                    if (CheckServantShop(shop))
                    {
                        DoShopServant(servantShopList[index]);
                    }
                },
                null);
        }
    }

    /// <summary>
    /// Returns false when the displayed row is stale, after showing an alert whose OK rebuilds and
    /// reloads the list. A row is stale if it is an event row whose schedule has ended, or a
    /// regular row whose group now has another scheduled event row, which UpdateData would hide.
    /// Beginner rows that are not event rows always pass.
    /// </summary>
    private bool CheckServantShop(ServantShop data)
    {
        bool b = false;
        if (data.IsEvent == 1)
        {
            if (!LSHandler.Inst.IsServantShopSchedule(data.ID))
            {
                b = true;
            }
        }
        else if (data.IsBeginner == 0)
        {
            foreach (ServantShop data2 in Datatable.Inst.dtServantShop.Values)
            {
                if (data2.ID != data.ID && data2.Group == data.Group && data2.IsEvent == 1 && LSHandler.Inst.IsServantShopSchedule(data2.ID))
                {
                    b = true;
                    break;
                }
            }
        }

        if (b)
        {
            SSAlertView.ShowConfirmAlertView(UIText.SHOP_ALERT_REFRESHLIST,
                delegate (UIAlertView alertView)
                {
                    UpdateData();
                    servantShopTableView.Reload(true, true);
                });
            return false;
        }

        return true;
    }

    /// <summary>
    /// Checks the balance for the given currency; for example, 50 crystals against a price of 100
    /// returns false. A crystal shortfall offers to open the CrystalCharge scene. Any other price
    /// type returns false without an alert.
    /// </summary>
    private bool CheckPrice(string priceType, int priceValue)
    {
        switch (priceType)
        {
            case "Ticket":
                if (LSHandler.Inst.user.iTicket < priceValue)
                {
                    SSAlertView.ShowConfirmAlertView(UIText.SHOP_ALERT_NOTENOUGHTICKET, null);
                    return false;
                }
                break;
            case "Crystal":
                if (LSHandler.Inst.user.iCrystal < priceValue)
                {
                    SSAlertView.ShowConfirmCancelAlertView(UIText.SHOP_ALERT_NOTENOUGHCRYSTAL,
                        delegate (UIAlertView alertView)
                        {
                            SceneManager.Inst.LoadSceneAsync("CrystalCharge");
                        },
                        null);
                    return false;
                }
                break;
            case "Gold":
                if (LSHandler.Inst.user.iGold < priceValue)
                {
                    SSAlertView.ShowConfirmAlertView(UIText.SHOP_ALERT_NOTENOUGHGOLD, null);
                    return false;
                }
                break;
            default:
                return false;
        }

        return true;
    }

    /// <summary>
    /// Handles the reply the same way as DoShopServant, but sends the request with 1 as its third
    /// argument instead of 0.
    /// </summary>
    private void DoShopServantFree(int id)
    {
        int oldTicket = LSHandler.Inst.user.iTicket;
        int oldMileage = LSHandler.Inst.user.iGatchaMileage;

        SceneManager.Inst.ShowLoadingView(0.3f);
        // A null reply means success; otherwise the reply is a string holding an error code or
        // message.
        LSHandler.Inst.doShopServant(id, 0, 1, (object shopServantResult) => {
            SceneManager.Inst.HideLoadingView();

            if (shopServantResult == null)
            {
                List<long> serverIdList = new List<long>();
                LSHandler.Reward itemReward = null;
                ServantCardShopPlayer.Type playerType = ServantCardShopPlayer.Type.GoldOrTicket;
                bool isPlayGatchaMileage = false;

                // Copies the handler's reward list into the UI handler, so later changes to
                // LSHandler.Inst.rewards don't alter this list.
                LSUIHandler.Inst.rewards = new List<LSHandler.Reward>(LSHandler.Inst.rewards);
                foreach (LSHandler.Reward reward in LSUIHandler.Inst.rewards)
                {
                    // Servant rewards add their IDs, and a matching item reward is kept (the last
                    // one if several match). A shopServant crystal reward switches the animation
                    // type, and a gatchaMileage ticket or mileage reward turns on the mileage
                    // playback.
                    if (LSHandler.isCorrectReward(reward, null, "Servant"))
                    {
                        serverIdList.Add(long.Parse(reward.values[0]));
                    }
                    else if (LSHandler.isCorrectReward(reward, null, "Item", new int[] { (int)ItemType.ServantEXP, (int)ItemType.Product }))
                    {
                        itemReward = reward;
                    }
                    else if (LSHandler.isCorrectReward(reward, "shopServant", "Crystal"))
                    {
                        playerType = ServantCardShopPlayer.Type.Crystal;
                    }
                    else if (LSHandler.isCorrectReward(reward, "gatchaMileage", "Ticket") || LSHandler.isCorrectReward(reward, "gatchaMileage", "GatchaMileage"))
                    {
                        isPlayGatchaMileage = true;
                    }
                }

                // When tickets were spent, the mileage view is set to the new values right away.
                if (LSHandler.Inst.user.iTicket < oldTicket)
                {
                    gatchaMileageView.SetGatchaMileage(LSHandler.Inst.user.iTicket, LSHandler.Inst.user.iGatchaMileage);
                }

                PlayServantCardShopPlayer(playerType, serverIdList, itemReward, isPlayGatchaMileage);
            }
            else if ((string)shopServantResult == "SHOP_SERVANT_INVALID")
            {
                // SHOP_SERVANT_INVALID means the list is stale, so the alert's OK rebuilds the
                // data and reloads the table. Any other string is shown as it is.
                SSAlertView.ShowConfirmAlertView(UIText.SHOP_ALERT_REFRESHLIST,
                    delegate (UIAlertView alertView)
                    {
                        UpdateData();
                        servantShopTableView.Reload(true, true);
                    });
            }
            else
            {
                SSAlertView.ShowConfirmAlertView((string)shopServantResult, null);
            }
        });
    }

    /// <summary>
    /// Builds a single reply handler, then sends either a transform purchase or a regular one; a
    /// uidServant of 0 means no servant was chosen.
    /// </summary>
    private void DoShopServant(int id, long uidServant = 0)
    {
        int oldTicket = LSHandler.Inst.user.iTicket;
        int oldMileage = LSHandler.Inst.user.iGatchaMileage;

        SceneManager.Inst.ShowLoadingView(0.3f);
        Action<object> done = (object shopServantResult) => {
            SceneManager.Inst.HideLoadingView();

            if (shopServantResult == null)
            {
                List<long> serverIdList = new List<long>();
                LSHandler.Reward itemReward = null;
                ServantCardShopPlayer.Type playerType = ServantCardShopPlayer.Type.GoldOrTicket;
                bool isPlayGatchaMileage = false;

                LSUIHandler.Inst.rewards = new List<LSHandler.Reward>(LSHandler.Inst.rewards);
                foreach (LSHandler.Reward reward in LSUIHandler.Inst.rewards)
                {
                    if (LSHandler.isCorrectReward(reward, null, "Servant"))
                    {
                        serverIdList.Add(long.Parse(reward.values[0]));
                    }
                    else if (LSHandler.isCorrectReward(reward, null, "Item", new int[] { (int)ItemType.ServantEXP, (int)ItemType.Product }))
                    {
                        itemReward = reward;
                    }
                    else if (LSHandler.isCorrectReward(reward, "shopServant", "Crystal"))
                    {
                        playerType = ServantCardShopPlayer.Type.Crystal;
                    }
                    else if (LSHandler.isCorrectReward(reward, "gatchaMileage", "Ticket") || LSHandler.isCorrectReward(reward, "gatchaMileage", "GatchaMileage"))
                    {
                        isPlayGatchaMileage = true;
                    }
                }

                if (LSHandler.Inst.user.iTicket < oldTicket)
                {
                    gatchaMileageView.SetGatchaMileage(LSHandler.Inst.user.iTicket, LSHandler.Inst.user.iGatchaMileage);
                }

                PlayServantCardShopPlayer(playerType, serverIdList, itemReward, isPlayGatchaMileage);
            }
            else if ((string)shopServantResult == "SHOP_SERVANT_INVALID")
            {
                SSAlertView.ShowConfirmAlertView(UIText.SHOP_ALERT_REFRESHLIST,
                    delegate (UIAlertView alertView)
                    {
                        UpdateData();
                        servantShopTableView.Reload(true, true);
                    });
            }
            else
            {
                SSAlertView.ShowConfirmAlertView((string)shopServantResult, null);
            }
        };
        // A nonzero UID is passed here only from TransformPickedServant.
        if (uidServant != 0)
            LSHandler.Inst.doShopServantTransform(id, uidServant, done);
        else
            LSHandler.Inst.doShopServant(id, 0, 0, done);
    }

    /// <summary>
    /// Formats the confirmation text with the effective price; for a Gold price of 500, the Gold UI
    /// text gets 500 as its first argument. Unknown price types give an empty string.
    /// </summary>
    private string GetAlertString(ServantShop shop, ServantShop1stPrice firstPrice)
    {
        string priceType = firstPrice != null ? firstPrice.Price_Type : shop.Price_Type;
        int priceValue = firstPrice != null ? firstPrice.Price_Value : shop.Price_Value;

        switch (priceType)
        {
            case "Ticket":
                return string.Format(DatatableManager.GetUIText(UIText.SHOP_ALERT_BUYSERVANT_TICKET), priceValue);
            case "Crystal":
                return string.Format(DatatableManager.GetUIText(UIText.SHOP_ALERT_BUYSERVANT_CRYSTAL), priceValue);
            case "Gold":
                return string.Format(DatatableManager.GetUIText(UIText.SHOP_ALERT_BUYSERVANT_GOLD), priceValue);
        }
        return String.Empty;
    }

    public void ShowServantShopItemInfo(_Datatable.ServantShop _shopData)
    {
        // The popup gathers and shows this row's reward list itself.
        m_ServantShipItemInfoPopup.Show(_shopData);
    }
}
