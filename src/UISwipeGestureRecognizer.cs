/*
 * Recognises a quick straight swipe. The clock starts at the first move, and on the next still
 * drag update or on release the offset from the press point is turned into an angle. That angle is
 * matched to up, down, left or right within 30 degrees, then checked against the allowed direction
 * flags and a half-centimetre minimum length along that axis. Taking longer than one second, or a
 * direction not allowed, resets the state instead, and firing always resets it through the
 * CallEvent override.
 */
using UnityEngine;

public class UISwipeGestureRecognizer : UIGestureRecognizer
{
	/// <summary>
	/// The values are bits, so direction can allow several at once; for example, LEFT | RIGHT is
	/// 12.
	/// </summary>
	public enum UISwipeGestureRecognizerDirection
	{
		NONE = 0,
		UP = 1,
		DOWN = 2,
		LEFT = 4,
		RIGHT = 8
	}
	
	public UISwipeGestureRecognizerDirection direction;
	
	private UISwipeGestureRecognizerDirection _currentDirection;
	
	private static float _upAngle = 90;
	
	private static float _downAngle = 270;
	
	private static float _leftAngle = 180;
	
	private static float _rightAngle = 0;
	
	private float _touchTime;
	
	private float _allowableAngle = 30f;
	
	private float _allowableMovementCM = 0.5f;
	
	private float _minimumPressDuration = 1f;
	
	private bool CheckAngle (float min, float max, float angle)
	{
		if (min < 0) {
			min += 360;
			if (angle > 270) {
				angle = 360 - angle;
			}
		}
		return (min < angle && angle < max);
	}
	
	private UISwipeGestureRecognizerDirection GetDirection (float angle)
	{
		if (_upAngle - _allowableAngle < angle && angle < _upAngle + _allowableAngle) {
			return UISwipeGestureRecognizerDirection.UP;
		} 
		if (_downAngle - _allowableAngle < angle && angle < _downAngle + _allowableAngle) {
			return UISwipeGestureRecognizerDirection.DOWN;
		} 
		
		if (_leftAngle - _allowableAngle < angle && angle < _leftAngle + _allowableAngle) {
			return UISwipeGestureRecognizerDirection.LEFT;
		} 
		// The right band wraps around zero, so it is tested as two ranges: above 330 or below 30.
		if ((_rightAngle - _allowableAngle + 360 < angle && angle < 360) || (0f <= angle && angle < _rightAngle + _allowableAngle)) {
			return UISwipeGestureRecognizerDirection.RIGHT;
		}    
		return UISwipeGestureRecognizerDirection.NONE;
	}
	
	private void CheckEvent ()
	{
		if (Time.realtimeSinceStartup - _touchTime > _minimumPressDuration) {
			GestureRecognizerInit ();
		} else {
			float angle = 0;
			// Vector2.Angle gives only 0 to 180, and a negative cross-product z mirrors the angle
			// into 180 to 360. Example: offset (3,-40) gives about 85.7, mirrored to about 274.3,
			// which falls in the down band.
			angle = Vector2.Angle (Vector2.right, _distanceFromTouchStartPosition);
			if (Vector3.Cross (Vector2.right, _distanceFromTouchStartPosition).z < 0) {
				angle = 360 - angle;
			}
			_currentDirection = GetDirection (angle);
			// A recognised direction is accepted only if its bit is set in direction.
			if ((direction & _currentDirection) == _currentDirection) {
				switch (_currentDirection) {
				case UISwipeGestureRecognizerDirection.UP:
				case UISwipeGestureRecognizerDirection.DOWN:
					// Length is measured only along the swipe's axis and must exceed 0.5 cm.
					if (Mathf.Abs (UIUtility.PixelToCentimeter (_distanceFromTouchStartPosition.y)) > _allowableMovementCM) {
						CallEvent ();
					}
					break;
				case UISwipeGestureRecognizerDirection.LEFT:
				case UISwipeGestureRecognizerDirection.RIGHT:
					if (Mathf.Abs (UIUtility.PixelToCentimeter (_distanceFromTouchStartPosition.x)) > _allowableMovementCM) {
						CallEvent ();
					}
					break;	
				}
			} else {
				GestureRecognizerInit ();
			}
		}
	}
	
	protected override void GestureRecognizerInit ()
	{
		base.GestureRecognizerInit ();
		_state = UIGestureRecognizerState.NONE;
		_currentDirection = UISwipeGestureRecognizerDirection.NONE;
		_touchTime = 0;
	}
	
	protected override void CallEvent ()
	{
		base.CallEvent ();
		// Resetting after every fire means one swipe sends at most one event.
		GestureRecognizerInit ();
	}
	
	public override void OnGestureDown (Vector3 touchPoint)
	{
		base.OnGestureDown (touchPoint);
		_state = UIGestureRecognizerState.DOWN;
	}
	
	public override void OnGestureUp (Vector3 touchPoint)
	{
		base.OnGestureUp (touchPoint);
		if (_state == UIGestureRecognizerState.DOWN || _state == UIGestureRecognizerState.MOVE) {
			CheckEvent ();
		}
	}
	
	public override void OnGestureMove (Vector3 touchPoint, float distanceX, float distanceY)
	{
		base.OnGestureMove (touchPoint, distanceX, distanceY);
		if (_state == UIGestureRecognizerState.DOWN) {
			// The timer starts at the first move, not at the press, so resting before moving
			// doesn't count against the one-second limit.
			_touchTime = Time.realtimeSinceStartup;
			
			_state = UIGestureRecognizerState.MOVE;
		}
		
	}
	
	public override void OnGestureHold (Vector3 touchPoint)
	{
		base.OnGestureHold (touchPoint);
		// During a swipe, the first still drag update already ends it.
		if (_state == UIGestureRecognizerState.MOVE) {
			CheckEvent ();
		}
	}
}
