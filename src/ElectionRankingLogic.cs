/*
 * Runs the scene that lists election vote rankings for one servant, ten entries per page, in a
 * UITableView. After the show animation ends, ReloadRank requests page 0 from LSHandler. On
 * success, UpdateData derives the cell count, an optional leading previous-page cell and trailing
 * next-page cell, and a friend lookup from the response. The table delegates MakeCell,
 * CountOfCell, HeightCell and SelectCell all depend on that derived state. Tapping a rank row
 * opens the player's information and redirects the back button until that view is closed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ElectionRankingLogic : LSSceneLogic
{
    /// <summary>
    /// Used both as the page size sent to the server and as the step for the previous-page and
    /// next-page buttons.
    /// </summary>
    public const int cellCountPerPage = 10;

    // 인스펙터 변수
    [SerializeField]
    private UITableView electionRankingTableView;
    [SerializeField]
    private GameObject electionRankingCellPrefab;
    [SerializeField]
    private GameObject prevMoreRankingCellPrefab;
    [SerializeField]
    private GameObject nextMoreRankingCellPrefab;
    [SerializeField]
    private UIImageView servantImageView;
    [SerializeField]
    private UILabel rankLabel;
    [SerializeField]
    private UILabel voteLabel;
    [SerializeField]
    private UserInformation userInformation;
    [SerializeField]
    private UserNameRollingViewGroup userNameRollingViewGroup;

    // 필드
    private bool needPrevRankingCell;
    private bool needNextRankingCell;
    /// <summary>
    /// Stays -1 until CustomInit copies the servant id from the loaded election rank data.
    /// </summary>
    private int idServant = -1;
    private int firstIndex;
    private int count;
    /// <summary>
    /// Holds -1 until the first successful load, which is how ReloadRank tells the first load apart
    /// from later pages. After that it holds the first rank position of the current page.
    /// </summary>
    private int slot = -1;
    private Dictionary<long, LSHandler.Friend> friendDic = new Dictionary<long, LSHandler.Friend>();

    protected override void SceneInit()
    {
        base.SceneInit();
        SceneManager.Inst.SetDefaultBackbuttonDelegate();

        CustomInit();
    }

    protected override void ShowAnimation(Action endOfShowAnimation, Action endedShowAnimationEvent)
    {
        base.ShowAnimation(endOfShowAnimation, () =>
        {
            // The first page is requested only after the show animation finishes, so the loading
            // view does not overlap the transition.
            ReloadRank(0, true);

            userNameRollingViewGroup.StartAnimation(true);
        });
    }


    private void CustomInit()
    {
        // 스프라이트 초기화
        idServant = LSHandler.Inst.electionServantRank.idServant;
        // The battle image is loaded only when the servant id exists in the table, so an unknown
        // id leaves the image view unchanged.
        if (Datatable.Inst.dtServant.ContainsKey(idServant))
            ResourceManager.Inst.LoadTexture(Datatable.Inst.dtServant[idServant].BattleImage, obj => servantImageView.image = obj);
        voteLabel.text = "0";
        rankLabel.text = "0";
        // Both labels read "0" unless the current user appears in the ranks list, in which case
        // they show that entry's rank and vote count.
        if (LSHandler.Inst.electionServantRank.ranks != null)
        {
            LSHandler.ElectionServantRank.Rank findRank = LSHandler.Inst.electionServantRank.ranks.Find(obj => obj.user == LSHandler.Inst.user.uidUser);
            if (findRank != null)
            {
                rankLabel.text = findRank.rank.ToString();
                voteLabel.text = findRank.iVote.ToString();
            }
        }
        /* 플레이어 등수, 총 표수 출력 */

        // 테이블뷰 초기화
        electionRankingTableView.makeCellDelegate = MakeCell;
        electionRankingTableView.countOfCellDelegate = CountOfCell;
        electionRankingTableView.selectCellDelegate = SelectCell;
        electionRankingTableView.heightOfCellDelegate = HeightCell;
    }

    private void UpdateData()
    {
        LSHandler.ElectionServantRank data = LSHandler.Inst.electionServantRank;

        // For example, with first = 10, ten ranks and more = true, both extra cells are needed.
        // count becomes 12 and firstIndex becomes 1, so table rows 1 to 10 show ranks 0 to 9 and
        // row 11 is the next-page cell.
        needPrevRankingCell = data.first > 0;
        needNextRankingCell = data.more;

        slot = data.first;

        firstIndex = needPrevRankingCell ? 1 : 0;
        count = data.ranks.Count;
        if (needPrevRankingCell)
            count++;
        if (needNextRankingCell)
            count++;

        // The friend lookup is rebuilt for each page. A repeated uidFriend keeps its first entry.
        friendDic.Clear();
        foreach (LSHandler.Friend friend in data.friends)
        {
            if (friendDic.ContainsKey(friend.uidFriend))
                continue;
            friendDic.Add(friend.uidFriend, friend);
        }
    }

    private int GetTableViewOffset()
    {
        long uidUser = LSHandler.Inst.user.uidUser;
        // The index comes from the friends list, not the ranks list, and becomes -1 when the user
        // is absent.
        int offset = LSHandler.Inst.electionServantRank.friends.FindIndex(friend => friend.uidFriend == uidUser);
        if (needPrevRankingCell)
            offset += 1;
        // Backing up by two rows keeps a couple of entries above the user. For example, index 5
        // with a previous-page cell gives 6 - 2 = 4. A missing user gives 0.
        return Mathf.Max(offset - 2, 0);
    }

    // 이벤트 핸들러 함수 목록
    private void TouchBackButton(UIButton button)
    {
        SceneManager.Inst.BackSceneAsync(1, true); // 로비로 이동한다.
    }

    private void TouchPrevRankingButton(UIButton button)
    {
        // Clamped at zero, so slot 5 goes back to 0 rather than -5.
        ReloadRank(Mathf.Max(slot - cellCountPerPage, 0), true);
    }

    private void TouchNextRankingButton(UIButton button)
    {
        ReloadRank(slot + cellCountPerPage, true);
    }

    // UITableView Delegate
    private GameObject MakeCell(UITableView tableView, int index)
    {
        bool isPrevRankingCell = needPrevRankingCell && index == 0;
        // The next-page cell is always the last row, at count - 1.
        bool isNextRankingCell = needNextRankingCell && index == count - 1;

        GameObject cell = null;
        if (isPrevRankingCell)
        {
            cell = tableView.GetCellObjectInReusedPool("PrevRankingCell");
            if (cell == null)
            {
                cell = Instantiate<GameObject>(prevMoreRankingCellPrefab);
            }
            cell.GetComponent<UITableViewMoreRankingCell>().SetData(TouchPrevRankingButton, UIText.INIT);
        }
        else if (isNextRankingCell)
        {
            cell = tableView.GetCellObjectInReusedPool("NextRankingCell");
            if (cell == null)
            {
                cell = Instantiate<GameObject>(nextMoreRankingCellPrefab);
            }
            cell.GetComponent<UITableViewMoreRankingCell>().SetData(TouchNextRankingButton, UIText.INIT);
        }
        else
        {
            cell = tableView.GetCellObjectInReusedPool("ElectionRankingCell");
            if (cell == null)
            {
                cell = Instantiate<GameObject>(electionRankingCellPrefab);
            }
            // firstIndex removes the leading previous-page cell from the row index, so the rank
            // list is indexed from zero.
            LSHandler.ElectionServantRank.Rank data = LSHandler.Inst.electionServantRank.ranks[index - firstIndex];
            // SetData runs only when the rank's user has a friend entry, because the cell reads
            // the name, trophy and leader from that entry.
            if (friendDic.ContainsKey(data.user))
            {
                cell.GetComponent<UITableViewElectionRankingCell>().SetData(data, friendDic[data.user]);
            }
        }

        // Every created or reused cell is registered with the rolling-name group.
        userNameRollingViewGroup.Add(cell);

        return cell;
    }

    private int CountOfCell(UITableView tableView)
    {
        return count;
    }

    private void SelectCell(UITableView tableView, int index, UITableViewCell cell)
    {
        if (needPrevRankingCell && index == 0)
            return;
        if (needNextRankingCell && index == count - 1)
            return;
        // The previous-page offset is removed so the index matches the ranks list.
        SelectUser(needPrevRankingCell ? index - 1 : index);
    }

    private float HeightCell(UITableView tableView, int index)
    {
        // && binds tighter than ||, so either navigation cell gets the short height of 60 and
        // every rank row gets 103.
        if (needPrevRankingCell && index == 0 || needNextRankingCell && index == count - 1)
        {
            return 60;
        }
        return 103;
    }

    private void ReloadRank(int slot, bool isInitPosition)
    {
        SceneManager.Inst.ShowLoadingView(0.3f);
        LSHandler.Inst.doElectionServantRank(idServant, slot, cellCountPerPage, (object doElectionRankResult) =>
        {
            SceneManager.Inst.HideLoadingView();

            if (doElectionRankResult == null)
            {
                // Read before UpdateData overwrites the slot field, so it reports whether any page
                // had loaded before this response.
                bool isFirstLoad = this.slot == -1;
                UpdateData();
                electionRankingTableView.Reload(true, isInitPosition);
                if (isFirstLoad)
                    electionRankingTableView.SetContentOffset(GetTableViewOffset(), true);
            }
            else
            {
                // A non-null result is shown as the alert text. The table keeps its previous
                // contents.
                SSAlertView.ShowConfirmAlertView((string)doElectionRankResult, null);
            }
        });
    }

    private void SelectUser(int index)
    {
        userInformation.ShowFriendInformation(friendDic[LSHandler.Inst.electionServantRank.ranks[index].user], UserInformation.ClubType.Default);
        SceneManager.Inst.SetBackButtonDelegate(HideUserInformationView);
    }

    private void HideUserInformationView()
    {
        userInformation.Hide(true);
        SceneManager.Inst.SetDefaultBackbuttonDelegate();
    }
}
