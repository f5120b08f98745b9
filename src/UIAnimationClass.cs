/*
 * Drives UIView tween animations. Each info object holds a start and goal value, a duration, a
 * curve option and a repeat count. CalculateAnimation advances an info by one frame's delta time,
 * writes the interpolated value into the subclass's currentValue and passes the info to its apply
 * delegates. The constructor turns the curve into a per-component rate coefficient and constant
 * once, and each step evaluates a closed-form position from them. The typed subclasses for float,
 * int and two- to four-component vectors differ only in how many components they run through that
 * math, while the blank one just measures time. WaitForUIAnimation lets a coroutine on a UIView
 * wait until every info in a group reports done.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#region Wait UIAnimation	Coroutine
/// <summary>
/// UIAnimation 대기 Coroutine class. UIAnimation이 끝난 후 처리할 쥐를 할 수 있다.
/// </summary>
public class WaitForUIAnimation
{
    /// <summary>
    /// The view whose StartCoroutine runs the waiting loop.
    /// </summary>
    private UIView		_thisView = null;
	/// <summary>
	/// Non-null exactly while a wait is pending; Clear or the end of the loop resets it so the
	/// object can be reused.
	/// </summary>
	private UIViewAnimationInfo[] _animationInfos = null;

	public WaitForUIAnimation(UIView view)
	{
		_thisView = view;
	}
	
	public void Clear()
	{
		// Setting this to null makes the running loop exit on its next check, which ends the wait
		// early.
		_animationInfos = null;
	}
	
	public Coroutine Wait(UIViewAnimationInfo[] animationInfos)
	{
		// Only one wait runs at a time: calling Wait again before the first wait ends logs an
		// error and throws.
		if (_animationInfos != null)
		{
			Debug.LogError("Error WaitForUIAnimation");
			throw new Exception("WaitForUIAnimation");
		}

		_animationInfos = animationInfos;
		return _thisView.StartCoroutine(Start());
	}
	
	private IEnumerator Start()
	{
		bool isDone = false;

		for (;;)
		{
			if (_animationInfos == null) break;
				
			// Every info must be done. The check stops at the first unfinished one, and an empty
			// array counts as done on the first pass, so the coroutine then ends without yielding.
			isDone = true;

			for (int i = 0; i < _animationInfos.Length; i++)
			{
				isDone = isDone && _animationInfos[i].isDone;
				if (isDone == false) break;
			}

			if (isDone) break;
			
			// Polls once per frame.
			yield return 0;
		}
		
		_animationInfos = null;
	}
}

#endregion Wait UIAnimation Coroutine

#region Abstract Animation
public class UIViewAnimationInfo
{
    /// <summary>
    /// Each typed subclass hides this field with a typed one of the same name, so this object field
    /// stays null for them. Apply delegates must cast the info to its subclass to read the value.
    /// </summary>
    public object currentValue = null;
    protected UIView.AnimationCurveOption animationCurveOption;
    protected float animationDuration = 0f;
    protected float passAnimationDuration = 0f;
    /// <summary>
    /// Plays left before the info is done; it is decremented each time a play reaches its end.
    /// </summary>
    protected int animationRepeatTime;
    public ApplyAnimationDelegateMethod applyAnimationDelegate = null;
    public ApplyAnimationDelegateMethod customApplyAnimationDelegate = null;
    public AnimationCompleteDelegateMethod animationCompleteDelegate = null;
    private bool _isDone = false;

	public bool isDone
	{
		get
		{
			return _isDone;
		}
	}

	public delegate void ApplyAnimationDelegateMethod(UIViewAnimationInfo animationInfo);
	public delegate void AnimationCompleteDelegateMethod();

	public bool CalculateAnimation(float deltaTime)
    {
        // Reset on every step, so done is reported only by the step that finishes the last play.
        _isDone = false;
        // Elapsed time is clamped to the duration: with duration 0.25 and steps of 0.1 it goes
        // 0.1, 0.2, 0.25. A duration of 0 reaches its end on the first step.
        passAnimationDuration = passAnimationDuration + deltaTime > animationDuration ? animationDuration : passAnimationDuration + deltaTime;

        // The final step copies the goal instead of evaluating the curve, so the last applied
        // value equals the goal exactly.
        if (passAnimationDuration == animationDuration)
        {
            LastCalcuateAnimation();
        }
        else
        {
            CalculateAnimationResult();
        }
        // The built-in apply delegate runs before the custom one, and both run after currentValue
        // has been updated.
        if (applyAnimationDelegate != null)
        {
            applyAnimationDelegate(this);
        }
        if (customApplyAnimationDelegate != null)
        {
            customApplyAnimationDelegate(this);
        }

        if (passAnimationDuration >= animationDuration)
        {
            // With a repeat count of 2, the first end leaves 1 and restarts time at 0, and the
            // second end reaches 0 and reports done. A starting count of 0 or less never reaches
            // 0, so the info keeps replaying.
            animationRepeatTime--;

            if (animationRepeatTime == 0)
            {
                _isDone = true;
            }
            else
            {
                passAnimationDuration = 0f;
            }
        }

		return _isDone;
    }
    /// <summary>
    /// CalculateAnimation never calls the completion delegate; this is the only place in this code
    /// that runs it.
    /// </summary>
    public void CallAnimationEndDelegate()
    {
        if (animationCompleteDelegate != null)
        {
            animationCompleteDelegate();
        }
    }
    /**
     * 동작만, 콜백 호출하지 마
     */
    public virtual void Stop()
    {
        // Makes the next CalculateAnimation take the final branch: it writes the goal, runs the
        // apply delegates and, with one play left, reports done.
        passAnimationDuration = animationDuration;
        animationRepeatTime	= 1;
    }
    virtual protected void InitAnimationDecisionValue()
    {
    }
    virtual protected void CalculateAnimationResult()
    {
    }
    virtual protected void LastCalcuateAnimation()
    {
    }
    /// <summary>
    /// Turns the total change into a rate of change, rate(t) = coefficient * t + constant. For a
    /// change of 10 over a duration of 2, Linear gives 0*t + 5, EaseIn gives 5*t + 0, and EaseOut
    /// gives -5*t + 10. Any other curve option leaves both outputs unchanged.
    /// </summary>
    protected void CalculateAnimationDecisionValue(float deltaValue, ref float coefficient, ref float constant)
    {
        switch (animationCurveOption)
        {
            case UIView.AnimationCurveOption.Linear :
				coefficient = 0;
				constant = deltaValue / animationDuration;
                break;
            case UIView.AnimationCurveOption.EaseIn:
                coefficient = 2.0f * deltaValue / (animationDuration * animationDuration);
				constant = 0.0f;
                break;
            case UIView.AnimationCurveOption.EaseOut:
                coefficient = -2.0f * deltaValue / (animationDuration * animationDuration);
                constant = 2.0f * deltaValue / animationDuration;
                break;
        }
    }
    protected float CalculateAnimationResultValue(float startValue, float goalValue, float coefficient, float constant)
    {
        // Both terms are zero when the change is zero, so the goal, which then equals the start,
        // is returned directly.
        if (coefficient == 0 && constant == 0)
        {
            return goalValue;
        }

        // Each curve integrates its rate. Linear gives start + delta*t/D, EaseIn gives start +
        // delta*t²/D², and EaseOut gives goal - delta*(D-t)²/D². With start 0, change 10, D 2 and
        // t 1 these give 5, 2.5 and 7.5.
        float changePerDuration = coefficient * passAnimationDuration + constant;
        switch (animationCurveOption)
        {
            case UIView.AnimationCurveOption.Linear :
                return startValue + passAnimationDuration * changePerDuration;
            case UIView.AnimationCurveOption.EaseIn :
                return startValue + passAnimationDuration * changePerDuration * 0.5f;
            case UIView.AnimationCurveOption.EaseOut :
                return startValue + (goalValue - startValue) - (animationDuration - passAnimationDuration) * changePerDuration * 0.5f;
        }

        return goalValue;
    }
}

