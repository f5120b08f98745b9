/*
 * Plays back a battle whose outcome is already fixed by a list of turns. SetData wraps the feed,
 * servant ids and turns in a BattleData and fills the HP bars, enemy view and servant slots. Play
 * then starts a state machine in which each state maps to a named animation sequence. Each time
 * the sequence animator reports an end, OnEndAnimation asks NextState for the following state, and
 * NextState uses BattleData to advance turns, rotate servant rows and choose win or lose. Mid-clip
 * callbacks and FireAnimationEvent turn animation events into damage numbers, HP changes,
 * particles, sounds and voices, and the End state hands control back through the end-of-battle
 * delegate.
 */
using System;
using System.Collections.Generic;
using System.Text;
using STExtensions;
using UnityEngine;

/// <summary>
/// 전투 메니져
/// </summary>
public class BattleManager : MonoBehaviour
{
    /// <summary>
    /// Runs the main battle sequence. Start registers both its end callback and its mid-clip event
    /// callback, which feed OnEndAnimation and OnAnimationEvent.
    /// </summary>
    [SerializeField]
    ScenarioAnimationPlayer _battleAnimationPlayer                  = null;
    /// <summary>
    /// Runs only the skip overlay. Start registers just its end callback, and OnEndAnimation does
    /// nothing for the overlap animator name, so the battle continues from the Battle_Skip_Full
    /// event rather than from this player's end.
    /// </summary>
    [SerializeField]
    ScenarioAnimationPlayer _skipAnimationPlayer                    = null;
    /// <summary>
    /// SetDefaulHP sets this bar's maximum and its start value from the rst turn. After that, SetHP
    /// calls move it to BattleData's previous or current enemy totals.
    /// </summary>
    [SerializeField]
    BattleHPBar             _enemyHPBar                             = null;
    /// <summary>
    /// SetDefaulHP gives this bar only its maximum. Its value changes later through ChangeUserHP
    /// and ChangePreviousUserHP.
    /// </summary>
    [SerializeField]
    BattleHPBar             _userHPBar                              = null;
    [SerializeField]
    UIImageView             _backgroundImageView                    = null;
    /// <summary>
    /// Holds the enemy's name label, its image views and the reduce-damage effector. SetEnemyData
    /// fills it once during SetData.
    /// </summary>
    [SerializeField]
    EnemyData               _enemyData                              = default(EnemyData);
    /// <summary>
    /// Holds one particle object per enemy type. PlayEnemyTypePariticle restarts the one matching
    /// BattleData's enemy type.
    /// </summary>
    [SerializeField]
    EnemyTypeParticle       _enemyTypeParticles                     = default(EnemyTypeParticle);
    /// <summary>
    /// OnIntroStart starts the particle for the enemy's attribute, and EnemyIdleParticleEnd stops
    /// the whole set when the Battle_Particle_EnemyIdle event arrives.
    /// </summary>
    [SerializeField]
    AttributeParticle       _enemyIdleParticles                     = default(AttributeParticle);
    [SerializeField]
    ServantFace             _servantFaces                           = default(ServantFace);
    [SerializeField]
    ServantBattle           _servantBattles                         = default(ServantBattle);
    /// <summary>
    /// These are the view sets for the three slots of the current servant row. SetServant always
    /// pairs slot 1, 2 and 3 with the matching face object, battle object and face particles.
    /// </summary>
    [SerializeField]
    ServantData             _servant1Datas                          = default(ServantData);
    [SerializeField]
    ServantData             _servant2Datas                          = default(ServantData);
    [SerializeField]
    ServantData             _servant3Datas                          = default(ServantData);
    /// <summary>
    /// Skill panel and skill-type particles. OnSetUserSkill fills the panel, and StopAllParticle
    /// clears the particles during a skip.
    /// </summary>
    [SerializeField]
    ServantSkill            _servantSkill                           = default(ServantSkill);
    /// <summary>
    /// Result panel filled by OnSetResultServant. Only the with-voice win and lose sequences raise
    /// the event that reaches it.
    /// </summary>
    [SerializeField]
    ResultServantData       _resultServantData                      = default(ResultServantData);
    /// <summary>
    /// Number labels for enemy damage, reduction, per-slot damage, attack-up bonuses and the summed
    /// servant damage. FireAnimationEvent writes into them.
    /// </summary>
    [SerializeField]
    ServantDamageImageLabel _servantDamageImageLabels               = default(ServantDamageImageLabel);
    /// <summary>
    /// Enemy attack buff particle, played for the enemy's own attribute on
    /// Battle_Particle_EnemyAttackBuff.
    /// </summary>
    [SerializeField]
    AttributeParticle       _enemyAttackAttributeParticles          = default(AttributeParticle);
    /// <summary>
    /// Shared attack particle for all three slots. PlayServantAttackParticle may start several of
    /// its attributes, one for each advantaged slot.
    /// </summary>
    [SerializeField]
    AttributeParticle       _servantAttackAttributeParticles        = default(AttributeParticle);
    /// <summary>
    /// Per-slot face buff particles. SetOneServant also stops them when a slot is hidden, so
    /// particles started for an earlier row do not linger.
    /// </summary>
    [SerializeField]
    AttributeParticle       _servant1FaceAttributeParticles         = default(AttributeParticle);
    [SerializeField]
    AttributeParticle       _servant2FaceAttributeParticles         = default(AttributeParticle);
    [SerializeField]
    AttributeParticle       _servant3FaceAttributeParticles         = default(AttributeParticle);

    /// <summary>
    /// True from Play until CallEndOfBattleAnimationDelegate has run the end delegate.
    /// </summary>
    public bool             isPlay                                  { get { return _isPlay; } }
    public bool             isPause                                 { get { return _isPause; } }

    private             bool                                        _isPlay                                 = false;
    /// <summary>
    /// Current step of the state machine. It stays None until Play, and Skip refuses to act in
    /// None, Idle, Intro or Skip.
    /// </summary>
    private             BattleState                                 _currentState                           = BattleState.None;
    /// <summary>
    /// Null until SetData runs. Play, Skip, isWin and every animation handler read it, so SetData
    /// must be called before any of them.
    /// </summary>
    private             BattleData                                  _battleData                             = null;
    /// <summary>
    /// Optional callback that the End state invokes. A null value is allowed and skipped.
    /// </summary>
    private             Action                                      _endOfBattleAnimationDelegate           = null;
    private             bool                                        _isPause                                = false;
    

    /// <summary>
    /// Reads BattleData, so it is only valid after SetData. It reflects the last kept turn, not how
    /// far playback has got.
    /// </summary>
    public              bool                                        isWin                                   { get { return _battleData.isWin; } }

    /// <summary>
    /// Turn type codes in the incoming turn list. MakeTurnData reads rst turns for starting HP and
    /// does not keep them. It keeps atk turns as user attacks and dmg turns as enemy attacks.
    /// </summary>
    private const       string                                      TurnResetType                           = "rst";
    private const       string                                      TurnUserType                            = "atk";
    private const       string                                      TurnEnemyType                           = "dmg";

    /// <summary>
    /// These two names wrap every animation data string. OnEndAnimation compares against them
    /// exactly, so the sequence name must match what the sequence player reports, spelled as it
    /// stands here.
    /// </summary>
    private const       string                                      SequenceAnimatorName                    = "ScequenceAnimator";
    private const       string                                      OverlapAnimatorName                     = "OverlapAnimator";
    /// <summary>
    /// Animation data puts EventPrefix in front of these event names, while OnAnimationEvent
    /// switches on the bare names.
    /// </summary>
    private const       string                                      EventPrefix                             = "Event";
    private const       string                                      EventIntroStart                         = "IntroStart";
    private const       string                                      EventSetServant                         = "SetServant";
    private const       string                                      EventUserSkill                          = "StartUserSkill";
    private const       string                                      EventSetResultServant                   = "SetResultServant";
    /// <summary>
    /// Number animations start counting from this fraction of the target value; see GetInitDamage.
    /// </summary>
    private const       float                                       DamageAnimationStartRatio               = 0.8f;

    /// <summary>
    /// Captured in Start and restored by Continue after Pause has set the time scale to zero.
    /// </summary>
    private             float                                       _originalTimeScale                      = 1f;

    /// <summary>
    /// Fixed sound effect for each event type that has one. FireAnimationEvent and
    /// PlayAppearServantAndFaceSoundEffect index this table without a ContainsKey check, so every
    /// event type they route here needs an entry. Several events share an effect; for example, both
    /// attack hits use BATTLE_HIT.
    /// </summary>
    private static readonly Dictionary<SSAnimationEventer.EventType, SoundEffect> SoundEffectName                    
        = DictionaryExtensions.Create
        <SSAnimationEventer.EventType, SoundEffect>
        (
            SSAnimationEventer.EventType.Battle_PlayEffect_IntroCutOff,         SoundEffect.BATTLE_INTRO_ENEMY_OUT,
            SSAnimationEventer.EventType.Battle_PlayEffect_IntroEmblem,         SoundEffect.BATTLE_INTRO_EMBLEM,
            SSAnimationEventer.EventType.Battle_PlayEffect_IntroEnemyOut,       SoundEffect.BATTLE_INTRO_ENEMY_OUT,
            SSAnimationEventer.EventType.Battle_PlayEffect_Damage,              SoundEffect.LESSON_GREAT,
            SSAnimationEventer.EventType.Battle_PlayEffect_UserAttackBuff,      SoundEffect.BATTLE_USER_ATTACK_BUFF,
            SSAnimationEventer.EventType.Battle_PlayEffect_UserAttack,          SoundEffect.BATTLE_HIT,
            SSAnimationEventer.EventType.Battle_PlayEffect_EnemyAttack,         SoundEffect.BATTLE_HIT,
            SSAnimationEventer.EventType.Battle_PlayEffect_Skill,               SoundEffect.BATTLE_SKILL,
            SSAnimationEventer.EventType.Battle_PlayEffect_SkillHealing,        SoundEffect.BATTLE_SKILL_HEAL,
            SSAnimationEventer.EventType.Battle_PlayEffect_SkillDamageDown,     SoundEffect.BATTLE_SKILL_REDUCE_DAMAGE,
            SSAnimationEventer.EventType.Battle_PlayEffect_UserDie,             SoundEffect.BATTLE_USER_DIE,
            SSAnimationEventer.EventType.Battle_PlayEffect_EnemyDie,            SoundEffect.BATTLE_ENEMY_DIE,
            SSAnimationEventer.EventType.Battle_PlayEffect_Win,                 SoundEffect.BATTLE_WIN,
            SSAnimationEventer.EventType.Battle_PlayEffect_Lose,                SoundEffect.BATTLE_LOSE,
            SSAnimationEventer.EventType.Battle_PlayEffect_AppearServant1,      SoundEffect.BATTLE_APPEAR_SERVANTS,
            SSAnimationEventer.EventType.Battle_PlayEffect_AppearServant2,      SoundEffect.BATTLE_APPEAR_SERVANTS,
            SSAnimationEventer.EventType.Battle_PlayEffect_AppearServant3,      SoundEffect.BATTLE_APPEAR_SERVANTS,
            SSAnimationEventer.EventType.Battle_PlayEffect_AppearServantFace1,  SoundEffect.BATTLE_APPEAR_FACE,
            SSAnimationEventer.EventType.Battle_PlayEffect_AppearServantFace2,  SoundEffect.BATTLE_APPEAR_FACE,
            SSAnimationEventer.EventType.Battle_PlayEffect_AppearServantFace3,  SoundEffect.BATTLE_APPEAR_FACE,
            SSAnimationEventer.EventType.Battle_PlayEffect_AppearEnemyFace,     SoundEffect.BATTLE_APPEAR_FACE
        );
    /// <summary>
    /// Clip names as the animators know them, keyed by ClipType. The static animation data arrays
    /// below read this table while the class initializes.
    /// </summary>
    private static readonly Dictionary<ClipType, string>                ClipName                                
        = DictionaryExtensions.Create
        <ClipType, string>
        (
            ClipType.Idle,                      "Idle",
            ClipType.Intro,                     "Intro",
            ClipType.Appear,                    "Appear",
            ClipType.Change,                    "Change",
            ClipType.EnemyAttack,               "Enemy",
            ClipType.UserAttack,                "User",
            ClipType.Skill,                     "Skill",
            ClipType.Skill_ReduceDamage,        "SkillDamageDown",
            ClipType.Skill_Heal,                "SkillHealing",
            ClipType.EnemyDie,                  "EnemyDie",
            ClipType.UserDie,                   "UserDie",
            ClipType.WinWithVoice,              "Win",
            ClipType.LoseWithVoice,             "Lose",
            ClipType.WinWithOutVoice,           "WinVoiceless",
            ClipType.LoseWithOutVoice,          "LoseVoiceless",
            ClipType.Skip,                      "Skip"
        );
    /// <summary>
    /// Badge sprite names keyed by the int enemy type. SetEnemyData checks ContainsKey first, so a
    /// type with no entry leaves the badge as it was.
    /// </summary>
    private static readonly Dictionary<int, string>                     EnemyTypeImageName = DictionaryExtensions.Create
        <int, string>
        (
            (int)EnemyType.Irregular,          "enemytype_irregular",
            (int)EnemyType.Boss,            "enemytype_boss",
            (int)EnemyType.Exceptional,        "enemytype_exceptional",
            (int)EnemyType.Intruder,        "enemytype_intruder",
            (int)EnemyType.RaidBoss,       "enemytype_raidBoss"
        );

