// Stand-in for LeanTween's LTDescr: one tween, set up by chained calls (ease, delay, time scale,
// update and completion callbacks). An exception thrown by a callback is logged as the player
// loop logs a script's, and the other tweens go on.
using System;
using UnityEngine;

public class LTDescr
{
	internal GameObject _target;
	internal float _time;
	internal float _passed;
	internal float _delay;
	internal bool _ignoreTimeScale;
	internal bool _started;
	internal Action _begin;
	internal Action<float> _apply;
	Func<float, float> _ease = t => t;
	Action<float> _onUpdateFloat;
	Action<Color> _onUpdateColor;
	Action _onComplete;

	public int uniqueId { get; internal set; }

	public LTDescr setEase(LeanTweenType easeType)
	{
		_ease = t => LeanTween.Ease(easeType, t);
		return this;
	}

	public LTDescr setEaseInOutQuint()
	{
		_ease = LeanTween.EaseInOutQuint;
		return this;
	}

	public LTDescr setEasePunch()
	{
		_ease = LeanTween.Punch;
		return this;
	}

	public LTDescr setDelay(float delay)
	{
		_delay = delay;
		return this;
	}

	public LTDescr setIgnoreTimeScale(bool useUnScaledTime)
	{
		_ignoreTimeScale = useUnScaledTime;
		return this;
	}

	public LTDescr setOnUpdate(Action<float> onUpdate)
	{
		_onUpdateFloat = onUpdate;
		return this;
	}

	public LTDescr setOnUpdate(Action<Color> onUpdate)
	{
		_onUpdateColor = onUpdate;
		return this;
	}

	public LTDescr setOnComplete(Action onComplete)
	{
		_onComplete = onComplete;
		return this;
	}

	internal void Begin()
	{
		_started = true;
		Run(_begin);
	}

	internal void Apply(float ratio)
	{
		if (_apply != null)
			Run(() => _apply(_ease(ratio)));
	}

	internal void OnValue(float value)
	{
		_onUpdateFloat?.Invoke(value);
	}

	internal void OnValue(Color value)
	{
		_onUpdateColor?.Invoke(value);
	}

	internal void Complete()
	{
		Run(_onComplete);
	}

	static void Run(Action action)
	{
		if (action == null)
			return;
		try
		{
			action();
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
	}
}
