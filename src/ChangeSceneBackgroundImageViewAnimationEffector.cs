/*
 * Hides the background object when the next scene is anything other than Home, keeps it visible
 * when heading to Home, and reports completion in both cases.
 */
using UnityEngine;
using System;

public class ChangeSceneBackgroundImageViewAnimationEffector : ChangeSceneAnimationEffector
{
	#region Constructor
	public ChangeSceneBackgroundImageViewAnimationEffector(UIView view, GameObject gameObject) : base(view, gameObject)
	{

	}
	#endregion

	#region Public Method
	public override void HideAnimationAtfer(Action endOfAnimation)
	{
		if (SceneManager.Inst.nextSceneName != "Home")
		{
			gameObject.SetActive(false);
		}

		endOfAnimation();
	}
	#endregion
}
