/*
 * Binds a target GameObject and method name to one or more UIControl events, and invokes that
 * method by SendMessage when the owning control fires.
 */
using UnityEngine;

[AddComponentMenu("UIKit/UIControlAction")]
public class UIControlAction : MonoBehaviour
{
	public GameObject target;
	public string methodName;
	public UIControl.UIControlEvent eventType;
	
	/// <summary>
	/// <para>UIControlAction(GameObject target, string methodName, UIControlEvent eventType)</para>
	/// </summary>
	/// <param name="target">target GameObject</param>
	/// <param name="methodName">methodName</param>
	/// <param name="eventType">eventtype</param>
	public UIControlAction(GameObject _target, string _methodName, UIControl.UIControlEvent _eventType)
	{
		target = _target;
		methodName = _methodName;
		eventType = _eventType;
	}
	
	private bool isCorrectAction
	{	
		// An action runs only when the target exists and is active in the hierarchy, and the
		// method name is not empty.
		get { return target != null && target.gameObject.activeInHierarchy && methodName != null && methodName != string.Empty; }
	}
	
	protected void Awake()
	{
		useGUILayout = false;
	}
	
	public void CallAction(UIControl control)
	{
		if(isCorrectAction)
		{
			// WillEvent can veto the message, but DidEvent still fires for a vetoed call.
			if(UIEventHandler.WillEvent(control, this))
				target.SendMessage(methodName, control);
			
			UIEventHandler.DidEvent(control, this);
		}
	}
}
