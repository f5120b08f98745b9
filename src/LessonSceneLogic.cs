/*
 * Drives the lesson menu scene. SceneInit runs the base setup, installs the default back-button
 * handling and then builds one menu cell for each available lesson type. Touching a cell records
 * its marker under "Lesson" in the shared scene data and loads the SelectLesson scene. Each cell's
 * left-time delegate formats how long an event lesson stays open.
 */
using UnityEngine;
using System.Collections.Generic;
using static _Datatable;

public class LessonSceneLogic : LSSceneLogic
{
    [SerializeField]
    private UIViewContainer viewContainer;

    // ==============================
    // Member
    // ==============================

    /// <summary>
    /// シーン初期化
    /// </summary>
    protected override void SceneInit()
    {
        base.SceneInit();

        SceneManager.Inst.SetDefaultBackbuttonDelegate();

        // このシーン独自の初期化はこちら
        CustomInit();
    }

    // ==============================
    // Callback Method
    // ==============================

    /// <summary>
    /// 戻るボタンおしたとき
    /// </summary>
    private void TouchBackButton(UIButton button)
    {
        SceneManager.Inst.BackSceneAsync(1);
    }

    /// <summary>
    /// レッスンボタンを押した時
    /// </summary>
    private void TouchLessonButton(UIButton button)
    {
        if (TutorialManager.isProgress)
        {
            SSEventChecker.inst.CheckStep(SSEventChecker.Step.Select_TutorialMagicLesson);
        }

        // Removing first lets Add replace any entry left from an earlier visit.
        LSUIHandler.Inst.dicSceneData.Remove("Lesson");
        LSUIHandler.Inst.dicSceneData.Add("Lesson", button.marker);
        SceneManager.Inst.LoadSceneAsync("SelectLesson");
    }

    /// <summary>
    /// 残り時間のテキスト
    /// </summary>
    private string SetLeftTime(UIButton button)
    {
        int lessonIndex = button.marker;

        LSHandler.EventLesson targetEventLesson = LSHandler.Inst.GetAvailableEventLesson(lessonIndex);

        if (null != targetEventLesson)
        {
            // Times are in milliseconds, so dividing by 1000 gives the seconds left.
            long leftTime = (targetEventLesson.finish - LSHandler.Inst.serverTime) / 1000;
            // Only the largest nonzero unit is shown; 90000 seconds, for example, gives 1 day.
            // When days, hours and minutes are all zero, null is returned, as it is for lessons
            // without an active event.
            long days = leftTime / 86400;
            if (days > 0) return LSUIHandler.Inst.StringBuilderAppendFormat(UIText.LESSON_LEFTTIME_DAY, days);
            leftTime %= 86400;
            long hours = leftTime / GameDefine.HOUR_SEC;
            if (hours > 0) return LSUIHandler.Inst.StringBuilderAppendFormat(UIText.LESSON_LEFTTIME_HOUR, hours);
            leftTime %= GameDefine.HOUR_SEC;
            long minutes = leftTime / GameDefine.MIN_SEC;
            if (minutes > 0) return LSUIHandler.Inst.StringBuilderAppendFormat(UIText.LESSON_LEFTTIME_MINUTE, minutes);
        }

        return null;
    }

    // ==============================
    // protected or private Method
    // ==============================

    /// <summary>
    /// このシーン独自の初期化
    /// </summary>
    private void CustomInit()
    {
        List<int> showViewIndices = new List<int>();
        List<UITableViewMenuButtonCell.Data> dataList = new List<UITableViewMenuButtonCell.Data>();

        LessonType[] availableLessons = DatatableManager.GetAvailableLessonType();

        // During the tutorial, four or more lessons are capped to the first three (5 becomes 3);
        // with fewer than four, all of them appear.
        int applyLesson = availableLessons.Length;

        // チュートリアル中
        if (TutorialManager.isProgress)
        {
            if (4 <= availableLessons.Length)
            {
                applyLesson = 3;
            }
        }

        for (int i = 0; i < applyLesson; i++)
        {
            // The event image is the default, replaced for the magic and craft categories.
            string imageName = "menu_event";

            if (availableLessons[i].Category == (int)LessonCategory.MagicLesson)
            {
                imageName = "menu_magic";
            }

            if (availableLessons[i].Category == (int)LessonCategory.CraftLesson)
            {
                imageName = "menu_making";
            }

            dataList.Add(new UITableViewMenuButtonCell.Data(availableLessons[i].ID, availableLessons[i].Name, imageName));
            showViewIndices.Add(i);
        }

        // Shows views 0 to n-1, so view i pairs with dataList[i] in the loop below.
        viewContainer.SetViews(showViewIndices.ToArray());

        for (int i = 0; i < viewContainer.Count; i++)
        {
            UITableViewMenuButtonCell cell = viewContainer.GetShowView(i) as UITableViewMenuButtonCell;
            cell.SetData(dataList[i]);
            cell.SetTouchDelegate(TouchLessonButton);
            cell.SetLeftTimeDelegate(SetLeftTime);
        }

        // The top and bottom bars slide in over 0.3 only when a TutorialManager instance exists.
        if (TutorialManager.Inst)
        {
            TopBar.Inst.ShowAnimation(true, 0.3f);
            BottomBar.Inst.ShowAnimation(true, 0.3f);
        }
    }
}
