/*
 * Builds a monthly attendance board: CustomInit places the "Days" reward rows by day number,
 * derives the month from the user's login key, fills one slot per day and marks the slot for the
 * current attendance count. Months of 31 days use 29 regular slots plus two small slots for days
 * 30 and 31. Show runs CustomInit before the popup animation, and the confirm button hides the
 * popup, then calls the stored delegate once.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class DailyRewardDaysPopupView : MonoBehaviour
{
    [SerializeField]
    private DailyRewardDaysSlot[] slots;
    [SerializeField]
    private DailyRewardDaysSlot[] smallSlots;

    [SerializeField]
    private GameObject smallSlotsObject;

    [SerializeField]
    private GameObject[] emptyImages;

    [SerializeField]
    private UILabel titleLabel;
    [SerializeField]
    private UILabel daysLabel;
    [SerializeField]
    private UIImageView stampEffectImage;
    [SerializeField]
    private UILabel seqDaysLabel;

    private DailyRewardDaysSlot curSlot;

    private System.Action _hideDelegate;

    public void Show(System.Action hideDelegate)
    {
        _hideDelegate = hideDelegate;

        CustomInit();

        AnimationEffect.PopupShowAnimation(GetComponent<UIView>(), () => {

        });
    }

    private void CustomInit()
    {
        // Each Days row goes to index Value - 1; List.Insert throws unless that index is at most
        // the current count, so rows must arrive in an order that allows this, such as ascending
        // day numbers.
        List<_Datatable.DailyReward> dailyRewardDataTemp = new List<_Datatable.DailyReward>(31);
        foreach (_Datatable.DailyReward data in Datatable.Inst.dtDailyReward)
        {
            if (data.Type == "Days")
            {
                dailyRewardDataTemp.Insert(data.Value - 1, data);
            }
        }

        // The login key is read as a day count from 1970-01-01; only its year and month are used.
        DateTime dt = new DateTime(1970, 1, 1) + TimeSpan.FromDays((double)LSHandler.Inst.user.iLoginKey);
        int daysInMonth = DateTime.DaysInMonth(dt.Year, dt.Month);

        LSUIHandler.DailyReward daysReward = LSUIHandler.Inst.daysReward;
        int iLoginDays = LSHandler.Inst.user.iLoginDays;

        titleLabel.text = string.Format(DatatableManager.GetUIText(UIText.DAILYREWARD_DAYS_TITLE), dt.Month);
        daysLabel.text = string.Format(DatatableManager.GetUIText(UIText.DAILYREWARD_ATTENDANCEDAYS), dt.Month, iLoginDays);

        bool isLeapYear = daysInMonth == 31;

        // Regular slots: 29 in a 31-day month, otherwise the month length capped at 30, and never
        // more than slots.Length; a 28-day month gives 28 and hides the rest.
        int slotsCount = Math.Min(slots.Length, Math.Min(daysInMonth, isLeapYear ? 29 : 30));

        for (int i = 0; i < slotsCount; i++)
        {
            // daysReward.days is passed as the slot's threshold, so slots for earlier days show
            // their stamp immediately.
            slots[i].SetData(i + 1, daysReward.days, dailyRewardDataTemp[i]);
        }

        for (int i = slotsCount; i < slots.Length; i++)
        {
            slots[i].gameObject.SetActive(false);
        }

        if (isLeapYear == true)
        {
            smallSlotsObject.SetActive(true);

            // Days 30 and 31 of a 31-day month take reward rows 29 and 30.
            smallSlots[0].SetData(30, daysReward.days, dailyRewardDataTemp[29]);
            smallSlots[1].SetData(31, daysReward.days, dailyRewardDataTemp[30]);
        }
        else
        {
            smallSlotsObject.SetActive(false);
        }

        // The first image appears for months under 29 days and the second for months under 30,
        // e.g. both for a 28-day month.
        emptyImages[0].SetActive(daysInMonth < 29);
        emptyImages[1].SetActive(daysInMonth < 30);

        // In a 31-day month, attendance 30 maps to small slot 0 and 31 to small slot 1; otherwise
        // attendance n maps to regular slot n - 1, so iLoginDays must be at least 1.
        if (iLoginDays >= 30 && isLeapYear == true)
        {
            curSlot = smallSlots[iLoginDays - 30];
        }
        else
        {
            curSlot = slots[iLoginDays - 1];
        }

        // A pending reward gets the stamp animated after 0.5 seconds; otherwise the stamp is shown
        // at once. DailyRewardSeqPopupView clears this flag when it closes.
        if (LSUIHandler.Inst.isExistDailyReward == true)
        {
            Invoke("StartStampEffect", 0.5f);
        }
        else
        {
            curSlot.ShowStampImage();
        }

        seqDaysLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat(UIText.DAILYREWARD_SEQ_DAYS, LSHandler.Inst.user.iLoginSeq.ToString());
    }

    private void TouchConfirmButton(UIButton button)
    {
        AnimationEffect.PopupHideAnimation(GetComponent<UIView>(), () => {

            if (_hideDelegate != null)
            {
                _hideDelegate();
            }

            _hideDelegate = null;
        });
    }

    /// <summary>
    /// Parameterless overload so Invoke can call it by name.
    /// </summary>
    private void StartStampEffect()
    {
        StartStampEffect(curSlot);
    }

    /// <summary>
    /// The effect image starts on the stamp at scale 2.3 and shrinks to the stamp's scale in 0.2
    /// seconds; then the real stamp appears while the effect grows to 2.0 and fades out over 0.375
    /// seconds before being hidden.
    /// </summary>
    private void StartStampEffect(DailyRewardDaysSlot slot)
    {
        stampEffectImage.gameObject.SetActive(true);

        Transform stampTransform = slot.GetStampImageTransform();
        Vector3 originalScale = stampTransform.localScale;
        stampEffectImage.transform.position = stampTransform.position;
        stampEffectImage.transform.localScale = new Vector3(2.3f, 2.3f, 1.0f);

        stampEffectImage.ChangeScaleAnimation(0.2f, originalScale.x, originalScale.y, UIView.AnimationCurveOption.Linear, () => {

            slot.ShowStampImage();

            stampEffectImage.ChangeScaleAnimation(0.375f, 2.0f, 2.0f, UIView.AnimationCurveOption.Linear);
            stampEffectImage.ChangeAlphaAnimation(0.375f, 0.0f, UIView.AnimationCurveOption.Linear, () => {

                stampEffectImage.gameObject.SetActive(false);
            });
        });
    }
}
