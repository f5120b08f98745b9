using System;
using System.Collections.Generic;

/// <summary>
/// Runtime permissions of the Android build (NativePermission): which of a list are denied, and
/// asking the user for them. The answer of a request comes to OnResultAction.
/// </summary>
public class AndroidPermission
{
	public Action<ResultEventArgs> OnResultAction;

	public void Init()
	{
		NativePermission.Init(OnResult);
	}

	public string[] DeninedPermissions(string[] permissions)
	{
		List<string> denined = new List<string>();
		for (int i = 0; i < permissions.Length; i++)
		{
			if (!NativePermission.IsGranted(permissions[i]))
				denined.Add(permissions[i]);
		}
		return denined.ToArray();
	}

	public void RequestPermissions(string[] permissions, int requestCode)
	{
		NativePermission.RequestPermissions(permissions, requestCode);
	}

	private void OnResult(int requestCode, string[] granted, string[] denined)
	{
		if (OnResultAction != null)
			OnResultAction(new ResultEventArgs { requestCode = requestCode, granted = granted, denined = denined });
	}
}
