/*
 * Keeps one scene-wide Game Center helper whose properties read the local user from Unity's Social
 * API. GetAchievementID picks an ID by the enum's position in the iOS settings array.
 * DoAuthenticate checks once per frame until LoginManager reports a login, then calls Authenticate
 * with isMute set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class STGameCenterManager : MonoBehaviour
{
	/// <summary>
	/// Values count up from 0 and index gameCenterAchievementIDs, so new entries must follow the
	/// same order as that array.
	/// </summary>
	public enum GameCenterAchievement
	{
		LevelUp50		= 0x00,		// 50레벨 달성
		LevelUp100,					// 100레벨 달성
		FinishDomoLecture,			// 두목님 강좌
		MakeFriend,					// 첫번째 친구	
		FirstExplore,				// 첫모험
		GetSRareCard,				// SR 서번트 카드 획득
		GetRarePlusCard,			// Rare+ 서번트 카드 획득
		JoinClub,                   // 첫 클럽 가입
	}

	private static STGameCenterManager _inst = null;
	public static STGameCenterManager inst { get { return _inst; } }
	public string userID { get { return UnityEngine.Social.localUser.id; } }
	public string userName { get { return UnityEngine.Social.localUser.userName; } }
	public bool  isAuthenticated { get { return UnityEngine.Social.localUser.authenticated; } }

	void Awake()
	{
		useGUILayout = false;

		// Unity's bool conversion treats a destroyed instance as absent, so a new object can take
		// over once the first is destroyed.
		if( _inst )
		{
			Destroy(gameObject);
		}
		else
		{
			_inst = this;
			Init();
		}
	}

    void Init()
    {
    }

    IEnumerator DoAuthenticate()
    {
        while( LoginManager.Inst == null || !LoginManager.Inst.isLogin )
        {
            yield return 0;
        }

        Authenticate( null, true );
    }

	public void Authenticate( System.Action<bool> result, bool isMute = false )
	{
	}
	
	public void ShowAchievement()
	{
	}

	public string GetAchievementID( GameCenterAchievement gameCenterAchievement )
	{
		return ((ALSetting.inst.data as ALSetting.IOSData).gameCenterAchievementIDs[(int)gameCenterAchievement]);
	}

	public void UnlockingLevelUpAchievement()
	{

	}

	public void UnlockingDemoLectureAchievement()
	{
	}

	public void UnlockingMakeFriendAchievement()
	{
	}

	public void UnlockingExploreAchievement()
	{
	}

    public void UnlockingJoinClubAchievement()
    {
    }

	public void UnlockingGetCardAchievement( int rarity )
	{
	}

	public void UnlockingGetRarePlusCardAchievement()
	{
	}

	public void UnlockingGetSRareCardAchievement()
	{
	}

	public void UnlockingAchievement( string idAchievement )
	{
	}
}