public class UIViewAnimationInfo_Blank : UIViewAnimationInfo
{
    /// <summary>
    /// Interpolates nothing; only its timing, repeat count and completion delegate matter.
    /// </summary>
    public UIViewAnimationInfo_Blank(float _duration, AnimationCompleteDelegateMethod _animationComplete = null, int _animationRepeatTime= 1)
    {
        animationDuration		= _duration;
        passAnimationDuration	= 0.0f;
        animationRepeatTime		= _animationRepeatTime;
        animationCompleteDelegate = _animationComplete;
    }
    public override void Stop()
    {
        base.Stop();
        // Unlike the base Stop, this also drops the completion delegate, so a later
        // CallAnimationEndDelegate does nothing.
        animationCompleteDelegate = null;
	}
}

public class UIViewAnimationInfo_Vector4 : UIViewAnimationInfo
{
    public new Vector4 currentValue;
    protected Vector4 coefficient;
    protected Vector4 constant;
    protected Vector4 startValue;
    protected Vector4 goalValue;
    protected Vector4 deltaValue;
    public UIViewAnimationInfo_Vector4(float _duration, Vector4 _startValue, Vector4 _goalValue, ApplyAnimationDelegateMethod _applyAnimationDelegate, UIView.AnimationCurveOption _animationCurveOption = UIView.AnimationCurveOption.Linear, AnimationCompleteDelegateMethod _animationComplete = null, ApplyAnimationDelegateMethod _customApplyAnimationDelegate = null, int _animationRepeatTime= 1)
    {
        animationDuration		= _duration;
        passAnimationDuration	= 0.0f;
        animationRepeatTime		= _animationRepeatTime;
        // currentValue starts at the start value, so a reader before the first step still sees a
        // valid value.
        startValue				= currentValue = _startValue;
        goalValue				= _goalValue;
        // The per-component change feeds InitAnimationDecisionValue, which runs last because it
        // needs the duration, curve and change already set.
        deltaValue				= goalValue - startValue;
        applyAnimationDelegate	= _applyAnimationDelegate;
        animationCurveOption	= _animationCurveOption;
        animationCompleteDelegate = _animationComplete;
        customApplyAnimationDelegate = _customApplyAnimationDelegate;
        InitAnimationDecisionValue();
    }
    override protected void InitAnimationDecisionValue()
    {
        float tempCoefficientX = 0.0f, tempCoefficientY = 0.0f, tempCoefficientZ = 0.0f, tempCoefficientW = 0.0f;
        float tempConstantX = 0.0f, tempConstantY = 0.0f, tempConstantZ = 0.0f, tempConstantW = 0.0f;

        // Each component gets its own coefficient and constant from its own change.
        CalculateAnimationDecisionValue(deltaValue.x, ref tempCoefficientX, ref tempConstantX);
        CalculateAnimationDecisionValue(deltaValue.y, ref tempCoefficientY, ref tempConstantY);
        CalculateAnimationDecisionValue(deltaValue.z, ref tempCoefficientZ, ref tempConstantZ);
        CalculateAnimationDecisionValue(deltaValue.w, ref tempCoefficientW, ref tempConstantW);
        
        coefficient = new Vector4(tempCoefficientX, tempCoefficientY, tempCoefficientZ, tempCoefficientW);
        constant	= new Vector4(tempConstantX, tempConstantY, tempConstantZ, tempConstantW);
    }
    override protected void CalculateAnimationResult()
    {
        // Components are evaluated independently, and a component with no change returns its goal.
        currentValue = new Vector4(CalculateAnimationResultValue(startValue.x, goalValue.x, coefficient.x, constant.x), CalculateAnimationResultValue(startValue.y, goalValue.y, coefficient.y, constant.y), CalculateAnimationResultValue(startValue.z, goalValue.z, coefficient.z, constant.z), CalculateAnimationResultValue(startValue.w, goalValue.w, coefficient.w, constant.w));
    }
    override protected void LastCalcuateAnimation()
    {
        currentValue = goalValue;
    }
}
/// <summary>
/// Follows the same scheme as the Vector4 info, with three components.
/// </summary>
public class UIViewAnimationInfo_Vector3 : UIViewAnimationInfo
{
    public new Vector3 currentValue;
    protected Vector3 coefficient;
    protected Vector3 constant;
    protected Vector3 startValue;
    protected Vector3 goalValue;
    protected Vector3 deltaValue;
    public UIViewAnimationInfo_Vector3(float _duration, Vector3 _startValue, Vector3 _goalValue, ApplyAnimationDelegateMethod _applyAnimationDelegate, UIView.AnimationCurveOption _animationCurveOption = UIView.AnimationCurveOption.Linear, AnimationCompleteDelegateMethod _animationComplete = null, ApplyAnimationDelegateMethod _customApplyAnimationDelegate = null, int _animationRepeatTime= 1)
    {
        animationDuration		= _duration;
        passAnimationDuration	= 0.0f;
        animationRepeatTime		= _animationRepeatTime;
        startValue				= currentValue = _startValue;
        goalValue				= _goalValue;
        deltaValue				= goalValue - startValue;
        applyAnimationDelegate	= _applyAnimationDelegate;
        animationCurveOption	= _animationCurveOption;
        animationCompleteDelegate = _animationComplete;
        customApplyAnimationDelegate = _customApplyAnimationDelegate;
        InitAnimationDecisionValue();
    }
    override protected void InitAnimationDecisionValue()
    {
        float tempCoefficientX = 0.0f, tempCoefficientY = 0.0f, tempCoefficientZ = 0.0f;
        float tempConstantX = 0.0f, tempConstantY = 0.0f, tempConstantZ = 0.0f;

        CalculateAnimationDecisionValue(deltaValue.x, ref tempCoefficientX, ref tempConstantX);
        CalculateAnimationDecisionValue(deltaValue.y, ref tempCoefficientY, ref tempConstantY);
        CalculateAnimationDecisionValue(deltaValue.z, ref tempCoefficientZ, ref tempConstantZ);
        
        coefficient = new Vector3(tempCoefficientX, tempCoefficientY, tempCoefficientZ);
        constant = new Vector3(tempConstantX, tempConstantY, tempConstantZ);
    }
    override protected void CalculateAnimationResult()
    {
        currentValue = new Vector3(CalculateAnimationResultValue(startValue.x, goalValue.x, coefficient.x, constant.x), CalculateAnimationResultValue(startValue.y, goalValue.y, coefficient.y, constant.y), CalculateAnimationResultValue(startValue.z, goalValue.z, coefficient.z, constant.z));
    }
    override protected void LastCalcuateAnimation()
    {
        currentValue = goalValue;
    }
}
/// <summary>
/// Follows the same scheme as the Vector4 info, with two components.
/// </summary>
public class UIViewAnimationInfo_Vector2 : UIViewAnimationInfo
{
    public new Vector2 currentValue;
    protected Vector2 coefficient;
    protected Vector2 constant;
    protected Vector2 startValue;
    protected Vector2 goalValue;
    protected Vector2 deltaValue;
    public UIViewAnimationInfo_Vector2(float _duration, Vector2 _startValue, Vector2 _goalValue, ApplyAnimationDelegateMethod _applyAnimationDelegate, UIView.AnimationCurveOption _animationCurveOption = UIView.AnimationCurveOption.Linear, AnimationCompleteDelegateMethod _animationComplete = null, ApplyAnimationDelegateMethod _customApplyAnimationDelegate = null, int _animationRepeatTime= 1)
    {
        animationDuration		= _duration;
        passAnimationDuration	= 0.0f;
        animationRepeatTime		= _animationRepeatTime;
        startValue				= currentValue = _startValue;
        goalValue				= _goalValue;
        deltaValue				= goalValue - startValue;
        applyAnimationDelegate	= _applyAnimationDelegate;
        animationCurveOption	= _animationCurveOption;
        animationCompleteDelegate = _animationComplete;
        customApplyAnimationDelegate = _customApplyAnimationDelegate;

        InitAnimationDecisionValue();
    }
    override protected void InitAnimationDecisionValue()
    {
        float tempCoefficientX = 0.0f, tempCoefficientY = 0.0f;
        float tempConstantX = 0.0f, tempConstantY = 0.0f;

        CalculateAnimationDecisionValue(deltaValue.x, ref tempCoefficientX, ref tempConstantX);
        CalculateAnimationDecisionValue(deltaValue.y, ref tempCoefficientY, ref tempConstantY);
        
        coefficient = new Vector2(tempCoefficientX, tempCoefficientY);
        constant = new Vector2(tempConstantX, tempConstantY);
    }
    override protected void CalculateAnimationResult()
    {
        currentValue = new Vector2(CalculateAnimationResultValue(startValue.x, goalValue.x, coefficient.x, constant.x), CalculateAnimationResultValue(startValue.y, goalValue.y, coefficient.y, constant.y));
    }
    override protected void LastCalcuateAnimation()
    {
        currentValue = goalValue;
    }
}
public class UIViewAnimationInfo_Float : UIViewAnimationInfo
{
    public new float currentValue;
    protected float coefficient;
    protected float constant;
    protected float startValue;
    protected float goalValue;
    protected float deltaValue;
    public UIViewAnimationInfo_Float(float _duration, float _startValue, float _goalValue, ApplyAnimationDelegateMethod _applyAnimationDelegate, UIView.AnimationCurveOption _animationCurveOption = UIView.AnimationCurveOption.Linear, UIViewAnimationInfo.AnimationCompleteDelegateMethod _animationComplete = null, ApplyAnimationDelegateMethod _customApplyAnimationDelegate = null, int _animationRepeatTime= 1)
    {
        animationDuration		= _duration;
        passAnimationDuration	= 0.0f;
        animationRepeatTime		= _animationRepeatTime;
        startValue				= currentValue = _startValue;
        goalValue				= _goalValue;
        deltaValue				= goalValue - startValue;
        applyAnimationDelegate	= _applyAnimationDelegate;
        animationCurveOption	= _animationCurveOption;
        animationCompleteDelegate = _animationComplete;
        customApplyAnimationDelegate = _customApplyAnimationDelegate;
        InitAnimationDecisionValue();
    }
    override protected void InitAnimationDecisionValue()
    {
        // A single value needs no temporaries; the base helper writes straight into the fields.
        CalculateAnimationDecisionValue(deltaValue, ref coefficient, ref constant);
    }
    override protected void CalculateAnimationResult()
    {
        currentValue = CalculateAnimationResultValue(startValue, goalValue, coefficient, constant);
    }
    override protected void LastCalcuateAnimation()
    {
        currentValue = goalValue;
    }
}
public class UIViewAnimationInfo_Int : UIViewAnimationInfo
{
    public new int currentValue;
    /// <summary>
    /// The rate terms stay float so fractional progress is kept between steps; only the result is
    /// converted.
    /// </summary>
    protected float coefficient;
    protected float constant;
    protected int startValue;
    protected int goalValue;
    protected int deltaValue;
    public UIViewAnimationInfo_Int(float _duration, int _startValue, int _goalValue, ApplyAnimationDelegateMethod _applyAnimationDelegate, UIView.AnimationCurveOption _animationCurveOption = UIView.AnimationCurveOption.Linear, AnimationCompleteDelegateMethod _animationComplete = null, ApplyAnimationDelegateMethod _customApplyAnimationDelegate = null, int _animationRepeatTime= 1)
    {
        animationDuration		= _duration;
        passAnimationDuration	= 0.0f;
        animationRepeatTime		= _animationRepeatTime;
        startValue				= currentValue = _startValue;
        goalValue				= _goalValue;
        deltaValue				= goalValue - startValue;
        applyAnimationDelegate	= _applyAnimationDelegate;
        animationCurveOption	= _animationCurveOption;
        animationCompleteDelegate = _animationComplete;
        customApplyAnimationDelegate = _customApplyAnimationDelegate;
        InitAnimationDecisionValue();
    }
    override protected void InitAnimationDecisionValue()
    {
        CalculateAnimationDecisionValue(deltaValue, ref coefficient, ref constant);
    }
    override protected void CalculateAnimationResult()
    {
        // The cast truncates toward zero: start 0, goal 10, Linear, D 1 and t 0.55 give 5.5, which
        // is stored as 5. The last step still lands exactly on the goal.
        currentValue = (int)CalculateAnimationResultValue(startValue, goalValue, coefficient, constant);
    }
    override protected void LastCalcuateAnimation()
    {
        currentValue = goalValue;
    }
}

#endregion UIAnimationInfo
