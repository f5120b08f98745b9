/*
 * Sets the width of a sliced image so it shows currentValue as a share of maxValue, up to
 * _maxGaugeWidth. The setters and SetValue call Commit, which stops any running animation and
 * applies the new width at once. ChangeCurrentValueAnimation instead stores the goal value and
 * animates the width, passing each frame through ChangeValue. ChangeValue shrinks the image's
 * fixed end regions when the width falls below their sum, and _type decides which end gives way
 * first.
 */
using UnityEngine;

public class Gauge : MonoBehaviour
{
	/// <summary>
	/// Selects which end's fixed region shrinks first when the gauge is narrower than both fixed
	/// regions together.
	/// </summary>
	public enum Type
	{
		Left,
		Center,
		Right
	}
	
#region Field
	[SerializeField]
	private float _maxGaugeWidth;
	[SerializeField]
	private float _maxValue;
	[SerializeField]
	private float _currentValue;
	
	[SerializeField]
	private Type _type;
	
	public UISlicedImageView gaugeImageView;
	[SerializeField] private float fixedSizeByLeft = 5;
	[SerializeField] private float fixedSizeByRight = 5;
#endregion

#region Properties
	public float maxValue
	{
		get { 
			return _maxValue;
		}
		set { 
			if ( _maxValue != value ) {
				_maxValue = value; 
				Commit();
			}
		}
	}
	
	public float currentValue
	{
		get { 
			return _currentValue;
		}
		set {
			if ( _currentValue != value ) {
				_currentValue = value; 
				Commit();
			}
		}
	}
	
	public float maxGaugeWidth
	{
		get { 
			return _maxGaugeWidth;
		}
	}
	public float currentGaugeWidth
	{
		get { 
			return GetGaugeWidth(_currentValue);
		}
	}
#endregion

#region InitTouchs
	// Use this for initialization
	void Start ()
	{
		Commit ();
	}

	[ContextMenu("RedrawObject %w")]
	public void Redraw()
	{
		Commit ();
	}
	
	public void SetValue (float currentValue, float maxValue)
	{
		if (_currentValue == currentValue && _maxValue == maxValue) {
			return;
		}
		
		_currentValue = currentValue;
		_maxValue = maxValue;
		
		Commit ();
	}
#endregion
	
	/// <summary>
	/// Returns the duration used, or 0 when the gauge is already at the goal. With useRatioTime the
	/// duration scales with the distance travelled: for max 100, moving from 20 to 70 with duration
	/// 2 takes 1. _currentValue takes the goal value immediately, so readers see the goal while the
	/// animation runs.
	/// </summary>
	public float ChangeCurrentValueAnimation (float duration, float goalValue, bool useRatioTime = false, 
		UIViewAnimationInfo.AnimationCompleteDelegateMethod animationCompleteDelegate = null, 
		UIViewAnimationInfo.ApplyAnimationDelegateMethod applyAnimationDelegate = null)
	{
		if (_currentValue != goalValue) {
			UIViewAnimationInfo.ApplyAnimationDelegateMethod tempApplyAnimationDelegate = 
				(UIViewAnimationInfo animationInfo) => {
					ApplyChangeSize(animationInfo);
					
					if (applyAnimationDelegate != null) {
						applyAnimationDelegate(animationInfo);
					}
				};
				
			float ratio = 1;
			// With a max of zero the ratio stays 1, so the full duration is used.
			if (maxValue != 0) {
				ratio = Mathf.Abs(goalValue - _currentValue) / maxValue;
			}
			if (useRatioTime) {
				duration *= ratio;
			}
		
			_currentValue = goalValue;
			float goalWidth = CalculateCurrentWidth();
			
			gaugeImageView.ChangeSizeAnimation(duration, 
				goalWidth, gaugeImageView.height, UIView.AnimationCurveOption.Linear,
				animationCompleteDelegate,
				tempApplyAnimationDelegate
			);
			
			return duration;
		}
		
		return 0;
	}

	public void StopAnimation ()
	{
		gaugeImageView.StopAllAnimation();
	}
	
	public float GetGaugeWidth (float value)
	{
		return value / _maxValue * _maxGaugeWidth;
	}
	
	private void Commit ()
	{
		StopAnimation();
		
		ChangeValue(CalculateCurrentWidth());
	}
	
	private void ApplyChangeSize (UIViewAnimationInfo animationInfo)
	{
		float width = (animationInfo as UIViewAnimationInfo_Float).currentValue;
		
		ChangeValue(width);
	}
	
	private void ChangeValue (float currentGaugeWidth)
	{
		gaugeImageView.width = currentGaugeWidth;
		
		// overFix is how far the width falls short of both fixed regions. For Left with regions
		// 5/5 and width 3, overFix is 7, so left becomes 5−max(2,0)=3 and right becomes
		// 5−min(7,5)=0. Center instead gives 1.5 to each side.
		float overFix = fixedSizeByLeft + fixedSizeByRight - currentGaugeWidth;
		if (overFix > 0) {
			switch (_type) {
			case Type.Left:
				gaugeImageView.fixedRegionLeft = fixedSizeByLeft - Mathf.Max(overFix - fixedSizeByRight, 0);
				gaugeImageView.fixedRegionRight = fixedSizeByRight - Mathf.Min(overFix, fixedSizeByRight);
				break;
			case Type.Center:
				gaugeImageView.fixedRegionLeft = fixedSizeByLeft - overFix * 0.5f;
				gaugeImageView.fixedRegionRight = fixedSizeByRight - overFix * 0.5f;
				break;
			case Type.Right:
				gaugeImageView.fixedRegionLeft = fixedSizeByLeft - Mathf.Min(overFix, fixedSizeByLeft);
				gaugeImageView.fixedRegionRight = fixedSizeByRight - Mathf.Max(overFix - fixedSizeByLeft, 0);
				break;
			}
		} else {
			gaugeImageView.fixedRegionLeft = fixedSizeByLeft;
			gaugeImageView.fixedRegionRight = fixedSizeByRight;
		}
	}
	
	private float CalculateCurrentWidth ()
	{
		// A negative value is clamped to 0 and written back to _currentValue.
		if (_currentValue < 0)
			_currentValue = 0;

		float ratio = 0;
		
		// A max of 0 gives an empty gauge; the ratio is capped at 1, so values above max fill the
		// gauge exactly.
		if (_maxValue != 0) {
			ratio = Mathf.Min(_currentValue / _maxValue, 1);
		}
		
		return ratio * _maxGaugeWidth;
	}
}
