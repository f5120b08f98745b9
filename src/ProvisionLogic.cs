/*
 * Shows the terms popup, where every agreement checkbox must be ticked before Continue is enabled.
 * Continuing saves the agreed terms version, then loads the Intro scene if an account loads and
 * StartMenu if it does not.
 */
using UnityEngine;

public class ProvisionLogic : LSSceneLogic
{
	[SerializeField]
	private UIView popup;
	[SerializeField]
	private GameObject[] checkImages;

	[SerializeField]
	private UIButton continueButton;

	protected override void ShowAnimation (System.Action endOfShowAnimation, System.Action endedShowAnimationEvent) {
		// The scene's show callback fires immediately, before the popup animation runs.
		endOfShowAnimation ();

		AnimationEffect.PopupShowAnimation (popup);

		continueButton.SetTitle(UIControl.UIControlState.Disabled, DatatableManager.GetUIText (UIText.APP_BUTTON_CONTINUE));
		continueButton.isDisabled = true;

		SSEventChecker.inst.CheckStep(SSEventChecker.Step.Show_Provision);
	}

	private void TapProvisionView(UITapGestureRecognizer tapGestureRecognizer)
	{
		Application.OpenURL(GameSetting.Inst.ProvisionURLText);
	}

	private void TapPrivacyView(UITapGestureRecognizer tapGestureRecognizer)
	{
		Application.OpenURL(GameSetting.Inst.PrivacyURLText);
	}

	private void TapAgreeBackground(UITapGestureRecognizer tapGestureRecognizer)
	{
		// Check
		int index = tapGestureRecognizer.parentView.marker;

		// The tapped view's parent marker indexes checkImages, so markers must match array
		// positions; each tap toggles one box.
		bool active = !checkImages[index].activeSelf;
		checkImages[index].SetActive(active);

		// continueButton enable/disable
		bool allActive = true;
		// Continue is enabled only while all boxes are ticked, so unticking one disables it again.
		foreach (GameObject obj in checkImages)
		{
			if (obj.activeSelf == false)
				allActive = false;
		}

		continueButton.isDisabled = !allActive;
	}

	private void TouchContinueButton(UIButton button)
	{
		// The agreement and the current terms version are saved before the popup hides.
		LSUIHandler.Inst.provisionData.provisionVersion = GameSetting.Inst.ProvisionVersion;
		LSUIHandler.Inst.provisionData.isAgree = 1;
		LSUIHandler.Inst.SaveData ();

		AnimationEffect.PopupHideAnimation (popup, delegate() {
			if (LSHandler.Inst.LoadAccount())
			{
				// move intro scene
				SceneManager.Inst.LoadSceneAsync("Intro");
			}
			else
			{
				SceneManager.Inst.LoadSceneAsync("StartMenu");
			}
		});
	}
}
