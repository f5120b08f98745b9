/*
 * Static helpers that play short UI tweens on either a GameObject or a UIView. Popups fade in
 * while tweening back to their starting height, and fade out while sinking 40 units. Input views
 * slide down from 500 units above and slide back up to hide. A shake and a colour flash are also
 * provided. Each method takes an optional callback that runs when its last tween finishes. The
 * hide methods deactivate the object and put it back at the position captured when they started,
 * so a later show animates from the same layout.
 */
using System;
using UnityEngine;

public class AnimationEffect
{
	public static void PopupShowAnimation(GameObject popupObject, Action enfOfAnimation = null)
	{
		popupObject.SetActive(true);
		popupObject.StopAllAnimation(true);

		// Y is read before MovePosition so the position tween returns the popup to its earlier
		// height, while x is read after the shift and kept as it is.
		var originalPositionY = popupObject.transform.localPosition.y;
		popupObject.SetAlpha(0);
		popupObject.MovePosition(0, -40);
		popupObject.ChangeAlphaAnimation(0.3f, 1, LeanTweenType.easeOutCirc);
		// The callback is given only to the position tween, which has the same 0.3s length as the
		// alpha tween.
		popupObject.ChangePositionAnimation(0.3f, popupObject.transform.localPosition.x, originalPositionY, LeanTweenType.easeOutCirc, enfOfAnimation);
	}

	public static void PopupHideAnimation(GameObject popupObject, Action endOfAnimation = null)
	{
		popupObject.StopAllAnimation(true);

		// The height is recorded before the 40-unit drop so that the completion callback can
		// restore it.
		var popupViewOriginalPositionY = popupObject.transform.localPosition.y;
		popupObject.SetAlpha(1);
		popupObject.ChangeAlphaAnimation(0.3f, 0, LeanTweenType.easeOutCirc);
		popupObject.ChangePositionAnimation(0.3f, popupObject.transform.localPosition.x, popupObject.transform.localPosition.y - 40, LeanTweenType.easeOutCirc, () =>
		{
			// Restoring the height before deactivating means the next show reads the original Y
			// instead of the lowered one.
			popupObject.transform.localPosition = new Vector3(popupObject.transform.localPosition.x, popupViewOriginalPositionY, popupObject.transform.localPosition.z);
			popupObject.SetActive(false);

			if (endOfAnimation != null) endOfAnimation();
		});
	}

	public static void InputViewShowAnimation(GameObject inputObject, Action endOfAnimation = null)
	{
		var originalPositionX = inputObject.transform.localPosition.x;
		var originalPositionY = inputObject.transform.localPosition.y;

		inputObject.gameObject.SetActive(true);
		// For example, an original Y of 0 starts at 500 and tweens down to 0 in 0.3s.
		inputObject.transform.localPosition += new Vector3(0, 500);
		inputObject.ChangePositionAnimation(0.3f, originalPositionX, originalPositionY, LeanTweenType.easeOutCirc, () =>
		{
			if (endOfAnimation != null) endOfAnimation();
		});
	}

	public static void InputViewHideAnimation(GameObject inputObject, Action endOfAnimation = null)
	{
		var originalPositionX = inputObject.transform.localPosition.x;
		var originalPositionY = inputObject.transform.localPosition.y;
		var originalPositionZ = inputObject.transform.localPosition.z;

		// The view rises 500 units, then is reset to its captured position after deactivation, so
		// the next show captures the correct origin.
		inputObject.ChangePositionAnimation(0.3f, originalPositionX, originalPositionY + 500, LeanTweenType.easeOutCirc, () =>
		{
			inputObject.SetActive(false);
			inputObject.transform.localPosition = new Vector3(originalPositionX, originalPositionY, originalPositionZ);

			if (endOfAnimation != null) endOfAnimation();
		});
	}

	/// <summary>
	/// Same sequence as the GameObject overload, but it uses UIView's alpha property and curve
	/// option and wraps the callback instead of passing it through.
	/// </summary>
	public static void PopupShowAnimation(UIView popupView, Action endOfAnimation = null)
	{
		popupView.gameObject.SetActive(true);
		popupView.StopAllAnimation(true);

		var originalPositionY = popupView.transform.localPosition.y;
		popupView.alpha = 0;
		popupView.MovePosition(0, -40);
		popupView.ChangeAlphaAnimation(0.3f, 1, UIView.AnimationCurveOption.EaseOut);
		popupView.ChangePositionAnimation(0.3f, popupView.transform.localPosition.x, originalPositionY, UIView.AnimationCurveOption.EaseOut, () =>
		{
			if (endOfAnimation != null) endOfAnimation();
		});
	}

	public static void PopupHideAnimation(UIView popupView, Action endOfAnimation = null)
	{
		popupView.StopAllAnimation(true);

		var popupViewOriginalPositionY = popupView.transform.localPosition.y;
		popupView.alpha = 1;
		popupView.ChangeAlphaAnimation(0.3f, 0, UIView.AnimationCurveOption.EaseOut);
		popupView.ChangePositionAnimation(0.3f, popupView.transform.localPosition.x, popupView.transform.localPosition.y - 40, UIView.AnimationCurveOption.EaseOut, () =>
		{
			popupView.transform.localPosition = new Vector3(popupView.transform.localPosition.x, popupViewOriginalPositionY, popupView.transform.localPosition.z);
			popupView.gameObject.SetActive(false);

			if (endOfAnimation != null) endOfAnimation();
		});
	}

