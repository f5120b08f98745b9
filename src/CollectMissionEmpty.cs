/*
 * Each time the object is enabled, it resets the view to transparent at a fixed offset, then fades
 * it in and moves it over 0.3 seconds.
 */
using UnityEngine;

public class CollectMissionEmpty : MonoBehaviour
{
    [SerializeField]
    private UIView thisView;

    private void OnEnable()
    {
        thisView.alpha = 0.0f;
        thisView.transform.localPosition = new Vector3(130.0f, 0, -20.0f);
        thisView.ChangePositionAnimation(0.3f, 130, 360, UIView.AnimationCurveOption.EaseOut, null, null);
        thisView.ChangeAlphaAnimation(0.3f, 1.0f, UIView.AnimationCurveOption.Linear, null, null);
    }
}
