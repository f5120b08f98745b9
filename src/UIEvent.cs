/*
 * Routes UI events through two optional static hooks. A will-hook may veto an event, and a
 * did-hook is told about it afterwards. Each receives a new UIEvent naming the view and its action
 * or gesture.
 */
using UnityEngine;

public class UIEventHandler
{
	public delegate bool WillEventMethod(UIEvent _event);
	public static WillEventMethod willEventDelegate = null;

	public delegate void DidEventMethod(UIEvent _event);
	public static DidEventMethod didEventDelegate;

	public static bool DefaultWillEventValue
	{
		get { return true; }
	}

	/// <summary>
	/// With no hook the answer is true, so events proceed; if several handlers are combined, C#
	/// returns the last one's value.
	/// </summary>
	public static bool WillEvent(UIView view, UIControlAction controlAction = null, UIGestureRecognizer gestureRecognizer = null)
	{
		if (willEventDelegate != null)
		{
			return willEventDelegate(new UIEvent(view, controlAction, gestureRecognizer));
		}
		
		return DefaultWillEventValue;
	}

	public static void DidEvent(UIView view, UIControlAction controlAction = null, UIGestureRecognizer gestureRecognizer = null)
	{
		if (didEventDelegate != null)
		{
			didEventDelegate(new UIEvent(view, controlAction, gestureRecognizer));
		}
	}
}

/// <summary>
/// A plain holder; controlAction or gestureRecognizer may be null, depending on which caller raised
/// the event.
/// </summary>
public class UIEvent
{
	public UIView view;
	public UIGestureRecognizer gestureRecognizer;
	public UIControlAction controlAction;
	
	public UIEvent(UIView _view, UIControlAction _controlAction, UIGestureRecognizer _gestureRecognizer)
	{
		view = _view;
		controlAction = _controlAction;
		gestureRecognizer = _gestureRecognizer;
	}
}
