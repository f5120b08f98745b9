/*
 * Runs the PvP lobby scene: it builds the player's team panel and a horizontally snapped row of
 * pooled enemy team cards from LSHandler data, and handles battle start, deck edits, enemy list
 * refresh and AP charge prompts. SceneInit builds the pool and both teams. Start then waits for
 * enemy cards and chooses which card to focus: the one saved before a battle, or else the first
 * enemy that can still battle. The static m_SaveSelectEnemyIndex carries that choice across the
 * load of the BattlePVP scene and back. Server calls report success with a null result argument,
 * and the battle and refresh flows re-enable the button they lock on every cancel or error path.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using STExtensions;


public class BattleLobbyLogic : LSSceneLogicSingle<BattleLobbyLogic>
{
	/// <summary>
	/// Outcome passed to MsgBox_APChargeOrRemove's callback: Fail on a server error or too few dark
	/// crystals, ChargeOK after an AP charge, RemoveOK after the actor's deck slot was cleared.
	/// </summary>
	public enum ChargeResultType
	{
		Fail,
		ChargeOK,
		RemoveOK,
	}	

	//----------------------------------------------------
	[SerializeField]
	RectTransform		m_EnemyRootTrans		= null;
	[SerializeField]
	PvpLobbyTeamUI		m_MyTeamUI				= null;

	//BattleButtons
	[SerializeField]
	STButton			m_EnemyRefreshButton	= null;
	[SerializeField]
	STButton			m_RankingButton			= null;
	[SerializeField]
	STText				m_RefreshEnemyListPriceText = null;
	[SerializeField]
	GameObject			m_FreeRreshRemainRoot	= null;
	[SerializeField]
	STText				m_FreeRreshRemainText	= null;

	[SerializeField]
	GameObject			m_LeftArrow;
	[SerializeField]
	GameObject			m_RightArrow;
	[SerializeField]
	ScrollRectSnap		m_ScrollSnap;

	[SerializeField]
	public Material		m_GrayScaleMat = null;

	/// <summary>
	/// Static so it outlives the scene change: DoBattle stores the chosen card's index just before
	/// loading BattlePVP, and Start reads it once on return and resets it to -1, which means no
	/// saved choice.
	/// </summary>
	static public int m_SaveSelectEnemyIndex = -1;

	/// <summary>
	/// Index of the card snapped into view; -1 before Start picks one or when no enemy can battle.
	/// </summary>
	private int			m_CurrentEnemyListIndex = -1;	


	//----------------------------------------------------
	long m_ToDay;

	/// <summary>
	/// Pooled cards in the enemy dictionary's key order; a card's position here equals the index
	/// passed to its Init.
	/// </summary>
	List<EnemyTeamUI>	m_EnemyList = new List<EnemyTeamUI>();

	/// <summary>
	/// Flag whose iValue is the server time of the last free refresh, in the same milliseconds as
	/// serverTime; null when the flag is absent.
	/// </summary>
	LSHandler.Flag		m_FreeRefreshedTime;

	//-----------------------------------------------------
	LSHandler.EnemyRefreshType				CurrentRefreshType
	{
		// Free when no free refresh is recorded or strictly more than the reset window has passed;
		// e.g. with a 3600 s window, a flag 3,600,001 ms old gives free, while one exactly
		// 3,600,000 ms old still costs dark crystals.
		get
		{
			if (m_FreeRefreshedTime == null)
			{
				return LSHandler.EnemyRefreshType.free;
			}
			else if (
				LSHandler.Inst.serverTime - m_FreeRefreshedTime.iValue > PvPSetting.Inst.PvPBattleList_Free_Reset_Sec * 1000)
			{
				return LSHandler.EnemyRefreshType.free;
			}
			
			return LSHandler.EnemyRefreshType.DarkCrystal;
		}
	}

	//-----------------------------------------------------

	protected override void SceneInit()
	{
		// The pool must exist before BuildEnemyTeams draws cards from it.
		MonoPoolObject.BuildPool<EnemyTeamUI>(20);
		BuildAllyTeam();
		BuildEnemyTeams(LSHandler.m_PVPEnemys);

		MonoSingle<PvpActorSelectUI>.mThis.Init();

		// Reads the free-refresh flag and, when a paid refresh applies, starts the once-per-second
		// countdown.
		StartCheckEnemyListFreeRefreshTime();

		SoundManager.Inst.PlayBGM(SoundBGM.PVP_HOME, true);

		base.SceneInit();

		SceneManager.Inst.SetBackButtonDelegate(PVPMainSceneLogic.MoveToHome);
	}

	/// <summary>
	/// Coroutine that yields each frame while the enemy list is empty, so nothing below runs until
	/// cards exist.
	/// </summary>
	IEnumerator Start()
	{
		while (m_EnemyList.Count == 0)
			yield return null;

		// A saved index takes precedence so the snap opens on the enemy just fought; otherwise the
		// first battle-ready enemy, or -1.
		m_CurrentEnemyListIndex = m_SaveSelectEnemyIndex;
		if (m_CurrentEnemyListIndex == -1)
			m_CurrentEnemyListIndex = FindBattlableEnemyIndex();

		if ( m_ScrollSnap != null)
		{
			m_ScrollSnap.OnMoveEndListItem = OnMoveEndScroll;
			m_ScrollSnap.Init(m_EnemyList.Count, m_CurrentEnemyListIndex);
		}
		
		if (m_SaveSelectEnemyIndex != -1)
		{
			// 지난번 하던 전투가 무승부/패배로 인한 페인트 상태일 위험 때문에 적 리스트 정보가 변할 있음.
			yield return m_EnemyList[m_SaveSelectEnemyIndex].ToGrayAni(0.5f, 1f);

			// After the gray animation, focus moves to the first enemy still able to battle, and
			// the saved index is cleared so it is not reused.
			m_CurrentEnemyListIndex = FindBattlableEnemyIndex();
			m_SaveSelectEnemyIndex = -1;

			if (m_ScrollSnap != null)
			{
				// 두번째 초기화 할 인덱스가 달라질 수 있음.
				m_ScrollSnap.OnMoveEndListItem = OnMoveEndScroll;
				
				// A valid index is reached by animating; with no battle-ready enemy the snap is
				// re-initialised with -1 instead.
				if( m_CurrentEnemyListIndex != -1)
				{
					m_ScrollSnap.DoHMoveTargetIndex(m_CurrentEnemyListIndex);
				}
				else
				{
					m_ScrollSnap.Init(m_EnemyList.Count, m_CurrentEnemyListIndex);
				}
			}
		}

		yield return null;
	}

	/// <summary>
	/// Linear scan for the first card whose PVPData reports IsBattleEnable; -1 when none match or
	/// the list is empty.
	/// </summary>
	int		FindBattlableEnemyIndex()
	{
		for (int i = 0; i < m_EnemyList.Count; i++)
		{
			if (m_EnemyList[i].PVPData.IsBattleEnable() == true)
			{
				return i;
			}
		}

		return -1;
	}

	//-----------------------------------------------------
	void CheckNextDay()
	{
		// Both branches only store the current server day; 0 marks that no day was stored yet.
		if (m_ToDay == 0)
		{
			m_ToDay = LSHandler.Inst.serverOffsetTimeDay;
		}
		else if(m_ToDay != LSHandler.Inst.serverOffsetTimeDay)
		{
			m_ToDay = LSHandler.Inst.serverOffsetTimeDay;
		}
	}


	/// <summary>
	/// Refreshes the actor selection UI and the team info only when the stored day differs from the
	/// server day; it leaves m_ToDay unchanged, so CheckNextDay is what records the new day.
	/// </summary>
	void OnChangeDay()
	{
		if(m_ToDay != LSHandler.Inst.serverOffsetTimeDay)
		{
			// 다음 날이 되어 PvP 패턴 데이터가 변경되었습니다.
			MonoSingle<PvpActorSelectUI>.mThis.Refresh();			
			m_MyTeamUI.RefreshCharacterInfo();				
		}		
	}	

	/// <summary>
	/// Fills a 2x3 grid of positioned actors from the reference data, then flattens it into the
	/// caller's list; the caller owns that pooled list and releases it.
	/// </summary>
	void	BuildTeam(LSHandler.PVPRefereceData _data, ref List<PVPActor> list)
	{
		PVPActor[,] locations = new PVPActor  [2, 3];
		BattlePVPLogic.BuildTeamLocationActors(_data, ref locations);

		ExtendMethod.GetListAll(locations, ref list);
	}

	/// <summary>
	/// Score defaults to the basic PvP score with zero wins and battles unless ranking info exists
	/// for the current season; the deck stays at its default if the PvP deck category is missing,
	/// since TryGetValue's result is not checked. The pooled list is released as soon as Init
	/// returns.
	/// </summary>
	public void BuildAllyTeam()
	{
		List<PVPActor> list = ListPool<PVPActor>.Get();

		BuildTeam(LSHandler.m_MyPVPData, ref list);

		PVPDeck deck;
		LSHandler.m_MyPVPData.m_DecInfos.TryGetValue((int)eDeckCategory.ALTERSIDIAN_PVP, out deck);

		int scroe = PvPSetting.Inst.PvP_Score_Basic;
		int win = 0;
		int count = 0;
		LSHandler.AlterSidianRP CurrentSeasonRankingInfos;
		if (LSHandler.Inst.m_AlterSidianRP.TryGetValue(LSHandler.Inst.m_PVPSeasonID, out CurrentSeasonRankingInfos))
		{
			scroe = CurrentSeasonRankingInfos.iScore;
			win = CurrentSeasonRankingInfos.iWin;
			count = CurrentSeasonRankingInfos.iBattleCount;
		}
		
		m_MyTeamUI.Init(true,
			scroe,
			win,
			count,
			LSHandler.Inst.user.sName,
			LSHandler.Inst.user.idLeaderServant, 
			list,
			deck,
			-1);

		ListPoolHelper.ReleasePoolList(list);
	}

	//----------------------------------------------------
	public void BuildEnemyTeams(Dictionary<long, LSHandler.PVPRefereceData> Enemies)
	{
		// Earlier cards go back to the pool before the list is cleared, so repeated refreshes
		// reuse pooled objects.
		for (int i = 0; i < m_EnemyList.Count; i++)
		{
			MonoPoolObjectHelper.ReleasePoolObject(m_EnemyList[i]);
		}

		m_EnemyList.Clear();

		int index = 0;
		// Each card receives its position index, the total count and the enemy's reference data,
		// which later serves as its PVPData.
		foreach (long eneyInfokey in Enemies.Keys)
		{
			var netEnemyTeamUI = MonoPoolObject.Get<EnemyTeamUI>();
			
			List<PVPActor> list = ListPool<PVPActor>.Get();
			BuildTeam(Enemies[eneyInfokey], ref list); // ready Team Datas


			m_EnemyRootTrans.AddChild(netEnemyTeamUI);
			netEnemyTeamUI.Init(Enemies[eneyInfokey].sName,
				Enemies[eneyInfokey].servantID,
				Enemies[eneyInfokey].iScore,
				Enemies[eneyInfokey].iWin, 
				Enemies[eneyInfokey].iBattleCount, 
				list, 
				index, 
				Enemies.Count, 
				Enemies[eneyInfokey]);


			m_EnemyList.Add(netEnemyTeamUI);

			ListPoolHelper.ReleasePoolList(list);

			++index;
		}
	}

	/// <summary>
	/// Checks the service switch, locks the card's start button, then, if both the player and this
	/// enemy can battle, may show one warning before asking the server to start; success loads
	/// BattlePVP, while an error or cancel calls _CancelCB and unlocks the button.
	/// </summary>
	public void DoBattle(EnemyTeamUI enemyTeamUI, System.Action _CancelCB)
	{
		if (PvPSetting.Inst.PvPBattleOnService <= 0)
		{
			PVPConfirmWindow.Show_OK(DatatableManager.GetUIText(UIText.PVP_NOT_FIGHT_NOW));
			return;
		}

		enemyTeamUI.LockBattleStartButton();

		// Runs only after the server accepts the battle; it sets the statics that are read after
		// the scene load.
		System.Action StartBattleSceneCB = () =>
		{	
			m_SaveSelectEnemyIndex = enemyTeamUI.m_MyIndex;
			BattlePVPLogic.m_EnemyPVPData = enemyTeamUI.PVPData;

			TopBar.Inst.HideAnimation();
			BottomBar.Inst.HideAnimation();

			SceneManager.Inst.LoadSceneAsync("BattlePVP");
		};

		if(LSHandler.m_MyPVPData.IsBattleEnable() && enemyTeamUI.PVPData.IsBattleEnable())
		{
			string dayRewardWarnCheck = null;
			LSHandler.Flag maxDayPvPCountFlag;

			LSHandler.Inst.flags.TryGetValue(PVPFlagTypes.alterSidian_battle_max.ToText(), out maxDayPvPCountFlag);
			LSHandler.Flag registDatFlag;
			LSHandler.Inst.flags.TryGetValue(PVPFlagTypes.alterSidian_battle_date.ToText(), out registDatFlag);
			// The daily cap counts only when the date flag equals today's server day; e.g. with a
			// cap of 5, a count of 5 recorded today warns, but 5 recorded on an earlier day does
			// not.
			if (maxDayPvPCountFlag != null && registDatFlag != null &&
				registDatFlag.iValue == LSHandler.Inst.serverOffsetTimeDay && maxDayPvPCountFlag.iValue >= PvPSetting.Inst.PvPWinRwd_DailyMax)
			{
				dayRewardWarnCheck = DatatableManager.GetUIText(UIText.PVP_LIMMIT_DAY_REWARD_GO_STOP);
			}

			// The class-full warning is checked only when no daily warning was chosen, so at most
			// one message is shown.
			if (dayRewardWarnCheck == null &&
				LSHandler.m_MyPVPData.m_AlterSidianClasses.Count >= LSHandler.Inst.user.AlterClassMaxCount)
			{
				dayRewardWarnCheck = DatatableManager.GetUIText(UIText.ALTERSIDIAN_CLASS_FULL_WARN_BATTLE_REWARD);
			}

			if (dayRewardWarnCheck.IsEmpty() == false)
			{
				// With a warning the player must confirm before the server call; cancelling
				// unlocks the button without any request.
				PVPConfirmWindow.Show_OK_CANCEL(dayRewardWarnCheck,
					()=>
					{
						SceneManager.Inst.ShowLoadingView();
						LSHandler.Inst.doPVPBattleStart(enemyTeamUI.PVPData.uidAlterSidianEnemy, (object error) =>
						{
							SceneManager.Inst.HideLoadingView();

							if (error == null)
							{
								StartBattleSceneCB();
							}
							else
							{
								Debug.LogError(error);

								_CancelCB();
								enemyTeamUI.ResetBattleStartButton();
							}
						});
					},
					()=>
					{
						_CancelCB();
						enemyTeamUI.ResetBattleStartButton();
					});
			}
			else
			{
				SceneManager.Inst.ShowLoadingView();
				LSHandler.Inst.doPVPBattleStart(enemyTeamUI.PVPData.uidAlterSidianEnemy, (object error) =>
				{
					SceneManager.Inst.HideLoadingView();

					if (error == null)
					{
						StartBattleSceneCB();
					}
					else
					{
						Debug.LogError(error);

						_CancelCB();
						enemyTeamUI.ResetBattleStartButton();
					}
				});
			}
			
		}
		else
		{
			// Either side unable to battle ends the flow here with a notice, cancel callback and
			// unlocked button.
			string txt = SUtil.Format(DatatableManager.GetUIText(UIText.PVP_INCLUDE_NO_AP_SIDIAN_TEXT));
			string okbox = DatatableManager.GetUIText(UIText.ALERT_OK);

			PVPConfirmWindow.Show(txt, okbox, null);

			_CancelCB();

			enemyTeamUI.ResetBattleStartButton();
		}
	}

	public void OnClick_ClearMyTeam()
	{
		// Six zero slots; 0 marks an empty slot, as the auto-fill and single-remove paths also
		// use.
		LSHandler.Inst.doSetDeck(new int[6], (object result) =>
		{
			if( result == null)
			{
				BuildAllyTeam();
				MonoSingle<PvpActorSelectUI>.mThis.UpdatePlaceIndexes();
			}
			else
			{
				Debug.LogError(result);
			}
		});
	}

	/// <summary>
	/// Builds a six-slot deck from the actors GetList_GreaterAP keeps with threshold 0, strongest
	/// BP first, padding with 0.
	/// </summary>
	public void OnClick_AutoBatch()
	{
		List<PVPActor> appendingActors = ListPool<PVPActor>.Get(LSHandler.m_MyPVPData.m_AlterSidians.Values);

		List<PVPActor> onApList = ListPool<PVPActor>.Get();

		List<int>		newAppendingActorIndexes = ListPool<int>.Get();

		// on ap servant
		GameExtend.GetList_GreaterAP(appendingActors, 0, ref onApList);

		// Descending BP; e.g. BP 900, 500, 700 gives 900, 700, 500. List.Sort is unstable, so
		// actors with equal BP keep no fixed order.
		onApList.Sort((left, right)=>
		{
			if (left.BP > right.BP)
				return -1;
			if (left.BP < right.BP)
				return 1;

			return 0;
		});

		// new deck
		for (int i = 0; i < 6; ++i)
		{
			// Takes the head of the sorted list each pass; with four eligible actors the deck is
			// their four IDs followed by 0, 0.
			if (onApList.Count > 0)
			{
				newAppendingActorIndexes.Add(onApList[0].idServant);
				onApList.RemoveAt(0);
			}
			else
			{
				newAppendingActorIndexes.Add(0);
			}
		}

		LSHandler.Inst.doSetDeck(newAppendingActorIndexes.ToArray(), (object result) =>
			{
				if (result == null)
				{
					BuildAllyTeam();
					MonoSingle<PvpActorSelectUI>.mThis.UpdatePlaceIndexes();
				}
				else
				{
					Debug.LogError(result);
				}
			});
	}

	public void OnClick_Help()
	{
	}


	


	/// <summary>
	/// TryGetValue writes m_FreeRefreshedTime directly, so a missing flag leaves it null and the
	/// refresh shows as free.
	/// </summary>
	private void StartCheckEnemyListFreeRefreshTime()
	{
		if (LSHandler.Inst.flags.TryGetValue(PVPFlagTypes.alterSidian_refresh_free.ToText(), out m_FreeRefreshedTime))
		{
			if (CurrentRefreshType == LSHandler.EnemyRefreshType.DarkCrystal)
			{
				m_FreeRreshRemainRoot.gameObject.SetActive(true);
				UpdatePriceText(false);
				// Calls UpdateTimeLabel by name every second starting now; the string must match
				// the method name.
				InvokeRepeating("UpdateTimeLabel", 0f, 1f);					
			}
			else
			{
				// Stops any countdown left running from an earlier call, e.g. before a list
				// refresh.
				CancelInvoke("UpdateTimeLabel");
				UpdatePriceText(true);
				m_FreeRreshRemainRoot.gameObject.SetActive(false);
			}
		}
		else
		{
			CancelInvoke("UpdateTimeLabel");
			UpdatePriceText(true);
			m_FreeRreshRemainRoot.gameObject.SetActive(false);
		}
		
	}

	private void UpdateTimeLabel()
	{
		// Remaining time is the window minus elapsed time, floored at 0, then cut to whole
		// seconds; e.g. a 3600 s window with 1,234,000 ms elapsed leaves 2,366,000 ms, which is
		// 2366 s, then split into hours, minutes and seconds by the GameDefine constants.
		long remainTimeMs = (long)Mathf.Max(0, (PvPSetting.Inst.PvPBattleList_Free_Reset_Sec * 1000) - (LSHandler.Inst.serverTime - m_FreeRefreshedTime.iValue));
		remainTimeMs = remainTimeMs / 1000;

		long hour = remainTimeMs / GameDefine.HOUR_SEC;
		long min = (remainTimeMs % GameDefine.HOUR_SEC) / GameDefine.MIN_SEC;
		long sec = remainTimeMs % GameDefine.MIN_SEC;
		m_FreeRreshRemainText.text = SUtil.Format(DatatableManager.GetUIText(UIText.FREE_LIST_UPDATE), SUtil.Format("{0:00}:{1:00}:{2:00}", hour, min, sec));			

		// The label is still written once at zero before it hides, the price turns free and the
		// repeat stops.
		if (remainTimeMs <= 0)
		{
			m_FreeRreshRemainRoot.gameObject.SetActive(false);
			UpdatePriceText(true);
			CancelInvoke("UpdateTimeLabel");
		}
	}

	private void UpdatePriceText(bool isFree)
	{
		if (isFree)
		{
			m_RefreshEnemyListPriceText.text = DatatableManager.GetUIText(UIText.PVP_FREE_TEXT);
		}
		else
		{
			// Paid refresh shows the dark crystal price from PvPSetting.
			m_RefreshEnemyListPriceText.text = SUtil.Text(PvPSetting.Inst.PvPBattleList_Reset_DarkCrystalPrice);
			
		}
	}

	public void OnClick_EnemyListRefresh()
	{
		if (PvPSetting.Inst.PvPBattleOnService <= 0)
		{
			PVPConfirmWindow.Show_OK(DatatableManager.GetUIText(UIText.PVP_NOT_FIGHT_NOW));
			return;
		}

		// Captured at click time, so the request uses the type that was shown even if the free
		// window opens while the confirm is up.
		LSHandler.EnemyRefreshType curretType = CurrentRefreshType;

		System.Action _RefreshAction = () =>
		{
			LSHandler.Inst.doEnemyRefresh(curretType, (object result) =>
			{
				// Re-enabled on success and failure alike.
				m_EnemyRefreshButton.interactable = true;
				if (result == null)
				{
					// Both indexes reset so the rebuilt list starts with no focused card and no
					// saved battle choice.
					m_SaveSelectEnemyIndex = -1;
					m_CurrentEnemyListIndex = -1;					

					// List 갱신시 좌표를 리셋.
					var pos = m_EnemyRootTrans.anchoredPosition3D;
					pos.x = 0f;
					m_EnemyRootTrans.anchoredPosition3D = pos;

					// 리프레쉬 성공.	
					BuildEnemyTeams(LSHandler.m_PVPEnemys);

					if( m_ScrollSnap != null)
					{
						m_ScrollSnap.OnMoveEndListItem = OnMoveEndScroll;
						m_ScrollSnap.Init(m_EnemyList.Count, m_CurrentEnemyListIndex);
					}

					// Re-reads the flag, which the refresh may have changed, to restart or stop
					// the countdown.
					StartCheckEnemyListFreeRefreshTime();
				}
				else
				{
					Debug.Log(result);
				}
			});
		};
		
		// Locked before any prompt; each branch below re-enables it, directly or in the server
		// callback.
		m_EnemyRefreshButton.interactable = false;
		
		if (curretType == LSHandler.EnemyRefreshType.DarkCrystal)
		{
			// 새로고침 비용 설명 confirm
			string confirmStr = SUtil.Format(DatatableManager.GetUIText(UIText.PVP_REFRESH_ENEMYLIST_CONFIRM_TEXT), PvPSetting.Inst.PvPBattleList_Reset_DarkCrystalPrice);
			PVPConfirmWindow.Show_OK_CANCEL(confirmStr,
				() =>
				{
					// Balance is checked on the client; with too few crystals the button is
					// re-enabled without a message.
					if (LSHandler.Inst.user.iDarkCrystal >= PvPSetting.Inst.PvPBattleList_Reset_DarkCrystalPrice)
					{
						_RefreshAction();
					}
					else
					{
						m_EnemyRefreshButton.interactable = true;
					}
				},
				() =>
				{
					m_EnemyRefreshButton.interactable = true;
				});
		}
		else
		{
			_RefreshAction();
		}


		
	}

	public void OnClick_Ranking()
	{
		// Re-enabled in the callback whether the move succeeded or not.
		m_RankingButton.interactable = false;
		PVPMainSceneLogic.MoveToRaking((bool suc) =>
		{
			m_RankingButton.interactable = true;
		});
	}

	/// <summary>
	/// Balance is checked when OK is pressed; the cancel action is null, so ResultCB is not called
	/// on cancel.
	/// </summary>
	static void MsgBox_APCharge(string desc, int darkCrystalcost, PVPActor actor, System.Action<bool> ResultCB)
	{
		PVPConfirmWindow.Show_OK_CANCEL(desc, () =>
			{
				if (LSHandler.Inst.user.iDarkCrystal >= darkCrystalcost)
				{
					LSHandler.Inst.doAPCharge(actor.idServant,
					(object error) =>
					{
						if (error == null)
						{
							ResultCB(true);
						}
						else
						{
							Debug.LogError(error);
							ResultCB(false);
						}
					});
				}
				else
				{
					string alert = DatatableManager.GetUIText(UIText.DARKLUSSID_DARKCRYSTAL_NOT_ENOUGH);
					PVPConfirmWindow.Show_OK(alert, () => { ResultCB(false); });
				}
			}
			,null);
	}

	public static void MsgBox_APChargeOrRemove(Pvp_LobbyCharacterInfo actorInfo, 
		System.Action<BattleLobbyLogic.ChargeResultType> ResultCB)
	{
		// Cost is the per-AP price times the actor's AP_MAX; e.g. price 10 and AP_MAX 5 gives 50
		// dark crystals.
		int darkCrystalcost = PvPSetting.Inst.PvPServant_Ap_Cost * actorInfo.Actor.AP_MAX;

		string title = SUtil.Format(DatatableManager.GetUIText(UIText.AP_CHARG_OR_REMOVE_MSG),
			darkCrystalcost, actorInfo.Actor.ServantTBL.Name);
		string changeText = DatatableManager.GetUIText(UIText.PVP_AP_CHARGE);
		string removeText = DatatableManager.GetUIText(UIText.PVP_MEMBER_REMOVE);

		
		// First button charges AP, second clears only this actor's slot in the PvP deck.
		PVPConfirmWindow.Show(title, changeText, removeText,
		() => {
			if (LSHandler.Inst.user.iDarkCrystal >= darkCrystalcost)
			{
				LSHandler.Inst.doAPCharge(actorInfo.Actor.idServant,
				(object error) =>
				{
					if (error == null)
					{
						ResultCB(ChargeResultType.ChargeOK);
					}
					else
					{
						Debug.LogError(error);
						ResultCB(ChargeResultType.Fail);
					}
				});
			}
			else
			{
				string alert = DatatableManager.GetUIText(UIText.DARKLUSSID_DARKCRYSTAL_NOT_ENOUGH);
				PVPConfirmWindow.Show_OK(alert, () => { ResultCB(ChargeResultType.Fail); });
			}
		}
		,() => {
			// The indexer expects the PvP deck to exist; the copied slot array is changed at
			// m_PlaceIndex and sent whole.
			PVPDeck deck = LSHandler.m_MyPVPData.m_DecInfos[(int)eDeckCategory.ALTERSIDIAN_PVP];
			// 모두 0으로 만드는게 아니라 해당 인덱스만 0으로

			List<int> newDeck = new List<int>(deck.Deck);

			newDeck[actorInfo.m_PlaceIndex] = 0;
			LSHandler.Inst.doSetDeck(newDeck.ToArray(),(object result)=>
			{
				if (result == null)
				{
					ResultCB(ChargeResultType.RemoveOK);
				}
				else
				{
					Debug.LogError(result);
					ResultCB(ChargeResultType.Fail);
				}
			});
		});
	}

	public static void MsgBox_ActorAPCharge_ForInventoryUI(PVPActor actor,
		System.Action<bool> ResultCB)
	{
		// Same cost formula as the charge-or-remove prompt, shown with a different message.
		int darkCrystalcost = PvPSetting.Inst.PvPServant_Ap_Cost * actor.AP_MAX;
		string txt = SUtil.Format(DatatableManager.GetUIText(UIText.PVP_AP_CHARD_AND_BATTLE_JOIN_TEXT),
			darkCrystalcost,
			actor.ServantTBL.Name);

		MsgBox_APCharge(txt, darkCrystalcost, actor, ResultCB);
	}

	public void Click_BackButton()
	{
		PVPMainSceneLogic.MoveToHome();
	}

	/// <summary>
	/// Called by ScrollRectSnap when a move ends; arrows show only toward an existing neighbour:
	/// with 3 cards, index 0 shows right, 2 shows left, 1 shows both, and 0 or 1 card shows none.
	/// </summary>
	void OnMoveEndScroll(int targetIndex)
	{
		m_CurrentEnemyListIndex = targetIndex;

		m_LeftArrow.SetActive(false);
		m_RightArrow.SetActive(false);

		if (m_EnemyList.Count > 1)
		{
			if(targetIndex == 0)
			{
				m_LeftArrow.SetActive(false);
				m_RightArrow.SetActive(true);
			}
			else if(targetIndex == m_EnemyList.Count - 1)
			{
				m_LeftArrow.SetActive(true);
				m_RightArrow.SetActive(false);
			}
			else
			{
				m_LeftArrow.SetActive(true);
				m_RightArrow.SetActive(true);
			}
		}
		else
		{
			m_LeftArrow.SetActive(false);
			m_RightArrow.SetActive(false);
		}
	}

	public void OnTouchRightArrow()
	{
		// Ignored at the last card or while the snap is touched, moving or tweening, so the next
		// index comes from a settled position.
		if(m_CurrentEnemyListIndex < m_EnemyList.Count - 1
			&& m_ScrollSnap.IsTouching == false
			&& m_ScrollSnap.IsMoving == false
			&& m_ScrollSnap.isTweening == false)
		{
			m_ScrollSnap.DoHMoveTargetIndex(m_CurrentEnemyListIndex + 1);
		}		
	}	

	public void OnTouchLeftArrow()
	{
		// Mirror of the right arrow: ignored at the first card or while the snap is busy.
		if (m_CurrentEnemyListIndex > 0
			&& m_ScrollSnap.IsTouching == false
			&& m_ScrollSnap.IsMoving == false
			&& m_ScrollSnap.isTweening == false)
		{
			m_ScrollSnap.DoHMoveTargetIndex(m_CurrentEnemyListIndex - 1);	
		}
	}
}
