/*
 * Drives the election screen. CustomInit finds the final schedule and fills the title, vote item
 * and a one-second countdown. It also collects this election's per-servant vote entries and the
 * candidate speeches from the table, then asks the server for the ranking. If the request
 * succeeds, the candidate list comes from the server ranks; if it fails, it is built from table
 * order with zero totals. makeCandidateSlot then fills the slots and wires each tap to slide in
 * the speech platform for that candidate. With no schedule nothing is filled, and an alert appears
 * after the show animation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using AL;

public class ElectionLogic : LSSceneLogic
{
	[SerializeField]
	UILabel titleLabel;
	[SerializeField]
	UILabel remainTimeLabel;
    [SerializeField]
    ItemThumbnail voteItemThumbnail;
    [SerializeField]
    UILabel voteItemNameLabel;

	[SerializeField]
	List<CandidateSlot> candidateSlotList;

	[SerializeField]
	UIView speechPlatform;
	[SerializeField]
	UIImageView servantImageView;
	[SerializeField]
	UIImageView servantSpeechBubble;
	[SerializeField]
	UILabel servantSpeechLabel;
	[SerializeField]
	UIImageView speechPlatformImageView;
	[SerializeField]
	UILabel servantNameLabel;

	/// <summary>
	/// Candidates in display order; entry i feeds slot i.
	/// </summary>
	List<CandidateData> dataList = new List<CandidateData>();
	LSHandler.ElectionSchedule electionSchedule;
	/// <summary>
	/// Servant ID to that servant's entry for the current election, giving each candidate's iVote;
	/// Add throws if two entries share a servant ID.
	/// </summary>
	Dictionary<int, LSHandler.Election> dicElection = new Dictionary<int, LSHandler.Election>();
	/// <summary>
	/// Built in table column order, 0 to 5.
	/// </summary>
	List<ServantSpeechData> ServantSpeechList = new List<ServantSpeechData> ();

    protected override void SceneInit()
	{
		base.SceneInit();
        
        SceneManager.Inst.SetDefaultBackbuttonDelegate();

		CustomInit ();

        Mate.Inst.LoadMate(14);
	}

    protected override void ShowAnimation(Action endOfShowAnimation, Action endedShowAnimationEvent)
    {
        // The alert runs in the ended event, after the show animation, and only when CustomInit
        // found no schedule.
        base.ShowAnimation(endOfShowAnimation, () => {
            if (electionSchedule == null)
            {
                SSAlertView.ShowConfirmAlertView(UIText.ELECTION_READY_MESSAGE, null);
            }
        });
    }
	
	/// <summary>
	/// Reads up to six candidates from the fixed Servant_0 to Servant_5 columns, skipping any
	/// column whose ID is not in the servant table; an election missing from the table returns
	/// before the list is cleared.
	/// </summary>
	void makeServantSpeechList() {
		if (Datatable.Inst.dtElection.ContainsKey (electionSchedule.idElection) == false)
			return;
		
		ServantSpeechList.Clear ();

		if (Datatable.Inst.dtServant.ContainsKey (Datatable.Inst.dtElection [electionSchedule.idElection].Servant_0_ID))
			ServantSpeechList.Add (new ServantSpeechData(Datatable.Inst.dtElection [electionSchedule.idElection].Servant_0_ID, Datatable.Inst.dtElection [electionSchedule.idElection].Servant_0_Speech));
		if (Datatable.Inst.dtServant.ContainsKey (Datatable.Inst.dtElection [electionSchedule.idElection].Servant_1_ID))
			ServantSpeechList.Add (new ServantSpeechData(Datatable.Inst.dtElection [electionSchedule.idElection].Servant_1_ID, Datatable.Inst.dtElection [electionSchedule.idElection].Servant_1_Speech));
		if (Datatable.Inst.dtServant.ContainsKey (Datatable.Inst.dtElection [electionSchedule.idElection].Servant_2_ID))
			ServantSpeechList.Add (new ServantSpeechData(Datatable.Inst.dtElection [electionSchedule.idElection].Servant_2_ID, Datatable.Inst.dtElection [electionSchedule.idElection].Servant_2_Speech));
		if (Datatable.Inst.dtServant.ContainsKey (Datatable.Inst.dtElection [electionSchedule.idElection].Servant_3_ID))
			ServantSpeechList.Add (new ServantSpeechData(Datatable.Inst.dtElection [electionSchedule.idElection].Servant_3_ID, Datatable.Inst.dtElection [electionSchedule.idElection].Servant_3_Speech));
		if (Datatable.Inst.dtServant.ContainsKey (Datatable.Inst.dtElection [electionSchedule.idElection].Servant_4_ID))
			ServantSpeechList.Add (new ServantSpeechData(Datatable.Inst.dtElection [electionSchedule.idElection].Servant_4_ID, Datatable.Inst.dtElection [electionSchedule.idElection].Servant_4_Speech));
		if (Datatable.Inst.dtServant.ContainsKey (Datatable.Inst.dtElection [electionSchedule.idElection].Servant_5_ID))
			ServantSpeechList.Add (new ServantSpeechData(Datatable.Inst.dtElection [electionSchedule.idElection].Servant_5_ID, Datatable.Inst.dtElection [electionSchedule.idElection].Servant_5_Speech));
	}

	void makeDataList()
	{
		// Rank data for a different election is ignored, leaving dataList unchanged, so on first
		// load no slot gets filled.
		if (LSHandler.Inst.electionRank.idElection != electionSchedule.idElection)
			return;

		dataList.Clear ();
		{
			for(int i = 0; i < LSHandler.Inst.electionRank.ranks.Count; ++i) {
				CandidateData tempData = new CandidateData();
				tempData.index = i;
				tempData.idServant = LSHandler.Inst.electionRank.ranks[i].idServant;

				// Ranked servants without a speech entry get empty speech text.
				ServantSpeechData speceData = ServantSpeechList.Find(obj => obj.idServant == tempData.idServant);
				tempData.ServantSpeech = speceData != null ? speceData.servantSpeech : string.Empty;

				tempData.itemID = Datatable.Inst.dtElection [electionSchedule.idElection].Item_ID;
				tempData.iVote = dicElection.ContainsKey(tempData.idServant) ? dicElection[tempData.idServant].iVote : 0;
				tempData.iTotalVote = LSHandler.Inst.electionRank.ranks[i].iVote;
				tempData.rank = LSHandler.Inst.electionRank.ranks[i].rank;
				// Voting is open in the half-open window start <= now < finish, on the same
				// millisecond clock that UpdateRemainTimeLabel divides by 1000.
				tempData.isEnableVote = electionSchedule.start <= LSHandler.Inst.serverTime && LSHandler.Inst.serverTime < electionSchedule.finish;
				tempData.isShowRankButton = true;
				dataList.Add(tempData);
			}
			// Orders by ascending rank; the index set above is reassigned from list position in
			// makeCandidateSlot.
			dataList.Sort( (x,y) => x.rank.CompareTo( y.rank ) );
		}

	}

	/// <summary>
	/// Fallback when the rank request fails: candidates in table order, rank equal to position plus
	/// one, total votes 0 and the rank button hidden.
	/// </summary>
	void makeDataListFromDT()
	{
		dataList.Clear ();
		for(int i = 0; i < ServantSpeechList.Count; ++i) {
			CandidateData tempData = new CandidateData();
			tempData.idServant = ServantSpeechList[i].idServant;
			tempData.ServantSpeech = ServantSpeechList[i].servantSpeech;
			tempData.itemID = Datatable.Inst.dtElection [electionSchedule.idElection].Item_ID;
			tempData.iVote = dicElection.ContainsKey(tempData.idServant) ? dicElection[tempData.idServant].iVote : 0;
			tempData.iTotalVote = 0;
			tempData.rank = i + 1;
			tempData.isEnableVote = electionSchedule.start <= LSHandler.Inst.serverTime && LSHandler.Inst.serverTime < electionSchedule.finish;
			tempData.isShowRankButton = false;
			dataList.Add(tempData);
		}
		dataList.Sort( (x,y) => x.rank.CompareTo( y.rank ) );
	}

	/// <summary>
	/// Slots beyond the candidate count are left as they are; each filled slot's index is set to
	/// its position, so the callback's index points back into dataList.
	/// </summary>
	void makeCandidateSlot() 
	{
		for (int i = 0; i < candidateSlotList.Count; ++i) {
			if( i < dataList.Count) {
				dataList[i].index = i;
				candidateSlotList[i].setData(dataList[i], (int index) => {
					// The callback reads dataList when it is tapped, not when it is set up.
					ResourceManager.Inst.LoadTexture(DatatableManager.GetServantImageNameByID(dataList[index].idServant, ServantImageType.Battle), (obj) => {
						servantImageView.image = obj;
					});
					servantNameLabel.text = DatatableManager.GetServantNameByID(dataList[index].idServant);
					servantSpeechLabel.text = dataList[index].ServantSpeech;
					// The bubble shows only for speech longer than one character, so empty or
					// single-character text hides it.
					servantSpeechBubble.gameObject.SetActive (dataList[index].ServantSpeech.Length > 1);
					showSpeechPlatform();
				});
			}
		}
	}

	/// <summary>
	/// Moves the platform and servant image 400 units down, then slides both back up over 0.15 s.
	/// After the image lands, the bubble scales from 0 to 1 in 0.1 s. The end callbacks set the
	/// exact target position.
	/// </summary>
	void showSpeechPlatform() {
		Vector3 originalSpeechPlatformTransform = new Vector3(speechPlatformImageView.transform.localPosition.x, speechPlatformImageView.transform.localPosition.y, speechPlatformImageView.transform.localPosition.z);
		speechPlatformImageView.transform.localPosition = new Vector3(originalSpeechPlatformTransform.x , originalSpeechPlatformTransform.y - 400, originalSpeechPlatformTransform.z);

		Vector3 originalServantImageTransform = new Vector3(servantImageView.transform.localPosition.x, servantImageView.transform.localPosition.y, servantImageView.transform.localPosition.z);
		servantImageView.transform.localPosition = new Vector3(originalServantImageTransform.x, originalServantImageTransform.y - 400, originalServantImageTransform.z);

		servantSpeechBubble.transform.localScale = new Vector3(0, 0, 1);

		speechPlatform.gameObject.SetActive (true);
		speechPlatformImageView.ChangePositionAnimation(0.15f, originalSpeechPlatformTransform.x, originalSpeechPlatformTransform.y, UIView.AnimationCurveOption.Linear, () => {
			speechPlatformImageView.transform.localPosition = new Vector3(originalSpeechPlatformTransform.x, originalSpeechPlatformTransform.y, originalSpeechPlatformTransform.z);
		});

		servantImageView.ChangePositionAnimation(0.15f, originalServantImageTransform.x, originalServantImageTransform.y, UIView.AnimationCurveOption.Linear, () => {
			servantImageView.transform.localPosition = new Vector3(originalServantImageTransform.x, originalServantImageTransform.y, originalServantImageTransform.z);
			servantSpeechBubble.ChangeScaleAnimation(0.1f, 1, 1, UIView.AnimationCurveOption.EaseOut, null,null);
		});
	}

	/// <summary>
	/// Slides the whole platform 400 units down over 0.1 s, then hides it and restores its
	/// position, so the next show starts from the same layout.
	/// </summary>
	void hideSpeechPlatform() {
		Vector3 originalTransform = new Vector3(speechPlatform.transform.localPosition.x, speechPlatform.transform.localPosition.y, speechPlatform.transform.localPosition.z);
		speechPlatform.ChangePositionAnimation(0.1f, originalTransform.x, originalTransform.y - 400, UIView.AnimationCurveOption.Linear, () => {
			speechPlatform.gameObject.SetActive(false);
			speechPlatform.transform.localPosition = new Vector3(originalTransform.x, originalTransform.y, originalTransform.z);
		});
	}
	
	void CustomInit()
	{
		electionSchedule = LSHandler.Inst.GetFinalElectionSchedule ();
		if (electionSchedule == null)
			return;
		
		if (Datatable.Inst.dtElection.ContainsKey (electionSchedule.idElection) == false)
			return;
		
		// The table name is used as a format string, with IDX filling its first placeholder.
		titleLabel.text = string.Format (Datatable.Inst.dtElection [electionSchedule.idElection].Name, Datatable.Inst.dtElection [electionSchedule.idElection].IDX);
		
		// An existing countdown is cancelled first so timers never stack; the new one ticks every
		// second, starting at once.
		if (IsInvoking ("UpdateRemainTimeLabel"))
			CancelInvoke ("UpdateRemainTimeLabel");
		InvokeRepeating("UpdateRemainTimeLabel", 0.0f, 1.0f);
        
        voteItemThumbnail.SetData(Datatable.Inst.dtElection[electionSchedule.idElection].Item_ID);
        voteItemNameLabel.text = DatatableManager.GetItemName(Datatable.Inst.dtElection[electionSchedule.idElection].Item_ID);
		
		foreach (LSHandler.Election e in LSHandler.Inst.elections.Values) {
			if(e.idElection == electionSchedule.idElection) dicElection.Add(e.idServant, e);
		}

		makeServantSpeechList () ;

		SceneManager.Inst.ShowLoadingView(0.3f);
		// A null result means success, and the list is built from server ranks; anything else
		// falls back to table data.
		LSHandler.Inst.doElectionRank (electionSchedule.idElection, 1, (obj) => {
			SceneManager.Inst.HideLoadingView();
			if(obj == null)
				makeDataList();
			else
				makeDataListFromDT();
			makeCandidateSlot();
		});
	}

	void UpdateRemainTimeLabel() {
		long remainSecond = 0;
		// Milliseconds to seconds, clamped to zero after finish; with 3600 and 60 seconds per hour
		// and minute, 3,725,000 ms gives 3725 s, shown as 01:02:05.
		remainSecond = (electionSchedule.finish - LSHandler.Inst.serverTime) / 1000;
		if (remainSecond < 0) remainSecond = 0;

		// Hours are not wrapped at 24, so 30 hours left shows as 30:00:00.
		long hour = remainSecond / GameDefine.HOUR_SEC;
		long minutes = (remainSecond % GameDefine.HOUR_SEC) / GameDefine.MIN_SEC;
		long second = (remainSecond % GameDefine.MIN_SEC);
		remainTimeLabel.text = string.Format ("{0:00}:{1:00}:{2:00}", hour, minutes, second);
	}
	
	void TouchCloseSpeechPlatform (UITapGestureRecognizer tapGestureRecognizer)
	{
		hideSpeechPlatform ();
	}

	void TouchBackButton (UIButton button)
	{
		SceneManager.Inst.BackSceneAsync(1, true);
	}

	void TouchHelpButton(UIButton button)
	{
		// Skipped when no tutorial manager instance exists.
		if (TutorialManager.Inst)
			TutorialManager.Inst.CheckAndStartSubTutorial(TutorialManager.Sub_Type.ElectionHelp);
	}
}
