using UnityEngine;

/// <summary>
/// The student council reward of a player in no club: the council points earned, the reward boxes
/// they are worth, and the reward itself, the first one at once and the later ones on the club
/// reward day (ClubRwdDay). The bonus reward popup lists what it gives.
/// </summary>
public class StudentCouncilRewardLogic : LSSceneLogic
{
	[SerializeField]
	private UILabel pointLabel;
	[SerializeField]
	private UILabel boxCountLabel;
	[SerializeField]
	private ClubRewardPopupView clubRewardPopupView;
	[SerializeField]
	private ItemPopupView itemPopupView;

	protected override void SceneInit()
	{
		base.SceneInit();
		SceneManager.Inst.SetDefaultBackbuttonDelegate();
		CustomInit();
	}

	private void CustomInit()
	{
		pointLabel.text = LSHandler.Inst.user.iGuildPointSum.ToString();
		boxCountLabel.text = LSHandler.Inst.user.isEnableGetGuildRewardBoxCount.ToString();
	}

	private void TouchGetRewardButton(UIButton button)
	{
		if (ClubMineLogic.CheckAndLoadClubMineFromOtherScene())
			return;

		if (LSHandler.Inst.user.isEnableGetGuildRewardBoxCount <= 0)
		{
			SSAlertView.ShowConfirmAlertView(UIText.NOT_ENOUGH_STUDENT_COUNCIL_REWARD_BOX);
			return;
		}

		bool isFirstReward = !TutorialManager.Inst.IsAlreadyRecivedStudentCouncilFirstReward();
		if (!isFirstReward && LSHandler.Inst.serverDayOfWeek != ClubSetting.Inst.ClubRwdDay)
		{
			SSAlertView.ShowConfirmAlertView(UIText.NOT_TODAY_STUDENT_COUNCIL_REWARD_DAY);
			return;
		}

		System.Action<object> result = (object obj) =>
		{
			SceneManager.Inst.HideLoadingView();
			if (obj != null)
			{
				SSAlertView.ShowConfirmAlertView(DatatableManager.GetServerErrorText((string)obj));
				return;
			}

			// The first reward is the one the student council tutorial ends with.
			if (isFirstReward)
			{
				LSHandler.Inst.clientData.tutorialSubValue |= 1 << (int)TutorialManager.Sub_Type.StudentCouncilPoint;
				LSHandler.Inst.doClientDataSet();
			}
			itemPopupView.SeparateShow(LSHandler.Inst.rewards);
			CustomInit();
		};

		SceneManager.Inst.ShowLoadingView(0.3f);
		if (isFirstReward)
			LSHandler.Inst.doStudentCouncilFirstReward(result);
		else
			LSHandler.Inst.doGuildBonusCircleReward(result);
	}

	private void TouchRewardListButton(UIButton button)
	{
		clubRewardPopupView.BonusRewardShow();
	}

	private void TouchBackButton(UIButton button)
	{
		SceneManager.Inst.BackSceneAsync();
	}
}
