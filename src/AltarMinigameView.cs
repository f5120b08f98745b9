/*
 * Runs a timing minigame inside a popup. Show resets the gauges and the pointer and opens the
 * popup. ReadyGauge then grows five gauges to the perfect, great and good widths set by the user's
 * altar energy tier, and StartMove starts the pointer sweeping back and forth. A touch routed to
 * TouchDownStopControl stops the sweep and grades the pointer's distance from the centre. Each
 * step is chained through MonoBehaviour.Invoke by method name, so renaming one of these methods
 * breaks the chain without a compile error.
 */
using UnityEngine;
using System;

public class AltarMinigameView : MonoBehaviour
{
    /// <summary>
    /// Receives the grade from TouchDownStopControl after the text effect finishes: 3 for perfect,
    /// 2 for great, 1 for good.
    /// </summary>
    public delegate void TextEffectHideDelegateMethod(int touchParam);
    public TextEffectHideDelegateMethod textEffectHideDelegate;
    [SerializeField]
    Gauge[] goodGauges;
    [SerializeField]
    Gauge[] greatGauges;
    [SerializeField]
    Gauge perfectGauge;
    [SerializeField]
    UIImageView pointImage;
    [SerializeField]
    UIImageView pointBackImage;
    [SerializeField]
    UIImageView stopImage;
    [SerializeField]
    float pointImageMoveStart;
    [SerializeField]
    float pointImageMoveEnd;
    [SerializeField]
    TextEffectAnimation textEffectAnimation;

    /// <summary>
    /// True only between StartMove and StopMove; touches outside that window are ignored.
    /// </summary>
    bool isMoving;
    /// <summary>
    /// Pointer position captured in Show with x reset to the start; its y is reused as the fixed
    /// height of every sweep leg.
    /// </summary>
    Vector3 pointImagePos;

    public void Show(Action gaugeNumberAnimation)
    {
        isMoving = false;
        pointImagePos = pointImage.transform.localPosition;
        pointImagePos.x = pointImageMoveStart;
        pointImage.transform.localPosition = pointImagePos;
        pointImage.gameObject.SetActive(false);
        perfectGauge.currentValue = 0;
        greatGauges[0].currentValue = 0;
        greatGauges[1].currentValue = 0;
        // Both good gauges start at half each, so the bar reads as all good until ReadyGauge
        // shrinks them to their real share.
        goodGauges[0].currentValue = 0.5f;
        goodGauges[1].currentValue = 0.5f;
        // Gauges begin animating 0.6 s after the popup's show animation completes.
        AnimationEffect.PopupShowAnimation(GetComponent<UIView>(), () =>
        {
            gaugeNumberAnimation();
            Invoke("ReadyGauge", 0.6f);
        });
        // During a tutorial the tutorial state is restored here, and ReadyGauge later resumes it
        // instead of starting the sweep.
        if (TutorialManager.isProgress)
            TutorialManager.Inst.Restore();
    }

    public void Hide()
    {
        AnimationEffect.PopupHideAnimation(GetComponent<UIView>());
    }
    /// <summary>
    /// Takes the perfect and great widths from the highest filled energy tier, checking 3 before 2
    /// before 1; good takes the rest of the bar. Example: perfect 0.2 and great 0.3 leave good 0.5.
    /// </summary>
    void GetRange(ref float perfectRange, ref float greatRange, ref float goodRange)
    {
        if (LSHandler.Inst.user.isAltarEnergyFull3)
        {
            perfectRange = GameSetting.Inst.AltarPerfectRange3;
            greatRange = GameSetting.Inst.AltarGreatRange3;
        }
        else if (LSHandler.Inst.user.isAltarEnergyFull2)
        {
            perfectRange = GameSetting.Inst.AltarPerfectRange2;
            greatRange = GameSetting.Inst.AltarGreatRange2;
        }
        else
        {
            perfectRange = GameSetting.Inst.AltarPerfectRange1;
            greatRange = GameSetting.Inst.AltarGreatRange1;
        }
        goodRange = 1 - perfectRange - greatRange;
    }


    /// <summary>
    /// Each side gauge gets half its range, so the layout mirrors around the perfect gauge: with
    /// great 0.3 and good 0.5, each great gauge animates to 0.15 and each good gauge to 0.25.
    /// </summary>
    private void ReadyGauge()
    {
        var perfectRange = 0f;
        var greatRange = 0f;
        var goodRange = 0f;
        GetRange(ref perfectRange, ref greatRange, ref goodRange);
        var duration = 0.6f;

        var pos = perfectGauge.transform.localPosition;
        var perfectGaugePosX = pos.x;

        perfectGauge.ChangeCurrentValueAnimation(duration, perfectRange, false, () =>
        {
            if (TutorialManager.isProgress)
                TutorialManager.Inst.Resume();
            else
                Invoke("StartMove", 0);
        }, (animationInfo) =>
        {
            var imageSize = perfectGauge.gaugeImageView.width * 0.5f;
            pos.x = perfectGaugePosX - imageSize;
            greatGauges[0].transform.localPosition = pos;
            pos.x = perfectGaugePosX + imageSize;
            greatGauges[1].transform.localPosition = pos;
        });

        greatGauges[0].ChangeCurrentValueAnimation(duration, greatRange * 0.5f, false, null, null);
        greatGauges[1].ChangeCurrentValueAnimation(duration, greatRange * 0.5f, false, null, null);
        goodGauges[0].ChangeCurrentValueAnimation(duration, goodRange * 0.5f, false, null, null);
        goodGauges[1].ChangeCurrentValueAnimation(duration, goodRange * 0.5f, false, null, null);
    }