    /// <summary>
    /// HP bar attribute sprite names keyed by the int attribute. SetEnemyData looks them up the
    /// same guarded way as the enemy type badge.
    /// </summary>
    private static readonly Dictionary<int, string>                     EnemyAttributeImageName                 = DictionaryExtensions.Create
        <int, string>
        (
            (int)ServantAttributeType.None,            "attribute_0",
            (int)ServantAttributeType.Frozen,          "attribute_1",
            (int)ServantAttributeType.Flame,           "attribute_2",
            (int)ServantAttributeType.Electric,         "attribute_3",
            (int)ServantAttributeType.Darkness,        "attribute_4",
            (int)ServantAttributeType.Holy,           "attribute_5"
        );
        
    /// <summary>
    /// Skill type sprite names keyed by the int display type from the skill table. OnSetUserSkill
    /// skips the image when a type is missing.
    /// </summary>
    private static readonly Dictionary<int, string>                     ServantSkillTypeImageName               = DictionaryExtensions.Create
        <int, string>
        (
            (int)ServantSkillType.AttackUP,      "skilltype_attackup",
            (int)ServantSkillType.Heal,       "skilltype_healing",
            (int)ServantSkillType.ReduceDamage,    "skilltype_damagedown"
        );

    /// <summary>
    /// Static field initializers run in textual order, so these arrays must stay below ClipName.
    /// Placed above it, they would index a dictionary that is still null when the class
    /// initializes.
    /// </summary>
    private static readonly string[]                                    IdleAnimationData                       = new string[] { ClipName[ClipType.Idle] };
    private static readonly string[]                                    ChangeAnimationData                     = new string[] { ClipName[ClipType.Change] };
    private static readonly string[]                                    EnemyAttackAnimationData                = new string[] { ClipName[ClipType.EnemyAttack] };
    private static readonly string[]                                    EnemyDieAnimationData                   = new string[] { ClipName[ClipType.EnemyDie] };
    private static readonly string[]                                    UserDieAnimationData                    = new string[] { ClipName[ClipType.UserDie] };
    private static readonly string[]                                    WinWithOutVoiceAnimationData            = new string[] { ClipName[ClipType.WinWithOutVoice] };
    private static readonly string[]                                    LoseWithOutVoiceAnimationData           = new string[] { ClipName[ClipType.LoseWithOutVoice] };
    /// <summary>
    /// Sequences that begin with an event entry put it before their clip names. For example,
    /// MakeBattleAnimationData(IntroAnimationData) yields
    /// "ScequenceAnimator(EventIntroStart,Intro)".
    /// </summary>
    private static readonly string[]                                    IntroAnimationData                      = new string[] { EventPrefix + EventIntroStart, ClipName[ClipType.Intro] };
    private static readonly string[]                                    AppearAnimationData                     = new string[] { EventPrefix + EventSetServant, ClipName[ClipType.Appear] };
    private static readonly string[]                                    UserAttackAnimationData                 = new string[] { ClipName[ClipType.UserAttack] };
    /// <summary>
    /// The skill variants chain the user-skill event, the generic Skill clip, an optional effect
    /// clip and the attack clip. PlayAnimation picks one of them from the skill display type.
    /// </summary>
    private static readonly string[]                                    Skill_UserAttackAnimationData           = new string[] { EventPrefix + EventUserSkill, ClipName[ClipType.Skill], ClipName[ClipType.UserAttack] };
    private static readonly string[]                                    Skill_Reduce_UserAttackAnimationData    = new string[] { EventPrefix + EventUserSkill, ClipName[ClipType.Skill], ClipName[ClipType.Skill_ReduceDamage], ClipName[ClipType.UserAttack] };
    private static readonly string[]                                    Skill_Heal_UserAttackAnimationData      = new string[] { EventPrefix + EventUserSkill, ClipName[ClipType.Skill], ClipName[ClipType.Skill_Heal], ClipName[ClipType.UserAttack] };
    private static readonly string[]                                    WinWithVoiceAnimationData               = new string[] { EventPrefix + EventSetResultServant, ClipName[ClipType.WinWithVoice] };
    private static readonly string[]                                    LoseWithVoiceAnimationData              = new string[] { EventPrefix + EventSetResultServant, ClipName[ClipType.LoseWithVoice] };
    private static readonly string[]                                    SkipInAnimationData                     = new string[] { ClipName[ClipType.Skip] };

    /// <summary>
    /// Damage number colors, indexed directly by the servant attribute int in
    /// PlayServantDamageAnimation when the attribute relation is not below 1.
    /// </summary>
    private static readonly Color[]                                     attributeColors                         = new Color[]
    {
        new Color32(166, 187, 202, 255),
        new Color32(26, 113, 255, 255),
        new Color32(255, 108, 13, 255),
        new Color32(0, 229, 39, 255),
        new Color32(167, 0, 255, 255),
        new Color32(255, 248, 0, 255)
    };

    /// <summary>
    /// Gray color and scale for a servant's damage number when its attribute relation to the enemy
    /// is below 1.
    /// </summary>
    private static readonly Color                                       weakenAttributeColor                    = new Color32(99, 99, 99, 255);
    private static readonly float                                       weakenAttributeScale                    = 0.65f;

    /// <summary>
    /// One buffer shared by every MakeAnimationData call. It is emptied at the start of each call
    /// and its contents are copied out with ToString.
    /// </summary>
    private static readonly StringBuilder                               stringBuilder                           = new StringBuilder();


