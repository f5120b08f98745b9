/*
 * Makes a UIView into a touchable control with selected, highlighted and disabled flags and a
 * table of actions per touch event. DecideState folds the three flags into one state. It also
 * pushes that state into an optional UIControlGroup on the same object. Actions come from
 * UIControlAction components found at Awake or added later, and each is filed under every event
 * bit it carries. Mouse callbacks update the highlight, reapply state and fire the matching action
 * list, unless the control is disabled.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIControl : UIView
{
	#region UIControlState
	public enum UIControlState
	{
		Normal = 0,
		Selected = 1 << 0,
		Highlighted = 1 << 1,		
		Disabled = 3,
	}
	protected UIControlState _state;
	public UIControlState state
	{
		get { return _state; }
	}
	#endregion
	
	#region UIControlEvent
	public enum UIControlEvent
	{
		TouchDown		= 1 << 0,
		TouchUp       	= 1 << 1,
		TouchUpInside 	= 1 << 2,
	}
	#endregion
	
	/// <summary>
	/// One list per event flag; an action with several flags sits in several lists.
	/// </summary>
	private Dictionary<UIControlEvent, List<UIControlAction>> _actionDicionary;
	protected UIControlGroup _controlGroup;
	/// <summary>
	/// Every value of UIControlEvent, used to test an action's flags one bit at a time.
	/// </summary>
	protected List<UIControlEvent> _eventAttributeList;
	protected int _stateAttributeMaxCount = 4;
		
	#region Control State
	[SerializeField]
	private bool _isSelected = false;
	[SerializeField]
	private bool _isDisabled = false;
	[SerializeField]
	private bool _isHighlighted = false;
	
	/// <summary>
	/// The setters reapply state only when the value really changes.
	/// </summary>
	public bool isSelected
	{
		get { return _isSelected; }
		set
		{
			if(_isSelected != value)
			{
				_isSelected = value;
				ApplyState();
			}
		}
	}
	public bool isDisabled
	{
		get { return _isDisabled; }
		set
		{
			if(_isDisabled != value)
			{
				_isDisabled = value;
				ApplyState();
			}
		}
	}
	public bool isHighlighted
	{
		get { return _isHighlighted; }
		set
		{
			if(_isHighlighted != value)
			{
				_isHighlighted = value;
				ApplyState();
			}
		}
	}
	#endregion
	
	private void CustomInit()
	{
		_controlGroup = GetComponent<UIControlGroup>();
		if(_controlGroup != null)
		{
			// The group is initialised before DecideState, so the first state already reaches its
			// sub-controls.
			_controlGroup.Init(this);	
		}
		
		DecideState();
		InitActionData();
	}
	
	private void InitActionData()
	{
		if(_eventAttributeList == null)
		{
			_eventAttributeList = new List<UIControlEvent>();
			System.Array enumSetArray = System.Enum.GetValues(typeof(UIControlEvent)) as System.Array;
			for(int i = 0, iLength = enumSetArray.Length; i < iLength; ++i)
			{
				_eventAttributeList.Add((UIControlEvent)enumSetArray.GetValue(i));
			}
		}
		if(_actionDicionary == null)
		{
			_actionDicionary = new Dictionary<UIControlEvent, List<UIControlAction>>();
			_actionDicionary.Add(UIControlEvent.TouchDown, new List<UIControlAction>());
			_actionDicionary.Add(UIControlEvent.TouchUp, new List<UIControlAction>());
			_actionDicionary.Add(UIControlEvent.TouchUpInside, new List<UIControlAction>());
			// Actions attached as components are registered once, when the dictionary is first
			// built.
			UIControlAction[] tempActionArray = GetComponents<UIControlAction>();
			for(int i = 0, iLength = tempActionArray.Length; i < iLength; ++i)
			{
				SetActionInDictionary(tempActionArray[i]);
			}
		}
	}
	
	#region protected override UIView Methods 
	protected void Awake()
	{
		base.Awake();
		
		CustomInit();
	}

	protected void OnEnable()
	{
		base.OnEnable();
		
		ApplyState();
	}
	#endregion
	
	#region Public Methods
	
	[ContextMenu("RedrawObject %w")]
	public override void Redraw()
	{
		base.Redraw();
		
		ApplyState();
	}
	
	public void AddControlAction(UIControlAction action)
	{
		if(_actionDicionary == null)
		{
			InitActionData();			
		}
		SetActionInDictionary(action);
	}
	
	public UIControlAction AddControlAction(GameObject target, string methodName, UIControlEvent eventType)
	{
		UIControlAction action = new UIControlAction(target, methodName, eventType);
		AddControlAction(action);
		
		return action;
	}
	
	public void RemoveControlAction(UIControlAction action)
	{
		for(int j = 0; j < _eventAttributeList.Count; ++j)
		{
			// Only lists for flags the action carries are searched. In each, the first entry with
			// the same target and method name is removed, which need not be the same object.
			if((action.eventType & _eventAttributeList[j]) != _eventAttributeList[j])
				continue;
			List<UIControlAction> tempList = _actionDicionary[_eventAttributeList[j]];
			for(int i = 0, iLength = tempList.Count; i < iLength; ++i)
			{
				UIControlAction tempAction = tempList[i];
				if(tempAction.target == action.target && tempAction.methodName == action.methodName)
				{
					tempList.RemoveAt(i);
					break;
				}
			}
		}
	}
	
	#endregion
	
	private void SetActionInDictionary(UIControlAction action)
	{
		bool isQueried = false;
		if(_eventAttributeList == null)
		{
			InitActionData();			
		}
		
		for(int i = 0; i < _eventAttributeList.Count; ++i)
		{
			// An action with TouchDown | TouchUpInside (value 5) is added to both lists; one with
			// no known bit is added nowhere and a warning is logged.
			if((action.eventType & _eventAttributeList[i]) == _eventAttributeList[i])
			{
				_actionDicionary[_eventAttributeList[i]].Add(action);
				isQueried = true;
			}
		}
		
		if(isQueried == false)
		{
			Debug.LogWarning("UIControl : UIControl event type is unknown");
		}
	}
	
	private void CallAction(UIControlEvent eventType)
	{
		List<UIControlAction> tempList = _actionDicionary[eventType];
		for(int i = 0, iLength = tempList.Count; i < iLength; ++i)
		{
			tempList[i].CallAction(this);
		}
	}
	
	private void DecideState()
	{
		// Later checks win, so Disabled outranks Highlighted, which outranks Selected; with all
		// flags false the state is Normal.
		_state = UIControlState.Normal;
		if(_isSelected)
			_state = UIControlState.Selected;
		if(_isHighlighted)
			_state = UIControlState.Highlighted;
		if(_isDisabled)
			_state = UIControlState.Disabled;
		
		if(_controlGroup != null)
		{
			_controlGroup.SetState(_state);
		}
	}
	
	protected virtual void ApplyState()
	{
		DecideState();
	}
	
	#region override
	
	public override void OnMouseDown()
	{
		if(_isDisabled == false)
		{
		 	base.OnMouseDown();
			// The field is set directly, bypassing the property, so ApplyState is called
			// explicitly afterwards.
			_isHighlighted = true;
			
			ApplyState();
			
			CallAction(UIControlEvent.TouchDown);
		}
	}
	
	public override void OnMouseUp()
	{
		// The highlight is cleared even on a disabled control, but state is only reapplied and
		// actions fired when enabled.
		_isHighlighted = false;
		if(_isDisabled == false)
		{
			base.OnMouseUp();
			
			ApplyState();
						
			CallAction(UIControlEvent.TouchUp);
		}
	}
	
	public override void OnMouseUpAsButton()
	{
		_isHighlighted = false;
		if(_isDisabled == false)
		{
			base.OnMouseUpAsButton();
			
			ApplyState();
			
			CallAction(UIControlEvent.TouchUpInside);
		}
	}
	
	public override void OnMouseDrag()
	{
		if(_isDisabled == false)
		{
			base.OnMouseDrag();
			ApplyState();
		}
	}
	
	public override void OnMouseCancel()
	{
		// A cancel always clears the highlight and reapplies state, disabled or not.
		base.OnMouseCancel();
		
		_isHighlighted = false;
		ApplyState();
	}
	#endregion
}
