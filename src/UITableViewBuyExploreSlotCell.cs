/*
 * Table cell for the buy-explore-slot row; its buy button calls the handler the popup registered,
 * if any.
 */
using System;
using UnityEngine;

public class UITableViewBuyExploreSlotCell : UITableViewCell
{
	Action<UIButton> _touchBuyButtonDelegate;

	public void SetTouchBuyButtonDelegate(Action<UIButton> touchBuyButtonDelegate)
	{
		_touchBuyButtonDelegate = touchBuyButtonDelegate;
	}

	void TouchBuySlotButton(UIButton button)
	{
		if (_touchBuyButtonDelegate != null)
		{
			_touchBuyButtonDelegate(button);
		}
	}
}
