// Stand-in for the Android runtime permission service: every permission is granted, and a request
// is answered at once with all of it granted.
using System;
using UnityEngine;

public static class NativePermission
{
	static Action<int, string[], string[]> _onResult;

	/// <summary>onResult gets the request code, the granted and the denied permissions.</summary>
	public static void Init(Action<int, string[], string[]> onResult)
	{
		_onResult = onResult;
	}

	public static bool IsGranted(string permission)
	{
		return true;
	}

	public static void RequestPermissions(string[] permissions, int requestCode)
	{
		Debug.Log("permissions granted: " + string.Join(", ", permissions));
		if (_onResult != null)
			_onResult(requestCode, permissions, new string[0]);
	}
}