    /// <summary>
    /// The int damage.
    /// 숫자를 반환합니다.
    /// </summary>
    /// <returns>The int damage.</returns>
    /// <param name="damage">damage.</param>
    private static int GetInitDamage(int damage)
    {
        // The cast truncates toward zero. For example, 125 gives 100, 7 gives 5, and -7 gives -5
        // because -5.6 truncates to -5.
        return (int)(damage * DamageAnimationStartRatio);
    }
    /// <summary>
    /// 초기화
    /// </summary>
    private void Start()
    {
        // Read before any Pause can zero the time scale, so Continue has a real value to restore.
        _originalTimeScale = Time.timeScale;
        // Sequence ends drive the state machine, and mid-clip events fill the skill and result
        // panels. Both callbacks must be in place before Play starts the intro.
        _battleAnimationPlayer.SetEndAnimationDelegate(OnEndAnimation);
        _battleAnimationPlayer.SetAnimationEventDelegate(OnAnimationEvent);
        _skipAnimationPlayer.SetEndAnimationDelegate(OnEndAnimation);
    }
    /// <summary>
    /// 데이터 설정
    /// </summary>
    /// <param name="feedBattle"></param>
    /// <param name="idServants"></param>
    /// <param name="turns"></param>
    /// <param name="battleBackgroundImageName"></param>
    public void SetData(LSHandler.FeedBattle feedBattle, int[] idServants, List<LSHandler.Turn> turns, string battleBackgroundImageName)
    {
        // The BattleData constructor already applies the first kept turn's HP deltas and picks row
        // 0's servants, so the view setup below reflects that state.
        _battleData = new BattleData(feedBattle, idServants, turns);
        
        // The texture arrives through a callback, so the background may appear after the rest of
        // the setup.
        SetBackgroundImageView(battleBackgroundImageName);
        // Reads the HP values that BattleData took from the rst turn, so it must follow the line
        // above.
        SetDefaulHP();
        // Uses the enemy id, type and attribute from the feed that BattleData stored.
        SetEnemyData(_enemyData, _battleData.idEnemyServant);
        // Shows or hides each slot according to how many attack entries the first turn has.
        SetServant();
    }
    /// <summary>
    /// The end of battle animation finish delegate.
    /// 전투 애니메이션 완료 대리자를 설정합니다.
    /// </summary>
    public void SetEndOfBattleAnimationDelegate(Action endOfBattleAnimationDelegate)
    {
        // Replaces any earlier delegate. Only the last one set is called when the battle ends.
        _endOfBattleAnimationDelegate = endOfBattleAnimationDelegate;
    }
    /// <summary>
    /// 시작
    /// </summary>
    public void Play()
    {
        _isPlay         = true;
        // Play enters Intro directly and does not pass through NextState's None case. The intro's
        // end then leads to Appear.
        _currentState   = BattleState.Intro;
        PlayAnimation(_currentState);
    }
    /// <summary>
    /// 전투를 다시 시작합니다.
    /// </summary>
    public void Continue()
    {
        // Restores the scale captured in Start rather than the one in effect just before Pause.
        Time.timeScale  = _originalTimeScale;
        _isPause        = false;
    }
    /// <summary>
    /// 전투를 잠시 멈춥니다.
    /// </summary>
    public void Pause()
    {
        // Time.timeScale is global to Unity, so a zero value also halts scaled-time updates
        // outside this battle until Continue runs.
        Time.timeScale  = 0f;
        _isPause        = true;
    }
    /// <summary>
    /// 전투 스킵
    /// </summary>
    public void Skip()
    {
        // Skip is refused before Play, during the intro, while a skip or its Idle follow-up is
        // running, and on the last turn, where BattleData has nothing left to fast-forward.
        if (_currentState == BattleState.None               || 
            _currentState == BattleState.Idle               || 
            _currentState == BattleState.Intro              ||
            _currentState == BattleState.Skip               ||
            _battleData.isLastTurn)
        {
            return;
        }

        // The state is set before the overlay starts. If a sequence clip ends during the overlay,
        // NextState then maps Skip to Idle; the actual fast-forward happens when the overlay
        // raises Battle_Skip_Full.
        _currentState   = BattleState.Skip;
        _skipAnimationPlayer.Play(MakeOverlapAnimationData(SkipInAnimationData));
    }
    /// <summary>
    /// The end of battle animation finish delegate.
    /// 전투 애니메이션 완료 대리자 호출
    /// </summary>
    private void CallEndOfBattleAnimationDelegate()
    {
        if (_endOfBattleAnimationDelegate != null)
        {
            // Runs while isPlay is still true; the flag is cleared only after the delegate
            // returns.
            _endOfBattleAnimationDelegate();
        }

        _isPlay = false;
    }
    /// <summary>
    /// 배경 이미지 설정
    /// </summary>
    /// <param name="imageName"></param>
    private void SetBackgroundImageView(string imageName)
    {
        // The image view is assigned inside the LoadTexture callback, whenever that callback runs.
        ResourceManager.Inst.LoadTexture(imageName, (texture =>
        {
            _backgroundImageView.image = texture;
        }));
    }
    /// <summary>
    /// 기본 HP 설정
    /// </summary>
    private void SetDefaulHP()
    {
        // The enemy bar starts at the rst turn's enhp rather than the current total, because the
        // constructor already applied the first kept turn's delta to the current total.
        _enemyHPBar.SetMaxHP(_battleData.maxEnemyHP);
        _enemyHPBar.SetHP(_battleData.battleStartEnemyHP, false);
        _userHPBar.SetMaxHP(_battleData.maxUserHP);
    }
    /// <summary>
    /// 서번트 장착
    /// </summary>
    private void SetServant()
    {
        // Slots 1 to 3 take the first, second and third ids of the current row from BattleData.
        // The same call re-runs on Appear, on a row change and after a skip.
        SetOneServant(_battleData.isShowServant1, _battleData.idServant1, _servant1Datas, _servantFaces.servant1FaceObject, _servantBattles.servant1BattleObject, _servant1FaceAttributeParticles);
        SetOneServant(_battleData.isShowServant2, _battleData.idServant2, _servant2Datas, _servantFaces.servant2FaceObject, _servantBattles.servant2BattleObject, _servant2FaceAttributeParticles);
        SetOneServant(_battleData.isShowServant3, _battleData.idServant3, _servant3Datas, _servantFaces.servant3FaceObject, _servantBattles.servant3BattleObject, _servant3FaceAttributeParticles);
    }
    /// <summary>
    /// 하나의 서번트 장착
    /// </summary>
    /// <param name="isShow"></param>
    /// <param name="idServant"></param>
    /// <param name="servantData"></param>
    /// <param name="servantFaceObject"></param>
    /// <param name="servantBattleObject"></param>
    /// <param name="faceAttributeParticle"></param>
    private void SetOneServant(
        bool isShow, 
        int idServant, 
        ServantData servantData, 
        GameObject servantFaceObject, 
        GameObject servantBattleObject, 
        AttributeParticle faceAttributeParticle)
    {
        // A shown slot gets its name and textures from the servant id. A hidden slot only has its
        // face particles stopped, and its labels keep their old contents.
        if (isShow == true)
        {
            SetServantData(servantData, idServant);
        }
        else
        {
            faceAttributeParticle.StopAllParticle();
        }
        // Both objects follow the show flag for either branch, so a slot that comes back later is
        // reactivated here.
        servantFaceObject.SetActive(isShow);
        servantBattleObject.SetActive(isShow);
    }
    /// <summary>
    /// 적 데이터 설정
    /// </summary>
    /// <param name="enemyData"></param>
    /// <param name="idServant"></param>
    private void SetEnemyData(EnemyData enemyData, int idServant)
    {
        // The enemy's battle image texture goes to the face, battle, color-mask and dark views
        // alike. All four are set together inside the load callback.
        ResourceManager.Inst.LoadTexture(DatatableManager.GetServantImageNameByID(idServant, ServantImageType.Battle), (texture =>
        {
            enemyData.faceImageView.image           = texture;
            enemyData.battleImageView.image         = texture;
            enemyData.colorMaskBattleImageView.image = texture;
            enemyData.darkBattleImageView.image     = texture;
        }));
        enemyData.nameLabel.text                    = DatatableManager.GetServantNameByID(idServant);

        // Both badge lookups are guarded, so an enemy type or attribute with no sprite name leaves
        // that image unchanged.
        if (EnemyTypeImageName.ContainsKey(_battleData.enemyType) == true)
        {
            enemyData.enemyTypeImageView.SetTk2dImage(EnemyTypeImageName[_battleData.enemyType]);
        }
        if (EnemyAttributeImageName.ContainsKey(_battleData.enemyAttribute) == true)
        {
            enemyData.enemyHPBarAttributeImageView.SetTk2dImage(EnemyAttributeImageName[_battleData.enemyAttribute]);
        }
    }
    /// <summary>
    /// 서번트 데이터 설정
    /// </summary>
    /// <param name="servantData"></param>
    /// <param name="idServant"></param>
    private void SetServantData(ServantData servantData, int idServant)
    {
        // Servant slots reuse the battle image for face, battle and color-mask views. Unlike the
        // enemy, they have no dark view.
        ResourceManager.Inst.LoadTexture(DatatableManager.GetServantImageNameByID(idServant, ServantImageType.Battle), (texture =>
        {
            servantData.faceImageView.image         = texture;
            servantData.battleImageView.image       = texture;
            servantData.colorMaskBattleImageView.image = texture;
        }));
        servantData.nameLabel.text                  = DatatableManager.GetServantNameByID(idServant);
    }
    /// <summary>
    /// 애니메이션 종료 호출 함수
    /// </summary>
    private void OnEndAnimation(string animatorName)
    {
        // Only the sequence animator's end advances the state machine. An overlap end is ignored,
        // so the skip overlay finishing never changes state by itself.
        switch (animatorName)
        {
        case SequenceAnimatorName:
            // Computing the next state may advance BattleData's turn, rotate its row or choose the
            // result servant. This happens before the matching clip starts.
            _currentState   = NextState(_currentState);
            PlayAnimation(_currentState);
            break;
        case OverlapAnimatorName:
            break;
        }        
    }
    /// <summary>
    /// 애니메이션 진행 중간에 호출되는 함수
    /// </summary>
    /// <param name="eventName"></param>
    private void OnAnimationEvent(string animatorName, string eventName)
    {
        // Matches the bare event names; the animation data lists the same names with EventPrefix
        // in front.
        switch (eventName)
        {
        case EventIntroStart:
            OnIntroStart();
            break;
        case EventSetServant:
            OnSetServant();
            break;
        case EventUserSkill:
            OnSetUserSkill();
            break;
        case EventSetResultServant:
            OnSetResultServant();
            break;
        }
    }
    /// <summary>
    /// 인트로 시작
    /// </summary>
    private void OnIntroStart()
    {
        // Starts the enemy's idle aura for its attribute. The Battle_Particle_EnemyIdle event
        // later stops it.
        PlayAttributeParticle(_enemyIdleParticles, _battleData.enemyAttribute);
    }
    /// <summary>
    /// 서번트 장작
    /// </summary>
    private void OnSetServant()
    {
        // Reapplies slot data from BattleData when the Appear sequence raises its event. The
        // constructor has already chosen row 0 by this point.
        SetServant();
    }
    /// <summary>
    /// 유저 스킬 발동
    /// </summary>
    private void OnSetUserSkill()
    {
        // The StartUserSkill event is only in the skill variants, which PlayAnimation chooses only
        // when isServantSkill is true. This check guards any other route.
        if (_battleData.isServantSkill == false)
        {
            return;
        }
        ResourceManager.Inst.LoadTexture(DatatableManager.GetServantImageNameByID(_battleData.idSkillServant, ServantImageType.Battle), (texture =>
        {
            _servantSkill.battleImageView.image = texture;
        }));
        // The skill name and cast script come from the skill table using the sid of the current
        // turn's first skill entry.
        _servantSkill.skillNameLabel.text       = DatatableManager.GetServantSKillDataBySID(_battleData.servantSkillID, ServantSkillDataType.SkillName);
        _servantSkill.skillCastScriptLabel.text = DatatableManager.GetServantSKillDataBySID(_battleData.servantSkillID, ServantSkillDataType.SkillCastScript);

        // The type sprite is skipped when the display type has no entry, such as 0 for no skill.
        if (ServantSkillTypeImageName.ContainsKey(_battleData.servantSkillDisaplyType) == true)
        {
            _servantSkill.skillTypeImageView.SetTk2dImage(ServantSkillTypeImageName[_battleData.servantSkillDisaplyType]);
        }
    }
    /// <summary>
    /// 결과 화면 서번트 장작
    /// </summary>
    private void OnSetResultServant()
    {
        // resultIDServant was chosen by SetResultData when the last NextTurn call found no further
        // turn. The with-voice sequences that raise this event are only played when that id is
        // nonzero.
        ResourceManager.Inst.LoadTexture(DatatableManager.GetServantImageNameByID(_battleData.resultIDServant, ServantImageType.Battle), (texture =>
        {
            _resultServantData.battleImageView.image    = texture;
        }));
        _resultServantData.titleLabel.text              = DatatableManager.GetServantNameByID(_battleData.resultIDServant);
        // PlayAnimation is called after _currentState is set, so the state is Win or Lose here and
        // selects the matching voice caption. Any other state leaves the caption unchanged.
        switch (_currentState)
        {
        case BattleState.Win:
            _resultServantData.captionLabel.text = DatatableManager.GetServantVoiceCaptionByID(_battleData.resultIDServant, VoiceType.Win);
            break;
        case BattleState.Lose:
            _resultServantData.captionLabel.text = DatatableManager.GetServantVoiceCaptionByID(_battleData.resultIDServant, VoiceType.Lose);
            break;
        }
    }
    /// <summary>
    /// 애니메이션 재생
    /// </summary>
    /// <param name="state"></param>
    private void PlayAnimation(BattleState state)
    {
        switch (state)
        {
        // End plays no clip and only fires the external delegate. No sequence end follows, so the
        // state machine stops here.
        case BattleState.End:
            CallEndOfBattleAnimationDelegate();
            break;
        case BattleState.Idle:
            _battleAnimationPlayer.Play(MakeBattleAnimationData(IdleAnimationData));
            break;
        case BattleState.Intro:
            _battleAnimationPlayer.Play(MakeBattleAnimationData(IntroAnimationData));
            break;
        case BattleState.Appear:
            _battleAnimationPlayer.Play(MakeBattleAnimationData(AppearAnimationData));
            break;
        case BattleState.Change:
            _battleAnimationPlayer.Play(MakeBattleAnimationData(ChangeAnimationData));
            break;
        case BattleState.EnemyAttack:
            _battleAnimationPlayer.Play(MakeBattleAnimationData(EnemyAttackAnimationData));
            break;
        case BattleState.EnemyDie:
            _battleAnimationPlayer.Play(MakeBattleAnimationData(EnemyDieAnimationData));
            break;
        case BattleState.UserDie:
            _battleAnimationPlayer.Play(MakeBattleAnimationData(UserDieAnimationData));
            break;
        case BattleState.Win:
            // The voice variant plays only when SetResultData found a shown servant that has a
            // voice of the right type. Otherwise the voiceless clip plays and the result panel is
            // not filled.
            if (_battleData.isResultVoice == true)
            {
                _battleAnimationPlayer.Play(MakeBattleAnimationData(WinWithVoiceAnimationData));
            }
            else
            {
                _battleAnimationPlayer.Play(MakeBattleAnimationData(WinWithOutVoiceAnimationData));
            }
            break;
        case BattleState.Lose:
            if (_battleData.isResultVoice == true)
            {
                _battleAnimationPlayer.Play(MakeBattleAnimationData(LoseWithVoiceAnimationData));
            }
            else
            {
                _battleAnimationPlayer.Play(MakeBattleAnimationData(LoseWithOutVoiceAnimationData));
            }
            break;
        case BattleState.UserAttack:
            // Without a skill this turn, only the plain attack clip plays.
            if (_battleData.isServantSkill == false)
            {
                _battleAnimationPlayer.Play(MakeBattleAnimationData(UserAttackAnimationData));
            }
            else
            {
                // The display type comes from the skill table through the current turn's sid. Heal
                // and ReduceDamage add their effect clip, while AttackUP and any other nonzero
                // type use the plain skill chain.
                switch (_battleData.servantSkillDisaplyType)
                {
                case  (int)ServantSkillType.Heal:
                    _battleAnimationPlayer.Play(MakeBattleAnimationData(Skill_Heal_UserAttackAnimationData));
                    break;
                case (int)ServantSkillType.ReduceDamage:
                    _battleAnimationPlayer.Play(MakeBattleAnimationData(Skill_Reduce_UserAttackAnimationData));
                    break;
                default:
                    _battleAnimationPlayer.Play(MakeBattleAnimationData(Skill_UserAttackAnimationData));
                    break;
                }
            }
            break;
        }
    }
    /// <summary>
    /// The anim data.
    /// 배틀 애니메이션 데이터
    /// </summary>
    /// <returns>The anim data.</returns>
    /// <param name="animationDatas">Animation datas.</param>
    private string MakeBattleAnimationData(params string[] animationDatas)
    {
        // Wraps the entries for the sequence animator, whose end advances the state machine.
        return MakeAnimationData(SequenceAnimatorName, animationDatas);
    }
    private string MakeOverlapAnimationData(params string[] animationDatas)
    {
        // Wraps the entries for the overlap animator, whose end OnEndAnimation ignores.
        return MakeAnimationData(OverlapAnimatorName, animationDatas);
    }
    /// <summary>
    /// The animation data.
    /// 애니메이션 데이터
    /// </summary>
    /// <returns>The animation data.</returns>
    /// <param name="animatorName">Animator name.</param>
    /// <param name="animationDatas">Animation datas.</param>
    private string MakeAnimationData(string animatorName, params string[] animationDatas)
    {
        // Empties the shared buffer first. As a worked case, Skill_Heal_UserAttackAnimationData
        // produces "ScequenceAnimator(EventStartUserSkill,Skill,SkillHealing,User)".
        stringBuilder.Remove(0, stringBuilder.Length);
        stringBuilder.Append(animatorName);
        stringBuilder.Append("(");
        for (int dataIndex = 0; dataIndex < animationDatas.Length; dataIndex++)
        {
            stringBuilder.Append(animationDatas[dataIndex]);
            // Commas separate the entries, with none after the last one.
            if (animationDatas.IsLastObject(animationDatas[dataIndex]) == false)
            {
                stringBuilder.Append(",");
            }
        }
        stringBuilder.Append(")");

        // Returns a new string, so later calls that reuse the buffer do not affect strings already
        // returned.
        return stringBuilder.ToString();
    }
    /// <summary>
    /// 다음 상태
    /// </summary>
    /// <param name="state"></param>
    /// <returns></returns>
    private BattleState NextState(BattleState state)
    {
        // A normal win might run Intro, Appear, UserAttack, EnemyAttack, Change, UserAttack,
        // EnemyDie, Win and End. The handlers for Idle, Appear, UserAttack and EnemyAttack read
        // BattleData, and some of them advance it.
        switch (state)
        {
        case BattleState.None:
            return BattleState.Intro;
        case BattleState.Intro:
            return BattleState.Appear;
        // A row change is always followed by a user attack, whatever the current turn's type.
        case BattleState.Change:
            return BattleState.UserAttack;
        case BattleState.EnemyDie:
            return BattleState.Win;
        case BattleState.UserDie:
            return BattleState.Lose;
        case BattleState.Win:
            return BattleState.End;
        case BattleState.Lose:
            return BattleState.End;
        // Idle is only entered from PlayIdleAnimation after a skip. At that point BattleData sits
        // on the final turn, so the next state is that turn's attack.
        case BattleState.Idle:
            return NextStateToIdle();
        case BattleState.Appear:
            return NextStateToAppear();
        case BattleState.UserAttack:
            return NextStateToUserAttack();
        case BattleState.EnemyAttack:
            return NextStateToEnemyAttack();
        // Reached when a sequence clip ends while the skip overlay is still running.
        case BattleState.Skip:
            return BattleState.Idle;
        // End, and any state not listed above, ends the battle.
        default:
            return BattleState.End;
        }
    }
    /// <summary>
    /// Idle 에서 다음 공격으로 가는 상태 변환 처리
    /// </summary>
    /// <returns></returns>
    private BattleState NextStateToIdle()
    {  
        // After a skip the current turn is the final one, so this picks the attack clip that
        // finishes the battle.
        return NextAttackTurn();
    }
    /// <summary>
    /// Appear 에서 다음 공격으로 가는 상태 변환 처리
    /// </summary>
    /// <returns></returns>
    private BattleState NextStateToAppear()
    {
        // After the servants appear, the first kept turn's type decides who attacks first.
        return NextAttackTurn();
    }
    /// <summary>
    /// User 공격에서 다음 상태로 가는 상태 변환 처리
    /// </summary>
    /// <returns></returns>
    private BattleState NextStateToUserAttack()
    {   
        // False means the user attack was the final turn. NextTurn has also chosen the result
        // servant by then, so the enemy dies and Win follows.
        if (_battleData.NextTurn() == false)
        {
            return BattleState.EnemyDie;
        }
        
        return NextAttackTurn();
    }
    /// <summary>
    /// Enemy 공격에서 다음 상태로 가는 상태 변환 처리
    /// </summary>
    /// <returns></returns>
    private BattleState NextStateToEnemyAttack()
    {
        // False means the enemy attack was the final turn, so the user side dies and Lose follows.
        if (_battleData.NextTurn() == false)
        {
            return BattleState.UserDie;
        }
        // Rows rotate after every enemy attack that is not final. With more than one row, NextTeam
        // returns true and Change plays, which then leads to UserAttack.
        if (_battleData.NextTeam() == true)
        {
            return BattleState.Change;
        }
        return NextAttackTurn();
    }
    /// <summary>
    /// User 또는 Enemy의 turn 중 다음 Attack turn에 넘어가는 로직 처리 
    /// </summary>
    /// <returns></returns>
    private BattleState NextAttackTurn()
    {
        // dmg leads to an enemy attack, and atk or any other type to a user attack. MakeTurnData
        // keeps only atk and dmg turns.
        switch (_battleData.currentTurn.type)
        {
        case TurnEnemyType:
            return BattleState.EnemyAttack;
        case TurnUserType:
            return BattleState.UserAttack;
        default:
            return BattleState.UserAttack;
        }
    }
    /// <summary>
    /// The animation event.
    /// 애니메이션 이벤트
    /// </summary>
    /// <param name="eventType">Event type.</param>
    private void FireAnimationEvent(SSAnimationEventer.EventType eventType)
    {   
        switch (eventType)
        {
        // The skip overlay raises this at its fast-forward point, which snaps BattleData and the
        // views to the final turn.
        case SSAnimationEventer.EventType.Battle_Skip_Full:
            PlayIdleAnimation();
            break;
        case SSAnimationEventer.EventType.Battle_ShowHpBar:
            ShowHPBar();
            break;
        case SSAnimationEventer.EventType.Battle_EnemyAttack:
            // Shows the absolute value of the current turn's hp as an unsigned count-up.
            PlayEnemyDamageAnimation(_servantDamageImageLabels.enemyDamageImageLabel, _battleData.enemyDamage, _battleData.enemyAttribute);
            break;
        case SSAnimationEventer.EventType.Battle_EnemyAttackDown:
            // enemyReduceDamage is never positive, so the label is cleared unless the turn has a
            // reduction.
            PlayEnemyDamageDownAnimation(_servantDamageImageLabels.enemyReduceImageLabel, _battleData.enemyReduceDamage);
            break;
        case SSAnimationEventer.EventType.Battle_ServantAttack1:
            // Each slot's number is colored by its attribute relation to the enemy. Slots with no
            // damage are left untouched.
            PlayServantDamageAnimation(_servantDamageImageLabels.servant1DamageImageLabel, _battleData.servant1Damage, _battleData.enemyAttribute, _battleData.servant1Attribute);
            break;
        case SSAnimationEventer.EventType.Battle_ServantAttack2:
            PlayServantDamageAnimation(_servantDamageImageLabels.servant2DamageImageLabel, _battleData.servant2Damage, _battleData.enemyAttribute, _battleData.servant2Attribute);
            break;
        case SSAnimationEventer.EventType.Battle_ServantAttack3:
            PlayServantDamageAnimation(_servantDamageImageLabels.servant3DamageImageLabel, _battleData.servant3Damage, _battleData.enemyAttribute, _battleData.servant3Attribute);
            break;
        case SSAnimationEventer.EventType.Battle_ServantAttackUp1:
            // Only the slot that cast an AttackUP skill gets a nonzero bonus; the other labels are
            // cleared.
            PlayServantSkillAttackUpDamageAnimation(_servantDamageImageLabels.servant1DamageUpImageLabel, _battleData.servant1AttackUpDamage);
            break;
        case SSAnimationEventer.EventType.Battle_ServantAttackUp2:
            PlayServantSkillAttackUpDamageAnimation(_servantDamageImageLabels.servant2DamageUpImageLabel, _battleData.servant2AttackUpDamage);
            break;
        case SSAnimationEventer.EventType.Battle_ServantAttackUp3:
            PlayServantSkillAttackUpDamageAnimation(_servantDamageImageLabels.servant3DamageUpImageLabel, _battleData.servant3AttackUpDamage);
            break;
        case SSAnimationEventer.EventType.Battle_ServantAttackSum:
            // The summed damage is the absolute value of the turn's enhp, shown without a sign.
            PlayDamageAnimation(_servantDamageImageLabels.servantSumDamageImageLabel, _battleData.servantSumDamage, false);
            break;
        case SSAnimationEventer.EventType.Battle_ServantSkillHealSum:
            // servantSkillValue is the heal entry's hp for a Heal skill and 0 otherwise, which
            // clears the label.
            PlayServantSkillHealAnimation(_servantSkill.healImageLabel, _battleData.servantSkillValue);
            break;

        case SSAnimationEventer.EventType.Battle_Particle_EnemyType:
            PlayEnemyTypePariticle(_enemyTypeParticles, _battleData.enemyType);
            break;
        case SSAnimationEventer.EventType.Battle_Particle_ServantAttackBuff1:
            // The face buff plays only when that slot's servant has the advantage, meaning a
            // relation above 1. Empty slots carry attribute -1 and are skipped.
            PlayServantAttackParticle(_servant1FaceAttributeParticles, _battleData.enemyAttribute, _battleData.servant1Attribute);
            break;
        case SSAnimationEventer.EventType.Battle_Particle_ServantAttackBuff2:
            PlayServantAttackParticle(_servant2FaceAttributeParticles, _battleData.enemyAttribute, _battleData.servant2Attribute);
            break;
        case SSAnimationEventer.EventType.Battle_Particle_ServantAttackBuff3:
            PlayServantAttackParticle(_servant3FaceAttributeParticles, _battleData.enemyAttribute, _battleData.servant3Attribute);
            break;
        case SSAnimationEventer.EventType.Battle_Particle_ServantAttack:
            // All three slots feed one shared particle set, so each advantaged attribute among
            // them is played.
            PlayServantAttackParticle(_servantAttackAttributeParticles, _battleData.enemyAttribute, _battleData.servant1Attribute, _battleData.servant2Attribute, _battleData.servant3Attribute);
            break;
        case SSAnimationEventer.EventType.Battle_Particle_EnemyAttackBuff:
            PlayAttributeParticle(_enemyAttackAttributeParticles, _battleData.enemyAttribute);
            break;
        case SSAnimationEventer.EventType.Battle_Particle_ServantSkillType:
            PlaySkillTypeParticle(_battleData.servantSkillDisaplyType);
            break;

        case SSAnimationEventer.EventType.Battle_EnemyDamageDown_AlpahBlinkStart:
            // Turns on and plays the enemy's reduce-damage blink.
            PlayEnemyDamageDownAlphaBlink();
            break;
        case SSAnimationEventer.EventType.Battle_EnemyDamageDown_AlpahBlinkEnd:
            // Stops the blink smoothly, but only if no later dmg turn has a nonzero reduce.
            StopEnemyDamageDownAlphaBlink(true);
            break;

        case SSAnimationEventer.EventType.Battle_ChangeTeamServantTexture:
            // The row ids were already switched by NextTeam before Change started, so this redraws
            // the slots mid-clip.
            ChangeServantImage();
            break;
        case SSAnimationEventer.EventType.Battle_UserHPIncrease:
            // Both increase and decrease animate the user bar to currentUserHP. The direction
            // comes from the sign of the turn's hp delta applied in SetTurnData.
            ChangeUserHP();
            break;
        case SSAnimationEventer.EventType.Battle_UserHPDecrease:
            ChangeUserHP();
            break;
        case SSAnimationEventer.EventType.Battle_EnemyHPDecrease:
            // Animates the enemy bar to the running total that includes this turn's enhp.
            ChangeEnemyHP();
            break;
        case SSAnimationEventer.EventType.Battle_Particle_EnemyIdle:
            EnemyIdleParticleEnd();
            break;
        case SSAnimationEventer.EventType.Battle_PlayEffect_IntroEnemyType:
            // Plays a per-type intro sound. RaidBoss and unknown types play nothing.
            PlayEnemyTypeSoundEffect(_battleData.enemyType);
            break;
        case SSAnimationEventer.EventType.Battle_PlayEffect_AppearServant1:
        case SSAnimationEventer.EventType.Battle_PlayEffect_AppearServant2:
        case SSAnimationEventer.EventType.Battle_PlayEffect_AppearServant3:
        case SSAnimationEventer.EventType.Battle_PlayEffect_AppearServantFace1:
        case SSAnimationEventer.EventType.Battle_PlayEffect_AppearServantFace2:
        case SSAnimationEventer.EventType.Battle_PlayEffect_AppearServantFace3:
            // These appear sounds play only for slots that are shown in the current row.
            PlayAppearServantAndFaceSoundEffect(eventType);
            break;
            
        case SSAnimationEventer.EventType.Battle_PlayEffect_IntroCutOff:
        case SSAnimationEventer.EventType.Battle_PlayEffect_IntroEmblem:
        case SSAnimationEventer.EventType.Battle_PlayEffect_IntroEnemyOut:
        case SSAnimationEventer.EventType.Battle_PlayEffect_Damage:
        case SSAnimationEventer.EventType.Battle_PlayEffect_UserAttackBuff:
        case SSAnimationEventer.EventType.Battle_PlayEffect_UserAttack:
        case SSAnimationEventer.EventType.Battle_PlayEffect_EnemyAttack:
        case SSAnimationEventer.EventType.Battle_PlayEffect_Skill:
        case SSAnimationEventer.EventType.Battle_PlayEffect_SkillHealing:
        case SSAnimationEventer.EventType.Battle_PlayEffect_SkillDamageDown:
        case SSAnimationEventer.EventType.Battle_PlayEffect_UserDie:
        case SSAnimationEventer.EventType.Battle_PlayEffect_EnemyDie:
        case SSAnimationEventer.EventType.Battle_PlayEffect_Win:
        case SSAnimationEventer.EventType.Battle_PlayEffect_Lose:
        case SSAnimationEventer.EventType.Battle_PlayEffect_AppearEnemyFace:
            // Each event type in this group has an entry in SoundEffectName.
            PlaySoundEffect(SoundEffectName[eventType]);
            break;
        case SSAnimationEventer.EventType.Battle_PlayVoice_Skill:
            // Voice of the servant whose attack entry carries the skill, or id 0 when there is no
            // skill this turn.
            PlaySkillVoice();
            break;
        case SSAnimationEventer.EventType.Battle_PlayVoice_Lose:
            PlayLoseVoice();
            break;
        case SSAnimationEventer.EventType.Battle_PlayVoice_Win:
            PlayWinVoice();
            break;
        case SSAnimationEventer.EventType.Battle_PlayVoice_Attack:
            // Attack and shot voices are requested for all three current slot ids, with 0 for any
            // empty slot.
            PlayAttackVoice();
            break;
        case SSAnimationEventer.EventType.Battle_PlayVoice_Shot:
            PlayShotVoice();
            break;

        default:
            // Event types with no case here are logged as warnings and otherwise ignored.
            Debug.LogWarning(eventType);
            break;
        }
    }
    private void ShowHPBar()
    {
        // Reveals both bars. SetDefaulHP has already given them their values.
        _enemyHPBar.gameObject.SetActive(true);
        _userHPBar.gameObject.SetActive(true);
    }
    private void PlayIdleAnimation()
    {
        // Runs BattleData to the final turn, rotating the row on each atk turn it reaches. It also
        // chooses the result servant.
        _battleData.Skip();

        // The blink follows the reduce state of the last dmg turn. If it is off, the blink is
        // stopped without easing, provided no later dmg turn has a reduce.
        if (_battleData.isEnemyReduceState == true)
        {
            PlayEnemyDamageDownAlphaBlink();
        }
        else
        {
            StopEnemyDamageDownAlphaBlink(false);
        }

        // Clears skill and buff particles left from the interrupted clips before the slots are
        // redrawn for the final row.
        StopAllParticle();
        SetServant();

        // The bars snap to the totals before the final turn, so the final attack clip can then
        // animate them to the current totals.
        ChangePreviousEnemyHP();
        ChangePreviousUserHP();

        // The Idle clip's end leads through NextState to the final turn's attack.
        _currentState   = BattleState.Idle;
        PlayAnimation(_currentState);
    }

