/*
 * Combines already-running coroutines into one that yields on each in order, finishing once all
 * have ended; an empty list finishes immediately.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CoroutineAssist : Singleton<CoroutineAssist>
{
	private Coroutine WaitList(List<Coroutine> list)
	{
		return StartCoroutine(WaitListRoutine(list));
	}

	private IEnumerator WaitListRoutine(List<Coroutine> list)
	{
		for (int i = 0; i < list.Count; ++i)
			yield return list[i];
	}

	public static Coroutine Wait(List<Coroutine> list)
	{
		return Instance.WaitList(list);
	}
}
