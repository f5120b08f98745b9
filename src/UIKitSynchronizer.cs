/*
 * Joins several animations or loads: each one raises the count when it starts and lowers it when
 * it ends; the events waiting on the synchronizer run once the count is back to zero, or at once
 * when nothing is pending.
 */
using System;
using System.Collections.Generic;

public class UIKitSynchronizer
{
	private int _count = 0;
	private List<Action> _waitEventList = new List<Action>();

	public void Init()
	{
		_count = 0;
		_waitEventList.Clear();
	}

	public void IncreaseCount()
	{
		_count++;
	}

	public void DecreaseCount()
	{
		if (_count > 0)
			_count--;

		if (_count == 0)
			CallWaitEvents();
	}

	public void AddWaitEvent(Action waitEvent)
	{
		if (_count == 0)
			waitEvent();
		else
			_waitEventList.Add(waitEvent);
	}

	private void CallWaitEvents()
	{
		Action[] waitEvents = _waitEventList.ToArray();
		_waitEventList.Clear();

		for (int i = 0; i < waitEvents.Length; i++)
			waitEvents[i]();
	}
}
