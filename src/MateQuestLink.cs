/*
 * Turns a mate quest's link type and value into scene navigation. LinkAction casts the number to
 * MateQuestLinkType and hands off to one private Go method. Most of these just load a scene; some
 * first name a parent scene through LoadSceneAsync_Fake and then load the target. The
 * reward-lesson links search boss feeds, the feed list and the available lessons for a match, and
 * show an alert when nothing matches. Methods that open a specific lesson or spot write its id
 * into LSUIHandler.Inst.dicSceneData, under the target scene's name, before loading.
 */
using AL;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// All members are static and the class keeps no fields of its own.
/// </summary>
public class MateQuestLink : MonoBehaviour
{
    /// <summary>
    /// linkType is the raw table value. Values with no case here, such as None (-1), do nothing.
    /// linkValue is read by only four links, as a lesson sub-list id, a servant id, an item id or a
    /// spot id.
    /// </summary>
    public static void LinkAction(int linkType, int linkValue)
    {
        switch ((MateQuestLinkType)linkType) {
            case MateQuestLinkType.GoLesson:
                GoLesson();
                break;
            case MateQuestLinkType.GoFondForest:
                GoFondForest();
                break;
            case MateQuestLinkType.GoExplore:
                GoExplore();
                break;
            case MateQuestLinkType.GoFusion:
                GoFusion();
                break;
            case MateQuestLinkType.GoSkillUP:
                GoSkillUP();
                break;
            case MateQuestLinkType.GoSellServant:
                GoSellServant();
                break;
            case MateQuestLinkType.GoChangeServant:
                GoChangeServant();
                break;
            case MateQuestLinkType.GoSelectPlayLesson:
                GoSelectPlayLesson(linkValue);
                break;
            case MateQuestLinkType.GoDailyLesson:
                GoDailyLesson();
                break;
            case MateQuestLinkType.GoRewardServantLesson:
                GoRewardServantLesson(linkValue);
                break;
            case MateQuestLinkType.GoRewardItemLesson:
                GoRewardItemLesson(linkValue);
                break;
            case MateQuestLinkType.GoSelectExplore:
                GoSelectExplore(linkValue);
                break;
            case MateQuestLinkType.GoElection:
                GoElection();
                break;
            case MateQuestLinkType.GoFeed:
                GoFeed();
                break;
            case MateQuestLinkType.GoAltar:
                GoAltar();
                break;
        }
    }

    private static void GoAltar()
    {
        SceneManager.Inst.LoadSceneAsync("Altar");
    }

    private static void GoLesson()
    {
        SceneManager.Inst.LoadSceneAsync("Lesson");
    }

    private static void GoFondForest() {
        SceneManager.Inst.LoadSceneAsync("FondForest");
    }

    private static void GoExplore() {
        SceneManager.Inst.LoadSceneAsync("MapSpots");
    }

    private static void GoFusion()
    {
        // Dorm is passed to LoadSceneAsync_Fake before the real load of FusionServantsSelect. The
        // other two-call methods below use the same pairing of a parent scene and a target scene.
        SceneManager.Inst.LoadSceneAsync_Fake("Dorm");
        SceneManager.Inst.LoadSceneAsync("FusionServantsSelect");
    }

    private static void GoSkillUP()
    {
        SceneManager.Inst.LoadSceneAsync_Fake("Dorm");
        SceneManager.Inst.LoadSceneAsync("SkillUPSelect");
    }

    private static void GoSellServant()
    {
        SceneManager.Inst.LoadSceneAsync_Fake("Dorm");
        SceneManager.Inst.LoadSceneAsync("SellServants");
    }

    private static void GoChangeServant()
    {
        SceneManager.Inst.LoadSceneAsync_Fake("Dorm");
        SceneManager.Inst.LoadSceneAsync("ServantChange");
    }

    private static void GoElection()
    {
        SceneManager.Inst.LoadSceneAsync_Fake("Library");
        SceneManager.Inst.LoadSceneAsync("Election");
    }

    private static void GoRaidBoss()
    {
        SceneManager.Inst.LoadSceneAsync_Fake("ClubMenu");
        SceneManager.Inst.LoadSceneAsync("ClubRaidBoss");
    }

    private static void GoFeed()
    {
        SceneManager.Inst.LoadSceneAsync("Feed");
    }

    private static void GoSelectPlayLesson(int idLessonSub)
    {
        // The sub-list is checked for availability before it is opened. The reward searches below
        // also end here, so their pick is checked a second time.
        if(DatatableManager.IsAvailableLessionSubList(idLessonSub))
        {
            GoPlayLesson(idLessonSub);
        }
        else
        { 
            SSAlertView.ShowConfirmAlertView(UIText.MISSION_NOT_ENOUGH_LESSON);
        }          
    }

