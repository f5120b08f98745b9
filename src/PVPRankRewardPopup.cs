/*
 * Shows a popup that lists every PvP rank reward row. It also highlights the reward bracket that
 * the player's rank falls into and the bracket directly above it. Start builds the item pools and
 * fills the full list. Show stores the rank, and RewardButtonActiveCheck reuses it to choose
 * between the claim button and the received mark. Claiming runs a coroutine that waits for the
 * server callback and groups pack rewards by the number in their category. It then shows each
 * group in turn and finally refreshes the button state.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;


// 랭크 보상 팝업
public class PVPRankRewardPopup : MonoSingle<PVPRankRewardPopup>
{
    [SerializeField]
    private STText m_MyRankText;

    [SerializeField]
    private PVPRankRewardListItem m_MyRewardListItem;

    [SerializeField]
    private PVPRankRewardListItem m_NextRewardListItem;

    [SerializeField]
    private STButton m_MyRewardGetButton;

    [SerializeField]
    private GameObject m_GetMark;

    [SerializeField]
    private STText m_MyBackText;

    // Next 랭크는 받을 수 없음.
    [SerializeField]
    private STText m_NextBackText;

    [SerializeField]
    private Transform m_RewardsPivot;

    private TweenUIAnimator m_Ani;

    /// <summary>
    /// Set by Show and read again by RewardButtonActiveCheck, so the claim state always reflects
    /// the rank from the most recent Show call.
    /// </summary>
    private int m_MyRank; // 내 현재 랭크.

    protected override void Awake()
    {
        base.Awake();
        m_Ani = GetComponent<TweenUIAnimator>();
    }

    void Start()
    {
        // pool 생성
        MonoPoolObject.BuildPool<RankRewardPackItem>(10);
        MonoPoolObject.BuildPool<PVPRankRewardListItem>(10);
        // Runs after the BuildPool calls because BuildRankReward takes its list items from the
        // PVPRankRewardListItem pool.
        BuildRankReward();
    }

    public void BuildRankReward()
    {
        List<_Datatable.PvPRankRwd> _rankRwdList = new List<_Datatable.PvPRankRwd>(Datatable.Inst.dtPvPRankRwd.Values);

        // Orders rows by ascending ID so the list does not depend on the dictionary's enumeration
        // order.
        _rankRwdList.Sort((_Datatable.PvPRankRwd left, _Datatable.PvPRankRwd right) => {

            if (left.ID < right.ID) return -1;
            else if (left.ID > right.ID) return 1;
            return 0;

        });

        for (int i = 0; i < _rankRwdList.Count; i++)
        {
            PVPRankRewardListItem _item = MonoPoolObject.Get<PVPRankRewardListItem>();
            _item.Init(_rankRwdList[i]);

            m_RewardsPivot.AddChild(_item);
        }

    }

    // rank 내 rank 보상을 찾는다
    private _Datatable.PvPRankRwd FindMyReward(int rank)
    {

        // Returns the first row, in dictionary order, whose range contains rank. For example, a
        // row with RankRangeHigh 11 and RankRangeLow 20 matches ranks 11 through 20. If no row
        // covers the rank, including rank 0 when no range contains it, the result is null.
        foreach (var itr in Datatable.Inst.dtPvPRankRwd)
        {
            // RankRangeHigh <= rank <= RankRangeLow
            if (itr.Value.RankRangeHigh <= rank && rank <= itr.Value.RankRangeLow)
            {
                return itr.Value;
            }
        }
        return null;
    }
    
    public void Show(int rank)
    {
        m_MyRank = rank;

        // 내 현재 랭크가 0 이면 랭크 문구 숨김
        if (rank != 0)
        {
            m_MyRankText.text = SUtil.Text(rank);
        }
        else
        {
            m_MyBackText.text = string.Empty;
        }

        m_MyRewardGetButton.gameObject.SetActive(false);

        _Datatable.PvPRankRwd _myRankReward = FindMyReward(rank);

        _Datatable.PvPRankRwd _nextRankReward = null;

        if (_myRankReward != null)
        {
            // rank 상위 보상
            int _nextId = _myRankReward.ID - 1;
            Datatable.Inst.dtPvPRankRwd.TryGetValue(_nextId, out _nextRankReward);
        }
        m_MyRewardListItem.gameObject.SetActive(_myRankReward != null);
        m_NextRewardListItem.gameObject.SetActive(_nextRankReward != null);



        // 내 랭크 보상
        if (_myRankReward != null)
        {
            // Uses the m_MyRank value assigned at the top of Show, so it must run after that
            // assignment.
            RewardButtonActiveCheck();
            m_MyRewardListItem.Init(_myRankReward);

            
        }
        else
        {
            m_MyBackText.text = string.Empty;
        }

        // Next 랭크는 받을 수 없다
        if (_nextRankReward != null)
        {
            m_NextRewardListItem.Init(_nextRankReward);
        }
        else
        {
            m_NextBackText.text = string.Empty;
        }

        m_Ani.Show(null);
    }

    public void Hide()
    {
        m_Ani.Hide(null);
    }

    public void OnClick_Close()
    {
        Hide();
    }

    public void RewardButtonActiveCheck()
    {
        _Datatable.PvPRankRwd _myRankReward = FindMyReward(m_MyRank);

        // 보상을 받을 수 있는 Pvp Preseason 기간에만 보상을 확인함.
        if (_myRankReward != null)
        {
            // The claim state is looked up only when the server's day of week equals the
            // configured PvP_PreSeason_Reward value. On any other day, both the button and the
            // mark are hidden.
            int _DayOfWeek = LSHandler.Inst.serverDayOfWeek;

            if (PvPSetting.Inst.PvP_PreSeason_Reward == _DayOfWeek)
            {
                LSHandler.AlterSidianRP _Rp = null;
                // The entry for m_PVPSeasonID - 1 decides what is shown: iReward 0 shows the claim
                // button, and any other value shows the received mark instead.
                if (LSHandler.Inst.m_AlterSidianRP.TryGetValue(LSHandler.Inst.m_PVPSeasonID - 1, out _Rp))
                {
                    m_MyRewardGetButton.gameObject.SetActive(_Rp.iReward == 0);
                    m_GetMark.SetActive(_Rp.iReward != 0);
                    return;
                }
            }
        }

        m_MyRewardGetButton.gameObject.SetActive(false);
        m_GetMark.SetActive(false);
       
    }

    IEnumerator GetRewardRoutine(Action _endCB)
    {
        // 다시 받아오기
        BattlePVPLogic.m_PackRewards.Clear();

        LSHandler.Inst.rewards.Clear();
        bool wait = true;

        // The callback sets wait to false, and the loop below yields one frame at a time until
        // that happens.
        LSHandler.Inst.doRankReward(delegate (object error) {
            
            if (error == null)
            {
                List<LSHandler.Reward> _rewards = LSHandler.Inst.rewards;
                string _text = "alterSidianPackUse";
                
                for (int i = 0; i < _rewards.Count; i++)
                {
                    if (_rewards[i].category.StartsWith(_text))
                    {
                        // A category such as "alterSidianPackUse_3" splits on the underscore, and
                        // its second part becomes group key 3. Rewards that share a key are
                        // appended to the same list.
                        string[] _str = _rewards[i].category.Split('_');
                        int _index = int.Parse(_str[1]);

                        List<LSHandler.Reward> _rewardList = null;
                        if (BattlePVPLogic.m_PackRewards.ContainsKey(_index))
                        {
                            _rewardList = BattlePVPLogic.m_PackRewards[_index];
                        }
                        else
                        {
                            _rewardList = new List<LSHandler.Reward>();
                            BattlePVPLogic.m_PackRewards.Add(_index, _rewardList);
                        }
                        _rewardList.Add(_rewards[i]);

                    }
                }
                
                // 0 가 있을 경우 제거
                GameExtend.RemoveEmptyReward(BattlePVPLogic.m_PackRewards);
            }
            else
            {
                _endCB();
                Debug.LogError(error);
            }
            wait = false;
        });
        while (wait)
        {
            yield return null;
        }

        if (BattlePVPLogic.m_PackRewards.Count > 0)
        {
            List<List<LSHandler.Reward>> _packRewardValues = new List<List<LSHandler.Reward>>();
            _packRewardValues.AddRange(BattlePVPLogic.m_PackRewards.Values);

            // Groups are shown one at a time. Each screen's close callback removes the head group
            // and releases the wait, so the next group opens only after the previous one closes.
            while (_packRewardValues.Count > 0)
            {
                wait = true;

                DarkBravatiaRewardScreen.mThis.Show(_packRewardValues[0], () => {

                    _packRewardValues.RemoveAt(0);
                    wait = false;
                }, null);

                while (wait)
                {
                    yield return null;
                }
            }
            
        }
        // Re-evaluates the button and mark against the stored reward state before _endCB
        // re-enables the button.
        RewardButtonActiveCheck();
        _endCB();
        
        yield break;
    }

    public void OnClick_GetReward()
    {
        // Disabled to block repeated taps while the request runs; the end callback passed below
        // turns it back on.
        m_MyRewardGetButton.interactable = false;

        StartCoroutine(GetRewardRoutine(delegate () {
            m_MyRewardGetButton.interactable = true;
        }));
    }
}
