/*
 * Drives one battle scene from loading to exit. It reads the prepared battle data, sorts its
 * rewards into fields, loads the needed textures a few per frame, then starts the battle and walks
 * the player through a chain of reward screens. One skip button carries three UIControlAction
 * components whose methodName strings are swapped at each stage, so the name stored at the moment
 * decides what the next touch does; the back button replays that same action. Reward panels report
 * their end through EndOfBattleAnimation, which reads _currentBattleState to pick the following
 * step. The chain ends by loading StoryPlayer or going back to an earlier scene.
 */
using AL;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleLogic : LSSceneLogic
{
    #region Member Fields

    public BattleManager battleManager;
    public UIButton skipButton;
    public BattleRewardServantExps rewardServantExps;
    public GameObject PlayerObject;
    public UIView pauseView;

    /// <summary>
    /// Marks which reward panel is on screen, so the one shared end-of-animation callback knows
    /// which follow-up step to arm.
    /// </summary>
    public enum BattleState
    {
        RewardServantExp,
        RewardPoint,
        RewardPointItem,
    }

    /// <summary>
    /// One pending arousal presentation; the list of these is consumed front-first, one entry per
    /// makeup-player run.
    /// </summary>
    private class ServantArousalInfo
    {
        public long uidServant;
        public int arousalCount;
        public ServantArousalInfo(long _uidServant, int _arousalCount)
        {
            uidServant = _uidServant;
            arousalCount = _arousalCount;
        }
    }

    private class MileageInfo
    {
        public int idMileage;
        public int totalCount;
        public int addCount;
        /// <summary>
        /// Besides copying the turn's values, the constructor stores the running total into the
        /// client data and pushes it with doClientDataSet, so building this object has a save side
        /// effect.
        /// </summary>
        public MileageInfo(LSHandler.Turn turn)
        {
            idMileage = turn.mileage;
            totalCount = turn.total;
            LSHandler.Inst.clientData.Mileage_AccumulateScore = turn.total;
            LSHandler.Inst.doClientDataSet((object callback) => { });
            addCount = turn.add;
        }
    }

    private BattleState _currentBattleState;
    private ServantMakeupPlayer _servantMakeupPlayer;
    private ServantCardGetPlayer _servantCardGetPlayer;

    /// <summary>
    /// These three components sit on the skip button. Their methodName values match method names of
    /// this class and are rewritten at each stage, so renaming one of those methods means updating
    /// the matching string here and below.
    /// </summary>
    private UIControlAction skipButtonTouchUpInsideAction;
    private UIControlAction skipButtonTouchUpAction;
    private UIControlAction skipButtonTouchDownAction;

    private MileageInfo mileageInfo;
    /// <summary>
    /// The club point total after this battle and the amount this battle added; an add count of
    /// zero, with no mileage data, lets the points panel be passed over.
    /// </summary>
    private int iClubPointTotalCount;
    private int iClubPointAddCount;

    /// <summary>
    /// Zero means the battle gave no servant card; any non-zero uid makes the card player run after
    /// all arousals.
    /// </summary>
    private long uidRewardServantCard;
    /// <summary>
    /// Indexed like battleData.servants; -1 stays in every slot whose servant got no experience
    /// reward.
    /// </summary>
    private List<int> gainExpList = new List<int>();
    private List<ServantArousalInfo> servantArousalInfoList = new List<ServantArousalInfo>();
    /// <summary>
    /// Created only when an item, crystal, gold or ticket reward exists, so null means none and
    /// callers test for null before reading Count.
    /// </summary>
    private List<LSHandler.Reward> itemRewards;
    private LSHandler.Reward mileageReward;

    /// <summary>
    /// A set, so a name requested twice, such as a servant in both the party and the arousal list,
    /// is loaded once.
    /// </summary>
    private HashSet<string> loadImageNameList = new HashSet<string>();

    #endregion Member Fields
    #region Unity Methods

    public BattleLogic() { }

    /// <summary>
    /// Inverts the base answer; this scene calls FinishLoadScene itself in CustomInit once textures
    /// have been requested.
    /// </summary>
    public override bool IsAutoFinishLoadCall()
    {
        return !base.IsAutoFinishLoadCall();
    }

    protected override void SceneInit()
    {
        base.SceneInit();
        // Deferred through Invoke with zero delay so ImageLoads runs on a later update rather than
        // inside SceneInit.
        Invoke("ImageLoads", 0.0f);
    }

    protected override void ShowAnimation(System.Action endOfShowAnimation, System.Action endedShowAnimationEvent)
    {
        // The base animation runs first. The wrapped callback then picks the boss or normal battle
        // track, starts the battle and arms the skip button to skip the fight before handing
        // control back.
        base.ShowAnimation(delegate()
        {
            SoundManager.Inst.StopBGM();
            if (LSUIHandler.Inst.battleData.feedBattle.enemyType == (int)EnemyType.Boss)
            {
                SoundManager.Inst.PlayBGM(SoundBGM.BATTLE_BOSS, true);
            }
            else
            {
                SoundManager.Inst.PlayBGM(SoundBGM.BATTLE_NORMAL, true);
            }
            battleManager.Play();
            skipButtonTouchUpInsideAction.methodName = "TouchBattleSkip";
            endOfShowAnimation();
        }, endedShowAnimationEvent);
    }

    protected override void HideAnimationAfterLodeNewScene(System.Action endOfHideAnimation)
    {
        base.HideAnimationAfterLodeNewScene(() =>
        {
            endOfHideAnimation();

            // hide animation은 주 로비로 가지 않고, 돌아가기를 통해 StoryPlayer로 갔을 시에는 닫으면 안 된다.
            if (SceneManager.Inst.nextSceneName != "StoryPlayer")
            {
                // 바닥 top bar에서 애니메이션 호출
                TopBar.Inst.ShowAnimation(false, 0.3f);
                // button bar
                BottomBar.Inst.ShowAnimation(false, 0.3f);
            }            
        });
    }

    public override void DestroyScene()
    {
        base.DestroyScene();

        // BG가 PlayLesson인 것과 StoryPlayer인 경우 BGM을 교체하지 않도록 함.
        if (SceneManager.Inst.nextSceneName != "PlayLesson" && SceneManager.Inst.nextSceneName != "StoryPlayer")
        {
            SoundManager.Inst.PlayBGM(SoundBGM.MAIN, true);
        }
    }

    #endregion Unity Methods
    #region Custom Methods

    private void ImageLoads()
    {
        // Must happen before MakeRewardData, which writes into these slots by servant index.
        for (int i = 0; i < LSUIHandler.Inst.battleData.servants.Length; ++i)
        {
            gainExpList.Add(-1);
        }

        // Reward parsing comes first because the image list below depends on uidRewardServantCard
        // and servantArousalInfoList.
        MakeRewardData();
        MakeButtonAction();

        loadImageNameList.Add(LSUIHandler.Inst.battleData.battleBackgroundImageName);
        loadImageNameList.Add(DatatableManager.GetServantImageNameByID(LSUIHandler.Inst.battleData.feedBattle.idEnemyServant, ServantImageType.Battle));
        if (uidRewardServantCard != 0)
        {
            loadImageNameList.Add(DatatableManager.GetUIImage(UIImageEnum.REWARD_CARD_RARE_EFFECT));
            // Casting 100 to UIImageEnum and adding the rarity selects the enum entry that lies
            // rarity steps past value 100.
            loadImageNameList.Add(DatatableManager.GetUIImage((UIImageEnum)100 + DatatableManager.GetServantRarityByUID(uidRewardServantCard)));
            loadImageNameList.Add(DatatableManager.GetServantImageNameByUID(uidRewardServantCard, ServantImageType.Card));
        }
        foreach (int idServant in LSUIHandler.Inst.battleData.idServants)
        {
            // Zero marks an empty party slot, which gets no images.
            if (idServant == 0) continue;
            loadImageNameList.Add(DatatableManager.GetServantImageNameByID(idServant, ServantImageType.Battle));
            loadImageNameList.Add(DatatableManager.GetServantImageNameByID(idServant, ServantImageType.Thumb));
        }
        for (int i = 0; i < servantArousalInfoList.Count; ++i)
        {
            loadImageNameList.Add(DatatableManager.GetServantImageNameByUID(servantArousalInfoList[i].uidServant, ServantImageType.Battle));
            loadImageNameList.Add(DatatableManager.GetServantImageNameByUID(servantArousalInfoList[i].uidServant, ServantImageType.Card));
        }
        if (servantArousalInfoList.Count > 1)
        {
            loadImageNameList.Add(DatatableManager.GetUIImage(UIImageEnum.AROUSAL_CARD_UI));
        }
        // CustomInit runs only after every name in the set has been handed to LoadTexture.
        StartCoroutine(ImageLoad(() => { CustomInit(); }));
    }

    /// <summary>
    /// Spreads texture requests over frames. After each request it checks the elapsed time, and
    /// once more than 50 ms have passed since the last yield it yields a frame and restarts the
    /// clock. For example, if each request took about 20 ms, the third request would push the
    /// elapsed time to 60 ms and cause a yield.
    /// </summary>
    private IEnumerator ImageLoad(System.Action endOfImageLoad)
    {
        long time = Util.Millis; // create on main thread
        foreach (string imageName in loadImageNameList)
        {
            ResourceManager.Inst.LoadTexture(imageName, delegate(Texture tex)
            {
                // Loaded textures go into usedTextureList, which this class inherits.
                usedTextureList.Add(tex);
            });
            if (Util.Millis - time > 50L)
            {
                time = Util.Millis; // update main thread
                yield return 0;
            }
        }

        if (endOfImageLoad != null) endOfImageLoad();
    }

    private void CustomInit()
    {
        SceneManager.Inst.HideLoadingView();
        SceneManager.Inst.FinishLoadScene();

        // Battle data is set here, while ShowAnimation later calls Play.
        battleManager.SetData(LSUIHandler.Inst.battleData.feedBattle, LSUIHandler.Inst.battleData.idServants, LSUIHandler.Inst.battleData.turns, LSUIHandler.Inst.battleData.battleBackgroundImageName);

        // When the fight's own animation ends, the next skip touch moves on to the result screen.
        battleManager.SetEndOfBattleAnimationDelegate(delegate ()
        {
            skipButtonTouchUpInsideAction.methodName = "TouchBattleResultSkip";
        });

        // Back acts by priority. While the battle plays it toggles pause and the pause view.
        // Otherwise it skips whichever presentation player is visible. Failing both, it fires the
        // skip button's current touch-up-inside action, so back follows the same stage flow as the
        // button.
        SceneManager.Inst.SetBackButtonDelegate(delegate()
        {
            if (battleManager.isPlay)
            {
                if (battleManager.isPause)
                {
                    battleManager.Continue();
                }
                else
                {
                    battleManager.Pause();
                }
                pauseView.gameObject.SetActive(battleManager.isPause);
            }
            else if (_servantMakeupPlayer != null && _servantMakeupPlayer.gameObject.activeSelf)
            {
                _servantMakeupPlayer.Skip();
            }
            else if (_servantCardGetPlayer != null && _servantCardGetPlayer.gameObject.activeSelf)
            {
                _servantCardGetPlayer.Skip();
            }
            else
            {
                skipButtonTouchUpInsideAction.CallAction(skipButton);
            }
        });
    }

    private void MakeButtonAction()
    {
        // Three separate components are added, one per event type, so each event can be routed to
        // a different method.
        skipButtonTouchUpInsideAction = skipButton.gameObject.AddComponent<UIControlAction>();
        skipButtonTouchDownAction = skipButton.gameObject.AddComponent<UIControlAction>();
        skipButtonTouchUpAction = skipButton.gameObject.AddComponent<UIControlAction>();
        skipButtonTouchUpInsideAction.target =
                                  skipButtonTouchDownAction.target =
                                      skipButtonTouchUpAction.target = gameObject;
        skipButtonTouchUpInsideAction.eventType = UIControl.UIControlEvent.TouchUpInside;
        skipButtonTouchDownAction.eventType = UIControl.UIControlEvent.TouchDown;
        skipButtonTouchUpAction.eventType = UIControl.UIControlEvent.TouchUp;
        skipButton.AddControlAction(skipButtonTouchUpInsideAction);
        skipButton.AddControlAction(skipButtonTouchDownAction);
        skipButton.AddControlAction(skipButtonTouchUpAction);
    }

    /// <summary>
    /// Sorts each reward by kind into the fields used by the later screens. The values strings are
    /// parsed as numbers, so a non-numeric value throws. If two servant-card or two mileage rewards
    /// appear, the later one overwrites the earlier.
    /// </summary>
    private void MakeRewardData()
    {
        for (int i = 0; i < LSUIHandler.Inst.battleData.rewards.Count; ++i)
        {
            LSHandler.Reward reward = LSUIHandler.Inst.battleData.rewards[i];
            if (LSHandler.isCorrectReward(reward, "feed", "Servant", new int[] { 0 }))
            {
                uidRewardServantCard = long.Parse(reward.values[0]);
            }
            else if (LSHandler.isCorrectReward(reward, "mileage", null, null))
            {
                mileageReward = reward;
            }
            else if (LSHandler.isCorrectReward(reward, "feed", "ServantEXP", new int[] { 0, 1 }))
            {
                // Matches the reward's servant uid against the party list to find the slot. Null
                // slots are skipped, and an unmatched uid leaves every slot unchanged.
                for (int j = 0; j < LSUIHandler.Inst.battleData.servants.Length; ++j)
                {
                    if (LSUIHandler.Inst.battleData.servants[j] != null && LSUIHandler.Inst.battleData.servants[j].uidServant == long.Parse(reward.values[0]))
                    {
                        gainExpList[j] = int.Parse(reward.values[1]);
                        break;
                    }
                }
            }
            else if (LSHandler.isCorrectReward(reward, "feed", "ServantArousal", new int[] { 0, 1 }))
            {
                servantArousalInfoList.Add(new ServantArousalInfo(long.Parse(reward.values[0]), int.Parse(reward.values[1])));
            }
            else if (LSHandler.isCorrectReward(reward, "feed", "Item", new int[] { 0, 1 }) ||
                LSHandler.isCorrectReward(reward, "feed", "Crystal", new int[] { 0 }) ||
                LSHandler.isCorrectReward(reward, "feed", "Gold", new int[] { 0 }) ||
                LSHandler.isCorrectReward(reward, "feed", "Ticket", new int[] { 0 }))
            {
                if (itemRewards == null) itemRewards = new List<LSHandler.Reward>();
                itemRewards.Add(reward);
            }
        }

        foreach (LSHandler.Turn turn in LSUIHandler.Inst.battleData.turns)
        {
            switch (turn.type)
            {
                // If several score turns appear, only the last one is kept.
                case "score": //마일리지 데이터
                    mileageInfo = new MileageInfo(turn);
                    break;
                case "guildPoint": //클럽 포인트
                    // For a user without a guild, the battle's points are added to the local
                    // running sum here; for a user with one, the sum is left as it is. Example: a
                    // sum of 120 and guildPoint 30 without a guild gives a total of 150 and an add
                    // count of 30.
                    if (LSHandler.Inst.user.IsHaveGuild == false)
                    {
                        LSHandler.Inst.user.iGuildPointSum += turn.guildPoint;
                    }
                    iClubPointTotalCount = LSHandler.Inst.user.iGuildPointSum;
                    iClubPointAddCount = turn.guildPoint;
                    break;
            }
        }
    }

    /// <summary>
    /// Creates the arousal player once, under PlayerObject, hidden until Play is called; later
    /// calls reuse it.
    /// </summary>
    private void MakeServantMakeupPlayer()
    {
        if(_servantMakeupPlayer != null)
        {
            return;
        }

        _servantMakeupPlayer = ServantMakeupPlayer.Make(PlayerObject.transform);
        // The hide delegate is what continues the reward chain after each arousal presentation.
        _servantMakeupPlayer.SetHideDelegate(HideOfServantMakeupPlayer);
        _servantMakeupPlayer.gameObject.SetActive(false);
    }

    private void MakeServantCardGetPlayer()
    {
        if (_servantCardGetPlayer != null)
        {
            return;
        }
        _servantCardGetPlayer = ServantCardGetPlayer.Make(PlayerObject.transform);
        _servantCardGetPlayer.SetHideDelegate(HideOfServantCardGetPlayer);
        _servantCardGetPlayer.gameObject.SetActive(false);
    }

    #endregion
    #region 델리게이트 이벤트에서 호출되는 메서드

    /// <summary>
    /// Runs when an arousal presentation closes. If arousals remain or a card is waiting, the next
    /// step is played; otherwise the scene exits.
    /// </summary>
    private void HideOfServantMakeupPlayer()
    {
        if(servantArousalInfoList.Count > 0 || uidRewardServantCard != 0)
        {
            TouchRewardServantExpOrServantArousalSkip(null);
        }
        else
        {
            TouchExitBattle(null);
        }
    }

    /// <summary>
    /// The card presentation is the last step, so closing it always exits.
    /// </summary>
    private void HideOfServantCardGetPlayer()
    {
        TouchExitBattle(null);
    }

    #endregion
    #region Action Methods

    #region 화면을 터치했을 때

    /// <summary>
    /// Tapping the pause overlay resumes the battle and hides the overlay, the same result as a
    /// second back press.
    /// </summary>
    private void TapPauseView(UITapGestureRecognizer tapGestureRecognizer)
    {
        battleManager.Continue();
        pauseView.gameObject.SetActive(false);
    }

    #endregion

    #region 다양한 화면에서 전투를 건너뛰기를 터치했을 때

    private void TouchBattleSkip(UIButton button)
    {
        battleManager.Skip();
    }

    private void TouchBattleResultSkip(UIButton button)
    {
        //전투 결과화면(승리/패배)가 끝나고 exp증가와 arousal 보상이 나타나기 전에 스킵을 터치했을 때 호출되는 메서드.
        if(TutorialManager.isProgress)
        {
            // During the tutorial, steps above 5 and below ENHANCEMENT_COMPLETE resume the
            // tutorial at this point.
            if((LSHandler.Inst.clientData.tutorialStep > 5) && (LSHandler.Inst.clientData.tutorialStep < (int)NewTutorial.TUTORIAL_STEP.ENHANCEMENT_COMPLETE))
            {
                TutorialManager.Inst.Resume();
            }
        }
        SoundManager.Inst.StopBGM();
        if (battleManager.isWin)
        {
            SoundManager.Inst.PlayEffect(SoundEffect.FANFARE_WIN_REWARD, false, true);
        }
        else
        {
            SoundManager.Inst.PlayEffect(SoundEffect.FANFARE_LOSE_REWARD, false, true);
        }
        rewardServantExps.endOfAnimationDelegate = EndOfBattleAnimation;
        rewardServantExps.SetBattleRewardExp(LSUIHandler.Inst.battleData.servants, LSUIHandler.Inst.battleData.idServants, gainExpList.ToArray());
        rewardServantExps.ShowBattleRewardExps();
        // While the experience bars fill, release-inside is cleared; pressing speeds the animation
        // up and releasing slows it down again.
        skipButtonTouchUpInsideAction.methodName = string.Empty;
        skipButtonTouchDownAction.methodName = "SpeedUpServantExpAnimation";
        skipButtonTouchUpAction.methodName = "SpeedDownServantExpAnimation";
        _currentBattleState = BattleState.RewardServantExp;
    }

    /// <summary>
    /// Shows the points panel only when mileage data or a positive club point gain exists.
    /// Otherwise it hides the panel and jumps to arousal or card handling.
    /// </summary>
    private void TouchRewardServantExpSkip(UIButton button)
    {
        //exp 증가화면이 끝난 후 스킵을 눌렀을 때 arouser확인.
        if(mileageInfo != null || iClubPointAddCount > 0)
        {
            rewardServantExps.endOfAnimationDelegate = EndOfBattleAnimation;
            if(mileageInfo != null)
            {
                rewardServantExps.SetMileage(mileageInfo.idMileage, mileageInfo.totalCount, mileageInfo.addCount, mileageReward);
            }
            // Club points are set even when only mileage exists, in which case the add count
            // passed is zero.
            rewardServantExps.SetClubPoint(iClubPointTotalCount, iClubPointAddCount);
            rewardServantExps.ShowBattlePoints();
            skipButtonTouchUpInsideAction.methodName = string.Empty;
            _currentBattleState = BattleState.RewardPoint;
        }
        else
        {
            rewardServantExps.HideRewardExp();
            TouchRewardServantExpOrServantArousalSkip(button);
        }
    }

    /// <summary>
    /// The point item panel appears only when a mileage reward exists; otherwise the chain goes on
    /// to arousal or card.
    /// </summary>
    private void TouchRewardPointSkip(UIButton button)
    {
        if (mileageReward != null)
        {
            rewardServantExps.endOfAnimationDelegate = EndOfBattleAnimation;
            rewardServantExps.ShowBattlePointItem();
            skipButtonTouchUpInsideAction.methodName = string.Empty;
            _currentBattleState = BattleState.RewardPointItem;
        }
        else
        {
            rewardServantExps.HideRewardExp();
            TouchRewardServantExpOrServantArousalSkip(button);
        }
    }

    private void TouchRewardPointItemSkip(UIButton button)
    {
        //포인트 보상 화면에서 스킵을 눌렀을 때 arouser확인.
        rewardServantExps.HideRewardExp();
        TouchRewardServantExpOrServantArousalSkip(button);
    }

    /// <summary>
    /// Plays the first queued arousal and removes it, so repeated calls work through the list; the
    /// card comes only once the list is empty. When neither is left, the next skip touch exits.
    /// </summary>
    private void TouchRewardServantExpOrServantArousalSkip(UIButton button)
    {
        //arousal 보상이 있을 때
        if(servantArousalInfoList.Count > 0)
        {
            MakeServantMakeupPlayer();
            _servantMakeupPlayer.Play(servantArousalInfoList[0].uidServant, servantArousalInfoList[0].arousalCount);
            // Removal happens right after Play, so HideOfServantMakeupPlayer sees only the
            // arousals still waiting.
            servantArousalInfoList.RemoveAt(0);
            skipButtonTouchUpInsideAction.methodName = string.Empty;
        }
        else if(uidRewardServantCard != 0)
        {
            MakeServantCardGetPlayer();
            _servantCardGetPlayer.Play(uidRewardServantCard, itemRewards, true);
            skipButtonTouchUpInsideAction.methodName = string.Empty;
        }
        else
        {
            skipButtonTouchUpInsideAction.methodName = "TouchExitBattle";
        }
    }

    /// <summary>
    /// Clears the skip action first, so the button no longer points at any method once leaving
    /// starts. A won battle with a non-zero clear dialog id goes to StoryPlayer with that dialog;
    /// anything else returns by battleData.backIndex.
    /// </summary>
    private void TouchExitBattle(UIButton button)
    {
        SoundManager.Inst.StopBGM();
        skipButtonTouchUpInsideAction.methodName = string.Empty;
        if (LSUIHandler.Inst.battleData.isWin && LSUIHandler.Inst.battleData.idClearDialog != 0)
        {
            LSUIHandler.Inst.storyTextID = LSUIHandler.Inst.battleData.idClearDialog;
            SceneManager.Inst.LoadSceneAsync("StoryPlayer");
        }
        else
        {
            SceneManager.Inst.BackSceneAsync(LSUIHandler.Inst.battleData.backIndex, true);
        }
    }

    #endregion

    #region 터치를 했을 때

    /// <summary>
    /// Bound to the skip button's touch-down during the experience panel; the touch-up counterpart
    /// below undoes it.
    /// </summary>
    private void SpeedUpServantExpAnimation()
    {
        rewardServantExps.SpeedUpExpAnimation();
    }

    private void SpeedDownServantExpAnimation()
    {
        rewardServantExps.SpeedDownExpAnimation();
    }

    #endregion

    #region 각종 보상화면이 끝났을 때

    /// <summary>
    /// Runs when the experience panel finishes. If any later reward of any kind is pending, skip
    /// leads to the points step; otherwise it leads straight to exit. The press and release
    /// handlers are cleared either way.
    /// </summary>
    private void RewardServantExp()
    {
        if(mileageInfo != null || mileageReward != null || iClubPointAddCount > 0 || (itemRewards != null && itemRewards.Count > 0) || servantArousalInfoList.Count > 0 || uidRewardServantCard != 0)
        {
            skipButtonTouchUpInsideAction.methodName = "TouchRewardServantExpSkip";
        }
        else
        {
            skipButtonTouchUpInsideAction.methodName = "TouchExitBattle";
        }
        skipButtonTouchDownAction.methodName = string.Empty;
        skipButtonTouchUpAction.methodName = string.Empty;
    }

    /// <summary>
    /// Runs when the points panel finishes and arms either the point item step or exit, depending
    /// on the rewards still pending.
    /// </summary>
    private void RewardPoint()
    {
        if (mileageReward != null || (itemRewards != null && itemRewards.Count > 0) || servantArousalInfoList.Count > 0 || uidRewardServantCard != 0)
        {
            skipButtonTouchUpInsideAction.methodName = "TouchRewardPointSkip";
        }
        else
        {
            skipButtonTouchUpInsideAction.methodName = "TouchExitBattle";
        }
    }

    private void RewardPointItem()
    {
        if (mileageReward != null || (itemRewards != null && itemRewards.Count > 0) || servantArousalInfoList.Count > 0 || uidRewardServantCard != 0)
        {
            skipButtonTouchUpInsideAction.methodName = "TouchRewardPointItemSkip";
        }
        else
        {
            skipButtonTouchUpInsideAction.methodName = "TouchExitBattle";
        }
    }

    /// <summary>
    /// Target of the shared endOfAnimationDelegate; a state not listed here does nothing.
    /// </summary>
    private void EndOfBattleAnimation()
    {
        switch (_currentBattleState)
        {
            case BattleState.RewardServantExp:
                RewardServantExp();
                break;
            case BattleState.RewardPoint:
                RewardPoint();
                break;
            case BattleState.RewardPointItem:
                RewardPointItem();
                break;
        }
    }

    #endregion

    #endregion
}
