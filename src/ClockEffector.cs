/*
 * Plays a looping clock effect. SetClockEffector runs ClockEffect after 1 s and then every 5 s,
 * and OffClockEffector stops the repeats and hides both images.
 */
using UnityEngine;

public class ClockEffector : MonoBehaviour
{
	[SerializeField]
	private UIImageView clockEffect;

	[SerializeField]
	private UIImageView clockImage;

	private void Start()
	{
	}

	public void SetClockEffector()
	{
		// Each call adds another repeating schedule, so calling it twice runs two overlapping
		// loops.
		InvokeRepeating("ClockEffect", 1f, 5f);
	}

	private void ClockEffect()
	{
		clockImage.ChangeAlphaAnimation(2f, 1f);
		clockEffect.gameObject.SetActive(true);
		clockEffect.SetTk2dImage("clock_1");
		// The chained steps fade out, swap to clock_2, fade in, fade out, swap back to clock_1 and
		// fade in. They take 1.5 + 1 + 1.5 + 1 = 5 s, matching the repeat interval.
		clockEffect.ChangeAlphaAnimation(1.5f, 0f, UIView.AnimationCurveOption.EaseIn, delegate
		{
			clockEffect.SetTk2dImage("clock_2");
			clockEffect.ChangeAlphaAnimation(1f, 1f, UIView.AnimationCurveOption.EaseOut, delegate
			{
				clockEffect.ChangeAlphaAnimation(1.5f, 0f, UIView.AnimationCurveOption.EaseIn, delegate
				{
					clockEffect.SetTk2dImage("clock_1");
					clockEffect.ChangeAlphaAnimation(1f, 1f, UIView.AnimationCurveOption.EaseOut, delegate
					{
					});
				});
			});
		});
	}

	private void Update()
	{
	}

	public void OffClockEffector()
	{
		CancelInvoke("ClockEffect");
		clockImage.gameObject.SetActive(false);
		clockEffect.gameObject.SetActive(false);
	}
}
