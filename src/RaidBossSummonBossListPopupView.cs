/*
 * Shows raid bosses in a table view, in one of two modes. Show(false) builds the list from the
 * dtRaidList rows whose start and end window contains the current server time, newest start first,
 * and sizes the popup to that count. ShowFixBoss shows a single cell for one servant id. Both
 * modes set the table's count and cell delegates before sizing and then play the show animation.
 * Hide runs endOfHideItemPopupViewAnimationDelegate after the hide animation finishes.
 */
using UnityEngine;
using System.Collections.Generic;

public class RaidBossSummonBossListPopupView : MonoBehaviour {

    [SerializeField]
    private UIView mainView;

    [SerializeField]
    private UISlicedImageView backgroundImageView;

    [SerializeField]
    private float originalBackgroundHeight = 770f;

    [SerializeField]
    private UISlicedImageView tableViewBackgroundImageView;

    [SerializeField]
    private UISlicedImageView tableViewScrollBarBackgroundImageView;

    [SerializeField]
    private UITableView servantTableView;

    [SerializeField]
    private UIButton confirmButton;

    [SerializeField]
    private UIMaskView bottomMaskView;

    [SerializeField]
    private GameObject itemTableViewCellPrefab;

    [SerializeField]
    private int maxCellCount = 5;

    public System.Action endOfHideItemPopupViewAnimationDelegate;
    private List<_Datatable.RaidList> raidList = new List<_Datatable.RaidList>();
    private int _servantID;

    /// <summary>
    /// Show(true) returns without doing anything; only false builds and shows the list.
    /// </summary>
    public void Show(bool value) {
        if (value) {
            return;
        }
        MakeData();
        servantTableView.countOfCellDelegate = countOfCell;
        servantTableView.makeCellDelegate = makeCell;

        Init();

        AnimationEffect.PopupShowAnimation(mainView);
    }

    public void ShowFixBoss(int servantId) {
        _servantID = servantId;
        servantTableView.countOfCellDelegate = CountOfFixCell;
        servantTableView.makeCellDelegate = MakeFixCell;

        FixInit(1);

        AnimationEffect.PopupShowAnimation(mainView);
    }

    // 이벤트 보스 고정시
    // MakeData를 거치지 않으므로
    // 해당 식별 필요
    private int CountOfFixCell(UITableView tableView) {
        return 1;
    }
    private GameObject MakeFixCell(UITableView tableView, int index) {
        // A cell is taken from the table's pool by the cell type's name and is instantiated from
        // the prefab only when the pool has none.
        GameObject gameObject = tableView.GetCellObjectInReusedPool(typeof(UITableViewItemPopupCell).Name);
        if (gameObject == null) {
            gameObject = Instantiate(itemTableViewCellPrefab);
        }
        gameObject.GetComponent<UITableViewItemPopupCell>().SetRaidBossGetServant(_servantID);

        return gameObject;
    }
    // 여기까지

    private int countOfCell(UITableView tableView) {
        return raidList.Count;
    }

    private GameObject makeCell(UITableView tableView, int index) {
        GameObject gameObject = tableView.GetCellObjectInReusedPool(typeof(UITableViewItemPopupCell).Name);

        if (gameObject == null) {
            gameObject = Instantiate(itemTableViewCellPrefab);
        }

        // ============================================================

        long epoch = LSHandler.Inst.serverTime;
        System.DateTime dateTime = LSHandler.Inst.GetServerDateTime();

        // Rows that started more than two months before the current server time pass true. A row
        // that started three months ago passes true, and one that started one month ago passes
        // false.
        System.DateTime postDateTime = System.Convert.ToDateTime(raidList[index].Date_Start);
        System.DateTime tempPostDateTime = postDateTime.AddMonths(2);

        int diff = System.DateTime.Compare(dateTime, tempPostDateTime);
        if (diff > 0) {
            gameObject.GetComponent<UITableViewItemPopupCell>().SetRaidBossGetServant(int.Parse(raidList[index].EnemyID), true);
        } else {
            gameObject.GetComponent<UITableViewItemPopupCell>().SetRaidBossGetServant(int.Parse(raidList[index].EnemyID), false);
        }

        return gameObject;
    }

    public void Hide() {
        // A call made while the view is animating is ignored, so the hide animation is not started
        // twice.
        if (mainView.isAnimationPlaying) {
            return;
        }

        AnimationEffect.PopupHideAnimation(mainView, () => {
            if (endOfHideItemPopupViewAnimationDelegate != null) {
                endOfHideItemPopupViewAnimationDelegate();
            }
        });
    }

