/*
 * Slides a subtitle in from the left. Init records the resting X and shifts the object left by its
 * own width, ShowAnimation eases it back to that X over 0.5 s, and HideAnimationBefore eases it to
 * X equal to minus its width. For example, resting x 100 and width 300 give -200 after Init and
 * -300 after a hide. If Init never ran, the saved X stays 0 and a show slides to 0.
 */
using UnityEngine;

public class ChangeSceneSubTitleAnimationEffector : ChangeSceneAnimationEffector {

	private float _originalPositionX;

	public ChangeSceneSubTitleAnimationEffector(UIView view, GameObject gameObject) : base(view, gameObject)
	{	}

	public override void Init ()
	{
        if (thisView != null)
        {
            _originalPositionX = thisView.transform.localPosition.x;
            // Relative move: the shift is applied to the current position, unlike the absolute
            // hide target.
            thisView.MovePosition(-thisView.width, 0, 0);
        }
        else if(rectTransform != null)
        {
            _originalPositionX = rectTransform.localPosition.x;
            rectTransform.localPosition += new Vector3(-rectTransform.sizeDelta.x, 0, 0);
        }
	}

	public override void ShowAnimation (System.Action endOfAnimation)
	{
        if (thisView != null)
        {
            thisView.ChangePositionAnimation(0.5f, _originalPositionX, thisView.transform.localPosition.y, UIView.AnimationCurveOption.EaseOut, () => {
                endOfAnimation();
            });
        }
        else if(rectTransform != null)
        {
            // Uses the object's current y, so only the horizontal axis animates.
            rectTransform.ChangePositionAnimation(0.5f, _originalPositionX, rectTransform.localPosition.y, LeanTweenType.easeOutCirc, endOfAnimation);
        }
	}

	public override void HideAnimationBefore (System.Action endOfAnimation)
	{
        if (thisView != null)
        {
            thisView.ChangePositionAnimation(0.5f, -thisView.width, thisView.transform.localPosition.y, UIView.AnimationCurveOption.EaseOut, () => {
                endOfAnimation();
            });
        }
        else if(rectTransform != null)
        {
            // Absolute target, so the end point does not depend on where the object started.
            rectTransform.ChangePositionAnimation(0.5f, -rectTransform.sizeDelta.x, rectTransform.localPosition.y, LeanTweenType.easeOutCirc, endOfAnimation);
        }
    }
}
