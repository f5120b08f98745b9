/*
 * Blinks the alarm image in an endless loop that starts in Start: it fades to opaque, waits 0.2 s,
 * fades to transparent, waits 1.5 s and repeats. Init only sets whether the image object is
 * active.
 */
using UnityEngine;

public class MissionBoardAlarm : MonoBehaviour
{
    [SerializeField]
    private UIImageView missionBoardAlarmOnImage = null;

    private bool onState;

    public void Init(bool state)
    {
        onState = state;
        missionBoardAlarmOnImage.gameObject.SetActive(onState);
    }

    void Start()
    {
        StartChangeAlpha();
    }

    private void EndChangeAlpha()
    {
        missionBoardAlarmOnImage.ChangeAlphaAnimation(0.05f, 0f,
        UIView.AnimationCurveOption.Linear,
        delegate
        {
            // Invoke takes the method by name, so renaming StartChangeAlpha or EndChangeAlpha
            // breaks the loop.
            Invoke("StartChangeAlpha", 1.5f);
        }, null, 1);
    }

    private void StartChangeAlpha()
    {
        missionBoardAlarmOnImage.ChangeAlphaAnimation(0.05f, 1f,
        UIView.AnimationCurveOption.Linear,
        delegate
        {
            Invoke("EndChangeAlpha", 0.2f);
        }, null, 1);
    }
}
