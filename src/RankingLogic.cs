/*
 * Ranking scene that pages through mileage ranks in a table view. UpdateData turns the shared
 * LSHandler.Inst.mileageRank into layout state, and MakeCell, CountOfCell, SelectCell and
 * HeightCell map table rows onto that state. An optional "previous" row sits at index 0 and an
 * optional "next" row at the end. The buttons call ReloadRank, which requests a page of
 * cellCountPerPage ranks from a slot, reruns UpdateData and reloads the table. Slot -1 asks for
 * the page around the player and scrolls to the player's row.
 */
using UnityEngine;
using System.Collections.Generic;

public class RankingLogic : LSSceneLogic {
    /// <summary>
    /// Page size for every ReloadRank request and the step used by the previous and next buttons.
    /// </summary>
    public const int cellCountPerPage = 9;

    [SerializeField] private UITableView rankingTableView = null;
    [SerializeField] private GameObject rankingCellPrefab = null;
    [SerializeField] private GameObject prevMoreRankingCellPrefab = null;
    [SerializeField] private GameObject nextMoreRankingCellPrefab = null;

    [SerializeField] private MileageInformation mileageInformation = null;
    [SerializeField] private UserInformation userInformation = null;
    [SerializeField] private UserNameRollingViewGroup userNameRollingViewGroup = null;

    /// <summary>
    /// Starts at -1 so the first UpdateData always passes the id to mileageInformation. After that
    /// it is passed only when the id changes.
    /// </summary>
    private int idMileage = -1;
    private bool needPrevRankingCell;
    private bool needNextRankingCell;
    /// <summary>
    /// Rank offset of the first entry on the current page, taken from mileageRank.first.
    /// </summary>
    private int slot = -1;
    /// <summary>
    /// 1 when a "previous" row occupies index 0, otherwise 0. It is subtracted from a row index to
    /// get the rank index.
    /// </summary>
    private int firstIndex;
    /// <summary>
    /// Total rows are the ranks on the page plus one for each "more" row. For example, first 9,
    /// more true and 9 ranks give 11 rows: row 0 is previous, rows 1 to 9 are ranks[0] to ranks[8],
    /// and row 10 is next.
    /// </summary>
    private int count;
    private Dictionary<long, LSHandler.Friend> friendDic = new Dictionary<long, LSHandler.Friend>();

    //--------------------------------------------------------------------------------------------

    protected override void SceneInit() {
        base.SceneInit();
        SceneManager.Inst.SetDefaultBackbuttonDelegate();
        // UpdateData runs before the delegates are set, so count and firstIndex are ready when the
        // table asks for rows.
        CustomInit();
    }

    private void CustomInit() {
        UpdateData();
        rankingTableView.makeCellDelegate = MakeCell;
        rankingTableView.countOfCellDelegate = CountOfCell;
        rankingTableView.selectCellDelegate = SelectCell;
        rankingTableView.heightOfCellDelegate = HeightCell;
    }

    private void UpdateData() {
        LSHandler.MileageRank mileageRank = LSHandler.Inst.mileageRank;
        if (idMileage != mileageRank.mileage) {
            this.idMileage = mileageRank.mileage;
            mileageInformation.SetData(idMileage);
        }
        // A previous page exists whenever this page does not start at slot 0.
        needPrevRankingCell = mileageRank.first > 0;
        needNextRankingCell = mileageRank.more;
        slot = mileageRank.first;
        firstIndex = needPrevRankingCell ? 1 : 0;
        count = mileageRank.ranks.Count;
        if (needPrevRankingCell)
        { count++; }
        if (needNextRankingCell)
        { count++; }

        // friendDic.
        friendDic.Clear();
        // Duplicate friend ids are skipped and the first is kept. Every rank's user must be in
        // this map, because MakeCell and SelectUser index it directly and would throw otherwise.
        foreach (var friend in mileageRank.friends) {
            if (friendDic.ContainsKey(friend.uidFriend)) {
                continue;
            }
            friendDic.Add(friend.uidFriend, friend);
        }
    }

    protected override void ShowAnimation(System.Action endOfShowAnimation, System.Action endedShowAnimationEvent) {
        // The table is filled and scrolled only after the base show animation has finished.
        base.ShowAnimation(endOfShowAnimation, () => {
            rankingTableView.Reload(false, true);
            rankingTableView.SetContentOffset(GetTableViewOffset(), true);
            userNameRollingViewGroup.StartAnimation(true);
        });
    }

    private int GetTableViewOffset() {
        var MyUID = LSHandler.Inst.user.uidUser;
        // FindIndex gives -1 if the player is not on the page. With a previous row that becomes 0,
        // and in both cases the clamp returns 0.
        int index = LSHandler.Inst.mileageRank.ranks.FindIndex(rank => rank.user == MyUID);
        if (this.needPrevRankingCell)
        { index++; }
        // Leaves two rows above the player's row. For example, ranks[5] with a previous row is row
        // 6, which gives 4.
        return Mathf.Max(index - 2, 0);
    }

    //--------------------------------------------------------------------------------------------

    private void TouchBackButton(UIButton button) {
        SceneManager.Inst.BackSceneAsync(1, true);
    }

    private void TouchHonorRankingButton(UIButton button) {
        ReloadRank(0, true);
    }

    private void TouchMyRankingButton(UIButton button) {
        ReloadRank(-1, true);
    }

