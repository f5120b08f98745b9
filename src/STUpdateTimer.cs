/*
 * Calls an action at most once per update term from accumulated frame time; as a struct, it must
 * be advanced in place, since a copy keeps its own timer.
 */
using System;
using UnityEngine;

public struct STUpdateTimer
{
	private Action _method;
	private float _updateTerm;
	private float _dtTime;

	public STUpdateTimer(Action method, float updateTerm)
	{
		_method = method;
		if (_method == null)
		{
			_method = DefaultMethod;
		}

		_updateTerm = updateTerm;
		_dtTime = 0f;
	}

	public void InitDtTime()
	{
		_dtTime = 0f;
	}

	public bool CheckTimeData(float deltaTime)
	{
		// A term of zero or less fires on every call.
		if (_updateTerm <= 0f)
		{
			Invoke();
			return true;
		}

		_dtTime += deltaTime;
		if (_dtTime > _updateTerm)
		{
			// Subtracting keeps the overshoot: term 0.5 with deltas 0.3 and 0.3 fires at 0.6 and
			// carries 0.1.
			_dtTime -= _updateTerm;
			Invoke();
			return true;
		}
		return false;
	}

	public void Invoke()
	{
		if (_method != null)
		{
			_method();
		}
	}

	/// <summary>
	/// A null method is replaced by this so the missing callback shows up in the log.
	/// </summary>
	private static void DefaultMethod()
	{
		Debug.LogError("STUpdateTimer Method is NULL");
	}
}