    private static void GoDailyLesson()
    {
        // Opens the current weekday's lesson at its selection screen rather than at a specific
        // sub-lesson, and only if that lesson type is available.
        int idLesson = DatatableManager.GetDayOfWeekLessonID();
        if (DatatableManager.IsAvailableLessonType(idLesson))
        {
            GoSelectLesson(idLesson);
        }
        else
        {
            SSAlertView.ShowConfirmAlertView(UIText.MISSION_NOT_ENOUGH_LESSON);
        }
    }

    private static string GetSData(string key, LSHandler.Feed feed)
    {
        // sData holds JSON. It is decoded to a dictionary and the key's value is returned as text,
        // so an iCount of zero compares as "0".
        return (AL.Util.JsonDecode(feed.sData) as System.Collections.IDictionary)[key].ToString();
    }

    /// <summary>
    /// Looks for where idServant can be met, in this order: an active boss raid against it
    /// (ClubRaidBoss), a battle in the regular feed (Feed), then a lesson sub-list that rewards it
    /// (PlayLesson). The first match navigates and returns; with no match, the not-enough-lesson
    /// alert is shown.
    /// </summary>
    private static void GoRewardServantLesson(int idServant)
    {
        List<LSHandler.Feed> ls = new List<LSHandler.Feed>();
        List<LSHandler.Feed> feeds = LSUIHandler.Inst.feedData.GetBossFeedList();
        foreach(LSHandler.Feed feed in feeds)
        {
            // Boss feeds are sorted by a substring of their raw sData, and ended or expired feeds
            // are skipped.
            if (feed.sData.IndexOf("raid") != -1)//raid
            {
                if (feed.iState == (int)ServerFeedState.End || feed.isExpired) continue;
                if (GetSData("iCount", feed) == "0")
                {
                    ls.Add(feed);
                }
                else
                {
                    ls.Add(feed);
                }
            }
            if(feed.sData.IndexOf("members") != -1)
            {
                if (feed.iState == (int)ServerFeedState.End || feed.isExpired) continue;
                // With an iCount of "0", a members feed is kept only once its remaining time falls
                // within RaidBattleExpireSec minus RaidBattleBroadcastDelaySec. For example, an
                // expire of 3600 and a delay of 600 give 3000, so a feed with 3500 seconds left is
                // skipped and one with 2900 is kept.
                if (GetSData("iCount", feed) == "0")
                {
                    long returnTime = feed.iExpire;//보스 레이드가 종료되는 시간
                    long remainSecond = (long)Mathf.Max(0, (float)(returnTime - LSHandler.Inst.serverTime));
                    // iExpire and serverTime are in milliseconds, so the clamped difference is
                    // converted to seconds here.
                    remainSecond /= 1000L;
                    if (remainSecond <= GameSetting.Inst.RaidBattleExpireSec - GameSetting.Inst.RaidBattleBroadcastDelaySec)
                    {
                        ls.Add(feed);
                    }
                }
                else
                {
                    ls.Add(feed);
                }
            }
        }
        for (int i = 0; i < ls.Count; i++)
        {
            int type = ls[i].idFeed;
            if (type == (int)ServerFeedType.Battle)
            {
                // Battle feeds are read as FeedBattle so the enemy servant id can be compared.
                int idEnemy = (ls[i] as LSHandler.FeedBattle).idEnemyServant;
                if (idEnemy == idServant)
                {
                    GoRaidBoss();
                    return;
                }
            }
        }
        //피드 목록 확인
        feeds = LSUIHandler.Inst.feedData.GetFeedList(0);
        // An empty feed list gives nothing to search, and control falls through to the lesson
        // search.
        if (feeds.Count < 1)
        {
        }
        else
        {
            for (int i = 0; i < feeds.Count; i++)
            {
                int type = feeds[i].idFeed;
                if (type == (int)ServerFeedType.Battle)
                {
                    int idEnemy = (feeds[i] as LSHandler.FeedBattle).idEnemyServant;
                    if (idEnemy == idServant)
                    {
                        GoFeed();
                        return;
                    }
                }
            }            
        }

        //레슨
        List<int> ids = new List<int>();     
        // Candidate lessons are collected as magic, then craft, then today's lesson, then any
        // other available lesson types by descending ID. IndexOf keeps each ID only once. This
        // order decides which sub-list wins when several reward the same servant.
        ids.AddRange(DatatableManager.GetLessonIDByCategory(LessonCategory.MagicLesson));
        ids.AddRange(DatatableManager.GetLessonIDByCategory(LessonCategory.CraftLesson));
        ids.Add(DatatableManager.GetDayOfWeekLessonID());
        _Datatable.LessonType[] ary = DatatableManager.GetAvailableLessonType();
        // Comparing the second item to the first reverses the usual order, so IDs 3, 9, 5 become
        // 9, 5, 3.
        Array.Sort(ary, (_Datatable.LessonType eventLessons1, _Datatable.LessonType eventLessons2) => { return eventLessons2.ID.CompareTo(eventLessons1.ID); });
        foreach (_Datatable.LessonType info in ary)
        {
            if(ids.IndexOf(info.ID) < 0)
            {
                ids.Add(info.ID);
            }
        }
        List<_Datatable.LessonSubList> subs = new List<_Datatable.LessonSubList>();      
        for (int i = 0; i < ids.Count; i++)
        {
            subs.AddRange(DatatableManager.GetAvailableLessonSubList(ids[i]));
        }
        for(int i = 0; i < subs.Count; i++)
        {
            // The first available sub-list whose servant reward info contains idServant is opened
            // through GoSelectPlayLesson.
            if(subs[i].RWD_Servant_Info().IndexOf(idServant) >= 0)
            {
                GoSelectPlayLesson(subs[i].ID);
                return;
            }          
        }
        SSAlertView.ShowConfirmAlertView(UIText.MISSION_NOT_ENOUGH_LESSON);
    }

