/*
 * Shows a home-screen election popup whose phase (start, meet, middle, imminent deadline or
 * result) is chosen by comparing the server time with the election popup table. DataLoad must run
 * first: it picks the phase, builds the slot-indexed candidate data and applies the level and
 * already-shown gates. For Middle and later phases it also fetches ranks asynchronously into
 * rankDataList and rankIndexData. ShowPopup then rechecks the tables, plays the show animation and
 * fills the view for the chosen phase, with table phases feeding cells through MakeCell and
 * CountOfCell. The static errFlag and _showFlag carry gate results between these calls, and a
 * Result popup claims its reward and records it in the client data so that later DataLoad calls
 * block it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HomeElectionPopup : MonoBehaviour {
	/// <summary>
	/// Values 1 to 5 are the PopupType keys of the popup table; DecidePopupType walks them from
	/// Result down, and DataLoad treats anything below Middle as needing no rank data.
	/// </summary>
	public enum PopUpType {
		Start        = 1,
		Meet         = 2,
		Middle       = 3,
		ImminentDeadline = 4,
		Result       = 5
	};
	public enum VoteState {
		Already = 0,
		Yet     = 1
	};
	/// <summary>
	/// Cast from the election table's ElectionType column in ShowPopup; Default hides the Meet
	/// reward image and blocks the Meet reward list.
	/// </summary>
	public enum ElectionType {
		Classic = 0,
		Default = 1
	};

	[SerializeField]
	GameObject electionPopupListPrefab;
	[SerializeField]
	GameObject resultGuide;
	[SerializeField]
	GameObject progressGuide;
	[SerializeField]
	UITableView homeElectionPopupTableView;
	[SerializeField]
	UserNameRollingViewGroup userNameRollingViewGroup;
	[SerializeField]
	UILabel electionProgressDescLabel1;
	[SerializeField]
	UILabel electionProgressDescLabel2;
	[SerializeField]
	UIImageView backgroundImageView;
	[SerializeField]
	UIImageView electionServantIamgeView;
	[SerializeField]
	UILabel electionTitleLabel;
	[SerializeField]
	UILabel electionSubTitleLabel;
	[SerializeField]
	RewardThumbnail startPopupReward1;
	[SerializeField]
	RewardThumbnail startPopupReward2;
	[SerializeField]
	ElectionPopupButtonController electionPopupButtonController;
	[SerializeField]
	UILabel speachLabel;
	[SerializeField]
	UILabel nameLabel;
	[SerializeField]
	UIImageView winnerMarkImageView;
	[SerializeField]
	UIButton electionTicketItemButton;
	[SerializeField]
	UISlicedImageView voteResultMarkBackgroundImageView;
	[SerializeField]
	RewardThumbnail voteRewardThumbnail;
	[SerializeField]
	UILabel electionResultDescLabel1;
	[SerializeField]
	UILabel electionResultDescLabel2;
	[SerializeField]
	UILabel voteResultCountLabel;
	[SerializeField]
	ItemPopupView itemPopupView;
	[SerializeField]
	UIButton rewardListTouchButton;
	[SerializeField]
	GameObject rewardImageView;

	/// <summary>
	/// Maps a candidate slot (0 to 5) to its servant ID and candidate row; only slots with both a
	/// candidate row and a nonzero servant ID are present.
	/// </summary>
	Dictionary<int, ElectionData> dtElectionCellData = new Dictionary<int, ElectionData>();
	/// <summary>
	/// Candidate rows of the current election, keyed by their Candidate slot number.
	/// </summary>
	Dictionary<int, _Datatable.ElectionCandidate> dtCurrentElectionCandidateData = new Dictionary<int, _Datatable.ElectionCandidate>();
	LSHandler.ElectionSchedule electionSchedule;
	/// <summary>
	/// Server ranks sorted by rank ascending, filled by makeDataList.
	/// </summary>
	List<CandidateData> rankDataList = new List<CandidateData>();
	/// <summary>
	/// Slot indices into dtElectionCellData in rank order, so rankIndexData[0] is the slot of the
	/// first-ranked servant.
	/// </summary>
	List<int> rankIndexData = new List<int>();

	// Current ElectionID
	const int electionPeopleCountMax = 6;
	/// <summary>
	/// Read once when the component is created, while ShowPopup reads GameSetting.Inst.Election
	/// directly.
	/// </summary>
	int dtElectionId = GameSetting.Inst.Election;

	PopUpType _popupType = PopUpType.Start;
	ElectionType type = ElectionType.Default;
	Action _endElectionPopupDelegate;
	int _popupID = -1;

	public struct ElectionData {
		public int servantId;
		public _Datatable.ElectionCandidate electionCandidateData;
	}
	public struct ElectionPopupTime {
		public string Date_Start;
		public string Date_End;
	}
	/// <summary>
	/// Static, so every instance shares it; set by any failed check or rank request and tested by
	/// ShowPopup.
	/// </summary>
	public static bool errFlag = false;
	List<LSHandler.Reward> rewardList = new List<LSHandler.Reward>();
	/// <summary>
	/// Start and end date strings per PopupType value, taken from the first matching popup row of
	/// each type.
	/// </summary>
	Dictionary<int, ElectionPopupTime> dtElectionPopupTime = new Dictionary<int, ElectionPopupTime>();

	/// <summary>
	/// Cleared by CheckAleadyShowElectionPopup when today's day is already recorded in the client
	/// election data.
	/// </summary>
	bool _showFlag = true;

	#region Init Method [dataLoad > init > show]
	/// <summary>
	/// Must be called before ShowPopup. For Start and Meet it stops after the gates with errFlag
	/// clear, so ShowPopup can run at once; for Middle, ImminentDeadline and Result it starts a
	/// rank request whose callback fills the rank lists or sets errFlag.
	/// </summary>
	public void DataLoad() {
		errFlag = false;

		if(TutorialManager.isProgress)
			return;

		_showFlag = true;
		// Sets _popupType and may set errFlag and _showFlag, so it has to come before the popup ID
		// lookup.
		DecidePopupType();

		_popupID = DatatableManager.GetElectionPopupID(_popupType);
		MakeElectionDT();

		// The client election data maps day of month to a shown popup ID; a record for today, or
		// for this popup ID on any day, blocks the popup.
		if(LSHandler.Inst.clientData.electionData.ContainsKey(LSHandler.Inst.GetServerDateTime().Day))
			errFlag = true;

		if(LSHandler.Inst.clientData.electionData.ContainsValue(_popupID))
			errFlag = true;

		if(errFlag || _popupID == -1)
			return;

		if(LSHandler.Inst.user.iLV < Datatable.Inst.dtElectionPopup[_popupID].Level)
			return;

		// Start and Meet popups don't need rank data, so they return here ready to show.
		if(_popupType < PopUpType.Middle)
			return;

		if(!_showFlag)
			return;

		if(_showFlag)
			RequestRankData();
	}

	/// <summary>
	/// Sets the shared errFlag when no popup row exists for the current _popupID.
	/// </summary>
	void EmptyDTCheck() {
		if(!Datatable.Inst.dtElectionPopup.ContainsKey(_popupID))
			errFlag = true;
	}

	/// <summary>
	/// Returns true only when the show animation starts; the per-phase view is filled in the
	/// animation's completion callback, and endElectionPopupDelegate is kept for Hide.
	/// </summary>
	public bool ShowPopup(Action endElectionPopupDelegate = null) {
		if(TutorialManager.isProgress)
			return false;

		if(errFlag)
			return false;

		// Looked up again from _popupType, so it reflects the phase chosen by the last DataLoad.
		_popupID = DatatableManager.GetElectionPopupID(_popupType);

		if(!Datatable.Inst.dtElection.ContainsKey(GameSetting.Inst.Election))
			return false;

		type = (ElectionType)Datatable.Inst.dtElection[GameSetting.Inst.Election].ElectionType;

		if(!Datatable.Inst.dtElectionPopup.ContainsKey(_popupID))
			return false;

		if(LSHandler.Inst.user.iLV < Datatable.Inst.dtElectionPopup[_popupID].Level)
			return false;

		if(!_showFlag)
			return false;

		_endElectionPopupDelegate = endElectionPopupDelegate;
		AnimationEffect.PopupShowAnimation(this.GetComponent<UIView>(), () => {
			switch(_popupType) {
			case PopUpType.Start : 	
				ElectionShowStartPopup();
				break;
			case PopUpType.Meet : 		
				ElectionShowMeetPopup();		
				break;
			case PopUpType.Middle :	
				ElectionShowMiddlePopup();	
				break;
			case PopUpType.ImminentDeadline : 
				ElectionShowImminentDeadlinePopup();
				break;
			case PopUpType.Result : 		
				ElectionShowResultPopup();		
				break;
			}
		});
		return true;
	}

	/// <summary>
	/// Table phases share one layout: two attendance rewards from the popup row, the candidate
	/// table, and a button controller given 0 as its third argument.
	/// </summary>
	void ElectionShowStartPopup() {
		progressGuide.gameObject.SetActive(true);

		electionTitleLabel.text = DatatableManager.GetUIText(UIText.ELECTION_POPUP_START_TITLE);
		electionSubTitleLabel.text = Datatable.Inst.dtElection[this.dtElectionId].SubTitle;

		homeElectionPopupTableView.makeCellDelegate = MakeCell;
		homeElectionPopupTableView.countOfCellDelegate = CountOfCell;
		homeElectionPopupTableView.selectCellDelegate = SelectCell;
		electionProgressDescLabel1.text = DatatableManager.GetUIText(UIText.ELECTION_POPUP_START_DESC);
		electionProgressDescLabel2.text = DatatableManager.GetUIText(UIText.ELECTION_POPUP_START_REWARD_DESC);

		// Value and Qt go in as values[0] and values[1]; MakeRewardData decides which of them each
		// reward type uses.
		LSHandler.Reward tempRewardData = MakeRewardData(null, Datatable.Inst.dtElectionPopup[_popupID].AttentRwd_0_Type, Datatable.Inst.dtElectionPopup[_popupID].AttentRwd_0_Value, Datatable.Inst.dtElectionPopup[_popupID].AttentRwd_0_Qt.ToString());
		startPopupReward1.SetData(tempRewardData);
		tempRewardData = MakeRewardData(null, Datatable.Inst.dtElectionPopup[_popupID].AttentRwd_1_Type, Datatable.Inst.dtElectionPopup[_popupID].AttentRwd_1_Value, Datatable.Inst.dtElectionPopup[_popupID].AttentRwd_1_Qt.ToString());
		startPopupReward2.SetData(tempRewardData);
		electionPopupButtonController.gameObject.SetActive(true);
		electionPopupButtonController.SetButton(_popupType, _popupID, 0);

		// Reload pulls its rows through the CountOfCell and MakeCell delegates, so they must be
		// assigned before this call.
		homeElectionPopupTableView.Reload(true);
	}

	void ElectionShowMeetPopup() {
		// The popup row's CandidateID selects a candidate row whose Candidate field is the slot
		// index into dtElectionCellData and the Servant_N_Speech columns.
		int servantArrayIndex = Datatable.Inst.dtElectionCandidate[Datatable.Inst.dtElectionPopup[_popupID].CandidateID].Candidate;

		electionResultDescLabel1.text = DatatableManager.GetUIText(UIText.ELECTION_POPUP_MEET_DESC1);
		electionResultDescLabel2.text = DatatableManager.GetUIText(UIText.ELECTION_POPUP_MEET_DESC2);
		resultGuide.gameObject.SetActive(true);
		electionTitleLabel.text = DatatableManager.GetUIText(UIText.ELECTION_POPUP_MEET_TITLE);
		electionSubTitleLabel.text = Datatable.Inst.dtElection[dtElectionId].SubTitle;
		SetServantImageView(dtElectionCellData[servantArrayIndex].servantId);
		int electionCandidateID = dtElectionCellData[servantArrayIndex].electionCandidateData.ID;
		SetBackgroundImageView(dtElectionCellData[servantArrayIndex].electionCandidateData.BgImage);

		// The marker holds the slot so that TouchRewardList knows whose victory rewards to list.
		rewardListTouchButton.marker = servantArrayIndex;

		switch(servantArrayIndex) {
		case 0 : speachLabel.text = Datatable.Inst.dtElection[dtElectionId].Servant_0_Speech; break;
		case 1 : speachLabel.text = Datatable.Inst.dtElection[dtElectionId].Servant_1_Speech; break;
		case 2 : speachLabel.text = Datatable.Inst.dtElection[dtElectionId].Servant_2_Speech; break;
		case 3 : speachLabel.text = Datatable.Inst.dtElection[dtElectionId].Servant_3_Speech; break;
		case 4 : speachLabel.text = Datatable.Inst.dtElection[dtElectionId].Servant_4_Speech; break;
		case 5 : speachLabel.text = Datatable.Inst.dtElection[dtElectionId].Servant_5_Speech; break;
		}

		nameLabel.text = DatatableManager.GetServant(dtElectionCellData[servantArrayIndex].servantId).Name;
		if(type == ElectionType.Default) {
			rewardImageView.SetActive(false);
		}
		winnerMarkImageView.gameObject.SetActive(false);
		electionTicketItemButton.gameObject.SetActive(false);
		voteResultMarkBackgroundImageView.gameObject.SetActive(false);
		electionTicketItemButton.gameObject.SetActive(true);
		// The count label shows the question text here instead of a vote total.
		voteResultCountLabel.text = DatatableManager.GetUIText(UIText.ELECTION_POPUP_QUESTION_TEXT);
		LSHandler.Reward tempRewardData = MakeRewardData(null, dtElectionCellData[servantArrayIndex].electionCandidateData.VictoryRwd_0_Type, dtElectionCellData[servantArrayIndex].electionCandidateData.VictoryRwd_0_Value, dtElectionCellData[servantArrayIndex].electionCandidateData.VictoryRwd_0_Qt.ToString());

		ResourceManager.Inst.LoadTexture(DatatableManager.GetItemImageName(Datatable.Inst.dtElection[dtElectionId].Item_ID), (Texture obj) => {
			electionTicketItemButton.SetTexture(UIControl.UIControlState.Normal, obj);
		});

		voteRewardThumbnail.SetData(tempRewardData);
		electionPopupButtonController.gameObject.SetActive(true);
		// Unlike Result, the third argument here is the candidate row ID, not the slot index.
		electionPopupButtonController.SetButton(_popupType, _popupID, dtElectionCellData[servantArrayIndex].electionCandidateData.ID);
	}

	void ElectionShowResultPopup() {
		_popupID = DatatableManager.GetElectionPopupID(PopUpType.Result);

		// The winner is the slot of the first-ranked servant; with no matched ranks there is
		// nothing to show, so the popup is hidden.
		int servantArrayIndex = 0;
		if(rankIndexData.Count > 0) {
			servantArrayIndex = rankIndexData[0];
		} else {
			Hide();
			return;
		}

		rewardListTouchButton.marker = servantArrayIndex;

		SceneManager.Inst.ShowLoadingView(0.3f);

		electionResultDescLabel1.text = DatatableManager.GetUIText(UIText.ELECTION_POPUP_RESULT_DESC1);
		electionResultDescLabel2.text = string.Empty;
		electionTitleLabel.text = DatatableManager.GetUIText(UIText.ELECTION_POPUP_RESULT_TITLE);
		electionSubTitleLabel.text = Datatable.Inst.dtElection[dtElectionId].SubTitle;
		speachLabel.text = dtElectionCellData[servantArrayIndex].electionCandidateData.SpeechVictory;

		resultGuide.gameObject.SetActive(true);

		SetServantImageView(dtElectionCellData[servantArrayIndex].servantId);
		SetBackgroundImageView(dtElectionCellData[servantArrayIndex].electionCandidateData.BgImage);

		nameLabel.text = DatatableManager.GetServant(dtElectionCellData[servantArrayIndex].servantId).Name;
		winnerMarkImageView.gameObject.SetActive(true);
		electionTicketItemButton.gameObject.SetActive(true);
		voteResultMarkBackgroundImageView.gameObject.SetActive(true);

		LSHandler.Reward tempRewardData = MakeRewardData(null, dtElectionCellData[servantArrayIndex].electionCandidateData.VictoryRwd_0_Type, dtElectionCellData[servantArrayIndex].electionCandidateData.VictoryRwd_0_Value, dtElectionCellData[servantArrayIndex].electionCandidateData.VictoryRwd_0_Qt.ToString());
		voteRewardThumbnail.SetData(tempRewardData);

		ResourceManager.Inst.LoadTexture(DatatableManager.GetItemImageName(Datatable.Inst.dtElection[dtElectionId].Item_ID), (Texture obj) => {
			electionTicketItemButton.SetTexture(UIControl.UIControlState.Normal, obj);
		});

		electionPopupButtonController.gameObject.SetActive(true);
		electionPopupButtonController.SetButton(_popupType, _popupID, servantArrayIndex);
		// Shows the first-ranked total with digit grouping, e.g. 12345 becomes "12,345" in a
		// culture using comma separators.
		voteResultCountLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("{0}", rankDataList[0].iTotalVote.ToString("#,##0"));

		// Claims the victory reward from the server; the loading view shown above is hidden only
		// when this callback runs.
		LSHandler.Inst.doElectionReward(DatatableManager.GetElectionPopupID(PopUpType.Result), dtElectionCellData[servantArrayIndex].electionCandidateData.ID, (obj) => {
			SceneManager.Inst.HideLoadingView();

			if(obj != null) {
				SSAlertView.ShowConfirmAlertView(DatatableManager.GetServerErrorText((string)obj));
			} else {
				itemPopupView.endOfHideItemPopupViewAnimationDelegate = delegate() {
				};
				itemPopupView.Show(LSHandler.Inst.rewards, DatatableManager.GetUIText(UIText.ELECTION_REWARD_POPUP_REWARD));

				// Records today's day with the Result popup ID and saves it, so later DataLoad
				// calls find either the day key or the popup ID and set errFlag.
				LSHandler.Inst.clientData.electionData[LSHandler.Inst.GetServerDateTime().Day] = _popupID;
				LSHandler.Inst.doClientDataSet((callBack) => {
					if(callBack == null)
						return;
					SSAlertView.ShowConfirmAlertView(DatatableManager.GetServerErrorText((string)callBack));
				});
			}
		});
	}

	/// <summary>
	/// Same layout as the Start popup with middle-phase texts, but the cells come out in rank
	/// order.
	/// </summary>
	void ElectionShowMiddlePopup() {
		_popupID = DatatableManager.GetElectionPopupID(PopUpType.Middle);

		progressGuide.gameObject.SetActive(true);

		electionTitleLabel.text = DatatableManager.GetUIText(UIText.ELECTION_POPUP_MIDDLE_TITLE);
		electionSubTitleLabel.text = Datatable.Inst.dtElection[this.dtElectionId].SubTitle;

		homeElectionPopupTableView.makeCellDelegate = MakeCell;
		homeElectionPopupTableView.countOfCellDelegate = CountOfCell;
		homeElectionPopupTableView.selectCellDelegate = SelectCell;
		electionProgressDescLabel1.text = DatatableManager.GetUIText(UIText.ELECTION_POPUP_MIDDLE_RESULT_DESC1);
		electionProgressDescLabel2.text = DatatableManager.GetUIText(UIText.ELECTION_POPUP_START_REWARD_DESC);

		LSHandler.Reward tempRewardData = MakeRewardData(null, Datatable.Inst.dtElectionPopup[_popupID].AttentRwd_0_Type, Datatable.Inst.dtElectionPopup[_popupID].AttentRwd_0_Value, Datatable.Inst.dtElectionPopup[_popupID].AttentRwd_0_Qt.ToString());
		startPopupReward1.SetData(tempRewardData);
		tempRewardData = MakeRewardData(null, Datatable.Inst.dtElectionPopup[_popupID].AttentRwd_1_Type, Datatable.Inst.dtElectionPopup[_popupID].AttentRwd_1_Value, Datatable.Inst.dtElectionPopup[_popupID].AttentRwd_1_Qt.ToString());
		startPopupReward2.SetData(tempRewardData);
		electionPopupButtonController.gameObject.SetActive(true);
		electionPopupButtonController.SetButton(_popupType, _popupID, 0);

		homeElectionPopupTableView.Reload(true);
	}

	/// <summary>
	/// Same as the Middle popup apart from the title and first description text.
	/// </summary>
	void ElectionShowImminentDeadlinePopup() {
		_popupID = DatatableManager.GetElectionPopupID(PopUpType.ImminentDeadline);

		progressGuide.gameObject.SetActive(true);

		electionTitleLabel.text = DatatableManager.GetUIText(UIText.ELECTION_POPUP_VOTE_IMMINENTDEADLINE);
		electionSubTitleLabel.text = Datatable.Inst.dtElection[this.dtElectionId].SubTitle;

		homeElectionPopupTableView.makeCellDelegate = MakeCell;
		homeElectionPopupTableView.countOfCellDelegate = CountOfCell;
		homeElectionPopupTableView.selectCellDelegate = SelectCell;
		electionProgressDescLabel1.text = DatatableManager.GetUIText(UIText.ELECTION_POPUP_IMMINENTDEADLINE_DESC1);
		electionProgressDescLabel2.text = DatatableManager.GetUIText(UIText.ELECTION_POPUP_START_REWARD_DESC);

		LSHandler.Reward tempRewardData = MakeRewardData(null, Datatable.Inst.dtElectionPopup[_popupID].AttentRwd_0_Type, Datatable.Inst.dtElectionPopup[_popupID].AttentRwd_0_Value, Datatable.Inst.dtElectionPopup[_popupID].AttentRwd_0_Qt.ToString());
		startPopupReward1.SetData(tempRewardData);
		tempRewardData = MakeRewardData(null, Datatable.Inst.dtElectionPopup[_popupID].AttentRwd_1_Type, Datatable.Inst.dtElectionPopup[_popupID].AttentRwd_1_Value, Datatable.Inst.dtElectionPopup[_popupID].AttentRwd_1_Qt.ToString());
		startPopupReward2.SetData(tempRewardData);
		electionPopupButtonController.gameObject.SetActive(true);
		electionPopupButtonController.SetButton(_popupType, _popupID, 0);

		homeElectionPopupTableView.Reload(true);
	}
	#endregion

	#region Common Method
	/// <summary>
	/// Reuses a pooled cell when one is available; Start rows are in slot order, while later phases
	/// map the row index to a slot through rankIndexData and pass rankDataList for the rank
	/// display.
	/// </summary>
	GameObject MakeCell(UITableView tableView, int index) {
		GameObject result = null;

		result = tableView.GetCellObjectInReusedPool("UITableViewElectionPopupListCell");
		if(result == null) {
			result = Instantiate(electionPopupListPrefab) as GameObject;
		}

		if(_popupType == PopUpType.Start) {
			// The row index is used directly as a slot key, so this relies on the filled slots
			// being 0 to Count-1.
			result.GetComponent<UITableViewElectionPopupListCell>().SetData(dtElectionCellData[index], index, type, _popupType);
		} else {
			result.GetComponent<UITableViewElectionPopupListCell>().SetDataIncludeRank(dtElectionCellData[rankIndexData[index]], index, rankDataList, type, _popupType);
		}
		result.GetComponent<UITableViewElectionPopupListCell>().itemPopupView = itemPopupView;
		userNameRollingViewGroup.Add(result);

		return result;

	}
	void SelectCell(UITableView tableView, int index, UITableViewCell cell) {

	}
	/// <summary>
	/// The row count is the number of filled candidate slots.
	/// </summary>
	int CountOfCell(UITableView tableView) {
		return dtElectionCellData.Count;
	}
	#endregion

	/// <summary>
	/// Stores the final schedule before the request, because makeDataList uses its start and finish
	/// to set isEnableVote.
	/// </summary>
	void RequestRankData() {
		electionSchedule = LSHandler.Inst.GetFinalElectionSchedule();

		SceneManager.Inst.ShowLoadingView(0.3f);

		LSHandler.Inst.doElectionRank(dtElectionId, 0, (obj) => {
			SceneManager.Inst.HideLoadingView();

			if(obj == null) {
				makeDataList();
			} else {
				// A failed request leaves the rank lists as they were and sets errFlag, which
				// makes ShowPopup return false.
				errFlag = true;
			}

		});
	}

	/// <summary>
	/// Copies each server rank entry into a CandidateData, sorts the list by rank and maps each
	/// servant to its slot.
	/// </summary>
	void makeDataList() {
		rankDataList.Clear();

		for(int i = 0; i < LSHandler.Inst.electionRank.ranks.Count; i++) {
			CandidateData tempCandidateData = new CandidateData();
			tempCandidateData.index	= i;
			tempCandidateData.idServant = LSHandler.Inst.electionRank.ranks[i].idServant;
			tempCandidateData.iTotalVote = LSHandler.Inst.electionRank.ranks[i].iVote;
			tempCandidateData.rank = LSHandler.Inst.electionRank.ranks[i].rank;
			// Voting is open when start <= serverTime < finish.
			tempCandidateData.isEnableVote = electionSchedule.start <= LSHandler.Inst.serverTime && LSHandler.Inst.serverTime < electionSchedule.finish;
			tempCandidateData.isShowRankButton = true;
			rankDataList.Add(tempCandidateData);
		}

		// Sorted by ascending rank, so rank 1 comes first.
		rankDataList.Sort((x, y) => x.rank.CompareTo(y.rank));

		rankIndexData.Clear();
		int realIndex = -1;
		// Each servant ID is matched against every slot, so a servant in no slot adds nothing and
		// one in two slots adds both. Example: slots A=0, B=1, C=2 and ranks B, C, A give
		// rankIndexData [1, 2, 0].
		for(int i = 0; i < rankDataList.Count; i++) {
			// j is used as a dictionary key, which assumes the slots run contiguously from 0.
			for(int j = 0; j < dtElectionCellData.Count; j++) {
				if(rankDataList[i].idServant == dtElectionCellData[j].servantId) {
					realIndex = j;
					rankIndexData.Add(j);
				}
			}
		}
	}

	/// <summary>
	/// Builds dtElectionCellData from the candidate table and the election row's six Servant_N_ID
	/// columns.
	/// </summary>
	void MakeElectionDT() {
		dtElectionCellData.Clear();
		dtCurrentElectionCandidateData.Clear();

		foreach(int key in Datatable.Inst.dtElectionCandidate.Keys) {
			if(Datatable.Inst.dtElectionCandidate[key].ElectionID == dtElectionId) {
				// A later row with the same Candidate slot overwrites an earlier one.
				dtCurrentElectionCandidateData[Datatable.Inst.dtElectionCandidate[key].Candidate] = Datatable.Inst.dtElectionCandidate[key];
			}
		}
		// One struct is reused for all six slots; each store into the dictionary copies it.
		ElectionData tempElectionCellData = new ElectionData();

		if(!Datatable.Inst.dtElection.ContainsKey(dtElectionId)) {
			errFlag = true;
			return;
		}
		for(int i = 0; i < electionPeopleCountMax; i++) {
			switch(i) {
			case 0 : tempElectionCellData.servantId = Datatable.Inst.dtElection[dtElectionId].Servant_0_ID; break;
			case 1 : tempElectionCellData.servantId = Datatable.Inst.dtElection[dtElectionId].Servant_1_ID; break;
			case 2 : tempElectionCellData.servantId = Datatable.Inst.dtElection[dtElectionId].Servant_2_ID; break;
			case 3 : tempElectionCellData.servantId = Datatable.Inst.dtElection[dtElectionId].Servant_3_ID; break;
			case 4 : tempElectionCellData.servantId = Datatable.Inst.dtElection[dtElectionId].Servant_4_ID; break;
			case 5 : tempElectionCellData.servantId = Datatable.Inst.dtElection[dtElectionId].Servant_5_ID; break;
			}
			// Example: candidate rows for slots 0 to 3 and a Servant_3_ID of 0 give keys 0, 1 and
			// 2, so CountOfCell returns 3.
			if(dtCurrentElectionCandidateData.ContainsKey(i)) {
				tempElectionCellData.electionCandidateData = dtCurrentElectionCandidateData[i];
				if(tempElectionCellData.servantId != 0) {
					dtElectionCellData[i] = tempElectionCellData;
				}
			}
		}


	}

	/// <summary>
	/// category is not used. values[0] is the reward Value and values[1] the quantity text: Item
	/// passes both, while Ticket, Gold, Crystal and Servant pass only the quantity. Any other type,
	/// including null, gives a reward with a null type and one empty value. Example: type "Gold"
	/// with values "0" and "500" gives MakeReward(null, "Gold", ["500"]).
	/// </summary>
	LSHandler.Reward MakeRewardData(string category = null, string type = null, params string[] values) {
		switch(type) {
		case "Item" : return LSHandler.MakeReward(null, "Item", new string[] { values[0], values[1] });
		case "Ticket" : return LSHandler.MakeReward(null, "Ticket", new string[] { values[1] });
		case "Gold" : return LSHandler.MakeReward(null, "Gold", new string[] { values[1] });
		case "Crystal" : return LSHandler.MakeReward(null, "Crystal", new string[] { values[1] });
		case "Servant" : return LSHandler.MakeReward(null, "Servant", new string[] { values[1] });
		}
		return LSHandler.MakeReward(null, null, new string[] { string.Empty });
	}

	void Init() {
		progressGuide.gameObject.SetActive(false);
		resultGuide.gameObject.SetActive(false);
	}

	/// <summary>
	/// Picks _popupType by testing the server time against each popup type's date window, and sets
	/// errFlag when no phase applies.
	/// </summary>
	void DecidePopupType() {
		dtElectionPopupTime.Clear();
		foreach(int key in Datatable.Inst.dtElectionPopup.Keys) {
			// Only the first row of each PopupType for this election is kept.
			if(Datatable.Inst.dtElectionPopup[key].ElectionID == dtElectionId && !dtElectionPopupTime.ContainsKey(Datatable.Inst.dtElectionPopup[key].PopupType)) {
				ElectionPopupTime tempElectionPopupTime = new ElectionPopupTime();
				tempElectionPopupTime.Date_Start = Datatable.Inst.dtElectionPopup[key].Date_Start;
				tempElectionPopupTime.Date_End = Datatable.Inst.dtElectionPopup[key].Date_End;
				dtElectionPopupTime[Datatable.Inst.dtElectionPopup[key].PopupType] = tempElectionPopupTime;
			}
		}
		long serverTime = LSHandler.Inst.serverTime;
		DateTime serverDateTime = LSHandler.Inst.GetServerDateTime();
		bool loopFlag = false;

		// Runs from Result (5) down to Start (1), so the later phase wins when windows overlap; a
		// type with no row stops the search at once with errFlag set.
		for( int i = (int)PopUpType.Result ; 0 < i; i--) {
			if(!dtElectionPopupTime.ContainsKey(i)) {
				errFlag = true;
				break;
			}

			// Convert.ToDateTime parses the table strings using the current culture's format.
			DateTime startServerTime = Convert.ToDateTime(dtElectionPopupTime[i].Date_Start);
			DateTime endServerTime = Convert.ToDateTime(dtElectionPopupTime[i].Date_End);
			int resultStartValue = DateTime.Compare(serverDateTime, startServerTime);
			int resultEndValue = DateTime.Compare(serverDateTime, endServerTime);
			// Both bounds are exclusive, so a server time exactly at a start or end does not
			// match.
			if(resultStartValue > 0 && resultEndValue < 0) {
				_popupType = (PopUpType)i;
				CheckAleadyShowElectionPopup(serverDateTime);
				// Clears any errFlag left from earlier, and loopFlag records that some window
				// matched.
				errFlag = false;
				loopFlag = true;
				break;
			}
				
		}
		if(!loopFlag)
			errFlag = true;
	}

	/// <summary>
	/// Sets _showFlag from the client election data for the chosen phase.
	/// </summary>
	void CheckAleadyShowElectionPopup(DateTime serverDateTime) {
		switch(_popupType) {
		case PopUpType.Start :
		case PopUpType.Middle :
		case PopUpType.ImminentDeadline :
			if(LSHandler.Inst.clientData.electionData.ContainsKey(serverDateTime.Day)) {
				_showFlag = false;
			} else {
				_showFlag = true;
			}
			break;

		// Meet only ever clears the flag; otherwise it keeps the value DataLoad set.
		case PopUpType.Meet : 
			if(LSHandler.Inst.clientData.electionData.ContainsKey(serverDateTime.Day))
				_showFlag = false;
			break;

		case PopUpType.Result : 
			if(LSHandler.Inst.clientData.electionData.ContainsKey(serverDateTime.Day)) {
				_showFlag = false;
			} else {
				int resultPopupID = -1;
				resultPopupID = DatatableManager.GetElectionPopupID(_popupType);
				// The Result popup ID must be valid and not already recorded for any day; when it
				// is, it becomes the current _popupID.
				if(!LSHandler.Inst.clientData.electionData.ContainsValue(resultPopupID) && resultPopupID != -1) {
					_popupID = resultPopupID;
					_showFlag = true;
				} else {
					_showFlag = false;
				}
			}
			break;
		}
	}

	/// <summary>
	/// Lists both victory rewards of the slot stored in the button's marker for Meet and Result;
	/// the other phases show nothing.
	/// </summary>
	void TouchRewardList(UIButton view) {
		rewardList.Clear();
		switch(_popupType) {
		case PopUpType.Middle : break;
		case PopUpType.ImminentDeadline : break;
		case PopUpType.Start : break;

		case PopUpType.Meet : 
		case PopUpType.Result :	
			// Matches the Meet popup hiding its reward image for Default elections.
			if(type == ElectionType.Default && _popupType == PopUpType.Meet)
					return;

			LSHandler.Reward tempRewardData = MakeRewardData(null, dtElectionCellData[view.marker].electionCandidateData.VictoryRwd_0_Type, dtElectionCellData[view.marker].electionCandidateData.VictoryRwd_0_Value, dtElectionCellData[view.marker].electionCandidateData.VictoryRwd_0_Qt.ToString());
			rewardList.Add(tempRewardData);
			tempRewardData = MakeRewardData(null, dtElectionCellData[view.marker].electionCandidateData.VictoryRwd_1_Type, dtElectionCellData[view.marker].electionCandidateData.VictoryRwd_1_Value, dtElectionCellData[view.marker].electionCandidateData.VictoryRwd_1_Qt.ToString());
			rewardList.Add(tempRewardData);

			itemPopupView.Show(rewardList, DatatableManager.GetUIText(UIText.ELECTION_REWARD_POPUP_REWARD_LIST));
			break;
		}
	}

	/// <summary>
	/// The texture loads in a callback, so the image changes only once loading finishes.
	/// </summary>
	void SetBackgroundImageView(string imageName) {
		ResourceManager.Inst.LoadTexture(imageName, (Texture texture) => {
			backgroundImageView.image = texture;
		});
	}

	void SetServantImageView(int idServant) {
		ResourceManager.Inst.LoadTexture(DatatableManager.GetServantImageNameByID(idServant, ServantImageType.Battle), (Texture texture) => {
			electionServantIamgeView.image = texture;
		});
	}
	/// <summary>
	/// Plays the hide animation, then calls the delegate handed to ShowPopup, if any.
	/// </summary>
	public void Hide() {
		AnimationEffect.PopupHideAnimation(this.GetComponent<UIView>(), () => {
			if(_endElectionPopupDelegate != null)
				_endElectionPopupDelegate();
		});
	}
}
