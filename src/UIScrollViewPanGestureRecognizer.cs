/*
 * Tracks a scroll drag and fires whenever the finger has moved more than gestureDetectThreshold
 * centimetres on either axis since the last reported point, keeping a velocity estimate for
 * VelocityInView. Smaller moves are treated as holds, which clear the offsets and record a new
 * pause point. The velocity uses the offset from that pause point over the time since the press,
 * doubled, set to zero below 1 cm/s and clamped at 600.
 */
using UnityEngine;

public class UIScrollViewPanGestureRecognizer : UIGestureRecognizer
{
	public float gestureDetectThreshold = 0.1f;
	
	private float _defaultGestureDetectThreshold = 0.1f;
	
	private float _scrollDetectThreshold = 0.1f;
	
	private float _movedTime;
	
	/// <summary>
	/// This UIUtility.Millis value is taken at press and is not reset by holds, so velocity always
	/// divides by the time since the press.
	/// </summary>
	private long _startTime;
	
	private Vector2 _distanceFromRecentlyMovedPosition = Vector2.zero;
	
	private Vector2 _distanceFromRecentlyStopPosition = Vector2.zero;
	
	private Vector2 _recentlyMovedPosition = Vector2.zero;
	
	private Vector2 _recentlyStopPosition = Vector2.zero;
	
	private Vector2 _velocityInView = Vector2.zero;
	
	private float _minimumVelocity = 1f;
	
	private float _maximumVelocity = 600f;
	
	public Vector2 distanceFromRecentMovedPosition {
		get {
			return _distanceFromRecentlyMovedPosition;
		}
	}
	
	public Vector2 VelocityInView {
		get {
			return _velocityInView;
		}
	}
	
	
	protected override void GestureRecognizerInit ()
	{
		_state = UIGestureRecognizerState.NONE;
		_distanceFromRecentlyMovedPosition = Vector2.zero;
		_distanceFromRecentlyStopPosition = Vector2.zero;
		_recentlyStopPosition = Vector2.zero;
		_velocityInView = Vector2.zero;
		_movedTime = 0;
	}
	
	public override void OnGestureDown (Vector3 touchPoint)
	{
		base.OnGestureDown (touchPoint);
		GestureRecognizerInit ();
		// Each press restores the default, so a change to the public threshold lasts only for one
		// touch.
		gestureDetectThreshold = _defaultGestureDetectThreshold;
		_startTime = UIUtility.Millis;
		_movedTime = 0;
		_recentlyMovedPosition = (Vector2)touchPoint;
		_recentlyStopPosition = (Vector2)touchPoint;
		_state = UIGestureRecognizerState.DOWN;
		UpdateVecocity ();
	}
	
	public override void OnGestureUp (Vector3 touchPoint)
	{
		base.OnGestureUp (touchPoint);
		_state = UIGestureRecognizerState.UP;
		UpdateVecocity ();
	}
	
	public override void OnGestureMove (Vector3 touchPoint, float distanceX, float distanceY)
	{
		base.OnGestureMove (touchPoint, distanceX, distanceY);
		float dx = touchPoint.x - _recentlyMovedPosition.x;
		float dy = touchPoint.y - _recentlyMovedPosition.y;
		// Measured from the last reported point, so slow creeping adds up until it crosses the
		// threshold.
		bool distanceOverDetectionThreshold = UIUtility.PixelToCentimeter (Mathf.Abs (dx)) > gestureDetectThreshold || UIUtility.PixelToCentimeter (Mathf.Abs (dy)) > gestureDetectThreshold;
		if (distanceOverDetectionThreshold && (_state == UIGestureRecognizerState.DOWN || _state == UIGestureRecognizerState.MOVE || _state == UIGestureRecognizerState.HOLD)) {
			_state = UIGestureRecognizerState.MOVE;
			_distanceFromRecentlyMovedPosition.Set (touchPoint.x - _recentlyMovedPosition.x, touchPoint.y - _recentlyMovedPosition.y);
			_distanceFromRecentlyStopPosition.Set (touchPoint.x - _recentlyStopPosition.x, touchPoint.y - _recentlyStopPosition.y);
			UpdateVecocity ();
			base.CallEvent ();
			_recentlyMovedPosition = (Vector2)touchPoint;
		} else {
			// Sub-threshold moves take the hold path, which also resets the offsets.
			OnGestureHold (touchPoint);
		}
	}
	
	public override void OnGestureHold (Vector3 touchPoint)
	{
		base.OnGestureHold (touchPoint);
		if (_state == UIGestureRecognizerState.DOWN || _state == UIGestureRecognizerState.MOVE || _state == UIGestureRecognizerState.HOLD) {
			// Clearing both offsets here means that a release right after a pause yields zero
			// velocity.
			GestureRecognizerInit ();
			_state = UIGestureRecognizerState.HOLD;
			_recentlyStopPosition = (Vector2)touchPoint;
			UpdateVecocity ();
		}
	}
	
	private void UpdateVecocity ()
	{
		float movedX = 0;
		float movedY = 0;
		_movedTime = UIUtility.Millis - _startTime;
		if (_movedTime != 0) {
			// An axis gets a velocity only if the last reported step on it exceeded the scroll
			// threshold.
			if (UIUtility.PixelToCentimeter (Mathf.Abs (_distanceFromRecentlyMovedPosition.x)) > _scrollDetectThreshold) {
				// Example: 2 cm from the pause point, 400 ms after the press, gives 2 * 2 / 0.4 =
				// 10 cm/s.
				movedX = UIUtility.PixelToCentimeter (_distanceFromRecentlyStopPosition.x) * 2 / (_movedTime / 1000f);
			}
			if (UIUtility.PixelToCentimeter (Mathf.Abs (_distanceFromRecentlyMovedPosition.y)) > _scrollDetectThreshold) {
				movedY = UIUtility.PixelToCentimeter (_distanceFromRecentlyStopPosition.y) * 2 / (_movedTime / 1000f);
			}
		}
		
		// Speeds under 1 cm/s become zero, and speeds above 600 keep their sign but are clamped.
		if (Mathf.Abs (movedX) < _minimumVelocity) {
			movedX = 0;
		}
		
		if (Mathf.Abs (movedY) < _minimumVelocity) {
			movedY = 0;
		}
		
		if (Mathf.Abs (movedX) > _maximumVelocity) {
			movedX = Mathf.Sign (movedX) * _maximumVelocity;
		}
		
		if (Mathf.Abs (movedY) > _maximumVelocity) {
			movedY = Mathf.Sign (movedY) * _maximumVelocity;
		}
		_velocityInView.Set (movedX, movedY);
	}
}
