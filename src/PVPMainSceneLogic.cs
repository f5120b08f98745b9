/*
 * Drives the PvP home scene and the static navigation into the lobby and ranking scenes. On scene
 * init it plays the home music. When the first-visit flag is missing or zero, it asks the player
 * to confirm, requests the reward, groups the returned rewards by pack index into a static
 * dictionary, then shows each pack in turn. The navigation helpers show a loading view, call the
 * server handler, hide the view in the callback, and load a scene only when the error value is
 * null.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class PVPMainSceneLogic : LSSceneLogicSingle<PVPMainSceneLogic>
{
    public List<Button> m_Buttons;

    public static Dictionary<int, List<LSHandler.Reward>> m_PackRewards = new Dictionary<int, List<LSHandler.Reward>>();

    const string pvpEnterRewardKey = "alterSidian_reward_0";

    protected override void SceneInit()
    {
        SoundManager.Inst.PlayBGM(SoundBGM.PVP_HOME, true);

        base.SceneInit();

        // A missing flag and a stored value of 0 both trigger the reward; any other value skips
        // it.
        if (LSHandler.Inst.flags.ContainsKey(pvpEnterRewardKey))
        {
            if (LSHandler.Inst.flags[pvpEnterRewardKey].iValue == 0)
            {
                GetEnterPvpReward();
            }
        }
        else
        {
            GetEnterPvpReward();
        }
    }

    public void GetEnterPvpReward()
    {
        // m_PackRewards is static and outlives the scene, so it is emptied before regrouping.
        m_PackRewards.Clear();
        SSAlertView.ShowConfirmAlertView(UIText.DARKLUSSID_FIRST_VISITE, (alerview) =>
        {
            SceneManager.Inst.ShowLoadingView(0.3f);
            LSHandler.Inst.doAlterSidianReward(0, (callback) =>
            {
                SceneManager.Inst.HideLoadingView();
                // A null callback value means success; any other value is an error key turned into
                // alert text.
                if (callback == null)
                {
                    List<LSHandler.Reward> filteredRewards = LSHandler.Inst.rewards;
                    string key = pvpEnterRewardKey;
                    for (int i = 0; i < filteredRewards.Count; ++i)
                    {
                        if (filteredRewards[i].category.StartsWith(key))
                        {
                            // The category suffix after the key is split on '_', and the second
                            // piece is the pack index: "alterSidian_reward_0_3" leaves "_3", which
                            // splits into "" and "3", giving index 3. int.Parse throws if that
                            // piece is not a number.
                            string[] sp = filteredRewards[i].category.Substring(key.Length).Split('_');
                            int index = int.Parse(sp[1]);

                            // Rewards sharing an index are collected in one list, created on first
                            // use.
                            List<LSHandler.Reward> rewards = null;

                            if (m_PackRewards.ContainsKey(index))
                            {
                                rewards = m_PackRewards[index];
                            }
                            else
                            {
                                rewards = new List<LSHandler.Reward>();

                                m_PackRewards.Add(index, rewards);
                            }

                            rewards.Add(filteredRewards[i]);
                        }
                    }
                    StartCoroutine(DarkBravatiaFirstVisitRewardRoutine());
                }
                else
                {
                    SSAlertView.ShowConfirmAlertView(DatatableManager.GetServerErrorText((string)callback), null);
                }
            });
        });
    }

    IEnumerator DarkBravatiaFirstVisitRewardRoutine()
    {
        GameExtend.RemoveEmptyReward(m_PackRewards);

        bool wait = true;

        if (m_PackRewards.Count > 0)
        {
            List<List<LSHandler.Reward>> items = new List<List<LSHandler.Reward>>();
            // The packs are copied into a list so they can be removed one at a time as each screen
            // closes.
            items.AddRange(m_PackRewards.Values);

            while (items.Count > 0)
            {
                wait = true;

                // The close callback removes the shown pack and clears wait. The loop below yields
                // each frame until then, so the packs appear strictly one after another.
                DarkBravatiaRewardScreen.mThis.Show(items[0], () =>
                {
                    items.RemoveAt(0);
                    wait = false;
                });
                while (wait)
                {
                    yield return null;
                }
            }
        }
    }

    public static void MoveToHome()
    {
        SceneManager.Inst.ShowLoadingView(0.3f);
        LSHandler.Inst.doGetSeason((error) =>
        {
            SceneManager.Inst.HideLoadingView();
            if (error == null)
            {
                // The scene changes only when the season request succeeds; on error the player
                // stays on the current scene and the error is logged.
                SceneManager.Inst.LoadSceneAsync("PVPMain");
            }
            else
            {
                Debug.LogError(error);
            }
        });
    }

    public static void MoveToLobby()
    {
        // Without any AlterSidian the lobby is not entered, and a message popup is shown instead.
        if (LSHandler.m_MyPVPData.m_AlterSidians.Count > 0)
        {
            // Shared by both branches, so showing the bars and loading the lobby happen after the
            // optional enemy refresh.
            System.Action LoadLobbyCB = () =>
            {
                TopBar.Inst.ShowAnimation(true, 0.3f);
                BottomBar.Inst.ShowAnimation(true, 0.3f);
                SceneManager.Inst.LoadSceneAsync("BattleLobby");
            };

            SceneManager.Inst.ShowLoadingView(0.3f);
            LSHandler.Inst.doGetSeason((error) =>
            {
                SceneManager.Inst.HideLoadingView();
                if (error == null)
                {
                    LSHandler.Flag refreshFirst;
                    // A first entry is detected by the absence of the refresh flag.
                    bool isFirst = !LSHandler.Inst.flags.TryGetValue(PVPFlagTypes.alterSidian_refresh_first.ToText(), out refreshFirst);
                    bool isRefreshTime = false;

                    if (isFirst || isRefreshTime)
                    {
                        // The refresh type is First when the flag is missing and Season otherwise.
                        LSHandler.EnemyRefreshType refreshFlag;
                        if (isFirst)
                        {
                            refreshFlag = LSHandler.EnemyRefreshType.First;
                        }
                        else
                        {
                            refreshFlag = LSHandler.EnemyRefreshType.Season;
                        }
                        SceneManager.Inst.ShowLoadingView(0.3f);
                        LSHandler.Inst.doEnemyRefresh(refreshFlag, (result) =>
                        {
                            SceneManager.Inst.HideLoadingView();
                            if (result == null)
                            {
                                LoadLobbyCB();
                            }
                            else
                            {
                                Debug.LogError(result);
                            }
                        });
                    }
                    else
                    {
                        LoadLobbyCB();
                    }
                }
                else
                {
                    Debug.LogError(error);
                }
            });
        }
        else
        {
            // 알터시디안 없다는 메시지 팝업.
            string text = SUtil.Format(DatatableManager.GetUIText(UIText.PVP_NO_HAVE_ALTERSIDIAN));
            string okText = DatatableManager.GetUIText(UIText.ALERT_OK);

            PVPConfirmWindow.Show(text, okText, null);
        }
    }

    public static void MoveToRaking(System.Action<bool> resultCB)
    {
        System.Action<LSHandler.PVPRankData> myRank = (rank) =>
        {
            PVPRankingSceneLogic.m_MyRank = rank;
        };
        System.Action<LSHandler.PVPRankData> QueryRanks = (rank) =>
        {
            PVPRankingSceneLogic.m_RankListData = rank;
        };

        // Subscribed only while the first request runs, so rank data delivered through OnRankList
        // in that window goes to m_MyRank. The callback unsubscribes it.
        LSHandler.Inst.OnRankList += myRank;

        // 1. 내 랭킹 쿼리페어.
        LSHandler.Inst.doPVPRankList(-1, 1, (result) =>
        {
            LSHandler.Inst.OnRankList -= myRank;
            // The empty-rank error is not fatal: the player's own rank is cleared and the first
            // page is still fetched.
            if (result == null || (string)result == "ALTERSIDIANRP_RANK_EMPTY")
            {
                if (result != null)
                {
                    PVPRankingSceneLogic.m_MyRank = null;
                }
                LSHandler.Inst.OnRankList += QueryRanks;
                // Requests the first page, starting at index 0, of ListViewItemCount rows (6).
                // CurrentStartIndex is reset to 0 so paging in the ranking scene starts there.
                LSHandler.Inst.doPVPRankList(0, PVPRankingSceneLogic.ListViewItemCount, (result2) =>
                {
                    LSHandler.Inst.OnRankList -= QueryRanks;
                    if (result2 == null)
                    {
                        PVPRankingSceneLogic.CurrentStartIndex = 0;

                        TopBar.Inst.ShowAnimation(true, 0.3f);
                        BottomBar.Inst.ShowAnimation(true, 0.3f);
                        SceneManager.Inst.LoadSceneAsync("PVPRanking");
                    }
                    else
                    {
                        Debug.LogError(result2);
                    }
                    // resultCB receives true only when both requests succeeded.
                    resultCB(result2 == null);
                });
            }
            else
            {
                Debug.LogError(result);

                resultCB(false);
            }
        });
    }

    public void Click_BattleLobby()
    {
        MoveToLobby();
    }
    
    public void Click_BattleSummon()
    {
        SceneManager.Inst.LoadSceneAsync("DarkBravatiaSummon");
    }

    public void Click_BattleAlterSidianList()
    {
        SceneManager.Inst.LoadSceneAsync("AlterSidianList");
    }

    public void Click_AlterSidianClassList()
    {
        SceneManager.Inst.LoadSceneAsync("AlterSidianClassList");
    }

    public void Click_Ranking()
    {
        MoveToRaking((result) =>
        {

        });
    }

    public static void SetRemainRewardText(STText text_)
    {
        LSHandler.Flag flag;
        LSHandler.Inst.flags.TryGetValue(PVPFlagTypes.alterSidian_battle_max.ToText(), out flag);

        // For example, a DailyMax of 5 and a stored count of 2 show 3 of 5. A missing flag, or a
        // count at or above the max, shows the no-reward text.
        if (flag != null && PvPSetting.Inst.PvPWinRwd_DailyMax > flag.iValue)
        {
            text_.text = SUtil.Format(DatatableManager.GetUIText(UIText.PVP_REMAIN_PVP_BATTLE_REWARD_TEXT), PvPSetting.Inst.PvPWinRwd_DailyMax - flag.iValue, PvPSetting.Inst.PvPWinRwd_DailyMax);
        }
        else
        {
            text_.text = DatatableManager.GetUIText(UIText.PVP_BATTLE_REWARD_NOT_EXIST);
        }
    }
}
