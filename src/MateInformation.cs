/*
 * Slides a title view in from the left and a main view in from the right, 640 units each, and
 * slides them back out to hide. Init parks both views off-screen. ShowAnimation puts them there
 * again and animates them to x = 0, keeping their y and z. The completion delegate fires when the
 * main view's 0.3-second slide ends, while the title's slide lasts 1 second. HideAnimation starts
 * both at 0 and sends them back out, reporting completion from the main view.
 */
using UnityEngine;


public class MateInformation : MonoBehaviour {
	#region serializeField
	[SerializeField] private UIView titleView;
	[SerializeField] private UIView mainView;
	[SerializeField] private UIView backgroundView;
	#endregion
	private float leftTransformX = -640;
	private float rightTransformX = 640;
	public void Init()
	{
		// Only x changes; y and z keep their current values.
		titleView.gameObject.transform.localPosition = new Vector3(leftTransformX, titleView.gameObject.transform.localPosition.y, titleView.gameObject.transform.localPosition.z);
		mainView.gameObject.transform.localPosition = new Vector3(rightTransformX, mainView.gameObject.transform.localPosition.y, mainView.gameObject.transform.localPosition.z);
	}

	public void ShowMateInformation(UIViewAnimationInfo.AnimationCompleteDelegateMethod completeDelegate)
	{
		ShowAnimation(completeDelegate);
	}
	private void ShowAnimation(UIViewAnimationInfo.AnimationCompleteDelegateMethod completeDelegate)
	{
		titleView.gameObject.transform.localPosition = new Vector3(leftTransformX, titleView.gameObject.transform.localPosition.y, titleView.gameObject.transform.localPosition.z);
		// The title takes 1 second, so it can still be moving when completeDelegate runs.
		titleView.ChangePositionAnimation(1.0f, 0, titleView.gameObject.transform.localPosition.y, UIView.AnimationCurveOption.EaseOut);

		mainView.gameObject.transform.localPosition = new Vector3(rightTransformX, mainView.gameObject.transform.localPosition.y, mainView.gameObject.transform.localPosition.z);
		mainView.ChangePositionAnimation(0.3f, 0, mainView.gameObject.transform.localPosition.y, UIView.AnimationCurveOption.EaseOut, () =>
		{
			if (completeDelegate != null)
				completeDelegate();
			
		});
	}

	/// <summary>
	/// endOfHideAnimation is called without a null check, so callers must pass one.
	/// </summary>
	private void HideAnimation(System.Action endOfHideAnimation)
	{
		titleView.gameObject.transform.localPosition = new Vector3(0, titleView.gameObject.transform.localPosition.y, titleView.gameObject.transform.localPosition.z);
		titleView.ChangePositionAnimation(0.3f, leftTransformX, titleView.gameObject.transform.localPosition.y, UIView.AnimationCurveOption.EaseOut);

		mainView.gameObject.transform.localPosition = new Vector3(0, mainView.gameObject.transform.localPosition.y, mainView.gameObject.transform.localPosition.z);
		mainView.ChangePositionAnimation(0.3f, rightTransformX, mainView.gameObject.transform.localPosition.y, UIView.AnimationCurveOption.EaseOut, () =>
		{
			endOfHideAnimation();
		});
	}

}
