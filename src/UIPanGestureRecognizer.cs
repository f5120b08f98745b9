/*
 * Reports a drag as a stream of events, each carrying a velocity in centimetres per second. The
 * velocity comes from the last step's pixel delta and the real time since the previous step. A
 * press resets the recognizer and starts the clock, and hold updates restart it so a pause is not
 * folded into the next step. Release changes nothing.
 */
using UnityEngine;

public class UIPanGestureRecognizer : UIGestureRecognizer
{
	public Vector2 VelocityInView {
		get {
			return _velocityInView;
		}
	}
	
	private float _moveStartTime;
	
	private Vector2 _velocityInView = Vector2.zero;
	
	protected override void GestureRecognizerInit ()
	{
		_state = UIGestureRecognizerState.NONE;
		_velocityInView = Vector2.zero;
		_moveStartTime = 0;
	}
	
	public override void OnGestureDown (Vector3 touchPoint)
	{
		base.OnGestureDown (touchPoint);
		GestureRecognizerInit ();
		if (_state == UIGestureRecognizerState.NONE) {
			_moveStartTime = Time.realtimeSinceStartup;
			_state = UIGestureRecognizerState.DOWN;
		}
	}
	
	public override void OnGestureUp (Vector3 touchPoint)
	{
		base.OnGestureUp (touchPoint);
	}
	
	public override void OnGestureMove (Vector3 touchPoint, float distanceX, float distanceY)
	{
		base.OnGestureMove (touchPoint, distanceX, distanceY);
		// && binds tighter than ||, so the more-than-one-pixel test applies only in DOWN; in MOVE
		// or HOLD any step fires.
		if ((Mathf.Abs (distanceX) > 1 || Mathf.Abs (distanceY) > 1) && _state == UIGestureRecognizerState.DOWN || _state == UIGestureRecognizerState.MOVE || _state == UIGestureRecognizerState.HOLD) {
			float dT = Time.realtimeSinceStartup - _moveStartTime;
			_moveStartTime = Time.realtimeSinceStartup;
			
			// Example: a step worth 0.3 cm in x taken 0.02 s after the previous one gives an x
			// velocity of 15 cm/s.
			_velocityInView.Set (UIUtility.PixelToCentimeter (distanceX) / dT, UIUtility.PixelToCentimeter (distanceY) / dT);
			
			base.CallEvent ();			
			_state = UIGestureRecognizerState.MOVE;
		}
	}
	
	public override void OnGestureHold (Vector3 touchPoint)
	{
		base.OnGestureHold (touchPoint);
		if (_state == UIGestureRecognizerState.DOWN || _state == UIGestureRecognizerState.MOVE || _state == UIGestureRecognizerState.HOLD) {
			_moveStartTime = Time.realtimeSinceStartup;
			_state = UIGestureRecognizerState.HOLD;
		}	
	}
}