    private void PlayEnemyDamageAnimation(UIImageLabel imageLabel, int damage, int enemyAttribute)
    {
        PlayDamageAnimation(imageLabel, damage, false);
    }

    private void PlayEnemyDamageDownAnimation(UIImageLabel imageLabel, int damage)
    {
        // The value is -|reduce|, so it is 0 or below. For example, a reduce of 40 animates a
        // signed count from -32 to -40, while a reduce of 0 clears the label.
        if (damage >= 0)
        {
            imageLabel.text = string.Empty;
        }
        else
        {
            PlayDamageAnimation(imageLabel, damage, true);
        }
    }

    private void PlayEnemyDamageDownAlphaBlink()
    {
        // The object is activated before Play so the effector runs even if it was hidden.
        _enemyData.reduceDamageEffector.gameObject.SetActive(true);
        _enemyData.reduceDamageEffector.Play();
    }

    private void StopEnemyDamageDownAlphaBlink(bool isSmooth)
    {
        // Keeps the blink running while an upcoming dmg turn still reduces damage. When the next
        // dmg turn has reduce 0, or none remain, the blink stops.
        if (_battleData.isLastReduceDamageTurn == false)
        {
            return;
        }
        _enemyData.reduceDamageEffector.Stop(isSmooth);
    }

