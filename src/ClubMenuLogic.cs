/*
 * Drives the club menu hub. On init it requests the raid feed, alerting on error, and the invite
 * list, showing a badge count when invites exist. Button markers 0 to 4 choose founding a club,
 * search, requests, raid boss and the student council reward. Other scenes use the static
 * CheckAndLoadClubMenuFromOtherScene to send a player whose uidGuild is 0 back here.
 */
using UnityEngine;

public class ClubMenuLogic : LSSceneLogic 
{
	[SerializeField]
	ClubMakingPopupLogic clubMakingPopupLogic;

	[SerializeField]
	STParticleController ClubOpenEffect;

	[SerializeField]
	GameObject RequestedClubCountView;
	[SerializeField]
	UIImageLabel RequestedClubCountLabel;

	protected override void SceneInit()
	{
		base.SceneInit();

		SceneManager.Inst.SetDefaultBackbuttonDelegate();

		CustomInit();
	}

	protected override void ShowAnimation(System.Action endOfShowAnimation, System.Action endedShowAnimationEvent)
	{
		base.ShowAnimation( endOfShowAnimation, ()=>
			{
				ClubMineLogic.CheckAndLoadClubMineFromOtherScene();
			});
	}

	void CustomInit()
	{
		LSHandler.Inst.doGuildRaidFeed( ( object subStoryClearResult )=>
			{
				if ( subStoryClearResult == null )
				{
				}
				else
				{
					SSAlertView.ShowConfirmAlertView( DatatableManager.GetServerErrorText( ( string )subStoryClearResult ) );
				}
			});

		// The badge is hidden and reset before the async reply, so no earlier count shows. It
		// reappears only when the invite list is non-empty.
		RequestedClubCountView.SetActive( false );
		RequestedClubCountLabel.text = "0";
		LSHandler.Inst.doGuildInviteList( ( object obj )=>
			{
				// The count is read from LSHandler's guildInviteList whatever result the callback
				// receives.
				if ( LSHandler.Inst.guildInviteList.Count > 0 )
				{
					RequestedClubCountView.SetActive( true );
					RequestedClubCountLabel.text = LSHandler.Inst.guildInviteList.Count.ToString();
				}
			});
	}

	void TouchBackButton(UIButton button)
	{
		SceneManager.Inst.BackSceneAsync( 1, true );
	}

	void TouchClubMenuButton(UIButton button)
	{
		if ( ClubMineLogic.CheckAndLoadClubMineFromOtherScene() == true )
		{
			return;
		}

		switch( button.marker )
		{
		case 0:
			// Players below level 10 get a limit alert instead of the founding popup.
			if ( LSHandler.Inst.user.iLV < 10 )
			{
				SSAlertView.ShowConfirmAlertView( UIText.CLUB_MENU_LIMIT_MESSAGE );
			}
			else
			{
				// Runs once the club is created. The opening effect is played with two callbacks:
				// one clears the scene stack with BackSceneAsync_Fake(int.MaxValue) and loads
				// ClubMine, and the other plays the club sound.
				clubMakingPopupLogic.ShowPopUp( (int buttonIndex) =>
					{
						ClubOpenEffect.Play( ()=>
							{
								SceneManager.Inst.BackSceneAsync_Fake( int.MaxValue, true );
								SceneManager.Inst.LoadSceneAsync( "ClubMine" );
							}, ()=>
							{
                                SoundManager.Inst.PlayEffect(SoundEffect.N_CLUB_MAEK, false, true);
							});
					});
			}
			break;
		case 1:
			SceneManager.Inst.LoadSceneAsync("ClubSearch");
			break;
		case 2:
			SceneManager.Inst.LoadSceneAsync("ClubRequest");
			break;
		case 3:
			// The notice alert appears only while raidBossPopupFlag is false. Confirming it sets
			// the flag, saves it with doClientDataSet, and loads ClubRaidBoss whether the save
			// succeeds or not.
			if ( LSHandler.Inst.clientData.raidBossPopupFlag == true )
			{
				SceneManager.Inst.LoadSceneAsync( "ClubRaidBoss" );
			}
			else
			{
				SSAlertView.ShowConfirmAlertView( UIText.CLUB_RAID_BOSS_NO_CLUB_MEMBER_POPUP_TITLE, ( UIAlertView alerview) =>
					{
						LSHandler.Inst.clientData.raidBossPopupFlag = true;
						LSHandler.Inst.doClientDataSet( ( object obj )=>
							{
								SceneManager.Inst.HideLoadingView();
								if (obj == null)
								{
									SceneManager.Inst.LoadSceneAsync( "ClubRaidBoss" );
								}
								else
								{
									SceneManager.Inst.LoadSceneAsync( "ClubRaidBoss" );
								}
							});
					});
			}
			break;
		case 4:
			SceneManager.Inst.LoadSceneAsync("StudentCouncilReward");
			break;
		}
	}

	void TouchRankingButton(UIButton button)
	{
		ClubRankingLogic.TouchRankingButtonFromOtherScene();
	}

	void TouchRankRewardButton(UIButton button)
	{
		SceneManager.Inst.LoadSceneAsync( "ClubRankReward" );
	}

	public static bool CheckAndLoadClubMenuFromOtherScene()
	{
		// A uidGuild of 0 shows an alert, and confirming it clears the scene stack and loads
		// ClubMenu. The method returns true so callers stop their own handling, and false when the
		// user has a club.
		if (LSHandler.Inst.user.uidGuild == 0)
		{
			SSAlertView.ShowConfirmAlertView(UIText.CLUB_MENU_NOTEXIST_CLUBINFO, (UIAlertView alertView) =>
			{
				SceneManager.Inst.BackSceneAsync_Fake(int.MaxValue, true);
				SceneManager.Inst.LoadSceneAsync("ClubMenu");
			});
			return true;
		}

		return false;
	}
}
