/*
 * Fires the target's message when a press is released without moving, or once the finger has
 * rested through two drag updates in a row. Any movement resets it, and every release resets it
 * whether or not it fired.
 */
using UnityEngine;

public class UIDelayedMouseDownGestureRecognizer : UIGestureRecognizer
{
	protected override void GestureRecognizerInit ()
	{
		_state = UIGestureRecognizerState.NONE;
	}
	
	public override void OnGestureDown (Vector3 touchPoint)
	{
		base.OnGestureDown (touchPoint);
		if (_state == UIGestureRecognizerState.NONE) {
			_state = UIGestureRecognizerState.DOWN;
		}
	}
	
	public override void OnGestureUp (Vector3 touchPoint)
	{
		base.OnGestureUp (touchPoint);
		if (_state == UIGestureRecognizerState.DOWN || _state == UIGestureRecognizerState.HOLD) {
			CallEvent ();
		}
		GestureRecognizerInit ();
	}
	
	public override void OnGestureMove (Vector3 touchPoint, float distanceX, float distanceY)
	{
		base.OnGestureMove (touchPoint, distanceX, distanceY);
		GestureRecognizerInit ();
	}
	
	public override void OnGestureHold (Vector3 touchPoint)
	{
		base.OnGestureHold (touchPoint);
		// The first still drag update only sets HOLD, and the second fires and resets, so the
		// release that follows finds NONE and sends nothing.
		if (_state == UIGestureRecognizerState.DOWN) {
			_state = UIGestureRecognizerState.HOLD;
		} else if (_state == UIGestureRecognizerState.HOLD) {
			CallEvent ();
			GestureRecognizerInit ();
		}
	}
}
