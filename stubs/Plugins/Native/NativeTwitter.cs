// Stand-in for the Twitter app's share sheet. The user always closes it without posting, so every
// share is answered cancelled.
using System;
using UnityEngine;

public static class NativeTwitter
{
	public enum Result { Posted, Cancelled, Failed }

	public static void Share(string text, Action<Result> onResult)
	{
		Debug.Log("twitter share cancelled: " + text);
		onResult(Result.Cancelled);
	}
}
