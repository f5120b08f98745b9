/*
 * Pops up a label that shows either an incentive count or a UTC clock. Both show methods stop
 * running animations, activate the object, set a fixed x position and start a scale animation.
 * ShowUtcTime starts UtctimeSet repeating every second. ShowIncentive and Hide cancel it so the
 * clock stops overwriting the label. Hide scales the view and deactivates it when the animation
 * completes.
 */
using System;
using UnityEngine;

public class TopIncentiveView : MonoBehaviour
{
    [SerializeField]
    private UIView thisView;

    [SerializeField]
    private UILabel IncentiveLabel;

    string utcTimeString = string.Empty;

    public void ShowIncentive(string uiText)
    {
        Vector3 theScale = thisView.transform.localScale;
        // The first scale argument is 0.08 times (1 minus the current x scale). For example, a
        // current scale of 0.5 gives 0.04, and a scale of 1 gives 0.
        var theAddScale = 1f - theScale.x;
        var IncentiveCount = LSHandler.Inst.GetCurrentIncenTiveCount();

        // A count of -1 makes the method return before anything changes, leaving the view and any
        // running clock as they were.
        if (IncentiveCount == -1)
            return;

        CancelInvoke("UtctimeSet");

        IncentiveLabel.text = string.Format("{0}:{1}", uiText, IncentiveCount);

        thisView.StopAllAnimation(true);
        gameObject.SetActive(true);

        thisView.transform.localPosition = new Vector3(130f, thisView.transform.localPosition.y, thisView.transform.localPosition.z);

        var scale = (0.08f * (theAddScale));
        thisView.ChangeScaleAnimation(scale, 1f, 1f, UIView.AnimationCurveOption.EaseOut);
    }


    public void ShowUtcTime()
    {
        Vector3 theScale = thisView.transform.localScale;
        var theAddScale = 1f - theScale.x;

        UtcTimeStater();

        IncentiveLabel.text = utcTimeString;

        thisView.StopAllAnimation(true);
        gameObject.SetActive(true);

        // The clock sits at x 315, while the incentive text sits at x 130.
        thisView.transform.localPosition = new Vector3(315f, thisView.transform.localPosition.y, thisView.transform.localPosition.z);

        var scale = (0.08f * (theAddScale));
        thisView.ChangeScaleAnimation(scale, 1f, 1f, UIView.AnimationCurveOption.EaseOut);
    }

    void UtcTimeStater()
    {
        InvokeRepeating("UtctimeSet", 0f, 1);
    }

    void UtctimeSet()
    {
        var currentDate = LSHandler.Inst.GetServerDateTime();

        // This template gives year.month.day on one line, then the weekday and a zero-padded time;
        // for example, month 3 prints as "03".
        utcTimeString = "{0}.{1:00}.{2:00}\n {3} {4:00}:{5:00}:{6:00} [UTC]";

        string dayOfWeekEnableArrangement = string.Empty;
        // Weekday names come from this fixed English table, not from the current culture.
        switch (currentDate.DayOfWeek)
        {
            case System.DayOfWeek.Monday:
                dayOfWeekEnableArrangement = "Mon";
                break;
            case System.DayOfWeek.Tuesday:
                dayOfWeekEnableArrangement = "Tue";
                break;
            case System.DayOfWeek.Wednesday:
                dayOfWeekEnableArrangement = "Wed";
                break;
            case System.DayOfWeek.Thursday:
                dayOfWeekEnableArrangement = "Thu";
                break;
            case System.DayOfWeek.Friday:
                dayOfWeekEnableArrangement = "Fri";
                break;
            case System.DayOfWeek.Saturday:
                dayOfWeekEnableArrangement = "Sat";
                break;
            case System.DayOfWeek.Sunday:
                dayOfWeekEnableArrangement = "Sun";
                break;

        }



        utcTimeString = LSUIHandler.Inst.StringBuilderAppendFormat(utcTimeString, currentDate.Year, currentDate.Month, currentDate.Day, dayOfWeekEnableArrangement, currentDate.Hour, currentDate.Minute, currentDate.Second);



        // The label is written only while the object is active, though the string is still
        // refreshed every second.
        if (gameObject.activeSelf)
        {
            IncentiveLabel.text = utcTimeString;
        }
    }

    public void Hide()
    {
        Vector3 theScale = thisView.transform.localScale;
        // Unlike the show methods, Hide uses the current x scale itself. For example, a scale of 1
        // gives a first argument of 0.08.
        var theAddScale = theScale.x;

        CancelInvoke("UtctimeSet");

        thisView.StopAllAnimation(true);

        var scale = (0.08f * (theAddScale));
        thisView.ChangeScaleAnimation(scale, 0.2f, 0.2f, UIView.AnimationCurveOption.EaseOut, () =>
        {
            gameObject.SetActive(false);
        });
    }

    public void Move(float distance)
    {
    }
}
