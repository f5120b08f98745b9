// Stand-in for the NHN (Naver) mobile game SDK's bridge to its native sign-in. The user cancels
// every sign-in, so no one is ever signed in: there is no valid token, no profile, and nothing to
// unregister; signing out succeeds at once.
using System;
using UnityEngine;

public class NMobileGameNativeExtension
{
	static readonly NMobileGameNativeExtension _instance = new NMobileGameNativeExtension();

	public static NMobileGameNativeExtension Instance { get { return _instance; } }

	public void login(Action<string> onSuccess, Action onCancel, Action<NMobileGameError> onError)
	{
		Debug.Log("NHN sign-in cancelled");
		onCancel();
	}

	public void isValidToken(Action onValid, Action onInvalid, Action<NMobileGameError> onError)
	{
		onInvalid();
	}

	public void getMyProfile(Action<string> onSuccess, Action<NMobileGameError> onError)
	{
		onError(new NMobileGameError("Not signed in."));
	}

	public void logout(Action onSuccess, Action<NMobileGameError> onError)
	{
		onSuccess();
	}

	public void unregisterAccount(Action onSuccess, Action<NMobileGameError> onError)
	{
		onError(new NMobileGameError("Not signed in."));
	}
}
