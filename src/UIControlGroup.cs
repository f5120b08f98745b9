/*
 * Mirrors a control's state onto every UIControl beneath it: Init collects the children once, and
 * SetState maps Normal, Selected and Disabled onto their flags.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIControlGroup : MonoBehaviour
{
	private UIControl _control;
	private UIControl.UIControlState _state;
	List<UIControl> _subControlList = new List<UIControl>();

	protected void Awake()
	{
		useGUILayout = false;
	}
	
	public void Init(UIControl control)
	{
		_control = control;
		if(_control == null)
			return;
		
		_subControlList.Clear();
		// GetComponentsInChildren includes the control's own object, so the control is removed and
		// never sets its own flags.
		_subControlList.AddRange(_control.GetComponentsInChildren<UIControl>(true) as UIControl[]);
		_subControlList.Remove(_control);
	}
	
	public void SetState(UIControl.UIControlState state)
	{		
		for(int i = 0; i < _subControlList.Count; ++i)
		{
			// Highlighted has no case, so it leaves sub-controls unchanged. Each property set may
			// cascade into the sub-control's own group.
			switch(state)
			{
			case UIControl.UIControlState.Normal:
				_subControlList[i].isSelected = false;
				_subControlList[i].isDisabled = false;
				break;
			case UIControl.UIControlState.Selected:
				_subControlList[i].isSelected = true;
				_subControlList[i].isDisabled = false;
				break;
			case UIControl.UIControlState.Disabled:
				_subControlList[i].isSelected = false;
				_subControlList[i].isDisabled = true;
				break;
			}
		}
	}
}