    private void TouchPrevRankingButton(UIButton button) {
        // Steps back one page, clamped at 0. Slot 9 gives 0, and slot 5 also gives 0 rather than
        // -4.
        ReloadRank(Mathf.Max(slot - cellCountPerPage, 0), true);
    }

    private void TouchNextRankingButton(UIButton button) {
        // There is no upper bound here. The next row only exists when mileageRank.more was true.
        ReloadRank(slot + cellCountPerPage, true);
    }

    //--------------------------------------------------------------------------------------------

    private GameObject MakeCell(UITableView tableView, int index) {
        bool isPrevRankingCell = needPrevRankingCell && index == 0;
        bool isNextRankingCell = needNextRankingCell && index == count - 1;

        var cellObject = null as GameObject;

        if (isPrevRankingCell) {
            // Each row kind is requested under its own pool key, and a fresh instance is made from
            // its own prefab when none is returned.
            cellObject = tableView.GetCellObjectInReusedPool("PrevRankingCell");
            if (cellObject == null) {
                cellObject = Instantiate(prevMoreRankingCellPrefab) as GameObject;
            }
            cellObject.GetComponent<UITableViewMoreRankingCell>().SetData(TouchPrevRankingButton);
        }
        else if (isNextRankingCell) {
            cellObject = tableView.GetCellObjectInReusedPool("NextRankingCell");
            if (cellObject == null) {
                cellObject = Instantiate(nextMoreRankingCellPrefab) as GameObject;
            }
            cellObject.GetComponent<UITableViewMoreRankingCell>().SetData(TouchNextRankingButton);
        }
        else {
            cellObject = tableView.GetCellObjectInReusedPool("RankingCell");
            if (cellObject == null) {
                cellObject = Instantiate(rankingCellPrefab) as GameObject;
            }
            // The row index minus firstIndex gives the rank index. For example, row 3 with a
            // previous row shows ranks[2].
            var rank = LSHandler.Inst.mileageRank.ranks[index - firstIndex];
            var rankingCell = cellObject.GetComponent<UITableViewRankingCell>();
            rankingCell.SetData(rank, friendDic[rank.user]);
        }

        // Every cell made here is registered with the rolling name group, "more" rows included.
        userNameRollingViewGroup.Add(cellObject);

        return cellObject;
    }

    private int CountOfCell(UITableView tableView) {
        return count;
    }

    private void SelectCell(UITableView tableView, int index, UITableViewCell cell) {
        bool isPrevRankingCell = needPrevRankingCell && index == 0;
        bool isNextRankingCell = needNextRankingCell && index == count - 1;
        if (isPrevRankingCell || isNextRankingCell) {
            return;
        }

        // "More" rows are ignored because their own buttons handle touches. Other rows shift down
        // by one when a previous row exists.
        SelectUser(needPrevRankingCell ? index - 1 : index);
    }

    private float HeightCell(UITableView tableView, int index) {
        bool isPrevRankingCell = needPrevRankingCell && index == 0;
        bool isNextRankingCell = needNextRankingCell && index == count - 1;
        // "More" rows are 60 high and rank rows are 140.
        return (isPrevRankingCell || isNextRankingCell) ? 60f : 140;
    }

    //--------------------------------------------------------------------------------------------

    private void ReloadRank(int slot, bool isInitPosition) {
        SceneManager.Inst.ShowLoadingView(0.3f);
        // On success the shared mileageRank holds the new page, and UpdateData rebuilds the counts
        // and the friend map before the reload.
        LSHandler.Inst.doMileageRank(slot, cellCountPerPage, doMileageRankResult => {
            SceneManager.Inst.HideLoadingView();
            if (doMileageRankResult == null) {
                UpdateData();
                rankingTableView.Reload(false, isInitPosition);
                if (slot == -1) {
                    rankingTableView.SetContentOffset(GetTableViewOffset(), true);
                }
            }
            else {
                string errorMessage = null;
                // The two known codes get localized texts, the second formatted with the player's
                // name. Any other string is shown as it is, and confirming any error leaves via
                // BackSceneAsync(3, true).
                if ((string)doMileageRankResult == "MILEAGE_RANK_EMPTY") {
                    errorMessage = DatatableManager.GetUIText(UIText.RANKING_ALERT_EMPTY_RANK);
                }
                else if ((string)doMileageRankResult == "MILEAGE_EMPTY") {
                    errorMessage = string.Format(DatatableManager.GetUIText(UIText.RANKING_ALERT_EMPTY_MYRANK), LSHandler.Inst.user.sName);
                }
                else {
                    errorMessage = (string)doMileageRankResult;
                }

                SSAlertView.ShowConfirmAlertView(errorMessage, alertView => {
                    SceneManager.Inst.BackSceneAsync(3, true);
                });
            }
        });
    }

    private void SelectUser(int index) {
        userInformation.ShowFriendInformation(friendDic[LSHandler.Inst.mileageRank.ranks[index].user], UserInformation.ClubType.Default);
        // While the info view is open, back hides it instead of leaving the scene.
        // HideUserInformationView restores the default.
        SceneManager.Inst.SetBackButtonDelegate(HideUserInformationView);
    }

    private void HideUserInformationView() {
        userInformation.Hide(true);
        SceneManager.Inst.SetDefaultBackbuttonDelegate();
    }
}
