/*
 * Animator state hook that fires startState on entry and endState each time the state finishes a
 * cycle, tracking whether it is still playing and its full path hash.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class STStateMachineBehaviour : StateMachineBehaviour
{
	public Action<Animator, AnimatorStateInfo> startState;
	public Action<Animator, AnimatorStateInfo> endState;

	public List<string> stateNames
	{
		get { return _stateNames; }
		set { _stateNames = value; }
	}

	public bool isPlaying
	{
		get
		{
			return _isPlaying;
		}
	}

	public int fullPathHash
	{
		get
		{
			return _fullPathHash;
		}
	}

	private bool _isPlaying = false;
	private int _fullPathHash = 0;
	private int _lastEndTime = 0;
	private List<string> _stateNames = new List<string>();

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		_isPlaying = true;
		_fullPathHash = stateInfo.fullPathHash;
		_lastEndTime = 0;
		if (startState != null)
		{
			startState(animator, stateInfo);
		}
	}

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (_isPlaying == true)
		{
			// The integer part of normalizedTime counts finished cycles: with _lastEndTime 0, a
			// value of 1.05 fires endState and sets it to 1, so the next call fires after 2.
			if (stateInfo.normalizedTime > (_lastEndTime+1))
			{
				_lastEndTime = Mathf.FloorToInt(stateInfo.normalizedTime);
				if (endState != null)
				{
					endState(animator, stateInfo);
				}

				// A non-looping state fires endState once, then stays silent until it is entered
				// again.
				if (stateInfo.loop == false)
				{
					_isPlaying = false;
					_lastEndTime = 0;
				}
			}
		}
	}
}