    /// <summary>
    /// Runs the same search as the servant case but over item rewards, with craft lessons listed
    /// before magic lessons, so a craft sub-list wins a tie. No feed search is done here.
    /// </summary>
    private static void GoRewardItemLesson(int idItem)
    {

        //레슨
        List<int> ids = new List<int>();
        ids.AddRange(DatatableManager.GetLessonIDByCategory(LessonCategory.CraftLesson));
        ids.AddRange(DatatableManager.GetLessonIDByCategory(LessonCategory.MagicLesson));
        ids.Add(DatatableManager.GetDayOfWeekLessonID());
        _Datatable.LessonType[] ary = DatatableManager.GetAvailableLessonType();
        Array.Sort(ary, (_Datatable.LessonType eventLessons1, _Datatable.LessonType eventLessons2) => { return eventLessons2.ID.CompareTo(eventLessons1.ID); });
        foreach (_Datatable.LessonType info in ary)
        {
            if (ids.IndexOf(info.ID) < 0)
            {
                ids.Add(info.ID);
            }
        }
        List<_Datatable.LessonSubList> subs = new List<_Datatable.LessonSubList>();
        for (int i = 0; i < ids.Count; i++)
        {
            subs.AddRange(DatatableManager.GetAvailableLessonSubList(ids[i]));
        }
        for (int i = 0; i < subs.Count; i++)
        {
            if(subs[i].RWD_Item_Info().IndexOf(idItem) >=0)
            {
                GoSelectPlayLesson(subs[i].ID);
                return;
            }         
        }
        SSAlertView.ShowConfirmAlertView(UIText.MISSION_NOT_ENOUGH_LESSON);
    }

    private static void GoSelectExplore(int idSpot)
    {
        // The spot must exist in the table and the user's idSpot must be at least the requested
        // one. For example, with user.idSpot 15, spot 12 opens its zone's list and spot 20 shows
        // the explore alert.
        if (Datatable.Inst.dtSpot.ContainsKey(idSpot)
                                        && LSHandler.Inst.user.idSpot >= idSpot)
        {
            int idZone = DatatableManager.GetZoneIDBySpot(idSpot);
            GoSpotList(idZone);
        }
        else
        {
            SSAlertView.ShowConfirmAlertView(UIText.MISSION_NOT_ENOUGH_EXPLORE);
        }
    }

    private static void GoPlayLesson(int idLessonSubList)
    {
        // The parent lesson id and the sub-list id are both stored as long in dicSceneData.
        int idLesson = DatatableManager.GetLessonID(idLessonSubList);
        // Each key is removed before Add, so an old value from an earlier visit never meets the
        // new one under the same key.
        LSUIHandler.Inst.dicSceneData.Remove("Lesson");
        LSUIHandler.Inst.dicSceneData.Add("Lesson", (long)idLesson);
        LSUIHandler.Inst.dicSceneData.Remove("PlayLesson");
        LSUIHandler.Inst.dicSceneData.Add("PlayLesson", (long)idLessonSubList);
        // Lesson and SelectLesson go through LoadSceneAsync_Fake, in that order, before the real
        // load of PlayLesson.
        SceneManager.Inst.LoadSceneAsync_Fake("Lesson");
        SceneManager.Inst.LoadSceneAsync_Fake("SelectLesson");
        SceneManager.Inst.LoadSceneAsync("PlayLesson");    
    }

    private static void GoSelectLesson(int idLesson)
    {
        // Stores only the lesson id, then loads SelectLesson with Lesson named before it.
        LSUIHandler.Inst.dicSceneData.Remove("Lesson");
        LSUIHandler.Inst.dicSceneData.Add("Lesson", (long)idLesson);
        SceneManager.Inst.LoadSceneAsync_Fake("Lesson");
        SceneManager.Inst.LoadSceneAsync("SelectLesson");
    }

    private static void GoSpotList(int idZone)
    {
        // The zone id, not the spot id, is stored under ListSpots.
        LSUIHandler.Inst.dicSceneData.Remove("ListSpots");
        LSUIHandler.Inst.dicSceneData.Add("ListSpots", (long)idZone);
        SceneManager.Inst.LoadSceneAsync_Fake("MapSpots");
        SceneManager.Inst.LoadSceneAsync("ListSpots");
    }
}