	public static void InputViewShowAnimation(UIView inputView, Action endOfAnimation = null)
	{
		var originalPositionX = inputView.transform.localPosition.x;
		var originalPositionY = inputView.transform.localPosition.y;

		inputView.gameObject.SetActive(true);
		inputView.MovePosition(0, 500);
		inputView.ChangePositionAnimation(0.3f, originalPositionX, originalPositionY, UIView.AnimationCurveOption.EaseOut, () =>
		{
			if (endOfAnimation != null) endOfAnimation();
		});
	}

	/// <summary>
	/// Same as the GameObject version: the view rises 500 units, deactivates, and returns to its
	/// captured position before the callback runs.
	/// </summary>
	public static void InputViewHideAnimation(UIView inputView, Action endOfAnimation = null)
	{
		var originalPositionX = inputView.transform.localPosition.x;
		var originalPositionY = inputView.transform.localPosition.y;
		var originalPositionZ = inputView.transform.localPosition.z;

		inputView.ChangePositionAnimation(0.3f, originalPositionX, originalPositionY + 500, UIView.AnimationCurveOption.EaseOut, () =>
		{
			inputView.gameObject.SetActive(false);
			inputView.transform.localPosition = new Vector3(originalPositionX, originalPositionY, originalPositionZ);

			if (endOfAnimation != null) endOfAnimation();
		});
	}

	public static void ShakeAnimation(UIView view, float degree = 2, Action endOfAnimation = null)
	{
		view.gameObject.SetActive(true);

		// Negative degrees are folded to positive so that each Random.Range below gets its bounds
		// in low-to-high order.
		if (degree < 0)
			degree *= -1;

		var originalPositionX = view.transform.localPosition.x;
		var originalPositionY = view.transform.localPosition.y;

		var time = 0.05f;
		var shakeXRatio = 0.05f * degree;
		var shakeYRatio = 0.02f * degree;
		var shakeXRandomRatio = 0.02f * degree;
		var shakeYRandomRatio = 0.01f * degree;

		// These are lambdas, so every step draws a new offset. With degree 2 and width 100, the
		// offset is 10 plus a random value in -4..4, giving 6..14; with height 50, the offset is 2
		// plus a value in -1..1, giving 1..3.
		Func<float> shakeX = () => view.width * shakeXRatio + UnityEngine.Random.Range(-view.width * shakeXRandomRatio, view.width * shakeXRandomRatio);
		Func<float> shakeY = () => view.height * shakeYRatio + UnityEngine.Random.Range(-view.height * shakeYRandomRatio, view.height * shakeYRandomRatio);

		// Seven linear 0.05s steps, 0.35s in total, alternate sides of the origin, drop the Y
		// offset in the last two moves, and end exactly at the captured origin.
		view.ChangePositionAnimation(time, originalPositionX + shakeX(), originalPositionY + shakeY(), UIView.AnimationCurveOption.Linear, () =>
		{
			view.ChangePositionAnimation(time, originalPositionX - shakeX(), originalPositionY + shakeY(), UIView.AnimationCurveOption.Linear, () =>
			{
				view.ChangePositionAnimation(time, originalPositionX + shakeX(), originalPositionY - shakeY(), UIView.AnimationCurveOption.Linear, () =>
				{
					view.ChangePositionAnimation(time, originalPositionX - shakeX(), originalPositionY - shakeY(), UIView.AnimationCurveOption.Linear, () =>
					{
						view.ChangePositionAnimation(time, originalPositionX + shakeX(), originalPositionY, UIView.AnimationCurveOption.Linear, () =>
						{
							view.ChangePositionAnimation(time, originalPositionX - shakeX(), originalPositionY, UIView.AnimationCurveOption.Linear, () =>
							{
								view.ChangePositionAnimation(time, originalPositionX, originalPositionY, UIView.AnimationCurveOption.Linear, () =>
								{
									if (endOfAnimation != null) endOfAnimation();
								});
							});
						});
					});
				});
			});
		});
	}

	public static void TwinkleAnimation(UIView view, Color color = default(Color), Action endOfAnimation = null)
	{
		// An omitted colour compares equal to new Color(), so it falls back to red, and so does an
		// explicit all-zero colour.
		if (color.Equals(new Color()))
			color = Color.red;

		var time = 0.05f;
		var originalColor = view.backgroundColor;

		// The flash goes half colour, original, full colour, original, half colour, original, in
		// six 0.05s steps. Dividing a Color by 2 also halves its alpha.
		view.ChangeColorAnimation(time, color / 2, UIView.AnimationCurveOption.Linear, () =>
		{
			view.ChangeColorAnimation(time, originalColor, UIView.AnimationCurveOption.Linear, () =>
			{
				view.ChangeColorAnimation(time, color, UIView.AnimationCurveOption.Linear, () =>
				{
					view.ChangeColorAnimation(time, originalColor, UIView.AnimationCurveOption.Linear, () =>
					{
						view.ChangeColorAnimation(time, color / 2, UIView.AnimationCurveOption.Linear, () =>
						{
							view.ChangeColorAnimation(time, originalColor, UIView.AnimationCurveOption.Linear, () =>
							{
								if (endOfAnimation != null) endOfAnimation();
							});
						});
					});
				});
			});
		});
	}
}
