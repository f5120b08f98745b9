using System;
using UnityEngine;

/// <summary>
/// Opens the SNS brag popup and the Facebook sign-in popup over the current scene, making each
/// from its prefab the first time a scene needs it. IsShowPopup tells the back button that one of
/// them is open.
/// </summary>
public class PopupManager : MonoBehaviour
{
	private const string SNSPopupPath = "prefab/ui/SNSPopup";
	private const string FBLoginPopupPath = "prefab/ui/FacebookLoginPopup";

	private static PopupManager _inst = null;

	public static PopupManager Inst
	{
		get
		{
			if (_inst == null)
			{
				GameObject go = new GameObject("PopupManager");
				DontDestroyOnLoad(go);
				_inst = go.AddComponent<PopupManager>();
			}
			return _inst;
		}
	}

	private SNSPopupLogic _snsPopup = null;
	private FacebookLoginPopup _fbLoginPopup = null;

	public static bool IsShowPopup()
	{
		if (_inst == null)
			return false;

		return (_inst._snsPopup != null && _inst._snsPopup.gameObject.activeInHierarchy)
			|| (_inst._fbLoginPopup != null && _inst._fbLoginPopup.gameObject.activeInHierarchy);
	}

	public void ShowSNSPopup(long uidServant)
	{
		// A popup made in an earlier scene went with it, so each scene makes its own.
		if (_snsPopup == null)
			_snsPopup = MakePopup<SNSPopupLogic>(SNSPopupPath);

		_snsPopup.ShowPopUp(uidServant);
	}

	public void ShowFBLoginPopup()
	{
		ShowFBLoginPopupForBrag(null);
	}

	public void ShowFBLoginPopupForBrag(Action loginSuccess)
	{
		if (_fbLoginPopup == null)
			_fbLoginPopup = MakePopup<FacebookLoginPopup>(FBLoginPopupPath);

		_fbLoginPopup.Show(loginSuccess);
	}

	private T MakePopup<T>(string path) where T : Component
	{
		T popup = Instantiate(Resources.Load<T>(path));
		popup.transform.parent = SceneManager.Inst.currentScene.guideObject.transform;
		popup.transform.localPosition = new Vector3(0f, 0f, -100f);
		popup.gameObject.SetActive(false);
		return popup;
	}
}
