/*
 * Acts as the root object of one screen, tying Unity's lifecycle to its SceneLogic and to
 * SceneManager. Awake registers the alert prefabs once per process and makes every screen share
 * one camera named "UIMainCamera". It reports the load and passes sceneData to the logic. Start
 * runs the logic's init, the tutorial and the bar setup. The show and hide calls forward to the
 * logic with callbacks: the show callback sets the frame rate and links the first child table view
 * to the top and bottom bars, and WillHide unlinks it. WillDeastory copies the logic's data into
 * sceneData before Destroy removes the object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Scene : MonoBehaviour
{
	public delegate void DestroySceneDelegateMethod();

	/// <summary>
	/// Static, so it keeps its value across scene instances and only the first Scene to run Awake
	/// supplies the prefabs.
	/// </summary>
	private static bool isResistAlertViewPrefab = false;

	public bool isUseCustomFps;

	public SceneLogic sceneLogic;

	public Camera mainCamera;

	public UIView mainView;

	public GameObject guideObject;

	public GameObject alertViewPrefab;

	public GameObject alertViewPrefab2;

	public GameObject alertViewPrefab3;

	public DestroySceneDelegateMethod destroySceneDelegate;

	public object sceneData;

	/// <summary>
	/// Used unless isUseCustomFps is set; either value takes effect only when the show animation
	/// ends.
	/// </summary>
	public int sceneFps = 60;

	public int customFps = 60;

	public Texture[] usedTextures
	{
		get
		{
			return sceneLogic.usedTextures;
		}
	}

	protected virtual GameObject mainObject
	{
		get
		{
			return (!(mainView != null)) ? null : mainView.gameObject;
		}
	}

	public void Awake()
	{
		base.useGUILayout = false;
		ResistAlertViewPrefab();
		SceneManager.MakeSceneManager();
		GameObject gameObject = GameObject.Find("UIMainCamera");
		if (gameObject == null)
		{
			// No shared camera exists yet, so this scene's camera becomes the shared one under
			// that name.
			mainCamera.gameObject.name = "UIMainCamera";
		}
		else
		{
			base.transform.parent = gameObject.transform;
			// The duplicate camera is destroyed at once, before mainCamera is pointed at the
			// shared camera that now parents this scene.
			UnityEngine.Object.DestroyImmediate(mainCamera.gameObject);
			mainCamera = gameObject.GetComponent<Camera>();
		}
		SceneManager.Inst.FinishLoadLevel(this);
		if (sceneLogic != null)
		{
			sceneLogic.SetSceneData(sceneData);
		}
	}

	public void Start()
	{
		if (sceneLogic != null)
		{
			// The true argument also collects setters on inactive children.
			sceneLogic.changeSceneAnimationSetterList = GetComponentsInChildren<ChangeSceneAnimationSetter>(true);
			sceneLogic.SetSceneInit(guideObject);
		}
		else
		{
			UnityEngine.Debug.LogWarning("Logic is null");
		}
		if (sceneLogic != null && sceneLogic.IsAutoFinishLoadCall())
		{
			SceneManager.Inst.FinishLoadScene();
		}
		if ((bool)TutorialManager.Inst)
		{
			TutorialManager.Inst.InitScene(mainObject);
		}
		if (mainView != null)
		{
			TopBar.Inst.CheckResolution(mainView.gameObject, null);
		}
	}

	public void ShowAnimation(Action endOfShowAnimation)
	{
		sceneLogic.SetShowScene(delegate
		{
			// For example, with isUseCustomFps true and customFps 30 the target becomes 30;
			// otherwise it is sceneFps.
			UnityEngine.Application.targetFrameRate = ((!isUseCustomFps) ? sceneFps : customFps);
			endOfShowAnimation();
			UITableView componentInChildren = GetComponentInChildren<UITableView>();
			if (componentInChildren != null)
			{
				TopBar.Inst.SetMainTableView(componentInChildren);
				BottomBar.Inst.SetMainTableView(componentInChildren);
			}
		});
	}

	public void HideAnimationBeforeLoadNewScene(Action endOfHideAnimation)
	{
		sceneLogic.SetHideSceneBefore(endOfHideAnimation);
	}

	public void HideAnimationAfterLodeNewScene(Action endOfHideAnimation)
	{
		sceneLogic.SetHideSceneAfter(endOfHideAnimation);
	}

	public bool WillHide(bool isBack)
	{
		TopBar.Inst.ClearMainTableView();
		BottomBar.Inst.ClearMainTableView();
		// Returns true when there is no logic; otherwise the logic's answer decides.
		return !(sceneLogic != null) || sceneLogic.WillHideScene();
	}

	public void WillDeastory()
	{
		if (sceneLogic != null)
		{
			sceneLogic.WillDestroyScene();
			// This runs after WillDestroyScene so it picks up what the logic stored during teardown.
			sceneData = sceneLogic.sceneData;
		}
	}

	public void Destroy()
	{
		if (sceneLogic != null)
		{
			sceneLogic.DestroyScene();
		}
		UnityEngine.Object.Destroy(base.gameObject);
	}

	public void OnChangedLanguage()
	{
		if (sceneLogic != null)
		{
			sceneLogic.ChangedLanguage();
		}
	}

	private void ResistAlertViewPrefab()
	{
		if (!isResistAlertViewPrefab)
		{
			isResistAlertViewPrefab = true;
			List<GameObject> list = new List<GameObject>();
			list.Add(alertViewPrefab);
			list.Add(alertViewPrefab2);
			list.Add(alertViewPrefab3);
			// The three prefabs are added as one group, and index 0 selects the first group.
			UIAlertView.alertViewPrefabList.Add(list);
			UIAlertView.alertViewIndex = 0;
			UIAlertView.MakeAlertManager();
		}
	}
}
