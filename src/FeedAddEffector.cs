/*
 * Flies the view from a given world point back to its own resting position along a quadratic
 * Bézier curve, then hides it. PlayAddAnimation picks a random control point and starts a 0.3 s
 * size animation from 0 to 1. ApplyAnimation uses each frame's value as the curve parameter t
 * through ApplyPosition, and EndAnimation returns the view to the start point and deactivates it.
 */
using UnityEngine;
using System;

public class FeedAddEffector : MonoBehaviour
{
	[SerializeField]
	private UIView _thisView;
	
	private Vector2 _startWorldPostion;
	private Vector2 _viaWorldPostion;
	private Vector3 _endWorldPosition;
	
	/// <summary>
	/// The end point is the view's position at the first call; later calls reuse it because the
	/// animation moves the view itself.
	/// </summary>
	private bool _initEndWorndPosition;
	
	public void PlayAddAnimation (Vector2 startWorldPostion)
	{
		if (!_initEndWorndPosition) {
			_endWorldPosition = _thisView.transform.position;
			_initEndWorndPosition = true;
		}
		
		_startWorldPostion = startWorldPostion;
		
		float minX = Mathf.Min(_startWorldPostion.x, _endWorldPosition.x);
		float maxX = Mathf.Max(_startWorldPostion.x, _endWorldPosition.x);
		// The control point takes a random x between start and end at the start's height, so each
		// flight curves differently.
		_viaWorldPostion = new Vector2(UnityEngine.Random.Range(minX, maxX), _startWorldPostion.y);
		
		_thisView.gameObject.SetActive(true);
		_thisView.transform.position = new Vector3(_startWorldPostion.x, _startWorldPostion.y, _endWorldPosition.z);
		_thisView.StopAllAnimation();
		_thisView.width = 0;
		_thisView.ChangeSizeAnimation(0.3f, 1f, 0, UIView.AnimationCurveOption.EaseOut, 
			new UIViewAnimationInfo.AnimationCompleteDelegateMethod(EndAnimation), 
			new UIViewAnimationInfo.ApplyAnimationDelegateMethod(ApplyAnimation), 
			null);
	}
	
	private void EndAnimation () {
		ApplyPosition(0);
		
		_thisView.gameObject.SetActive(false);
	}
	
	private void ApplyAnimation (UIViewAnimationInfo animationInfo)
	{
		float value = (animationInfo as UIViewAnimationInfo_Float).currentValue;
		
		ApplyPosition(value);
	}
	
	private void ApplyPosition (float value)
	{
		_thisView.transform.position = GetBezierCurvePosition(_startWorldPostion, _endWorldPosition, _viaWorldPostion, value, _endWorldPosition.z);
	}

	private Vector3 GetBezierCurvePosition (Vector2 startPosition, Vector2 goalPosition, Vector2 position, float value, float zPosition)
	{
		float a, b;
		// Quadratic Bézier: (1−t)²·start + 2(1−t)t·via + t²·goal. For example, t = 0.5 gives
		// 0.25·start + 0.5·via + 0.25·goal.
		float valueOfPow2 =  value * value;
		a = 1f - value; 
		b = a * a;
		return new Vector3 (startPosition.x * b + 2f * position.x*a*value + goalPosition.x * valueOfPow2, 
		                    startPosition.y * b + 2f * position.y*a*value + goalPosition.y * valueOfPow2, zPosition);
	}
}
