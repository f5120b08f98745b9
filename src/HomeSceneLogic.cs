/*
 * Runs the home screen. SceneInit sets up the bars, menu buttons, banner, clock, message listener,
 * mission and mate alarms, and the PvP button. ShowAnimation fades the menu icons in, then sets
 * _isUpdate so Update starts refreshing the guild and exploration indicators. Its second callback
 * queues RecoveryMainView, which chains the daily reward, tea time, roulette, election and event
 * package popups through completion callbacks. HideAnimationBeforeLoadNewScene reverses the fade,
 * clears _isUpdate and unsubscribes from new messages. HideAnimationAfterLodeNewScene then picks
 * its exit animation from nextScene, which only the MyInfo sub menu button changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Diagnostics;


public class HomeSceneLogic : LSSceneLogic
{
	/// <summary>
	/// TouchHomeMenuButton compares these values with UIButton.marker cast to int, so the
	/// declaration order sets the numbers (Altar 0 through FondForest 8). Reordering the values
	/// changes which scene a button opens.
	/// </summary>
	private enum HomeMenu
	{
		Altar,
		Atelier,
		Dormitory,
		Class,
		Gate,
		Camp,
		Library,
		Shop,
		FondForest
	}

	/// <summary>
	/// Matched against UIButton.marker in TouchHomeSubMenuButton the same way, from MyInfo 0
	/// through DarkBravatia 8, so the order must stay in step with the button markers.
	/// </summary>
	private enum HomeSubMenu
	{
		MyInfo,
		ServantEdit,
		ServantShop,
		Friend,
		Setting,
		Notice,
		Calendar,
		Mate,
		DarkBravatia
	}

	/// <summary>
	/// Chooses the exit animation in HideAnimationAfterLodeNewScene.
	/// </summary>
	private enum NextScene
	{
		Default,
		Myinformation
	}

	/// <summary>
	/// Number of mission slots scanned per board, indexes 0 to 7.
	/// </summary>
	private const int MissionBoardMaxCount = 8;

	//단축아이콘
	public List< UIView > homeMenuList = new List< UIView >();
	/// <summary>
	/// Filled in SceneInit with one button per homeMenuList entry, so the indexes run parallel to
	/// homeMenuList.
	/// </summary>
	private List< UIButton > homeMenuButtonList = new List< UIButton >();

	[SerializeField]
	private HomeLwfLoader homeLwfLoader;

	[SerializeField]
	private GameObject guildReward		= null;
	[SerializeField]
	private GameObject packageReward	= null;
	[SerializeField] 
	private GameObject exploring		= null;

	[SerializeField] 
	private GameObject complete			= null;

	[SerializeField] 
	private UIView requestedFriendCountView = null;

	[SerializeField]
	private UIImageLabel requestedFriendCountImageLabel = null;

	[SerializeField]
	private UIView messageEffectImageView = null;

	[SerializeField]
	private MissionBoardAlarm missionMainButtonAlarmImageView = null;

	[SerializeField]
	private MissionBoardAlarm normalMissionButtonAlarmImageView = null;

	[SerializeField]
	private MissionBoardAlarm eventMaissionButtonAlarmImageView = null;

	//팝업이 여러개가 뜨지 않도록 처리하기 위해 변수로 뺌
	[SerializeField]
	private DailyRewardDaysPopupView dailyRewardDaysPopupView = null;

	[SerializeField]
	private DailyRewardSeqPopupView dailyRewardSeqPopupView = null;

    [SerializeField]
    private HomeElectionPopup electionPopup = null;

    [SerializeField]
    private UIImageView crystalImageView = null;

    [SerializeField]
    private JJRoulettePopup jjRoulettePopup = null;

    [SerializeField]
    private TeaTimePopupView teaTimePopupView = null;

    [SerializeField]
    private PackagePopup eventPackagePopup = null;

	[SerializeField]
	private EventPackageButtonSetter eventPackageButtonSetter = null;

	[SerializeField]
	private FeedAddEffector eventPackageAddEffector = null;

    [SerializeField]
	private ClockEffector clockEffector = null;
    public UIView mainView = null;
    /// <summary>
    /// Gates the guild and exploration indicator refresh in Update. It is set true only at the end
    /// of the show sequence and false when hiding starts.
    /// </summary>
    private bool _isUpdate = false;

	private NextScene nextScene = NextScene.Default;
    public HomeBanner homeBanner = null;
	[SerializeField]
	private MissionBoardAlarm mateAlarmImageView = null;

	[SerializeField]
	private UIButton m_PVPButton = null;
	[SerializeField]
	private GameObject m_PVPBetaImage = null;
	public TopIncentiveView topIncentiveView = null;

	/// <summary>
	/// The friend request badge below is refreshed every frame, even while _isUpdate is false.
	/// </summary>
	public override void Update()
	{
		base.Update();
		if(_isUpdate)
		{
			// The guild indicator is visible when either the raid flag or the reward flag is set.
			guildReward.SetActive(LSHandler.Inst.user.isGuildRaid || LSHandler.Inst.user.isGuildReward); 
            // With both flags set, the crystal image alternates. frameCount grows by 10 per second
            // and passes 20 after about 2 seconds (about 121 frames at 60 fps), then
            // clubRewardState flips and the image swaps.
            if (LSHandler.Inst.user.isGuildRaid && LSHandler.Inst.user.isGuildReward)
            {
                if (clubRewardState)
                {
                    frameCount += 10 * Time.deltaTime; 
                }
                else
                {
                    frameCount += 10 * Time.deltaTime;
                }

                if(frameCount > 20f)
                {
                    clubRewardState = !clubRewardState;
                    if (clubRewardState)
                    {
                        crystalImageView.SetTk2dImage("main_raidboss");
                    }
                    else
                    {
                        crystalImageView.SetTk2dImage("freecrystal");
                    }
                    frameCount = 0;
                }
            }
            else if (LSHandler.Inst.user.isGuildRaid && !LSHandler.Inst.user.isGuildReward)
            {
                crystalImageView.SetTk2dImage("main_raidboss");
            }
            else if (!LSHandler.Inst.user.isGuildRaid && LSHandler.Inst.user.isGuildReward)
            {
                crystalImageView.SetTk2dImage("freecrystal");
            }
               
			exploring.SetActive(LSHandler.Inst.user.isExploringAndNotComplete); 
            complete.SetActive(LSHandler.Inst.user.isExploreComplete);
       
		}

		// A count of 0 hides the badge; any other count shows it as text.
		int countOfRequestedFriend = LSHandler.Inst.CountOfRequestedFriend();
		if(countOfRequestedFriend != 0)
		{
			requestedFriendCountView.gameObject.SetActive(true);
			requestedFriendCountImageLabel.text = countOfRequestedFriend.ToString();
		}
		else
		{
			requestedFriendCountView.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Recomputes both boards and pushes the result to the alarms. It runs at scene start and again
	/// on every mission board touch.
	/// </summary>
	private void CheckAndChageMissionRewardAlram()
	{
		bool normalBoardFlag = CheckMissionBoardReward(MissionBoardType.Normal);
		bool eventBoardFlag = CheckMissionBoardReward(MissionBoardType.Event);
		
		SetBoardRewardState(normalBoardFlag, eventBoardFlag);
	}

	/// <summary>
	/// isValidEvent is fixed at true here, so the main alarm shows whenever either board has a
	/// pending reward.
	/// </summary>
	private void SetBoardRewardState(bool normalBoardFlag, bool eventBoardFlag)
	{
        bool isValidEvent = true;


        // Each alarm is initialised before its visibility is set.
        missionMainButtonAlarmImageView.Init(true);
		missionMainButtonAlarmImageView.gameObject.SetActive(normalBoardFlag || (eventBoardFlag && isValidEvent));

		normalMissionButtonAlarmImageView.Init(true);
		normalMissionButtonAlarmImageView.gameObject.SetActive(normalBoardFlag);

		eventMaissionButtonAlarmImageView.Init(true);
		eventMaissionButtonAlarmImageView.gameObject.SetActive(eventBoardFlag);
	}

	/// <summary>
	/// Picks the board id by type; any other type keeps iMission. Returns false when the id is not
	/// in missionBoards or the board is inactive. Otherwise returns true if any slot 0 to 7, or the
	/// board itself, is in BeforeReward.
	/// </summary>
	private bool CheckMissionBoardReward( MissionBoardType boardType)
	{
		int targetMissionBoardId = LSHandler.Inst.user.iMission;

		//boardType은 추후추가되는 타입으로 보이므로 switch문을 많이 거론하긴하나 추후에 이벤트미션판 추가시는 변경될 예정
		switch (boardType)
		{
			case MissionBoardType.Normal:
				targetMissionBoardId = LSHandler.Inst.user.iMission;
				break;
			case MissionBoardType.Event:
				targetMissionBoardId = LSHandler.Inst.user.iEventMission;
				break;
		}
		if (!LSHandler.Inst.missionBoards.ContainsKey(targetMissionBoardId))
		{
			return false;
		}

		LSHandler.MissionBoard targetMissionBoard = LSHandler.Inst.missionBoards[targetMissionBoardId];
		if( !targetMissionBoard.isActive )
		{
			return false;
		}

		bool isBoardReward = false;

		//미션보상모두받기를 못하도록 되었으므로 홈버튼 알람 역시 미션보상모드받기를 체크하지 않도록해야함
		//이유 그냥 미션보상받기를 예쁘게 나타나도록 할려고함
		for (int missionNum = 0; missionNum < MissionBoardMaxCount; missionNum++)
		{
			// Empty slots are skipped, and the scan stops at the first slot awaiting its reward.
			if (targetMissionBoard.GetMission(missionNum) != null && targetMissionBoard.GetMission(missionNum).state == MissionState.BeforeReward)
			{
				isBoardReward = true;
				break;
			}
		}

		// A board-level reward counts even when no single mission is pending.
		if (targetMissionBoard.state == MissionState.BeforeReward)
		{
			isBoardReward = true;
		}

		return isBoardReward;
	}

	/// <summary>
	/// The menu icons are set to alpha 0 here so ShowAnimation can fade them in. Inactive icons
	/// keep their alpha but still get their button recorded.
	/// </summary>
	protected override void SceneInit()
	{
		base.SceneInit();
		SceneManager.Inst.SetRootScene();
		TopBar.Inst.ShowAnimation(true, 0.3f);
		BottomBar.Inst.ShowAnimation(true, 0.3f);
		TopBar.Inst.SetBravatiaTopBar();
		BottomBar.Inst.SetBravatiaBottomBar();
		LSUIHandler.Inst.kindOfTeam = KindOfTeam.SQUAD;
		eventPackageButtonSetter.SetEventPackageButton();

		for (int index = 0; index < homeMenuList.Count; ++index)
		{
			// Takes the first UIButton among all children, inactive ones included. Each entry must
			// therefore have at least one, or indexing the empty array throws.
			homeMenuButtonList.Add(homeMenuList[index].GetComponentsInChildren<UIButton>(true)[0]);

			if (homeMenuList[index].gameObject.activeInHierarchy == false)
				continue;

			homeMenuList[index].alpha = 0f;
		}

		homeLwfLoader.Init();
		// Coming back from UserInformation goes straight to the idle animation; ShowAnimation also
		// skips the entry animation and delay in that case.
		if(SceneManager.Inst.beforeSceneName == "UserInformation")
		{
			homeLwfLoader.PlayIdleLwf();
		}

		homeBanner.Init();
		clockEffector.SetClockEffector();

		// Paired with the removal in HideAnimationBeforeLoadNewScene so each visit subscribes
		// once.
		LSUIHandler.Inst.messageData.addMessageDelegate += OnNewMessage;
		
		//화이트아토스 활성화 되어 있으면 꺼준다
		homeMenuList[0].GetComponent<HomeButton>().SetEnableButton(LSHandler.Inst.user.isAltarOpen);
			
		LSUIHandler.Inst.Clear();

		CheckAndChageMissionRewardAlram();

        electionPopup.DataLoad();

		SetMateAlarm();

		// The PvP button is disabled when PvPOnService is 0. The beta mark, if assigned, shows for
		// any nonzero setting.
		m_PVPButton.isDisabled = PvPSetting.Inst.PvPOnService == 0 ;
		if (null != m_PVPBetaImage)
		{
			m_PVPBetaImage.gameObject.SetActive(PvPSetting.Inst.PvPButton_Beta_Mark != 0);
			
		}
	}

	/// <summary>
	/// The alarm shows when any quest has iValue at or above iClearValue0, when any type-1
	/// servant's iExpire is before serverTime, or when no type-1 servant exists. Example: one
	/// type-1 servant expiring after serverTime and no cleared quest hides it.
	/// </summary>
	private void SetMateAlarm()
	{
		//메이트 임무가 있다.
		bool isMateAlram = false;
		foreach (KeyValuePair<int, LSHandler.MateQuest> data in LSHandler.Inst.mateQuests)
		{
			if (data.Value.iClearValue0 <= data.Value.iValue)
			{
				isMateAlram = true;
			}
		}

		//메이트 상호작용을 기다리고 있다.
		bool isWaitMate = false;
		foreach (KeyValuePair<int, LSHandler.MateServant> data in LSHandler.Inst.mateServants)
		{
			if (data.Value.iType == 1)
			{
				isWaitMate = true;
				// The scan stops at the first expired waiting servant, since both flags are then
				// settled.
				if (data.Value.iExpire < LSHandler.Inst.serverTime)
				{
					isMateAlram = true;
					break;
				}
			}
		}

		if (!isWaitMate || isMateAlram)
		{
			mateAlarmImageView.gameObject.SetActive(true);
		}
		else
		{
			mateAlarmImageView.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// While the button is held the UTC time shows, releasing hides it, and panning moves it by the
	/// horizontal drag distance.
	/// </summary>
	private void TouchDownUtcTimeEventButton(UIButton button)
	{
		topIncentiveView.ShowUtcTime();
	}

	private void TouchUpUtcTimeEventButton(UIButton button)
	{
		topIncentiveView.Hide();
	}

	private void PanUtcTimeEventButton(UIPanGestureRecognizer panGestureRecognizer)
	{
		topIncentiveView.Move(panGestureRecognizer.DistanceFromPreviousDragPosition.x);
	}

	/// <summary>
	/// Clears client election data first, then reports whether a final election schedule exists.
	/// </summary>
	private bool ElectionChecker()
	{
		ManageClientElectionData();
		LSHandler.ElectionSchedule finalElectionSchedule = LSHandler.Inst.GetFinalElectionSchedule();

		return finalElectionSchedule != null;
	}

	private void ManageClientElectionData()
	{
		LSHandler.Inst.clientData.ClearElectionData(GameSetting.Inst.Election);
	}

	/// <summary>
	/// In the first lambda the icons animate after mainViewDelay. About 0.5 s later it sets the
	/// back button, starts the BGM, enables _isUpdate, replays the message blink, shows the banner
	/// and calls endOfShowAnimation.
	/// </summary>
	protected override void ShowAnimation(Action endOfShowAnimation, Action endedShowAnimationEvent )
	{
		base.ShowAnimation( () => 
		{
			// The package reward marker follows whether a package reward can be received.
			packageReward.SetActive( LSHandler.Inst.CanRecivePakageReword());

			float mainViewDelay = 0.5f;
			// 사관학교에서 돌아왔을 시
			if(SceneManager.Inst.beforeSceneName == "UserInformation")
			{
				mainViewDelay = 0f;
			}else{
				//종료 할때 사라지기
				homeLwfLoader.PlayInLwf();
				// The main view is pushed to z -790 here; RecoveryMainView sets it back to 0.
				mainView.transform.localPosition = new Vector3(mainView.transform.localPosition.x, mainView.transform.localPosition.y, -790f);
			}
            mainView.PerformEvent( () =>
            {
				for( int index = 0; index < homeMenuList.Count; ++index )
				{
					if( homeMenuList[ index ].gameObject.activeInHierarchy == false )
						continue;

					float homeMenuWorldX = homeMenuList[ index ].transform.localPosition.x;
					float homeMenuWorldY = homeMenuList[ index ].transform.localPosition.y;

					// Each icon's position is captured before the offset, so the animation returns
					// it to its resting place while fading to full alpha over 0.5 s.
					homeMenuList[ index ].MovePosition( 0f, -20f, 0f );
					homeMenuList[ index ].ChangeAlphaAnimation( 0.5f, 1f, UIView.AnimationCurveOption.EaseOut );
					homeMenuList[ index ].ChangePositionAnimation( 0.5f, homeMenuWorldX, homeMenuWorldY, UIView.AnimationCurveOption.EaseOut );
				}

                mainView.PerformEvent(() => 
                {
					SceneManager.Inst.SetBackButtonDelegate( TouchBackButton );

					SoundManager.Inst.PlayBGM( SoundBGM.MAIN, true );
					// Indicator updates start only once the icons have settled.
					_isUpdate = true;

					// Messages already waiting get the blink started with placeholder arguments,
					// which OnNewMessage ignores.
					if( LSUIHandler.Inst.messageData.countOfNewMessage > 0 )
						OnNewMessage( 0, null );

                    homeBanner.Show();

                    endOfShowAnimation();
                } , 0.5f );
			}, mainViewDelay);
			
        } , () => 
        {
            // This second callback plays the idle animation and queues RecoveryMainView with no
            // delay.
            homeLwfLoader.PlayIdleLwf();

            //사라질 때 나타나기
            Invoke("RecoveryMainView", 0f);
		});
	}

	/// <summary>
	/// Stops the indicator updates and the message blink first. It then fades each active icon out
	/// while moving it 20 units down over 0.5 s, and calls endOfHideAnimation after 0.5 s.
	/// </summary>
	protected override void HideAnimationBeforeLoadNewScene( Action endOfHideAnimation )
	{
		_isUpdate = false;

		guildReward.SetActive(false);
		exploring.SetActive(false);
		complete.SetActive(false);

		LSUIHandler.Inst.messageData.addMessageDelegate -= OnNewMessage;
		// Stops the repeating toggle, so the effect keeps whichever visibility it last had.
		CancelInvoke("PlayMessageEffect");

		for( int index = 0; index < homeMenuList.Count; ++index )
		{
			if( homeMenuList[ index ].gameObject.activeInHierarchy == false )
				continue;

			float homeMenuWorldX = homeMenuList[ index ].transform.localPosition.x;
			float homeMenuWorldY = homeMenuList[ index ].transform.localPosition.y;

			homeMenuList[ index ].ChangeAlphaAnimation( 0.5f, 0f, UIView.AnimationCurveOption.EaseOut );
			homeMenuList[ index ].ChangePositionAnimation( 0.5f, homeMenuWorldX, homeMenuWorldY - 20f, UIView.AnimationCurveOption.EaseOut );
		}

		homeBanner.Hide();
        mainView.PerformEvent( endOfHideAnimation, 0.5f );
	}

	/// <summary>
	/// For MyInformation the animation is pushed to z 600 and the callback runs at once. Otherwise
	/// the out animation plays and the callback follows 0.5 s later.
	/// </summary>
	protected override void HideAnimationAfterLodeNewScene( Action endOfHideAnimation )
	{
        clockEffector.OffClockEffector();

		// 마이네임 씬으로 넘어가기
		switch (nextScene)
		{
			case NextScene.Myinformation:
				// 마이페이지 나타나기
				// 지정된 곳에서 나타나기
				homeLwfLoader.transform.localPosition = new Vector3( homeLwfLoader.transform.localPosition.x, homeLwfLoader.transform.localPosition.y, 600f );
				endOfHideAnimation();
				break;
			default :
				homeLwfLoader.PlayOutLwf();
				mainView.PerformEvent( endOfHideAnimation, 0.5f );
				break;
		}
	}

	/// <summary>
	/// Shows the event package popup when its own check passes; otherwise loads the mate with the
	/// EVENT_PACKAGE situation.
	/// </summary>
	private void EventPackagePopup()
    {
		if (eventPackagePopup.EventPackagaePopupShowCheck())
		{
			eventPackagePopup.Show();
		}
		else
		{
			Mate.Inst.LoadMate((int)MateSituation.EVENT_PACKAGE);
		}
    }

    /// <summary>
    /// If a final schedule exists and the popup reports it was shown, the popup owns the callback;
    /// if it reports false, the callback runs here. Without a schedule, the callback runs only when
    /// one was given.
    /// </summary>
    private void ElectionPopup(Action endElectionPopupDelegate = null)
    {
        if (ElectionChecker())
        {
            bool electionPopupCheck = electionPopup.ShowPopup(endElectionPopupDelegate);
            if (electionPopupCheck)
            {

            }
            else
            {
                endElectionPopupDelegate();
            }
        }
        else
        {
            if (endElectionPopupDelegate != null)
            {
                endElectionPopupDelegate();
            }
        }
    }

    /// <summary>
    /// Restores the main view depth and idle face, then checks the student council sub tutorial.
    /// Outside a tutorial it starts the popup chain, each popup opening the next from its close
    /// callback. An election popup followed by the event package popup always ends the chain.
    /// </summary>
    private void RecoveryMainView()
    {
		mainView.transform.localPosition = new Vector3(mainView.transform.localPosition.x, mainView.transform.localPosition.y, 0f);
		
		//애니메이션 표정 변경
		homeLwfLoader.DirectDrawIdleLwf();

        //메인에 도착하면 학생들의 회의 서브 튜토리얼 실행
        if( TutorialManager.Inst )
            TutorialManager.Inst.CheckAndStartSubTutorial( TutorialManager.Sub_Type.StudentCouncilPoint );
		//////////////////////////////////////////////////////////////////////////////

		//데일리리와드가 보이기 전에 교사진의 접근으로 뜨는 티타임과 겜방 팝업은 티타임/겜방->출석 보상 순으로 보여지길 원한다. 하지만 중복 튜토리얼 에러로 예외처리 해준다.
		if (!TutorialManager.isProgress && LSUIHandler.Inst.isExistDailyReward)
		{
			//일일출첵팝업시작-알림은 4월30일 삭제
			dailyRewardDaysPopupView.Show(() => 
            {
                
                // When the roulette is due, it is inserted after tea time.
                bool checkJJRoulettePopup = CheckJJRoulettePopup();
                if (checkJJRoulettePopup)
                {
                    dailyRewardSeqPopupView.Show(() =>
                    {
                        teaTimePopupView.ShowPopup(() =>
                        {
                            jjRoulettePopup.ShowPopup(() =>
                            {
                                ElectionPopup(EventPackagePopup);
                            });
                        });
                    });
                }
                else
                {
                    dailyRewardSeqPopupView.Show(() =>
                    {
                        teaTimePopupView.ShowPopup(() =>
                        {
                            ElectionPopup(EventPackagePopup);
                        });
                    });
                }
            });
		}
		else
		{
			//튜토리얼 진행중이 아닐 때 보여준다는 조건은 유지
			if (!TutorialManager.isProgress)
			{
                //지명 토큰 지급 이후 출첵보상 존재한다면 보상 완료 시까지 뒤로 밀림.
                //단, 지명 기간 3~4일 동안 출첵보상 영원히 받지 않고 유지하는 유저는 제외.
                bool checkJJRoulettePopup = CheckJJRoulettePopup();
                if (checkJJRoulettePopup)
                {
                    teaTimePopupView.ShowPopup(() =>
                    {
                        jjRoulettePopup.ShowPopup(() =>
                        {
                            BottomBar.Inst.CheckHomePopup(() =>
                            {
                                ElectionPopup(EventPackagePopup);
                            });
                        });
                    });
                }
                else
                {
                    teaTimePopupView.ShowPopup(() =>
                    {
                        BottomBar.Inst.CheckHomePopup(() =>
                        {
                            ElectionPopup(EventPackagePopup);
                        });
                    });
                }
			}
            // Runs whenever the daily reward branch is not taken, including during a tutorial.
            STUserPlatformService.UnlockingMakeFriendAchievement();
		}
        //////////////////////////////////////////////////////////////////////////////

    }

    /// <summary>
    /// Needs JJRoulette set to 1 and the user level at or above JJRouletteLevel. With no
    /// JJRouletteReward flag it returns true. Otherwise it returns true unless server time is still
    /// before the flag time plus JJRouletteRefreshHour; for example a flag at 10:00 with 24 hours
    /// is due from 10:00 the next day.
    /// </summary>
    private bool CheckJJRoulettePopup()
    {
        if(GameSetting.Inst.JJRoulette == 1 && LSHandler.Inst.user.iLV >= GameSetting.Inst.JJRouletteLevel )
        {
            if (LSHandler.Inst.flags.ContainsKey("JJRouletteReward"))
            {
                DateTime serverTimeDate = LSHandler.Inst.ServerTimeConvert(LSHandler.Inst.serverTime);
                DateTime checkComandDateTime = LSHandler.Inst.ServerTimeConvert(LSHandler.Inst.flags["JJRouletteReward"].iValue);
                checkComandDateTime = checkComandDateTime.AddHours(GameSetting.Inst.JJRouletteRefreshHour);
                int checkTimer = DateTime.Compare(serverTimeDate, checkComandDateTime);
                if (-1 !=  checkTimer)
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
        }
        return false;
    }

	/// <summary>
	/// Starts the blink after 0.5 s and repeats every 0.5 s. The IsInvoking check keeps repeated
	/// messages from stacking timers.
	/// </summary>
	private void OnNewMessage(long messageUid, LSHandler.Message message)
	{
		if( IsInvoking("PlayMessageEffect") == false )
			InvokeRepeating("PlayMessageEffect", 0.5f, 0.5f);
	}

	/// <summary>
	/// Flips visibility on each call, so one on-off cycle takes 1 s.
	/// </summary>
	private void PlayMessageEffect()
	{
		messageEffectImageView.gameObject.SetActive( messageEffectImageView.gameObject.activeSelf == false );
	}

	// --------------------------------------------------------------------------
	#region # 버튼에 애니메이션 플레이 할 때.
	private void PlayHomeMenuButtonAnimation(UIButton button)
	{
		// Moves the image color to whichever of the two colors it is not exactly at, linearly over
		// 1 s. After a 0.5 s pause it calls itself again, with no exit condition here.
		Color normalColor = new Color(0f,0f,0f,1f);
		Color darkColor = new Color(0.5f, 0.5f, 0f, 1f);
		
		Color toColor = button.GetImageColor(button.state).Equals(normalColor) ? darkColor : normalColor;
		button.ChangeImageColorAnimation(1f, toColor, UIView.AnimationCurveOption.Linear, () => 
		{
			button.PerformEvent(() => 
			{
				PlayHomeMenuButtonAnimation(button);
			} , 0.5f);
		});
	}
	#endregion

	// --------------------------------------------------------------------------
	#region # 터치 이벤트.
	private void TouchHomeMenuButton(UIButton button)
	{
		// A marker matching no HomeMenu value does nothing.
		switch( button.marker )
		{
		case (int) HomeMenu.Altar : // 제단.
            // While the altar is locked, an alert shows instead of loading the scene.
            if (LSHandler.Inst.user.isAltarOpen)
			    SceneManager.Inst.LoadSceneAsync( "Altar" );
                else
                    SSAlertView.ShowConfirmAlertView(UIText.ALTAR_LEVEL_LIMITE_MESSAGE);
			break;
		case (int) HomeMenu.Atelier : // 아틀리에.
			// The atelier always opens on the Hot tab from here.
			LSUIHandler.Inst.atelierTabType = AtelierTabType.Hot;
			
			SceneManager.Inst.LoadSceneAsync( "Atelier" );
			break;
		case (int) HomeMenu.Class : // 수업.
            //튜토리얼 중이라면 클래스 메뉴 선택으로 이벤트 발생
            if ( TutorialManager.isProgress )
                SSEventChecker.inst.CheckStep( SSEventChecker.Step.Select_TutorialDormMenu );

            SceneManager.Inst.LoadSceneAsync( "Lesson" );
			break;
		case (int) HomeMenu.Camp : // 길드.
			// A uidGuild of 0 opens ClubMenu; any other value opens ClubMenuMember.
			if( LSHandler.Inst.user.uidGuild == 0 )
				SceneManager.Inst.LoadSceneAsync( "ClubMenu" );
			else
				SceneManager.Inst.LoadSceneAsync( "ClubMenuMember" );
			break;
		case (int) HomeMenu.Dormitory : // 기숙사.
			SceneManager.Inst.LoadSceneAsync( "Dorm" );
			break;
		case (int) HomeMenu.Gate : // 플레이 포인트.	
			SceneManager.Inst.LoadSceneAsync( "MapSpots" );
			break;
		case (int) HomeMenu.Library : // 도서관.
			SceneManager.Inst.LoadSceneAsync( "Library" );
			break;
		case (int) HomeMenu.Shop : // 상점.
			SceneManager.Inst.LoadSceneAsync( "ShopMain" );
			break;
		case (int) HomeMenu.FondForest : // 추억의숲.
			SceneManager.Inst.LoadSceneAsync( "FondForest" );
			break;
		}
	}

	private void TouchHomeSubMenuButton(UIButton button)
	{
		// A marker matching no HomeSubMenu value does nothing.
		switch (button.marker)
		{
		case (int)HomeSubMenu.MyInfo: // 마이페이지.
			// Set before loading so HideAnimationAfterLodeNewScene uses the MyInformation exit.
			nextScene = NextScene.Myinformation;
            SceneManager.Inst.LoadSceneAsync("UserInformation");
			break;
		case (int)HomeSubMenu.ServantEdit: // 서번트 편성.
			SceneManager.Inst.LoadSceneAsync("ListTeam");
			break;
		case (int)HomeSubMenu.ServantShop: // 서번트 상점.

            // While a shop sub-tutorial step is valid (0 or above), this opens ShopMain instead of
            // ServantShop.
            if (TutorialManager.Inst.GetValidTutorialSubStep(TutorialManager.Sub_Type.Shop) >= 0)
            {
                SceneManager.Inst.LoadSceneAsync("ShopMain");
            }
            else
            {
                SceneManager.Inst.LoadSceneAsync("ServantShop");
            }
            break;
		case (int)HomeSubMenu.Friend: // 친구.	
			SceneManager.Inst.LoadSceneAsync("FriendMain");
			break;
		case (int)HomeSubMenu.Setting: // 설정.
			SceneManager.Inst.LoadSceneAsync("SettingMain");
            break;
		case (int)HomeSubMenu.Notice: // 알림.
			SceneManager.Inst.LoadSceneAsync("Notice");
			break;
		case (int)HomeSubMenu.Calendar: // 캘린더.	
			// Reopens the attendance calendar with no follow-up callback.
			dailyRewardDaysPopupView.Show(null);
			break;
		case (int)HomeSubMenu.Mate: // 메이트
			SceneManager.Inst.LoadSceneAsync("MateSetting");
			break;
		case (int)HomeSubMenu.DarkBravatia: // 다크루시드
			// Switches both bars to their alternate set without loading a scene here.
			PVPMainSceneLogic.MoveToHome();
			TopBar.Inst.SetDarkBravatiaTopBar();
			BottomBar.Inst.SetDarkBravatiaBottomBar();
			break;
		}
	}

	/// <summary>
	/// On confirm, disposes every ProcessThread object of the current process, then kills the
	/// process and calls Application.Quit.
	/// </summary>
	private void TouchBackButton()
	{
		SSAlertView.ShowConfirmCancelAlertView( UIText.HOME_BACK_BUTTON_POPUP_MESSAGE, (UIAlertView alertView) => 
		{
			// 스레드 경쟁 상태를 회피하기 위해, 종료 전에 연결된 스레드들을 Dispose.
			ProcessThreadCollection procThreadCollection = Process.GetCurrentProcess().Threads;
			foreach (ProcessThread proc in procThreadCollection)
			{
				proc.Dispose();
			}

			Process.GetCurrentProcess().Kill();
			Application.Quit();
		});
	}

	/// <summary>
	/// Touching a mission board recomputes both reward alarms.
	/// </summary>
	private void TouchMissionBoard(UIButton button)
	{
		CheckAndChageMissionRewardAlram();
	}

	/// <summary>
	/// Opens the package popup directly, without the check EventPackagePopup makes.
	/// </summary>
	private void TouchShowEventPackageButton()
	{
		eventPackagePopup.Show();
	}

    public void PlayAddEventPackageAnimation(Vector2 startWorldPosition)
    {   
		eventPackageAddEffector.PlayAddAnimation(startWorldPosition);
    }

    /// <summary>
    /// Time accumulator for the crystal swap in Update, reset to 0 on every swap.
    /// </summary>
    float frameCount = 0f;

    /// <summary>
    /// True while the raid image is showing during alternation. It starts false, so the first swap
    /// shows the raid image.
    /// </summary>
    bool clubRewardState       = false;

    #endregion
}