    private void PlayServantDamageAnimation(UIImageLabel imageLabel, int damage, int enemyAttribute, int servantAttribute)
    {
        // Zero or negative damage returns before touching color, scale or text.
        if (damage <= 0)
        {
            return;
        }

        // The relation comes from the data table for this servant attribute against the enemy
        // attribute.
        double relation = DatatableManager.GetServantAttributeRelation(servantAttribute, enemyAttribute);
        if (relation < 1)    // 상성에 불리할 때
        {
            imageLabel.fontColor                = weakenAttributeColor;
            // Gray at 0.65 scale on both axes.
            imageLabel.transform.localScale     = new Vector3(weakenAttributeScale, weakenAttributeScale, 1f);
        }
        else
        {
            // The attribute int indexes attributeColors directly, and the scale is reset in case
            // an earlier weakened turn shrank the label.
            imageLabel.fontColor                = attributeColors[servantAttribute];
            imageLabel.transform.localScale     = Vector3.one;
        }

        PlayDamageAnimation(imageLabel, damage, false);
    }

    private void PlayServantSkillAttackUpDamageAnimation(UIImageLabel imageLabel, int damage)
    {
        if (damage <= 0)
        {
            imageLabel.text = string.Empty;
        }
        else
        {
            // The format "+#;-#" uses its first section for positive numbers, so 30 becomes "+30".
            // Zero and negatives never reach this line.
            imageLabel.text = damage.ToString("+#;-#");
        }
    }

