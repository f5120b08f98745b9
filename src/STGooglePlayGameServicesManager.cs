/*
 * Wraps Google Play Games sign-in, server-side account linking and achievement reporting behind
 * one scene singleton. Awake keeps the first instance and runs Init, which activates the Play
 * Games platform, makes a first sign-in attempt and then, from its callback, waits for
 * LoginManager to report a login before retrying a muted Authenticate. Authenticate links the
 * signed-in Play Games id to the game account through LSHandler.doGoogleSet and reports success
 * only when that call returns null. The Unlocking methods check game state from LSHandler and
 * Datatable and report an achievement only while signed in.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Linq;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;

/// <summary>
/// Google 연동 매니저.
/// </summary>
public class STGooglePlayGameServicesManager : MonoBehaviour
{
	public static STGooglePlayGameServicesManager inst
	{
		get
		{
			return _inst;
		}
	}

	/// <summary>
	/// Returns an empty string, not null, whenever Social.localUser is not a PlayGamesLocalUser, so
	/// callers can test it with IsNullOrEmpty; userID and userName follow the same rule.
	/// </summary>
	public string accessToken
	{
		get
		{
			if (Social.localUser is PlayGamesLocalUser)
			{
				return ((PlayGamesLocalUser)Social.localUser).accessToken;
			}
			return string.Empty;
		}
	}

	public string userID
	{
		get
		{
			if (Social.localUser is PlayGamesLocalUser)
			{
				return ((PlayGamesLocalUser)Social.localUser).id;
			}
			return string.Empty;
		}
	}

	public string userName
	{
		get
		{
			if (Social.localUser is PlayGamesLocalUser)
			{
				return ((PlayGamesLocalUser)Social.localUser).userName;
			}
			return string.Empty;
		}
	}

	public bool isAuthenticated
	{
		get
		{
			return Social.localUser.authenticated;
		}
	}

	static STGooglePlayGameServicesManager _inst = null;

	void Awake()
	{
		this.useGUILayout = false;

		// Only the first instance runs Init; later copies destroy their whole GameObject, so the
		// Play Games platform is set up once.
		if (_inst)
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
		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
		PlayGamesPlatform.InitializeInstance(config);
		PlayGamesPlatform.Activate();

		((PlayGamesLocalUser)Social.localUser).Authenticate((bool success) =>
		{
			StartCoroutine(DoAuthenticate());
		}, true);
	}

	IEnumerator DoAuthenticate()
	{
		// Polls once per frame until LoginManager exists and is logged in, because the account
		// link in Authenticate needs a logged-in game user.
		while (LoginManager.Inst == null || LoginManager.Inst.isLogin == false)
		{
			yield return 0;
		}
		Authenticate(null, true);
	}

	#region Authenticate

	public void Authenticate(Action<bool> result, bool isMute = false)
	{
		// A null callback becomes a no-op, so every path below can call result without checks.
		if (result == null)
		{
			result = (success) =>
			{
			};
		}

		// An already signed-in user gets true at once, and doGoogleSet is not called again.
		if (isAuthenticated)
		{
			result(true);
			return;
		}

		Social.localUser.Authenticate((bool success) =>
		{
			if (success == false)
			{
				if (isMute == false)
				{
					SSAlertView.ShowConfirmAlertView(UIText.GOOGLE_LOGIN_FAIL, null);
				}
				result(false);
				Debug.Log("authenticate success fail : " + success);
				return;
			}

			// 구글 계정 등록
			SceneManager.Inst.ShowLoadingView(0.3f);
			LSHandler.Inst.doGoogleSet(userID, googleSetResult =>
			{
				// The loading view is hidden before any callback or alert runs, on both the
				// success and the error path.
				SceneManager.Inst.HideLoadingView();
				// A null reply from the server means the link worked; any other reply is taken as
				// an error text to show.
				if (googleSetResult == null)
				{
					result(true);
					Debug.Log("googleSetResult : null");
					return;
				}

				Debug.Log("googleSetResult : " + (string)googleSetResult);
				// The raw "GOOGLE_NOT_UNIQUE" code is swapped for its localized UI text before it
				// is shown; other replies are shown as they are.
				if ((string)googleSetResult == "GOOGLE_NOT_UNIQUE")
				{
					googleSetResult = DatatableManager.GetUIText(UIText.GOOGLE_NOT_UNIQUE);
				}

				if (isMute == false)
				{
					SSAlertView.ShowConfirmAlertView((string)googleSetResult, null);
				}
				result(false);
			});
		});
	}
	#endregion

	public void SignOut()
	{
		PlayGamesPlatform.Instance.SignOut();
	}

	public void ShowAchievement()
	{
		Social.ShowAchievementsUI();
	}

	#region Achievement

	public void UnlockingLevelUpAchievement()
	{
		// The checks are independent, so level 120 reports both the level-50 and the level-100
		// achievement.
		if (LSHandler.Inst.user.iLV >= 50)
		{
			UnlockingAchievement("CgkI-_jWhuMDEAIQBw");
		}

		if (LSHandler.Inst.user.iLV >= 100)
		{
			UnlockingAchievement("CgkI-_jWhuMDEAIQCA");
		}
	}

	public void UnlockingDemoLectureAchievement()
	{
		// Guards the indexer below, which would throw for a missing lesson 2.
		if (LSHandler.Inst.lessons.ContainsKey(2) == false)
		{
			return;
		}

		if (LSHandler.Inst.lessons[2].iGrade > 1)
		{
			UnlockingAchievement("CgkI-_jWhuMDEAIQAQ");
		}
	}

	public void UnlockingMakeFriendAchievement()
	{
		if (LSHandler.Inst.friends.Count <= 0)
		{
			return;
		}

		// Only a friend whose iTrust is non-zero counts; having friends at all is not enough.
		var trustFriend = LSHandler.Inst.friends.Values.FirstOrDefault(oneFriend =>
		{
			return oneFriend.iTrust != 0;
		});

		if (trustFriend == null)
		{
			return;
		}

		UnlockingAchievement("CgkI-_jWhuMDEAIQAg");
	}

	public void UnlockingExploreAchievement()
	{
		if (Datatable.Inst.dtSpot.ContainsKey(LSHandler.Inst.user.idSpot) == false)
		{
			return;
		}

		// Min() throws on an empty sequence, so an empty zone table must return first.
		if (Datatable.Inst.dtZone.Count <= 0)
		{
			return;
		}

		// The achievement is granted once the current spot lies in any zone with a key above the
		// lowest zone key.
		if (Datatable.Inst.dtSpot[LSHandler.Inst.user.idSpot].ZoneID > Datatable.Inst.dtZone.Keys.Min())
		{
			UnlockingAchievement("CgkI-_jWhuMDEAIQAw");
		}
	}

	public void UnlockingGetCardAchievement(int rarity)
	{
		// Only rarities 4 and 5 map to achievements; every other value reports nothing.
		switch(rarity)
		{
			case 4:
				UnlockingGetRarePlusCardAchievement();
				break;
			case 5:
				UnlockingGetSRareCardAchievement();
				break;
			default:
				// 사용 안 함.
				break;
		}
	}

	public void UnlockingGetRarePlusCardAchievement()
	{
		UnlockingAchievement("CgkI-_jWhuMDEAIQBA");
	}

	public void UnlockingGetSRareCardAchievement()
	{
		UnlockingAchievement("CgkI-_jWhuMDEAIQBQ");
	}

	public void UnlockingJoinClubAchievement()
	{
		if (LSHandler.Inst.user.uidGuild == 0)
		{
			return;
		}

		UnlockingAchievement("CgkI-_jWhuMDEAIQBg");
	}

	public void UnlockingAchievement(string idAchievement)
	{
		if (isAuthenticated == false)
		{
			return;
		}

		// Reports 100 percent progress, which unlocks the achievement outright; the success flag
		// is ignored.
		Social.ReportProgress(idAchievement, 100.0f, success =>
		{
		});
	}
	#endregion

	public void GetAccessToken(Action<bool> result)
	{
		StartCoroutine(GetAsyncAccessToken(result));
	}

	IEnumerator GetAsyncAccessToken(Action<bool> result)
	{
		var startTime = Time.realtimeSinceStartup;
		// Waits up to 5 seconds of real time, unaffected by timeScale; a token appearing at 2.3 s
		// yields true, and none by 5 s yields false.
		while (string.IsNullOrEmpty(accessToken))
		{
			if (Time.realtimeSinceStartup - startTime > 5.0f)
			{
				if (result != null)
				{
					result(false);
				}
				yield break;
			}
			yield return 0;
		}

		if (result != null)
		{
			result(true);
		}
	}
}
