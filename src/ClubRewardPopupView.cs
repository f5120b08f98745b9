/*
 * One popup is reused in three modes: the reward items of a single club rank (Show), all club
 * ranks with the current one highlighted (ShowRankItemALL), and the bonus reward list
 * (BonusRewardShow). Each mode sets its labels and thumbnail, refills idList and points the table
 * view's count and cell delegates at its own pair. It then calls Init, which activates the popup,
 * resizes the background, table, scrollbar backing and confirm button to the row count, and
 * reloads before the show animation plays. Hide plays the hide animation and then calls
 * endOfItemPopupViewAnimationDelegate. The thumbnail root, center labels and description label are
 * optional, so every write to them is null-checked.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ClubRewardPopupView : MonoBehaviour {
    public delegate void EndOfItemPopupViewAnimationDelegateMethod();

    [SerializeField]
    private UIView mainView;
    [SerializeField]
    private GameObject m_ThumbnailRoot;
    [SerializeField]
    private UIImageView thumbnailImage;
    [SerializeField]
    private UILabel titleLabel;
    [SerializeField]
    private UILabel m_TitleLabelCenter;
    [SerializeField]
    private UILabel m_DescLabel;
    [SerializeField]
    private UILabel m_DescLabelCenter;
    [SerializeField]
    private UISlicedImageView backgroundImageView;
    [SerializeField]
    private UISlicedImageView tableViewBackgroundImageView;
    [SerializeField]
    private UISlicedImageView tableViewScrollBarBackgroundImageView;
    [SerializeField]
    private UITableView itemTableView;
    [SerializeField]
    private UIButton confirmButton;
    [SerializeField]
    private UIMaskView bottomMaskView;
    [SerializeField]
    private UnityEngine.GameObject itemTableViewCellPrefab;
    /// <summary>
    /// Called once the hide animation finishes; when null, nothing is called.
    /// </summary>
    public EndOfItemPopupViewAnimationDelegateMethod endOfItemPopupViewAnimationDelegate;
    /// <summary>
    /// Shared by all modes and replaced on each show. It holds reward item IDs in Show, rank IDs in
    /// ShowRankItemALL and bonus list IDs in BonusRewardShow.
    /// </summary>
    private List<int> idList;
    private List<LSHandler.Reward> _rewardList;

    GameObject m_ClubRankRewardCellPrefab;     // 전체 보기에서 사용할 셀프리팹 

    /// <summary>
    /// Background height when maxCellCount rows are shown; Init shrinks it by one cell height per
    /// missing row.
    /// </summary>
    [SerializeField]
    float originalBackgroundHeight = 720;
    [SerializeField]
    int maxCellCount = 4;

    int m_CurRankIndex = -1;		// 현재 랭크 인덱스 (전체보기에서 사용)


    /// <summary>
    /// True only when this object and all its parents are active.
    /// </summary>
    public bool isShow {
        get { return gameObject.activeInHierarchy; }
    }



    public void Show(int idClubRank) {
        // An ID missing from dtClubRankInformation returns without showing. The ID is then also
        // read from dtClubRank, so it must exist in both tables.
        if (!Datatable.Inst.dtClubRankInformation.ContainsKey(idClubRank)) {
            return;
        }
        if (m_ThumbnailRoot != null) {
            m_ThumbnailRoot.SetActive(true);
        }
       
        if (m_TitleLabelCenter != null) {
            m_TitleLabelCenter.text = string.Empty;
        }
        if (m_DescLabelCenter != null) {
            m_DescLabelCenter.text = string.Empty;
        }


        _Datatable.ClubRank clubRank = Datatable.Inst.dtClubRank[idClubRank];
        thumbnailImage.SetTk2dImage(clubRank.ThumbImage);
        titleLabel.text = string.Format(DatatableManager.GetUIText(UIText.CLUB_RANKREWARD_REWARDS_POPUP_TITLE), clubRank.RankGrade);
        //표시할 값이 없을 수 있기 때문에 체크 
        if (m_DescLabel != null) {
            m_DescLabel.text = DatatableManager.GetUIText(UIText.CLUB_BONUSREWARD_LIST);
        }

        // Copies the datatable entry into a new list, so later changes to idList leave the table
        // untouched.
        idList = new List<int>(Datatable.Inst.dtClubRankInformation[idClubRank]);

        itemTableView.countOfCellDelegate = CountOfCell;
        itemTableView.makeCellDelegate = MakeCell;

        Init();
        AnimationEffect.PopupShowAnimation(mainView);
    }

    /// <summary>
    /// Builds the same ascending-by-ID rank list as the scene logic. The cell prefab comes from the
    /// caller because this view keeps no rank-cell prefab of its own.
    /// </summary>
    public void ShowRankItemALL( int clubPoint, GameObject _ClubRankRewardCellPrefab) {
        titleLabel.text= string.Empty;
        if (m_DescLabel != null)
        {
            m_DescLabel.text = string.Empty;
        }

        if (m_TitleLabelCenter != null) {
            m_TitleLabelCenter.text = DatatableManager.GetUIText(UIText.CLUB_RANK_REWARD);
        }
        if(m_DescLabelCenter!=null)
        {
            m_DescLabelCenter.text = DatatableManager.GetUIText(UIText.CLUB_RANK_REWARD_DESC);
        }
        idList = new List<int>();
        m_ClubRankRewardCellPrefab = _ClubRankRewardCellPrefab;
        if (m_ThumbnailRoot != null) {
            m_ThumbnailRoot.SetActive(false);
        }


        // 원래의 idList는 clubPoint에 따른 Reward Sort이기 때문에 여기서 사용할 수 없다. 
        int dt_id = 0;
        SortedList<int, int> sortedClubRankList = new SortedList<int, int>();
        foreach (_Datatable.ClubRank clubRank in Datatable.Inst.dtClubRank.Values)
        {
            sortedClubRankList.Add(clubRank.ID, clubRank.RankRange_Min);
            if (clubRank.RankRange_Min <= clubPoint && clubRank.RankRange_Max >= clubPoint)
            {
                dt_id = clubRank.ID;
            }
        }

        foreach (int id in sortedClubRankList.Keys)
        {
            idList.Add(id);
        }
        // -1 when no rank range contains clubPoint, so no row is highlighted.
        m_CurRankIndex = sortedClubRankList.IndexOfKey(dt_id);

        itemTableView.makeCellDelegate = MakeCell_RankAll;
        itemTableView.countOfCellDelegate = CountOfCell_RankAll;

        Init();
        AnimationEffect.PopupShowAnimation(mainView);
    }

    private int CountOfCell_RankAll(UITableView tableView) {
        return idList.Count;
    }

    private GameObject MakeCell_RankAll(UITableView tableView, int index) {
        _Datatable.ClubRank tempClubRank = Datatable.Inst.dtClubRank[idList[index]];

        // Uses its own pool key, and unlike the scene's MakeCell it does not give the cell a popup
        // view to open.
        GameObject cellObject = tableView.GetCellObjectInReusedPool("ClubRankRewardCell2");

        if (cellObject == null) {
            cellObject = Instantiate(m_ClubRankRewardCellPrefab) as GameObject;
        }
        UITableViewClubRankRewardCell cell = cellObject.GetComponent<UITableViewClubRankRewardCell>();
        cell.SetData(tempClubRank, m_CurRankIndex == index);

        return cellObject;
    }


    public void BonusRewardShow() {

        titleLabel.text = DatatableManager.GetUIText(UIText.CLUB_BONUSREWARD_TITLE);
        if (m_DescLabel != null) {
            m_DescLabel.text = DatatableManager.GetUIText(UIText.CLUB_BONUSREWARD_LIST);
        }
        if (m_TitleLabelCenter != null) {
            m_TitleLabelCenter.text = string.Empty;
        }       
        if (m_DescLabelCenter != null) {
            m_DescLabelCenter.text = string.Empty;
        }

        if (m_ThumbnailRoot != null) {
            m_ThumbnailRoot.SetActive(true);
        }
        thumbnailImage.SetTk2dImage("guild_bonus");

        List<_Datatable.ClubCircleRwdList> tempbonusRwdLists = new List<_Datatable.ClubCircleRwdList>();

        idList = new List<int>();

        // Type 0 is for users with a guild. Without one, the type is 1 if the first student
        // council reward was already received and 2 if not. Only entries of that type are listed,
        // in dictionary enumeration order.
        int BonusRWDType = 0;
        bool student = TutorialManager.Inst.IsAlreadyRecivedStudentCouncilFirstReward();
        if (!LSHandler.Inst.user.IsHaveGuild)
        {
            if (student)
            {
                BonusRWDType = 1;
            }
            else
            {
                BonusRWDType = 2;
            }
        }

        foreach (KeyValuePair<int, _Datatable.ClubCircleRwdList> kv in Datatable.Inst.dtClubCircleRwdList) {
            if (kv.Value.BonusRWDType == BonusRWDType) {
                idList.Add(kv.Value.ID);
            }
        }
        itemTableView.countOfCellDelegate = BonusCountOfCell;
        itemTableView.makeCellDelegate = BonusMakeCell;

        Init();
        AnimationEffect.PopupShowAnimation(mainView);
    }

    private int BonusCountOfCell(UITableView tableView) {
        return idList.Count;
    }

    private GameObject BonusMakeCell(UITableView tableView, int index) {
        GameObject cellObject = tableView.GetCellObjectInReusedPool("UITableViewItemPopupCell");
        if (cellObject == null) {
            cellObject = Instantiate(itemTableViewCellPrefab) as GameObject;
        }

        cellObject.GetComponent<UITableViewItemPopupCell>().SetClubBonusReward(idList[index]);

        return cellObject;
    }

    public void Hide() {
        // A Hide during a running show or hide animation is ignored, so repeated taps don't
        // restart the animation.
        if(mainView.isAnimationPlaying) {
            return;
        }
        AnimationEffect.PopupHideAnimation(mainView, delegate () {
            if(endOfItemPopupViewAnimationDelegate != null) {
                endOfItemPopupViewAnimationDelegate();
            }
        });
    }

    private void TouchConfirmButton(UIButton button) {
        Hide();
    }

    /// <summary>
    /// Layout example: maxCellCount 4, 2 IDs, heightOfCell 100. The background becomes 720-200=520,
    /// the table 202, the scrollbar backing 174, and the backing is hidden because 2 &lt;= 4. The
    /// table sits at its backing's y minus the backing height, and the confirm button sits 20 units
    /// plus its own height below that.
    /// </summary>
    private void Init() {
        gameObject.SetActive(true);

        int targetCount = Math.Min(maxCellCount, idList.Count);

        // 최대 표시 개수에 따라 tableview 스크롤바 배경 show/hide
        if (idList.Count <= maxCellCount) {
            tableViewScrollBarBackgroundImageView.gameObject.SetActive(false);
        }
        else {
            tableViewScrollBarBackgroundImageView.gameObject.SetActive(true);
        }
        backgroundImageView.height = originalBackgroundHeight - (maxCellCount - targetCount) * itemTableView.heightOfCell;
        itemTableView.height = itemTableView.heightOfCell * targetCount + 2;
        tableViewBackgroundImageView.height = itemTableView.height;
        tableViewScrollBarBackgroundImageView.height = itemTableView.height - 28;
        itemTableView.transform.localPosition = new Vector3(itemTableView.transform.localPosition.x, tableViewBackgroundImageView.transform.localPosition.y - tableViewBackgroundImageView.height, itemTableView.transform.localPosition.z);
        confirmButton.transform.localPosition = new Vector3(confirmButton.transform.localPosition.x, itemTableView.transform.localPosition.y - confirmButton.height - 20, confirmButton.transform.localPosition.z);
        // The bottom mask height follows the table's new y, plus 6.
        bottomMaskView.height = itemTableView.transform.localPosition.y + 6;

        // Reload runs only after the layout, so rows are built against the new table size.
        itemTableView.Reload(false);
    }

    private int CountOfCell(UITableView tableView) {
        return idList.Count;
    }

    /// <summary>
    /// Cells in this mode show the reward items of the chosen rank by item ID.
    /// </summary>
    private GameObject MakeCell(UITableView tableView, int index) {
        GameObject cellObject = tableView.GetCellObjectInReusedPool("UITableViewItemPopupCell");
        if (cellObject == null) {
            cellObject = Instantiate(itemTableViewCellPrefab) as GameObject;
        }

        cellObject.GetComponent<UITableViewItemPopupCell>().SetClubRankReward(idList[index]);

        return cellObject;
    }
}
