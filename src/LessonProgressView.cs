/*
 * Shows a lesson's level and its repeat progress as a gauge and a percentage. Init records the
 * grade, the max level and the current level for the given sub-id and fills the view. After the
 * player's lesson record changes, UpdateView either animates the gauge to the new repeat count or
 * runs the level-up animation. A level-up is a higher grade, or a level above the recorded one. It
 * fills the gauge, then, while the grade still matches, empties it and refreshes the level. When
 * the record's grade differs from this sub-lesson's grade, the view shows the max level and a full
 * gauge of 1 out of 1.
 */
using System;
using UnityEngine;

public class LessonProgressView : MonoBehaviour
{
    [SerializeField] private UIView lessonProgressView;
    [SerializeField] private UIImageLabel currentRankImageLabel;
    [SerializeField] private UIImageLabel maxRankImageLabel;
    [SerializeField] private Gauge progressGauge;
    [SerializeField] private UIImageLabel progressImageLabel;
    [SerializeField] private GameObject rankupEffectObject;

    private int _idLesson;
    private int _idLessonSub;
    private int _lessonGrade;
    private int _lessonMaxLevel;
    private LSHandler.Lesson _lesson;
    /// <summary>
    /// Level shown on the label, which IsLevelUp compares the record against; only RefreshLevel
    /// changes it.
    /// </summary>
    private int _lastLevel;

    private int _percent
    {
        get { return (int)(progressGauge.currentValue * 100 / (float)progressGauge.maxValue); }
    }

    public void Init(int idLessonSub)
    {
        // Starts transparent until Show fades it in.
        lessonProgressView.alpha = 0f;

        _idLessonSub = idLessonSub;
        _idLesson = DatatableManager.GetLessonID(_idLessonSub);
        _lessonGrade = DatatableManager.GetLessonGrade(_idLessonSub);
        _lessonMaxLevel = DatatableManager.GetLessonMaxLevel(_idLessonSub);
        _lesson = LSHandler.Inst.GetLesson(_idLesson);

        RefreshLevel();
        RefreshProgressGauge();
    }

    public void Show()
    {
        lessonProgressView.ChangeAlphaAnimation(0.3f, 1f, UIView.AnimationCurveOption.Linear);
    }

    public void Hide()
    {
        lessonProgressView.ChangeAlphaAnimation(0.3f, 0f, UIView.AnimationCurveOption.Linear);
    }

    public void UpdateView()
    {
        // Does nothing when there is no lesson record.
        if (_lesson == null) return;

        if (IsLevelUp())
        {
            PlayLevelUPAnimation();
        }
        else
        {
            PlayProgressGaugeAnimation(GetCurrentRepeat(), null);
        }
    }

    /// <summary>
    /// A grade above this sub-lesson's grade counts as a level-up, and so does a higher level
    /// within the same grade; a lower grade does not.
    /// </summary>
    private bool IsLevelUp()
    {
        if (_lesson == null) return false;

        if (_lesson.iGrade > _lessonGrade)
        {
            return true;
        }
        else if (_lesson.iGrade == _lessonGrade && _lesson.iLV > _lastLevel)
        {
            return true;
        }

        return false;
    }

    private void RefreshLevel()
    {
        _lastLevel = GetCurrentLevel();

        currentRankImageLabel.text = _lastLevel.ToString();
        maxRankImageLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("/{0}", _lessonMaxLevel);
    }

    private void RefreshProgressGauge()
    {
        progressGauge.SetValue(GetCurrentRepeat(), GetMaxRepeat());
        progressImageLabel.text = GetPercent(progressGauge.currentValue, progressGauge.maxValue).ToString();
    }

    /// <summary>
    /// When the value is unchanged, it skips the animation and calls the delegate at once.
    /// Otherwise the percent label counts up from its integer text, which RefreshProgressGauge
    /// keeps parseable, while the gauge moves; both take 0.3 seconds and the delegate follows the
    /// gauge. With max 5 and a value going from 3 to 4, the label goes from 60 to 80.
    /// </summary>
    private void PlayProgressGaugeAnimation(float value, System.Action endAnimationDelegate)
    {
        if(value == progressGauge.currentValue)
        {
            if (endAnimationDelegate != null) endAnimationDelegate();
            return;
        }

        var percentNumber = GetPercent(value, progressGauge.maxValue);
        progressImageLabel.ChangeNumberAnimation(0.3f, int.Parse(progressImageLabel.text), percentNumber, null);
        progressGauge.ChangeCurrentValueAnimation(0.3f, value, false, delegate
        {
            if (endAnimationDelegate != null) endAnimationDelegate();
        });
    }

    /// <summary>
    /// The reset to zero and the level refresh happen only if the grade still matches; after a
    /// grade change the gauge stays full. Switching the effect object off and on again restarts it.
    /// </summary>
    private void PlayLevelUPAnimation()
    {
        PlayProgressGaugeAnimation(progressGauge.maxValue, delegate
        {
            if (IsCurrentLevel())
            {
                PlayProgressGaugeAnimation(0f, delegate
                {
                    RefreshLevel();
                    RefreshProgressGauge();
                });

                rankupEffectObject.gameObject.SetActive(false);
                rankupEffectObject.gameObject.SetActive(true);
            }
        });
    }

    private bool IsCurrentLevel()
    {
        if (_lesson == null) return false;
        if (_lesson.iGrade != _lessonGrade) return false;
        return true;
    }

    private int GetPercent(float currentValue, float maxValue)
    {
        // Truncates toward zero, so 2 of 3 gives 66.
        return (int)(currentValue * 100 / maxValue);
    }

    private int GetCurrentLevel()
    {
        if (!IsCurrentLevel()) return _lessonMaxLevel;
        return _lesson.iLV;
    }

    private float GetCurrentRepeat()
    {
        // Outside the current grade, the repeat and the max are both 1, which shows a full gauge.
        if (!IsCurrentLevel()) return 1;
        return _lesson.iRepeat;
    }

    private float GetMaxRepeat()
    {
        if (!IsCurrentLevel()) return 1;
        return DatatableManager.GetLessonMaxRepeat(_lesson.idLesson, _lesson.iGrade, _lesson.iLV);
    }
}