    private void PlayServantSkillHealAnimation(UIImageLabel imageLabel, int heal)
    {
        if (heal <= 0)
        {
            imageLabel.text = string.Empty;
        }
        else
        {
            // Heals are shown as a signed count-up from 80 percent of the amount.
            PlayDamageAnimation(imageLabel, heal, true);
        }
    }
        
    private void PlayDamageAnimation(UIImageLabel imageLabel, int damage, bool isUseSign)
    {
        // Zero clears the label instead of animating from 0 to 0.
        if (damage == 0)
        {
            imageLabel.text = string.Empty;
        }
        else if (isUseSign == true)
        {
            // For example, 125 counts from 100 to 125; 0.3 is the first argument passed to the
            // label's animation.
            imageLabel.ChangeNumberWithSignAnimation(0.3f, GetInitDamage(damage), damage);
        }
        else
        {
            imageLabel.ChangeNumberAnimation(0.3f, GetInitDamage(damage), damage);
        }
    }

    private void PlayEnemyTypePariticle(EnemyTypeParticle enemyTypeParticle, int enemyType)
    {
        // Deactivating and then reactivating restarts the particle even if it is already active.
        enemyTypeParticle.GetParticle(enemyType).SetActive(false);
        enemyTypeParticle.GetParticle(enemyType).SetActive(true);
    }

    private void PlayServantAttackParticle(AttributeParticle attributeParticle, int enemyAttribute, params int[] servantAttributes)
    {
        // The relation is recomputed for each slot; slots are not combined.
        double relation = 0;

        for (int attributeIndex = 0; attributeIndex < servantAttributes.Length; attributeIndex++)
        {
            // -1 is the attribute SetTeamData gives an empty slot.
            if (servantAttributes[attributeIndex] < 0)
            {
                continue;
            }

            relation = DatatableManager.GetServantAttributeRelation(servantAttributes[attributeIndex], enemyAttribute);
            // Only a relation above 1 plays the buff. Equal and weaker relations show nothing.
            if (relation > 1)
            {
                PlayAttributeParticle(attributeParticle, servantAttributes[attributeIndex]);
            }
        }
    }

    private void PlayAttributeParticle(AttributeParticle attributeParticle, int attribute)
    {
        // AttributeParticle.PlayParticle maps unknown attributes to the None particle.
        attributeParticle.PlayParticle(attribute);
    }

    private void PlaySkillTypeParticle(int type)
    {
        // servantSkillDisaplyType returns 0 when the turn has no skill, so nothing plays.
        if (type == 0)
        {
            return;
        }

        switch (type)
        {
        // Each case restarts its particle by toggling it off and on.
        case (int)ServantSkillType.AttackUP:
            _servantSkill.attackUpParticle.SetActive(false);
            _servantSkill.attackUpParticle.SetActive(true);
            break;
        case (int)ServantSkillType.Heal:
            _servantSkill.healParticle.SetActive(false);
            _servantSkill.healParticle.SetActive(true);
            break;
        case (int)ServantSkillType.ReduceDamage:
            _servantSkill.reduceDamageParticle.SetActive(false);
            _servantSkill.reduceDamageParticle.SetActive(true);
            break;
        }
    }

    private void StopAllParticle()
    {
        // Clears the skill particles and every attribute particle set except the enemy idle one.
        _servantSkill.StopParticle();
        _enemyAttackAttributeParticles.StopAllParticle();
        _servantAttackAttributeParticles.StopAllParticle();
        _servant1FaceAttributeParticles.StopAllParticle();
        _servant2FaceAttributeParticles.StopAllParticle();
        _servant3FaceAttributeParticles.StopAllParticle();
    }
       
    private void ChangeServantImage()
    {
        // Reloads the slots from BattleData's current row ids.
        SetServant();
    }

    private void EnemyIdleParticleEnd()
    {
        _enemyIdleParticles.StopAllParticle();
    }

    private void ChangePreviousEnemyHP()
    {
        // The false flag places the bar without animation. The value is the enemy total from
        // before the current turn.
        _enemyHPBar.SetHP(_battleData.previouslyEnemyHP, false);
    }

    private void ChangePreviousUserHP()
    {
        _userHPBar.SetHP(_battleData.previouslyUserHP, false);
    }

    private void ChangeEnemyHP()
    {
        // The true flag animates the change to the enemy total after the current turn.
        _enemyHPBar.SetHP(_battleData.currentEnemyHP, true);
    }

    private void ChangeUserHP()
    {
        _userHPBar.SetHP(_battleData.currentUserHP, true);
    }

    private void PlayEnemyTypeSoundEffect(int enemyType)
    {
        switch (enemyType)
        {
        case (int)EnemyType.Irregular:
            PlaySoundEffect(SoundEffect.BATTLE_INTRO_ENEMY_TYPE_IRREGULAR);
            break;
        case (int)EnemyType.Boss:
            PlaySoundEffect(SoundEffect.BATTLE_INTRO_ENEMY_TYPE_BOSS);
            break;
        case (int)EnemyType.Exceptional:
            PlaySoundEffect(SoundEffect.BATTLE_INTRO_ENEMY_TYPE_EXCEPTIONAL);
            break;
        case (int)EnemyType.Intruder:
            PlaySoundEffect(SoundEffect.BATTLE_INTRO_ENEMY_TYPE_INTRUDER);
            break;
        }
    }

    private void PlayAppearServantAndFaceSoundEffect(SSAnimationEventer.EventType eventType)
    {
        switch (eventType)
        {
        case SSAnimationEventer.EventType.Battle_PlayEffect_AppearServant1:
        case SSAnimationEventer.EventType.Battle_PlayEffect_AppearServantFace1:
            if (_battleData.isShowServant1 == true)
            {
                PlaySoundEffect(SoundEffectName[eventType]);
            }
            break;

        case SSAnimationEventer.EventType.Battle_PlayEffect_AppearServant2:
        case SSAnimationEventer.EventType.Battle_PlayEffect_AppearServantFace2:
            if (_battleData.isShowServant2 == true)
            {
                PlaySoundEffect(SoundEffectName[eventType]);
            }
            break;

        case SSAnimationEventer.EventType.Battle_PlayEffect_AppearServant3:
        case SSAnimationEventer.EventType.Battle_PlayEffect_AppearServantFace3:
            if (_battleData.isShowServant3 == true)
            {
                PlaySoundEffect(SoundEffectName[eventType]);
            }
            break;
        }
    }

    private void PlaySoundEffect(SoundEffect soundEffect)
    {
        // Every battle sound goes through this call with the same two flags.
        SoundManager.Inst.PlayEffect(soundEffect, false, true);
    }

    private void PlaySkillVoice()
    {
        VoiceManager.Inst.PlayVoiceByID(_battleData.idSkillServant, VoiceType.Skill);
    }

    private void PlayLoseVoice()
    {
        // resultIDServant is 0 when no shown servant had a voice of the matching type.
        VoiceManager.Inst.PlayVoiceByID(_battleData.resultIDServant, VoiceType.Lose);
    }

    private void PlayWinVoice()
    {
        VoiceManager.Inst.PlayVoiceByID(_battleData.resultIDServant, VoiceType.Win);
    }

    private void PlayAttackVoice()
    {
        // Passes the three ids of the current row in slot order.
        VoiceManager.Inst.PlayVoiceByID(new int[]
        {
            _battleData.idServant1,
            _battleData.idServant2,
            _battleData.idServant3
        }, VoiceType.Attack);
    }

    private void PlayShotVoice()
    {
        VoiceManager.Inst.PlayVoiceByID(new int[]
        {
            _battleData.idServant1,
            _battleData.idServant2,
            _battleData.idServant3
        }, VoiceType.Shot);
    }

    /// <summary>
    /// 전투에 대한 데이터 클래스
    /// </summary>
    private class BattleData
    {
        /// <summary>
        /// HP bookkeeping. Maximum and start values come from the rst turn, current values
        /// accumulate each kept turn's deltas, and the previously values hold the totals from
        /// before the latest turn.
        /// </summary>
        private int                             _maxEnemyHP;
        private int                             _maxUserHP;
        private int                             _battleStartEnemyHP;
        private int                             _currentEnemyHP;
        private int                             _currentUserHP;
        private int                             _previouslyEnemyHP;
        private int                             _previouslyUserHP;
        
        /// <summary>
        /// Source of the enemy id, type, attribute and maximum HP.
        /// </summary>
        private LSHandler.FeedBattle            _feedBattle;
        private int                             _idEnemyServant;
        private int                             _enemyType;
        private int                             _enemyAttribute;

        /// <summary>
        /// Set on each dmg turn from reduce &gt; 0. atk turns leave the last value in place.
        /// </summary>
        private bool                            _currentEnemyReduceState    = false;

        /// <summary>
        /// Flat list of ids read in rows of three, so row r uses indexes 3r, 3r+1 and 3r+2.
        /// </summary>
        private int[]                           _idServants;
        /// <summary>
        /// Number of rows, derived from the last nonzero id, and the row in use, which NextTeam
        /// rotates.
        /// </summary>
        private int                             _maxRow;
        private int                             _currentRow;
                
        /// <summary>
        /// Per-slot show flags, ids and attributes for the current row. SetTeamData rewrites them,
        /// with id 0 and attribute -1 for empty slots.
        /// </summary>
        private bool                            _isShowServant1;
        private bool                            _isShowServant2;
        private bool                            _isShowServant3;
        private int                             _currentIDServant1;
        private int                             _currentIDServant2;
        private int                             _currentIDServant3;
        private int                             _currentServant1Attribute;
        private int                             _currentServant2Attribute;
        private int                             _currentServant3Attribute;

        /// <summary>
        /// Per-slot damage for the most recent atk turn, computed as atk + skl. dmg turns leave
        /// these values unchanged.
        /// </summary>
        private int                             _currentServant1Damage;
        private int                             _currentServant2Damage;
        private int                             _currentServant3Damage;

        /// <summary>
        /// Slot index of the first attack entry with a nonzero sid in the current turn, or -1 if
        /// there is none.
        /// </summary>
        private int                             _currentServantSkillIndex;
        /// <summary>
        /// Chosen by SetResultData, where 0 means no result voice.
        /// </summary>
        private int                             _currentResultIDServant;
        /// <summary>
        /// Only atk and dmg turns are kept. currentTurn indexes this list, so the constructor needs
        /// at least one of them.
        /// </summary>
        private List<LSHandler.Turn>               _turns                      = new List<LSHandler.Turn>();
        /// <summary>
        /// Index into _turns. It only grows, through NextTurn.
        /// </summary>
        private int                             _currentTurn;

