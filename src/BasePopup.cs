/*
 * Base component for popups. It holds references to a background image, confirm and cancel
 * buttons, a sub view and a root view. It shows and hides the view through shared animation
 * helpers, and it stores confirm and cancel callbacks for subclasses, whose overridable touch
 * handlers are empty here.
 */
using UnityEngine;

public class BasePopup : MonoBehaviour
{
	public UISlicedImageView popupBackgruondImageView;

	public UIButton confirmButton;

	public UIButton cancelButton;

	public GameObject subView;

	public UIView view;

	protected System.Action<int, int, FilterRightCheckButton.CheckBoxState> confirmButtonAction;

	protected System.Action cancelButtonAction;

	protected virtual void TouchConfirmButton(UIButton button)
	{
	}

	protected virtual void TouchCancelButton(UIButton button)
	{
	}

	protected virtual void ShowPopup()
	{
		AnimationEffect.PopupShowAnimation(view);
	}

	protected virtual void HidePopup()
	{
		AnimationEffect.PopupHideAnimation(view);
	}

	public void SetConfirmButtonAction(System.Action<int, int, FilterRightCheckButton.CheckBoxState> action)
	{
		confirmButtonAction = action;
	}

	public void SetCancelButtonAction(System.Action action)
	{
		cancelButtonAction = action;
	}
}
