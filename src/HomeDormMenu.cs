/*
 * Menu of three buttons that open the servant fusion, servant sale and skill upgrade scenes, plus
 * a tap handler that hides the menu. startButtonsAnimation snaps each button to x -320 before
 * starting its animation, so every run starts from the same place. The first argument steps 0,
 * 0.15 and 0.3 across the three buttons.
 */
using UnityEngine;

public class HomeDormMenu : MonoBehaviour
{
	[SerializeField]
	private UIButton FusionServantsButton;

	[SerializeField]
	private UIButton SellServantsButton;

	[SerializeField]
	private UIButton SkillUpgradeButton;

	public void startButtonsAnimation()
	{
		Vector3 localPosition = this.FusionServantsButton.transform.localPosition;
		localPosition.x = -320f;
		this.FusionServantsButton.transform.localPosition = localPosition;
		localPosition = this.SellServantsButton.transform.localPosition;
		localPosition.x = -320f;
		this.SellServantsButton.transform.localPosition = localPosition;
		localPosition = this.SkillUpgradeButton.transform.localPosition;
		localPosition.x = -320f;
		this.SkillUpgradeButton.transform.localPosition = localPosition;
		this.FusionServantsButton.ChangePositionAnimation(0f, 320f, 768f, UIView.AnimationCurveOption.Linear, null, null, 1);
		this.SellServantsButton.ChangePositionAnimation(0.15f, 320f, 568f, UIView.AnimationCurveOption.Linear, null, null, 1);
		this.SkillUpgradeButton.ChangePositionAnimation(0.3f, 320f, 368f, UIView.AnimationCurveOption.Linear, null, null, 1);
	}

	private void TouchSellServantsButton(UIButton button)
	{
		SceneManager.Inst.LoadSceneAsync("SellServants");
	}

	private void TouchFusionServantsButton(UIButton button)
	{
		SceneManager.Inst.LoadSceneAsync("FusionServants");
	}

	private void TouchSkillUpgradeButton(UIButton button)
	{
		SceneManager.Inst.LoadSceneAsync("SkillUP");
	}

	private void TouchCloaseButton(UITapGestureRecognizer tapGestureRecognizer)
	{
		// Only deactivates this object; no scene is loaded here.
		base.gameObject.SetActive(false);
	}
}
