/*
 * Shows a PvP ranking page from static data that MoveToRaking or the paging handlers fill before
 * Init runs. Init sets titles by whether the data belongs to the current season, shows the
 * player's own row, releases all row items under the list root back to the pool, and draws one
 * pooled RankListItem per returned rank. Next and Prev request a page of ListViewItemCount rows at
 * the new offset and, on success, store the offset and call Init again.
 */
using UnityEngine;
using System.Collections.Generic;

public class PVPRankingSceneLogic : LSSceneLogicSingle<PVPRankingSceneLogic>
{
    [SerializeField]
    private STText m_SubTitleText;

    [SerializeField]
    private STButton m_PrevBtn;

    [SerializeField]
    private STButton m_NextBtn;

    [SerializeField]
    private Transform m_ListRoot;

    [SerializeField]
    private RankListItem m_MyInfo;

    [SerializeField]
    private STText m_ListIsEmptyText;

    [SerializeField]
    private STText m_YouMustDoBattleText;

    public const int ListViewItemCount = 6;
    /// <summary>
    /// Stays -1 until a page has loaded; Init shows the empty-list text only when this is 0 or
    /// more.
    /// </summary>
    public static int CurrentStartIndex = -1;

    public static LSHandler.PVPRankData m_MyRank;
    public static LSHandler.PVPRankData m_RankListData;
    
    protected override void SceneInit()
    {
        // Keeps at least six idle rows ready, one page's worth.
        MonoPoolObject.BuildPool<RankListItem>(ListViewItemCount);

        SceneManager.Inst.SetDefaultBackbuttonDelegate();

        Init();

        base.SceneInit();
    }

    public void Init()
    {
        // True when the listed data's season differs from the current season ID, which switches
        // titles and empty texts to their last-week versions.
        bool beforeRankData = m_RankListData.rankInfo.season != LSHandler.Inst.m_PVPSeasonID;

        m_SubTitleText.text = beforeRankData ? DatatableManager.GetUIText(UIText.PVP_LAST_WEEK_RANING_TEXT) : DatatableManager.GetUIText(UIText.PVP_RANGKING_TITLE);

        if (m_MyRank == null)
        {
            m_MyInfo.gameObject.SetActive(false);
            m_YouMustDoBattleText.text = beforeRankData ? DatatableManager.GetUIText(UIText.PVP_YOU_NOT_RANK_TARGET_TEXT) : DatatableManager.GetUIText(UIText.PVP_YOU_MUST_TEXT);
        }
        else
        {
            m_MyInfo.gameObject.SetActive(true);
            // The player's own row is ranks[0] of m_MyRank, joined with the reference data stored
            // under that rank's user.
            m_MyInfo.Init(m_MyRank.rankInfo.ranks[0], m_MyRank.rankRefDatas[m_MyRank.rankInfo.ranks[0].user]);
        }

        List<RankListItem> memList = ListPool<RankListItem>.Get();
        m_ListRoot.GetChildrens<RankListItem>(ref memList);
        for (int i = 0; i < memList.Count; ++i)
        {
            // Releasing every current row first means each Init draws the page from scratch;
            // released rows go back under PoolObjectRoot.
            memList[i].ReleasePoolObject();
        }

        if (m_RankListData.rankInfo.ranks.Count > 0)
        {
            m_ListIsEmptyText.gameObject.SetActive(false);
            // Prev appears past the first page; Next appears only while the server reports more
            // rows.
            m_PrevBtn.gameObject.SetActive(CurrentStartIndex > 0);
            m_NextBtn.gameObject.SetActive(m_RankListData.rankInfo.more);
            for (int i = 0; i < m_RankListData.rankInfo.ranks.Count; ++i)
            {
                var rankItem = MonoPoolObject.Get<RankListItem>();
                m_ListRoot.AddChild(rankItem);
                rankItem.Init(m_RankListData.rankInfo.ranks[i], m_RankListData.rankRefDatas[m_RankListData.rankInfo.ranks[i].user]);
            }
        }
        else
        {
            m_PrevBtn.gameObject.SetActive(false);
            m_NextBtn.gameObject.SetActive(false);
            if (CurrentStartIndex >= 0)
            {
                m_ListIsEmptyText.gameObject.SetActive(true);
                m_ListIsEmptyText.text = beforeRankData ? DatatableManager.GetUIText(UIText.PVP_LASTRANKING_NOT_EXIST) : DatatableManager.GetUIText(UIText.PVP_RANKING_NOT_EXIST);
            }
        }
    }

    #region UICallback

    public void OnClick_NextRank()
    {
        if (m_RankListData != null && m_RankListData.rankInfo.more)
        {
            SceneManager.Inst.ShowLoadingView(0.3f);
            System.Action<LSHandler.PVPRankData> QueryRanks = (rank) =>
            {
                m_RankListData = rank;
            };
            LSHandler.Inst.OnRankList += QueryRanks;
            // The next offset is the current one plus six, so 0 becomes 6 and 6 becomes 12.
            int index = System.Math.Max(0, CurrentStartIndex + PVPRankingSceneLogic.ListViewItemCount);
            LSHandler.Inst.doPVPRankList(index, PVPRankingSceneLogic.ListViewItemCount, (result2) =>
            {
                SceneManager.Inst.HideLoadingView();
                LSHandler.Inst.OnRankList -= QueryRanks;
                if (result2 == null)
                {
                    // CurrentStartIndex is updated and the page redrawn only on success.
                    PVPRankingSceneLogic.CurrentStartIndex = index;
                    Init();
                }
                else
                {
                    Debug.LogError(result2);
                }
            });
        }
    }

    public void OnClick_PrevRank()
    {
        if (m_RankListData != null && PVPRankingSceneLogic.CurrentStartIndex > 0)
        {
            SceneManager.Inst.ShowLoadingView(0.3f);
            System.Action<LSHandler.PVPRankData> QueryRanks = (rank) =>
            {
                m_RankListData = rank;
            };
            LSHandler.Inst.OnRankList += QueryRanks;
            // The previous offset is the current one minus six, clamped at 0: 12 gives 6, and 3
            // gives 0.
            int index = System.Math.Max(0, PVPRankingSceneLogic.CurrentStartIndex - PVPRankingSceneLogic.ListViewItemCount);
            LSHandler.Inst.doPVPRankList(index, PVPRankingSceneLogic.ListViewItemCount, (result2) =>
            {
                SceneManager.Inst.HideLoadingView();
                LSHandler.Inst.OnRankList -= QueryRanks;
                if (result2 == null)
                {
                    PVPRankingSceneLogic.CurrentStartIndex = index;
                    Init();
                }
                else
                {
                    Debug.LogError(result2);
                }
            });
        }
    }

    public void OnClick_Back()
    {
        SceneManager.Inst.BackSceneAsync();
    }

    public void OnClick_RankRwd()
    {
        // 0 is passed when the player has no rank.
        int rank = 0;

        if (m_MyRank != null)
        {
            rank = m_MyRank.rankInfo.ranks[0].rank;
        }

        PVPRankRewardPopup.mThis.Show(rank);
    }

    public void ShowDetailPack(_Datatable.PvPPack pack)
    {
        PackListPopup.mThis.ShowPopup(pack);
    }

    #endregion
}