        public int                              maxEnemyHP                      { get { return _maxEnemyHP; } }
        public int                              maxUserHP                       { get { return _maxUserHP; } }
        public int                              battleStartEnemyHP              { get { return _battleStartEnemyHP; } }
        public int                              currentEnemyHP                  { get { return _currentEnemyHP; } }
        public int                              currentUserHP                   { get { return _currentUserHP; } }
        
        public int                              previouslyEnemyHP               { get { return _previouslyEnemyHP; } }
        public int                              previouslyUserHP                { get { return _previouslyUserHP; } }

        /// <summary>
        /// enhp and hp are signed per-turn deltas, which SetTurnData adds to the running totals.
        /// </summary>
        public int                              deltaEnemyHP                    { get { return currentTurn.enhp; } }
        public int                              deltaUserHP                     { get { return currentTurn.hp; } }
        
        public int                              idEnemyServant                  { get { return _idEnemyServant; } }
        public int                              enemyType                       { get { return _enemyType; } }
        public int                              enemyAttribute                  { get { return _enemyAttribute; } }

        public bool                             isEnemyReduceState              { get { return _currentEnemyReduceState; } }

        public bool                             isShowServant1                  { get { return _isShowServant1; } }
        public bool                             isShowServant2                  { get { return _isShowServant2; } }
        public bool                             isShowServant3                  { get { return _isShowServant3; } }
        public int                              idServant1                      { get { return _currentIDServant1; } }
        public int                              idServant2                      { get { return _currentIDServant2; } }
        public int                              idServant3                      { get { return _currentIDServant3; } }
        public int                              servant1Attribute               { get { return _currentServant1Attribute; } }
        public int                              servant2Attribute               { get { return _currentServant2Attribute; } }
        public int                              servant3Attribute               { get { return _currentServant3Attribute; } }

        public LSHandler.Turn                      currentTurn                     { get { return _turns[_currentTurn]; } }

        /// <summary>
        /// Always zero or positive. It is the size of the hit shown for an enemy attack.
        /// </summary>
        public int                              enemyDamage                     { get { return Mathf.Abs(currentTurn.hp); } }
        /// <summary>
        /// Always zero or negative, so a reduction always displays with a minus sign.
        /// </summary>
        public int                              enemyReduceDamage               { get { return -Mathf.Abs(currentTurn.reduce); } }
        public int                              servant1Damage                  { get { return _currentServant1Damage; } }
        public int                              servant2Damage                  { get { return _currentServant2Damage; } }
        public int                              servant3Damage                  { get { return _currentServant3Damage; } }
        /// <summary>
        /// Nonzero only for the slot whose index equals the skill index, and only for AttackUP. For
        /// example, a skill at index 1 with skl 30 gives servant2AttackUpDamage 30 and 0 for the
        /// others.
        /// </summary>
        public int                              servant1AttackUpDamage          { get { return servantSkillIndex == 0 && servantSkillDisaplyType == (int)ServantSkillType.AttackUP ? servantSkillValue : 0; } }
        public int                              servant2AttackUpDamage          { get { return servantSkillIndex == 1 && servantSkillDisaplyType == (int)ServantSkillType.AttackUP ? servantSkillValue : 0; } }
        public int                              servant3AttackUpDamage          { get { return servantSkillIndex == 2 && servantSkillDisaplyType == (int)ServantSkillType.AttackUP ? servantSkillValue : 0; } }
        /// <summary>
        /// Absolute value of the current turn's enhp, shown as the summed servant damage.
        /// </summary>
        public int                              servantSumDamage                { get { return Mathf.Abs(currentTurn.enhp); } }

        public bool                             isServantSkill                  { get { return _currentServantSkillIndex != -1; } }
        public int                              servantSkillIndex               { get { return _currentServantSkillIndex; } }
        public int                              idSkillServant
        {
            get
            {
                // Returns 0 without a skill, and also for an index outside 0 to 2, which
                // SetTurnData never sets.
                if (isServantSkill == false)
                {
                    return 0;
                }

                switch (servantSkillIndex)
                {
                case 0:
                    return idServant1;
                case 1:
                    return idServant2;
                case 2:
                    return idServant3;
                default:
                    return 0;
                }
            }
        }
        public int                              servantSkillID
        {
            get
            {
                if (isServantSkill == false)
                {
                    return 0;
                }
                else
                {
                    // The index was only set when atks contained it, so this access is within
                    // range.
                    return currentTurn.atks[servantSkillIndex].sid;
                }
            }
        }
        public int                              servantSkillDisaplyType         
        { 
            get
            {
                // 0 when there is no skill. Otherwise the display type comes from the skill table
                // by sid.
                return isServantSkill == true ? DatatableManager.GetServantSkillEffectDisplayTypeSID(servantSkillID) : 0;
            }
        }
        public int                              servantSkillValue
        {
            get
            {
                if (isServantSkill == false)
                {
                    return 0;
                }
                // AttackUP reads the entry's skl and Heal reads the entry's hp. ReduceDamage and
                // other types give 0.
                switch (servantSkillDisaplyType)
                {
                case (int)ServantSkillType.AttackUP:
                    return currentTurn.atks[servantSkillIndex].skl;
                case (int)ServantSkillType.Heal:
                    return currentTurn.atks[servantSkillIndex].hp;
                default:
                    return 0;
                }
            }
        }
        public bool                             isLastReduceDamageTurn
        {
            get
            {
                // Scans forward for the next dmg turn only and answers from its reduce value. When
                // no dmg turn remains, the answer is true.
                for (int turnIndex = _currentTurn + 1; turnIndex < _turns.Count; turnIndex++)
                {
                    if (_turns[turnIndex].type == TurnEnemyType)
                    {
                        return _turns[turnIndex].reduce == 0;
                    }
                }
                return true;
            }
        }
        public bool                             isWin
        {
            get
            {
                // True when the last kept turn is an atk turn, that is, when the user side lands
                // the final blow.
                return _turns[_turns.Count - 1].type == TurnUserType;
            }
        }
        public bool                             isResultVoice                   { get { return _currentResultIDServant != 0; } }
        public int                              resultIDServant                 { get { return _currentResultIDServant; } }
        /// <summary>
        /// True when no turn follows the current one.
        /// </summary>
        public bool                             isLastTurn                      { get { return _turns.ContainsIndex(_currentTurn + 1) == false; } }

        public BattleData(LSHandler.FeedBattle feedBattle, int[] idServants, List<LSHandler.Turn> turns)
        {
            // Turn data must be built before team data, because SetTeamData reads
            // currentTurn.atks.
            _feedBattle                         = feedBattle;
            _idEnemyServant                     = _feedBattle.idEnemyServant;
            _enemyType                          = _feedBattle.enemyType;
            _enemyAttribute                     = _feedBattle.enemyAttribute;

            _idServants                         = idServants;
            MakeTurnData(turns);
            // Applies the first kept turn's deltas and skill immediately, so the current totals
            // already include turn 0.
            SetTurnData();
            MakeTeamData(idServants);
            SetTeamData();
        }

        public bool NextTeam()
        {
            // A single row never changes, and false tells NextStateToEnemyAttack to skip the
            // Change clip.
            if (_maxRow == 1)
            {
                return false;
            }
            // Rows wrap around; with three rows the order is 0, 1, 2, 0.
            _currentRow++;
            if (_currentRow >= _maxRow)
            {
                _currentRow = 0;
            }
            // Reloads slot ids and show flags using the current turn's atks count.
            SetTeamData();

            return true;
        }
        public bool NextTurn()
        {
            // At the final turn this leaves the index unchanged, fills the result data and returns
            // false. A repeated call repeats that.
            if (_turns.ContainsIndex(_currentTurn + 1) == false)
            {
                SetResultData();
                return false;
            }
            _currentTurn++;
            // Applies the new turn's HP deltas, damage numbers, reduce state and skill index.
            SetTurnData();

            return true;
        }
        public void Skip()
        {
            // Stops on the final turn with result data set. Each atk turn reached on the way
            // rotates the row once.
            while (NextTurn() == true)
            {
                if (currentTurn.type == TurnUserType)
                {
                    NextTeam();
                }
            }
        }


        private void MakeTeamData(int[] idServants)
        {
            // _maxRow becomes the row of the last nonzero id. For example, {5,0,0,7,0,0} has its
            // last nonzero id at index 3, giving 3 / 3 + 1 = 2 rows.
            _currentRow = 0;
            for (int idServantIndex = 0; idServantIndex < idServants.Length; idServantIndex++)
            {
                if (idServants[idServantIndex] != 0)
                {
                    _maxRow = idServantIndex / 3 + 1;
                }
            }
        }

        private void SetTeamData()
        {
            // Reset first, so a slot without an attack entry or id ends up with id 0 and attribute
            // -1.
            _currentIDServant1 = _currentIDServant2 = _currentIDServant3 = 0;
            _currentServant1Attribute = _currentServant2Attribute = _currentServant3Attribute = -1;
            // Visibility follows the current turn's attack entries. A turn with two entries shows
            // slots 1 and 2 and hides slot 3.
            _isShowServant1 = currentTurn.atks.ContainsIndex(0);
            _isShowServant2 = currentTurn.atks.ContainsIndex(1);
            _isShowServant3 = currentTurn.atks.ContainsIndex(2);
            
            // The index check covers a final row with fewer than three ids.
            if (_isShowServant1 == true && _idServants.ContainsIndex(_currentRow * 3))
            {
                _currentIDServant1 = _idServants[_currentRow * 3];
            }
            if (_isShowServant2 == true && _idServants.ContainsIndex(_currentRow * 3 + 1))
            {
                _currentIDServant2 = _idServants[_currentRow * 3 + 1];
            }
            if (_isShowServant3 == true && _idServants.ContainsIndex(_currentRow * 3 + 2))
            {
                _currentIDServant3 = _idServants[_currentRow * 3 + 2];
            }

            // Attributes are looked up only for real ids, so -1 keeps marking empty slots.
            if (_currentIDServant1 != 0)
            {
                _currentServant1Attribute = DatatableManager.GetServantAttributeByID(_currentIDServant1);
            }
            if (_currentIDServant2 != 0)
            {
                _currentServant2Attribute = DatatableManager.GetServantAttributeByID(_currentIDServant2);
            }
            if (_currentIDServant3 != 0)
            {
                _currentServant3Attribute = DatatableManager.GetServantAttributeByID(_currentIDServant3);
            }
        }

