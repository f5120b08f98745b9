/*
 * Static mThis holds the latest awakened instance cast to T, or null if not a T.
 */
using UnityEngine;

public class LSSceneLogicSingle<T> : LSSceneLogic where T : LSSceneLogic
{	
	public static T mThis;
	protected virtual void Awake ()
	{
		mThis = this as T;
	}
}
