/*
 * Drives the screen where the player prepares to fight a feed's enemy: choosing a squad or an
 * alliance to attack with, reading the battle report, claiming the reward or removing the feed,
 * and paying crystals to change a boss's level. SceneInit takes the feed from LSUIHandler,
 * subscribes to battle updates and hands the table view its delegates. From then on,
 * sceneTableViewState picks what the table counts, builds, sizes and reacts to. Picking a squad or
 * alliance row checks availability and MP, pauses the update hooks and sends the battle request.
 * DoFeedBattleResult then either loads the Battle scene or restores those hooks and shows the
 * error. The battle report list is built lazily and cached behind _isUpToData, which
 * OnUpdatedBattle clears.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

using UnityEngine.UI;
using UnityEngine.EventSystems;


/// <summary>
/// ReadyForBattle 시나리오를 관장합니다.
/// ReadyForBattle Scenario를 Handling합니다.
/// </summary>

public class ReadyForBattleLogic : LSSceneLogic
{
	/// <summary>
	/// One participant's row in the battle report: the friend record plus how many attacks they
	/// made and the damage those attacks did. The read-only properties read through friend, so they
	/// are usable only after SetFriend has run.
	/// </summary>
	public class BattleReport
	{
		public LSHandler.Friend friend;
		public int enterCount, totalDamage;
		public int idServant;
		
		public long	uidFriend{ get{ return friend.uidFriend; } }
		public int	level{ get{ return friend.iLV; } }
		/// <summary>
		/// Returns an empty string rather than null when the friend has no name.
		/// </summary>
		public string name{ get{ return string.IsNullOrEmpty(friend.sName) ? string.Empty : friend.sName; } }
		public int	idTrophyItem{ get{ return friend.idTrophyItem; } }
		
		/// <summary>
		/// idServant changes only when the friend has a leader; otherwise it keeps its earlier
		/// value, which is 0 for a new report.
		/// </summary>
		public void SetFriend(LSHandler.Friend _friend)
		{
			friend = _friend;

			if(_friend.leader != null)
				idServant = _friend.leader.idServant;
		}

		/// <summary>
		/// Each attack counts once. For example, attacks of 300 and 450 leave enterCount at 2 and
		/// totalDamage at 750.
		/// </summary>
		public void SetAttack(LSHandler._Battle.Attack attack)
		{
			enterCount++;
			totalDamage += attack.iAttackHP;
		}
	}
	[SerializeField]EnemyInformation enemyInformation;
	[SerializeField]UITableView mainTableView;
	[SerializeField]UIButton teamSelectButton;
	[SerializeField]UIButton allianceButton;
	[SerializeField]UIButton battleReportButton;
	[SerializeField]UIButton giveUpButton;
	[SerializeField]UIButton showLvDownButton;
	[SerializeField]UIButton rewardButton;
	[SerializeField]UIButton removeButton;
	[SerializeField]UIView resultView;
	[SerializeField]UserInformation userInformation;
	[SerializeField]UILabel resultLabel;
	[SerializeField]UILabel mainHelpLabel;
	[SerializeField]UIView bottomButtonView;
	[SerializeField]UILabel lvDownCountLabel;
	[SerializeField]ServantThumbnail servantThumbnail;
	[SerializeField]UIImageLabel currentLvImageLabel;
	[SerializeField]UIImageLabel downedLvImageLabel;
	[SerializeField]UILabel currentMpImageLabel;
	[SerializeField]UILabel downedMpImageLabel;
	[SerializeField]UIImageLabel currentHpImageLabel;
	[SerializeField]UIImageLabel downedHpImageLabel;
	[SerializeField]UILabel costCrystalLabel;
	[SerializeField]GameObject ShadowGameObject;
	[SerializeField]UserNameRollingViewGroup userNameRollingViewGroup;

	[SerializeField]GameObject readyForBattleTeamCellPrefab;
	[SerializeField]GameObject readyForBattleAllianceCellPrefab;
	[SerializeField]GameObject battleReportCellPrefab;
	
	/// <summary>
	/// Chooses the data source used by CountOfCell, MakeCell, SelectCell and SetHelpHeight, and
	/// which tab button is disabled. It starts as TeamList, the enum's default.
	/// </summary>
	enum SceneTableViewState
	{
		TeamList,
		Alliance,
		BattleReport,
	}
	/// <summary>
	/// The feed this scene shows, taken from LSUIHandler in SceneInit. Every availability, button
	/// and cost check reads it.
	/// </summary>
	LSHandler.FeedBattle _feedBattle;
	/// <summary>
	/// Cached report rows, filled either by MakeSelfBattleReport or by DoBattleReport. The second
	/// one sorts them by damage, highest first.
	/// </summary>
	List<BattleReport> _battleReportList = new List<BattleReport>();
	ServantCardGetPlayer _servantCardGetPlayer;
	
	SceneTableViewState sceneTableViewState;

	/// <summary>
	/// False means the report list must be rebuilt the next time it is opened. It starts false, so
	/// the first open always builds the list. It is set true after a build and reset by
	/// OnUpdatedBattle.
	/// </summary>
	bool	_isUpToData;
	/// <summary>
	/// PlayUpdateBattleData and PauseUpdateBattleData both test this flag, so each += on
	/// battles.OnUpdated is matched by at most one -=.
	/// </summary>
	bool	_isUseUpdateBattle = false;	// 사용여부를 판단해 중복으로 맵핑되는 것을 방지.
	/// <summary>
	/// True while the level panel is raised; TouchShowLvDownButton flips it.
	/// </summary>
	bool	_isShowLvDown;
	
	//=========================================================================================================
	// Scene Method
	
	//-------------------------------------------------------------------------------------------------
	protected override void SceneInit() {
		base.SceneInit();
		SceneManager.Inst.SetDefaultBackbuttonDelegate();

		// Everything below reads _feedBattle, so it has to be fetched first.
		_feedBattle = LSUIHandler.Inst.readyForBattleData.feedBattle;

		enemyInformation.SetData(_feedBattle);
		// Subscribes to battle updates. SetActionButton can unsubscribe again right away, for an
		// Exceptional feed that has no battle yet.
		PlayUpdateBattleData();

		// The delegates are in place before the first Reload, which runs in ShowAnimation's
		// completion callback.
		mainTableView.countOfCellDelegate = CountOfCell;
		mainTableView.makeCellDelegate = MakeCell;
		mainTableView.selectCellDelegate = SelectCell;

		SetActionButton();
		SetHelpHeight();
		SetLvChangeInformation();
		showLvDownButton.SetTitle(UIControl.UIControlState.Normal, DatatableManager.GetUIText(UIText.READY_FOR_BATTLE_SHOW_BUTTON));

		if (TutorialManager.Inst) TutorialManager.Inst.CheckAndStartSubTutorial(TutorialManager.Sub_Type.StudentCouncilPoint);
	}
	
	//-------------------------------------------------------------------------------------------------
	protected override void ShowAnimation(Action endOfShowAnimation, Action endedShowAnimationEvent) {
		// The table is reloaded only after the base show animation ends. Both calls run inside
		// that callback.
		base.ShowAnimation(endOfShowAnimation, delegate {
			mainTableView.Reload(true, false);
			SceneManager.Inst.LoadSceneAsync_SingleFake("Feed");
		});
	}
	
	//-------------------------------------------------------------------------------------------------
	protected override void HideAnimationAfterLodeNewScene(Action endOfHideAnimation) {
		// When the next scene is Battle, the top and bottom bars are also hidden, on top of the
		// base hide.
		if(SceneManager.Inst.nextSceneName == "Battle")
		{
			TopBar.Inst.HideAnimation(true);
			BottomBar.Inst.HideAnimation(true);
		}

		base.HideAnimationAfterLodeNewScene(delegate {
			endOfHideAnimation.Invoke();
		});
	}

	//-------------------------------------------------------------------------------------------------
	public override void DestroyScene() {
		// Ends the battle-update subscription and resumes the bar updates that the team and
		// alliance selection paused.
		base.DestroyScene();
		PauseUpdateBattleData();
		PlayUpdateTobBottomBar();
	}
	
	#region Touch or Event
	
	//-------------------------------------------------------------------------------------------------
	void SetActionButton()
	{
		// 매치 기반 퀘스트의 타입일경우 
		if(_feedBattle.enemyType == (int)EnemyType.Irregular || _feedBattle.enemyType == (int)EnemyType.Intruder)
		{
			teamSelectButton.isDisabled = true;
			allianceButton.isDisabled = false;
			battleReportButton.gameObject.SetActive(false);
			giveUpButton.gameObject.SetActive(true);
		}
		// 이벤트 퀘스트의 타입일경우
		else if(_feedBattle.enemyType == (int)EnemyType.Boss)
		{
			teamSelectButton.isDisabled = true;
			allianceButton.isDisabled = false;
			battleReportButton.gameObject.SetActive(false);
			giveUpButton.gameObject.SetActive(false);
		}
		// 보스 퀘스트의 타입일경우 
		else if(_feedBattle.enemyType == (int)EnemyType.Exceptional)
		{
			battleReportButton.gameObject.SetActive(true);
			showLvDownButton.gameObject.SetActive(false);
			// 파티 선택 후 지원 되지 않았을 때
			if( _feedBattle.uidBattle == 0 && _feedBattle.iState != (int)ServerFeedState.End)
			{
				// OnUpdatedBattle stops running until PlayUpdateBattleData is called again, as
				// happens after a failed battle request.
				PauseUpdateBattleData();
				teamSelectButton.isDisabled = true;
				allianceButton.isDisabled = false;
				giveUpButton.gameObject.SetActive(false);
				battleReportButton.gameObject.SetActive(false);
				showLvDownButton.gameObject.SetActive(true);
			}
			// 지원_퀘스트에 마지막으로 지원한 경우
			else if(_feedBattle.isNeedReward == true)
			{
				teamSelectButton.isDisabled = true;
				allianceButton.isDisabled = true;
				battleReportButton.gameObject.SetActive(true);
				battleReportButton.isDisabled = false;
				removeButton.gameObject.SetActive(false);
				rewardButton.gameObject.SetActive(true);
				
				// Reward pending: both tabs are locked, the report stays readable, and the result
				// view offers the reward button.
				resultLabel.text = DatatableManager.GetUIText(UIText.READY_FOR_BATTLE_REWARD_MESSAGE);
				resultView.gameObject.SetActive(true);
			}
			// 지난 지원 퀘스트인 경우
			else if(_feedBattle.isEndBeforeEnterFight == true)
			{
				teamSelectButton.isDisabled = true;
				allianceButton.isDisabled = true;
				battleReportButton.gameObject.SetActive(true);
				battleReportButton.isDisabled = false;
				removeButton.gameObject.SetActive(true);
				rewardButton.gameObject.SetActive(false);
				
				// Expired: same lock as the reward case, but with the remove button and the expiry
				// message.
				resultLabel.text = DatatableManager.GetUIText(UIText.READY_FOR_BATTLE_ALERT_EXPIRE_MESSAGE);
				resultView.gameObject.SetActive(true);
			}	
			else
			{
				// An ongoing Exceptional feed mirrors the current tab. OnUpdatedBattle calls this
				// method again, so the tab's MP display is refreshed as well.
				switch(sceneTableViewState)
				{
				case SceneTableViewState.TeamList:
					teamSelectButton.isDisabled = true;
					allianceButton.isDisabled = false;
					battleReportButton.isDisabled = false;
					enemyInformation.SetTeamMP();
					break;
				case SceneTableViewState.Alliance:
					teamSelectButton.isDisabled = false;
					allianceButton.isDisabled = true;
					battleReportButton.isDisabled = false;
					enemyInformation.SetAllianceMP();
					break;
				case SceneTableViewState.BattleReport:
					teamSelectButton.isDisabled = false;
					allianceButton.isDisabled = false;
					battleReportButton.isDisabled = true;
					break;
				}
			}
		
		}
		// 기타 결전 어떤 경우도 아니라면
		else
		{
			// Enemy types not handled above keep only the alliance path: team select, report and
			// remove are hidden.
			teamSelectButton.gameObject.SetActive(false);
			battleReportButton.gameObject.SetActive(false);
			removeButton.gameObject.SetActive(false);
		}
		
	}

	
	/// <summary>
	/// Fills the level panel with the level-down values (downed level, MP and HP, and the
	/// level-down count). Only Exceptional feeds have the panel filled.
	/// </summary>
	void SetLvDownInformation()
	{
		if(_feedBattle.enemyType == (int)EnemyType.Exceptional)
		{
			currentLvImageLabel.text = _feedBattle.enemyLevel.ToString();
			downedLvImageLabel.text = _feedBattle.enemyDownedLevel.ToString();
			currentMpImageLabel.text = _feedBattle.costMP.ToString();
			downedMpImageLabel.text = _feedBattle.downedCostMp.ToString();
			currentHpImageLabel.text = _feedBattle.enemyMaxHP.ToString();
			downedHpImageLabel.text = _feedBattle.enemyDownedMaxHP.ToString();
			showLvDownButton.SetTitle(UIControl.UIControlState.Normal, DatatableManager.GetUIText(UIText.READY_FOR_BATTLE_SHOW_BUTTON));
			
			lvDownCountLabel.text = string.Format(DatatableManager.GetUIText(UIText.READY_FOR_BATTLE_LV_DOWN_COUNT), _feedBattle.levelDownCount);
			servantThumbnail.setData(_feedBattle.idEnemyServant, false, false);
		}
	}
	
	/// <summary>
	/// Fills the same panel with the fixed level-change values: each current value is paired with
	/// its changed value. The tip and the crystal cost both come from GameSetting. Runs at init and
	/// after a successful doBossFixedLvDown.
	/// </summary>
	void SetLvChangeInformation()
	{
		if(_feedBattle.enemyType == (int)EnemyType.Exceptional)
		{
			currentLvImageLabel.text = _feedBattle.enemyLevel.ToString();
			downedLvImageLabel.text = _feedBattle.enemyChangedLevel.ToString();
			currentMpImageLabel.text = _feedBattle.costMP.ToString();
			downedMpImageLabel.text = _feedBattle.changedCostMp.ToString();
			currentHpImageLabel.text = _feedBattle.enemyMaxHP.ToString();
			downedHpImageLabel.text = _feedBattle.enemyChangedMaxHP.ToString();
			lvDownCountLabel.text = string.Format(DatatableManager.GetUIText(UIText.READY_FOR_BATTLE_LV_CHANGE_TIP), GameSetting.Inst.BossChangedLv);
			costCrystalLabel.text = GameSetting.Inst.BossChangedLvCostCrystal.ToString();
			servantThumbnail.setData(_feedBattle.idEnemyServant, false, false);
		}
		
	}
	
	
	//-------------------------------------------------------------------------------------------------
	void MakeServantCardGetPlayer() {
		// Built once and then reused. Hiding the player leaves the scene, so claiming a reward
		// ends on BackSceneAsync.
		if (_servantCardGetPlayer != null) return;
		
		_servantCardGetPlayer = ServantCardGetPlayer.Make(_guideObject.transform);
		// Keeps x and y and sets z to -1100.
		_servantCardGetPlayer.transform.localPosition = new Vector3(_servantCardGetPlayer.transform.localPosition.x, _servantCardGetPlayer.transform.localPosition.y, -1100);
		_servantCardGetPlayer.SetHideDelegate(delegate {
			SceneManager.Inst.BackSceneAsync();
		});
		_servantCardGetPlayer.gameObject.SetActive(false);
	}
	
	//-------------------------------------------------------------------------------------------------
	void TouchBackButton(UIButton button) {
		SceneManager.Inst.BackSceneAsync();
	}
	
	//-------------------------------------------------------------------------------------------------
	void TouchEditTeamButton(UIButton button) {
		SceneManager.Inst.LoadSceneAsync("ListTeam");
	}
	
	//-------------------------------------------------------------------------------------------------
	void TouchTeamSelectButton(UIButton button)
	{
		teamSelectButton.isDisabled = true;
		allianceButton.isDisabled = false;
		enemyInformation.SetTeamMP();

		// With uidBattle 0 there is no battle log to show, so the report tab stays disabled.
		if(_feedBattle.uidBattle == 0)
			battleReportButton.isDisabled = true;
		else
			battleReportButton.isDisabled = false;
		
		sceneTableViewState = SceneTableViewState.TeamList;
		ReloadSceneData();
	}
	
	//-------------------------------------------------------------------------------------------------
	void TouchAllianceSelectButton(UIButton button)
	{
		teamSelectButton.isDisabled = false;
		allianceButton.isDisabled = true;
		enemyInformation.SetAllianceMP();

		if(_feedBattle.uidBattle == 0)
			battleReportButton.isDisabled = true;
		else
			battleReportButton.isDisabled = false;
		
		sceneTableViewState = SceneTableViewState.Alliance;
		ReloadSceneData();
	}
	
	//-------------------------------------------------------------------------------------------------
	void TouchBattleReportButton(UIButton button)
	{
		// The tab switches only after the report has been reloaded. If doBattleLog fails, this
		// callback never runs and the current tab stays as it was.
		ReloadBattleReport(new Action(()=>{
			enemyInformation.SetTeamMP();

			// A finished feed, whether its reward is pending or it expired before a fight, keeps
			// both battle tabs locked while the report is shown.
			if(_feedBattle.isNeedReward || _feedBattle.isEndBeforeEnterFight)
			{
				teamSelectButton.isDisabled = true;
				allianceButton.isDisabled = true;
			}
			else
			{
				teamSelectButton.isDisabled = false;
				allianceButton.isDisabled = false;
			}

			battleReportButton.isDisabled = true;
			
			sceneTableViewState = SceneTableViewState.BattleReport;
			ReloadSceneData();
			// Started after the reload, because MakeCell adds each report cell to this group.
			userNameRollingViewGroup.StartAnimation(true);
		}));
	}
	
	//-------------------------------------------------------------------------------------------------
	void TouchRewardButton(UIButton button)
	{
		// The button is disabled while the request is running. It is turned back on only on
		// failure, since success shows the reward player and then leaves the scene.
		rewardButton.isDisabled = true;
		SceneManager.Inst.ShowLoadingView();
		LSHandler.Inst.doFeedReward(_feedBattle.uidFeed, delegate(object doFeedRewardResult) {
			SceneManager.Inst.HideLoadingView();
			
			// A null result means success; a non-null result is shown as the error text.
			if (doFeedRewardResult == null) {
				long		uidServant = 0;
				List<LSHandler.Reward> itemRewards = null;
				MakeReward(ref uidServant, ref itemRewards);
				
				MakeServantCardGetPlayer();
				
				_servantCardGetPlayer.Play(uidServant, itemRewards,false);
				
			} else {
				rewardButton.isDisabled = false;
				SSAlertView.ShowConfirmAlertView(doFeedRewardResult as string);
			}
		});
	}
	
	//-------------------------------------------------------------------------------------------------
	void TouchRemoveButton(UIButton button)
	{
		// If the feed is no longer known locally, there is nothing to remove, so the scene just
		// goes back.
		if (!LSHandler.Inst.feeds.ContainsKey(_feedBattle.uidFeed)) {
			SceneManager.Inst.BackSceneAsync();
			return;
		}
		
		// Shared by every removal path: on success the scene goes back; on failure the button is
		// turned back on and the message is shown.
		Action<object> resultCallBack = delegate(object result) {
			SceneManager.Inst.HideLoadingView();
			
			if (result == null) {
				SceneManager.Inst.BackSceneAsync();

			} else {
				removeButton.isDisabled = false;
				SSAlertView.ShowConfirmAlertView(result as string);
			}
		};
		
		removeButton.isDisabled = true;
		
		//보스 지원
		if(_feedBattle.enemyType == (int)EnemyType.Exceptional)
		{
			SceneManager.Inst.ShowLoadingView();
			LSHandler.Inst.doFeedReward(_feedBattle.uidFeed, resultCallBack);	//과거의 결전 삭제
		}
		else
		{
			//배틀을 돌린 상태에서 지원 결과로 나가는 상황

			if(_feedBattle.isEnterFight == true)
			{
				// Turned back on so that cancelling the confirmation leaves the button usable.
				// Confirming disables it again before the request.
				removeButton.isDisabled = false;
				SSAlertView.ShowConfirmCancelAlertView(UIText.READY_FOR_BATTLE_GIVEUP_CONFIRM_MESSAGE, delegate (UIAlertView alertView) {
					removeButton.isDisabled = true;
					SceneManager.Inst.ShowLoadingView();
					LSHandler.Inst.doFeedRemove(_feedBattle.uidFeed, resultCallBack);
				});
			}
			else
			{
				SceneManager.Inst.ShowLoadingView();
				LSHandler.Inst.doFeedRemove(_feedBattle.uidFeed, resultCallBack);
			}

		}
		
	}
	
	
	//-------------------------------------------------------------------------------------------------
	void TouchShowLvDownButton(UIButton button)
	{
		// Each show raises bottomButtonView by 460 over 0.3 s and each hide lowers it by 460.
		// Because the move is relative to the current position, strict alternation returns the
		// view to where it started.
		if (!_isShowLvDown)
		{
			_isShowLvDown = !_isShowLvDown;
			ShadowGameObject.SetActive(true);
			bottomButtonView.ChangePositionAnimation(0.3f, bottomButtonView.transform.localPosition.x, bottomButtonView.transform.localPosition.y + 460);
			showLvDownButton.SetTitle(UIControl.UIControlState.Normal, DatatableManager.GetUIText(UIText.READY_FOR_BATTLE_HIDE_BUTTON));
		}
		else
		{
			_isShowLvDown = !_isShowLvDown;
			ShadowGameObject.SetActive(false);
			bottomButtonView.ChangePositionAnimation(0.3f, bottomButtonView.transform.localPosition.x, bottomButtonView.transform.localPosition.y - 460);
			showLvDownButton.SetTitle(UIControl.UIControlState.Normal, DatatableManager.GetUIText(UIText.READY_FOR_BATTLE_SHOW_BUTTON));
		}
	}
	
	void TouchDownLvButton(UIButton button)
	{
		// Refused when the enemy is already at BossChangedLv.
		if(_feedBattle.enemyLevel != GameSetting.Inst.BossChangedLv)
		{
			// Having exactly the cost is enough: a cost of 50 with 50 crystals passes this test
			// and goes to confirmation.
			if(GameSetting.Inst.BossChangedLvCostCrystal > LSHandler.Inst.user.iCrystal)
			{
				SSAlertView.ShowConfirmCancelAlertView(UIText.READY_FOR_BATTLE_MOVE_SHOP_MESSAGE, delegate (UIAlertView alertView) {
					SceneManager.Inst.LoadSceneAsync("CrystalCharge");
				});
			}
			else
			{
				string message = LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.READY_FOR_BATTLE_LV_CHANGE_MESSAGE), GameSetting.Inst.BossChangedLvCostCrystal);

				SSAlertView.ShowConfirmCancelAlertView(message, delegate (UIAlertView alertView) {
					LSHandler.Inst.doBossFixedLvDown(_feedBattle.uidFeed, delegate(object obj) {
						if (obj == null) {
							// On success the enemy view and the level panel are both re-read from
							// _feedBattle.
							enemyInformation.SetData(_feedBattle);
							SetLvChangeInformation();
							
						} else {
							SSAlertView.ShowConfirmAlertView(obj as string);
						}
					});
				});
			}
		}
		else
		{
			SSAlertView.ShowConfirmAlertView(UIText.READY_FOR_BATTLE_LV_CHANGE_NOT_MESSAGE);
		}
	}
	
	#endregion
	
	#region Sub Method
	
	// feedBattle에 사용할 UpdateBattle 맵핑. 한번만 맵핑한다.
	//---------------------------------------------------------------------------------------------
	void PlayUpdateBattleData()
	{
		// Called from SceneInit and after a failed battle request. The flag keeps a second call
		// from adding a duplicate handler.
		if (!_isUseUpdateBattle)
		{
			LSHandler.Inst.battles.OnUpdated += OnUpdatedBattle;
			_isUseUpdateBattle = true;
		}
	}
	
	//-------------------------------------------------------------------------------------------------
	void PlayUpdateTobBottomBar()
	{
		// Paired with PauseUpdateTopBottomBar. Called on a failed battle request and on
		// DestroyScene.
		TopBar.Inst.PlayAllUpdate();
		BottomBar.Inst.PlayAllUpdate();
	}
	
	//-------------------------------------------------------------------------------------------------
	void PauseUpdateBattleData()
	{
		if(_isUseUpdateBattle)
		{
			LSHandler.Inst.battles.OnUpdated -= OnUpdatedBattle;
			_isUseUpdateBattle = false;
		}
	}
	//-------------------------------------------------------------------------------------------------
	void PauseUpdateTopBottomBar()
	{
		TopBar.Inst.PauseAllUpdate();
		BottomBar.Inst.PauseAllUpdate();
	}
	
	//-------------------------------------------------------------------------------------------------
	void MakeReward(ref long uidServant, ref List<LSHandler.Reward> itemRewards) {
		foreach (LSHandler.Reward reward in LSHandler.Inst.rewards) {
			if (LSHandler.isCorrectReward(reward, null, "Servant", new int[] { 0 })) {
				uidServant = long.Parse(reward.values[0]);
				
			} else if (LSHandler.isCorrectReward(reward, null, "Item", new int[] { 0, 1 })) {
				if (itemRewards == null) itemRewards = new List<LSHandler.Reward>();
				itemRewards.Add(reward);
			}
		}
	}
	
	//-------------------------------------------------------------------------------------------------
	void OnUpdatedBattle(long uidBattle, LSHandler.Battle battle)
	{
		// Acts only when enemyInformation accepts the update. It then marks the report cache as
		// stale, so the next report tap fetches the log again, re-applies the button states and
		// enables the report tab.
		if (enemyInformation.UpdateBattle(uidBattle))
		{
			_isUpToData = false;
			SetActionButton();
			battleReportButton.isDisabled = false;
		}
	}
	
	//-------------------------------------------------------------------------------------------------
	void ReloadSceneData()
	{
		// The height delegate and the help text have to match the new state before the table
		// reloads, because the reload reads them.
		SetHelpHeight();
		mainTableView.Reload(true, true);
	}
	
	//---------------------------------------------------------------------------------------------
	void ReloadBattleReport(Action endOfReload)
	{
		// Returns through endOfReload at once when the cache is current. A finished feed with no
		// battle builds a local report synchronously; any other case fetches the log from the
		// server. If that request fails, the cache stays stale and endOfReload is not called.
		if (_isUpToData == false)
		{
			if(_feedBattle.uidBattle == 0 && _feedBattle.iState == (int)ServerFeedState.End)
			{
				MakeSelfBattleReport();

				_isUpToData = true;
				if (endOfReload != null) endOfReload.Invoke();
			}
			else
			{
				DoBattleReport(delegate() {
					_isUpToData = true;
					if (endOfReload != null) endOfReload.Invoke();
				});
			}

		}
		else
		{
			if (endOfReload != null) endOfReload.Invoke();
		}

	}

	//-------------------------------------------------------------------------------------------------
	void MakeSelfBattleReport()
	{	
		// The player becomes the only row, with one entry and damage equal to the enemy's max HP.
		// The list is cleared first, so earlier rows do not remain.
		LSHandler.Friend _friend = LSHandler.Inst.MakeFriendFromME();

		BattleReport report = new BattleReport();
		report.SetFriend(_friend);
		report.enterCount = 1;
		report.totalDamage = _feedBattle.enemyMaxHP;
		
		_battleReportList.Clear();
		_battleReportList.Add(report);
	}
	
	//-------------------------------------------------------------------------------------------------
	void DoBattleReport(Action endOfReload)
	{
		SceneManager.Inst.ShowLoadingView();

		LSHandler.Inst.doBattleLog(_feedBattle.uidBattle, delegate (object doBattleLogResult) {
			SceneManager.Inst.HideLoadingView();

			if (doBattleLogResult == null)
			{
				// Merges by user id: friends are keyed by uidFriend and attacks by uidUser, so an
				// attack joins its friend's row when the ids match. Otherwise the attack gets a
				// row of its own that has no friend.
				Dictionary<long, BattleReport> teamDictionary = new Dictionary<long, BattleReport>();
				LSHandler.Battle		battle = LSHandler.Inst.battles[_feedBattle.uidBattle];
				
				foreach (LSHandler.Friend friend in battle.friends) {
					if (!teamDictionary.ContainsKey(friend.uidFriend)) teamDictionary.Add(friend.uidFriend, new BattleReport());
					teamDictionary[friend.uidFriend].SetFriend(friend);
				}
				
				foreach (LSHandler._Battle.Attack attack in battle.attacks) {
					if (!teamDictionary.ContainsKey(attack.uidUser)) teamDictionary.Add(attack.uidUser, new BattleReport());
					teamDictionary[attack.uidUser].SetAttack(attack);
				}
				
				_battleReportList.Clear();
				_battleReportList.AddRange(teamDictionary.Values);
				// Descending by damage: with rows of 500 and 800, report2 - report1 is positive
				// for the first pair order, so 800 comes first.
				_battleReportList.Sort(delegate(BattleReport report1, BattleReport report2) {
					return report2.totalDamage - report1.totalDamage;
				});
				
				// Runs only after the list is fully rebuilt, so the callers that reload the table
				// see the new rows.
				if (endOfReload != null) endOfReload.Invoke();
				
			} else {
				SSAlertView.ShowConfirmAlertView(doBattleLogResult as string);
			}
		});
	}
	
	//-------------------------------------------------------------------------------------------------
	int CountOfCell(UITableView tableView) {
		// Falls back to 0 rows for a state not listed.
		switch(sceneTableViewState)
		{
		case SceneTableViewState.TeamList:
			return LSUIHandler.Inst.clientData.squads.Count;
		case SceneTableViewState.Alliance:
			return LSUIHandler.Inst.clientData.alliance.Count;
		case SceneTableViewState.BattleReport:
			return _battleReportList.Count;
		}
		return 0;
	}
	
	//-------------------------------------------------------------------------------------------------
	GameObject MakeCell(UITableView tableView, int index) {
		GameObject cellObject = null;
		
		switch(sceneTableViewState)
		{
		case SceneTableViewState.TeamList:
			// Reuses a pooled cell by its identifier and instantiates the prefab only when the
			// pool is empty. The data is set on every call because a pooled cell still holds its
			// previous row.
			cellObject = tableView.GetCellObjectInReusedPool("UITableViewReadyForBattleTeamCell");
			if (cellObject == null) cellObject = Instantiate(readyForBattleTeamCellPrefab);
			cellObject.GetComponent<UITableViewReadyForBattleTeamCell>().SetData(index);
			// Team cells also get the enemy's current HP and ATK, for the expected-result display.
			cellObject.GetComponent<UITableViewReadyForBattleTeamCell>().SetExpectResult(_feedBattle.enemyCurrentHP ,_feedBattle.enemyATK);
			break;
		case SceneTableViewState.Alliance:
			cellObject = tableView.GetCellObjectInReusedPool("UITableViewReadyForBattleAllianceCell");
			if (cellObject == null) cellObject = Instantiate(readyForBattleAllianceCellPrefab);
			cellObject.GetComponent<UITableViewReadyForBattleAllianceCell>().SetData(index);
			break;
		case SceneTableViewState.BattleReport:
			cellObject = tableView.GetCellObjectInReusedPool("UITableViewBattleReportCell");
			if (cellObject == null) cellObject = Instantiate(battleReportCellPrefab);
			cellObject.GetComponent<UITableViewBattleReportCell>().SetData(_battleReportList[index]);
			userNameRollingViewGroup.Add(cellObject);
			break;
		}
		
		return cellObject;
	}
	
	//-------------------------------------------------------------------------------------------------
	void SelectCell(UITableView tableView, int index, UITableViewCell cell) {

		switch(sceneTableViewState)
		{
		case SceneTableViewState.TeamList:	SelectTeamCell(index);		break;
		case SceneTableViewState.Alliance:	SelectAlliance(index);		break;
		case SceneTableViewState.BattleReport:	SelectUser(index);		break;
		}
		
	}
	
	//-------------------------------------------------------------------------------------------------
	void SelectTeamCell(int index)
	{
		// The squad is filtered to servants the player still owns; if none are left, the tap does
		// nothing. The update hooks are paused before the request, and DoFeedBattleResult restores
		// them if the request fails.
		List<long> ownedServent = new List<long>();

		// 내가 보유한 서번트는 보여지고 보유하지 않은 서번트는 보여지지 않아야한다.
		foreach(long uidServant in LSUIHandler.Inst.clientData.squads[index])
		{
			if(LSHandler.Inst.servants.ContainsKey(uidServant))
			{
				ownedServent.Add(uidServant);
			}
		}
		if(ownedServent.Count == 0)
			return;
		
		// A single squad always uses the x1 MP ratio.
		if (!IsAvailableFeedBattle(GameSetting.Inst.BattleCostMPx1))
			return;

		PauseUpdateBattleData();
		PauseUpdateTopBottomBar();
		
		LSUIHandler.Inst.battleData.SetBattleBaseInforamtion(_feedBattle.uidFeed);
		LSUIHandler.Inst.battleData.SetServant(ownedServent.ToArray());
		
		SceneManager.Inst.ShowLoadingView();
		LSHandler.Inst.doFeedBattle(_feedBattle.uidFeed, ownedServent.ToArray(), delegate(object doFeedBattleResult) {
			DoFeedBattleResult(doFeedBattleResult);
		});
	}
	
	//-------------------------------------------------------------------------------------------------
	void SelectAlliance(int index)
	{
		// The alliance is read as three lines of three servants each. Each line keeps only owned
		// servants, and empty lines are dropped. For example, a line with no owned servants is
		// skipped and two arrays are sent.
		List<long[]> ownedServant = new List<long[]>();
		
		var alliance = LSUIHandler.Inst.clientData.alliance[index];
		
		for(int i = 0; i < 3; i++)
		{
			// 사용중인 동맹의 부대
			List<long> ownedTeam = new List<long>();
			
			for(int j = 0; j < 3; j++)
			{
				
				if(LSHandler.Inst.servants.ContainsKey(alliance[i][j]))
				{
					ownedTeam.Add(alliance[i][j]);
				}
			}
			if(ownedTeam.Count != 0)
				ownedServant.Add(ownedTeam.ToArray());
		}
		if(ownedServant.Count == 0)
			return;
			
		// The MP ratio follows CountAllianceLine, not the number of lines kept above.
		switch(LSUIHandler.Inst.CountAllianceLine())
		{
		case 1:
			if (!IsAvailableFeedBattle(GameSetting.Inst.BattleCostMPx1))
				return;
			break;
		case 2:
			if (!IsAvailableFeedBattle(GameSetting.Inst.BattleCostMPx2))
				return;
			break;
		case 3:
			if (!IsAvailableFeedBattle(GameSetting.Inst.BattleCostMPx3))
				return;
			break;
		}
	
		PauseUpdateBattleData();
		PauseUpdateTopBottomBar();
		
		LSUIHandler.Inst.battleData.SetBattleBaseInforamtion(_feedBattle.uidFeed);
		LSUIHandler.Inst.battleData.SetServant(ownedServant);
		
		SceneManager.Inst.ShowLoadingView();
		LSHandler.Inst.doFeedBattle9(_feedBattle.uidFeed, ownedServant.ToArray(), delegate(object doFeedBattleResult) {
			DoFeedBattleResult(doFeedBattleResult);
		});
	}
	
	//-------------------------------------------------------------------------------------------------
	void SelectUser(int index) {
		// Shows the row's friend and routes the back button to HideUserInformationView, which
		// restores the default.
		userInformation.ShowFriendInformation(_battleReportList[index].friend);
		SceneManager.Inst.SetBackButtonDelegate(HideUserInformationView);
	}
	
	//-------------------------------------------------------------------------------------------------
	bool IsAvailableFeedBattle(float mpCostRatio) {
		// Checks run in order: the feed is still open, then MP, then whether the player is already
		// in a battle. Each failure shows its own UI and returns false.
		if (!LSHandler.Inst.feeds.ContainsKey(_feedBattle.uidFeed) || 
			_feedBattle.isExpired || 
			_feedBattle.iState == (int)ServerFeedState.End ||
			(LSHandler.Inst.battles.ContainsKey(_feedBattle.uidBattle) && LSHandler.Inst.battles[_feedBattle.uidBattle].isEnd)) {
			SSAlertView.ShowConfirmAlertView(UIText.READY_FOR_BATTLE_ALERT_EXPIRE_MESSAGE);
			return false;
		}
		
		bool isMateEffect = false;
		// The discount applies while the effect from dtMateReward[7] exists and the server time is
		// before its finish.
		if (LSHandler.Inst.effects.ContainsKey(Datatable.Inst.dtMateReward[7].Effect_ID) &&
			LSHandler.Inst.serverTime < LSHandler.Inst.effects[Datatable.Inst.dtMateReward[7].Effect_ID].iFinish) {
			isMateEffect = true;
		}
		
		// Example: costMP 30 at ratio 1.5 gives ceil(45) = 45. With a discount Value of 0.2 it
		// becomes floor(45 - 9) = 36.
		int mpAmount = (int)Mathf.Ceil(_feedBattle.costMP * mpCostRatio);
		
		if (isMateEffect)
			mpAmount = Mathf.FloorToInt(mpAmount - (float)(mpAmount * Datatable.Inst.dtMateReward[7].Value));
		
		if (LSHandler.Inst.user.iMPCur < mpAmount) {
			// When a mate id is returned, ShowMPRegainView runs as the callback of LoadMate;
			// otherwise it runs at once.
			if (Mate.Inst.GetMateIdRandom() != 0)
				Mate.Inst.LoadMate(7, 0, new Action(ShowMPRegainView), null);
			else
				ShowMPRegainView();
			return false;
		}
		
		if (LSHandler.Inst.user.isAlreadyInBattle) {
			SSAlertView.ShowConfirmAlertView(UIText.SERVER_ERROR_BATTLE_TIME);
			return false;
		}
		
		return true;
	}
	
	//-------------------------------------------------------------------------------------------------
	void ShowMPRegainView() {
		// Recomputes the needed MP from CountAllianceLine, defaulting to x1, without the mate
		// discount. The regain view opens only if current MP is still below that figure.
		float mpRatio = 0.0f;
		
		switch(LSUIHandler.Inst.CountAllianceLine())
		{
		case 1:
			mpRatio = GameSetting.Inst.BattleCostMPx1;
			break;
		case 2:
			mpRatio = GameSetting.Inst.BattleCostMPx2;
			break;
		case 3:
			mpRatio = GameSetting.Inst.BattleCostMPx3;
			break;
		default:
			mpRatio = GameSetting.Inst.BattleCostMPx1;
			break;
			
		}
		
		if (LSHandler.Inst.user.iMPCur < Mathf.Ceil(_feedBattle.costMP * mpRatio))
		{
			BottomBar.Inst.ShowRegainView(RegainPopupView.RegainPopupViewType.MPType);
		}
	}

	//-------------------------------------------------------------------------------------------------
	void DoFeedBattleResult(object result) {
		// On success, the battle's turns and rewards are copied into battleData before the Battle
		// scene loads. A pending feed reward is requested first, and Battle loads whether or not
		// that request succeeds.
		if (result == null) {
			LSUIHandler.Inst.battleData.turns.Clear();
			LSUIHandler.Inst.battleData.turns.AddRange(LSHandler.Inst.turns);
			
			LSUIHandler.Inst.battleData.rewards.Clear();
			LSUIHandler.Inst.battleData.rewards.AddRange(LSHandler.Inst.rewards);
			
			LSUIHandler.Inst.battleData.CheckStoryChapter();

			if (TutorialManager.isProgress && LSHandler.Inst.clientData.tutorialStep == 5) TutorialManager.Inst.SaveStep(6);

			if (_feedBattle.isNeedReward == true) {
				LSHandler.Inst.doFeedReward(_feedBattle.uidFeed, delegate(object doFeedReward) {
					if (doFeedReward == null) {
						// Appended after the battle rewards, so battleData.rewards ends up holding
						// both.
						LSUIHandler.Inst.battleData.rewards.AddRange(LSHandler.Inst.rewards);
						
						SceneManager.Inst.LoadSceneAsync("Battle");
						
					} else {
						// 보상에 실패한 경우, 또한 배틀로 이동한다.
						SceneManager.Inst.LoadSceneAsync("Battle");
					}
				});
				
			} else {
				SceneManager.Inst.LoadSceneAsync("Battle");
			}
			
		} else {
			// Restores the subscriptions that SelectTeamCell or SelectAlliance paused, since the
			// scene stays open.
			PlayUpdateBattleData();
			PlayUpdateTobBottomBar();
			
			SceneManager.Inst.HideLoadingView();
			
			// 배틀에 실패한 경우
			if((string)result == "BATTLE_DONE")
				SSAlertView.ShowConfirmAlertView(UIText.READY_FOR_BATTLE_ALERT_EXPIRE_MESSAGE);
			// 해당하지 않는 다른 에러들을 출력
			else
				SSAlertView.ShowConfirmAlertView(result as string);

		}
	}
	
	//-------------------------------------------------------------------------------------------------
	void HideUserInformationView() {
		userInformation.Hide(true);
		SceneManager.Inst.SetDefaultBackbuttonDelegate();
	}
	
	//-------------------------------------------------------------------------------------------------
	float MakeTeamListCellHeight(UITableView tableView, int index) {
		// The first row is 110 high and every other row 135; report rows use 120 and 140 in the
		// same way.
		return (index == 0) ? 110 : 135;
	}
	
	//-------------------------------------------------------------------------------------------------
	float MakeBattleReportCellHeight(UITableView tableView, int index) {
		return (index == 0) ? 120 : 140;
	}
	
	//-------------------------------------------------------------------------------------------------
	void SetHelpHeight() {
		
		switch(sceneTableViewState)
		{
		case SceneTableViewState.TeamList:
			mainTableView.heightOfCellDelegate = MakeTeamListCellHeight;
			mainHelpLabel.text = DatatableManager.GetUIText(UIText.READY_FOR_BATTLE_REWARD_TEAM_HELP_MESSAGE);
			break;
		case SceneTableViewState.Alliance:
			// The alliance tab clears the height delegate so that the fixed height of 380 applies
			// to every row.
			mainTableView.heightOfCellDelegate = null;
			mainTableView.heightOfCell = 380;
			mainHelpLabel.text = DatatableManager.GetUIText(UIText.READY_FOR_BATTLE_REWARD_ALLIANCE_HELP_MESSAGE);
			break;
		case SceneTableViewState.BattleReport:
			mainTableView.heightOfCellDelegate = MakeBattleReportCellHeight;
			mainHelpLabel.text = DatatableManager.GetUIText(UIText.READY_FOR_BATTLE_REWARD_BATTLE_REPOT_HELP_MESSAGE);
			break;
		}
	}
	
	#endregion
}
