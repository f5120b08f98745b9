/*
 * Shows one election candidate in a slot and handles its touches. setData fills the frame, servant
 * image, rank star, vote item thumbnail and vote counts from a CandidateData, then keeps that
 * record and the speech callback. The touch handlers read the stored record, so setData must have
 * run with non-null data before any touch. Voting checks the schedule's finish time and the item
 * count, asks for confirmation, sends the vote and shows the server's answer. The rank button
 * requests rank data and opens the ranking scene on success.
 */
using System;
using UnityEngine;
using AL;

public class CandidateSlot : MonoBehaviour
{
	[SerializeField]
	GameObject FrameImageViewObject;

	[SerializeField]
	UIImageView RankImageView;

	[SerializeField]
	UIImageLabel RankImageLabel;

	[SerializeField]
	UIImageView ServantImageView;

	[SerializeField]
    ItemThumbnail itemThumbnail;

	[SerializeField]
	UIImageLabel TotalVoteImageLabel;

	[SerializeField]
	UILabel VoteLabel;

	[SerializeField]
	UIButton VoteButton;

	[SerializeField]
	UIButton RankButton;

	/// <summary>
	/// Last record passed to setData; the touch handlers read its index, servant ID and item ID
	/// from here.
	/// </summary>
	private CandidateData _data;
	/// <summary>
	/// Called with the slot's index when the speech platform is tapped.
	/// </summary>
	Action<int> speechAction;

	public void setData(CandidateData data, Action<int> action = null)
	{
		// Null data hides the frame and returns early, leaving the previous record and callback in
		// place.
		FrameImageViewObject.SetActive (data != null);
		
		if (data == null)
			return;
		
		_data = data;

		// The texture loads asynchronously; the image is set whenever the callback fires.
		ResourceManager.Inst.LoadTexture(Datatable.Inst.dtServant[_data.idServant].BattleImage, (obj) => {
			ServantImageView.image = obj;
		});
		
		// Ranks up to 3 keep their own star sprite, so rank 2 gives votestar2; a higher rank such
		// as 7 falls back to votestar0.
		RankImageView.SetTk2dImage (string.Format ("votestar{0}", _data.rank <= 3 ? _data.rank : 0));
		RankImageLabel.text = _data.rank.ToString();
        itemThumbnail.SetData(_data.itemID);
		TotalVoteImageLabel.text = _data.iTotalVote.ToString();
		VoteLabel.text = _data.iVote.ToString ();
		VoteButton.gameObject.SetActive (_data.isEnableVote);
		RankButton.gameObject.SetActive(_data.isShowRankButton);

		// Only a non-null action replaces the callback, so a later call without one keeps the
		// earlier callback.
		if (action != null)
			speechAction = action;
	}

	/// <summary>
	/// Passes the stored record's index, which ElectionLogic sets to the slot's position in its
	/// list.
	/// </summary>
	void TouchSpeechPlatform (UITapGestureRecognizer tapGestureRecognizer)
	{
		if (speechAction != null)
			speechAction.Invoke (_data.index);
	}

	void TouchVoteButton(UIButton button)
	{
		// Once server time passes the final schedule's finish, voting is closed: the alert's
		// confirm goes back one scene and nothing is sent.
		LSHandler.ElectionSchedule electionSchedule = LSHandler.Inst.GetFinalElectionSchedule ();
		if (electionSchedule != null && LSHandler.Inst.serverTime > electionSchedule.finish) {
			SSAlertView.ShowConfirmAlertView(UIText.ELECTION_VOTE_FINISH_MESSAGE, (alertView) => {
                SceneManager.Inst.BackSceneAsync(1, true);
            });
			return;
		}

        // A vote needs at least one of the election's item; with zero, the alert names the item
        // and no request is made.
        if (LSHandler.Inst.GetItemCount(_data.itemID) <= 0) {
            string message = LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.ELECTION_VOTE_NOT_ENOUGH_MESSAGE), DatatableManager.GetItemName(_data.itemID));
			SSAlertView.ShowConfirmAlertView (message, null);
			return;
		}

        // The count is read again for the confirm text, so the dialog shows how many items are
        // held right now.
        int itemCount = LSHandler.Inst.GetItemCount(_data.itemID);
		string readMessage = string.Format(DatatableManager.GetUIText(UIText.ELECTION_VOTE_READY_MESSAGE), Datatable.Inst.dtServant[_data.idServant].Name, itemCount);
		SSAlertView.ShowConfirmCancelAlertView (readMessage, 
			(alertView) => {
				SceneManager.Inst.ShowLoadingView(0.3f);
				// A null result means success; any other result is cast to a string and shown as
				// the error message.
				LSHandler.Inst.doElectionVote(_data.idServant, (obj) => {
					SceneManager.Inst.HideLoadingView();
					if (obj == null) {
						string message = LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.ELECTION_VOTE_RESULT_MESSAGE), Datatable.Inst.dtServant[_data.idServant].Name, itemCount);
						SSAlertView.ShowConfirmAlertView (message, null);
					} else {
						SSAlertView.ShowConfirmAlertView ((string)obj, null);
					} 
				});
			}, null);
	}
	
	void TouchRankButton(UIButton button)
	{
		SceneManager.Inst.ShowLoadingView(0.3f);
		// Uses the same convention: null loads the ranking scene, and anything else is shown as a
		// message string.
		LSHandler.Inst.doElectionServantRank (_data.idServant, -1, 10, (obj) => {
			SceneManager.Inst.HideLoadingView();
			if (obj == null) {
				SceneManager.Inst.LoadSceneAsync("ElectionRanking");
			} else
				SSAlertView.ShowConfirmAlertView ((string)obj, null);
		});
	}
}

/// <summary>
/// Per-candidate record built by ElectionLogic and shown by CandidateSlot; iVote comes from the
/// per-servant election entries and iTotalVote from the rank list.
/// </summary>
public class CandidateData
{
	public int index;
	public int idServant; 
	public string ServantSpeech;
	public int itemID;
	public int iVote;
	public int iTotalVote;
	public int rank;
	public bool isEnableVote;
	public bool isShowRankButton;
}
