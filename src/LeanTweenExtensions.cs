/*
 * Animations on a GameObject or RectTransform under the names the UIView animations have. An object
 * that carries a UIView hands the call to that view; any other object is tweened with LeanTween
 * over game time (position and scale on its transform, alpha on its CanvasGroup or graphics).
 */
using System;
using UnityEngine;

public static class LeanTweenExtensions
{
	/// <summary>
	/// isGoToEnd only reaches the UIView; without one, every LeanTween tween on the object is
	/// cancelled and the flag is not used.
	/// </summary>
	public static void StopAllAnimation(this GameObject gameObject, bool isGoToEnd)
	{
		UIView view = gameObject.GetComponent<UIView>();
		if (view != null)
			view.StopAllAnimation(isGoToEnd);
		else
			LeanTween.cancel(gameObject);
	}

	public static void SetAlpha(this GameObject gameObject, float alpha)
	{
		UIView view = gameObject.GetComponent<UIView>();
		if (view != null)
			view.alpha = alpha;
		else
			LeanTween.alpha(gameObject, alpha, 0f);
	}

	public static void MovePosition(this GameObject gameObject, float distanceX, float distanceY, float distanceZ = 0f)
	{
		UIView view = gameObject.GetComponent<UIView>();
		if (view != null)
			view.MovePosition(distanceX, distanceY, distanceZ);
		else
			gameObject.transform.localPosition += new Vector3(distanceX, distanceY, distanceZ);
	}

	public static void ChangeAlphaAnimation(this GameObject gameObject, float duration, float goalAlpha, LeanTweenType tweenType = LeanTweenType.linear, Action complete = null, float delay = 0f)
	{
		UIView view = gameObject.GetComponent<UIView>();
		if (view == null)
		{
			// Without a UIView, the delay, ease and callback all go straight to LeanTween.
			LeanTween.alpha(gameObject, goalAlpha, duration).setEase(tweenType).setDelay(delay).setOnComplete(complete);
		}
		else if (delay > 0f)
		{
			// The UIView call takes no delay, so its start is handed to PerformEvent with the
			// delay in seconds.
			view.PerformEvent(() => view.ChangeAlphaAnimation(duration, goalAlpha, CurveOption(tweenType), CompleteDelegate(complete)), delay);
		}
		else
		{
			view.ChangeAlphaAnimation(duration, goalAlpha, CurveOption(tweenType), CompleteDelegate(complete));
		}
	}

	public static void ChangePositionAnimation(this GameObject gameObject, float duration, float goalX, float goalY, LeanTweenType tweenType, Action complete = null)
	{
		UIView view = gameObject.GetComponent<UIView>();
		// Without a UIView, the goal keeps the object's current local z, so only x and y are
		// tweened.
		if (view != null)
			view.ChangePositionAnimation(duration, goalX, goalY, CurveOption(tweenType), CompleteDelegate(complete));
		else
			LeanTween.moveLocal(gameObject, new Vector3(goalX, goalY, gameObject.transform.localPosition.z), duration).setEase(tweenType).setOnComplete(complete);
	}

	public static void ChangePositionAnimation(this RectTransform rectTransform, float duration, float goalX, float goalY, LeanTweenType tweenType, Action complete = null)
	{
		// Forwards to the GameObject overload, so a UIView on the same object still takes the
		// call.
		rectTransform.gameObject.ChangePositionAnimation(duration, goalX, goalY, tweenType, complete);
	}

	/// <summary>
	/// As with moves, the LeanTween goal scale keeps the current localScale.z.
	/// </summary>
	public static void ChangeScaleAnimation(this RectTransform rectTransform, float duration, float goalX, float goalY, LeanTweenType tweenType, Action complete = null)
	{
		UIView view = rectTransform.GetComponent<UIView>();
		if (view != null)
			view.ChangeScaleAnimation(duration, goalX, goalY, CurveOption(tweenType), CompleteDelegate(complete));
		else
			LeanTween.scale(rectTransform.gameObject, new Vector3(goalX, goalY, rectTransform.localScale.z), duration).setEase(tweenType).setOnComplete(complete);
	}

	/// <summary>
	/// Maps LeanTween eases onto the three UIView curves; anything not linear and not one of the
	/// listed ease-ins becomes EaseOut, so easeInOutQuad gives EaseOut.
	/// </summary>
	private static UIView.AnimationCurveOption CurveOption(LeanTweenType tweenType)
	{
		switch (tweenType)
		{
			case LeanTweenType.linear:
				return UIView.AnimationCurveOption.Linear;
			case LeanTweenType.easeInQuart:
			case LeanTweenType.easeInExpo:
			case LeanTweenType.easeInCirc:
				return UIView.AnimationCurveOption.EaseIn;
			default:
				return UIView.AnimationCurveOption.EaseOut;
		}
	}

	/// <summary>
	/// Wraps the Action in the UIView delegate type; a null action stays null, so the view gets no
	/// callback.
	/// </summary>
	private static UIViewAnimationInfo.AnimationCompleteDelegateMethod CompleteDelegate(Action complete)
	{
		if (complete == null)
			return null;
		return () => complete();
	}
}
