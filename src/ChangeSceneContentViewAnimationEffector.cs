/*
 * Slides a content view down by its own height and back during scene changes. Init stores the
 * resting Y and, unless the previous scene was Home, shifts the view down by its height.
 * ShowAnimation eases the view back to the stored Y, or only completes when coming from Home.
 * HideAnimationBefore eases the view to a Y of minus its height and does no scene check. Each step
 * prefers the UIView and falls back to the RectTransform's sizeDelta height.
 */
using UnityEngine;
using System;

public class ChangeSceneContentViewAnimationEffector : ChangeSceneAnimationEffector
{
	#region Field
	float _originalPositionY = 0f;
	#endregion

	#region Constructor
	public ChangeSceneContentViewAnimationEffector(UIView view, GameObject gameObject) : base(view, gameObject)
	{

	}
	#endregion

	#region Public Method
	public override void Init()
	{
		if (SceneManager.Inst.beforeSceneName != "Home")
		{
			if (thisView != null)
			{
				_originalPositionY = thisView.transform.localPosition.y;
				thisView.MovePosition(0f, -thisView.height, 0f);
			}
			else if(rectTransform != null)
			{
				_originalPositionY = rectTransform.localPosition.y;
				rectTransform.localPosition += new Vector3(0f, -rectTransform.sizeDelta.y, 0f);
			}
		}
	}

	public override void ShowAnimation(Action endOfAnimation)
	{
		if (SceneManager.Inst.beforeSceneName != "Home")
		{
			if (thisView != null)
			{
				thisView.ChangePositionAnimation(0.5f, thisView.transform.localPosition.x, _originalPositionY, UIView.AnimationCurveOption.EaseOut,
				delegate () { endOfAnimation(); });
			}
			else if (rectTransform != null)
			{
				rectTransform.ChangePositionAnimation(0.5f, rectTransform.localPosition.x, _originalPositionY, LeanTweenType.easeOutCirc, endOfAnimation);
			}
		}
		else
		{
			endOfAnimation();
		}
	}
    
	public override void HideAnimationBefore(Action endOfAnimation)
	{
		if (thisView != null)
		{
			// The target is absolute, while Init's shift is relative. For example, with resting Y
			// 100 and height 400, Init moves the view to -300, but this moves it to -400.
			thisView.ChangePositionAnimation(0.5f, thisView.transform.localPosition.x, -thisView.height, UIView.AnimationCurveOption.EaseOut,
			delegate () { endOfAnimation(); });
		}
		else if(rectTransform != null)
		{
			rectTransform.ChangePositionAnimation(0.5f, rectTransform.localPosition.x, -rectTransform.sizeDelta.y, LeanTweenType.easeOutCirc, endOfAnimation);
		}
	}
	#endregion
}
