/*
 * Runs a two-sided card battle scene. BuildCards fills two 2x3 grids of pooled cards from the ally
 * and enemy reference data. After the show animation, BattleStartDirectionRoutine reveals the
 * cards and starts a real-time battle clock. Update advances every live card by that clock and,
 * while no attack is running, starts AttackRoutine whenever PushAttack has queued a card.
 * AttackRoutine picks one attacker, resolves targets through the targeting methods, plays a close
 * or bullet presentation and applies damage, then chains to the next queued attack or ends the
 * battle. The end routine sends the result to the server, shows the result popup and any pack
 * rewards, and returns to the lobby.
 */
using UnityEngine;
using STExtensions;
using System.Collections;
using System.Collections.Generic;

public class BattlePVPLogic : LSSceneLogicSingle<BattlePVPLogic>
{
	/// <summary>
	/// Values below 100 send a skill down the close-range routines and values of 100 or more down
	/// the bullet routines, as tested in DoSkillRoutine. Random is resolved there to one of the six
	/// concrete values.
	/// </summary>
	public enum BattleDirectionType
	{
		Random = -1,
		none = 0,
		CloseType1 = 1,
		CloseType2 = 2,
		CloseType3 = 3,
		BulletType100 = 100,
		BulletType101 = 101,
		BulletType102 = 102,
	}

	/// <summary>
	/// Lose and GiveUp both lead to the lose presentation. The value is cast to int for the result
	/// request, so Lose sends 0, Win 1 and GiveUp 2, while none (-1) means CheckBattleEnd still
	/// decides the outcome from live cards.
	/// </summary>
	public enum BattleEndType
	{
		none = -1,
		Lose,
		Win,
		GiveUp,
	}

	/// <summary>
	/// Holds this frame's step of the battle clock, written by UpdateBattleDeltaTimeRoutine and
	/// passed by Update to every live card. It is zero while paused, while an attack is queued or
	/// playing, and after the battle ends.
	/// </summary>
	public float BattleDelataTime
	{
		get { return m_BattleDelataTime; }
		set { m_BattleDelataTime = value; }
	}

	/// <summary>
	/// Holds the cards waiting to use their normal skill. While this list is not empty the battle
	/// clock does not advance, so no card gains elapse time until the queue is drained.
	/// </summary>
	List<PVPCardForBattle> AttackReservedCards = new List<PVPCardForBattle>();
	/// <summary>
	/// Holds special-skill requests. AttackRoutine serves these first, in the order they were
	/// pushed, before it looks at the normal queue.
	/// </summary>
	List<PVPCardForBattle> SpecialReverdCards = new List<PVPCardForBattle>();	
	#region UNITY_CALLBACK
	public bool BattleStarted
	{
		get { return m_BattleStarted; }
	}

	public float BattleStartTime
	{
		get { return m_BattleStartTime; }
	}
	/// <summary>
	/// Set by SetBattleEnd to force an outcome such as GiveUp. CheckBattleEnd returns it in place
	/// of the live-card check whenever it is not none, and each battle start resets it to none.
	/// </summary>
	private BattleEndType m_BattleEndType = BattleEndType.none;
	[SerializeField] Scene5 m_Scene5;
	[SerializeField] PvpField m_PvpField;
	[SerializeField] SpriteRenderer m_BGSprite;
	[SerializeField] Color m_BackTransColor;
	[SerializeField] Camera m_BattleCam;
	[SerializeField] GameObject m_WinObject;
	[SerializeField] GameObject m_LoseObject;
	[SerializeField] ImageCheckButton m_AutoSkillCheck;
	[SerializeField] ImageCheckButton m_AniOff;

	/// <summary>
	/// Static, so SceneInit and ReBattle read the enemy deck without it being passed in. Its
	/// uidAlterSidianEnemy is also sent with the battle result.
	/// </summary>
	public static LSHandler.PVPRefereceData m_EnemyPVPData = null; 

	float m_BattleDelataTime = 0f;
	float m_BattleStartTime = 0f;
	/// <summary>
	/// Holds the realtime of the previous clock tick. A value of 0 marks the first tick, so that
	/// tick yields a zero step rather than the whole time since startup.
	/// </summary>
	float m_PreTime = 0;
	bool m_BattleStarted = false;
	bool m_BattleIng = false;
	/// <summary>
	/// Cleared while an attack plays and when the battle ends. This stops the clock without
	/// stopping its coroutine.
	/// </summary>
	bool m_IsEnableUpdateBattleTime = false;

	Coroutine m_UpdateBattleDeltatimeRoutine = null;
	/// <summary>
	/// Not null while an attack chain runs. Update starts a new chain only when it is null, and
	/// SetBattleEnd defers the end presentation while it is set, so the end is picked up after the
	/// current attack.
	/// </summary>
	Coroutine m_AttackCoroutine = null;

	GameShaker m_BGShaker;
	GameShaker m_AllCardsShaker;
	GameShaker m_EnemyAllCardsShaker;
	GameShaker m_AllyAllCardsShaker;
	float m_BattleTimeScale = 1f;
	/// <summary>
	/// Pause takes precedence and gives 0; otherwise quick mode replaces the stored scale with the
	/// PvP setting. For example, while paused the result is 0 even if quick mode is on.
	/// </summary>
	public float BattleTimeScale
	{
		get
		{
			if(m_IsPause)	
				return 0f;

			if(LSHandler.Inst.clientData.PVP_Fast_Mode)
			{
				return PvPSetting.Inst.PvPBattle_Quick_Mode_Double_Speed;
			}
			return m_BattleTimeScale;
		}
		set { m_BattleTimeScale = value; }
	}

	/// <summary>
	/// Maps an effect resource name to its inactive, ready instances. VfxPreLoad fills it,
	/// GetEffect takes from it, and OnEndEffect puts instances back.
	/// </summary>
	Dictionary<string, List<GameObject>> m_PreLoadEffects = new Dictionary<string, List<GameObject>>();

	public bool IsBattleIng
	{
		get { return m_BattleIng; }
		// Setting true resets Time.timeScale to 1 and false applies BattleTimeScale. FixedUpdate
		// re-applies its own rule on every physics step, so the value written here lasts only
		// until then.
		set
		{
			if(value)
			{
				Time.timeScale = 1f;
			}
			else
			{
				Time.timeScale = BattleTimeScale;
			}

			m_BattleIng = value;
		}
	}
	bool m_IsPause = false;
	public bool IsPause
	{
		get { return m_IsPause; }
		// Because BattleTimeScale returns 0 while m_IsPause is set, pausing stops Unity time and
		// unpausing restores the current battle scale. The pause window is opened only when
		// pausing.
		set
		{ 
			m_IsPause = value;
			if(value)
				MonoSingle<PvpPauseWindow>.mThis.Show();

			Time.timeScale = BattleTimeScale;
		}
	}
	/// <summary>
	/// Moves effects 40 units along negative z from their target, used for hit, attack and bullet
	/// effect positions.
	/// </summary>
	Vector3 m_EffectAdjustPos = Vector3.back * 40f;
	#endregion UNITY_CALLBACK
	/// <summary>
	/// Attaches shakers to the background, the whole field and each side's pivot. It wires both
	/// toggles to save client data on change. The skill-direction option is reset to false and its
	/// toggle hidden on every Awake, so the full presentation plays unless it is changed elsewhere.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		m_BGShaker = m_BGSprite.transform.GetOrAddComponent<GameShaker>();
		m_AllCardsShaker = m_PvpField.gameObject.GetOrAddComponent<GameShaker>();
		m_EnemyAllCardsShaker = m_PvpField.EnemyPoivot.GetOrAddComponent<GameShaker>();
		m_AllyAllCardsShaker = m_PvpField.AllyPoivot.GetOrAddComponent<GameShaker>();


		m_AutoSkillCheck.OnSetState = (check) =>
		{
			LSHandler.Inst.clientData.AutoSkill = check;
			LSHandler.Inst.doClientDataSet();
		};
		m_AniOff.OnSetState = (check) =>
		{
			LSHandler.Inst.clientData.DisableSkillDirection = check;
			LSHandler.Inst.doClientDataSet();
		};
		LSHandler.Inst.clientData.DisableSkillDirection = false;
		m_AniOff.gameObject.SetActive (false);

