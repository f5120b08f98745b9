/*
 * Routes a tap on a mission slot to the screen its mission links to, chosen by casting
 * mission.linkType to MissionLinkType; values with no case do nothing. Several targets first queue
 * a parent scene with LoadSceneAsync_Fake and then load the real target with LoadSceneAsync, in
 * that order. Targets that need an id check it against the data tables or the user's progress, and
 * show an alert when it isn't available. Ids for the target scene travel through
 * LSUIHandler.Inst.dicSceneData under the scene's name.
 */
using UnityEngine;
using static _Datatable;

public class MissionLinkAction
{
    public static void LinkAction(LSHandler.Mission mission)
    {
        if(null == mission)
        {
            return;
        }

        // For the id-taking cases, linkValue is read as a lesson sub list id, a servant id, an
        // item id or a spot id.
        switch ((MissionLinkType)mission.linkType)
        {
            case MissionLinkType.GoLesson:
                GoLesson();
                break;
            case MissionLinkType.GoFondForest:
                GoFondForest();
                break;
            case MissionLinkType.GoExplore:
                GoExplore();
                break;
            case MissionLinkType.GoFusion:
                GoFusion();
                break;
            case MissionLinkType.GoSkillUP:
                GoSkillUP();
                break;
            case MissionLinkType.GoSellServant:
                GoSellServant();
                break;
            case MissionLinkType.GoChangeServant:
                GoChangeServant();
                break;
            case MissionLinkType.GoSelectPlayLesson:
                GoSelectPlayLesson(mission.linkValue);
                break;
            case MissionLinkType.GoDailyLesson:
                GoDailyLesson();
                break;
            case MissionLinkType.GoRewardServantLesson:
                GoRewardServantLesson(mission.linkValue);
                break;
            case MissionLinkType.GoRewardItemLesson:
                GoRewardItemLesson(mission.linkValue);
                break;
            case MissionLinkType.GoSelectExplore:
                GoSelectExplore(mission.linkValue);
                break;
        }
    }

    private static void GoLesson()
    {
        SceneManager.Inst.LoadSceneAsync("Lesson");
    }

    private static void GoFondForest()
    {
        SceneManager.Inst.LoadSceneAsync("FondForest");
    }

    private static void GoExplore()
    {
        SceneManager.Inst.LoadSceneAsync("MapSpots");
    }

