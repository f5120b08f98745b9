/*
 * Fades a view from fully transparent to opaque over 0.3 seconds on a linear curve, reporting
 * completion before the fade starts rather than after it.
 */
using UnityEngine;
using System;

public class ChangeSceneFadeInAnimationEffector : ChangeSceneAnimationEffector
{
	#region Constructor
	public ChangeSceneFadeInAnimationEffector(UIView view, GameObject gameObject) : base(view, gameObject)
	{

	}
    
    public override void ShowAnimation(Action endOfAnimation)
	{
		if (endOfAnimation != null)
		{
			endOfAnimation();
		}

		thisView.alpha = 0f;
		thisView.ChangeAlphaAnimation(0.3f, 1f, UIView.AnimationCurveOption.Linear);
	}
	#endregion
}
