/// <summary>
/// The analytics hub. The game reports the app launch, the steps of the first-run funnel and every
/// reward it receives here, and the hub hands them on to the analytics services: a funnel step is
/// sent once per device to AppsFlyer, Kochava and Facebook app events (those whose manager is
/// present), a player level-up goes to all three.
/// </summary>
public class SSEventChecker
{
	/// <summary>
	/// The funnel steps in the order a new player meets them. The services keep, per device, one
	/// bit per step by this value.
	/// </summary>
	public enum Step
	{
		Show_DataDownloadInformation,
		Show_Provision,
		Show_LanguageCountryInformation,
		Select_LanguageCountry,
		Show_StartMenu,
		Show_NewAndNickMenu,
		Select_TutorialDormMenu,
		Select_TutorialMagicLesson,
		Achive_TutorialLevelup,
		Start_TutorialBattle,
		Set_TutorialTeam
	}

	private static SSEventChecker _inst = new SSEventChecker();

	public static SSEventChecker inst
	{
		get { return _inst; }
	}

	public void CheckAppLaunch()
	{
		ALFlurryManager.OnStartSession();
	}

	public void CheckStep(Step step)
	{
		if (STAppsFlyerManager.inst != null)
			STAppsFlyerManager.inst.FireStepAtOnce(step);

		if (STKochavaManager.inst != null)
			STKochavaManager.inst.FireStepAtOnce(step);

		if (ALFacebookManager.Inst != null)
			ALFacebookManager.Inst.FireStepAtOnce(step);
	}

	public void CheckReward(LSHandler.Reward reward)
	{
		// A player level-up arrives as an "LV" reward holding the new level.
		if (!LSHandler.isCorrectReward(reward, null, "LV", 0))
			return;

		int level;
		if (!int.TryParse(reward.values[0], out level))
			return;

		if (STAppsFlyerManager.inst != null)
			STAppsFlyerManager.inst.FireLevelUpEvent(level);

		if (STKochavaManager.inst != null)
			STKochavaManager.inst.FireLevelUpEvent(level);

		if (ALFacebookManager.Inst != null)
			ALFacebookManager.Inst.FireLevelUpEvent(level);
	}
}
