/*
 * Drives the lesson-play scene. Init reads the chosen sub-lesson id from scene data, loads lesson,
 * grade and level data, and prunes stale feeds. After the intro finishes, a tap, or the auto-play
 * timer every half second, requests a lesson from the server and plays the returned rewards in the
 * lesson player. The player's end-of-animation callback then re-enables play, moves to battle
 * preparation, or leaves the scene. The isEnablePlayLesson flag gates play requests between these
 * steps and toggles the touch hint effect.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayLessonLogic : LSSceneLogic
{
	/// <summary>
	/// Accumulating interval timer for auto play; being a struct held in a non-readonly field,
	/// CheckTimeData mutates that field in place.
	/// </summary>
	private struct UpdateTimeData
	{
		public float updateTerm;

		public float dtTime;

		public UpdateTimeData(float initUpdateTerm)
		{
			updateTerm = initUpdateTerm;
			dtTime = 0f;
		}

		public void InitDtTime()
		{
			dtTime = 0f;
		}

		/// <summary>
		/// Fires once more than updateTerm seconds have accumulated and keeps the remainder so
		/// ticks don't drift; a term of zero or less fires every frame. Example with term 0.5:
		/// deltas 0.3 and 0.3 sum to 0.6, which fires and leaves 0.1.
		/// </summary>
		public bool CheckTimeData(float deltaTime)
		{
			if (updateTerm <= 0f)
			{
				return true;
			}
			dtTime += deltaTime;
			if (dtTime > updateTerm)
			{
				dtTime -= updateTerm;
				return true;
			}
			return false;
		}
	}

	[SerializeField]
	private UILabel titleLabel;

	[SerializeField]
	private LessonPlayer lessonPlayer;

	[SerializeField]
	private LessonProgressView lessonProgressView;

	[SerializeField]
	private PeriodItemTitleState periodItemTitleState;

	[SerializeField]
	private PeriodItemTitleState periodItemTitleState2;

	[SerializeField]
	private GameObject touchEffectObject;

	[SerializeField]
	private UIButton autoPlayLessonButton;

	[SerializeField]
	private UISpriteAnimationImageView autoPlayLessonSpriteAnimationImageView;

	private int _idLesson;

	private int _idLessonSub;

	private int _lessonGrade;

	private int _lessonMaxLevel;

	/// <summary>
	/// Server-side state for this lesson; null when the server has none or its grade differs from
	/// the selected sub-lesson's grade.
	/// </summary>
	private LSHandler.Lesson _currentLesson;

	private bool _isAutoPlay;

	private UpdateTimeData autoPlayUpdateTimeData = new UpdateTimeData(0.5f);

	private UIAlertView _chargePopup;

	private List<LSHandler.Feed> _feedList;

	private bool _isEnablePlayLesson;

	/// <summary>
	/// Level used for the AP cost: the server lesson's level, or the table max level when no
	/// matching lesson exists.
	/// </summary>
	private int _lessonLevel
	{
		get
		{
			return (_currentLesson != null) ? _currentLesson.iLV : _lessonMaxLevel;
		}
	}

	/// <summary>
	/// Setting this also schedules (after 0.5 s) or cancels the touch hint effect, so assign
	/// through the property rather than the field.
	/// </summary>
	private bool isEnablePlayLesson
	{
		get
		{
			return _isEnablePlayLesson;
		}
		set
		{
			_isEnablePlayLesson = value;
			if (_isEnablePlayLesson)
			{
				PlayTouchEffect();
			}
			else
			{
				StopTouchEffect();
			}
		}
	}

	public override void Update()
	{
		base.Update();
		// Auto play only advances through the timer; each tick acts like a tap on the play button.
		if (_isAutoPlay)
		{
			AutoPlayChecker(Time.deltaTime);
		}
	}

	protected override void SceneInit()
	{
		base.SceneInit();
		SceneManager.Inst.SetDefaultBackbuttonDelegate();
		// Subscribed here and removed in DestroyScene so the handler does not outlive the scene.
		BottomBar.Inst.endOfHideRegainPopupViewAnimationDelegate += EndOfHideRegainPopupViewAnimation;
		CustomInit();
		Mate.Inst.mateslice.ShowMateSlice();
		if ((bool)TutorialManager.Inst)
		{
			TutorialManager.Inst.CheckAndStartSubTutorial(TutorialManager.Sub_Type.StudentCouncilPoint);
		}
	}

	protected override void ShowAnimation(System.Action endOfShowAnimation, System.Action endedShowAnimationEvent)
	{
		SoundManager.Inst.PlayBGM(SoundBGM.LESSON, true);
		// Play stays disabled until the base show animation and then the lesson intro finish; only
		// then are the progress view and both item title states faded in.
		base.ShowAnimation(endOfShowAnimation, delegate
		{
			lessonPlayer.PlayIntro(delegate
			{
				lessonProgressView.Show();
				periodItemTitleState.thisView.ChangeAlphaAnimation(0.3f, 1f);
				periodItemTitleState2.thisView.ChangeAlphaAnimation(0.3f, 1f);
				isEnablePlayLesson = true;
			});
		});
	}

	protected override void HideAnimationBeforeLoadNewScene(System.Action endOfHideAnimation)
	{
		base.HideAnimationBeforeLoadNewScene(delegate
		{
			lessonProgressView.Hide();
			periodItemTitleState.thisView.ChangeAlphaAnimation(0.3f, 0f);
			periodItemTitleState2.thisView.ChangeAlphaAnimation(0.3f, 0f);
			endOfHideAnimation();
			Mate.Inst.mateslice.HideMateSlice();
		});
	}

	public override bool WillHideScene()
	{
		// Play is disabled only when the player is idle; during playback the base answer is
		// negated.
		if (lessonPlayer.isPlaying)
		{
			return !base.WillHideScene();
		}
		isEnablePlayLesson = false;
		return base.WillHideScene();
	}

	public override void DestroyScene()
	{
		base.DestroyScene();
		BottomBar.Inst.endOfHideRegainPopupViewAnimationDelegate -= EndOfHideRegainPopupViewAnimation;
		SoundManager.Inst.PlayBGM(SoundBGM.MAIN, true);
	}

	private void CustomInit()
	{
		isEnablePlayLesson = false;
		// Any failure while loading lesson data logs a warning and loads the Lesson scene; the
		// feed pruning below still runs.
		try
		{
			_idLessonSub = ((int)LSUIHandler.Inst.dicSceneData["PlayLesson"]);
			_idLesson = DatatableManager.GetLessonID(_idLessonSub);
			_lessonGrade = DatatableManager.GetLessonGrade(_idLessonSub);
			_currentLesson = LSHandler.Inst.GetLesson(_idLesson);
			// A server lesson from another grade is discarded, so level and validity come from
			// this grade only.
			if (_currentLesson != null && _currentLesson.iGrade != _lessonGrade)
			{
				_currentLesson = null;
			}
			_lessonMaxLevel = DatatableManager.GetLessonMaxLevel(_idLessonSub);
			titleLabel.text = DatatableManager.GetLessonName(_idLessonSub);
			lessonPlayer.SetEndAnimationDelegate(EndLessonPlayerAnimation);
			lessonProgressView.Init(_idLessonSub);
			periodItemTitleState.thisView.alpha = 0f;
			periodItemTitleState.SetEffect(ItemEffect.LessonSpeed);
			periodItemTitleState2.thisView.alpha = 0f;
			periodItemTitleState2.SetEffect(ItemEffect.SessonBossEmergencyUp);
			lessonPlayer.Init(_idLessonSub);
		}
		catch (System.Exception ex)
		{
			UnityEngine.Debug.LogWarning("PlayLesson CustomInit error\n" + ex);
			SceneManager.Inst.LoadSceneAsync("Lesson");
		}
		// Feeds are pruned twice: friend feeds first, then the handler removes more in place and
		// returns ids to claim as rewards. An empty list skips the server call.
		_feedList = LSUIHandler.Inst.feedData.GetFeedList();
		RemoveUnusedFriendFeed();
		List<long> list = LSUIHandler.Inst.RemoveUnusedFeed(ref _feedList);
		if (list.Count != 0)
		{
			LSHandler.Inst.doFeedReward(list.ToArray(), delegate
			{
			});
		}
	}

	/// <summary>
	/// Collects the uids of started feeds that should be dropped, then sends them in one request.
	/// Expired feeds are dropped when they are battles against an Irregular enemy or custom popup
	/// feeds. Unexpired Exceptional-enemy battles whose battle is no longer known are dropped
	/// depending on the source text in sData and on HP values.
	/// </summary>
	private void RemoveUnusedFriendFeed()
	{
		List<long> list = new List<long>();
		for (int i = 0; i < _feedList.Count; i++)
		{
			// Feeds whose start time is later than server time are left untouched.
			if (_feedList[i].iStart > LSHandler.Inst.serverTime)
			{
				continue;
			}
			if (_feedList[i].isExpired)
			{
				// For a feed that is not a FeedBattle, the cast yields null and the member access
				// throws, so control falls to the custom-feed check below. A battle feed always
				// continues from here.
				try
				{
					if ((_feedList[i] as LSHandler.FeedBattle).enemyType == (int)EnemyType.Irregular)
					{
						list.Add(_feedList[i].uidFeed);
					}
					continue;
				}
				catch
				{
				}
				try
				{
					int idFeed = _feedList[i].idFeed;
					if (idFeed == (int)ServerFeedType.Custom)
					{
						LSHandler.FeedCustom feedCustom = _feedList[i] as LSHandler.FeedCustom;
						if (feedCustom.customType == (int)CustomFeedType.Popup)
						{
							list.Add(_feedList[i].uidFeed);
						}
					}
				}
				catch
				{
					Debug.LogError("FriendFeedRemoveError");
				}
			}
			else if (_feedList[i].uidBattle != 0L && !LSHandler.Inst.battles.ContainsKey(_feedList[i].uidBattle) && (_feedList[i] as LSHandler.FeedBattle).enemyType == (int)EnemyType.Exceptional)
			{
				// Lesson or explore battles are dropped only while both attack HP and enemy HP are
				// positive; friend battles only need positive attack HP.
				if (_feedList[i].sData.IndexOf("lesson") != -1 || _feedList[i].sData.IndexOf("explore") != -1)
				{
					if ((_feedList[i] as LSHandler.FeedBattle).iAttackHP > 0 && (_feedList[i] as LSHandler.FeedBattle).enemyCurrentHP > 0)
					{
						list.Add(_feedList[i].uidFeed);
					}
				}
				else if (_feedList[i].sData.IndexOf("friend") != -1 && (_feedList[i] as LSHandler.FeedBattle).iAttackHP > 0)
				{
					if ((_feedList[i] as LSHandler.FeedBattle).enemyCurrentHP > 0)
					{
						list.Add(_feedList[i].uidFeed);
					}
					else
					{
						list.Add(_feedList[i].uidFeed);
					}
				}
			}
		}
		if (list.Count != 0)
		{
			LSHandler.Inst.doFeedRemove(list.ToArray(), delegate
			{
			});
		}
	}

	private void AutoPlayChecker(float deltaTime)
	{
		if (autoPlayUpdateTimeData.CheckTimeData(deltaTime))
		{
			TouchPlayButton(null);
		}
	}

	private void TouchBackButton(UIButton button)
	{
		SceneManager.Inst.BackSceneAsync(1);
	}

	private void TouchAutoPlayButton(UIButton button)
	{
		SetActiveAutoPlayMode(!autoPlayLessonButton.isSelected);
	}

	/// <summary>
	/// A tap while the player is animating skips the animation. Otherwise, if play is enabled and
	/// validation passes, play is disabled, loading is shown and the server is asked. A null result
	/// means success and starts playback; any other result is an error string that re-enables play
	/// and stops auto play.
	/// </summary>
	private void TouchPlayButton(UIButton button)
	{
		if (lessonPlayer.isPlaying)
		{
			lessonPlayer.Skip();
		}
		else if (isEnablePlayLesson)
		{
			if (!IsValidateLesson())
			{
				// Turning auto play off here keeps the timer from retrying and reopening the same
				// prompt.
				SetActiveAutoPlayMode(false);
				return;
			}
			// The cost is captured before the request and handed to the player once the request
			// succeeds.
			int costAP = DatatableManager.GetLessonCostAP(_idLessonSub, _lessonLevel);
			isEnablePlayLesson = false;
			SceneManager.Inst.ShowLoadingView(0.3f);
			LSHandler.Inst.doLesson(_idLesson, _lessonGrade, delegate(object doLessonResult)
			{
				SceneManager.Inst.HideLoadingView();
				if (doLessonResult == null)
				{
					PlayLesson(costAP);
					if (TutorialManager.isProgress)
					{
						int step = LSHandler.Inst.clientData.tutorialStep;
						int nextStep = step;
						// Tutorial steps 2 and 3 advance by one after a successful lesson; other
						// steps are left unchanged and not saved.
						switch (step)
						{
						case 2:
							TutorialManager.Inst.Restore();
							nextStep = 3;
							break;
						case 3:
							TutorialManager.Inst.Restore();
							nextStep = 4;
							break;
						}
						if (step != nextStep)
						{
							TutorialManager.Inst.SaveStep(nextStep);
						}
					}
					// Achievement failures are only logged so they cannot interrupt the lesson.
					try
					{
						STUserPlatformService.UnlockingDemoLectureAchievement();
					}
					catch
					{
						UnityEngine.Debug.LogWarning("GameCenter Error");
					}
				}
				else
				{
					isEnablePlayLesson = true;
					SetActiveAutoPlayMode(false);
					DoLessonErrorHandler((string)doLessonResult);
				}
			});
		}
	}

	private void DoLessonErrorHandler(string error)
	{
		// Invalid week or event errors go back two scenes after confirmation; other codes show the
		// table text for that server error.
		switch (error)
		{
		case "LESSON_WEEK_INVALID":
		case "LESSON_EVENT_INVALID":
			SSAlertView.ShowConfirmAlertView(UIText.PLAYLESSON_INVALID_LESSON_MESSAGE, delegate
			{
				SceneManager.Inst.BackSceneAsync(2);
			});
			break;
		default:
			SSAlertView.ShowConfirmAlertView(DatatableManager.GetServerErrorText(error));
			break;
		}
	}

	/// <summary>
	/// Checks in order: the feed limit, the servant limit, AP, then server lesson validity. The
	/// first failure shows its prompt and returns false.
	/// </summary>
	private bool IsValidateLesson()
	{
		if (LSHandler.Inst.user.isExceedFeed)
		{
			SSAlertView.ShowConfirmAlertView(UIText.HOME_EXCEED_FEED_LESSON);
			return false;
		}
		if (LSHandler.Inst.user.isExceedServant)
		{
			List<int> itemIDByType = DatatableManager.GetItemIDByType(ItemType.ServantSlot);
			// With no servant slot item defined, the check fails without any prompt.
			if (itemIDByType.Count <= 0)
			{
				return false;
			}
			_Datatable.ItemShop itemShop = GameExtend.FindExpandServantSlotItemShop(itemIDByType);
			// Without a shop entry only the confirm button is offered. With one, index 0 looks the
			// entry up again and opens the direct shop, and index 1 matches the single-button
			// confirm action.
			if (itemShop == null)
			{
				UIAlertView.ShowAlert(DatatableManager.GetUIText(UIText.HOME_EXCEED_SERVANT_LESSON), new string[1] { DatatableManager.GetUIText(UIText.ALERT_BUTTON_CONFIRM) }, delegate(UIAlertView alertView, int index)
				{
					if (index == 0)
					{
						Mate.Inst.LoadMate(29);
					}
				});
			}
			else
			{
				UIAlertView.ShowAlert(DatatableManager.GetUIText(UIText.HOME_EXCEED_SERVANT_LESSON), new string[2]
				{
					DatatableManager.GetUIText(UIText.SHOP_BUY),
					DatatableManager.GetUIText(UIText.ALERT_BUTTON_CONFIRM)
				}, delegate(UIAlertView alertView, int index)
				{
					switch (index)
					{
					case 0:
					{
						List<int> itemIDByType2 = DatatableManager.GetItemIDByType(ItemType.ServantSlot);
						if (itemIDByType2.Count > 0)
						{
							_Datatable.ItemShop itemShop2 = GameExtend.FindExpandServantSlotItemShop(itemIDByType2);
							if (itemShop2 != null)
							{
								BottomBar.Inst.ShowDirectShopPopup(itemShop2.ID, null);
							}
						}
						break;
					}
					case 1:
						Mate.Inst.LoadMate(29);
						break;
					}
				});
			}
			return false;
		}
		if (!CheckAvailableAP())
		{
			// When AP is short, the regain view opens directly or is passed to Mate.LoadMate as
			// its callback.
			if (Mate.Inst.GetMateIdRandom() != 0)
			{
				Mate.Inst.LoadMate(6, 0, ApRegainView);
			}
			else
			{
				ApRegainView();
			}
			return false;
		}
		if (_currentLesson != null && !_currentLesson.isValid)
		{
			SSAlertView.ShowConfirmAlertView(UIText.PLAYLESSON_INVALID_LESSON_MESSAGE, delegate
			{
				SceneManager.Inst.BackSceneAsync(2);
			});
			return false;
		}
		return true;
	}

	private void ApRegainView()
	{
		// Rechecked because this also runs as a callback, after the earlier check.
		if (!CheckAvailableAP())
		{
			BottomBar.Inst.ShowRegainView(RegainPopupView.RegainPopupViewType.APType);
		}
	}

	/// <summary>
	/// Example: a cost of 5 with 5 AP passes; 4 AP fails.
	/// </summary>
	private bool CheckAvailableAP()
	{
		int lessonCostAP = DatatableManager.GetLessonCostAP(_idLessonSub, _lessonLevel);
		return LSHandler.Inst.user.iAPCur >= lessonCostAP;
	}

	private void SetActiveAutoPlayMode(bool isActive)
	{
		// The flag is read back from the button so both agree; turning auto play off stops the
		// animation and resets the sprite image.
		autoPlayLessonButton.isSelected = isActive;
		_isAutoPlay = autoPlayLessonButton.isSelected;
		if (_isAutoPlay)
		{
			autoPlayLessonSpriteAnimationImageView.Play();
		}
		else
		{
			autoPlayLessonSpriteAnimationImageView.Stop();
			autoPlayLessonSpriteAnimationImageView.SetTk2dImage("lesson_book01");
		}
	}

	private void PlayLesson(int costAP)
	{
		SetSpeed();
		lessonProgressView.UpdateView();
		lessonPlayer.PlayLesson(costAP, new List<LSHandler.Reward>(LSHandler.Inst.rewards));
	}

	private void SetSpeed()
	{
		// The boost applies only when the effect keyed 11 exists and is enabled, and speed never
		// drops below 1, e.g. a FastLessonSpeed of 0 still gives 1.
		bool flag = LSHandler.Inst.effects.ContainsKey(11) && LSHandler.Inst.effects[11].isEnable;
		float speed = ((!flag) ? 1f : Mathf.Max(1f, (float)GameSetting.Inst.FastLessonSpeed));
		lessonPlayer.SetSpeed(speed);
	}

	private void PlayTouchEffect()
	{
		// Delayed by 0.5 s; StopTouchEffect cancels a pending call, so quick toggles never show
		// the effect.
		Invoke("_PlayTouchEffect", 0.5f);
	}

	private void StopTouchEffect()
	{
		CancelInvoke("_PlayTouchEffect");
		touchEffectObject.SetActive(false);
	}

	private void _PlayTouchEffect()
	{
		// Switching off and then on re-enables the object even when it was already active,
		// rerunning its enable logic.
		touchEffectObject.SetActive(false);
		touchEffectObject.SetActive(true);
	}

	private void EndOfHideRegainPopupViewAnimation()
	{
		// After the regain popup hides, auto play stops if AP is still short.
		if (!CheckAvailableAP())
		{
			SetActiveAutoPlayMode(false);
		}
	}

	/// <summary>
	/// Called when the lesson player's animation ends. A battle leads to battle preparation, unless
	/// auto play is on and the enemy is not Exceptional; then the enemy animation is hidden and the
	/// lesson continues. A completed lesson closes the regain popup and goes back after 0.9 s;
	/// otherwise play is re-enabled for the next tap or timer tick.
	/// </summary>
	private void EndLessonPlayerAnimation()
	{
		if (lessonPlayer.HasBattle)
		{
			if (!_isAutoPlay || lessonPlayer.feedBattle.enemyType == (int)EnemyType.Exceptional)
			{
				Invoke("GoReadyForBattle", 0.1f);
				return;
			}
			lessonPlayer.HideEnemyAppearAnimation();
		}
		if (lessonPlayer.isLessonComplete)
		{
			BottomBar.Inst.regainPopView.HideAlertView();
			BottomBar.Inst.regainPopView.Hide();
			Invoke("BackSceneAsync", 0.9f);
		}
		else
		{
			isEnablePlayLesson = true;
		}
	}

	private void GoReadyForBattle()
	{
		// Stores the battle for the next scene. When the lesson is complete, BackSceneAsync_Fake
		// is scheduled at the same 0.9 s delay as the scene load.
		LSUIHandler.Inst.readyForBattleData.feedBattle = lessonPlayer.feedBattle;
		BottomBar.Inst.regainPopView.HideAlertView();
		BottomBar.Inst.regainPopView.Hide();
		if (lessonPlayer.isLessonComplete)
		{
			Invoke("BackSceneAsync_Fake", 0.9f);
		}
		Invoke("LoadSceneAsync", 0.9f);
	}

	private void BackSceneAsync()
	{
		SceneManager.Inst.BackSceneAsync(1);
	}

	private void BackSceneAsync_Fake()
	{
		SceneManager.Inst.BackSceneAsync_Fake(1);
	}

	private void LoadSceneAsync()
	{
		SceneManager.Inst.LoadSceneAsync("ReadyForBattle");
	}
}
