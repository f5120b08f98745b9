/*
 * Shows a popup listing the reward rows that belong to one servant shop row. Show stores the row,
 * gathers its reward rows sorted by ID and sets the description text. It also hooks the table
 * view's count and cell delegates, then calls Init, which activates the object, shows or hides the
 * scroll-bar background and reloads the table before the show animation plays. CountOfCell and
 * MakeCell both read m_ServantIDs, so that list must be filled before the reload. Hide plays the
 * hide animation and, when it ends, calls the end-of-hide delegate if one is set.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class ServantShopItemInfoPopup : MonoBehaviour {
    /// <summary>
    /// Called once the hide animation finishes; if left null, nothing is notified.
    /// </summary>
    public System.Action endOfHideServantShopItemInfoPopupAnimationDelegate = null;

    [SerializeField]
    private UIView mainView = null;
    [SerializeField]
    private UILabel titleLabel = null;
    [SerializeField]
    private UILabel m_DescLabel = null;
    [SerializeField]
    private UISlicedImageView backgroundImageView = null;
    [SerializeField]
    private UISlicedImageView tableViewBackgroundImageView = null;
    [SerializeField]
    private UISlicedImageView tableViewScrollBarBackgroundImageView = null;
    [SerializeField]
    private UITableView itemTableView = null;
    [SerializeField]
    private UIButton confirmButton = null;
    [SerializeField]
    private UIMaskView bottomMaskView = null;

    [SerializeField]
    private float originalBackgroundHeight = 778.0f;
    /// <summary>
    /// Number of rows that fit without scrolling; with more rows than this, the scroll-bar
    /// background is shown.
    /// </summary>
    [SerializeField]
    private int maxCellCount = 4;

    [SerializeField]
    private GameObject itemTableViewCellPrefab = null;

    private _Datatable.ServantShop m_ShopData;
    /// <summary>
    /// Reward rows of the current shop, sorted by ID. The table's cell count and each cell's
    /// servant come from this list, indexed by cell position.
    /// </summary>
    private List<_Datatable.ServantShopRwdInfo> m_ServantIDs = new List<_Datatable.ServantShopRwdInfo>();
    /// <summary>
    /// True only while this object and all its parents are active, so under an inactive parent it
    /// stays false even after Show.
    /// </summary>
    public bool isShow { get { return gameObject.activeInHierarchy; } }

    /// <summary>
    /// Scans every reward row in the data table and keeps those whose shop ID matches the given
    /// row, then sorts them by ascending ID. For example, IDs 12, 5, 9 come out as 5, 9, 12.
    /// Returns an empty list when no row matches.
    /// </summary>
    public List<_Datatable.ServantShopRwdInfo> MakeServantList(_Datatable.ServantShop _shopData)
    {
        List<_Datatable.ServantShopRwdInfo> _ServantIDs = new List<_Datatable.ServantShopRwdInfo>();
        var data = Datatable.Inst.dtServantShopRwdInfo.Values;
        foreach (_Datatable.ServantShopRwdInfo Info in data)
        {
            if (_shopData.ID == Info.ServantShop_ID)
            {
                _ServantIDs.Add(Info);
            }
        }
        _ServantIDs.Sort((_Datatable.ServantShopRwdInfo left, _Datatable.ServantShopRwdInfo right) => {
            if (left.ID > right.ID)
                return 1;
            if (left.ID < right.ID)
                return -1;

            return 0;
        });
        return _ServantIDs;
    }

    public void Show(_Datatable.ServantShop _shopData) {
        m_ShopData = _shopData;
        m_ServantIDs = MakeServantList(_shopData);
        m_DescLabel.text = _shopData.DetailDesc;
        // Both delegates must be set before Init reloads the table, because the reload asks them
        // for the count and the cells.
        itemTableView.countOfCellDelegate = CountOfCell;
        itemTableView.makeCellDelegate = MakeCell;

        Init(m_ServantIDs);

        AnimationEffect.PopupShowAnimation(mainView, null);
    }

    public void Hide() {

        // While a show or hide animation is still running the request is dropped, so repeated taps
        // don't start overlapping hide animations.
        if (mainView.isAnimationPlaying) {
            return;
        }

        AnimationEffect.PopupHideAnimation(mainView, () => {
            if (endOfHideServantShopItemInfoPopupAnimationDelegate != null) {
                endOfHideServantShopItemInfoPopupAnimationDelegate();
            }
        });
    }

    private void TouchConfirmButton(UIButton button) {

        Hide();
    }

    private void Init(List<_Datatable.ServantShopRwdInfo> _servantIDs) {
        gameObject.SetActive(true);

        int cellCount = Math.Min(maxCellCount, _servantIDs.Count);

        // A count equal to maxCellCount still fits, so the scroll-bar background appears only from
        // maxCellCount + 1 rows. With the default of 4, four rows hide it and five show it.
        if (_servantIDs.Count <= maxCellCount) {
            tableViewScrollBarBackgroundImageView.gameObject.SetActive(false);
        }
        else {
            tableViewScrollBarBackgroundImageView.gameObject.SetActive(true);
        }

        itemTableView.Reload(false, true);
    }

    /// <summary>
    /// Orders two rewards by category first. On equal category it compares display names looked up
    /// from the ID in values[0], choosing the lookup by the first reward's type, and returns 0 for
    /// any other type.
    /// </summary>
    private int RewardComparer(LSHandler.Reward reward1, LSHandler.Reward reward2)
    {
        int comp;

        comp = reward1.category.CompareTo(reward2.category);
        if (comp != 0)
            return comp;

        switch (reward1.type)
        {
            case "Item":
                return DatatableManager.GetItemName(int.Parse(reward1.values[0])).CompareTo(DatatableManager.GetItemName(int.Parse(reward2.values[0])));
            case "Servant":
                return DatatableManager.GetServantNameByUID(int.Parse(reward1.values[0])).CompareTo(DatatableManager.GetServantNameByUID(int.Parse(reward2.values[0])));
            case "ServantID":
                return DatatableManager.GetServantNameByID(int.Parse(reward1.values[0])).CompareTo(DatatableManager.GetServantNameByID(int.Parse(reward2.values[0])));
        }

        return 0;
    }

    private int CountOfCell(UITableView tableView) {

        return m_ServantIDs.Count;
    }

    private GameObject MakeCell(UITableView tableView, int index) {

        // Reuses a pooled cell with this identifier when one exists, and instantiates the prefab
        // only when the pool has none.
        GameObject cell = tableView.GetCellObjectInReusedPool("UITableViewItemPopupCell");

        if (cell == null) {
            cell = Instantiate(itemTableViewCellPrefab);
        }
        // Each cell shows the servant type of the reward row at the same index.
        cell.GetComponent<UITableViewItemPopupCell>().SetServantID(m_ServantIDs[index].ServantType_ID);

        return cell;
    }
}