		m_AutoSkillCheck.Checked = LSHandler.Inst.clientData.AutoSkill;
	}

	/// <summary>
	/// If an attack chain is running, only the type is stored. AttackRoutine then ends the battle
	/// through CheckBattleEnd once the current attack finishes, which prevents two end
	/// presentations.
	/// </summary>
	public void SetBattleEnd(BattleEndType _endType)
	{
		m_BattleEndType = _endType;
		if(m_AttackCoroutine == null)
			BattleEndDirection( _endType);
	}
	protected override void SceneInit()
	{
		// The pools are built before BuildCards so that card creation and damage text draw from
		// them. BuildCards is a coroutine and keeps loading after base.SceneInit runs.
		MonoPoolObject.BuildPool<PVPCardForBattle>(6);
		MonoPoolObject.BuildPool<DamagePrintText>(6);
		MonoPoolObject.BuildPool<HealPrintText>(6);

		BuildCards(LSHandler.m_MyPVPData, m_EnemyPVPData);

		base.SceneInit();

		SceneManager.Inst.SetDefaultBackbuttonDelegate();
	}

	/// <summary>
	/// Unlike the first entry, where ShowAnimation starts the battle, this waits for every card's
	/// textures to load before starting the battle presentation.
	/// </summary>
	public Coroutine ReBattle()
	{
		return StartCoroutine(ReBattleRoutine());
	}
	IEnumerator ReBattleRoutine()
	{
		yield return BuildCards(LSHandler.m_MyPVPData, m_EnemyPVPData);
		
		BattleStartDirection();
	}

	#region MONO_CALLBACK
	/// <summary>
	/// Returns every card in PVPCardForBattle.AllCard to its pool.
	/// </summary>
	public void DestroyAllCard()
	{
		var AllCards = PVPCardForBattle.AllCard; 
		for(int i = 0; i < AllCards.Count; i++)
		{
			MonoPoolObjectHelper.ReleasePoolObject(AllCards[i]);
		}
	}
	#endregion MONO_CALLBACK

	#region FUNC
	/// <summary>
	/// Measures with realtimeSinceStartup, which ignores Time.timeScale, then applies
	/// BattleTimeScale itself. With a scale of 2, a 0.016 s frame gives a 0.032 step, and a pause
	/// gives 0.
	/// </summary>
	IEnumerator UpdateBattleDeltaTimeRoutine()
	{
		m_PreTime = 0f;
		
		while (true)
		{
			float currentTime = Time.realtimeSinceStartup;
			// m_PreTime still advances when the step is zeroed, so time spent frozen is never paid
			// out as one large step when the clock resumes.
			if (m_PreTime > 0 && m_IsEnableUpdateBattleTime && AttackReservedCards.Count == 0 && !m_IsPause)
				m_BattleDelataTime = currentTime - m_PreTime;
			else
				m_BattleDelataTime = 0f;
			m_PreTime = currentTime;

			m_BattleDelataTime *= BattleTimeScale;
			yield return null;
		}
	}

	/// <summary>
	/// Runs once the card reveal tween completes. Clearing both queues here discards anything
	/// pushed before the clock started.
	/// </summary>
	void BattleStart()
	{
		AttackReservedCards.Clear();
		SpecialReverdCards.Clear();

		m_BattleStartTime = Time.realtimeSinceStartup;
		m_IsEnableUpdateBattleTime = true;

		m_UpdateBattleDeltatimeRoutine = StartCoroutine(UpdateBattleDeltaTimeRoutine());

		MonoSingle<BattleElapseTimeText>.mThis.BattleStart();
	}

	/// <summary>
	/// Resets the end type and the turn-advantage state so that a rebattle starts fresh, and
	/// disables the back button. It then waits 2 s without a TopBar or 0.5 s with one, and starts
	/// the hide animations.
	/// </summary>
	IEnumerator BattleStartDirectionRoutine()
	{
		m_BattleStarted = true;
		IsBattleIng = true;
		m_BattleEndType = BattleEndType.none;
		m_TurnAdvantageType = TurnAdvantageType.none;
		m_TurnAdvantageCount = 0;
		SceneManager.Inst.SetBackButtonDelegate(null);

		SoundManager.Inst.StopBGM();
		SoundManager.Inst.PlayBGM(SoundBGM.PVP_BATTLE, true);

		if(TopBar.Inst == null)
		{
			yield return new WaitForSeconds(2f);
		}
		else
		{
			yield return new WaitForSeconds(0.5f);
		}

		// Fades the background to m_BackTransColor over 0.5 s and waits another 0.5 s. It then
		// reveals the cards 0.05 s apart and hooks BattleStart to the last card's tween. For
		// example, six cards start at 0 to 0.25 s and the last ends at 0.75 s; with no cards,
		// BattleStart runs at once.
		System.Action endCB = () => 
		{
			LeanTween.value(m_BGSprite.gameObject, m_BGSprite.color, m_BackTransColor, 0.5f)
				.setOnUpdate((Color col) =>
				{
					m_BGSprite.color = col;
				})
				.setOnComplete(() =>
				{
					LeanTween.delayedCall(this.gameObject, 0.5f, () =>
					{
						{
							var cards = PVPCardForBattle.AllCard;
							MonoSingle<PvpButtonCanvas>.mThis.m_TweenAnimator.Show();
							float lastDelayTime = 0f;
							float tweenTime = 0.5f;
							LTDescr des = null;
							for(int i = 0; i < cards.Count; i++)
							{
								des = cards[i].Show( lastDelayTime, tweenTime, LeanTweenType.easeOutBack );
								lastDelayTime = lastDelayTime + 0.05f;
							}

							if(des != null)
								des.setOnComplete(() => BattleStart());
							else
								BattleStart();
						}
					});
				});
		};

		// Only the last setter receives endCB, so the reveal is tied to that one animation. With
		// no setters, the loop is skipped and endCB runs directly below.
		for(int i = 0; i < m_CombatHideAnimationSetter.Count; i++)
		{
			if(i + 1 == m_CombatHideAnimationSetter.Count)
				m_CombatHideAnimationSetter[i].HideAnimationBefore(endCB);
			else
				m_CombatHideAnimationSetter[i].HideAnimationBefore(null);
		}

		if(m_CombatHideAnimationSetter.Count == 0)
			endCB.Invoke();
	}

	Coroutine BattleStartDirection()
	{
		return StartCoroutine(BattleStartDirectionRoutine());
	}

	/// <summary>
	/// Falls back to the second targeting type only when the first returns false. Every targeting
	/// method that returns false adds nothing, so the fallback starts from the same list. A type of
	/// none matches no case and also returns false.
	/// </summary>
	bool FindSkillTarget(PVPCardForBattle owner, SkillRef _skillData, ref List<PVPCardForBattle> targets)
	{
		bool result = GetTargetList(owner, (TargetingTypes)_skillData.SkillTBL.FirstTargetingTypeID, ref targets);

		if(!result)
			result = GetTargetList(owner, (TargetingTypes)_skillData.SkillTBL.SecondTargetingTypeID, ref targets);

		if(!result)
			Debug.LogError("Targeting Fail : " + _skillData.SkillTBL.ID);
		return result;
	}

	#region ATTTACK
	/// <summary>
	/// A special request removes the card from the normal queue so that it does not also act with
	/// its normal skill this turn.
	/// </summary>
	public void PushAttack(PVPCardForBattle card, bool IsSpcial)
	{
		if(IsSpcial)
		{
			AttackReservedCards.Remove(card);
			SpecialReverdCards.Add(card);
		}
		else
			AttackReservedCards.Add(card);
	}

	/// <summary>
	/// Borrows a pooled list only to obtain the live count, then returns it at once.
	/// </summary>
	bool IsAllDead(bool isEnemy)
	{
		List<PVPCardForBattle> result = ListPool<PVPCardForBattle>.Get();
		int liveCount = PVPCardForBattle.FindLiveCard(isEnemy, ref result);
		ListPoolHelper.ReleasePoolList(result);

		return liveCount == 0;
	}

	/// <summary>
	/// The ally side is checked before the enemy side, so if one attack leaves both sides without
	/// live cards, the result is Lose.
	/// </summary>
	BattleEndType CheckBattleEnd()
	{
		if(m_BattleEndType == BattleEndType.none)
		{
			if(IsAllDead(false))
				return BattleEndType.Lose;

			if(IsAllDead(true))
				return BattleEndType.Win;

			return BattleEndType.none;
		}
		else
			return m_BattleEndType;
	}

	/// <summary>
	/// Zero damage prints MISS in white and any other value prints in red. The text sits 100 units
	/// along negative z from the target.
	/// </summary>
	public Coroutine DamagePrint(PVPCardForBattle target, int damage)
	{
		DamagePrintText text = MonoPoolObject.Get<DamagePrintText>();
		string printText;
		if(damage == 0)
		{
			text.SetColorSet(DamagePrintText.ColorType.White);
			printText = "MISS";
		}
		else
		{
			text.SetColorSet(DamagePrintText.ColorType.Red);
			printText = SUtil.Format("{0}", damage);
		}

		return text.Print(
			printText,
			target.m_Trans.position + Vector3.back * 100f,
			(target.isEnemy ? DamagePrintText.TargetType.Enemy : DamagePrintText.TargetType.Ally)
		);
	}

	/// <summary>
	/// The amount always gets a leading plus, so a heal of 0 prints "+0". The side tag reuses
	/// DamagePrintText.TargetType.
	/// </summary>
	public Coroutine HealPrint(PVPCardForBattle target, int damage)
	{
		HealPrintText text = MonoPoolObject.Get<HealPrintText>();
		return text.Print(SUtil.Format("+{0}", damage), target.m_Trans.position + Vector3.back * 100f, (target.isEnemy ? DamagePrintText.TargetType.Enemy : DamagePrintText.TargetType.Ally));
		
	}

	/// <summary>
	/// Fades every card not in ignoreCardList. Only the last tween id is kept, which is enough
	/// because every tween shares the same duration and starts in the same frame.
	/// </summary>
	IEnumerator ShowHideCardsRoutine(List<PVPCardForBattle> ignoreCardList, bool show, float time)
	{
		int tween = 0;

		List<PVPCardForBattle> cards = PVPCardForBattle.AllCard;

		float startVal = 0f;
		float endVal = 1.0f;
		if(!show)
		{
			startVal = 1.0f;
			endVal = 0f;
		}

		for (int i = 0; i < cards.Count; i++)
		{
			if(!ignoreCardList.Contains(cards[i]))
			{
				PVPCardForBattle card = cards[i];
				tween = LeanTween.value(cards[i].gameObject, startVal, endVal, time).setOnUpdate(
					(float a)=> { card.alpha = a; }
					).uniqueId;
			}
		}

		while (ExtendMethod.IsTweening(tween))
			yield return true;
	}
	#endregion ATTACK

	#region BUILD
	/// <summary>
	/// Reads only deck 0 and walks its six slots row by row, so the slot index is h * 3 + w. For
	/// example, Deck[4] fills row 1, column 1. An id of 0, or an id missing from m_AlterSidians,
	/// leaves the slot null. If deck 0 is missing, the array is left as the caller passed it.
	/// </summary>
	public static void BuildTeamLocationActors(LSHandler.PVPRefereceData _PVPRefData, ref PVPActor[,] teamActors)
	{
		PVPDeck deck = null;
		if (_PVPRefData.m_DecInfos.TryGetValue(0, out deck))
		{
			int decInx = 0;
			for (int h = 0; h < 2; ++h)
			{
				for (int w = 0; w < 3; ++w)
				{
					int sidianID = deck.Deck[decInx];
					if (sidianID != 0)
					{
						PVPActor actor = null;
						_PVPRefData.m_AlterSidians.TryGetValue(sidianID, out actor);
						teamActors[h, w] = actor;
					}
					else
					{
						teamActors[h, w] = null;
					}

					++decInx;
				}
			}
		}
	}
	public Coroutine BuildCards(LSHandler.PVPRefereceData ally, LSHandler.PVPRefereceData enemy)
	{
		PVPActor[,] allyDatas = new PVPActor[2, 3];
		PVPActor[,] enemyDatas = new PVPActor[2, 3];
		BuildTeamLocationActors(ally, ref allyDatas);
		BuildTeamLocationActors(enemy, ref enemyDatas);

		return StartCoroutine(BuildCardsRoutine(allyDatas, enemyDatas));
	}

	/// <summary>
	/// The two counts are taken before any card is created, and each load callback lowers its
	/// side's count. The final loop waits until every card on both sides has finished loading its
	/// textures.
	/// </summary>
	IEnumerator BuildCardsRoutine(PVPActor[,] allyDatas, PVPActor[,] enemyDatas)
	{
		PreLoadVfx(allyDatas, enemyDatas);

		float height = 2f;
		float width = 3f;
		int posIndex = 0;

		// BuildCards by allyData
		List<PVPActor> list = ListPool<PVPActor>.Get();
		int allyCount = allyDatas.GetListNotNull(ref list);
		int enemyCount = enemyDatas.GetListNotNull(ref list);
		ListPoolHelper.ReleasePoolList(list);
		

		posIndex = 0;
		for (int h = 0; h < height; ++h)
		{
			for (int w = 0; w < width; ++w)
			{
				// Ally slots share posIndex 0 to 5 with the skill buttons, so an empty ally slot
				// hides its button. Enemy cards get no button.
				var skillButton = MonoSingle<PvpButtonCanvas>.mThis.GetIndexButton(posIndex);
				if (allyDatas[h, w] != null)
				{
					CreatePVPCardForBattle(allyDatas[h, w], posIndex, false, skillButton,
						(PVPCardForBattle card) =>
						{
							--allyCount;
						});
				}
				else
					skillButton.Show(false);

				++posIndex;
			}
		}

		// BuildCards by enemyData
		posIndex = 0;
		for (int h = 0; h < height; ++h)
		{
			for (int w = 0; w < width; ++w)
			{
				if (enemyDatas[h, w] != null)
				{
					CreatePVPCardForBattle(enemyDatas[h, w], posIndex, true, null,
						(PVPCardForBattle card) =>
						{
							--enemyCount;
						});
				}
				++posIndex;
			}
		}

		while(allyCount > 0 || enemyCount > 0)
			yield return null;
	}

	/// <summary>
	/// The card is taken from the pool and initialised at once, but the callback fires only after
	/// its textures report loaded, which is what BuildCardsRoutine counts down.
	/// </summary>
	IEnumerator CreatePVPCardForBattleRoutine(PVPActor _actor, bool isEnemy, Transform pivot, int posIndex, PvpSpecialSkillButton _skillButon, System.Action<PVPCardForBattle> loadedCB)
	{
		string name_ = (isEnemy ? "enemcard" : "ally");
		PVPCardForBattle card = MonoPoolObject.Get<PVPCardForBattle>();
		card.Init(_actor, isEnemy, posIndex, pivot, _skillButon);

		while (!card.IsLoadedEndTextures)		// new wait end load
			yield return null;

		loadedCB(card);
	}

	Coroutine CreatePVPCardForBattle(PVPActor _actor, int posIndex, bool isEnemy, PvpSpecialSkillButton _skillButon, System.Action<PVPCardForBattle> loadedCB)
	{
		// The pivot is looked up by side and slot index, so ally and enemy cards with the same
		// posIndex sit on different pivots.
		Transform pivot = MonoSingle<PvpField>.mThis.GetTransform(isEnemy, posIndex);
		return StartCoroutine(CreatePVPCardForBattleRoutine(_actor, isEnemy, pivot, posIndex, _skillButon, loadedCB));
	}
	#endregion BUILD

	protected override void HideAnimationBeforeLoadNewScene(System.Action endOfHideAnimation)
	{
		base.HideAnimationBeforeLoadNewScene(endOfHideAnimation);
	}

	public void TouchBackButton()
	{
		SceneManager.Inst.BackSceneAsync(1, true);
	}

	/// <summary>
	/// Starts the battle presentation only after the scene's show animation reports its end.
	/// </summary>
	protected override void ShowAnimation(System.Action endOfShowAnimation, System.Action endedShowAnimationEvent)
	{
		base.ShowAnimation(() =>
			{
				if(endOfShowAnimation != null)
					endOfShowAnimation();

				BattleStartDirection();
			}, endedShowAnimationEvent);
	}

	public void TouchCreditButton()
	{
		Application.OpenURL(GameSetting.Inst.CreditURLText);
	}
	#endregion MONO_CALLBACK

	/// <summary>
	/// Every live card receives the same scaled step each frame. A new attack chain starts only
	/// when none is running and at least one queue has an entry.
	/// </summary>
	public override void Update()
	{
		base.Update();

		List<PVPCardForBattle> liveCards = ListPool<PVPCardForBattle>.Get();
		PVPCardForBattle.FindLiveCard(ref liveCards);
		for (int i = 0; i < liveCards.Count; i++)
		{
			liveCards[i].UpdateBattleTime(mThis.BattleDelataTime);
		}
		ListPoolHelper.ReleasePoolList(liveCards);

		if (m_AttackCoroutine == null)
		{
			if(AttackReservedCards.Count > 0 || SpecialReverdCards.Count > 0)
				m_AttackCoroutine = Attack();
		}
	}

	/// <summary>
	/// Re-applies the time scale on every physics step: the battle scale while the battle runs, and
	/// 1 otherwise.
	/// </summary>
	void FixedUpdate()
	{
		if (IsBattleIng)
		{
			Time.timeScale = this.BattleTimeScale;
		}
		else
		{
			Time.timeScale = 1f;
		}
	}

	/// <summary>
	/// Leaving the app pauses the battle and opens the pause window; returning does not unpause it.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if (pause)
			mThis.IsPause = true;
	}

	/// <summary>
	/// Holds the whole result request so that the network-error alert can run the same request
	/// again on confirm.
	/// </summary>
	System.Action resultRequestAction = null;
	/// <summary>
	/// Static, so the grouped pack rewards outlive the request callback and are read by the end
	/// routine and the result popup.
	/// </summary>
	public static Dictionary<int, List<LSHandler.Reward>> m_PackRewards = new Dictionary<int, List<LSHandler.Reward>>();
	/// <summary>
	/// Clears both reward containers before sending. On success it groups pack rewards by id and
	/// reads the score change before calling _endCB.
	/// </summary>
	void BattleEndResultSend(long enemyUID, BattleEndType endType, string log, System.Action<object> _endCB)
	{
		m_PackRewards.Clear();
		LSHandler.Inst.rewards.Clear();
		resultRequestAction = () => 
		{
			SceneManager.Inst.ShowLoadingView();
			LSHandler.Inst.doAlterSidianBattleResult(enemyUID, (int)endType, log,
			(object error) =>
			{
				SceneManager.Inst.HideLoadingView();
				if (error == null)
				{
					var rewardList = LSHandler.Inst.rewards;
					const string alterSidianPackUse = "alterSidianPackUse";
					for (int i = 0; i < rewardList.Count; i++)
					{
						if (rewardList[i].category.StartsWith(alterSidianPackUse))	// 새터시드 패키지 보상
						{
							// The pack id is the part after the first underscore. For example, a
							// category of alterSidianPackUse_7 splits into two parts, so packID is
							// 7 and the reward joins list 7.
							string[] cateGory = rewardList[i].category.Split('_');
							int packID = int.Parse(cateGory[1]);
							List<LSHandler.Reward> list = null;
							if (m_PackRewards.ContainsKey(packID))
							{
								list = m_PackRewards[packID];
							}
							else
							{
								list = new List<LSHandler.Reward>();
								m_PackRewards.Add(packID, list);
							}
							list.Add(rewardList[i]);
						}
						else if (rewardList[i].category == "alterSidianBattle" && rewardList[i].type == "AlterSidianScore")
						{
							// The score change is taken from the first value of the matching
							// reward. m_ScoreDelta is later passed to the result popup.
							m_ScoreDelta = int.Parse(rewardList[i].values[0]);
						}
					}

					if(_endCB != null)
						_endCB(error);
				}
				else
				{
					// 노네트워크인 경우
					string errortext = DatatableManager.GetServerErrorText((string)error);
					// When the error text matches either network message, a retry alert replaces
					// the callback, so _endCB runs only after a later attempt succeeds or fails
					// for another reason.
					string checknetwork = DatatableManager.GetUIText(UIText.LOGIN_ALERT_NETWORKERROR2);
					if (errortext == checknetwork || errortext == "NETWORK_ERROR")
					{
						errortext = DatatableManager.GetUIText(UIText.PVP_NETWORK_ERROR);
						SSAlertView.ShowConfirmAlertView(errortext, (view) => resultRequestAction());
					}
					else if (_endCB != null)
					{
						_endCB(error);
					}
				}
			});
		};

		resultRequestAction();
	}

	/// <summary>
	/// Set by BattleEndResultSend from the score reward and passed to the result popup.
	/// </summary>
	public int m_ScoreDelta = 0;

	/// <summary>
	/// Stops the clock, clears both queues and sends the result, while the lose or win presentation
	/// plays in parallel. It then waits for the server reply before showing the popup and the pack
	/// rewards in turn, and finally moves to the lobby.
	/// </summary>
	IEnumerator BattleEndDirectionRoutine(BattleEndType endType)
	{
		m_IsEnableUpdateBattleTime = false;
		IsBattleIng = false;
		AttackReservedCards.Clear();
		SpecialReverdCards.Clear();

		SoundManager.Inst.StopBGM();

		// pass starts false, so the request is sent. The callback sets it whether or not there was
		// an error, so the routine never stalls on a failed reply that reaches _endCB.
		bool pass = false;
		if (!pass)
		{
			BattleEndResultSend(m_EnemyPVPData.uidAlterSidianEnemy, endType, "test", (error) =>
			{
				if (error != null)
					Debug.LogError(error);

				pass = true;
			});
		}

		MonoSingle<BattleElapseTimeText>.mThis.BattleEnd();
		if(m_UpdateBattleDeltatimeRoutine != null)
			StopCoroutine(m_UpdateBattleDeltatimeRoutine);

		yield return MonoSingle<PvpButtonCanvas>.mThis.m_TweenAnimator.Hide();

		GameObject resultObject = null;

		bool bWin = false;
		if (endType == BattleEndType.GiveUp || endType == BattleEndType.Lose)
		{
			resultObject = m_LoseObject;
			SoundManager.Inst.PlayEffect(SoundEffect.BATTLE_LOSE);
		}
		else
		{
			bWin = true;
			resultObject = m_WinObject;
			SoundManager.Inst.PlayEffect(SoundEffect.FANFARE_WIN_REWARD);
		}

		resultObject.SetActive(true);

		{
			var cards = PVPCardForBattle.AllCard;
			float hideTime = 0.5f;
			Coroutine cardHideRoutine = null;
			for (int i = 0; i < cards.Count; i++)
			{
				// Every card fades over the same hideTime, so waiting hideTime once covers all of
				// them.
				cardHideRoutine = cards[i].HideTransparent(hideTime, true);
			}

			yield return new WaitForSeconds(hideTime);
		}

		// Waits here so that m_ScoreDelta and m_PackRewards are filled before the popup reads
		// them.
		while (!pass)
			yield return null;

		int tween = LeanTween.value(m_BGSprite.gameObject, m_BGSprite.color, Color.white, 1f)
			.setOnUpdate((Color col) => { m_BGSprite.color = col; }).uniqueId;

		while (ExtendMethod.IsTweening(tween))
			yield return null;

		bool wait = true;

		LeanTween.moveLocalY(resultObject.transform.parent.gameObject, 300f, 0.2f);

		GameExtend.RemoveEmptyReward(m_PackRewards);
		LSHandler.AlterSidianRP data;
		// Without a record for the current season, the popup is skipped and the routine moves
		// straight on to the pack rewards.
		if (LSHandler.Inst.m_AlterSidianRP.TryGetValue(LSHandler.Inst.m_PVPSeasonID, out data))
		{
			MonoSingle<PVPBattleResultPopup>.mThis.Show(bWin, data.iScore, m_ScoreDelta, m_PackRewards, () => wait = false);
		}
		else
		{
			wait = false;
		}
		while (wait)
			yield return null;

		// The pack rewards are shown one screen at a time. Each close callback removes the head
		// entry and releases the wait, so the next screen opens only after the last one closes.
		if (m_PackRewards.Count > 0)
		{
			List<List<LSHandler.Reward>> rewardlist = new List<List<LSHandler.Reward>>();
			rewardlist.AddRange(m_PackRewards.Values);
			while (rewardlist.Count > 0)
			{
				wait = true;
				MonoSingle<DarkBravatiaRewardScreen>.mThis.Show(rewardlist[0], () =>
				{
					rewardlist.RemoveAt(0);
					wait = false;
				});
				
				while (wait)
					yield return null;
			}
		}

		// Cleared just before leaving, so BattleStarted reads true for the whole end presentation.
		m_BattleStarted = false;

		PVPMainSceneLogic.MoveToLobby();
	}

	Coroutine BattleEndDirection(BattleEndType endType)
	{
		return StartCoroutine(BattleEndDirectionRoutine(endType));
	}

	/// <summary>
	/// Warms the attack, bullet and hit effects and sounds of each actor's normal skill. It does
	/// the same for the special skill only where one exists.
	/// </summary>
	void PreLoadVfx(PVPActor[,] allyDatas, PVPActor[,] enemyDatas)
	{
		List<PVPActor> AllActors = ListPool<PVPActor>.Get();
		allyDatas.GetListNotNull(ref AllActors);
		enemyDatas.GetListNotNull(ref AllActors);

		for(int i = 0; i < AllActors.Count; i++)
		{
			string name = AllActors[i].NormalSkill.SkillTBL.AttackVFX;
			VfxPreLoad(name);
			name = AllActors[i].NormalSkill.SkillTBL.BulletVFX;
			VfxPreLoad(name);
			name = AllActors[i].NormalSkill.SkillTBL.HitVFX;
			VfxPreLoad(name);

			string SoundName = AllActors[i].NormalSkill.SkillTBL.AttackSound;
			SoundManager.Inst.ReadyEffect(SoundName);
			SoundName = AllActors[i].NormalSkill.SkillTBL.BulletSound;
			SoundManager.Inst.ReadyEffect(SoundName);
			SoundName = AllActors[i].NormalSkill.SkillTBL.HitSound;
			SoundManager.Inst.ReadyEffect(SoundName);

			if(AllActors[i].SpecialSkill != null)
			{
				name = AllActors[i].SpecialSkill.SkillTBL.AttackVFX;
				VfxPreLoad(name);
				name = AllActors[i].SpecialSkill.SkillTBL.BulletVFX;
				VfxPreLoad(name);
				name = AllActors[i].SpecialSkill.SkillTBL.HitVFX;
				VfxPreLoad(name);

				SoundName = AllActors[i].SpecialSkill.SkillTBL.AttackSound;
				SoundManager.Inst.ReadyEffect(SoundName);
				SoundName = AllActors[i].SpecialSkill.SkillTBL.BulletSound;
				SoundManager.Inst.ReadyEffect(SoundName);
				SoundName = AllActors[i].SpecialSkill.SkillTBL.HitSound;
				SoundManager.Inst.ReadyEffect(SoundName);
			}
		}

		ListPoolHelper.ReleasePoolList(AllActors);
	}

	/// <summary>
	/// Creates eight inactive instances per distinct name under this object and names each instance
	/// after the key, which OnEndEffect uses to find its list. Empty names and names already loaded
	/// are skipped. A missing resource logs an error and stores nothing, so GetEffect returns null
	/// for that name.
	/// </summary>
	void VfxPreLoad(string _name)
	{
		const int _buildCount = 8;
		if(!_name.IsEmpty() && !m_PreLoadEffects.ContainsKey(_name))
		{
			var _original = Resources.Load<Object>(_name);
			if (_original != null)
			{
				List<GameObject> preLoadEffect = new List<GameObject>();

				for (int i = 0; i < _buildCount; i++)
				{
					var _effect = Instantiate(_original) as GameObject;
					_effect.name = _name;
					_effect.gameObject.SetActive(false);
					_effect.transform.SetParent(this.transform);

					var effect_ = _effect.GetOrAddComponent<PvpVfx>();
					effect_.OnDoEnd = OnEndEffect;

					preLoadEffect.Add(_effect);
				}

				m_PreLoadEffects.Add(_name, preLoadEffect);
			}
			else
			{
				Debug.LogError(SUtil.Format("Not Exist Vfx : {0}", _name));
			}
		}
	}

	/// <summary>
	/// Takes the first stored instance, detaches it from this object, activates it and resets its
	/// transform. An unknown name, such as one whose preload failed, returns null, and SetVfxPos
	/// ignores null.
	/// </summary>
	GameObject GetEffect(string _name ) 
	{
		if(m_PreLoadEffects.ContainsKey(_name))
		{
			var effectList = m_PreLoadEffects[_name];

			var _effect = effectList[0];
			effectList.RemoveAt(0);
			_effect.transform.SetParent(null);
			_effect.SetActive(true);
			_effect.transform.Reset();

			return _effect;
		}

		return null;
	}

	/// <summary>
	/// Deactivates the effect, parents it back under this object and returns it to the list under
	/// its object name. That name was set to the key in VfxPreLoad.
	/// </summary>
	void OnEndEffect(PvpVfx effect)
	{
		effect.gameObject.SetActive(false);
		effect.transform.SetParent(this.transform);

		m_PreLoadEffects[effect.gameObject.name].Add(effect.gameObject);
	}

	/// <summary>
	/// Adds or reuses the SkillCameraDirection on the battle camera. Every call must be paired with
	/// CameraDirectionRelease, because this saves the background colour that the release restores.
	/// </summary>
	public Coroutine CameraDirectionInit(out SkillCameraDirection cam, bool bgBlack = false, float time = 0f, LeanTweenType _type = LeanTweenType.linear)
	{
		cam = m_BattleCam.GetOrAddComponent<SkillCameraDirection>();

		return StartCoroutine(CameraDirectionInitRoutine(cam, time, _type, bgBlack));
	}
	IEnumerator CameraDirectionInitRoutine(SkillCameraDirection cam, float time, LeanTweenType _type, bool bgBlack)
	{
		cam.Init();

		m_SaveBGColor = m_BGSprite.color;
		CanvasGroup group = m_MainCanvas.GetOrAddComponent<CanvasGroup>();
		// With time at 0 the fade is skipped, and the assignments below snap the canvas to hidden
		// and, if bgBlack is set, the background to black at once.
		if(time > 0f)
		{
			int tween = 0;
			if(bgBlack)
			{
				LeanTween.color(m_BGSprite.gameObject, Color.black, time);
			}
			tween = group.TweenAlpha(1f, 0f, time, _type).uniqueId;
			while (ExtendMethod.IsTweening(tween))
				yield return null;
		}

		if(bgBlack)
			m_BGSprite.color = Color.black;

		group.alpha = 0f;
	}


	[SerializeField] Canvas m_MainCanvas;
	/// <summary>
	/// Hide animations run before the battle reveal. Only the last entry's completion starts the
	/// reveal.
	/// </summary>
	[SerializeField] List<ChangeSceneAnimationSetter> m_CombatHideAnimationSetter = new List<ChangeSceneAnimationSetter>();

	/// <summary>
	/// Waits for the camera to restore, then brings back the saved background colour and the canvas
	/// alpha over 30% of time. For example, 0.2 gives a 0.06 s fade. The final assignments make
	/// sure both end exact even when time is 0.
	/// </summary>
	public Coroutine CameraDirectionRelease(SkillCameraDirection cam, float time = 0f, LeanTweenType _type = LeanTweenType.linear)
	{
		return StartCoroutine(CameraDirectionReleaseRoutine(cam, time, _type));
	}
	IEnumerator CameraDirectionReleaseRoutine(SkillCameraDirection cam, float time, LeanTweenType _type )
	{
		CanvasGroup group = m_MainCanvas.GetOrAddComponent<CanvasGroup>();


		yield return cam.Restore(time, _type);
		cam.Release();

		if(time > 0f)
		{
			int tween = 0;
			if(m_SaveBGColor != m_BGSprite.color)
			{
				LeanTween.color(m_BGSprite.gameObject, m_SaveBGColor, time * 0.3f);
			}
			tween = group.TweenAlpha(group.alpha, 1f, time * 0.3f).uniqueId;
			while (ExtendMethod.IsTweening(tween))
				yield return null;
		}



		m_BGSprite.color = m_SaveBGColor;
		group.alpha = 1f;
	}

	/// <summary>
	/// Written by CameraDirectionInitRoutine and read by CameraDirectionReleaseRoutine to restore
	/// the background after a skill.
	/// </summary>
	Color m_SaveBGColor;
	void SetVfxPos(Transform targetTrans, GameObject vfx)
	{
		if (vfx != null)
		{
			vfx.transform.position = targetTrans.position + m_EffectAdjustPos;
		}
	}

	void SetVfxPos(PVPCardForBattle target, GameObject vfx)
	{
		SetVfxPos(target.transform, vfx);
	}

	/// <summary>
	/// Counts the remaining tie-breaks for the side in m_TurnAdvantageType. AttackRoutine uses both
	/// fields to alternate ties between the two camps, and each battle start resets them.
	/// </summary>
	private int m_TurnAdvantageCount = 0;
	public enum TurnAdvantageType
	{
		none = 0,
		Enemy,
		Ally,
	}
	private TurnAdvantageType m_TurnAdvantageType = TurnAdvantageType.none;

	Coroutine UnderEffectDisplay(PVPCardForBattle owner, List<PVPCardForBattle> targets, SkillRef _skill, SkillCameraDirection cam)
	{
		return StartCoroutine(UnderEffectDisplayRoutine(owner, targets, _skill, cam));
	}

	/// <summary>
	/// Computes the amount per target from the skill's category; a skill in none of the three
	/// categories gives 0, which counts as a miss. At most one sound plays per skill: the hit sound
	/// if any target was hit, otherwise the miss sound. Only the routines of the last target are
	/// kept and waited on.
	/// </summary>
	IEnumerator UnderEffectDisplayRoutine(PVPCardForBattle owner, List<PVPCardForBattle> targets, SkillRef _skill, SkillCameraDirection cam)
	{
		Coroutine camRoutine = null;
		Coroutine actorRoutine = null;
		Coroutine textRoutine = null;
		int HitSoundCount = 0;
		int MissSoundCount = 0;
		for (int i = 0; i < targets.Count; i++)
		{
			var target = targets[i];
			int damage = 0;
			if (_skill.IsPhygicalSkill)
			{
				damage = CombatFomula.Physical_Damge(owner.Actor, target.Actor, _skill.SkillTBL);
			}
			else if(_skill.IsMagicalSkill)
			{
				damage = CombatFomula.Magical_Damge(owner.Actor, target.Actor, _skill.SkillTBL);
			}
			else if(_skill.IsHealSkill)
			{
				damage = CombatFomula.Heal_Damage(owner.Actor, _skill.SkillTBL);
			}

			#region HIT_EFFECT

			if (damage > 0)
			{
				var hitVfx = GetEffect(_skill.SkillTBL.HitVFX);
				SetVfxPos(target, hitVfx);

				HitSoundCount++;
			}
			else
			{
				MissSoundCount++;
			}
			#endregion HIT_EFFECT

			// A heal always shows text and applies UnderHeal, even for 0. Damage of 0 makes the
			// target evade without a camera shake.
			if (_skill.IsHealSkill)
			{
				textRoutine = HealPrint(target, damage);
				actorRoutine = target.UnderHeal(owner, damage);
			}
			else
			{
				textRoutine = DamagePrint(target, damage);
				if (damage > 0)
				{
					camRoutine = cam.CamShake();
					actorRoutine = target.UnderAttack(owner, damage);
				}
				else
				{
					actorRoutine = target.Evade(owner);
				}
			}
		}

		if (HitSoundCount > 0)
			SoundManager.Inst.PlayEffect(_skill.SkillTBL.HitSound);
		else if (MissSoundCount > 0)
			SoundManager.Inst.PlayEffect(_skill.SkillTBL.MissSound);

		yield return actorRoutine;
		yield return camRoutine;
		yield return textRoutine;
	}

	IEnumerator DoSkillRoutine(PVPCardForBattle owner, List<PVPCardForBattle> targets, SkillRef _skill, bool isSpecial, BattleDirectionType directionType)
	{
		// GetValues returns all eight values, and the loop redraws until it gets one other than
		// Random or none, so the result is one of the six concrete types.
		if(directionType == BattleDirectionType.Random)
		{
			var arr = System.Enum.GetValues(typeof(BattleDirectionType));
			int maxEnum = arr.Length;
			do
			{
				directionType = (BattleDirectionType)arr.GetValue(Random.Range(0, maxEnum));
			} while (directionType == BattleDirectionType.Random || directionType == BattleDirectionType.none);
		}
		MonoSingle<BattleElapseTimeText>.mThis.DirectionType = directionType;
		SkillCameraDirection cam; yield return CameraDirectionInit(out cam, false, 0.5f, LeanTweenType.linear);

		// The cast decides the branch: for example, CloseType3 (3) plays close and BulletType101
		// (101) plays bullet.
		bool isClose = ((int)directionType < 100);
		if(isClose)		// Close Attack
		{
			yield return StartCoroutine( DoAttackCloseRoutine(owner, targets, _skill, isSpecial, cam, directionType));
		}
		else
		{
			yield return StartCoroutine( DoAttackBulletRoutine(owner, targets, _skill, isSpecial, cam, directionType));
		}

		yield return CameraDirectionRelease(cam, 0.2f, LeanTweenType.linear);
	}

	IEnumerator DoAttackCloseRoutine(PVPCardForBattle owner, List<PVPCardForBattle> targets, SkillRef _skill, bool isSpecial, SkillCameraDirection cam, BattleDirectionType directionType)
	{
		// With the direction option on, a special skill first shows its banner for 1.5 s, entering
		// from the right for enemies. With the option off, every close skill falls back to
		// CloseType1.
		if(!LSHandler.Inst.clientData.DisableSkillDirection)
		{
			if(isSpecial)
			{
				yield return MonoSingle<PVPSkillDirectionImage>.mThis.DoDirection(owner, _skill, (owner.isEnemy ? PVPSkillDirectionImage.StartDirection.Right : PVPSkillDirectionImage.StartDirection.Left), 1.5f);
			}
		}
		else
		{
			directionType = BattleDirectionType.CloseType1;
		}
		switch(directionType)
		{
		case BattleDirectionType.CloseType1:
			yield return StartCoroutine(CloseRoutine_Type1(owner, targets, _skill, cam));
			break;
		case BattleDirectionType.CloseType2:
			yield return StartCoroutine(CloseRoutine_Type2(owner, targets, _skill, cam));
			break;
		case BattleDirectionType.CloseType3:
			yield return StartCoroutine(CloseRoutine_Type3(owner, targets, _skill, cam));
			break;
		}
	}

	IEnumerator CloseRoutine_Type1(PVPCardForBattle owner, List<PVPCardForBattle> targets, SkillRef skill, SkillCameraDirection cam)
	{
		// The approach and return use only the first target, even for skills with several targets.
		yield return owner.MoveToTarget(targets[0], 100f, 0.3f);
		yield return new WaitForSeconds(0.2f);
		yield return InvokeSkill(owner, targets, skill, cam, null);

		yield return owner.MoveBack(0.3f);
	}

	IEnumerator CloseRoutine_Type2(PVPCardForBattle owner, List<PVPCardForBattle> targets, SkillRef skill, SkillCameraDirection cam)
	{
		yield return owner.MoveToTarget(targets[0], 100f, 0.3f);
		yield return new WaitForSeconds(0.2f);
		yield return InvokeSkill(owner, targets, skill, cam, null);

		yield return owner.MoveBack(0.3f);
	}

	IEnumerator CloseRoutine_Type3(PVPCardForBattle owner, List<PVPCardForBattle> targets, SkillRef skill, SkillCameraDirection cam)
	{
		Coroutine camRoutine = null;

		// Zooms in on the owner and follows it. The second focus is started without waiting, so it
		// runs alongside the approach and is waited on afterwards.
		yield return cam.FocusCam(owner, 0.8f, 0.3f, LeanTweenType.easeInQuart, LeanTweenType.easeInQuart);
		cam.FollowTarget = owner.m_Trans;
		yield return new WaitForSeconds(0.5f);
		camRoutine = cam.FocusCam(owner, 0.2f, 0.3f, LeanTweenType.easeOutBack, LeanTweenType.linear);
		yield return owner.MoveToTarget(targets[0], 100f, 0.3f);
		yield return camRoutine;

		cam.FollowTarget = null;
		yield return new WaitForSeconds(0.2f);

		yield return InvokeSkill(owner, targets, skill, cam, null);

		// The restore is started without waiting, so it plays together with the move back.
		cam.Restore(0.25f, LeanTweenType.easeOutExpo);
		yield return owner.MoveBack(0.3f);
	}

	Coroutine InvokeSkill(PVPCardForBattle owner, List<PVPCardForBattle> targets, SkillRef skill, SkillCameraDirection cam, GameObject bullet)
	{
		return StartCoroutine(InvokeSkillRoutine(owner, targets, skill, cam, bullet));		
	}

	/// <summary>
	/// Places the attack effect on the owner and rotates it 180 degrees for enemy attackers. With a
	/// bullet, it flies the bullet to the targets' centre in 0.2 s and ends it. Without one, the
	/// hit display starts from the owner's attack callback and is awaited after the attack.
	/// </summary>
	IEnumerator InvokeSkillRoutine(PVPCardForBattle owner, List<PVPCardForBattle> targets, SkillRef skill, SkillCameraDirection cam, GameObject bullet)
	{
		var vfx = GetEffect( skill.SkillTBL.AttackVFX );
		SetVfxPos(owner.transform, vfx);
		if (vfx != null)
		{
			if (owner.isEnemy)
				vfx.transform.eulerAngles = new Vector3(0f, 0f, 180f);
		}

		SoundManager.Inst.PlayEffect( skill.SkillTBL.AttackSound ); // attack
		if(bullet != null)
		{
			var attackTween = LeanTween.move(bullet, targets.CenterPos() + m_EffectAdjustPos, 0.2f).uniqueId;

			while (ExtendMethod.IsTweening(attackTween))
				yield return null;

			bullet.GetComponent<PvpVfx>().DoEnd();

		}
		else
		{
			Coroutine underAttack = null;
			var attack = owner.DoAttackClose( skill, cam, () => 
				{
					underAttack = UnderEffectDisplay(owner, targets, skill, cam);
				});

			yield return attack;
			// If the attack's callback never fires, underAttack stays null and this yield waits
			// only one frame.
			yield return underAttack;
		}
	}

	IEnumerator DoAttackBulletRoutine(PVPCardForBattle owner, List<PVPCardForBattle> targets, SkillRef skill, bool isSpecial, SkillCameraDirection cam, BattleDirectionType directionType)
	{
		// The bullet is taken, placed and aimed before the banner, so it is already on screen
		// while the banner plays.
		var bullet = GetEffect( skill.SkillTBL.BulletVFX);
		#region BULLET

		SetVfxPos( owner.m_Trans, bullet);

		bullet.transform.LookAt(targets.CenterPos() + m_EffectAdjustPos, Vector3.back);

		SoundManager.Inst.PlayEffect( skill.SkillTBL.BulletSound ); // attack

		if(!LSHandler.Inst.clientData.DisableSkillDirection)
		{
			if(isSpecial)
			{
				yield return MonoSingle<PVPSkillDirectionImage>.mThis.DoDirection(owner, skill, (owner.isEnemy ? PVPSkillDirectionImage.StartDirection.Right : PVPSkillDirectionImage.StartDirection.Left), 1.5f);
			}
		}
		else
		{
			// With the direction option off, every bullet skill falls back to BulletType100.
			directionType = BattleDirectionType.BulletType100;
		}
		// Each branch ends with the hit display, and the whole routine then holds for another
		// second before the camera is released.
		switch(directionType)
		{
		case BattleDirectionType.BulletType100:
			yield return StartCoroutine(BulletRoutine_Type100(owner, targets, skill, cam, bullet));
			break;
		case BattleDirectionType.BulletType101:
			yield return StartCoroutine(BulletRoutine_Type101(owner, targets, skill, cam, bullet));
			break;
		case BattleDirectionType.BulletType102:
			yield return StartCoroutine(BulletRoutine_Type102(owner, targets, skill, cam, bullet));
			break;
		}
		#endregion BULLET

		yield return new WaitForSeconds(1f);
	}

	/// <summary>
	/// Waits a fixed second, then flies the bullet with the camera unchanged.
	/// </summary>
	IEnumerator BulletRoutine_Type100(PVPCardForBattle owner, List<PVPCardForBattle> targets, SkillRef skill, SkillCameraDirection cam, GameObject bullet)
	{
		yield return new WaitForSeconds(1f);
		yield return InvokeSkill(owner, targets, skill, cam, bullet);

		yield return UnderEffectDisplay(owner, targets, skill, cam);
	}

	IEnumerator BulletRoutine_Type101(PVPCardForBattle owner, List<PVPCardForBattle> targets, SkillRef skill, SkillCameraDirection cam, GameObject bullet)
	{
		// Focuses on the owner, then moves the focus to the targets before the bullet flies.
		yield return cam.FocusCam(owner, 0.8f, 0.3f, LeanTweenType.easeInQuart, LeanTweenType.easeInQuart);
		yield return new WaitForSeconds(1f);

		yield return cam.FocusCam(targets, 0.5f, 0.18f, LeanTweenType.easeOutQuart, LeanTweenType.linear);
		yield return InvokeSkill(owner, targets, skill, cam, bullet);

		yield return UnderEffectDisplay(owner, targets, skill, cam);
	}

	IEnumerator BulletRoutine_Type102(PVPCardForBattle owner, List<PVPCardForBattle> targets, SkillRef skill, SkillCameraDirection cam, GameObject bullet)
	{
		yield return cam.FocusCam(owner, 0.8f, 0.3f, LeanTweenType.easeInQuart, LeanTweenType.easeInQuart);
		yield return new WaitForSeconds(1f);
		// Unlike Type101, this returns the camera to its base view before focusing on the targets.
		yield return cam.Restore(0.3f, LeanTweenType.easeOutExpo);
		yield return cam.FocusCam(targets, 0.5f, 0.2f, LeanTweenType.easeOutQuart, LeanTweenType.linear);
		yield return InvokeSkill(owner, targets, skill, cam, bullet);

		yield return UnderEffectDisplay(owner, targets, skill, cam);
	}
	#region USE_SKILL
	Coroutine Attack()
	{
		return StartCoroutine(AttackRoutine());
	}

	/// <summary>
	/// Runs one attack, then either starts the end presentation or chains to the next queued
	/// attack. The next attack is awaited inside this one, so m_AttackCoroutine stays non-null
	/// across the chain.
	/// </summary>
	IEnumerator AttackRoutine()
	{
		// Picks the attacker. Special requests come first. Otherwise the normal queue is sorted by
		// elapse time and the cards tied with the first are gathered, with a single card winning
		// outright.
		PVPCardForBattle owner = null;
		SkillRef skill = null;
		bool IsSpecial = false;
						
		// 공격자 선정
		if(SpecialReverdCards.Count > 0)
		{
			IsSpecial = true;
			owner = SpecialReverdCards[0];
			SpecialReverdCards.RemoveAt(0);
			skill = owner.SpecialSkill;
		}
		else if(AttackReservedCards.Count > 0)
		{
			SkillHelper.SortAttackElapseTimeBigger(AttackReservedCards);
			var list = ListPool<PVPCardForBattle>.Get();
			var firstCard = AttackReservedCards[0];
			TargetListHelper.GetSameElapseTime(AttackReservedCards, firstCard.CurrentElapseTime, ref list);
			if(list.Count == 1)
			{
				owner = list[0];
			}
			else
			{
				var SameCampList = ListPool<PVPCardForBattle>.Get();
				var OppositeCampList = ListPool<PVPCardForBattle>.Get();
				TargetListHelper.GetSameCampList(list, true, ref SameCampList);
				TargetListHelper.GetSameCampList(list, false, ref OppositeCampList);
				// Ties spanning both camps alternate. The first side is random with one pick, then
				// each side gets two picks in a row. For example, if the first draw is Ally, the
				// picks come from OppositeCampList, SameCampList, SameCampList, OppositeCampList,
				// OppositeCampList, and so on.
				if(SameCampList.Count > 0 && OppositeCampList.Count > 0)
				{
					if(m_TurnAdvantageType == TurnAdvantageType.none)
					{
						m_TurnAdvantageType = (Random.Range(0, 2) == 0 ? TurnAdvantageType.Ally : TurnAdvantageType.Enemy);
						m_TurnAdvantageCount = 1;
					}

					--m_TurnAdvantageCount;
					if(m_TurnAdvantageType == TurnAdvantageType.Ally)
					{
						owner = OppositeCampList[0];

						if(m_TurnAdvantageCount <= 0)
						{
							m_TurnAdvantageType = TurnAdvantageType.Enemy;
							m_TurnAdvantageCount = 2;
						}
					}
					else if(m_TurnAdvantageType == TurnAdvantageType.Enemy)
					{
						owner = SameCampList[0];
						if(m_TurnAdvantageCount <= 0)
						{
							m_TurnAdvantageType = TurnAdvantageType.Ally;
							m_TurnAdvantageCount = 2;
						}
					}
				}
				else if(SameCampList.Count > 0)
				{
					owner = SameCampList[0];
				}
				else if(OppositeCampList.Count > 0)
				{
					owner = OppositeCampList[0];
				}
				ListPoolHelper.ReleasePoolList(SameCampList);
				ListPoolHelper.ReleasePoolList(OppositeCampList);
			}
			ListPoolHelper.ReleasePoolList(list);
			AttackReservedCards.Remove(owner);
			skill = owner.NormalSkill;
		}

		List<PVPCardForBattle> targets = ListPool<PVPCardForBattle>.Get();
		FindSkillTarget(owner, skill, ref targets);
		if (targets.Count > 0 && owner.isLive)
		{
			// Freezes the battle clock for the whole presentation so that no card gains time while
			// this attack plays.
			m_IsEnableUpdateBattleTime = false;

			#region FIlter...
			List<PVPCardForBattle> WorkCardList = ListPool<PVPCardForBattle>.Get();
			WorkCardList.Clear();
			WorkCardList.AddRange(targets);
			// The attacker is added when it is not already a target, so it stays visible while the
			// other cards fade out.
			if (!WorkCardList.Contains(owner))
				WorkCardList.Add(owner);

			yield return new WaitForSeconds(0.2f);
			yield return StartCoroutine(ShowHideCardsRoutine(WorkCardList, false, 0.2f));
			yield return new WaitForSeconds(0.3f);
			// A special skill resets SP, the reserved flag and the elapse time to 0. A normal
			// skill subtracts Atk_Spd_Max, so the excess carries over: if the maximum were 1000,
			// an elapse time of 1200 would leave 200.
			if(IsSpecial)	
			{
				owner.CurrentSP = 0;
				owner.SpecialSkill.IsReserved = false;		// true는 실패하지 않는경우가 존재함
				owner.CurrentElapseTime = 0;
			}
			else
				owner.CurrentElapseTime -= PvPSetting.Inst.Atk_Spd_Max;
			yield return  StartCoroutine(DoSkillRoutine(owner, targets, skill, IsSpecial, (BattleDirectionType)skill.SkillTBL.DirectionType) );

			Coroutine deathRoutine = null;
			for (int i = 0; i < targets.Count; i++)
			{
				var target = targets[i];
				// Dead targets are removed from both queues so they never act. Each dead card
				// returns to the pool when its death routine finishes, and only the last death
				// routine is waited on.
				if (!target.isLive)
				{
					AttackReservedCards.Remove(target);
					SpecialReverdCards.Remove(target);

					if(target.isEnemy)
						SoundManager.Inst.PlayEffect(SoundEffect.BATTLE_ENEMY_DIE);
					else
						SoundManager.Inst.PlayEffect(SoundEffect.BATTLE_USER_DIE);

					deathRoutine = target.DoDeath( () =>
					{
						MonoPoolObjectHelper.ReleasePoolObject(target);
					});
				}
			}

			yield return deathRoutine;

			ListPoolHelper.ReleasePoolList(targets);
			yield return new WaitForSeconds( 0.2f );
			yield return StartCoroutine(ShowHideCardsRoutine(WorkCardList, true, 0.3f));
			ListPoolHelper.ReleasePoolList(WorkCardList);
			m_IsEnableUpdateBattleTime = true;
			#endregion FIlter...
		}
		else
		{
			Debug.LogError("타겟팅 실패");

			// Clears the special reservation even though no skill ran, so the card can request a
			// special skill again.
			if(owner.SpecialSkill != null)
				owner.SpecialSkill.IsReserved = false;		// true는 실패하지 않는경우가 존재함
		}

		// Ends the battle once one side has no live cards or an end type was stored by
		// SetBattleEnd. Otherwise, if more cards are queued, it chains straight into the next
		// attack without waiting for Update.
		BattleEndType end = CheckBattleEnd();
		if(end != BattleEndType.none)
		{
			BattleEndDirection(end);
		}
		else if(AttackReservedCards.Count > 0 || SpecialReverdCards.Count > 0)
		{
			m_AttackCoroutine = Attack();
			yield return m_AttackCoroutine;
		}
		m_AttackCoroutine = null;

	}
	#endregion USE_SKILL

	#region TARGETING_SYSTEM
	/// <summary>
	/// Types 2 and 7 draw from live allies and the rest from live enemies. none matches no case, so
	/// it yields false.
	/// </summary>
	public enum TargetingTypes
	{
		none = 0,
		Enemy_Basic_Targeting = 1,
		Ally_Low_HP_Rate_Targeting = 2,
		Enemy_Face_Targeting = 3,
		Enemy_Low_HP_Targeting = 4,
		Enemy_Broad_Targeting = 5,
		Enemy_Face_Rear_Targeting = 6,
		Ally_Board_Targeting = 7,
	}

	bool IsTargetAlly(TargetingTypes _type)
	{
		switch (_type)
		{
			case TargetingTypes.Ally_Low_HP_Rate_Targeting:
			case TargetingTypes.Ally_Board_Targeting:
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// Fills the source list by side and dispatches on the type. The targets are appended to
	/// outTargetList, and the pooled source list is always returned before the method exits.
	/// </summary>
	public bool GetTargetList(PVPCardForBattle _me, TargetingTypes _type, ref List<PVPCardForBattle> outTargetList)
	{
		bool result = false;
		bool IsAlly = IsTargetAlly(_type);
		
		List<PVPCardForBattle> sourceTargetList = ListPool<PVPCardForBattle>.Get();
		if (IsAlly)
			PVPCardForBattle.FindLiveAlly(_me, ref sourceTargetList);
		else
			PVPCardForBattle.FindLiveEnemy(_me, ref sourceTargetList);

		switch (_type)
		{
			case TargetingTypes.Enemy_Basic_Targeting:
				result = Enemy_Basic_Targeting(_me, sourceTargetList, ref outTargetList);
				break;

			case TargetingTypes.Ally_Low_HP_Rate_Targeting:
				result = Ally_Low_HP_Rate_Targeting(_me, sourceTargetList, ref outTargetList);
				break;
			case TargetingTypes.Enemy_Face_Targeting:		// 정면 : 자기 자신의 행과 열이 같은 적. 정면 타겟이 없으면 후열
				result = Enemy_Face_Targeting(_me, sourceTargetList, ref outTargetList);
				break;
			case TargetingTypes.Enemy_Low_HP_Targeting:		// 현재 체력이 가장 낮은 적 랜덤 (동률일경우 LUK 낮은 순)
				result = Enemy_Low_HP_Targeting(_me, sourceTargetList, ref outTargetList);
				break;
			case TargetingTypes.Enemy_Broad_Targeting:		// 적 전체
				result = Enemy_Broad_Targeting(_me, sourceTargetList, ref outTargetList);
				break;
			case TargetingTypes.Enemy_Face_Rear_Targeting:	// 정면의 적 (출력된 적 덱의 맨 후열에서 선택)
				result = Enemy_Face_Rear_Targeting(_me, sourceTargetList, ref outTargetList);
				break;
			case TargetingTypes.Ally_Board_Targeting:		// 메인덱의 시디안 전체
				result = Ally_Board_Targeting(_me, sourceTargetList, ref outTargetList);
				break;
		}

		ListPoolHelper.ReleasePoolList(sourceTargetList);

		return result;
	}

	/// <summary>
	/// Picks a single nearest target. Among equally near cards, an enemy attacker takes the one
	/// with the highest x position and an ally attacker the one with the lowest.
	/// </summary>
	bool Enemy_Basic_Targeting(PVPCardForBattle _me, List<PVPCardForBattle> sourceTargetList, ref List<PVPCardForBattle> outTargetList)
	{
		TargetListHelper.SortDistanceNear(sourceTargetList, _me);

		float firstDistance = TargetListHelper.DistanceTo( sourceTargetList[0], _me);
		List<PVPCardForBattle> equalList = ListPool<PVPCardForBattle>.Get();
		TargetListHelper.GetSameDistanceList(sourceTargetList, _me.m_Trans, firstDistance, ref equalList);

		//  enemy 이면 x가 높은 순 .. 오른주 남이 먼저 공격.. ally이면 x가 낮은 순... 왼쪽부터 먼저 공격
		if (_me.isEnemy)
		{
			TargetListHelper.SortXPosHigh(equalList);
		}
		else
		{
			TargetListHelper.SortXPosLow(equalList);
		}

		outTargetList.Add(equalList[0]);
		ListPoolHelper.ReleasePoolList(equalList);

		return true;
	}
	/// <summary>
	/// Picks a single ally with the lowest HP rate, chosen at random among those tied. Random.Range
	/// with an int upper bound excludes the count, so every index in the tie can be drawn.
	/// </summary>
	bool Ally_Low_HP_Rate_Targeting(PVPCardForBattle _me, List<PVPCardForBattle> sourceTargetList, ref List<PVPCardForBattle> outTargetList)
	{
		TargetListHelper.SortHPRateLow(sourceTargetList);

		List<PVPCardForBattle> samaTarget = ListPool<PVPCardForBattle>.Get();
		TargetListHelper.GetSameHPRateList(sourceTargetList, sourceTargetList[0].HP_Rate, ref samaTarget);

		outTargetList.Add(samaTarget[Random.Range(0, samaTarget.Count)]);

		ListPoolHelper.ReleasePoolList(samaTarget);

		return true;
	}
	/// <summary>
	/// Tries the front target first and falls back to the rear one. It returns false, adding
	/// nothing, when neither exists, which lets FindSkillTarget fall back to the skill's second
	/// targeting type.
	/// </summary>
	bool Enemy_Face_Targeting(PVPCardForBattle _me, List<PVPCardForBattle> sourceTargetList, ref List<PVPCardForBattle> outTargetList)
	{
		PVPCardForBattle faceFirst = TargetListHelper.FaceTarget(_me, sourceTargetList, true);
		if(faceFirst != null)
		{
			outTargetList.Add(faceFirst);
			return true;
		}
		else
		{
			PVPCardForBattle faceSecond = TargetListHelper.FaceTarget(_me, sourceTargetList, false);
			if(faceSecond != null)
			{
				outTargetList.Add(faceSecond);
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Picks the lowest current HP. A tie is broken by the lowest Luk, and any tie still left is
	/// broken at random.
	/// </summary>
	bool Enemy_Low_HP_Targeting(PVPCardForBattle _me, List<PVPCardForBattle> sourceTargetList, ref List<PVPCardForBattle> outTargetList)
	{
		TargetListHelper.SortHPLow(sourceTargetList);

		List<PVPCardForBattle> samaTarget = ListPool<PVPCardForBattle>.Get();
		TargetListHelper.GetSameHPList(sourceTargetList, sourceTargetList[0].CurrentHP, ref samaTarget);
		if(samaTarget.Count > 1)
		{
			TargetListHelper.SortLuckyLow(samaTarget);
			List<PVPCardForBattle> luckySameList = ListPool<PVPCardForBattle>.Get();
			TargetListHelper.GetSameLuckyList(samaTarget, samaTarget[0].Actor.Luk, ref luckySameList);
			outTargetList.Add(luckySameList[Random.Range(0, luckySameList.Count)]);
			ListPoolHelper.ReleasePoolList(luckySameList);
		}
		else
			outTargetList.Add(samaTarget[0]);

		ListPoolHelper.ReleasePoolList(samaTarget);
		return true;
	}
	/// <summary>
	/// Adds every live enemy, so the skill hits all of them and the close routines approach the
	/// first one.
	/// </summary>
	bool Enemy_Broad_Targeting(PVPCardForBattle _me, List<PVPCardForBattle> sourceTargetList, ref List<PVPCardForBattle> outTargetList)
	{
		outTargetList.AddRange(sourceTargetList);
		return true;
	}
	/// <summary>
	/// Looks only for the rear face target, with no front fallback, so it returns false when there
	/// is none.
	/// </summary>
	bool Enemy_Face_Rear_Targeting(PVPCardForBattle _me, List<PVPCardForBattle> sourceTargetList, ref List<PVPCardForBattle> outTargetList)
	{
		PVPCardForBattle faceSecond = TargetListHelper.FaceTarget(_me, sourceTargetList, false);
		if(faceSecond != null)
		{
			outTargetList.Add(faceSecond);
			return true;
		}

		return false;
	}
	/// <summary>
	/// Adds every live card on the attacker's own side.
	/// </summary>
	bool Ally_Board_Targeting(PVPCardForBattle _me, List<PVPCardForBattle> sourceTargetList, ref List<PVPCardForBattle> outTargetList)
	{
		outTargetList.AddRange(sourceTargetList);
		return true;
	}
	#endregion TARGETING_SYSTEM
}
