/*
 * Drives the package shop scene, a three-tab view of level-up, limited and special packages that
 * share one UITableView, which is refilled from a per-tab list whenever the tab changes. SceneInit
 * builds the limited and special id lists from in-service rows of the package table, picks the
 * level-up package and reads the owned level-up flags. It then calls ShowCurrent, which maps
 * LSUIHandler.Inst.packageShopMenu to _tapButtonState and shows that tab. MakeCell, CountOfCell
 * and HeightOfCell all read _tapButtonState, so it must be set before any TableView.Reload.
 * Purchases go either through a confirm alert to the billing manager or, for two config
 * environments, straight to a crystal charge, and both paths end in SuccessPurchaseProduct, which
 * refreshes the current tab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class PackageShopLogic : LSSceneLogic
{

    /// <summary>
    /// Chooses which list feeds the table. ShowCurrent sets it from packageShopMenu, and all three
    /// table delegates read it.
    /// </summary>
    private enum TapButtonState
    {
        LevelUpPackage,
        LimitedPackage,
        SpecialPackage,
    }
    [SerializeField]
    UITableView TableView;
    [SerializeField]
    List<UIButton> SwitchButtonList;

    [SerializeField]
    GameObject LevelUpPakageVIewCellPrefab;
    [SerializeField]
    GameObject PackageCellPrefab;

    [SerializeField]
    GameObject LevelUpPakageBuyView;
    [SerializeField]
    UIImageView LevelUpPackImageView;
    [SerializeField]
    UIButton LevelUpPackageBuyButton;
    [SerializeField]
    UILabel LevelUpPackageBuyButtonText;

    [SerializeField]
    UILabel LevelUpPackageTextLabel1;
    [SerializeField]
    UILabel LevelUpPackageTextLabel2;

    /// <summary>
    /// Extra objects that ShowTableViewLayout shows and hides together with the table.
    /// </summary>
    [SerializeField]
    List<GameObject> TableViewLayouts = new List<GameObject>();

    [SerializeField]
    DisplayRewardListPopup displayRewardListPopup;

    /// <summary>
    /// Holds every row of the level-up pack table in dictionary order, and the level-up tab shows
    /// one cell per entry.
    /// </summary>
    List<_Datatable.LevelupPack> LevelUpPackDataList = new List<_Datatable.LevelupPack>();
    /// <summary>
    /// Holds the flag keys of level-up packs the user owns. LevelUpPackListInit rebuilds it,
    /// including after a purchase.
    /// </summary>
    List<string> levelUpPackList = new List<string>();
    /// <summary>
    /// Holds the package-shop ids of in-service packs, sorted by SortNum. MakeCell indexes these
    /// lists by row.
    /// </summary>
    List<int> limitedPackList = new List<int>();
    List<int> specialPackList = new List<int>();

    /// <summary>
    /// True while the level-up cells are shown as a preview before purchase. Its value is passed to
    /// each level-up cell, and ShowCurrent clears it.
    /// </summary>
    bool isPreView = false;
    /// <summary>
    /// IAP id of the last purchase started in TouchPurchaseButton, which SuccessPurchaseProduct
    /// uses to find the bought limited pack. Zero means no such purchase has been started.
    /// </summary>
    int _iapId = 0;
    TapButtonState _tapButtonState;
    /// <summary>
    /// The first in-service LevelUp row met while enumerating the package table. It supplies the
    /// buy view's price, texts, banner and IAP id, and stays null if no such row is in service.
    /// </summary>
    _Datatable.PackageShop _CurrentLevelupPackageData;
    /// <summary>
    /// Local position of the visible table. Hiding moves the table away from this point rather than
    /// disabling it.
    /// </summary>
    Vector3 tableViewSavePos = new Vector3 (30f, 107f, -20f);
    /// <summary>
    /// CustomInit runs first so that the table delegates are wired and any home-popup request has
    /// already switched packageShopMenu before ShowCurrent reads it.
    /// </summary>
    protected override void SceneInit()
    {
        base.SceneInit();
        SceneManager.Inst.SetDefaultBackbuttonDelegate();
        CustomInit();
        limitedPackList.Clear ();
        specialPackList.Clear ();
        foreach (var oneData in Datatable.Inst.dtPackageShop.Values)
        {
            // Rows with OnService 0 are left out of both lists and out of the level-up choice.
            if (oneData.OnService == 0)
                continue;
            if (_CurrentLevelupPackageData == null && oneData.Type == (int)PackageType.LevelUp)
                _CurrentLevelupPackageData = oneData;

            switch((PackageType)oneData.Type)
            {
            case PackageType.Limited:
                limitedPackList.Add (oneData.ID);
                break;
            case PackageType.Special:
                specialPackList.Add (oneData.ID);
                break;
            }
        }
        limitedPackList.Sort (SortNumComparer);
        specialPackList.Sort (SortNumComparer);
        LevelUpPackListInit ();
        ShowCurrent();
    }

    /// <summary>
    /// Orders package ids by SortNum, ascending: SortNum 3 against 7 gives a negative value, so the
    /// first id goes ahead. Equal SortNums return 0, and since List.Sort is not stable, the order
    /// of tied ids is not fixed.
    /// </summary>
    int SortNumComparer(int num1, int num2)
    {
        int num = Datatable.Inst.dtPackageShop[num1].SortNum.CompareTo(Datatable.Inst.dtPackageShop[num2].SortNum);

        if (num != 0)
            return num;

        return 0;
    }   

    void LevelUpPackListInit()
    {
        levelUpPackList.Clear ();
        foreach (var key in LSHandler.Inst.flags.Keys)
        {
            // Matches by substring, so any flag key containing levelupPack_ anywhere is counted,
            // whatever the flag's value.
            if(key.Contains ("levelupPack_"))
                levelUpPackList.Add (key);
        }
    }

    /// <summary>
    /// Builds the exact key and checks it against the collected flag keys; for example, id 1 gives
    /// levelupPack_1.
    /// </summary>
    bool IsHaveLevelUpPack(int id = 1)
    {
        return levelUpPackList.Contains (LSUIHandler.Inst.StringBuilderAppendFormat ("levelupPack_{0}", id));
    }

    void ShowTableViewLayout(bool bShow)
    {
        // Hiding shifts the table 1000 units along every axis away from its saved spot and empties
        // it. Showing puts it back at tableViewSavePos.
        Vector3 move_vector = new Vector3 (1000f, 1000f, 1000f);
        if (bShow == true)
        {
            TableView.transform.localPosition = tableViewSavePos;
        }
        else
        {
            TableView.transform.localPosition = tableViewSavePos + move_vector;
            TableView.Clear ();
        }
        for(int i = 0; i < TableViewLayouts.Count; i++)
        {
            TableViewLayouts [i].SetActive (bShow);
        }
    }

    void ShowLevelupPackTab()
    {
        SetTapButtonState();
        // Owners of level-up pack 1 get the cell list and everyone else gets the buy view; only id
        // 1 is checked.
        if (IsHaveLevelUpPack (1))
        {
            LevelUpPakageBuyView.SetActive (false);
            ShowTableViewLayout (true);
            TableView.Reload(true, true);
        }
        else
        {
            // The price comes from the crystal-charge row keyed by the package's IAPID, so this
            // branch needs _CurrentLevelupPackageData to be non-null.
            string priceString = ShopUtil.GetPriceString(Datatable.Inst.dtCrystalCharge[_CurrentLevelupPackageData.IAPID]);
            LevelUpPackageBuyButtonText.text = LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText (UIText.HOME_POPUP_IAP_BUY_BUTTON), priceString);
            LevelUpPackageTextLabel1.text = _CurrentLevelupPackageData.Desc_0;
            LevelUpPackageTextLabel2.text = _CurrentLevelupPackageData.Desc_1;

            // The banner texture arrives through a callback, so the image can appear after the
            // view is already shown.
            ResourceManager.Inst.LoadTexture(_CurrentLevelupPackageData.BannerImagePath,
                (Texture obj) =>
            {
                LevelUpPackImageView.image = obj;
            });

            LevelUpPakageBuyView.SetActive (true);
            ShowTableViewLayout (false);
        }
    }

    public void CustomInit()
    {
        // LevelUpPackage
        LevelUpPackDataList.Clear();

        _tapButtonState = TapButtonState.LevelUpPackage;
        // A nonzero homePopupButtonValue means the scene was opened for one package. The code
        // switches to the limited tab, opens that package's detail popup and resets the value so
        // it takes effect only once.
        if (LSUIHandler.Inst.homePopupButtonValue != 0)
        {
            LSUIHandler.Inst.packageShopMenu = PackageType.Limited;
            _tapButtonState = TapButtonState.LimitedPackage;
            int _customValue = LSUIHandler.Inst.homePopupButtonValue;
            displayRewardListPopup.PackageShopDetailPopupShow(_customValue);
            LSUIHandler.Inst.homePopupButtonValue = 0;
        }
        foreach (var dt_LevelupPack in Datatable.Inst.dtLevelupPack.Values)
        {
            LevelUpPackDataList.Add(dt_LevelupPack);
        }

        foreach (UIButton switchButton in SwitchButtonList)
        {
            // Selects the button whose marker equals the menu's enum value.
            switchButton.isSelected = switchButton.marker == (int)LSUIHandler.Inst.packageShopMenu;
        }

        // The table pulls its cells through these delegates, and each of them branches on
        // _tapButtonState.
        TableView.makeCellDelegate = this.MakeCell;
        TableView.countOfCellDelegate = this.CountOfCell;
        TableView.heightOfCellDelegate = this.HeightOfCell;
    }

    /// <summary>
    /// Takes a cell from the table's pool by identifier and instantiates the prefab only when the
    /// pool has none. Every cell is then refilled for the current row, which overwrites any data
    /// left over from reuse.
    /// </summary>
    private GameObject MakeCell(UITableView tableView, int index) {
        GameObject cellObject = null;
        switch(_tapButtonState)
        {
        case TapButtonState.LevelUpPackage:
            cellObject = tableView.GetCellObjectInReusedPool("LevelPakageCell");
            if (cellObject == null) { 
                cellObject = Instantiate(LevelUpPakageVIewCellPrefab);
            }
            cellObject.gameObject.GetComponent<UITableViewLevelPackageCell>().setData( LevelUpPackDataList[index], isPreView);
        break;
        case TapButtonState.LimitedPackage:
        case TapButtonState.SpecialPackage:
            cellObject = tableView.GetCellObjectInReusedPool("PackageCell");
            if (cellObject == null) { 
                cellObject = Instantiate(PackageCellPrefab);
            }
            if (_tapButtonState == TapButtonState.LimitedPackage) {
                cellObject.gameObject.GetComponent<UITableViewPackageShopCell>().LimitedPackageSetData(limitedPackList[index]);
                cellObject.gameObject.GetComponent<UITableViewPackageShopCell>().touchDetailButtonDelegate = TouchedShowPackageDetail;
            } else if (_tapButtonState == TapButtonState.SpecialPackage) {
                cellObject.gameObject.GetComponent<UITableViewPackageShopCell>().SpecialPackageSetData(specialPackList[index]);
                cellObject.gameObject.GetComponent<UITableViewPackageShopCell>().touchDetailButtonDelegate= TouchedShowPackageDetail;
            }
            break;
        default:
        break;
        }
        return cellObject;
    }

    void TouchedShowPackageDetail(UITableViewPackageShopCell cell)
    {
        int packageId = cell.GetPackageId();
        displayRewardListPopup.PackageShopDetailPopupShow(packageId);
    }

    private int CountOfCell(UITableView tableView) {
        switch(_tapButtonState)
        {
        case TapButtonState.LevelUpPackage:
            return LevelUpPackDataList.Count;
        case TapButtonState.LimitedPackage:
            return limitedPackList.Count;
        case TapButtonState.SpecialPackage:
            return specialPackList.Count;
        default:
            return 0;
       }
    }

    /// <summary>
    /// Heights are read from the prefab's component, so all rows within a tab share one height.
    /// </summary>
    private float HeightOfCell(UITableView tableView, int index) {
        switch(_tapButtonState)
        {
        case TapButtonState.LevelUpPackage:
            return LevelUpPakageVIewCellPrefab.gameObject.GetComponent<UITableViewLevelPackageCell>().height;
        case TapButtonState.LimitedPackage:
            return PackageCellPrefab.gameObject.GetComponent<UITableViewPackageShopCell>().height;
        case TapButtonState.SpecialPackage:
            return PackageCellPrefab.gameObject.GetComponent<UITableViewPackageShopCell>().height;
        default:
            return LevelUpPakageVIewCellPrefab.gameObject.GetComponent<UITableViewLevelPackageCell>().height;
        }
    }

    void TouchBackButton(UIButton button)
    {
        // In preview, back returns to the current tab instead of leaving the scene.
        if (isPreView)
            ShowCurrent();
        else
            SceneManager.Inst.BackSceneAsync();
    }

    void TouchSwitchButton(UIButton button)
    {
        // Reloads only on a real tab change, or while in preview so that tapping the same tab
        // leaves preview. The Mate load below runs on every tap.
        if (button.marker != (int)LSUIHandler.Inst.packageShopMenu || isPreView)
        {
            LSUIHandler.Inst.packageShopMenu = (PackageType)button.marker;
            ShowCurrent(true);
        }
        Mate.Inst.LoadMate(MateType.NO_CHECK_UI, (int)CommonMent.PACKAGE_SHOP_ACCESS, null);
    }

    void ShowCurrent(bool animFlag = true)
    {
        // Restores the default back button, undoing the override that preview installs.
        SceneManager.Inst.SetDefaultBackbuttonDelegate();
        isPreView = false;

        // _tapButtonState is set before each tab method runs so the table delegates read the
        // matching list during Reload.
        switch (LSUIHandler.Inst.packageShopMenu)
        {
        case PackageType.LevelUp:
            _tapButtonState = TapButtonState.LevelUpPackage;
            ShowLevelupPackTab();
            break;
        case PackageType.Limited:
            _tapButtonState = TapButtonState.LimitedPackage;
            ShowLimitedPackTab(animFlag);
            break;
        case PackageType.Special:
            _tapButtonState = TapButtonState.SpecialPackage;
            ShowSpecialPackTab(animFlag);
            break;
        default:
            break;
        }
    }

    void SetTapButtonState()
    {
        for (int i = 0; i < SwitchButtonList.Count; i++)
        {
            // Button i is selected when i equals the menu value minus one, so value 1 selects
            // index 0 and value 2 selects index 1. SwitchButtonList must therefore follow the enum
            // order.
            if (i == ((int)LSUIHandler.Inst.packageShopMenu - 1))
            {
                SwitchButtonList[i].isSelected = true;
            }
            else
            {
                SwitchButtonList[i].isSelected = false;
            }
        }
    }

    void ShowLimitedPackTab(bool animFlag = true)
    {
        SetTapButtonState();

        LevelUpPakageBuyView.SetActive(false);
        ShowTableViewLayout(true);
        // animFlag is passed on to Reload; purchase refreshes call with false.
        TableView.Reload(animFlag, true);
    }

    void ShowSpecialPackTab(bool animFlag = true)
    {
        SetTapButtonState();

        LevelUpPakageBuyView.SetActive(false);
        ShowTableViewLayout(true);
        TableView.Reload(animFlag, true);
    }
    public void TouchBuyLevelUpPackage()
    {
        int id = _CurrentLevelupPackageData.IAPID;
        string ENV = Global.cfg.GetString("game", string.Empty);
        // In these two config environments, the crystal charge is requested directly with no
        // confirm alert. A non-null result is error text shown in an alert, and null means
        // success.
        if(ENV == "ss_dev" || ENV == "ss_stage"){
            LSHandler.Inst.doCrystalCharge(id, (result) => { if(result != null) SSAlertView.ShowConfirmAlertView(result + "error"); else SuccessPurchaseProduct();}); 
            return;
        }
        
        SSAlertView.ShowConfirmCancelAlertView(UIText.HOME_POPUP_IAP_BUY_POPUP, 
            (alertView) => { ALInAppBillingManager.PurchaseProduct(id, SuccessPurchaseProduct); },
        null);
    }

    LSHandler.FeedCustomPopup FindPopupFeed( int idHomePopup ) {
        // Returns the first custom-popup feed whose idPopup matches, or null when there is none.
        return LSHandler.Inst.feeds.Values.FirstOrDefault( oneFeed => oneFeed is LSHandler.FeedCustomPopup && (oneFeed as LSHandler.FeedCustomPopup).idPopup == idHomePopup ) as LSHandler.FeedCustomPopup;
    }

    private void SuccessPurchaseProduct()
    {
        switch(LSUIHandler.Inst.packageShopMenu)
        {
        case PackageType.LevelUp:
            // Reloads the owned flags first so that ShowCurrent sees the new pack and shows the
            // cell list instead of the buy view.
            LevelUpPackListInit();
            ShowCurrent();
            break;
        case PackageType.Limited:
            // Finds the limited pack bought by its IAP id and removes the custom-popup feed whose
            // popup id equals that pack's BlockCondition. Only the first matching pack is used.
            if (_iapId != 0)
            {
                for(int i = 0; i < limitedPackList.Count; i++)
                {
                    if (Datatable.Inst.dtPackageShop[limitedPackList[i]].IAPID == _iapId)
                    {
                        LSHandler.FeedCustomPopup feed = FindPopupFeed(Datatable.Inst.dtPackageShop[limitedPackList[i]].BlockCondition);
                        if (feed != null) LSHandler.Inst.doFeedRemove(feed.uidFeed, null);
                        break;
                    }
                }
            }
            // Refreshes without animation, then closes the detail popup the purchase was started
            // from.
            ShowCurrent(false);
            displayRewardListPopup.Hide ();
            break;
        case PackageType.Special:
            ShowCurrent(false);
            displayRewardListPopup.Hide ();
            break;
        default:
            break;
        }
    }

    public void TouchLevelUpPackPreivew()
    {
        // Shows the level-up cells with the preview flag set, even if the pack is not owned.
        isPreView = true;
        LevelUpPakageBuyView.SetActive(false);
        ShowTableViewLayout(true);
        TableView.Reload(true, true);

        // Back returns through ShowCurrent, which clears isPreView and restores the default back
        // button.
        SceneManager.Inst.SetBackButtonDelegate(() =>
            {
                ShowCurrent();
            });
    }

    void TouchPurchaseButton(UIButton btn)
    {
        // Stops here, after an alert, when the user's crystals are at the cap.
        if( CrystalOverFlow() ) return;

        // The button's marker carries the IAP id, which is kept in _iapId for
        // SuccessPurchaseProduct.
        int iapId = btn.marker;
        _iapId = iapId;
        string ENV = Global.cfg.GetString("game", string.Empty);
        if(ENV == "ss_dev" || ENV == "ss_stage"){
            // In this path a confirm alert is shown, and the charge is sent only if the id exists
            // in dtCrystalCharge; otherwise confirming does nothing.
            SSAlertView.ShowConfirmCancelAlertView(UIText.HOME_POPUP_IAP_BUY_POPUP, 
                (alertView) =>{ if (Datatable.Inst.dtCrystalCharge.ContainsKey(iapId)) LSHandler.Inst.doCrystalCharge(iapId, (result) => {if(result != null) SSAlertView.ShowConfirmAlertView(result + "error"); else SuccessPurchaseProduct(); }); },
            null);
            return;
        }
		SSAlertView.ShowConfirmCancelAlertView(UIText.HOME_POPUP_IAP_BUY_POPUP, 
            (alertView) =>{ ALInAppBillingManager.PurchaseProduct(iapId, SuccessPurchaseProduct); },
            null);

    }

    private bool CrystalOverFlow()
    {
        // At or above the cap blocks the purchase; for example, a cap of 1000 with 1000 crystals
        // returns true.
        if( LSHandler.Inst.user.iCrystal >= GameSetting.Inst.CrystalMaxOverflow )
        {
            SSAlertView.ShowConfirmAlertView(UIText.SHOP_PAYMENTWALL_BUY_CRYSTALOVERFLOW);
            return true;
        }
        return false;
    }
}