    private void TouchConfirmButton(UIButton button) {
        Hide();
    }

    private void Init() {
        gameObject.SetActive(true);
        // Rows are capped at maxCellCount, and the background shrinks by one cell height per
        // missing row. With the default 5 and 2 rows it loses 3 cell heights from 770, and the
        // scroll bar shows only when the rows exceed the cap.
        int displayItemCount = Mathf.Min(maxCellCount, raidList.Count);
        tableViewScrollBarBackgroundImageView.gameObject.SetActive(raidList.Count > maxCellCount);
        backgroundImageView.height = originalBackgroundHeight - (maxCellCount - displayItemCount) * servantTableView.heightOfCell;
        servantTableView.height = servantTableView.heightOfCell * displayItemCount + 2f;
        tableViewBackgroundImageView.height = servantTableView.height;

        tableViewScrollBarBackgroundImageView.height = servantTableView.height - 28f;

        // Each element is placed from the one above it: the table under its background, the
        // confirm button 20 below the table, and the bottom mask height from the table's y plus 6.
        servantTableView.transform.localPosition = new Vector3(servantTableView.transform.localPosition.x, tableViewBackgroundImageView.transform.localPosition.y - tableViewBackgroundImageView.height, servantTableView.transform.localPosition.z);
        confirmButton.transform.localPosition = new Vector3(confirmButton.transform.localPosition.x, servantTableView.transform.localPosition.y - confirmButton.height - 20f, confirmButton.transform.localPosition.z);
        bottomMaskView.height = servantTableView.transform.localPosition.y + 6f;
        // The reload comes last so the table reads the delegates the caller just set.
        servantTableView.Reload(false, true);
    }
    private void FixInit(int count) {
        // Uses the same layout as Init but with a given row count; ShowFixBoss passes 1, which
        // matches CountOfFixCell.
        gameObject.SetActive(true);
        int displayItemCount = Mathf.Min(maxCellCount, count);
        tableViewScrollBarBackgroundImageView.gameObject.SetActive(count > maxCellCount);
        backgroundImageView.height = originalBackgroundHeight - (maxCellCount - displayItemCount) * servantTableView.heightOfCell;
        servantTableView.height = servantTableView.heightOfCell * displayItemCount + 2f;
        tableViewBackgroundImageView.height = servantTableView.height;

        tableViewScrollBarBackgroundImageView.height = servantTableView.height - 28f;

        servantTableView.transform.localPosition = new Vector3(servantTableView.transform.localPosition.x, tableViewBackgroundImageView.transform.localPosition.y - tableViewBackgroundImageView.height, servantTableView.transform.localPosition.z);
        confirmButton.transform.localPosition = new Vector3(confirmButton.transform.localPosition.x, servantTableView.transform.localPosition.y - confirmButton.height - 20f, confirmButton.transform.localPosition.z);
        bottomMaskView.height = servantTableView.transform.localPosition.y + 6f;
        servantTableView.Reload(false, true);
    }

    private void MakeData() {
        // The list is rebuilt on every Show, so the window check uses the server time when the
        // popup opens.
        raidList.Clear();
        long epoch = LSHandler.Inst.serverTime;
        foreach(KeyValuePair<int,_Datatable.RaidList> p in Datatable.Inst.dtRaidList) {
            System.DateTime dateTime = LSHandler.Inst.GetServerDateTime();

            System.DateTime dateTimeStart = System.Convert.ToDateTime(p.Value.Date_Start);
            System.DateTime dateTimeEnd = System.Convert.ToDateTime(p.Value.Date_End);

            int comp = System.DateTime.Compare(dateTime, dateTimeStart);
            int compEnd = System.DateTime.Compare(dateTime, dateTimeEnd);

            // The window includes its start time and excludes its end time.
            if (comp >= 0 && compEnd < 0) {
                raidList.Add(p.Value);
            }
        }

        raidList.Sort(RaidBossListComparer);
    }

    /// <summary>
    /// Reverses date order so the latest start comes first. Equal starts compare as 0, and because
    /// List.Sort is not stable, their order can vary.
    /// </summary>
    private int RaidBossListComparer(_Datatable.RaidList list1, _Datatable.RaidList list2) {
        System.DateTime list1DateTime = System.Convert.ToDateTime(list1.Date_Start);
        System.DateTime list2DateTime = System.Convert.ToDateTime(list2.Date_Start);

        int comp = System.DateTime.Compare(list1DateTime, list2DateTime);

        if (comp < 0) {
            return 1;
        } else if (comp == 0) {
            return 0;
        } else {
            return -1;
        }

    }
}
