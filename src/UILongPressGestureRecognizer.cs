/*
 * Recognises a press held within allowableMovement pixels of its start for longer than
 * minimumPressDuration seconds of real time, checked on every drag update, whether move or hold.
 * Once recognised it fires, then fires again on each further move with distance set to the offset
 * from the press point, and once more on release. Release always resets.
 */
using UnityEngine;

public class UILongPressGestureRecognizer : UIGestureRecognizer
{
	public float minimumPressDuration = 0.5f;
	
	public float allowableMovement = 10f;
	
	private float _touchTime;
	
	private bool _isLongPress;
	
	[HideInInspector]
	public Vector2 distance = Vector2.zero;
	
	protected override void GestureRecognizerInit ()
	{
		_touchTime = 0;
		_isLongPress = false;
		_state = UIGestureRecognizerState.NONE;
	}
	
	public override void OnGestureDown (Vector3 touchPoint)
	{
		base.OnGestureDown (touchPoint);
		if (_state == UIGestureRecognizerState.NONE) {
			_touchTime = Time.realtimeSinceStartup;
			_state = UIGestureRecognizerState.DOWN;
		}
	}
	
	public override void OnGestureUp (Vector3 touchPoint)
	{
		base.OnGestureUp (touchPoint);
		if (_isLongPress) {
			CallEvent ();
		} 
		GestureRecognizerInit ();
	}
	
	public override void OnGestureMove (Vector3 touchPoint, float distanceX, float distanceY)
	{
		base.OnGestureMove (touchPoint, distanceX, distanceY);
		if (_state == UIGestureRecognizerState.DOWN) {
			if (!_isLongPress) {
				// Moving past allowableMovement on either axis before the press matures cancels
				// it; with the default 10, an offset of (12,3) resets.
				if (Mathf.Abs (_distanceFromTouchStartPosition.x) > allowableMovement || Mathf.Abs (_distanceFromTouchStartPosition.y) > allowableMovement) {
					GestureRecognizerInit ();
				} else if (Time.realtimeSinceStartup - _touchTime > minimumPressDuration) {
					_isLongPress = true;
					CallEvent ();
				}
			} else {
				// After recognition, movement no longer cancels, and each move reports the current
				// offset from the press point.
				distance.Set (_distanceFromTouchStartPosition.x, _distanceFromTouchStartPosition.y);
				CallEvent ();
			}
		}
	}
	
	public override void OnGestureHold (Vector3 touchPoint)
	{
		base.OnGestureHold (touchPoint);
		if (_state == UIGestureRecognizerState.DOWN && !_isLongPress) {
			if (Time.realtimeSinceStartup - _touchTime > minimumPressDuration) {
				_isLongPress = true;
				CallEvent ();
			}
		}
	}
}