    public void StartMove()
    {
        isMoving = true;
        pointImage.gameObject.SetActive(true);
        Invoke("PlayPointImageMoveRight", 0.1f);
        Invoke("PlayPointImageBackAppear", 0.1f);
        Invoke("PlayStopImageScaleDown", 0.1f);
    }

    private void StopMove()
    {
        isMoving = false;
        // CancelInvoke drops every pending Invoke on this component, which breaks the ping-pong
        // loops before their animations are stopped.
        CancelInvoke();
        pointImage.StopAllAnimation(false);
        pointBackImage.StopAllAnimation(false);
        stopImage.StopAllAnimation(false);
    }

    private void PlayStopImageScaleDown()
    {
        // The stop icon pulses between 80% and full scale, 0.6 s each way, with each step
        // scheduling the next.
        stopImage.ChangeScaleAnimation(0.6f, 1f * 0.8f, 1f * 0.8f, UIView.AnimationCurveOption.Linear, () =>
        {
            Invoke("PlayStopImageScaleUp", 0);
        });
    }

    private void PlayStopImageScaleUp()
    {
        stopImage.ChangeScaleAnimation(0.6f, 1f, 1f, UIView.AnimationCurveOption.Linear, () =>
        {
            Invoke("PlayStopImageScaleDown", 0);
        });
    }

    private void PlayPointImageMoveRight()
    {
        // Each leg takes half of AltarMiniGameSpeed, so a full round trip lasts
        // AltarMiniGameSpeed.
        pointImage.ChangePositionAnimation(GameSetting.Inst.AltarMiniGameSpeed * 0.5f, pointImageMoveEnd, pointImagePos.y, UIView.AnimationCurveOption.Linear, () =>
        {
            Invoke("PlayPointImageMoveLeft", 0);
        });
    }

    private void PlayPointImageMoveLeft()
    {
        pointImage.ChangePositionAnimation(GameSetting.Inst.AltarMiniGameSpeed * 0.5f, pointImageMoveStart, pointImagePos.y, UIView.AnimationCurveOption.Linear, () =>
        {
            Invoke("PlayPointImageMoveRight", 0);
        });
    }

    private void PlayPointImageBackAppear()
    {
        pointBackImage.ChangeAlphaAnimation(0.6f, 1f, UIView.AnimationCurveOption.Linear, () =>
        {
            Invoke("PlayPointImageBackDisappear", 0);
        });
    }

    private void PlayPointImageBackDisappear()
    {
        pointBackImage.ChangeAlphaAnimation(0.6f, 0f, UIView.AnimationCurveOption.Linear, () =>
        {
            Invoke("PlayPointImageBackAppear", 0);
        });
    }

    private void TouchDownStopControl(UIControl control)
    {
        if (!isMoving)
            return;

        StopMove();

        var perfectRange = 0f;
        var greatRange = 0f;
        var goodRange = 0f;
        GetRange(ref perfectRange, ref greatRange, ref goodRange);

        // Maps the pointer x to 0..1 across the sweep, then to its distance from the centre,
        // 0..0.5. Example: start -200, end 200, x 40 gives 240/400 = 0.6, so the distance is 0.1.
        var moveRange = pointImageMoveEnd - pointImageMoveStart;
        var currentPos = pointImage.transform.localPosition.x;
        var currentRange = (currentPos - pointImageMoveStart) / moveRange;
        if (currentRange <= 0.5f)
        {
            currentRange = 0.5f - currentRange;
        }
        else
        {
            currentRange = currentRange - 0.5f;
        }

        var tempParam = 0;
        // Thresholds are half of each cumulative range because the distance covers one side only.
        // With perfect 0.2, a distance of 0.1 is perfect; with great 0.3, great reaches 0.25.
        if (currentRange <= perfectRange * 0.5f)
        {
            tempParam = 3;
            textEffectAnimation.textEffectType = TextEffectType.Perfect;
        }
        else if (currentRange <= (perfectRange + greatRange) * 0.5f)
        {
            tempParam = 2;
            textEffectAnimation.textEffectType = TextEffectType.Great;
        }
        else
        {
            tempParam = 1;
            textEffectAnimation.textEffectType = TextEffectType.Good;
        }

        textEffectAnimation.Play(() =>
        {
            if (textEffectHideDelegate != null)
            {
                textEffectHideDelegate(tempParam);
            }
        });

        // The popup hides 0.6 s after the touch, whether or not the text effect has finished.
        Invoke("Hide", 0.6f);
    }
}
