/*
 * Morphs a menu button between a narrow 160-wide form and its full size during scene changes,
 * hiding the label while the button is narrow. Unless the previous scene was Home, Init saves the
 * full width and X, then narrows the button and shifts it right by 179. ShowAnimation grows and
 * slides it back to those saved values and shows the label on arrival. HideAnimationBefore narrows
 * and shifts it again, and HideAnimationAtfer deactivates the object.
 */
using UnityEngine;
using System;

public class ChangeSceneMenuButtonAnimationEffector : ChangeSceneAnimationEffector
{
	#region Field
	UIImageView _iconImageView = null;
	float _buttonOriginalPositionX = 0f;
	float _buttonOriginalWidth = 0f;

	/// <summary>
	/// The narrow width and rightward offset are shared by Init and HideAnimationBefore. For
	/// example, a button at X 0 sits at X 179 while narrow.
	/// </summary>
	float _smallWidth = 160f;
	float _smallPositionX = 179f;
	#endregion  

	#region Constructor
	public ChangeSceneMenuButtonAnimationEffector(UIView view, GameObject gameObject) : base(view, gameObject)
	{

	}
	#endregion

	#region Public Method
	public override void Init()
	{
		if (SceneManager.Inst.beforeSceneName != "Home")
		{
			(thisView as UIButton).label.gameObject.SetActive(false);
			_buttonOriginalPositionX = thisView.transform.localPosition.x;
			_buttonOriginalWidth = thisView.width;

			thisView.width = _smallWidth;
			thisView.transform.localPosition = new Vector3(thisView.transform.localPosition.x + _smallPositionX, thisView.transform.localPosition.y, thisView.transform.localPosition.z);
		}
	}

	public override void ShowAnimation(Action endOfAnimation)
	{
		if (SceneManager.Inst.beforeSceneName != "Home")
		{
			// The size and position tweens run side by side, and only the position tween's
			// callback completes. Keeping both at 0.5 s makes the size change finish at the same
			// moment.
			thisView.ChangeSizeAnimation(0.5f, _buttonOriginalWidth, thisView.height, UIView.AnimationCurveOption.EaseOut);
			thisView.ChangePositionAnimation(0.5f, _buttonOriginalPositionX, thisView.transform.localPosition.y, UIView.AnimationCurveOption.EaseOut,
					delegate ()
					{
						(thisView as UIButton).label.gameObject.SetActive(true);

						endOfAnimation();
					});
		}
		else
		{
			endOfAnimation();
		}
	}

	public override void HideAnimationBefore(Action endOfAnimation)
	{
		(thisView as UIButton).label.gameObject.SetActive(false);
		thisView.ChangeSizeAnimation(0.5f, _smallWidth, thisView.height, UIView.AnimationCurveOption.EaseOut);
		thisView.ChangePositionAnimation(0.5f, thisView.transform.localPosition.x + _smallPositionX, thisView.transform.localPosition.y, UIView.AnimationCurveOption.EaseOut,
					delegate ()
					{
						endOfAnimation();
					});
	}

	public override void HideAnimationAtfer(Action endOfAnimation)
	{
		thisView.gameObject.SetActive(false);
		endOfAnimation();
	}
	#endregion
}
