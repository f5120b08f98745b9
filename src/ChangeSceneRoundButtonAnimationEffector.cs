/*
 * Pop animation for a round button. Init collapses it to zero scale. ShowAnimation overshoots to
 * 1.2 over 0.4 s and then settles to 1 over 0.1 s. HideAnimationBefore swells to 1.2 and then
 * shrinks to 0 while fading. Each step uses the UIView animation API when a view exists and
 * otherwise tweens the RectTransform directly. HideAnimationAtfer is inherited, so it completes at
 * once.
 */
using UnityEngine;

public class ChangeSceneRoundButtonAnimationEffector : ChangeSceneAnimationEffector {

	public ChangeSceneRoundButtonAnimationEffector(UIView view, GameObject gameObject) : base(view, gameObject)
	{	}

    public override void Init()
    {
        if (thisView != null)
        {
            // Z stays at 1 so only the on-screen axes collapse.
            thisView.transform.localScale = new Vector3(0f, 0f, 1f);
        }
        else if(rectTransform != null)
        {
            rectTransform.localScale = new Vector3(0f, 0f, 1f);
            // Restores full opacity, since the hide path below leaves the object faded to 0.5.
            rectTransform.GetOrAddComponent<CanvasGroup>().alpha = 1f;
        }
    }

	public override void ShowAnimation (System.Action endOfAnimation)
	{
        float delay = 0f;

        if (thisView != null)
        {
            // A zero delay still routes the start through PerformEvent, so the overshoot begins
            // when the view schedules it.
            thisView.PerformEvent(() => {
                thisView.ChangeScaleAnimation(0.4f, 1.2f, 1.2f, UIView.AnimationCurveOption.EaseOut, () => {
                    thisView.ChangeScaleAnimation(0.1f, 1f, 1f, UIView.AnimationCurveOption.EaseIn, () => {
                        if (endOfAnimation != null)
                        {
                            endOfAnimation();
                        }
                    });
                });
            }, delay);
        }
        else if(rectTransform != null)
        {
            // This path uses linear tweens instead of the ease curves, but the same durations give
            // a total of 0.5 s.
            rectTransform.ChangeScaleAnimation(0.4f, 1.2f, 1.2f, LeanTweenType.linear, () => {
                rectTransform.ChangeScaleAnimation(0.1f, 1f, 1f, LeanTweenType.linear, () => {
                    if (endOfAnimation != null)
                    {
                        endOfAnimation();
                    }
                });
            });
        }
	}

	public override void HideAnimationBefore (System.Action endOfAnimation)
	{
        if (thisView != null)
        {
            // The fade runs alongside the scale and has no callback, so completion follows the
            // scale chain alone: 0.1 s up to 1.2, then 0.4 s down to 0.
            thisView.ChangeAlphaAnimation(0.2f, 0.5f, UIView.AnimationCurveOption.EaseIn);
            thisView.ChangeScaleAnimation(0.1f, 1.2f, 1.2f, UIView.AnimationCurveOption.EaseIn, () => {
                thisView.ChangeScaleAnimation(0.4f, 0f, 0f, UIView.AnimationCurveOption.EaseOut, () => {
                    endOfAnimation();
                });
            });
        }
        else if (rectTransform != null)
        {
            rectTransform.gameObject.ChangeAlphaAnimation(0.2f, 0.5f, LeanTweenType.linear, null);
            rectTransform.ChangeScaleAnimation(0.1f, 1.2f, 1.2f, LeanTweenType.linear, () => {
                rectTransform.ChangeScaleAnimation(0.4f, 0f, 0f, LeanTweenType.linear, () => {
                    if (endOfAnimation != null)
                    {
                        endOfAnimation();
                    }
                });
            });
        }
    }
}