    private static void GoFusion()
    {
        // Dorm is queued first, then the target scene is loaded.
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

    /// <summary>
    /// Plays the lesson sub list directly, but only when the data manager reports it available.
    /// </summary>
    private static void GoSelectPlayLesson(int idLessonSub)
    {
        if (DatatableManager.IsAvailableLessionSubList(idLessonSub))
        {
            GoPlayLesson(idLessonSub);
        }
        else
        {
            SSAlertView.ShowConfirmAlertView(UIText.MISSION_NOT_ENOUGH_LESSON, null);
        }
    }

    private static void GoDailyLesson()
    {
        // The lesson picked for the current day of the week opens its lesson selection, provided
        // it is available.
        var idLesson = DatatableManager.GetDayOfWeekLessonID();

        if (DatatableManager.IsAvailableLessonType(idLesson))
        {
            GoSelectLesson(idLesson);
        }
        else
        {
            SSAlertView.ShowConfirmAlertView(UIText.MISSION_NOT_ENOUGH_LESSON, null);
        }
    }

    /// <summary>
    /// Finds a playable lesson sub list that rewards the given servant. Candidate lessons are
    /// gathered in order: magic, craft, the day-of-week lesson, then every available lesson type by
    /// descending id that is not already listed. Their available sub lists are scanned in that
    /// order, and the first match is played.
    /// </summary>
    private static void GoRewardServantLesson(int idServant)
    {
        var listIDLesson = new System.Collections.Generic.List<int>();

        listIDLesson.AddRange(DatatableManager.GetLessonIDByCategory(LessonCategory.MagicLesson));
        listIDLesson.AddRange(DatatableManager.GetLessonIDByCategory(LessonCategory.CraftLesson));
        listIDLesson.Add(DatatableManager.GetDayOfWeekLessonID());

        var listLessons = DatatableManager.GetAvailableLessonType();

        // The reversed comparison sorts descending: ids 3, 7, 5 become 7, 5, 3.
        System.Array.Sort(listLessons, delegate(LessonType eventLessons1, LessonType eventLessons2)
        {
            return eventLessons2.ID.CompareTo(eventLessons1.ID);
        });

        foreach(var lesson in listLessons)
        {
            // Lesson types already taken from the category lists are not added again.
            if (listIDLesson.IndexOf(lesson.ID) < 0)
            {
                listIDLesson.Add(lesson.ID);
            }
        }

        var listLessonSubLists = new System.Collections.Generic.List<LessonSubList>();

        for (int i = 0; i < listIDLesson.Count; i++)
        {
            listLessonSubLists.AddRange(DatatableManager.GetAvailableLessonSubList(listIDLesson[i]));
        }

        for (int i = 0; i < listLessonSubLists.Count; i++)
        {
            if (listLessonSubLists[i].RWD_Servant_Info().IndexOf(idServant) >= 0)
            {
                GoSelectPlayLesson(listLessonSubLists[i].ID);
                return;
            }
        }

        // Reached only when no candidate sub list rewards the servant.
        SSAlertView.ShowConfirmAlertView(UIText.MISSION_NOT_ENOUGH_LESSON, null);
    }

    /// <summary>
    /// Same search as GoRewardServantLesson, but for item rewards and with craft lessons ahead of
    /// magic lessons.
    /// </summary>
    private static void GoRewardItemLesson(int idItem)
    {
        var listIDLesson = new System.Collections.Generic.List<int>();

        listIDLesson.AddRange(DatatableManager.GetLessonIDByCategory(LessonCategory.CraftLesson));
        listIDLesson.AddRange(DatatableManager.GetLessonIDByCategory(LessonCategory.MagicLesson));
        listIDLesson.Add(DatatableManager.GetDayOfWeekLessonID());

        var listLessons = DatatableManager.GetAvailableLessonType();

        System.Array.Sort(listLessons, delegate(LessonType eventLessons1, LessonType eventLessons2)
        {
            return eventLessons2.ID.CompareTo(eventLessons1.ID);
        });

        foreach (var lesson in listLessons)
        {
            if (listIDLesson.IndexOf(lesson.ID) < 0)
            {
                listIDLesson.Add(lesson.ID);
            }
        }

        var listLessonSubLists = new System.Collections.Generic.List<LessonSubList>();

        for (int i = 0; i < listIDLesson.Count; i++)
        {
            listLessonSubLists.AddRange(DatatableManager.GetAvailableLessonSubList(listIDLesson[i]));
        }

        for (int i = 0; i < listLessonSubLists.Count; i++)
        {
            if (listLessonSubLists[i].RWD_Item_Info().IndexOf(idItem) >= 0)
            {
                GoSelectPlayLesson(listLessonSubLists[i].ID);
                return;
            }
        }

        SSAlertView.ShowConfirmAlertView(UIText.MISSION_NOT_ENOUGH_LESSON, null);
    }

    private static void GoSelectExplore(int idSpot)
    {
        // The spot must exist and must not exceed the user's reached spot id: with user.idSpot 12,
        // spot 10 passes and spot 15 alerts.
        if(Datatable.Inst.dtSpot.ContainsKey(idSpot) == true && LSHandler.Inst.user.idSpot >= idSpot)
        {
            // Opens the list of spots for the zone that contains the spot.
            GoSpotList(DatatableManager.GetZoneIDBySpot(idSpot));
        }
        else
        {
            SSAlertView.ShowConfirmAlertView(UIText.MISSION_NOT_ENOUGH_EXPLORE, null);
        }
    }

    private static void GoPlayLesson(int idLessonSubList)
    {
        // The sub list's parent lesson id is needed for the Lesson scene data.
        int idLesson = DatatableManager.GetLessonID(idLessonSubList);

        // Each key is removed before Add, so an id left by an earlier visit never collides with
        // the new one.
        LSUIHandler.Inst.dicSceneData.Remove("Lesson");
        LSUIHandler.Inst.dicSceneData.Add("Lesson", (long)idLesson);
        LSUIHandler.Inst.dicSceneData.Remove("PlayLesson");
        LSUIHandler.Inst.dicSceneData.Add("PlayLesson", (long)idLessonSubList);

        SceneManager.Inst.LoadSceneAsync_Fake("Lesson");   // 최상위(Lesson) 씬 넣어주고
        SceneManager.Inst.LoadSceneAsync_Fake("SelectLesson");    // Select 씬 넣어주고
        SceneManager.Inst.LoadSceneAsync("PlayLesson");  // Play 씬 마지막에 실행
    }

    private static void GoSelectLesson(int idLesson)
    {
        // Only the lesson id is set; no PlayLesson entry is written here.
        LSUIHandler.Inst.dicSceneData.Remove("Lesson");
        LSUIHandler.Inst.dicSceneData.Add("Lesson", (long)idLesson);

        SceneManager.Inst.LoadSceneAsync_Fake("Lesson");   // 최상위(Lesson) 씬 넣어주고
        SceneManager.Inst.LoadSceneAsync("SelectLesson");    // Select 씬 마지막에 실행
    }

    private static void GoSpotList(int idZone)
    {
        // The zone id goes into the ListSpots entry.
        LSUIHandler.Inst.dicSceneData.Remove("ListSpots");
        LSUIHandler.Inst.dicSceneData.Add("ListSpots", (long)idZone);

        SceneManager.Inst.LoadSceneAsync_Fake("MapSpots"); // 최상위(MapSpots) 씬 넣어주고
        SceneManager.Inst.LoadSceneAsync("ListSpots"); // List 씬 끝에 넣어주자
    }
}
