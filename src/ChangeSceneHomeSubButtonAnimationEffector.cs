/*
 * Pops a home sub-button in from zero scale and shrinks it away again. Init collapses it to scale
 * 0. ShowAnimation waits, overshoots to 1.2 over 0.4 s, then settles to 1 over 0.1 s before
 * completing. HideAnimationBefore fades it to half alpha while bumping it to 1.2 and then
 * shrinking it to 0.
 */
using UnityEngine;
using System;

public class ChangeSceneHomeSubButtonAnimationEffector : ChangeSceneAnimationEffector
{
	#region Constructor
	public ChangeSceneHomeSubButtonAnimationEffector(UIView view, GameObject gameObject) : base(view, gameObject)
	{

	}
	#endregion
	#region Public Method
	public override void Init()
	{
		thisView.transform.localScale = new Vector3(0f, 0f, 1f);
	}

	public override void ShowAnimation(Action endOfAnimation)
	{
		float delay = 0f;
		// Returning from UserInformation starts the pop immediately; arriving from any other scene
		// waits 0.5 s.
		if (SceneManager.Inst.beforeSceneName != "UserInformation")
		{
			delay = 0.5f;
		}

		thisView.PerformEvent(delegate ()
		{
			thisView.ChangeScaleAnimation(0.4f, 1.2f, 1.2f, UIView.AnimationCurveOption.EaseOut, delegate ()
			{
				thisView.ChangeScaleAnimation(0.1f, 1f, 1f, UIView.AnimationCurveOption.EaseIn, delegate () { endOfAnimation(); });
			});
		}, delay);
	}

	public override void HideAnimationBefore(Action endOfAnimation)
	{
		thisView.ChangeAlphaAnimation(0.2f, 0.5f, UIView.AnimationCurveOption.EaseIn);
		thisView.ChangeScaleAnimation(0.1f, 1.2f, 1.2f, UIView.AnimationCurveOption.EaseIn,
		delegate () { thisView.ChangeScaleAnimation(0.4f, 0f, 0f, UIView.AnimationCurveOption.EaseOut, delegate () { endOfAnimation(); }); });
	}
	#endregion
}
