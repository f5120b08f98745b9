/*
 * Static facade that forwards each sign-in and achievement call to both the Google Play and the
 * Game Center managers, one after the other.
 */
using UnityEngine;
using System;

public class STUserPlatformService
{
	/// <summary>
	/// The same callback is handed to both managers, and the Google call uses its default,
	/// non-muted alerts.
	/// </summary>
	public static void Authenticate(Action<bool> result)
	{
		STGooglePlayGameServicesManager.inst.Authenticate(result);
		STGameCenterManager.inst.Authenticate(result);
	}

	public static void SignOut()
	{
		// Sign-out goes to the Google Play manager only.
		STGooglePlayGameServicesManager.inst.SignOut();
	}

	public static void ShowAchievement()
	{
		STGooglePlayGameServicesManager.inst.ShowAchievement();
		STGameCenterManager.inst.ShowAchievement();
	}

	public static void UnlockingLevelUpAchievement()
	{
		STGooglePlayGameServicesManager.inst.UnlockingLevelUpAchievement();
		STGameCenterManager.inst.UnlockingLevelUpAchievement();
	}

	public static void UnlockingDemoLectureAchievement()
	{
		STGooglePlayGameServicesManager.inst.UnlockingDemoLectureAchievement();
		STGameCenterManager.inst.UnlockingDemoLectureAchievement();
	}

	public static void UnlockingMakeFriendAchievement()
	{
		STGooglePlayGameServicesManager.inst.UnlockingMakeFriendAchievement();
		STGameCenterManager.inst.UnlockingMakeFriendAchievement();
	}

	public static void UnlockingExploreAchievement()
	{
		STGooglePlayGameServicesManager.inst.UnlockingExploreAchievement();
		STGameCenterManager.inst.UnlockingExploreAchievement();
	}

	/// <summary>
	/// Both managers receive the raw rarity, so each applies its own mapping to achievements.
	/// </summary>
	public static void UnlockingGetCardAchievement(int rarity)
	{
		STGooglePlayGameServicesManager.inst.UnlockingGetCardAchievement(rarity);
		STGameCenterManager.inst.UnlockingGetCardAchievement(rarity);
	}

	public static void UnlockingJoinClubAchievement()
	{
		STGooglePlayGameServicesManager.inst.UnlockingJoinClubAchievement();
		STGameCenterManager.inst.UnlockingJoinClubAchievement();
	}
}
