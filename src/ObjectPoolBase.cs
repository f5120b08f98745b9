using System.Collections.Generic;
using UnityEngine.Events;

/// <summary>
/// A pool of reusable values: Get hands out a released one, or a new one when none is free;
/// Release takes one back. The optional actions run on each value as it is handed out and taken
/// back.
/// </summary>
public class ObjectPoolBase<T> where T : new()
{
	private readonly Stack<T> m_Stack = new Stack<T>();
	private readonly UnityAction<T> m_ActionOnGet;
	private readonly UnityAction<T> m_ActionOnRelease;

	public ObjectPoolBase(UnityAction<T> actionOnGet, UnityAction<T> actionOnRelease = null)
	{
		m_ActionOnGet = actionOnGet;
		m_ActionOnRelease = actionOnRelease;
	}

	public T Get()
	{
		T element = m_Stack.Count == 0 ? new T() : m_Stack.Pop();
		if (m_ActionOnGet != null)
			m_ActionOnGet(element);
		return element;
	}

	public void Release(T element)
	{
		if (m_ActionOnRelease != null)
			m_ActionOnRelease(element);
		m_Stack.Push(element);
	}
}