        private void MakeTurnData(List<LSHandler.Turn> turns)
        {
            // Resets the index and list so the kept turns start at 0.
            _currentTurn = 0;
            _turns.Clear();
            for (int turnIndex = 0; turnIndex < turns.Count; turnIndex++)
            {
                switch (turns[turnIndex].type)
                {
                case TurnResetType:
                    // An rst turn sets the maximum and start values. With several rst turns the
                    // last one wins, and with none the fields keep their defaults.
                    _maxEnemyHP = _feedBattle.enemyMaxHP;
                    _battleStartEnemyHP = _currentEnemyHP = turns[turnIndex].enhp;
                    _maxUserHP = _currentUserHP = turns[turnIndex].hp;
                    break;
                case TurnUserType:
                case TurnEnemyType:
                    // Other types are dropped along with rst.
                    _turns.Add(turns[turnIndex]);
                    break;
                }
            }
        }

        private void SetTurnData()
        {
            // For example, with an enemy total of 1000 and an enhp of -250, previously becomes
            // 1000 and current becomes 750.
            _previouslyEnemyHP = _currentEnemyHP;
            _currentEnemyHP += deltaEnemyHP;
            _previouslyUserHP = _currentUserHP;
            _currentUserHP += deltaUserHP;
            switch (currentTurn.type)
            {
            case TurnUserType:
                // A slot's damage includes its skill bonus. For example, atk 100 with skl 30 shows
                // 130.
                _currentServant1Damage = currentTurn.atks.ContainsIndex(0) ? currentTurn.atks[0].atk + currentTurn.atks[0].skl : 0;
                _currentServant2Damage = currentTurn.atks.ContainsIndex(1) ? currentTurn.atks[1].atk + currentTurn.atks[1].skl : 0;
                _currentServant3Damage = currentTurn.atks.ContainsIndex(2) ? currentTurn.atks[2].atk + currentTurn.atks[2].skl : 0;
                break;
            case TurnEnemyType:
                _currentEnemyReduceState = currentTurn.reduce > 0;
                break;
            }

            // Reset each turn. Slots are then checked in the order 0, 1, 2, and the first nonzero
            // sid wins.
            _currentServantSkillIndex = -1;

            if (SetSkillID(0) == true)
            {
                return;
            }

            if (SetSkillID(1) == true)
            {
                return;
            }

            if (SetSkillID(2) == true)
            {
                return;
            }
        }

        private bool SetSkillID(int index)
        {
            // A missing entry counts as sid 0.
            var sid = currentTurn.atks.ContainsIndex(index) ? currentTurn.atks[index].sid : 0;
            if (sid != 0)
            {
                _currentServantSkillIndex = index;
                return true;
            }
            return false;
        }

        private void SetResultData()
        {
            // Cleared first, so a run with no candidates leaves 0 and makes isResultVoice false.
            _currentResultIDServant = 0;

            var candidate = new List<int>();
            VoiceType voiceType = VoiceType.Win;
            // The final turn's type picks Win for atk and Lose for dmg.
            switch (currentTurn.type)
            {
            case TurnUserType:
                voiceType = VoiceType.Win;
                break;
            case TurnEnemyType:
                voiceType = VoiceType.Lose;
                break;
            }
            // Only shown servants with a recorded voice of that type are candidates.
            if (isShowServant1 == true && DatatableManager.GetIsServantVoiceByID(idServant1, voiceType) == true)
            {
                candidate.Add(idServant1);
            }
            if (isShowServant2 == true && DatatableManager.GetIsServantVoiceByID(idServant2, voiceType) == true)
            {
                candidate.Add(idServant2);
            }
            if (isShowServant3 == true && DatatableManager.GetIsServantVoiceByID(idServant3, voiceType) == true)
            {
                candidate.Add(idServant3);
            }

            if (candidate.Count > 0)
            {
                // The integer Random.Range excludes its upper bound, so any candidate index from 0
                // to Count - 1 can be drawn.
                _currentResultIDServant = candidate[UnityEngine.Random.Range(0, candidate.Count)];
            }
        }   
    }

    /// <summary>
    /// 현재 배틀 애니메이션 단계
    /// </summary>
    private enum BattleState
    {
        /// <summary>
        /// Steps of the playback state machine. NextState maps each step to the next and
        /// PlayAnimation maps it to a clip; only the names are compared, never the numbers.
        /// </summary>
        None = 0,
        Idle,
        Intro,
        Appear,
        Change,
        UserAttack,
        EnemyAttack,
        UserDie,
        EnemyDie,
        Win,
        Lose,
        End,
        Skip
    }
    /// <summary>
    /// ClipType와 스트링 데이터 직렬화
    /// </summary>
    private enum ClipType
    {
        /// <summary>
        /// Keys for ClipName, one per clip the animators know.
        /// </summary>
        Idle = 0,
        Intro,
        Appear,
        Change,
        EnemyAttack,
        UserAttack,
        Skill,
        Skill_ReduceDamage,
        Skill_Heal,
        EnemyDie,
        UserDie,
        WinWithVoice,
        LoseWithVoice,
        WinWithOutVoice,
        LoseWithOutVoice,
        Skip
    }
    /// <summary>
    /// 적 정보를 저장하는 구조체
    /// </summary>
    [Serializable]
    private struct EnemyData
    {
        /// <summary>
        /// Filled in the inspector through the Serializable attribute. SetEnemyData writes its
        /// labels and images, and the effector drives the reduce blink.
        /// </summary>
        public UILabel              nameLabel;
        public UIImageView          faceImageView;
        public UIImageView          battleImageView;
        public UIImageView          colorMaskBattleImageView;
        public UIImageView          darkBattleImageView;
        public AnimationEffector    reduceDamageEffector;
        public UIImageView          enemyTypeImageView;
        public UIImageView          enemyHPBarAttributeImageView;
    }
    /// <summary>
    /// Views for the servant shown on the result screen, written by OnSetResultServant.
    /// </summary>
    [Serializable]
    private struct ResultServantData
    {
        public UIImageView          battleImageView;
        public UILabel              titleLabel;
        public UILabel              captionLabel;
    }
    [Serializable]
    private struct EnemyTypeParticle
    {
        /// <summary>
        /// One particle object per enemy type, picked by GetParticle.
        /// </summary>
        public GameObject   irregular;
        public GameObject   boss;
        public GameObject   exceptional;
        public GameObject   intruder;
        public GameObject   raidBoss;

        /// <summary>
        /// Unknown type values fall back to the irregular particle.
        /// </summary>
        public GameObject GetParticle(int type)
        {
            switch(type)
            {
            case (int)EnemyType.Irregular:
                return irregular;
            case (int)EnemyType.Boss:
                return boss;
            case (int)EnemyType.Exceptional:
                return exceptional;
            case (int)EnemyType.Intruder:
                return intruder;
            case (int)EnemyType.RaidBoss:
                return raidBoss;
            default:
                return irregular;
            }
        }
    }
    [Serializable]
    private struct AttributeParticle
    {
        /// <summary>
        /// One particle object per attribute. PlayParticle picks one, and StopAllParticle
        /// deactivates all six.
        /// </summary>
        public GameObject attributeNone;
        public GameObject attributeFrozen;
        public GameObject attributeFlame;
        public GameObject attributeElectric;
        public GameObject attributeDarkness;
        public GameObject attributeHoly;

        public void PlayParticle(int attribute)
        {   
            // Deactivating and then reactivating restarts the chosen particle.
            GameObject particle = GetParticle(attribute);
            particle.SetActive(false);
            particle.SetActive(true);
        }

        public void StopAllParticle()
        {
            attributeNone.SetActive(false);
            attributeFrozen.SetActive(false);
            attributeFlame.SetActive(false);
            attributeElectric.SetActive(false);
            attributeDarkness.SetActive(false);
            attributeHoly.SetActive(false);
        }

        /// <summary>
        /// Unknown attribute values fall back to the None particle.
        /// </summary>
        private GameObject GetParticle(int attribute)
        {
            switch(attribute)
            {
            case (int)ServantAttributeType.None:
                return attributeNone;
            case (int)ServantAttributeType.Frozen:
                return attributeFrozen;
            case (int)ServantAttributeType.Flame:
                return attributeFlame;
            case (int)ServantAttributeType.Electric:
                return attributeElectric;
            case (int)ServantAttributeType.Darkness:
                return attributeDarkness;
            case (int)ServantAttributeType.Holy:
                return attributeHoly;
            default:
                return attributeNone;
            }
        }
    }
    [Serializable]
    private struct ServantSkill
    {
        /// <summary>
        /// Skill panel views plus one particle per skill type. StopParticle deactivates all three
        /// particles.
        /// </summary>
        public UIImageView  battleImageView;
        public UIImageView  skillTypeImageView;
        public UILabel      skillNameLabel;
        public UILabel      skillCastScriptLabel;
        public UIImageLabel healImageLabel;

        public GameObject   attackUpParticle;
        public GameObject   healParticle;
        public GameObject   reduceDamageParticle;

        public void StopParticle()
        {
            attackUpParticle.SetActive(false);
            healParticle.SetActive(false);
            reduceDamageParticle.SetActive(false);
        }
    }
    /// <summary>
    /// 서번트 Battle 이미지에 대한 정보를 저장한 구조체
    /// </summary>
    [Serializable]
    private struct ServantBattle
    {
        /// <summary>
        /// Battle-image objects for the three slots, toggled by SetOneServant.
        /// </summary>
        public GameObject   servant1BattleObject;
        public GameObject   servant2BattleObject;
        public GameObject   servant3BattleObject;
    }
    /// <summary>
    /// 서번트 데미지 이미지 라벨에 대한 정보를 저장한 구조체
    /// </summary>
    [Serializable]
    private struct ServantDamageImageLabel
    {
        /// <summary>
        /// Labels for enemy damage and reduction, per-slot damage and bonuses, and the summed
        /// servant damage.
        /// </summary>
        public UIImageLabel enemyDamageImageLabel;
        public UIImageLabel enemyReduceImageLabel;
        public UIImageLabel servant1DamageImageLabel;
        public UIImageLabel servant2DamageImageLabel;
        public UIImageLabel servant3DamageImageLabel;
        public UIImageLabel servant1DamageUpImageLabel;
        public UIImageLabel servant2DamageUpImageLabel;
        public UIImageLabel servant3DamageUpImageLabel;
        public UIImageLabel servantSumDamageImageLabel;
    }
    /// <summary>
    /// 서번트 정보를 저장하는 구조체
    /// </summary>
    [Serializable]
    private struct ServantData
    {
        /// <summary>
        /// Name label and image views for one servant slot, written by SetServantData.
        /// </summary>
        public UILabel      nameLabel;
        public UIImageView  faceImageView;
        public UIImageView  battleImageView;
        public UIImageView  colorMaskBattleImageView;
    }
    /// <summary>
    /// 서번트 Face 이미지에 대한 정보를 저장한 구조체
    /// </summary>
    [Serializable]
    private struct ServantFace
    {
        /// <summary>
        /// Face objects for the three slots, toggled by SetOneServant.
        /// </summary>
        public GameObject   servant1FaceObject;
        public GameObject   servant2FaceObject;
        public GameObject   servant3FaceObject;
    }
}
