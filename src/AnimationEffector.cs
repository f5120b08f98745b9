/*
 * Loops one of several preset scale or alpha animations on a serialized UIView. The animation can
 * start automatically whenever the component is enabled. Each loop is a coroutine that waits on
 * WaitForUIAnimation between tweens and checks a flag once per cycle, so it can stop immediately
 * or after the current cycle finishes.
 */
using System.Collections;
using UnityEngine;

public class AnimationEffector : MonoBehaviour
{
	[SerializeField]
	UIView _thisView;

	[SerializeField]
	Type _type;

	[SerializeField]
	bool _isAwakeOnPlay = true;

	WaitForUIAnimation _wait;

	/// <summary>
	/// Stop(true) clears this flag so the current cycle finishes before the coroutine exits, and
	/// ClearAnimation sets it back to true.
	/// </summary>
	bool _loopAnimation = true;

	public enum Type
    {
		None,
		Bounce,
		AlphaBlink,
		FondForestButtonBounce,
	}

	private void OnEnable()
	{
		Init();

		if (_isAwakeOnPlay)
			Play();
	}

	/// <summary>
	/// Creates _wait once. ClearAnimation and every loop use _wait, so OnEnable runs this before
	/// Play.
	/// </summary>
	private void Init()
    {
		if (_wait == null)
			_wait = new WaitForUIAnimation(_thisView);
	}

	public void Play()
    {
		// Any running loop is cancelled, and view tweens and the flag are reset, so calling Play
		// again restarts the animation instead of stacking a second loop.
		StopAllCoroutines();

		ClearAnimation();

		switch (_type)
        {
			case Type.Bounce:
				StartCoroutine(CoBouncePlay());
				break;
			case Type.AlphaBlink:
				StartCoroutine(CoAlphaBlinkPlay());
				break;
			case Type.FondForestButtonBounce:
				StartCoroutine(CoFondForestButtonBounce());
				break;
			default:
				break;
        }
    }

	public void Stop(bool isSmooth = false)
    {
        if (isSmooth)
        {
			_loopAnimation = false;
        }
        else
        {
			// This stops the coroutine at once, but view tweens that have already started are not
			// stopped here.
			StopAllCoroutines();
		}
    }

	void ClearAnimation()
    {
		_thisView.StopAllAnimation(true);
		_wait.Clear();
		_loopAnimation = true;
	}

	IEnumerator CoBouncePlay()
    {
		_thisView.transform.localScale = new Vector3(1, 1, 1);
        while (_loopAnimation)
        {
			// One cycle is 1.0s: 0.1s up to 1.2 scale, 0.1s back to 1, then an empty PerformEvent
			// given 0.8f, where only its timing matters.
			yield return _wait.Wait(_thisView.ChangeScaleAnimation(0.1f, 1.2f, 1.2f, UIView.AnimationCurveOption.EaseIn));
			yield return _wait.Wait(_thisView.ChangeScaleAnimation(0.1f, 1f, 1f, UIView.AnimationCurveOption.EaseIn));

			yield return _wait.Wait(_thisView.PerformEvent(() =>
			{
			}, 0.8f));
		}
	}

	IEnumerator CoAlphaBlinkPlay()
	{
		_thisView.alpha = 0;

		while (_loopAnimation)
		{
			// One cycle is 1.7s: fade in over 0.5s, hold for 0.7f, then fade out over 0.5s,
			// starting from alpha 0.
			yield return _wait.Wait(_thisView.ChangeAlphaAnimation(0.5f, 1f, UIView.AnimationCurveOption.Linear));
			yield return _wait.Wait(_thisView.PerformEvent(() =>
			{
			}, 0.7f));
			yield return _wait.Wait(_thisView.ChangeAlphaAnimation(0.5f, 0, UIView.AnimationCurveOption.Linear));
		}
	}

	IEnumerator CoFondForestButtonBounce()
    {
		_thisView.transform.localScale = new Vector3(1, 1, 1);

		while (_loopAnimation)
		{
			// One cycle is 0.8s: four 0.2s linear steps going 0.97, 0.9, 0.97, then back to 1.
			yield return _wait.Wait(_thisView.ChangeScaleAnimation(0.2f, 0.97f, 0.97f, UIView.AnimationCurveOption.Linear));
			yield return _wait.Wait(_thisView.ChangeScaleAnimation(0.2f, 0.9f, 0.9f, UIView.AnimationCurveOption.Linear));
			yield return _wait.Wait(_thisView.ChangeScaleAnimation(0.2f, 0.97f, 0.97f, UIView.AnimationCurveOption.Linear));
			yield return _wait.Wait(_thisView.ChangeScaleAnimation(0.2f, 1, 1, UIView.AnimationCurveOption.Linear));
		}
	}
}
