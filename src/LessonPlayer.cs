/*
 * Plays the lesson result sequence for one lesson sub-id: Init loads the NPC and background art
 * and the comment text, PlayIntro runs the intro clip, and PlayLesson turns the reward list into
 * flags and totals before it starts the main clip chain. That chain is one coroutine. It plays the
 * Play clip, waits for the reward sub-sequence started from FireEvent, then plays the End clip.
 * After that come the optional level-up, completion, reward, recipe and enemy-appear stages, each
 * awaited by polling a flag every frame. isPlaying stays true while either coroutine runs.
 * SetSpeed scales every clip, particle system and lazily created effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LessonPlayer : MonoBehaviour
{
    private const string LessonIntroClipName = "Lesson_Intro01";
    private const string LessonPlayClipName = "Lesson_Play01";
    private const string LessonEndClipName = "Lesson_End01";
    private const string LessonExpClipName = "Exp01";
    private const string LessonGreateClipName = "Great01";
    private const string LessonApClipName = "Ap01";
    private const string LessonMpClipName = "Mp01";
    private const string LessonGoldClipName = "Gold01";

    [SerializeField] private Animation _lessonAnimation;
    [SerializeField] private Animation _lessonSubAnimation;

    [SerializeField] private UIImageView _npcImageView;
    [SerializeField] private UIImageView _backgroundImageView;

    [SerializeField] private UIImageLabel _expImageLabel;
    [SerializeField] private UIImageLabel _apImageLabel;
    [SerializeField] private UIImageLabel _mpImageLabel;
    [SerializeField] private UIImageLabel _goldImageLabel;

    [SerializeField] private UIView _commentView;
    [SerializeField] private UILabel _commentLabel;

    [SerializeField] private UIImageLabel _usedAPImageLabel;

    [SerializeField] private PlayLessonFriendView _friendView;
    [SerializeField] private ItemPopupView _itemPopupView;

    private EnemyAppearPlayer _enemyAppearPlayer;
    private STParticleController _levelUpEffect;
    private STParticleController _lessonCompleteEffect;
    private List<ParticleSystem> _lessonAllParticles;

    /// <summary>
    /// Copy of the list passed to PlayLesson, which SetReward reads, so later changes to the
    /// caller's list do not alter the running sequence.
    /// </summary>
    private List<LSHandler.Reward> _rewards = new List<LSHandler.Reward>();
    private int _idLessonSub;
    private int _level;

    private float _speed = 1f;

    private bool _isPlaying;
    /// <summary>
    /// Handle of the reward sub-sequence started by PlayGetAnimation. PlayLessonAnimation clears it
    /// before the Play clip and later yields on it, so it is null unless FireEvent ran during that
    /// clip.
    /// </summary>
    private Coroutine _lessonSubAnimationCoroutine;

    /// <summary>
    /// Per-play results that SetReward resets and fills on each PlayLesson. _isGreat is set by any
    /// AP, MP, Gold, Item or Crystal reward, but not by EXP.
    /// </summary>
    private bool _isLevelUp;
    private bool _isLessonComplete;
    private bool _isGetRecipe;
    private bool _isGreat;

    /// <summary>
    /// Sums over all matching rewards, so two EXP rewards of 10 and 5 give _getExp 15.
    /// </summary>
    private int _getExp;
    private int _getAp;
    private int _getMp;
    private int _getGold;
    private List<LSHandler.Reward> _getItems = new List<LSHandler.Reward>();
    /// <summary>
    /// Zero means there is no friend to offer; PlayLessonSubAnimation compares it with 0L.
    /// </summary>
    private long _uidFriend;
    private LSHandler.FeedBattle _feedBattle;

    private List<LSHandler.Reward> _getCompleteRewards = new List<LSHandler.Reward>();

    /// <summary>
    /// Called once the whole PlayLesson sequence ends; the intro takes its own per-call delegate
    /// instead.
    /// </summary>
    private System.Action _endAnimationDelegate;

    public bool isPlaying
    {
        get { return _isPlaying; }
    }

    public bool isLessonComplete
    {
        get { return _isLessonComplete; }
    }

    public bool HasBattle
    {
        get { return _feedBattle != null; }
    }

    public LSHandler.FeedBattle feedBattle
    {
        get { return _feedBattle; }
    }

    /// <summary>
    /// Applies the speed to every clip state of both Animation components and to the particle
    /// systems under this object. That particle list is gathered once, inactive children included,
    /// on the first call. The level-up, completion and enemy-appear objects sit under this object's
    /// parent, outside the list, so they get the speed separately here and again when they are
    /// created.
    /// </summary>
    public void SetSpeed(float speed)
    {
        _speed = speed;

        foreach (AnimationState state in _lessonAnimation)
        {
            state.speed = _speed;
        }
        foreach (AnimationState state in _lessonSubAnimation)
        {
            state.speed = _speed;
        }

        if (_lessonAllParticles == null)
        {
            _lessonAllParticles = new List<ParticleSystem>();
            _lessonAllParticles.AddRange(this.GetComponentsInChildren<ParticleSystem>(true));
        }

        for (int i = 0; i < _lessonAllParticles.Count; i++)
        {
            _lessonAllParticles[i].playbackSpeed = _speed;
        }

        if (_enemyAppearPlayer != null) _enemyAppearPlayer.SetSpeed(_speed);
        if (_levelUpEffect != null) _levelUpEffect.SetSpeed(_speed);
        if (_lessonCompleteEffect != null) _lessonCompleteEffect.SetSpeed(_speed);
    }

    public void SetEndAnimationDelegate(System.Action endAnimationDelegate)
    {
        _endAnimationDelegate = endAnimationDelegate;
    }

    /// <summary>
    /// The textures arrive through load callbacks, so the images may appear after Init returns. The
    /// comment view starts hidden, and the intro shows it only for non-empty text.
    /// </summary>
    public void Init(int idLessonSub)
    {
        _idLessonSub = idLessonSub;

        ResourceManager.Inst.LoadTexture(
            DatatableManager.GetLessonNpcImageName(_idLessonSub, ServantImageType.Battle),
            delegate(Texture texture)
            {
                _npcImageView.image = texture;
            });

        ResourceManager.Inst.LoadTexture(
            DatatableManager.GetLessonBackgrounImageName(_idLessonSub),
            delegate(Texture texture)
            {
                _backgroundImageView.image = texture;
            });

        _commentLabel.text = DatatableManager.GetLessonComment(idLessonSub);
        _commentView.gameObject.SetActive(false);
    }

    public void PlayIntro(System.Action endAnimationDelegate)
    {
        StartCoroutine(PlayIntroAnimation(endAnimationDelegate));
    }

    /// <summary>
    /// Order matters: SetReward must fill the totals before SetData writes the labels and before
    /// the coroutine reads the flags. The used-AP float and the sound start at once and run
    /// alongside the coroutine.
    /// </summary>
    public void PlayLesson(int costAP, List<LSHandler.Reward> rewards)
    {
        _rewards.Clear();
        _rewards.AddRange(rewards);

        SetReward();
        SetData();

        PlayUsedAPAnimation(costAP);

        SoundManager.Inst.PlayEffect(SoundEffect.N_LESSON_MAGICSQUARE);
        
        StartCoroutine(PlayLessonAnimation());
    }

    public void HideEnemyAppearAnimation()
    {
        if (_enemyAppearPlayer != null)
        {
            _enemyAppearPlayer.Hide();
        }
    }

    /// <summary>
    /// The only skippable stage is an open item popup. Closing it ends the PlayShowRewardItem wait
    /// so the sequence moves on, while clips, effects and the friend view still run to their end.
    /// </summary>
    public void Skip()
    {
        if (!_isPlaying) return;

        if (_itemPopupView.isShow)
        {
            _itemPopupView.Hide();
        }
    }

    /// <summary>
    /// Created once on first use under this object's parent, moved to z -300 and kept inactive
    /// until played; later calls reuse it.
    /// </summary>
    private void MakeEnemyAppearPlayer()
    {
        if (_enemyAppearPlayer != null) return;

        _enemyAppearPlayer = EnemyAppearPlayer.Make(transform.parent);
        _enemyAppearPlayer.transform.localPosition = new Vector3(_enemyAppearPlayer.transform.localPosition.x, _enemyAppearPlayer.transform.localPosition.y, -300f);
        _enemyAppearPlayer.SetSpeed(_speed);
        _enemyAppearPlayer.gameObject.SetActive(false);
    }

    /// <summary>
    /// Instantiated once from Resources and left inactive until PlayLevelUpEffect starts it.
    /// </summary>
    private void MakeLevelUpEffect()
    {
        if (_levelUpEffect != null) return;

        _levelUpEffect = Object.Instantiate(Resources.Load<STParticleController>("prefab/animation/Levelup_eff01"));

        // Assigning transform.parent keeps the world position, so the prefab's own local position
        // is saved and put back after reparenting.
        Vector3 localPosition = _levelUpEffect.transform.localPosition;
        _levelUpEffect.transform.parent = this.transform.parent;
        _levelUpEffect.transform.localPosition = localPosition;

        _levelUpEffect.SetSpeed(_speed);
        _levelUpEffect.gameObject.SetActive(false);
    }

    /// <summary>
    /// Same lazy, single-instance pattern as MakeLevelUpEffect, for the completion effect.
    /// </summary>
    private void MakeLessomCompleteEffect()
    {
        if (_lessonCompleteEffect != null) return;

        _lessonCompleteEffect = Object.Instantiate(Resources.Load<STParticleController>("prefab/animation/LessonComplete_eff01"));
        
        Vector3 localPosition = _lessonCompleteEffect.transform.localPosition;
        _lessonCompleteEffect.transform.parent = this.transform.parent;
        _lessonCompleteEffect.transform.localPosition = localPosition;

        _lessonCompleteEffect.SetSpeed(_speed);
        _lessonCompleteEffect.gameObject.SetActive(false);
    }

    /// <summary>
    /// Resets all per-play state, then gives each reward to the first matching case of the else-if
    /// chain, so one reward counts once. Amounts come from values[0] through int.Parse or
    /// long.Parse, which throw on text that is not a number.
    /// </summary>
    private void SetReward()
    {
        _isLevelUp = _isLessonComplete = _isGetRecipe = _isGreat = false;
        _getExp = _getAp = _getMp = _getGold = 0;
        _uidFriend = 0;
        _feedBattle = null;

        _getItems.Clear();
        _getCompleteRewards.Clear();

        for (int i = 0; i < _rewards.Count; i++)
        {
            LSHandler.Reward reward = _rewards[i];
            if (LSHandler.isCorrectReward(reward, "lessonComplete"))
            {
                _getCompleteRewards.Add(reward);
            }
            else if (LSHandler.isCorrectReward(reward, null, "LV", 0))
            {
                _isLevelUp = true;
            }
            else if (LSHandler.isCorrectReward(reward, null, "LessonGrade", 0))
            {
                _isLessonComplete = true;
                // Only lessons of category 3 also award recipes, which the sequence shows later
                // through MakeGetRecipe.
                if (DatatableManager.GetLessonCategoryByIDLessonSub(_idLessonSub) == 3)
                {
                    _isGetRecipe = true;
                }
            }
            else if (LSHandler.isCorrectReward(reward, null, "EXP", 0))
            {
                _getExp += int.Parse(reward.values[0]);
            }
            else if (LSHandler.isCorrectReward(reward, null, "AP", 0))
            {
                _isGreat = true;
                _getAp += int.Parse(reward.values[0]);
            }
            else if (LSHandler.isCorrectReward(reward, null, "MP", 0))
            {
                _isGreat = true;
                _getMp += int.Parse(reward.values[0]);
            }
            else if (LSHandler.isCorrectReward(reward, null, "Gold", 0))
            {
                _isGreat = true;
                _getGold += int.Parse(reward.values[0]);
            }
            else if (LSHandler.isCorrectReward(reward, null, "Item", 0, 1))
            {
                _isGreat = true;
                _getItems.Add(reward);
            }
            else if (LSHandler.isCorrectReward(reward, null, "Crystal", 0))
            {
                _isGreat = true;
                _getItems.Add(reward);
            }
            else if (LSHandler.isCorrectReward(reward, null, "Friend", 0))
            {
                // The id is parsed before the filters, so a malformed value throws even when the
                // reward would be skipped. A friend is offered only outside the tutorial, when the
                // friend list has room, and when the id is not already met in this play data, not
                // the user and not already a friend. Each accepted id goes into metFriend, and a
                // later accepted Friend reward replaces an earlier one.
                var uidFriend = long.Parse(reward.values[0]);

                if (TutorialManager.isProgress)
                    continue;

                if (LSHandler.Inst.CountOfFriend() >= LSHandler.Inst.user.FriendMaxCount)
                    continue;

                if (LSUIHandler.Inst.playLessonData.metFriend.Contains(uidFriend))
                    continue;

                if (LSHandler.Inst.user.uidUser == uidFriend)
                    continue;

                if (LSHandler.Inst.friends.ContainsKey(uidFriend))
                    continue;

                _uidFriend = uidFriend;
                LSUIHandler.Inst.playLessonData.metFriend.Add(_uidFriend);
            }
            else if (LSHandler.isCorrectReward(reward, null, "Battle", 0))
            {
                // Battles are ignored during the tutorial before step 3. Otherwise the id must
                // name an existing feed of type FeedBattle, and if several match, the last one
                // wins.
                if (TutorialManager.isProgress && LSHandler.Inst.clientData.tutorialStep < 3)
                    continue;

                var uidFeedBattle = long.Parse(reward.values[0]);
                if (LSHandler.Inst.feeds.ContainsKey(uidFeedBattle) && LSHandler.Inst.feeds[uidFeedBattle] is LSHandler.FeedBattle)
                {
                    _feedBattle = (LSHandler.Inst.feeds[uidFeedBattle] as LSHandler.FeedBattle);
                }
            }
        }
    }

    /// <summary>
    /// The EXP text is always written, so zero shows as "+0 E". The Gold, AP and MP labels are
    /// written only for positive totals and otherwise keep their earlier text; their clips also
    /// play only for positive totals.
    /// </summary>
    private void SetData()
    {
        _expImageLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("+{0} E", _getExp);

        if (_getGold > 0)
        {
            _goldImageLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("+{0} G", _getGold);
        }

        if (_getAp > 0)
        {
            _apImageLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("+{0} A", _getAp);
        }

        if (_getMp > 0)
        {
            _mpImageLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("+{0} M", _getMp);
        }
    }

    /// <summary>
    /// _isPlaying covers only the intro clip. The comment fade runs alongside it, and the delegate
    /// runs after _isPlaying is cleared.
    /// </summary>
    private IEnumerator PlayIntroAnimation(System.Action endAnimationDelegate)
    {
        _isPlaying = true;
        PlayShowCommentAnimation();
        _lessonAnimation.Play(LessonIntroClipName);
        while (_lessonAnimation.isPlaying) yield return 0;
        _isPlaying = false;

        if (endAnimationDelegate != null) endAnimationDelegate();
    }

    /// <summary>
    /// Stages run strictly one after another, since each one yields on a child coroutine before the
    /// next begins.
    /// </summary>
    private IEnumerator PlayLessonAnimation()
    {
        _isPlaying = true;
        _lessonSubAnimationCoroutine = null;
        _commentView.gameObject.SetActive(false);
        yield return StartCoroutine(PlayLessonAnimation(_lessonAnimation, LessonPlayClipName));

        // Yielding null waits one frame, so if FireEvent never started the sub-sequence during the
        // Play clip, the End clip starts on the next frame; otherwise this waits until the
        // sub-sequence finishes.
        yield return _lessonSubAnimationCoroutine;

        yield return StartCoroutine(PlayLessonAnimation(_lessonAnimation, LessonEndClipName));

        if (_isLevelUp)
        {
            if (TutorialManager.isProgress)
            {
                SSEventChecker.inst.CheckStep(SSEventChecker.Step.Achive_TutorialLevelup);
                TutorialManager.Inst.Resume();
            }

            // GameCenter
            try
            {
                // A failure here is caught and logged, so the level-up sound and effect still
                // play.
                STUserPlatformService.UnlockingLevelUpAchievement();
            }
            catch
            {
                Debug.LogWarning("GameCenter Error");
            }

            SoundManager.Inst.PlayEffect(SoundEffect.N_LESSON_LEVELUP);
            yield return StartCoroutine(PlayLevelUpEffect());
        }

        if (_isLessonComplete)
        {
            yield return StartCoroutine(PlayLessonCompleteEffect());
        }

        if (_getCompleteRewards.Count > 0)
        {
            if (TutorialManager.isProgress)
            {
                // During the tutorial, input is turned off before the completion rewards popup and
                // turned back on only at the very end of this coroutine.
                TutorialManager.Inst.SetUserInteractive(false);
            }

            yield return StartCoroutine(PlayShowRewardItem(_getCompleteRewards, UIText.PLAYLESSON_REWARD_COMPLETE_TITLE));
        }

        if (_isGetRecipe)
        {
            var getRecipes = MakeGetRecipe();
            if (getRecipes.Count > 0)
            {
                yield return StartCoroutine(PlayShowRewardItem(getRecipes, UIText.PLAYLESSON_REWARD_RECIPE_TITLE));
            }
        }

        if (_feedBattle != null)
        {
            if (TutorialManager.isProgress)
            {
                SSEventChecker.inst.CheckStep(SSEventChecker.Step.Start_TutorialBattle);
            }

            yield return StartCoroutine(PlayShowEnemyAppear(_feedBattle.idEnemy));
        }

        // The end delegate runs before tutorial input is restored.
        _isPlaying = false;
        if (_endAnimationDelegate != null)
        {
            _endAnimationDelegate();
        }

        if (TutorialManager.isProgress)
        {
            TutorialManager.Inst.SetUserInteractive(true);
        }
    }

    /// <summary>
    /// Shows the gains in a fixed order: EXP always, then Great if any non-EXP gain exists, then
    /// Gold, AP and MP for positive totals, then one popup per item, then the friend offer.
    /// Clearing the handle at the end does not disturb PlayLessonAnimation, which already holds
    /// this coroutine.
    /// </summary>
    private IEnumerator PlayLessonSubAnimation()
    {
        yield return StartCoroutine(PlayLessonAnimation(_lessonSubAnimation, LessonExpClipName));

        if (_isGreat)
        {
            SoundManager.Inst.PlayEffect(SoundEffect.N_LESSON_GREAT);
            yield return StartCoroutine(PlayLessonAnimation(_lessonSubAnimation, LessonGreateClipName));
        }

        if (_getGold > 0)
        {
            SoundManager.Inst.PlayEffect(SoundEffect.N_LESSON_GOLDGET);
            yield return StartCoroutine(PlayLessonAnimation(_lessonSubAnimation, LessonGoldClipName));
        }

        if (_getAp > 0)
        {
            yield return StartCoroutine(PlayLessonAnimation(_lessonSubAnimation, LessonApClipName));
        }

        if (_getMp > 0)
        {
            SoundManager.Inst.PlayEffect(SoundEffect.N_LESSON_MPGET);
            yield return StartCoroutine(PlayLessonAnimation(_lessonSubAnimation, LessonMpClipName));
        }

        if (_getItems.Count > 0)
        {
            for (int i = 0; i < _getItems.Count; i++)
            {
                // Each item gets its own popup, and the next one opens only after the previous one
                // closes.
                yield return StartCoroutine(PlayShowRewardItem(new List<LSHandler.Reward>() { _getItems[i] }, UIText.PLAYLESSON_REWARD_ITEM_TITLE));
            }
        }

        if (_uidFriend != 0L)
        {
            yield return StartCoroutine(PlayShowFriendView(_uidFriend));
        }

        _lessonSubAnimationCoroutine = null;
    }

    /// <summary>
    /// Polls isPlaying every frame; yield return 0 waits one frame, the same as yield return null.
    /// </summary>
    private IEnumerator PlayLessonAnimation(Animation animation, string clipName)
    {
        animation.Play(clipName);
        while (animation.isPlaying) yield return 0;
    }

    private IEnumerator PlayLevelUpEffect()
    {
        MakeLevelUpEffect();
        _levelUpEffect.Play();
        while (_levelUpEffect.isPlaying) yield return 0;
    }

    private IEnumerator PlayLessonCompleteEffect()
    {
        MakeLessomCompleteEffect();
        _lessonCompleteEffect.Play(null, () => { SoundManager.Inst.PlayEffect(SoundEffect.N_LESSON_COMPLETE); });
        while (_lessonCompleteEffect.isPlaying) yield return 0;
    }
    /// <summary>
    /// Waits until the popup's isShow turns false, which Skip can force.
    /// </summary>
    private IEnumerator PlayShowRewardItem(List<LSHandler.Reward> rewards, UIText text)
    {
        _itemPopupView.Show(rewards, text, false, true);
        while (_itemPopupView.isShow) yield return 0;
    }

    /// <summary>
    /// Waits for isShow to turn false, which EndOfFriendView does on every exit path of the friend
    /// view.
    /// </summary>
    private IEnumerator PlayShowFriendView(long uidFriend)
    {
        _friendView.ShowFriendView(uidFriend);
        while (_friendView.isShow) yield return 0;
    }

    private IEnumerator PlayShowEnemyAppear(string idEnemy)
    {
        MakeEnemyAppearPlayer();

        _enemyAppearPlayer.Play(idEnemy);
        while (_enemyAppearPlayer.isPlaying) yield return 0;
    }

    /// <summary>
    /// Calls MovePosition(0, -40) and sets alpha to zero, then over 0.3 seconds animates y to 40
    /// above that spot and fades to full alpha. A null or empty comment keeps the view hidden.
    /// </summary>
    private void PlayShowCommentAnimation()
    {
        if (_commentLabel.text != null && _commentLabel.text != string.Empty)
        {
            _commentView.gameObject.SetActive(true);

            _commentView.MovePosition(0, -40f);
            _commentView.alpha = 0f;

            _commentView.ChangePositionAnimation(0.3f, _commentView.transform.localPosition.x, _commentView.transform.localPosition.y + 40f, UIView.AnimationCurveOption.EaseOut);
            _commentView.ChangeAlphaAnimation(0.3f, 1f, UIView.AnimationCurveOption.Linear);
        }
        else
        {
            _commentView.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Saves the starting y before animating. The "-cost" label then floats 100 units up while
    /// fading out over 0.6 seconds, and is finally hidden and put back at that y so the next call
    /// starts from the same place. For costAP 5 the label reads "-5".
    /// </summary>
    private void PlayUsedAPAnimation(int costAP)
    {
        float originalPositionY = _usedAPImageLabel.transform.localPosition.y;
        _usedAPImageLabel.gameObject.SetActive(true);

        _usedAPImageLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("-{0}", costAP);
        _usedAPImageLabel.alpha = 1f;

        _usedAPImageLabel.ChangePositionAnimation(0.6f, _usedAPImageLabel.transform.localPosition.x, originalPositionY + 100f, UIView.AnimationCurveOption.Linear);
        _usedAPImageLabel.ChangeAlphaAnimation(0.6f, 0f, UIView.AnimationCurveOption.Linear,
        delegate
        {
            _usedAPImageLabel.gameObject.SetActive(false);
            _usedAPImageLabel.transform.localPosition = new Vector3(_usedAPImageLabel.transform.localPosition.x, originalPositionY, _usedAPImageLabel.transform.localPosition.z);
        });
    }

    /// <summary>
    /// Returns an empty list when the player's lesson record is missing, which skips the recipe
    /// popup. Otherwise it builds one Item reward with quantity "1" for each recipe of the lesson's
    /// current grade.
    /// </summary>
    private List<LSHandler.Reward> MakeGetRecipe()
    {
        var items = new List<LSHandler.Reward>();

        var idLesson = DatatableManager.GetLessonID(_idLessonSub);
        var lesson = LSHandler.Inst.GetLesson(idLesson);
        if (lesson == null)
        {
            return items;
        }

        var recipes = DatatableManager.GetRecipeByGrade(lesson.iGrade);
        for (int i = 0; i < recipes.Count; ++i)
        {
            items.Add(LSHandler.MakeReward(null, "Item", recipes[i].Item_ID.ToString(), "1"));
        }

        return items;
    }

    // TapBlockUp
    private void TapBlockUpView(UITapGestureRecognizer tapGestureRecognizer)
    {
        // A tap on the blocking layer acts exactly like Skip.
        Skip();
    }

    /// <summary>
    /// Only the Lesson_Play_GetAnimation event is handled; any other event type is ignored.
    /// </summary>
    private void FireEvent(SSAnimationEventer.EventType eventType)
    {
        switch (eventType)
        {
            case SSAnimationEventer.EventType.Lesson_Play_GetAnimation: PlayGetAnimation(); break;
        }
    }

    private void PlayGetAnimation()
    {
        // Stores the handle so that PlayLessonAnimation can wait for this sub-sequence after the
        // Play clip.
        _lessonSubAnimationCoroutine = StartCoroutine(PlayLessonSubAnimation());
    }
}
