/*
 * Base for all recognizers: it takes down, drag, up and cancel calls with screen points and
 * records the press point and the last drag point. Each drag becomes either OnGestureMove when the
 * point changed or OnGestureHold when it did not, and subclasses override these to drive their own
 * state. When a subclass recognises its gesture, CallEvent cancels the parent view's mouse
 * handling, asks UIEventHandler whether to proceed, and sends methodName to target with this
 * recognizer as the argument. Subclasses put their reset logic in GestureRecognizerInit.
 */
using UnityEngine;

public class UIGestureRecognizer : MonoBehaviour
{	
	// Target of event is in charge of designated object
	public GameObject target;
	
	// The name of processing function is called
	public string methodName;
	
	[HideInInspector]
	public UIView parentView;
	
	public enum UIGestureRecognizerState
	{
		NONE,
		DOWN,
		UP,
		HOLD,
		MOVE
	}
	
	/// <summary>
	/// Each subclass uses its own subset of these states.
	/// </summary>
	protected UIGestureRecognizerState _state;
	
	/// <summary>
	/// CallEvent sets this just before cancelling the parent view, so the next OnGestureCancel only
	/// clears the flag and does not reset the recognizer.
	/// </summary>
	protected bool _isCancelFromMe;
	
	
	protected Vector2 _touchStartPosition = Vector2.zero;
	
	public Vector2 DistanceFromTouchStartPosition {
		get {
			return _distanceFromTouchStartPosition;
		}
	}
	
	public Vector2 DistanceFromPreviousDragPosition {
		get {
			return _distanceFromPreviousDragPosition;
		}
	}
	
	protected Vector2 _previousTouchPosition = Vector2.zero;
	
	protected Vector2 _distanceFromTouchStartPosition = Vector2.zero;
	
	protected Vector2 _distanceFromPreviousDragPosition = Vector2.zero;
	
	protected void Awake ()
	{
		useGUILayout = false;
	}
	
	/// <summary>
	/// Gestures the recognizer init.
	/// </summary>
	protected virtual void GestureRecognizerInit ()
	{
	}
	
	/// <summary>
	/// Calls the event.
	/// </summary>
	protected virtual void CallEvent ()
	{
		// Nothing happens unless a target is set and methodName is non-empty.
		if (target != null && methodName != null && methodName != string.Empty) {
			_isCancelFromMe = true;
			parentView.OnMouseCancel ();
			// DidEvent runs even when WillEvent returns false and the message is skipped.
			if (UIEventHandler.WillEvent (parentView, null, this)) {
				target.SendMessage (methodName, this);
			}
			UIEventHandler.DidEvent (parentView, null, this);
		}
	}
	
	/// <summary>
	/// Raises the gesture down event.
	/// </summary>
	/// <param name="touchPoint">
	/// A <see cref="Vector3"/>
	/// </param>
	public virtual void OnGestureDown (Vector3 touchPoint)
	{
		Vector3 touchScreenPoint = (Vector3)touchPoint;
		_previousTouchPosition.Set (touchScreenPoint.x, touchScreenPoint.y);
		_touchStartPosition.Set (touchScreenPoint.x, touchScreenPoint.y);
	}
	
	public virtual void OnGestureUp (Vector3 touchPoint)
	{
	
	}
	
	public virtual void OnGestureUpAsButton (Vector3 touchPoint)
	{
	
	}
	
	public virtual void OnGestureDrag (Vector3 touchPoint)
	{
		Vector3 touchScreenPoint = (Vector3)touchPoint;
		// Example: press at (100,200), previous drag at (110,200), now (115,203): the start offset
		// is (15,3) and the step is (5,3), so OnGestureMove receives 5 and 3.
		_distanceFromTouchStartPosition.Set (touchScreenPoint.x - _touchStartPosition.x, touchScreenPoint.y - _touchStartPosition.y);
		_distanceFromPreviousDragPosition.Set (touchScreenPoint.x - _previousTouchPosition.x, touchScreenPoint.y - _previousTouchPosition.y);
		
		_previousTouchPosition.Set (touchScreenPoint.x, touchScreenPoint.y);
		
		// A drag update with no change since the previous one counts as a hold, and subclasses use
		// these as timing ticks while the finger rests.
		if (_distanceFromPreviousDragPosition.x != 0 || _distanceFromPreviousDragPosition.y != 0) {            
			OnGestureMove (touchPoint, _distanceFromPreviousDragPosition.x, _distanceFromPreviousDragPosition.y);
		} else {
			OnGestureHold (touchPoint);
		}
	}
	
	public virtual void OnGestureCancel (Vector3 touchPoint)
	{
		if (!_isCancelFromMe) {
			GestureRecognizerInit ();
		} else {
			_isCancelFromMe = false;
		}
	}
	
	public virtual void OnGestureMove (Vector3 touchPoint, float distanceX, float distanceY)
	{
    
	}
	
	public virtual void OnGestureHold (Vector3 touchPoint)
	{
	}
}
