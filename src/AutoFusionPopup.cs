/*
 * Plays the popup show and hide animations on thisView, and the close button hides it.
 */
using UnityEngine;

public class AutoFusionPopup : UIView 
{
	public UIView thisView;

	public void Show()
	{
		AnimationEffect.PopupShowAnimation(thisView, null);
	}

	public void Hide()
	{
		AnimationEffect.PopupHideAnimation(thisView, null);
	}

	void TouchCloseButton(UIButton btn)
	{
		Hide();
	}
}
