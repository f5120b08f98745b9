/*
 * Drives the screen where the player prepares a club raid attack on one feed battle: it shows the
 * enemy, the buff servants and the player's raid teams, and it can switch the table to a per-user
 * damage report. CustomInit rebuilds every derived value from global state (LSHandler.Inst,
 * LSUIHandler.Inst, Datatable.Inst) and is re-run after each edit, reset, auto-fill or save. Team
 * edits go into clientData.currentRaidAlliance while clientData.raidAlliance holds the saved
 * layout; isChangeTeamData compares the two, and the back, edit-toggle and scene-leave paths
 * either deep-copy current into saved and call doClientDataSet, or copy saved back into current.
 * Choosing a team checks MP and the entry limit, then calls doFeedBattleRaid, and
 * DoFeedBattleResult loads the Battle scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ReadyForClubRaidBattleLogic : LSSceneLogic
{
	/// <summary>
	/// Distinct servant type IDs of every servant the player owns, rebuilt by CustomInit and used
	/// to decide which buff thumbnails are drawn in their third setData state.
	/// </summary>
	private List<int> typeIDList = new List<int>();


	[SerializeField]
	private UITableView mainTableView;

	[SerializeField]
	private GameObject readyForBattleRaidAllianceCellPrefab;

	[SerializeField]
	private EnemyInformation enemyInformation;

	[SerializeField]
	private List<ServantThumbnail> attributeBuffServantThumbnail = new List<ServantThumbnail>();

	[SerializeField]
	private List<ServantThumbnail> dailyBuffServantThumbnail = new List<ServantThumbnail>();

	[SerializeField]
	private UIImageLabel currentPartImageLabel;

	[SerializeField]
	private UIImageLabel maxPartImageLabel;

	/// <summary>
	/// Denominator text for the entry counter, built in CustomInit as "/" plus
	/// GameSetting.Inst.RaidBattleAvailable; a limit of 3 gives "/3".
	/// </summary>
	public String maxCountText = String.Empty;

	[SerializeField]
	private GameObject readyObject;

	[SerializeField]
	private GameObject editObject;

	[SerializeField]
	private GameObject battleReportCellPrefab;

	[SerializeField]
	private UserNameRollingViewGroup userNameRollingViewGroup;

	[SerializeField]
	private UserInformation userInformation;

	[SerializeField]
	private UILabel allianceHPImageLabel;

	[SerializeField]
	private UILabel allianceAKImageLabel;

	[SerializeField]
	private List<GameObject> dailyBuffMultiple;

	[SerializeField]
	private List<GameObject> attributeBuffMultiple;

	[SerializeField]
	private UIImageLabel buffMultipleImageLabel;

	[SerializeField]
	private UIButton historyButton;

	[SerializeField]
	private UIButton raidAllianceListButton;

	[SerializeField]
	private UIButton deleteButton;

	[SerializeField]
	private UIButton rewardButton;

	[SerializeField]
	private UIButton autoButton;

	[SerializeField]
	private UIButton resetButton;

	[SerializeField]
	private UIButton editTeamButton;

	[SerializeField]
	private UILabel editTeamTextLabel;

	private ServantCardGetPlayer _servantCardGetPlayer;

	[SerializeField]
	private CrystalChargePopup crystalEnterPopup;

	[SerializeField]
	private GameObject thumbnailTouchObject;

	[SerializeField]
	private GameObject buffTouchObject;

	[SerializeField]
	private GameObject arrowobj;

	private static Color yellow = Color.yellow;

	private static Color red = Color.red;

	/// <summary>
	/// The feed battle this screen was opened for, taken from LSUIHandler.Inst.readyForBattleData
	/// in CustomInit; every server call here is keyed by its uidFeed or uidBattle.
	/// </summary>
	private LSHandler.FeedBattle _feedBattle;

	private bool _isUseUpdateBattle;

	/// <summary>
	/// True while a buff servant has been armed by TouchDominantBuff or TouchDailyBuff and the next
	/// thumbnail tap should place it into a slot.
	/// </summary>
	private bool _touchBuffThumbnailFlag;

	/// <summary>
	/// Mirrors LSUIHandler.Inst.raidEditFlag; while true, cell selection and history are ignored
	/// and buff thumbnails become tappable.
	/// </summary>
	private bool isEditTeamFlag;

	private bool isHistoryFlag;

	/// <summary>
	/// Set once the battle report list has been built, so ReloadBattleReport skips the server
	/// request on later calls.
	/// </summary>
	private bool _isUpToData;

	private enum ButtonType
	{
		RaidAlliance,
		History,
		Reward,
		Delete
	}

	private enum SceneTableViewState
	{
		RaidAlliance,
		BattleReport
	}

	/// <summary>
	/// Decides which data source CountOfCell, MakeCell, SelectCell and SetHelpHeight use for the
	/// single shared table view.
	/// </summary>
	private SceneTableViewState sceneTableViewState;

	/// <summary>
	/// Raid buff IDs read from the Datatable row whose EnemyID matches this battle's enemy; they
	/// stay at their previous value when the row has no entry in that position.
	/// </summary>
	private int buffServantID_0;

	private int buffServantID_1;

	private int buffServantID_2;

	/// <summary>
	/// UID of the strongest owned servant of the armed buff type, written by the buff touch
	/// handlers and placed by TouchServantThumbnail.
	/// </summary>
	private long _savebuffuid;

	/// <summary>
	/// Entry count read from the feed's sData "iCount" value; it stays 0 when the value is not
	/// numeric.
	/// </summary>
	private int partCount;

	/// <summary>
	/// Number of shown buff servants whose type is already in the raid alliance, counted in
	/// CustomInit; the label shows twice this value.
	/// </summary>
	private int multipleCount;

	private List<ReadyForClubRaidBattleLogic.BattleReport> _battleReportList = new List<ReadyForClubRaidBattleLogic.BattleReport>();

	private List<int> buffServantList = new List<int>();

	/// <summary>
	/// Strongest owned servant for each daily and raid buff type, without duplicates, rebuilt by
	/// MakeBuffServantList before auto-fill.
	/// </summary>
	private List<LSHandler.Servant> selectBuffList = new List<LSHandler.Servant>();

	/// <summary>
	/// View models built from the saved and current team layouts; MakeCell indexes it with the same
	/// index CountOfCell bounds by raidAlliance.Count.
	/// </summary>
	private List<ReadyForClubRaidBattleLogic.RaidAllianceType> raidAllianceList = new List<ReadyForClubRaidBattleLogic.RaidAllianceType>();


	public ReadyForClubRaidBattleLogic()
	{
	}

	/// <summary>
	/// Picks the closing button for a finished or expired battle, then switches the table to the
	/// battle report. The Delete button appears only when the enemy is at 0 HP and the player has
	/// no entries; every other case shows Reward. Either way History and the alliance-list button
	/// are hidden, and the report is loaded before the team MP and the name rolling animation
	/// start.
	/// </summary>
	private void SetRewardAndDeleteButtonSetting(LSHandler.FeedBattle feedBattle)
	{
		if (feedBattle.enemyCurrentHP < 1 && this.partCount == 0)
		{
			this.deleteButton.gameObject.SetActive(true);
			this.historyButton.gameObject.SetActive(false);
			this.raidAllianceListButton.gameObject.SetActive(false);
		}
		else
		{
			this.rewardButton.gameObject.SetActive(true);
			this.historyButton.gameObject.SetActive(false);
			this.raidAllianceListButton.gameObject.SetActive(false);
		}
		this.sceneTableViewState = ReadyForClubRaidBattleLogic.SceneTableViewState.BattleReport;
		this.ReloadBattleReport(delegate
		{
			this.enemyInformation.SetTeamMP();
			this.userNameRollingViewGroup.StartAnimation(true);
		});
	}

	/// <summary>
	/// Recomputes everything the screen shows from global state, so it is safe to call again after
	/// any team change. It collects owned types, rebuilds the alliance view models, reads the entry
	/// count from the feed's JSON, fills three raid buff and three daily buff thumbnails, counts
	/// buff types present in the alliance, wires the table delegates and sets the cell height.
	/// Callers reload the table themselves afterwards.
	/// </summary>
	public void CustomInit()
	{
		// Both lists are cleared first because this method runs many times per visit and would
		// otherwise keep stale buff entries and a growing multiplier.
		this.buffServantList.Clear();
		this.multipleCount = 0;
		this.typeIDList.Clear();
		foreach (int servantID in LSHandler.Inst.servants.Keys)
		{
			if (!this.typeIDList.Contains(Datatable.Inst.dtServant[LSHandler.Inst.servants[(long)servantID].idServant].typeID))
			{
				this.typeIDList.Add(Datatable.Inst.dtServant[LSHandler.Inst.servants[(long)servantID].idServant].typeID);
			}
		}
		this.makeAllianceList();
		if (TutorialManager.Inst && TutorialManager.isProgress)
		{
			TutorialManager.Inst.SetSceneInit();
		}
		// Edit mode is read back from the shared flag, so reopening this scene returns to editing
		// if the flag was left set.
		this.isEditTeamFlag = LSUIHandler.Inst.raidEditFlag;
		if (!this.isEditTeamFlag)
		{
			this.SetEditButton();
		}
		else
		{
			this.SetEditCompleteButton();
		}
		this.maxCountText = "/" + GameSetting.Inst.RaidBattleAvailable;
		this._feedBattle = LSUIHandler.Inst.readyForBattleData.feedBattle;
		this.enemyInformation.SetData(this._feedBattle);
		int partCount;
		// TryParse leaves partCount at 0 when the "iCount" text is not a number.
		int.TryParse(this.GetSData("iCount", this._feedBattle), out partCount);
		this.partCount = partCount;
		// Expired battles, and defeated enemies outside edit mode, go straight to the
		// reward/delete view instead of team selection.
		if (this._feedBattle.isExpired || (this._feedBattle.enemyCurrentHP < 1 && !this.isEditTeamFlag))
		{
			this.SetRewardAndDeleteButtonSetting(this._feedBattle);
		}
		this.maxPartImageLabel.text = this.maxCountText;
		this.currentPartImageLabel.text = partCount.ToString();
		// The counter turns red only above the limit: with a limit of 3, a count of 3 stays yellow
		// and a count of 4 is red.
		if (partCount > GameSetting.Inst.RaidBattleAvailable)
		{
			this.currentPartImageLabel.backgroundColor = ReadyForClubRaidBattleLogic.red;
		}
		else
		{
			this.currentPartImageLabel.backgroundColor = ReadyForClubRaidBattleLogic.yellow;
		}
		// Scans the whole raid table; every row with this enemy ID overwrites the three buff
		// slots, so the last matching row decides what is shown.
		foreach (KeyValuePair<int, _Datatable.RaidList> dtr in Datatable.Inst.dtRaidList)
		{
			if (dtr.Value.EnemyID == this._feedBattle.idEnemy)
			{
				// A zero ID means the slot has no buff; its thumbnail is cleared and its
				// multiplier marker hidden. Otherwise the ID is recorded, the marker shows whether
				// that type is already in the alliance, and each match adds one to multipleCount.
				if (dtr.Value.BuffSidian_0_ID != 0)
				{
					this.buffServantID_0 = dtr.Value.BuffSidian_0_ID;
					this.buffServantList.Add(this.buffServantID_0);
					this.attributeBuffMultiple[0].SetActive(LSHandler.Inst.checkTypeIDInRaidAlliance(Datatable.Inst.dtServant[dtr.Value.BuffSidian_0_ID].typeID));
					this.attributeBuffServantThumbnail[0].setData(dtr.Value.BuffSidian_0_ID, false, !this.typeIDList.Contains(dtr.Value.BuffSidian_0_ID));
					if (LSHandler.Inst.checkTypeIDInRaidAlliance(Datatable.Inst.dtServant[dtr.Value.BuffSidian_0_ID].typeID))
					{
						this.multipleCount++;
					}
				}
				else
				{
					this.attributeBuffMultiple[0].SetActive(false);
					this.attributeBuffServantThumbnail[0].setData(0, false, false);
				}
				if (dtr.Value.BuffSidian_1_ID != 0)
				{
					this.buffServantID_1 = dtr.Value.BuffSidian_1_ID;
					this.buffServantList.Add(this.buffServantID_1);
					this.attributeBuffMultiple[1].SetActive(LSHandler.Inst.checkTypeIDInRaidAlliance(Datatable.Inst.dtServant[dtr.Value.BuffSidian_1_ID].typeID));
					this.attributeBuffServantThumbnail[1].setData(dtr.Value.BuffSidian_1_ID, false, !this.typeIDList.Contains(dtr.Value.BuffSidian_1_ID));
					if (LSHandler.Inst.checkTypeIDInRaidAlliance(Datatable.Inst.dtServant[dtr.Value.BuffSidian_1_ID].typeID))
					{
						this.multipleCount++;
					}
				}
				else
				{
					this.attributeBuffMultiple[1].SetActive(false);
					this.attributeBuffServantThumbnail[1].setData(0, false, false);
				}
				if (dtr.Value.BuffSidian_2_ID != 0)
				{
					this.buffServantID_2 = dtr.Value.BuffSidian_2_ID;
					this.buffServantList.Add(this.buffServantID_2);
					this.attributeBuffMultiple[2].SetActive(LSHandler.Inst.checkTypeIDInRaidAlliance(Datatable.Inst.dtServant[dtr.Value.BuffSidian_2_ID].typeID));
					this.attributeBuffServantThumbnail[2].setData(dtr.Value.BuffSidian_2_ID, false, !this.typeIDList.Contains(dtr.Value.BuffSidian_2_ID));
					if (LSHandler.Inst.checkTypeIDInRaidAlliance(Datatable.Inst.dtServant[dtr.Value.BuffSidian_2_ID].typeID))
					{
						this.multipleCount++;
					}
				}
				else
				{
					this.attributeBuffMultiple[2].SetActive(false);
					this.attributeBuffServantThumbnail[2].setData(0, false, false);
				}
			}
		}
		// Daily buffs are read as exactly three entries whenever the list is not empty, so a
		// shorter non-empty list would throw here.
		if (LSHandler.Inst.dailyBuff.Count != 0)
		{
			this.dailyBuffServantThumbnail[0].setData(LSHandler.Inst.dailyBuff[0], false, !this.typeIDList.Contains(LSHandler.Inst.dailyBuff[0]));
			this.dailyBuffServantThumbnail[1].setData(LSHandler.Inst.dailyBuff[1], false, !this.typeIDList.Contains(LSHandler.Inst.dailyBuff[1]));
			this.dailyBuffServantThumbnail[2].setData(LSHandler.Inst.dailyBuff[2], false, !this.typeIDList.Contains(LSHandler.Inst.dailyBuff[2]));
			this.buffServantList.Add(LSHandler.Inst.dailyBuff[0]);
			this.buffServantList.Add(LSHandler.Inst.dailyBuff[1]);
			this.buffServantList.Add(LSHandler.Inst.dailyBuff[2]);
			this.dailyBuffMultiple[0].SetActive(LSHandler.Inst.checkTypeIDInRaidAlliance(Datatable.Inst.dtServant[LSHandler.Inst.dailyBuff[0]].typeID));
			this.dailyBuffMultiple[1].SetActive(LSHandler.Inst.checkTypeIDInRaidAlliance(Datatable.Inst.dtServant[LSHandler.Inst.dailyBuff[1]].typeID));
			this.dailyBuffMultiple[2].SetActive(LSHandler.Inst.checkTypeIDInRaidAlliance(Datatable.Inst.dtServant[LSHandler.Inst.dailyBuff[2]].typeID));
			if (LSHandler.Inst.checkTypeIDInRaidAlliance(Datatable.Inst.dtServant[LSHandler.Inst.dailyBuff[0]].typeID))
			{
				this.multipleCount++;
			}
			if (LSHandler.Inst.checkTypeIDInRaidAlliance(Datatable.Inst.dtServant[LSHandler.Inst.dailyBuff[1]].typeID))
			{
				this.multipleCount++;
			}
			if (LSHandler.Inst.checkTypeIDInRaidAlliance(Datatable.Inst.dtServant[LSHandler.Inst.dailyBuff[2]].typeID))
			{
				this.multipleCount++;
			}
		}
		else
		{
			this.dailyBuffMultiple[0].SetActive(false);
			this.dailyBuffMultiple[1].SetActive(false);
			this.dailyBuffMultiple[2].SetActive(false);
		}
		// The table delegates are reassigned on every call; assignment replaces the previous
		// delegate, so repeated calls do not stack handlers.
		this.mainTableView.countOfCellDelegate = new UITableView.CountOfCellDelegateMethod(this.CountOfCell);
		this.mainTableView.makeCellDelegate = new UITableView.MakeCellDelegateMethod(this.MakeCell);
		this.mainTableView.selectCellDelegate = new UITableView.SelectCellDelegateMethod(this.SelectCell);
		// Each buff type already in the alliance is shown as 2, so three matches display "6".
		this.buffMultipleImageLabel.text = (this.multipleCount * 2).ToString();
		this.SetHelpHeight();
		if (this.isEditTeamFlag)
		{
			this.SetEditRaidAlliance();
		}
	}

	/// <summary>
	/// Runs the base init, fills the screen, and installs a back-button handler that deals with
	/// unsaved team edits before leaving.
	/// </summary>
	protected override void SceneInit()
	{
		base.SceneInit();
		this.CustomInit();
		SceneManager.Inst.SetBackButtonDelegate(delegate
		{
			LSUIHandler.Inst.raidEditFlag = false;
			// Outside edit mode, or when nothing differs from the saved layout, the handler just
			// clears the team/servant scene keys and goes back one scene.
			if (this.isEditTeamFlag)
			{
				bool bRaidBossPartyChange = this.isChangeTeamData();
				if (bRaidBossPartyChange)
				{
					// Confirm text comes from UI text table entry 413, with the literal "Change"
					// used when that entry is missing.
					string text = (!Datatable.Inst.dtUIText.ContainsKey(413)) ? "Change" : Datatable.Inst.dtUIText[413].Text;
					SSAlertView.ShowConfirmCancelAlertView(text, delegate (UIAlertView alertView)
                    {
                        SceneManager.Inst.ShowLoadingView(0.3f);
                        if (bRaidBossPartyChange)
                        {
                            // Each squad array is cloned so the saved layout does not share arrays
                            // with the working copy; later edits to currentRaidAlliance would
                            // otherwise change the saved data too.
                            LSUIHandler.Inst.clientData.raidAlliance = LSUIHandler.Inst.clientData.currentRaidAlliance.ConvertAll((List<long[]> team) => team.ConvertAll((long[] squad) => (long[])squad.Clone()));
                        }

                        LSHandler.Inst.doClientDataSet(delegate (object obj)
                        {
                            SceneManager.Inst.HideLoadingView();
                            // A null callback result means the save succeeded; any other value is
                            // treated as an error string and the player stays on this scene.
                            if (obj == null)
                            {
                                LSUIHandler.Inst.dicSceneData.Remove("Servants_Team");
                                LSUIHandler.Inst.dicSceneData.Remove("Servants_Servant");
                                LSUIHandler.Inst.raidEditFlag = false;
                                SceneManager.Inst.BackSceneAsync(1, true);
                            }
                            else
                            {
                                SSAlertView.ShowConfirmAlertView(DatatableManager.GetServerErrorText((string)obj), null);
                                LSUIHandler.Inst.raidEditFlag = false;
                            }
                        });
                    }, delegate (UIAlertView alertView)
                    {
                        // Cancel restores the working copy from the saved layout slot by slot,
                        // covering the first alliance's 3 teams of 3 slots, so both lists must
                        // have at least that shape.
                        for (int i = 0; i < 1; i++)
                        {
                            for (int j = 0; j < 3; j++)
                            {
                                for (int k = 0; k < 3; k++)
                                {
                                    if (LSUIHandler.Inst.clientData.currentRaidAlliance[i][j][k] != LSUIHandler.Inst.clientData.raidAlliance[i][j][k])
                                    {
                                        LSUIHandler.Inst.clientData.currentRaidAlliance[i][j][k] = LSUIHandler.Inst.clientData.raidAlliance[i][j][k];
                                    }
                                }
                            }
                        }
                        LSUIHandler.Inst.dicSceneData.Remove("Servants_Team");
                        LSUIHandler.Inst.dicSceneData.Remove("Servants_Servant");
                        LSUIHandler.Inst.raidEditFlag = false;
                        SceneManager.Inst.BackSceneAsync(1, true);
                    });
					return;
				}
				else
				{
					LSUIHandler.Inst.dicSceneData.Remove("Servants_Team");
					LSUIHandler.Inst.dicSceneData.Remove("Servants_Servant");
					LSUIHandler.Inst.raidEditFlag = false;
				}
			}
			LSUIHandler.Inst.raidEditFlag = false;
			LSUIHandler.Inst.dicSceneData.Remove("Servants_Team");
			LSUIHandler.Inst.dicSceneData.Remove("Servants_Servant");
			SceneManager.Inst.BackSceneAsync(1, true);
		});
		if (TutorialManager.Inst)
		{
			TutorialManager.Inst.CheckAndStartSubTutorial(TutorialManager.Sub_Type.StudentCouncilPoint);
		}
	}

	/// <summary>
	/// Builds one RaidAllianceType per saved alliance, pairing each saved squad with the squad at
	/// the same position in currentRaidAlliance, so the current list must have at least the saved
	/// list's shape. Alliance HP and attack are the sums of its teams' values.
	/// </summary>
	private void makeAllianceList()
	{
		this.raidAllianceList.Clear();
		for (int jt = 0; jt < LSUIHandler.Inst.clientData.raidAlliance.Count; jt++)
		{
			ReadyForClubRaidBattleLogic.RaidAllianceType raidAllianceType = new ReadyForClubRaidBattleLogic.RaidAllianceType();
			raidAllianceType.raidAllianceState.index = jt;
			for (int ks = 0; ks < LSUIHandler.Inst.clientData.raidAlliance[jt].Count; ks++)
			{
				ReadyForClubRaidBattleLogic.TeamType teamType = this.makeTeamTypeData(LSUIHandler.Inst.clientData.raidAlliance[jt][ks], LSUIHandler.Inst.clientData.currentRaidAlliance[jt][ks]);
				// Team indexes encode the alliance as thousands: team 2 of alliance 1 gets 1002.
				teamType.teamState.index = ks + 1000 * jt;
				teamType.servantGroup.index = ks + 1000 * jt;
				raidAllianceType.teamList.Add(teamType);
				raidAllianceType.raidAllianceState.originalTeamHP += teamType.teamState.originalTeamHP;
				raidAllianceType.raidAllianceState.originalTeamAK += teamType.teamState.originalTeamAK;
				raidAllianceType.raidAllianceState.currentTeamHP += teamType.teamState.currentTeamHP;
				raidAllianceType.raidAllianceState.currentTeamAK += teamType.teamState.currentTeamAK;
			}
			this.raidAllianceList.Add(raidAllianceType);
		}
	}

	/// <summary>
	/// Copies both squads' UIDs into the team's servant group and sums multipleHP and multipleATK
	/// for each list separately. UIDs not found in the owned servants, including 0 for an empty
	/// slot, add nothing; a squad of owned servants with HP 100, 200 and an empty slot gives 300.
	/// </summary>
	private ReadyForClubRaidBattleLogic.TeamType makeTeamTypeData(long[] tempOriginalSquad, long[] tempCurrentSquad)
	{
		ReadyForClubRaidBattleLogic.TeamType teamType = new ReadyForClubRaidBattleLogic.TeamType();
		teamType.teamState.index = 0;
		teamType.teamState.originalTeamHP = 0L;
		teamType.teamState.currentTeamHP = 0L;
		teamType.teamState.originalTeamAK = 0L;
		teamType.teamState.currentTeamAK = 0L;
		teamType.servantGroup.originalCardList.Clear();
		foreach (long originalServantID in tempOriginalSquad)
		{
			teamType.servantGroup.originalCardList.Add(originalServantID);
		}
		foreach (long currentServantID in tempCurrentSquad)
		{
			teamType.servantGroup.currentCardList.Add(currentServantID);
		}
		foreach (long originalServantID2 in teamType.servantGroup.originalCardList)
		{
			if (LSHandler.Inst.servants.ContainsKey(originalServantID2))
			{
				teamType.teamState.originalTeamHP += LSHandler.Inst.servants[originalServantID2].multipleHP;
				teamType.teamState.originalTeamAK += LSHandler.Inst.servants[originalServantID2].multipleATK;
			}
		}
		foreach (long num in teamType.servantGroup.currentCardList)
		{
			if (LSHandler.Inst.servants.ContainsKey(num))
			{
				teamType.teamState.currentTeamHP += LSHandler.Inst.servants[num].multipleHP;
				teamType.teamState.currentTeamAK += LSHandler.Inst.servants[num].multipleATK;
			}
		}
		return teamType;
	}

	/// <summary>
	/// Decodes the feed's sData JSON into a dictionary and returns the value under key as text; the
	/// key must be present for ToString to succeed.
	/// </summary>
	private string GetSData(string key, LSHandler.Feed feed)
	{
		System.Collections.IDictionary dictionary = AL.Util.JsonDecode(feed.sData) as System.Collections.IDictionary;
		return dictionary[key].ToString();
	}

	/// <summary>
	/// Button version of the scene's back-button handler: in edit mode with changes it asks to save
	/// or discard, and otherwise returns to the previous scene.
	/// </summary>
	private void TouchBackButton(UIButton button)
	{
		if (this.isEditTeamFlag)
		{
			bool bRaidBossPartyChange = this.isChangeTeamData();
			if (bRaidBossPartyChange)
			{
				string text = (!Datatable.Inst.dtUIText.ContainsKey(413)) ? "Change" : Datatable.Inst.dtUIText[413].Text;
				SSAlertView.ShowConfirmCancelAlertView(text, delegate (UIAlertView alertView)
				{
					SceneManager.Inst.ShowLoadingView(0.3f);
					if (bRaidBossPartyChange)
					{
						LSUIHandler.Inst.clientData.raidAlliance = LSUIHandler.Inst.clientData.currentRaidAlliance.ConvertAll((List<long[]> team) => team.ConvertAll((long[] squad) => (long[])squad.Clone()));
					}
					LSHandler.Inst.doClientDataSet(delegate (object obj)
					{
						SceneManager.Inst.HideLoadingView();
						if (obj == null)
						{
							LSUIHandler.Inst.raidEditFlag = false;
							LSUIHandler.Inst.dicSceneData.Remove("Servants_Team");
							LSUIHandler.Inst.dicSceneData.Remove("Servants_Servant");
							SceneManager.Inst.BackSceneAsync(1, true);
						}
						else
						{
							// On a failed save the player stays here with edits kept in
							// currentRaidAlliance.
							SSAlertView.ShowConfirmAlertView(DatatableManager.GetServerErrorText((string)obj), null);
						}
					});
				}, delegate (UIAlertView alertView)
				{
					// Discarding copies the saved layout into the first alliance's 3×3 working
					// slots before leaving.
					for (int alliance = 0; alliance < 1; alliance++)
					{
						for (int team = 0; team < 3; team++)
						{
							for (int slot = 0; slot < 3; slot++)
							{
								if (LSUIHandler.Inst.clientData.currentRaidAlliance[alliance][team][slot] != LSUIHandler.Inst.clientData.raidAlliance[alliance][team][slot])
								{
									LSUIHandler.Inst.clientData.currentRaidAlliance[alliance][team][slot] = LSUIHandler.Inst.clientData.raidAlliance[alliance][team][slot];
								}
							}
						}
					}
					LSUIHandler.Inst.raidEditFlag = false;
					LSUIHandler.Inst.dicSceneData.Remove("Servants_Team");
					LSUIHandler.Inst.dicSceneData.Remove("Servants_Servant");
					SceneManager.Inst.BackSceneAsync(1, true);
				});
				return;
			}
			LSUIHandler.Inst.dicSceneData.Remove("Servants_Team");
			LSUIHandler.Inst.dicSceneData.Remove("Servants_Servant");
		}
		SceneManager.Inst.BackSceneAsync(1, true);
	}

	/// <summary>
	/// When heading into a battle, the top and bottom bars are hidden over 0.3 seconds alongside
	/// the normal hide animation.
	/// </summary>
	protected override void HideAnimationAfterLodeNewScene(Action endOfHideAnimation)
	{
		if (SceneManager.Inst.nextSceneName == "Battle")
		{
			TopBar.Inst.HideAnimation(true, 0.3f);
			BottomBar.Inst.HideAnimation(true, 0.3f);
		}
		base.HideAnimationAfterLodeNewScene(delegate
		{
			endOfHideAnimation();
		});
	}

	/// <summary>
	/// Row count follows the table mode: saved alliances for team selection, aggregated per-user
	/// reports for the history view.
	/// </summary>
	private int CountOfCell(UITableView tableView)
	{
		int result = 0;
		switch (this.sceneTableViewState)
		{
		case ReadyForClubRaidBattleLogic.SceneTableViewState.RaidAlliance:
			result = LSUIHandler.Inst.clientData.raidAlliance.Count;
			break;
		case ReadyForClubRaidBattleLogic.SceneTableViewState.BattleReport:
			result = this._battleReportList.Count;
			break;
		}
		return result;
	}

	/// <summary>
	/// Alliance cells use a fixed 340 height with no delegate; report cells set a per-row delegate
	/// that also returns 125, with 125 kept as the default.
	/// </summary>
	private void SetHelpHeight()
	{
		switch (this.sceneTableViewState)
		{
		case ReadyForClubRaidBattleLogic.SceneTableViewState.RaidAlliance:
			this.mainTableView.heightOfCellDelegate = null;
			this.mainTableView.heightOfCell = 340f;
			break;
		case ReadyForClubRaidBattleLogic.SceneTableViewState.BattleReport:
			this.mainTableView.heightOfCellDelegate = new UITableView.HeightOfCellDelegateMethod(this.BattleReportCellHeight);
			this.mainTableView.heightOfCell = 125f;
			break;
		}
	}

	private float BattleReportCellHeight(UITableView tableView, int index)
	{
		return 125f;
	}

	/// <summary>
	/// Reuses pooled cells by type name and instantiates the prefab only when the pool is empty.
	/// Alliance cells receive the multiplier count, the edit flag and ReLoadTeamStateBar so they
	/// can update the alliance HP/attack labels; report cells are also registered with the name
	/// rolling group.
	/// </summary>
	private GameObject MakeCell(UITableView tableView, int index)
	{
		GameObject gameObject = null;
		switch (this.sceneTableViewState)
		{
		case ReadyForClubRaidBattleLogic.SceneTableViewState.RaidAlliance:
			gameObject = tableView.GetCellObjectInReusedPool("UITableViewReadyForBattleAllianceCell");
			if (gameObject == null)
			{
				gameObject = UnityEngine.Object.Instantiate<GameObject>(this.readyForBattleRaidAllianceCellPrefab);
			}
			this.raidAllianceList[index].raidAllianceState.index = index;
			gameObject.GetComponent<UITableViewReadyForBattleAllianceCell>().SetData(index, false, new Action<string, string>(this.ReLoadTeamStateBar), this.multipleCount, this.isEditTeamFlag);
			break;
		case ReadyForClubRaidBattleLogic.SceneTableViewState.BattleReport:
			gameObject = tableView.GetCellObjectInReusedPool("UITableViewBattleReportCell");
			if (gameObject == null)
			{
				gameObject = UnityEngine.Object.Instantiate<GameObject>(this.battleReportCellPrefab);
			}
			gameObject.GetComponent<UITableViewBattleReportCell>().SetData(this._battleReportList[index], index);
			this.userNameRollingViewGroup.Add(gameObject);
			break;
		}
		return gameObject;
	}

	/// <summary>
	/// Taps do nothing in edit mode; otherwise an alliance row starts a battle and a report row
	/// opens that user's profile.
	/// </summary>
	private void SelectCell(UITableView tableView, int index, UITableViewCell cell)
	{
		if (this.isEditTeamFlag)
		{
			return;
		}
		switch (this.sceneTableViewState)
		{
		case ReadyForClubRaidBattleLogic.SceneTableViewState.RaidAlliance:
			this.SelectAlliance(index);
			break;
		case ReadyForClubRaidBattleLogic.SceneTableViewState.BattleReport:
			this.SelectUser(index);
			break;
		}
	}

	/// <summary>
	/// Opens the user panel and rebinds the back button so the next back press closes the panel
	/// instead of leaving the scene.
	/// </summary>
	private void SelectUser(int index)
	{
		this.userInformation.ShowFriendInformation(this._battleReportList[index].friend, UserInformation.ClubType.Default);
		SceneManager.Inst.SetBackButtonDelegate(new SceneManager.BackButtonDelegateMethod(this.HideUserInformationView));
	}

	private void HideUserInformationView()
	{
		this.userInformation.Hide(true);
		SceneManager.Inst.SetDefaultBackbuttonDelegate();
	}

    /// <summary>
    /// Callback passed to each alliance cell; it receives attack and HP text already formatted by
    /// the cell.
    /// </summary>
    private void ReLoadTeamStateBar(string ak, string hp)
    {
        this.allianceAKImageLabel.text = ak;
        this.allianceHPImageLabel.text = hp;
    }

	/// <summary>
	/// Starts a raid attack with the chosen alliance when the player has enough MP. The discounted
	/// cost applies while the effect from mate reward entry 7 is active and has not finished by
	/// server time: a cost of 25 with a value of 0.1 becomes floor(25 − 2.5) = 22. Below the cost,
	/// a max MP under the base cost shows an alert; otherwise IsAvailableFeedBattle runs for its
	/// side effects, which show the MP regain view or a busy-battle alert.
	/// </summary>
	private void SelectAlliance(int index)
	{
        bool hasMpDiscount = false;
        if (LSHandler.Inst.effects.ContainsKey(Datatable.Inst.dtMateReward[7].Effect_ID) && LSHandler.Inst.serverTime < LSHandler.Inst.effects[Datatable.Inst.dtMateReward[7].Effect_ID].iFinish)
        {
            hasMpDiscount = true;
        }

        int mpCost = this._feedBattle.costMP;
        if (hasMpDiscount)
        {
            mpCost = Mathf.FloorToInt(mpCost - (float)(mpCost * Datatable.Inst.dtMateReward[7].Value));
        }

        if (LSHandler.Inst.user.dMPCur >= mpCost)
        {
            // Builds the squad list sent to the server from the first three teams, keeping only
            // owned servant UIDs; a team with no owned servants is left out, so two filled teams
            // send two arrays.
            List<long[]> list = new List<long[]>();
			List<long[]> raidAlliance = LSUIHandler.Inst.clientData.raidAlliance[index];
			for (int i = 0; i < 3; i++)
			{
				List<long> squadUids = new List<long>();
                for (int j = 0; j < 3; j++)
                {
                    if (LSHandler.Inst.servants.ContainsKey(raidAlliance[i][j]))
                    {
                        squadUids.Add(raidAlliance[i][j]);
                    }
				}
				if (squadUids.Count != 0)
				{
					list.Add(squadUids.ToArray());
				}
			}
			LSUIHandler.Inst.battleData.SetBattleBaseInforamtion(this._feedBattle.uidFeed);
			LSUIHandler.Inst.battleData.SetServant(list);
			int entryCount = 3;
			// TryParse overwrites the initial 3, so a non-numeric label yields 0.
			int.TryParse(this.currentPartImageLabel.text, out entryCount);
			// Reaching the limit (a count of 3 with a limit of 3) needs the crystal-paid entry:
			// the popup states the crystal cost, and the request is sent with flag 1 instead of 0.
			if (entryCount >= GameSetting.Inst.RaidBattleAvailable)
			{
				string tempUImsg = DatatableManager.GetUIText(UIText.CLUB_RAID_BOSS_EXCEED_ENTER);
				tempUImsg = LSUIHandler.Inst.StringBuilderAppendFormat(tempUImsg, new object[]
				{
					GameSetting.Inst.RaidBattleCostCrystal
				});
				this.crystalEnterPopup.Show(tempUImsg, GameSetting.Inst.RaidBattleCostCrystal, delegate
				{
					SceneManager.Inst.ShowLoadingView(0.3f);
					// The crystal balance is checked on the client; when it is short the loading
					// view is hidden and the player is offered the shop scene.
					if (LSHandler.Inst.user.iCrystal >= GameSetting.Inst.RaidBattleCostCrystal)
					{
						LSHandler.Inst.doFeedBattleRaid(this._feedBattle.uidFeed, list.ToArray(), 1, delegate (object doFeedBattleResult)
						{
							this.DoFeedBattleResult(doFeedBattleResult);
						});
					}
					else
					{
						SceneManager.Inst.HideLoadingView();
						SSAlertView.ShowConfirmCancelAlertView(UIText.MAPSPOTS_MOVE_SHOP, delegate (UIAlertView alertView)
						{
							SceneManager.Inst.LoadSceneAsync("CrystalCharge");
						}, null);
					}
				});
			}
			else
			{
				SceneManager.Inst.ShowLoadingView(0.3f);
				LSHandler.Inst.doFeedBattleRaid(this._feedBattle.uidFeed, list.ToArray(), 0, delegate (object doFeedBattleResult)
				{
					this.DoFeedBattleResult(doFeedBattleResult);
				});
			}
		}
		else if (LSHandler.Inst.user.iMPMax < this._feedBattle.costMP)
		{
			SSAlertView.ShowConfirmAlertView(UIText.CLUB_RAID_BATTLE_NOT_ENOUGH_MAX_MP, null);
		}
		else if (!this.IsAvailableFeedBattle(1f))
		{
			return;
		}
	}

	/// <summary>
	/// A null result means the raid request succeeded: the server's turns and rewards are copied
	/// into battleData, tutorial step 5 advances to 6, and the Battle scene loads in raid alliance
	/// mode. Feeds that still need a reward first claim it, and its rewards are appended only if
	/// that claim succeeds; the Battle scene loads either way.
	/// </summary>
	private void DoFeedBattleResult(object result)
	{
		if (result == null)
		{
			LSUIHandler.Inst.battleData.turns.Clear();
			LSUIHandler.Inst.battleData.turns.AddRange(LSHandler.Inst.turns);
			LSUIHandler.Inst.battleData.rewards.Clear();
			LSUIHandler.Inst.battleData.rewards.AddRange(LSHandler.Inst.rewards);
			LSUIHandler.Inst.battleData.CheckStoryChapter();
			if (TutorialManager.isProgress && LSHandler.Inst.clientData.tutorialStep == 5)
			{
				TutorialManager.Inst.SaveStep(6);
			}
			if (this._feedBattle.isNeedReward)
			{
				LSHandler.Inst.doFeedReward(this._feedBattle.uidFeed, delegate (object doFeedReward)
				{
					if (doFeedReward == null)
					{
						LSUIHandler.Inst.kindOfTeam = KindOfTeam.RAIDALLIANCE;
						LSUIHandler.Inst.battleData.rewards.AddRange(LSHandler.Inst.rewards);
						SceneManager.Inst.LoadSceneAsync("Battle");
					}
					else
					{
						LSUIHandler.Inst.kindOfTeam = KindOfTeam.RAIDALLIANCE;
						SceneManager.Inst.LoadSceneAsync("Battle");
					}
				});
			}
			else
			{
				LSUIHandler.Inst.kindOfTeam = KindOfTeam.RAIDALLIANCE;
				SceneManager.Inst.LoadSceneAsync("Battle");
			}
		}
		else
		{
			SceneManager.Inst.HideLoadingView();
			SSAlertView.ShowConfirmAlertView(DatatableManager.GetServerErrorText((string)result), null);
		}
	}

	private void PlayUpdateTobBottomBar()
	{
		TopBar.Inst.PlayAllUpdate();
		BottomBar.Inst.PlayAllUpdate();
	}

	/// <summary>
	/// Returns false when the feed is gone, expired, in the End state, or its battle has ended;
	/// otherwise it checks MP and whether the user is already in a battle. The cost is ceil(costMP
	/// × mpCostRatio) before the same discount as SelectAlliance: 30 at ratio 1 with a value of 0.2
	/// gives 24. A shortfall opens the MP regain view, after a mate is loaded when GetMateIdRandom
	/// returns a non-zero ID.
	/// </summary>
	private bool IsAvailableFeedBattle(float mpCostRatio)
	{
		if (!LSHandler.Inst.feeds.ContainsKey(this._feedBattle.uidFeed) || this._feedBattle.isExpired || this._feedBattle.iState == (int)ServerFeedState.End || (LSHandler.Inst.battles.ContainsKey(this._feedBattle.uidBattle) && LSHandler.Inst.battles[this._feedBattle.uidBattle].isEnd))
		{
			return false;
		}
        bool hasMpDiscount = false;
        if (LSHandler.Inst.effects.ContainsKey(Datatable.Inst.dtMateReward[7].Effect_ID) && LSHandler.Inst.serverTime < LSHandler.Inst.effects[Datatable.Inst.dtMateReward[7].Effect_ID].iFinish)
        {
            hasMpDiscount = true;
        }

        int mpCost = Mathf.CeilToInt(this._feedBattle.costMP * mpCostRatio);
        if (hasMpDiscount)
        {
            mpCost = Mathf.FloorToInt(mpCost - (float)(mpCost * Datatable.Inst.dtMateReward[7].Value));
        }

        if (LSHandler.Inst.user.iMPCur < mpCost)
        {
            if (Mate.Inst.GetMateIdRandom() != 0)
            {
                Mate.Inst.LoadMate(7, 0, delegate
                {
                    BottomBar.Inst.ShowRegainView(RegainPopupView.RegainPopupViewType.MPType);
                }, null);
            }
            else
            {
                BottomBar.Inst.ShowRegainView(RegainPopupView.RegainPopupViewType.MPType);
            }
            return false;
        }
        if (LSHandler.Inst.user.isAlreadyInBattle)
        {
            SSAlertView.ShowConfirmAlertView(UIText.SERVER_ERROR_BATTLE_TIME, null);
            return false;
        }
        return true;
	}

	/// <summary>
	/// The table is reloaded only once the show animation has finished, so cells are laid out in
	/// the final view.
	/// </summary>
	protected override void ShowAnimation(Action endOfShowAnimation, Action endedShowAnimationEvent)
	{
		base.ShowAnimation(endOfShowAnimation, delegate
		{
			this.mainTableView.Reload(true, false);
		});
	}


	private void TouchAllianceSelectButton(UIButton button)
	{
		this.enemyInformation.SetAllianceMP();
		this.ReloadSceneData();
	}

	/// <summary>
	/// Applies the cell height for the current table mode before reloading; calling Reload first
	/// would lay rows out with the previous mode's height.
	/// </summary>
	private void ReloadSceneData()
	{
		this.SetHelpHeight();
		this.mainTableView.Reload(true, true);
	}

	/// <summary>
	/// Switches the UI into edit mode without touching the shared flag; CustomInit calls it when
	/// the shared flag was already set.
	/// </summary>
	private void SetEditRaidAlliance()
	{
		this.isEditTeamFlag = true;
		this.thumbnailTouchObject.SetActive(true);
		this.editObject.SetActive(true);
		this.readyObject.SetActive(false);
		this.buffTouchObject.SetActive(true);
		this.SetEditCompleteButton();
	}

	/// <summary>
	/// Toggles edit mode. Leaving it disarms any pending buff placement, picks the table and
	/// buttons (for a defeated enemy, the report with Reward if entries exist or Delete if none),
	/// then saves the layout if it changed and re-inits on success. Entering it forces the alliance
	/// table and shows the save button.
	/// </summary>
	private void TouchEditTeam()
	{
		if (this.isEditTeamFlag)
		{
			this.isEditTeamFlag = false;
			LSUIHandler.Inst.raidEditFlag = false;
			this.buffTouchObject.gameObject.SetActive(false);
			this._touchBuffThumbnailFlag = false;
			this.arrowobj.gameObject.SetActive(false);
		}
		else
		{
			this.isEditTeamFlag = true;
			LSUIHandler.Inst.raidEditFlag = true;
		}
		if (!this.isEditTeamFlag)
		{
			// A defeated enemy always switches to the report; otherwise the button depends on
			// which table was showing.
			if (this._feedBattle.enemyCurrentHP < 1)
			{
				this.sceneTableViewState = ReadyForClubRaidBattleLogic.SceneTableViewState.BattleReport;
				if (this.partCount > 0)
				{
					this.SetButton(ReadyForClubRaidBattleLogic.ButtonType.Reward);
				}
				else
				{
					this.SetButton(ReadyForClubRaidBattleLogic.ButtonType.Delete);
				}
				this.SetHelpHeight();
				this.mainTableView.Reload(false, false);
			}
			else if (this.sceneTableViewState == ReadyForClubRaidBattleLogic.SceneTableViewState.BattleReport)
			{
				this.isHistoryFlag = true;
				this.SetButton(ReadyForClubRaidBattleLogic.ButtonType.RaidAlliance);
			}
			// Runs after the branch above, so the History button shows whenever the table is still
			// in alliance mode.
			if (this.sceneTableViewState == ReadyForClubRaidBattleLogic.SceneTableViewState.RaidAlliance)
			{
				this.isHistoryFlag = false;
				this.SetButton(ReadyForClubRaidBattleLogic.ButtonType.History);
			}
			this.thumbnailTouchObject.SetActive(false);
			this.editObject.SetActive(false);
			this.readyObject.SetActive(true);
			this.buffTouchObject.SetActive(false);
			this.SetEditButton();
			bool bRaidBossPartyChange = this.isChangeTeamData();
			if (bRaidBossPartyChange)
			{
				SceneManager.Inst.ShowLoadingView(0.3f);
				// The inner check repeats the outer one, so the deep copy always runs in this
				// branch.
				if (bRaidBossPartyChange)
				{
					LSUIHandler.Inst.clientData.raidAlliance = LSUIHandler.Inst.clientData.currentRaidAlliance.ConvertAll((List<long[]> team) => team.ConvertAll((long[] squad) => (long[])squad.Clone()));
				}
				LSHandler.Inst.doClientDataSet(delegate (object obj)
				{
					SceneManager.Inst.HideLoadingView();
					if (obj == null)
					{
						LSUIHandler.Inst.dicSceneData.Remove("editRaidAlliance");
						LSUIHandler.Inst.dicSceneData.Remove("Servants_Team");
						LSUIHandler.Inst.dicSceneData.Remove("Servants_Servant");
						this.CustomInit();
						this.mainTableView.Reload(false, false);
					}
					else
					{
						SSAlertView.ShowConfirmAlertView(DatatableManager.GetServerErrorText((string)obj), null);
					}
				});
			}
		}
		else
		{
			this.thumbnailTouchObject.SetActive(true);
			this.editObject.SetActive(true);
			this.readyObject.SetActive(false);
			this.buffTouchObject.SetActive(true);
			this.historyButton.gameObject.SetActive(false);
			this.sceneTableViewState = ReadyForClubRaidBattleLogic.SceneTableViewState.RaidAlliance;
			this.SetEditCompleteButton();
			this.SetHelpHeight();
			this.mainTableView.Reload(true, true);
		}
	}

	private void SetTable(ReadyForClubRaidBattleLogic.SceneTableViewState tableState)
	{
		if (this.sceneTableViewState == ReadyForClubRaidBattleLogic.SceneTableViewState.RaidAlliance)
		{
			this.sceneTableViewState = ReadyForClubRaidBattleLogic.SceneTableViewState.RaidAlliance;
		}
		else
		{
			if (this.sceneTableViewState == ReadyForClubRaidBattleLogic.SceneTableViewState.BattleReport)
			{
				this.sceneTableViewState = ReadyForClubRaidBattleLogic.SceneTableViewState.BattleReport;
			}
		}
	}

	/// <summary>
	/// Shows exactly one of the four footer buttons (Reward, Delete, History, alliance list) and
	/// hides the other three.
	/// </summary>
	private void SetButton(ReadyForClubRaidBattleLogic.ButtonType buttonType)
	{
		if (buttonType == ReadyForClubRaidBattleLogic.ButtonType.Reward)
		{
			this.rewardButton.gameObject.SetActive(true);
			this.deleteButton.gameObject.SetActive(false);
			this.historyButton.gameObject.SetActive(false);
			this.raidAllianceListButton.gameObject.SetActive(false);
		}
		else
		{
			if (buttonType == ReadyForClubRaidBattleLogic.ButtonType.Delete)
			{
				this.rewardButton.gameObject.SetActive(false);
				this.deleteButton.gameObject.SetActive(true);
				this.historyButton.gameObject.SetActive(false);
				this.raidAllianceListButton.gameObject.SetActive(false);
			}
			else
			{
				if (buttonType == ReadyForClubRaidBattleLogic.ButtonType.History)
				{
					this.rewardButton.gameObject.SetActive(false);
					this.deleteButton.gameObject.SetActive(false);
					this.historyButton.gameObject.SetActive(true);
					this.raidAllianceListButton.gameObject.SetActive(false);
				}
				else
				{
					if (buttonType == ReadyForClubRaidBattleLogic.ButtonType.RaidAlliance)
					{
						this.rewardButton.gameObject.SetActive(false);
						this.deleteButton.gameObject.SetActive(false);
						this.historyButton.gameObject.SetActive(false);
						this.raidAllianceListButton.gameObject.SetActive(true);
					}
				}
			}
		}
	}

	/// <summary>
	/// The edit button shows its save sprite and text while editing; SetEditButton restores the
	/// edit state.
	/// </summary>
	private void SetEditCompleteButton()
	{
		this.editTeamButton.SetSpriteName(UIControl.UIControlState.Normal, "main_save");
		this.editTeamTextLabel.text = DatatableManager.GetUIText(UIText.TEAM_SAVE);
	}

	private void SetEditButton()
	{
		this.editTeamButton.SetSpriteName(UIControl.UIControlState.Normal, "main_edit");
		this.editTeamTextLabel.text = DatatableManager.GetUIText(UIText.CLUB_RAID_EDIT_TEAM);
	}

	/// <summary>
	/// Ignored in edit mode. The report is fetched or reused first, and the table switches to
	/// report mode only inside the callback, so the rows exist before Reload runs; the button swap
	/// happens at once.
	/// </summary>
	private void TouchHistory()
	{
		if (this.isEditTeamFlag)
		{
			return;
		}
		this.ReloadBattleReport(delegate
		{
			this.enemyInformation.SetTeamMP();
			this.sceneTableViewState = ReadyForClubRaidBattleLogic.SceneTableViewState.BattleReport;
			this.ReloadSceneData();
			this.userNameRollingViewGroup.StartAnimation(true);
		});
		this.historyButton.gameObject.SetActive(false);
		this.raidAllianceListButton.gameObject.SetActive(true);
	}

	/// <summary>
	/// Runs before this scene hides. Only a forward move to Home or Feed checks for unsaved edits:
	/// with changes it asks to save or discard, and either way the working copy and edit scene keys
	/// are cleared. Every path returns true, so the hide is never blocked here.
	/// </summary>
	public override bool WillHideScene()
	{
        if (SceneManager.Inst.nextSceneName == "Home" || SceneManager.Inst.nextSceneName == "Feed")
        {
            if (SceneManager.Inst.nextLoadDirection == SceneManager.LoadDirection.Next)
            {
                bool bRaidBossPartyChange = this.isChangeTeamData();
                if (bRaidBossPartyChange)
                {
                    string text = (!Datatable.Inst.dtUIText.ContainsKey(413)) ? "Change" : Datatable.Inst.dtUIText[413].Text;
                    SSAlertView.ShowConfirmCancelAlertView(text, delegate (UIAlertView alertView)
                    {
                        SceneManager.Inst.ShowLoadingView(0.3f);
                        if (bRaidBossPartyChange)
                        {
                            LSUIHandler.Inst.clientData.raidAlliance = LSUIHandler.Inst.clientData.currentRaidAlliance.ConvertAll((List<long[]> team) => team.ConvertAll((long[] squad) => (long[])squad.Clone()));
                        }
                        LSHandler.Inst.doClientDataSet(delegate (object obj)
                        {
                            SceneManager.Inst.HideLoadingView();
                            if (obj == null)
                            {
                                LSUIHandler.Inst.clientData.currentRaidAlliance.Clear();
                                LSUIHandler.Inst.raidEditFlag = false;
                                this.CustomInit();
                                LSUIHandler.Inst.dicSceneData.Remove("editRaidAlliance");
                                LSUIHandler.Inst.dicSceneData.Remove("Servants_Team");
                                LSUIHandler.Inst.dicSceneData.Remove("Servants_Servant");
                            }
                            else
                            {
                                LSUIHandler.Inst.raidEditFlag = false;
                                SSAlertView.ShowConfirmAlertView(DatatableManager.GetServerErrorText((string)obj), null);
                                LSUIHandler.Inst.clientData.currentRaidAlliance.Clear();
                                LSUIHandler.Inst.dicSceneData.Remove("editRaidAlliance");
                                LSUIHandler.Inst.dicSceneData.Remove("Servants_Team");
                                LSUIHandler.Inst.dicSceneData.Remove("Servants_Servant");
                            }
                        });
                    }, delegate (UIAlertView alertView)
                    {
                        LSUIHandler.Inst.clientData.currentRaidAlliance.Clear();
                        LSUIHandler.Inst.dicSceneData.Remove("editRaidAlliance");
                        LSUIHandler.Inst.dicSceneData.Remove("Servants_Team");
                        LSUIHandler.Inst.dicSceneData.Remove("Servants_Servant");
                        LSUIHandler.Inst.raidEditFlag = false;
                        // This handler only runs on a forward move, so the discard path goes on to
                        // load the scene that was requested.
                        if (SceneManager.Inst.nextLoadDirection == SceneManager.LoadDirection.Next)
                        {
                            SceneManager.Inst.LoadSceneAsync(SceneManager.Inst.nextSceneName);
                        }
                        else
                        {
                            LSUIHandler.Inst.raidEditFlag = false;
                            SceneManager.Inst.BackSceneAsync(1, true);
                        }
                    });
                    return true;
                }
                LSUIHandler.Inst.raidEditFlag = false;
                LSUIHandler.Inst.clientData.currentRaidAlliance.Clear();
                LSUIHandler.Inst.dicSceneData.Remove("editRaidAlliance");
                LSUIHandler.Inst.dicSceneData.Remove("Servants_Team");
                LSUIHandler.Inst.dicSceneData.Remove("Servants_Servant");
                return true;
            }
        }

        return true;
	}

	/// <summary>
	/// Switches the table back to team selection and swaps the footer back to the History button.
	/// </summary>
	private void TouchRaidParty()
	{
		this.sceneTableViewState = ReadyForClubRaidBattleLogic.SceneTableViewState.RaidAlliance;
		this.ReloadSceneData();
		this.historyButton.gameObject.SetActive(true);
		this.raidAllianceListButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// Clears the working layout, then auto-fills it from owned servants.
	/// </summary>
	private void TouchAutoButton(UIButton button)
	{
		LSUIHandler.Inst.clientData.currentRaidAlliance.Clear();
		this.findAutoServants(LSUIHandler.Inst.clientData.currentRaidAlliance);
	}

	/// <summary>
	/// Auto-builds a layout with at most one servant per type. Buff servants from
	/// MakeBuffServantList come first and their types are removed from the candidates. Each pass
	/// then takes the strongest remaining candidate and drops every other servant of its type. The
	/// picks fill the first alliance's 9 slots in order; unused slots get 0 and picks beyond 9 are
	/// not placed. With no picks at all, the table only reloads.
	/// </summary>
	public void findAutoServants(List<List<long[]>> raidAlliance)
	{
		List<LSHandler.Servant> picked = new List<LSHandler.Servant>();
		this.MakeBuffServantList();
		int openSlots = 9;
		openSlots -= this.selectBuffList.Count;
		List<LSHandler.Servant> byStrength = new List<LSHandler.Servant>(LSHandler.Inst.servants.Values);
		// Sorts by attack plus HP, highest first, with ties broken by the higher skill level; a
		// pair where either servant or its type is missing from the tables compares as equal.
		byStrength.Sort(delegate (LSHandler.Servant x, LSHandler.Servant y)
		{
			if (Datatable.Inst.dtServant.ContainsKey(x.idServant) && Datatable.Inst.dtServant.ContainsKey(y.idServant) && Datatable.Inst.dtServantType.ContainsKey(Datatable.Inst.dtServant[x.idServant].typeID) && Datatable.Inst.dtServantType.ContainsKey(Datatable.Inst.dtServant[y.idServant].typeID))
			{
				int order = (y.atk + y.hp).CompareTo(x.atk + x.hp);
				if (order == 0)
				{
					return y.iSkillLV.CompareTo(x.iSkillLV);
				}
				return order;
			}
			else
			{
				return 0;
			}
		});
		List<LSHandler.Servant> distinctTypes = new List<LSHandler.Servant>(byStrength);
		for (int i = 0; i < this.selectBuffList.Count; i++)
		{
			picked.Add(this.selectBuffList[i]);
			distinctTypes.RemoveAll((LSHandler.Servant obj) => Datatable.Inst.dtServant.ContainsKey(obj.idServant) && Datatable.Inst.dtServant.ContainsKey(this.selectBuffList[i].idServant) && Datatable.Inst.dtServant[obj.idServant].typeID == Datatable.Inst.dtServant[this.selectBuffList[i].idServant].typeID);
		}
		while (0 < openSlots)
		{
			if (distinctTypes.Count <= 0)
			{
				break;
			}
			picked.Add(distinctTypes[0]);
			byStrength.Remove(distinctTypes[0]);
			distinctTypes.RemoveAll((LSHandler.Servant obj) => Datatable.Inst.dtServant.ContainsKey(obj.idServant) && Datatable.Inst.dtServant.ContainsKey(picked[picked.Count - 1].idServant) && Datatable.Inst.dtServant[obj.idServant].typeID == Datatable.Inst.dtServant[picked[picked.Count - 1].idServant].typeID);
		}
		int nextPick = 0;
		if (picked.Count < 1)
		{
			this.mainTableView.Reload(false, false);
			return;
		}
		for (int j = 0; j < 1; j++)
		{
			for (int k = 0; k < 3; k++)
			{
				for (int l = 0; l < 3; l++)
				{
					// Once the picks run out, the remaining slots are set to 0 so no earlier
					// servants stay behind.
					if (picked.Count <= nextPick)
					{
						LSUIHandler.Inst.clientData.currentRaidAlliance[j][k][l] = 0L;
					}
					else
					{
						LSUIHandler.Inst.clientData.currentRaidAlliance[j][k][l] = picked[nextPick].uidServant;
                        ++nextPick;
					}
				}
			}
		}
		// Any armed buff placement is cancelled, because the layout it referred to has just been
		// replaced.
		this.buffTouchObject.gameObject.SetActive(false);
		this._touchBuffThumbnailFlag = false;
		this.arrowobj.gameObject.SetActive(false);
		this.CustomInit();
		this.mainTableView.Reload(false, false);
	}

	/// <summary>
	/// Long-pressing a slot opens the detail scene for the servant there. The view's marker indexes
	/// the flat list from getRaidAllianceList; a marker past the end, an empty slot (0) or an
	/// unowned UID does nothing.
	/// </summary>
	private void PressServantImage(UILongPressGestureRecognizer longPressGestureRecognizer)
	{
		List<long> teamIDList = LSHandler.Inst.getRaidAllianceList();
		if ((long)longPressGestureRecognizer.parentView.marker > (long)(teamIDList.Count - 1))
		{
			return;
		}
		if (teamIDList[longPressGestureRecognizer.parentView.marker] == 0L)
		{
			return;
		}
		if (LSHandler.Inst.servants.ContainsKey(teamIDList[longPressGestureRecognizer.parentView.marker]))
		{
			LSUIHandler.Inst.dicSceneData.Remove("ServantDetail");
			LSUIHandler.Inst.dicSceneData.Add("ServantDetail", teamIDList[longPressGestureRecognizer.parentView.marker]);
			SceneManager.Inst.LoadSceneAsync("ServantDetail");
		}
	}

	/// <summary>
	/// Collects the strongest owned servant for each of the three daily buff types (when any exist)
	/// and the three raid buff IDs, skipping any with no owned servant and any already in the list.
	/// </summary>
	private void MakeBuffServantList()
	{
		this.selectBuffList.Clear();
		if (LSHandler.Inst.dailyBuff.Count != 0)
		{
			if (LSHandler.Inst.servants.ContainsKey(LSHandler.Inst.GetStrongServantByTypeID(LSHandler.Inst.dailyBuff[0])) && !this.selectBuffList.Contains(LSHandler.Inst.servants[LSHandler.Inst.GetStrongServantByTypeID(LSHandler.Inst.dailyBuff[0])]))
			{
				this.selectBuffList.Add(LSHandler.Inst.servants[LSHandler.Inst.GetStrongServantByTypeID(LSHandler.Inst.dailyBuff[0])]);
			}
			if (LSHandler.Inst.servants.ContainsKey(LSHandler.Inst.GetStrongServantByTypeID(LSHandler.Inst.dailyBuff[1])) && !this.selectBuffList.Contains(LSHandler.Inst.servants[LSHandler.Inst.GetStrongServantByTypeID(LSHandler.Inst.dailyBuff[1])]))
			{
				this.selectBuffList.Add(LSHandler.Inst.servants[LSHandler.Inst.GetStrongServantByTypeID(LSHandler.Inst.dailyBuff[1])]);
			}
			if (LSHandler.Inst.servants.ContainsKey(LSHandler.Inst.GetStrongServantByTypeID(LSHandler.Inst.dailyBuff[2])) && !this.selectBuffList.Contains(LSHandler.Inst.servants[LSHandler.Inst.GetStrongServantByTypeID(LSHandler.Inst.dailyBuff[2])]))
			{
				this.selectBuffList.Add(LSHandler.Inst.servants[LSHandler.Inst.GetStrongServantByTypeID(LSHandler.Inst.dailyBuff[2])]);
			}
		}
		if (LSHandler.Inst.servants.ContainsKey(LSHandler.Inst.GetStrongServantByTypeID(this.buffServantID_0)) && !this.selectBuffList.Contains(LSHandler.Inst.servants[LSHandler.Inst.GetStrongServantByTypeID(this.buffServantID_0)]))
		{
			this.selectBuffList.Add(LSHandler.Inst.servants[LSHandler.Inst.GetStrongServantByTypeID(this.buffServantID_0)]);
		}

	    if (LSHandler.Inst.servants.ContainsKey(LSHandler.Inst.GetStrongServantByTypeID(this.buffServantID_1)) && !this.selectBuffList.Contains(LSHandler.Inst.servants[LSHandler.Inst.GetStrongServantByTypeID(this.buffServantID_1)]))
		{
			this.selectBuffList.Add(LSHandler.Inst.servants[LSHandler.Inst.GetStrongServantByTypeID(this.buffServantID_1)]);
		}

	    if (LSHandler.Inst.servants.ContainsKey(LSHandler.Inst.GetStrongServantByTypeID(this.buffServantID_2)) && !this.selectBuffList.Contains(LSHandler.Inst.servants[LSHandler.Inst.GetStrongServantByTypeID(this.buffServantID_2)]))
		{
			this.selectBuffList.Add(LSHandler.Inst.servants[LSHandler.Inst.GetStrongServantByTypeID(this.buffServantID_2)]);
		}
	}

	private void compareBuffServant(LSHandler.Servant servant, List<LSHandler.Servant> list)
	{
	}

	/// <summary>
	/// Reports whether the working layout differs from the saved one in any of the first alliance's
	/// 3×3 slots; it stops at the first difference. Both lists must have at least that shape.
	/// </summary>
	private bool isChangeTeamData()
	{
		for (int alliance = 0; alliance < 1; alliance++)
		{
			for (int team = 0; team < 3; team++)
			{
				for (int slot = 0; slot < 3; slot++)
				{
					if (LSUIHandler.Inst.clientData.raidAlliance[alliance][team][slot] != LSUIHandler.Inst.clientData.currentRaidAlliance[alliance][team][slot])
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Sets every slot of every team in the working layout to 0, whatever its size, then re-inits.
	/// The saved layout is untouched, so leaving afterwards offers to save the empty layout or
	/// discard it.
	/// </summary>
	private void TouchResetButton(UIButton button)
	{
		for (int i = 0; i < LSUIHandler.Inst.clientData.currentRaidAlliance.Count; i++)
		{
			for (int num = 0; num < LSUIHandler.Inst.clientData.currentRaidAlliance[i].Count; num++)
			{
				for (int j = 0; j < LSUIHandler.Inst.clientData.currentRaidAlliance[i][num].Length; j++)
				{
					LSUIHandler.Inst.clientData.currentRaidAlliance[i][num][j] = 0L;
				}
			}
		}
		this.buffTouchObject.gameObject.SetActive(false);
		this._touchBuffThumbnailFlag = false;
		this.arrowobj.gameObject.SetActive(false);
		this.CustomInit();
		this.mainTableView.Reload(false, false);
	}

	private void TouchBattleReportButton(UIButton button)
	{
	}

	/// <summary>
	/// Builds the report once per screen instance. A feed with no battle UID in the End state gets
	/// a one-row self report with no server call; otherwise the battle log is fetched. The callback
	/// runs immediately when the data is already built, and it is skipped if the fetch fails.
	/// </summary>
	private void ReloadBattleReport(Action endOfReload)
	{
		if (!this._isUpToData)
		{
			if (this._feedBattle.uidBattle == 0 && this._feedBattle.iState == (int)ServerFeedState.End)
			{
				this.MakeSelfBattleReport();
				this._isUpToData = true;
				if (endOfReload != null)
				{
					endOfReload();
				}
			}
			else
			{
				this.DoBattleReport(delegate
				{
					this._isUpToData = true;
					if (endOfReload != null)
					{
						endOfReload();
					}
				});
			}
		}
		else if (endOfReload != null)
		{
			endOfReload();
		}
	}

	/// <summary>
	/// Fetches the battle log and merges friends and attacks by user UID into one report each. Two
	/// attacks of 500 and 300 by one user give enterCount 2 and totalDamage 800. Rows are sorted by
	/// total damage, highest first. On error only an alert is shown and the callback is not called.
	/// </summary>
	private void DoBattleReport(Action endOfReload)
	{
		SceneManager.Inst.ShowLoadingView(0.3f);
		LSHandler.Inst.doBattleLog(this._feedBattle.uidBattle, delegate (object doBattleLogResult)
		{
			SceneManager.Inst.HideLoadingView();
			if (doBattleLogResult == null)
			{
				Dictionary<long, ReadyForClubRaidBattleLogic.BattleReport> dictionary = new Dictionary<long, ReadyForClubRaidBattleLogic.BattleReport>();
				LSHandler.Battle battle = LSHandler.Inst.battles[this._feedBattle.uidBattle];
				foreach (LSHandler.Friend friend in battle.friends)
				{
					// A user can appear in attacks without a friend entry; that report is created
					// here with no friend set.
					if (!dictionary.ContainsKey(friend.uidFriend))
					{
						dictionary.Add(friend.uidFriend, new ReadyForClubRaidBattleLogic.BattleReport());
					}
					dictionary[friend.uidFriend].SetFriend(friend);
				}
				foreach (LSHandler._Battle.Attack attack in battle.attacks)
				{
					if (!dictionary.ContainsKey(attack.uidUser))
					{
						dictionary.Add(attack.uidUser, new ReadyForClubRaidBattleLogic.BattleReport());
					}
					dictionary[attack.uidUser].SetAttack(attack);
				}
				this._battleReportList.Clear();
				this._battleReportList.AddRange(dictionary.Values);
				this._battleReportList.Sort(delegate (ReadyForClubRaidBattleLogic.BattleReport report1, ReadyForClubRaidBattleLogic.BattleReport report2)
				{
					return report2.totalDamage - report1.totalDamage;
				});
				if (endOfReload != null)
				{
					endOfReload();
				}
			}
			else
			{
				SSAlertView.ShowConfirmAlertView(DatatableManager.GetServerErrorText((string)doBattleLogResult), null);
			}
		});
	}

	/// <summary>
	/// Used when the battle ended with no battle record: the only row is the player, credited with
	/// one entry and the enemy's full max HP as damage.
	/// </summary>
	private void MakeSelfBattleReport()
	{
		LSHandler.Friend friend = LSHandler.Inst.MakeFriendFromME();
		ReadyForClubRaidBattleLogic.BattleReport battleReport = new ReadyForClubRaidBattleLogic.BattleReport();
		battleReport.SetFriend(friend);
		battleReport.enterCount = 1;
		battleReport.totalDamage = this._feedBattle.enemyMaxHP;
		this._battleReportList.Clear();
		this._battleReportList.Add(battleReport);
	}

	/// <summary>
	/// The Delete button also calls doFeedReward for this feed; on success it goes back one scene,
	/// and on failure it shows the raw result text.
	/// </summary>
	private void TouchRemoveButton()
	{
		Action<object> action = delegate (object result)
		{
			SceneManager.Inst.HideLoadingView();
			if (result == null)
			{
				SceneManager.Inst.BackSceneAsync(1, true);
			}
			else
			{
				SSAlertView.ShowConfirmAlertView((string)result, null);
			}
		};
		SceneManager.Inst.ShowLoadingView(0.3f);
		LSHandler.Inst.doFeedReward(this._feedBattle.uidFeed, action);
	}

	/// <summary>
	/// Claims the feed reward. On success it collects the rewards, creates the card player when any
	/// servant or item reward exists, and plays it only when a servant was granted; the player's
	/// hide callback goes back one scene. On failure the reward button is re-enabled and the server
	/// error is shown.
	/// </summary>
	private void TouchRewardButton()
	{
		SceneManager.Inst.ShowLoadingView(0.3f);
		LSHandler.Inst.doFeedReward(this._feedBattle.uidFeed, delegate (object doFeedRewardResult)
		{
			SceneManager.Inst.HideLoadingView();
			if (doFeedRewardResult == null)
			{
				long uidServant = 0L;
				List<LSHandler.Reward> itemRewards = null;
				this.MakeReward(ref uidServant, ref itemRewards);
				if (itemRewards != null || uidServant != 0L)
				{
					this.MakeServantCardGetPlayer();
				}
				if (uidServant != 0L)
				{
					this._servantCardGetPlayer.Play(uidServant, itemRewards, false);
				}
			}
			else
			{
				this.rewardButton.isDisabled = false;
				SSAlertView.ShowConfirmAlertView(DatatableManager.GetServerErrorText((string)doFeedRewardResult), null);
			}
		});
	}

	/// <summary>
	/// Scans the latest server rewards: a Servant reward sets uidServant from its first value (a
	/// later one replaces an earlier one), and Item rewards are gathered into a list created on the
	/// first match, so itemRewards stays null when there are none.
	/// </summary>
	private void MakeReward(ref long uidServant, ref List<LSHandler.Reward> itemRewards)
	{
		foreach (LSHandler.Reward reward in LSHandler.Inst.rewards)
		{
			if (LSHandler.isCorrectReward(reward, null, "Servant", new int[1]))
			{
				uidServant = long.Parse(reward.values[0]);
			}
			else if (LSHandler.isCorrectReward(reward, null, "Item", new int[]
			{
				0,
				1
			}))
			{
				if (itemRewards == null)
				{
					itemRewards = new List<LSHandler.Reward>();
				}
				itemRewards.Add(reward);
			}
		}
	}

	/// <summary>
	/// Creates the card player once under the guide object, moved to z −1100 and kept inactive
	/// until Play is called; later calls reuse it.
	/// </summary>
	private void MakeServantCardGetPlayer()
	{
		if (this._servantCardGetPlayer == null)
		{
			this._servantCardGetPlayer = ServantCardGetPlayer.Make(this._guideObject.transform);
			this._servantCardGetPlayer.transform.localPosition = new Vector3(this._servantCardGetPlayer.transform.localPosition.x, this._servantCardGetPlayer.transform.localPosition.y, -1100f);
			this._servantCardGetPlayer.SetHideDelegate(delegate
			{
				SceneManager.Inst.BackSceneAsync(1, true);
			});
			this._servantCardGetPlayer.gameObject.SetActive(false);
		}
	}

	private void TouchHelpButton(UIButton button)
	{
		if (TutorialManager.Inst != null)
		{
			TutorialManager.Inst.StartSubTutorial(TutorialManager.Sub_Type.RaidBoss, 0);
		}
	}

	/// <summary>
	/// In buff-placement mode, a tap drops the armed servant into the tapped slot. A slot already
	/// holding a servant of the same type is emptied first, and whatever sat in the tapped slot
	/// moves into the emptied spot, so the two swap. Outside placement mode the tap opens the
	/// Servants scene for that slot, passing the raid buff IDs and the marker. Both paths then
	/// re-init and reload.
	/// </summary>
	private void TouchServantThumbnail(UITapGestureRecognizer uiTapGestureRecognizer)
	{
		if (this._touchBuffThumbnailFlag)
		{
			bool found = false;
			long movedUid = 0L;
			int indexI = 0;
			int indexJ = 0;
			int indexK = 0;
			List<List<long[]>> currentRaidAlliance = LSUIHandler.Inst.clientData.currentRaidAlliance;
			for (int i = 0; i < currentRaidAlliance.Count; i++)
			{
				for (int j = 0; j < currentRaidAlliance[i].Count; j++)
				{
					for (int k = 0; k < currentRaidAlliance[i][j].Length; k++)
					{
						if (LSHandler.Inst.servants.ContainsKey(LSUIHandler.Inst.clientData.currentRaidAlliance[i][j][k]) && LSHandler.Inst.servants.ContainsKey(this._savebuffuid) && Datatable.Inst.dtServant[LSHandler.Inst.servants[this._savebuffuid].idServant].typeID == Datatable.Inst.dtServant[LSHandler.Inst.servants[LSUIHandler.Inst.clientData.currentRaidAlliance[i][j][k]].idServant].typeID)
						{
							Debug.LogWarning(string.Concat(new object[]
							{
								" ",
								i,
								" ",
								j,
								" ",
								k,
								" "
							}));
							indexI = i;
							indexJ = j;
							indexK = k;
							found = true;
							movedUid = LSUIHandler.Inst.clientData.currentRaidAlliance[i][j][k];
							LSUIHandler.Inst.clientData.currentRaidAlliance[i][j][k] = 0L;
							break;
						}
					}
				}
			}
			if (found)
			{
				// The marker is a flat slot number in the first alliance, decoded three slots per
				// team: marker 7 → 4 → 1 gives team 2, slot 1.
				long slotIndex = (long)uiTapGestureRecognizer.parentView.marker;
				int alliance = 0;
				int team = 0;
				int slot = 0;
				while (slotIndex >= 0L)
				{
					if (slotIndex > 2L)
					{
						team++;
						slotIndex -= 3L;
					}
					else
					{
						slot = (int)slotIndex;
						LSUIHandler.Inst.clientData.currentRaidAlliance[indexI][indexJ][indexK] = LSUIHandler.Inst.clientData.currentRaidAlliance[alliance][team][slot];
						LSUIHandler.Inst.clientData.currentRaidAlliance[alliance][team][slot] = this._savebuffuid;
						break;
					}
				}
			}
			else
			{
				long slotIndex = (long)uiTapGestureRecognizer.parentView.marker;
				int alliance = 0;
				int team = 0;
				int slot = 0;
				while (slotIndex >= 0L)
				{
					if (slotIndex > 2L)
					{
						team++;
						slotIndex -= 3L;
					}
					else
					{
						slot = (int)slotIndex;
						LSUIHandler.Inst.clientData.currentRaidAlliance[alliance][team][slot] = this._savebuffuid;
						break;
					}
				}
			}
			this.arrowobj.gameObject.SetActive(false);
			this._touchBuffThumbnailFlag = false;
			this.buffTouchObject.SetActive(false);
		}
		else
		{
			LSUIHandler.Inst.kindOfTeam = KindOfTeam.RAIDALLIANCE;
			LSUIHandler.Inst.raidBuffList.Clear();
			LSUIHandler.Inst.raidBuffList.Add(this.buffServantID_0);
			LSUIHandler.Inst.raidBuffList.Add(this.buffServantID_1);
			LSUIHandler.Inst.raidBuffList.Add(this.buffServantID_2);
			LSUIHandler.Inst.dicSceneData.Remove("Servants_Team");
			LSUIHandler.Inst.dicSceneData.Add("Servants_Team", (long)uiTapGestureRecognizer.parentView.marker);
			LSUIHandler.Inst.dicSceneData.Remove("Servants_Servant");
			LSUIHandler.Inst.dicSceneData.Add("Servants_Servant", (long)uiTapGestureRecognizer.parentView.marker);
			SceneManager.Inst.LoadSceneAsync("Servants");
		}
		this.CustomInit();
		this.mainTableView.Reload(false, false);
	}

	/// <summary>
	/// Arms placement of the strongest owned servant of a raid buff type; it works only in edit
	/// mode and ignores thumbnails drawn gray. The button marker (0–2) picks which raid buff ID to
	/// use.
	/// </summary>
	private void TouchDominantBuff(UIButton button)
	{
		if (!this.isEditTeamFlag)
		{
			return;
		}
		if (this.attributeBuffServantThumbnail[button.marker].GetGrayState())
		{
			return;
		}
		this._touchBuffThumbnailFlag = true;
		this.arrowobj.gameObject.SetActive(true);
		switch (button.marker)
		{
		case 0:
			this._savebuffuid = LSHandler.Inst.GetStrongServantByTypeID(this.buffServantID_0);
			break;
		case 1:
			this._savebuffuid = LSHandler.Inst.GetStrongServantByTypeID(this.buffServantID_1);
			break;
		case 2:
			this._savebuffuid = LSHandler.Inst.GetStrongServantByTypeID(this.buffServantID_2);
			break;
		}
	}

	/// <summary>
	/// Does the same as TouchDominantBuff for the three daily buffs, taking the type from
	/// LSHandler.Inst.dailyBuff at the button's marker.
	/// </summary>
	private void TouchDailyBuff(UIButton button)
	{
		if (!this.isEditTeamFlag)
		{
			return;
		}
		if (this.dailyBuffServantThumbnail[button.marker].GetGrayState())
		{
			return;
		}
		this._touchBuffThumbnailFlag = true;
		this.arrowobj.gameObject.SetActive(true);
		switch (button.marker)
		{
		case 0:
			this._savebuffuid = LSHandler.Inst.GetStrongServantByTypeID(LSHandler.Inst.dailyBuff[0]);
			break;
		case 1:
			this._savebuffuid = LSHandler.Inst.GetStrongServantByTypeID(LSHandler.Inst.dailyBuff[1]);
			break;
		case 2:
			this._savebuffuid = LSHandler.Inst.GetStrongServantByTypeID(LSHandler.Inst.dailyBuff[2]);
			break;
		}
	}

	/// <summary>
	/// One team's row data: its HP/attack totals for the saved and current squads, and the two
	/// squad UID lists.
	/// </summary>
	public class TeamType
	{
		public ListTeamState.TeamState teamState = new ListTeamState.TeamState();

		public ListTeamServantGroup.ServantGroup servantGroup = new ListTeamServantGroup.ServantGroup();


		public TeamType()
		{
		}
	}

	/// <summary>
	/// One alliance's row data: its teams and the sums of their HP and attack, computed in
	/// makeAllianceList.
	/// </summary>
	public class RaidAllianceType
	{
		public ListTeamState.TeamState raidAllianceState = new ListTeamState.TeamState();

		public List<ReadyForClubRaidBattleLogic.TeamType> teamList = new List<ReadyForClubRaidBattleLogic.TeamType>();


		public RaidAllianceType()
		{
		}
	}

	/// <summary>
	/// Damage summary for one user in the report: their profile, how many attacks they made and the
	/// total HP removed.
	/// </summary>
	public class BattleReport
	{
		public LSHandler.Friend friend;

		public int enterCount;

		public int totalDamage;

		/// <summary>
		/// Leader servant ID from the friend record, used for the row's portrait; it stays 0 when
		/// the friend has no leader.
		/// </summary>
		public int idServant;

		/// <summary>
		/// The profile accessors read through friend, so they throw for a report whose friend was
		/// never set.
		/// </summary>
		public long uidFriend
		{
			get
			{
				return this.friend.uidFriend;
			}
		}

		public int level
		{
			get
			{
				return this.friend.iLV;
			}
		}

		public string name
		{
			get
			{
				// A null name is returned as an empty string so labels never receive null.
				return (this.friend.sName != null) ? this.friend.sName : string.Empty;
			}
		}

		public int idTrophyItem
		{
			get
			{
				return this.friend.idTrophyItem;
			}
		}

		public void SetFriend(LSHandler.Friend _friend)
		{
			this.friend = _friend;
			if (_friend.leader != null)
			{
				this.idServant = _friend.leader.idServant;
			}
		}

		/// <summary>
		/// Each attack adds one entry and its HP damage to the running totals.
		/// </summary>
		public void SetAttack(LSHandler._Battle.Attack attack)
		{
			this.enterCount++;
			this.totalDamage += attack.iAttackHP;
		}
	}
}
