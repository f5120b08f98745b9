/*
 * Fires on release only if the finger never moved more than allowableMovementX or
 * allowableMovementY pixels from the press point. Exceeding either limit resets the state, so the
 * release does nothing.
 */
using UnityEngine;

public class UITapGestureRecognizer : UIGestureRecognizer
{
	public float allowableMovementX = 10f;
	
	public float allowableMovementY = 10f;
	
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
		if (_state == UIGestureRecognizerState.DOWN) {
			CallEvent ();
			GestureRecognizerInit ();	
		}
	}
	
	public override void OnGestureMove (Vector3 touchPoint, float distanceX, float distanceY)
	{
		base.OnGestureMove (touchPoint, distanceX, distanceY);
		if (_state == UIGestureRecognizerState.DOWN) {
			// With the defaults, an offset of (8,11) cancels because y exceeds 10.
			if (Mathf.Abs (_distanceFromTouchStartPosition.x) > allowableMovementX || Mathf.Abs (_distanceFromTouchStartPosition.y) > allowableMovementY) {
				GestureRecognizerInit ();
			}
		}
	}
}
