/*
 * Runs one card on the PVP battlefield. The card keeps its current HP, attack gauge and
 * special-skill SP, advances them each tick, and updates the sliders, the skill button and the
 * battle logic when they change. Init links the card to its actor, pivot and skill button and
 * wires the change callbacks before setting the starting values, so the UI receives those values.
 * A full gauge pushes a normal attack to BattlePVPLogic, and full SP pushes the special skill or
 * offers it to the player. A static list holds the cards currently taken from the pool for the
 * live-card searches, and the coroutine methods play the tweened moves for attacks, hits, heals,
 * evasion, death and the name label.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PVPCardForBattle : PVPCard2D
{
    #region Member
    bool m_bEnemy = false;
    int m_PosIndex;
    private int m_ShowTween;

    #region CardProp
    /// <summary>
    /// These start values sit outside any valid range, so on a new instance the first assignment in
    /// Init counts as a change and fires the callbacks.
    /// </summary>
    int m_CurrentHP = -int.MaxValue;
    float m_CurrentElapseTime = float.MaxValue;
    float m_CurrentSP = float.MinValue;
    #endregion

    #endregion

    #region Component
    [SerializeField]
    SliderCanvas m_SliderCanvas = null;
    [SerializeField]
    STText m_NameText = null;
    public SliderCanvas SliderCanvas { get { return m_SliderCanvas; } }
    #endregion


    PvpSpecialSkillButton m_SkillButton = null;
    #region Assist Members - Recover for Close Skill Move
    /// <summary>
    /// Holds the local position under the pivot, captured in Init; Hide, Show and MoveBack all
    /// measure from it.
    /// </summary>
    Vector3 m_SaveLocalPos = Vector3.zero;

    #endregion

    #region Events

    #region UI Callbacks
    public Action<float> OnChangeElapsTime = null;
    Del.Float3_Old_New_Max OnChangeSP = null;
    public Action<int, int> OnChangeHP = null;

    #endregion
    #endregion
    #region Property

    public int CurrentHP
    {
        get { return m_CurrentHP; }
        set
        {
            // The value is clamped to 0..actor HP before it is compared. For example, with HP 100
            // and 30 left, a hit of 50 stores 0 and reports (30, 0). Because it reads m_Actor,
            // this is only valid after Init.
            value = Mathf.Clamp(value, 0, m_Actor.HP);
            if( value != m_CurrentHP && OnChangeHP != null)
                OnChangeHP(m_CurrentHP, value);
            m_CurrentHP = value;
        }
    }
    public float CurrentSP
    {
        get {
            if (m_Actor.SpecialSkill != null)
                return m_CurrentSP;
            return 0;
        }
        set
        {
            if (m_Actor.SpecialSkill != null)
            {
                // Once SP already sits at RequiredSP, further adds clamp to the same value. They
                // count as no change and so do not fire OnSPFull again.
                value = Mathf.Clamp(value, 0, m_Actor.SpecialSkill.SkillTBL.RequiredSP);
                float tmpVal = m_CurrentSP;
                m_CurrentSP = value;
                if (tmpVal != m_CurrentSP)
                {
                    if (OnChangeSP != null)
                        OnChangeSP(tmpVal, m_CurrentSP, m_Actor.SpecialSkill.SkillTBL.RequiredSP);
                    if (IsSPFull)
                        OnSPFull();
                }
            }
            else
                m_CurrentSP = 0;
        }
    }
    public int MaxSP
    {
        get
        {
            if (m_Actor.SpecialSkill != null)
                return m_Actor.SpecialSkill.SkillTBL.RequiredSP;
            return 0;
        }
    }

    public bool IsSPFull { get { if (m_Actor.SpecialSkill != null) return m_CurrentSP >= m_Actor.SpecialSkill.SkillTBL.RequiredSP; return false; } }
    public float CurrentElapseTime
    {
        get { return m_CurrentElapseTime; }
        set
        {
            // The raw value is stored. Only the copy sent to the callback is floored at 0, and the
            // full check reads the stored value.
            float tmpVal = m_CurrentElapseTime;
            m_CurrentElapseTime = value;

            if (value != tmpVal)
            {
                // Updates.
                value = Mathf.Max(value, 0f);
                if (OnChangeElapsTime != null)
                {
                    OnChangeElapsTime(value);
                }

                if (IsTimeFull)
                    OnTimeFull();
            }
        }
    }
    public bool IsTimeFull
    {
        get
        {
            // Atk_Spd_Max is one shared gauge length for every card, so an actor with a higher
            // Atk_Spd only fills it sooner.
            return m_CurrentElapseTime >= PvPSetting.Inst.Atk_Spd_Max;
        }
    }

    public bool isLive
    {
        get
        {
            return m_CurrentHP > 0;
        }
    }
    public bool isExistHP
    {
        get
        {
            return m_CurrentHP > 0;
        }
    }
    public float HP_Rate => ((float)CurrentHP / (float)m_Actor.HP);
    /// <summary>
    /// This also fades the slider canvas, so HideTransparent and pool release reach the HP and
    /// gauge bars too.
    /// </summary>
    public override float alpha
    {
        get { return m_CardRenderer.color.a; }
        set
        {
            m_CardRenderer.SetAlpha(value);
            m_FrameRenderer.SetAlpha(value);
            m_SliderCanvas.alpha = value;
        }
    }
    public static List<PVPCardForBattle> AllCard { get { return m_allCard; } }
    #endregion
    #region StaticFunction

    /// <summary>
    /// Appends matches to retCards without clearing it and returns how many were added, so a reused
    /// list keeps its earlier entries. The other searches below follow the same pattern with a
    /// different filter.
    /// </summary>
    public static int FindLiveEnemy(PVPCardForBattle _me, ref List<PVPCardForBattle> retCards)
    {
        int cnt = 0;
        for (int n = 0; n < m_allCard.Count; ++n)
            if (m_allCard[n].isLive && m_allCard[n].isEnemy != _me.isEnemy)
            {
                ++cnt;
                retCards.Add(m_allCard[n]);
            }

        return cnt;
    }
    public static int FindLiveAlly(PVPCardForBattle _me, ref List<PVPCardForBattle> retCards)
    {
        int cnt = 0;
        for (int n = 0; n < m_allCard.Count; ++n)
            if (m_allCard[n].isLive && m_allCard[n].isEnemy == _me.isEnemy)
            {
                ++cnt;
                retCards.Add(m_allCard[n]);
            }

        return cnt;
    }
    public static int FindLiveCard( bool isEnemy, ref List<PVPCardForBattle> retCards)
    {
        int cnt = 0;
        for (int n = 0; n < m_allCard.Count; ++n)
            if (m_allCard[n].isLive && m_allCard[n].isEnemy == isEnemy)
            {
                ++cnt;
                retCards.Add(m_allCard[n]);
            }

        return cnt;
    }

    /// <summary>
    /// There is no side filter here: every listed card with HP above 0 is added.
    /// </summary>
    public static int FindLiveCard(ref List<PVPCardForBattle> retCards)
    {
        int cnt = 0;
        for (int n = 0; n < m_allCard.Count; ++n)
            if (m_allCard[n].isLive)
            {
                ++cnt;
                retCards.Add(m_allCard[n]);
            }

        return cnt;
    }
    #endregion


    #region Property
    public bool isEnemy { get { return m_bEnemy; } }
    public bool IsAlly { get { return !m_bEnemy; } }
    public int PosIndex { get { return m_PosIndex; } }
    #endregion


    #region Unity CallBack
    protected override void Awake()
    {
        base.Awake();
        // The name starts invisible, and ShowNameText fades it in.
        m_NameText.SetAlpha(0);
    }

    #endregion

    #region Function - Basic
    public void Init(PVPActor actor, bool isEnemy, int posIndex, Transform pivot, PvpSpecialSkillButton _skillButton)
    {
        base.Init(actor);

        m_bEnemy = isEnemy;
        // Parenting comes before localPosition is read, so the saved position is relative to the
        // pivot.
        pivot.AddChild(this);
        m_PosIndex = posIndex;
        m_SaveLocalPos = this.transform.localPosition;
        m_SkillButton = _skillButton;
        if (m_SkillButton != null)
        {
            m_SkillButton.UpdateFullRate(0);
            m_SkillButton.Init(this);
        }
        // Hide offsets from the position just saved, so the card starts off to one side and Show
        // slides it back.
        Hide();
        // The callbacks are assigned before the initial values below, so those first assignments
        // drive the sliders and the skill button.
        OnChangeHP = (int old, int newVal) =>
        {
            m_SliderCanvas.GetSlider(0).SetValue(((float)newVal / (float)m_Actor.HP), 0.5f, LeanTweenType.linear); 
        };
        OnChangeElapsTime = (float newVal) =>
        {
            // The value is clamped to 0..Atk_Spd_Max, which keeps the fraction for slider 1 within
            // 0..1.
            newVal = Mathf.Clamp(newVal, 0f, PvPSetting.Inst.Atk_Spd_Max);
            m_SliderCanvas.GetSlider(1).SetValue(newVal / PvPSetting.Inst.Atk_Spd_Max, 0f, LeanTweenType.linear); 
        };
        OnChangeSP = (oldVal, newVal, maxVal) => {
            if (m_SkillButton != null)
                m_SkillButton.UpdateFullRate(newVal / maxVal);
        };
        // Initial Value Set.
        CurrentHP = m_Actor.HP;
        CurrentElapseTime = 0;
        CurrentSP = 0f;


        // Both textures load through the callbacks in PVPCard2D, so the sprites appear only when
        // each load returns.
        LoadFrameTexture(actor.Class.ClassTBL.BigSizeImage);
        LoadCardTexture(actor.AlterServantTBL.CardImage);
    }

    public void Hide()
    {
        ExtendMethod.cancelTween(m_ShowTween);
        // The offset is eight collider widths: enemies move left of the saved spot and allies move
        // right. For example, a width of 1.5 puts the card 12 units away.
        var descOffsetSize = this.Size.x * 8;
        if (m_bEnemy)
        {

            this.transform.localPosition = m_SaveLocalPos + Vector3.left * descOffsetSize;
        }
        else
        {
            this.transform.localPosition = m_SaveLocalPos + Vector3.right * descOffsetSize;
        }
    }

    public LTDescr Show(float dealyTime, float processTime, LeanTweenType _type = LeanTweenType.linear )
    {
        LTDescr retDesc;
        // Cancelling the earlier slide first keeps a second Show or a Hide from competing with it.
        ExtendMethod.cancelTween(m_ShowTween);
        retDesc = LeanTween.moveLocal(gameObject, m_SaveLocalPos, processTime).setDelay(dealyTime).setEase(_type);
        m_ShowTween = retDesc.uniqueId;

        return retDesc;
    }
    #endregion

    #region Function - CW
    public Coroutine DoDeath(System.Action _endCB)
    {
        return StartCoroutine(DoDeathRoutine(_endCB));
    }

    /// <summary>
    /// The stages run in sequence. The card shakes while the slider canvas fades out, the skill
    /// button is told of the death, the shake fades, there is a 0.2 s pause, and then the card
    /// scales to 4x while both renderers fade. Only the frame fade is waited on, since all three
    /// last 0.5 s, and _endCB runs after it.
    /// </summary>
    IEnumerator DoDeathRoutine(System.Action _endCB)
    {
        #region Shaking & Hide Slider.
        GameShaker shaker = m_CardPivot.gameObject.GetOrAddComponent<GameShaker>();
        GameShakeInstance ins = shaker.ShakeOnce(3, 100, 0.5f, 0);
        // Hide Slider.
        var tmpTween = m_SliderCanvas.TweenAlpha(m_SliderCanvas.alpha, 0, 0.5f, LeanTweenType.linear).uniqueId;
        while(ExtendMethod.IsTweening(tmpTween))
            yield return null;
        if (m_SkillButton != null)
            m_SkillButton.OnCharDeath();
        ins.StartFadeOut(0.5f);
        while (GameExtend.IsRunning(ins))
            yield return null;
        #endregion

        yield return new WaitForSeconds(0.2f);

        #region Scale Up & Fade Out
        LeanTween.scale(gameObject, Vector3.one * 4, 0.5f).setEaseInOutQuint();
        m_CardRenderer.TweenAlpha(m_CardRenderer.color.a, 0, 0.5f, LeanTweenType.linear).setEaseInOutQuint();
        tmpTween = m_FrameRenderer.TweenAlpha(m_FrameRenderer.color.a, 0, 0.5f, LeanTweenType.linear).setEaseInOutQuint().uniqueId;
        while (ExtendMethod.IsTweening(tmpTween))
            yield return null;
        #endregion

        if (_endCB != null)
            _endCB();
    }

    public Coroutine UnderAttack(PVPCard attacker, int damage)
    { return StartCoroutine(UnderAttackRoutine(attacker, damage)); }

    IEnumerator UnderAttackRoutine(PVPCard attacker, int damage)
    {
        // Damage goes through the CurrentHP setter, so the clamp at 0 and the HP slider update
        // apply before the shake starts.
        CurrentHP -= damage;

        GameShaker shaker = m_CardPivot.gameObject.GetOrAddComponent<GameShaker>();
        GameShakeInstance ins = shaker.ShakeOnce(10, 10, 0.15f, 0.25f);
        while (GameExtend.IsRunning(ins))
            yield return null;
    }

    public Coroutine Evade(PVPCard attacker)
    {
        return StartCoroutine(EvadeRoutine(attacker));
    }
    IEnumerator EvadeRoutine(PVPCard attacker)
    {
        // Range(0,2) yields 0 or 1, so each side is equally likely.
        bool bLeft = UnityEngine.Random.Range(0,2) > 0;
        // The targets are an absolute local X of -50 or 50 and later 0, not offsets from the
        // current spot.
        int uniqueID = LeanTween.moveLocalX(gameObject, bLeft ? -50 : 50, 0.1f).setEase(LeanTweenType.easeOutExpo).uniqueId;
        while (LeanTween.isTweening(uniqueID))
            yield return null;

        // The delayed call overwrites the captured uniqueID with the return tween's id, so the
        // loop below keeps waiting through the return move.
        uniqueID = LeanTween.delayedCall(gameObject, 0.2f, () => {
            uniqueID = LeanTween.moveLocalX(gameObject, 0, 0.2f).setEase(LeanTweenType.easeInCirc).uniqueId;
        }).uniqueId;

        while (LeanTween.isTweening(uniqueID))
            yield return null;
    }

    public Coroutine UnderHeal(PVPCard caster, int damage)
    { return StartCoroutine(UnderHealRoutine(caster, damage)); }

    IEnumerator UnderHealRoutine(PVPCard caster, int damage)
    {
        // The amount is added through CurrentHP, so healing stops at the actor's HP.
        CurrentHP += damage;

        var id = LeanTween.scale(m_CardPivot.gameObject, Vector3.one * 1.3f, 0.3f).setEasePunch().uniqueId;
        while (ExtendMethod.IsTweening(id))
            yield return null;
    }

    public Coroutine DoAttackClose(SkillRef skill, SkillCameraDirection cam, Action _HitTimminCB)
    {
        return StartCoroutine(DoAttackCloseRoutine(skill, cam, _HitTimminCB));
    }
    IEnumerator DoAttackCloseRoutine(SkillRef skill, SkillCameraDirection cam, Action _HitTimminCB)
    {
        Vector3 saveLocalPos = this.transform.localPosition;
        // The card lunges 100 units toward the other side: enemies move down and allies move up.
        float movePosY = (isEnemy) ? -100 : 100;
        int attackTween = LeanTween.moveLocalY(gameObject, saveLocalPos.y + movePosY, 0.1f).setEase(LeanTweenType.easeInOutElastic).setOnComplete(()=>{
            // The hit callback fires at the top of the lunge. Replacing attackTween makes the wait
            // loop cover the return tween as well.
            if (_HitTimminCB != null)
                _HitTimminCB();
            attackTween = LeanTween.moveLocalY(gameObject, saveLocalPos.y, 0.1f).uniqueId;
        }).uniqueId;

        while(ExtendMethod.IsTweening(attackTween))
            yield return null;

        // Once both tweens have ended, the card snaps to the position read at the start.
        this.transform.localPosition = saveLocalPos;
    }
    #endregion
    #region MonoPoolObject

    void OnDestroy()
    {
        // Destroyed cards run the release path too, so they leave the static list.
        OnReleasePoolObject();
    }
    public override void OnInitializePoolObject()
    {
        base.OnInitializePoolObject();
        // Each card handed out by the pool is registered here, and release removes it again.
        m_allCard.Add(this);
    }

    public override void OnReleasePoolObject()
    {
        base.OnReleasePoolObject();
        m_allCard.Remove(this);
        m_SkillButton = null;
        // These are zeroed after the base release; a HP of 0 also makes isLive false.
        m_CurrentElapseTime = 0;
        m_CurrentHP = 0;
        m_CurrentSP = 0;

    }
    #endregion
    #region Functions
    public void OnDamage(int nDamage)
    {
        CurrentHP -= nDamage;
    }

    public void UpdateBattleTime(float _deltatime)
    {
        // Dead cards gain nothing. The gauge grows by delta times the actor's Atk_Spd, so 0.5 s at
        // speed 2 adds 1. SP grows by delta times the shared Sp_Sec, and only for actors with a
        // special skill. The full checks skip further adds, so each setter's full event fires on
        // the tick that crosses the limit.
        if(isLive)
        {
            if (!IsTimeFull)
                CurrentElapseTime += _deltatime * m_Actor.Atk_Spd;
            if (m_Actor != null && m_Actor.SpecialSkill != null && !IsSPFull) 
                CurrentSP += _deltatime * PvPSetting.Inst.Sp_Sec;
        }
    }


    public void OnTimeFull()
    {
        
        // Queues a normal attack with the battle logic; special-skill pushes elsewhere in this
        // class pass true instead.
        LSSceneLogicSingle<BattlePVPLogic>.mThis.PushAttack(this, false);
    }

    public void OnSPFull()
    {
        if (m_SkillButton != null)
            m_SkillButton.UpdateFullRate(1);
        // Enemies queue their skill as soon as SP fills. Allies do so only when the client's
        // auto-skill option is on; otherwise they wait for a tap that calls TryDoSkill.
        if (isEnemy)
        {
            LSSceneLogicSingle<BattlePVPLogic>.mThis.PushAttack(this, true);
        }
        else if (LSHandler.Inst.clientData.AutoSkill)
        {
           TryDoSkill();
        }
    }

    public void TryDoSkill()
    {
        // IsReserved blocks a second push of the same skill until it is cleared, as Init does.
        if (m_Actor.SpecialSkill != null && isLive && !m_Actor.SpecialSkill.IsReserved && IsSPFull)
        {
            m_Actor.SpecialSkill.IsReserved = true;
            LSSceneLogicSingle<BattlePVPLogic>.mThis.PushAttack(this, true);
        }
    }
    #endregion


    #region UI CallBack

    /// <summary>
    /// Tapping the card tries the special skill under the same checks as auto-skill.
    /// </summary>
    public override void OnPointerDown()
    {
        Debug.Log("OnClickCard() !!!!!!!");
        
        TryDoSkill();
    }
    #endregion

    #region CW Function
    public Coroutine MoveToTarget(PVPCard target, float distance, float time, LeanTweenType _tween = LeanTweenType.easeOutCirc)
    { return StartCoroutine(MoveToTargetRoutine(target, time, distance, _tween)); }

    public Coroutine MoveBack(float time, LeanTweenType _tween = LeanTweenType.easeOutCirc)
    { return StartCoroutine(MoveBackRoutine(time, _tween)); }

    IEnumerator MoveBackRoutine(float time, LeanTweenType _tween)
    {
        // The card returns to the position saved in Init, the same spot Show slides to.
        int tween = LeanTween.moveLocal(gameObject, m_SaveLocalPos, time).setEase(_tween).uniqueId;
        while (ExtendMethod.IsTweening(tween))
            yield return null;
    }

    IEnumerator MoveToTargetRoutine(PVPCard target, float time, float distance, LeanTweenType _tween = LeanTweenType.easeOutCirc)
    {
        Vector3 ownerPos = transform.position;
        Vector3 targetPos = target.transform.position;

        // Taking the target's x makes the direction run only along y and z. For example, with the
        // owner at (100,-300,0), the target at (0,200,0), Size.y 150 and distance 20, dir is
        // (0,-1,0) and the goal becomes (0,30,-50).
        ownerPos.x = targetPos.x;
        Vector3 dir = (ownerPos - targetPos ).normalized;
        targetPos +=  dir * Size.y + dir * distance;
        // Lowering z by 50 places the moving card at a smaller z than its target.
        targetPos.z -= 50;
        var tween = LeanTween.move(gameObject, targetPos, time).setEase(_tween).uniqueId;

        while (ExtendMethod.IsTweening(tween))
            yield return null;
    }

    public enum NameShowPosTypes
    {
        Right,
        Left,
    }

    public Coroutine ShowNameText(float time)
    {
        // Enemies show their name on the left and allies on the right.
        if (isEnemy)
        {
            return ShowNameText(NameShowPosTypes.Left, time);
        }
        else
        {
            return ShowNameText(NameShowPosTypes.Right, time);
        }
    }
    public Coroutine ShowNameText(NameShowPosTypes _types, float time)
    {
        return StartCoroutine(ShowNameTextRoutine(_types, time));
    }
    IEnumerator ShowNameTextRoutine(NameShowPosTypes _types, float time)
    {
        m_NameText.text = m_Actor.ServantTBL.Name;

        #region Anchor Set
        switch (_types)
        {
            case NameShowPosTypes.Right:
                // The label is anchored to one side of the card and pivoted on its opposite edge,
                // so the text grows outward from a point 8.5 units off the card edge and 60 below
                // centre.
                m_NameText.rectTransform.SetAnchor(AnchorPresets.MiddleRight);
                m_NameText.rectTransform.SetPivot(PivotPresets.MiddleLeft);
                m_NameText.rectTransform.anchoredPosition3D = new Vector3(8.5f, -60, 0);
                m_NameText.alignment = TextAnchor.MiddleLeft;
                break;
            case NameShowPosTypes.Left:
                m_NameText.rectTransform.SetAnchor(AnchorPresets.MiddleLeft);
                m_NameText.rectTransform.SetPivot(PivotPresets.MiddleRight);
                m_NameText.rectTransform.anchoredPosition3D = new Vector3(-8.5f, -60, 0);
                m_NameText.alignment = TextAnchor.MiddleRight;
                break;
        }
        #endregion Anchor Set

        // The fade starts from the text's current alpha, so a call made mid-hide continues from
        // there.
        var tweenID = m_NameText.TweenAlpha(m_NameText.GetAlpha(), 1, time).uniqueId;
        while (ExtendMethod.IsTweening(tweenID))
            yield return null;
    }

    public Coroutine HideNameText(float time)
    {
        return StartCoroutine(HideNameTextTextRoutine(time));
    }
    IEnumerator HideNameTextTextRoutine(float time)
    {
        var tweenID = m_NameText.TweenAlpha(m_NameText.GetAlpha(), 0, time).uniqueId;
        while (ExtendMethod.IsTweening(tweenID))
            yield return null;
    }
    #endregion
    /// <summary>
    /// Shared by all battle cards; pool init adds to it and pool release removes from it.
    /// </summary>
    static List<PVPCardForBattle> m_allCard = new List<PVPCardForBattle>();
}
