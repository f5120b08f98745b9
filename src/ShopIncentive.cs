/*
 * Shows a player's progress through the crystal incentive reward table and claims the next reward.
 * Init reads the player's points and claimed count from LSHandler, decides whether the next entry
 * is claimable, then redraws the box count and gauge, the reward thumbnail and the title effect
 * from that decision. TouchGetReward sends the claim and reruns Init after the result is
 * dismissed; with m_AutoUpdate set, Init also reruns every second.
 */
using UnityEngine;
using System;

public class ShopIncentive : MonoBehaviour {
	enum BoardState {Show, Hide};
	BoardState boardState = BoardState.Hide;
	/// <summary>
	/// Set when a slide starts and cleared in its completion callback together with boardState;
	/// while it is set, TouchRewardBoard ignores taps.
	/// </summary>
	bool isBoardAnimating = false;

	[SerializeField]
	UIImageView arrowImage;
	[SerializeField]
	UIButton rewardBoardButton;
	[SerializeField]
	UIButton getRewardButton;
	[SerializeField]
	UIImageView rewardBoardView;
	[SerializeField]
	UILabel bonusRewardDescriptionLabel;
	[SerializeField]
	RenewalGuageController guageController;
	[SerializeField]
	UIImageLabel rewardBoxCountView;
	[SerializeField]
	UISlicedImageView titleEffect;
	[SerializeField]
	RewardThumbnail rewardThumbnail;
	[SerializeField]
	IncentiveRewardListPopup incentiveRewardListPopup;

	[SerializeField]
	bool m_AutoUpdate = false;

	enum RewardState { None, IsReward}
	RewardState _rewardState = RewardState.None;

	/// <summary>
	/// Offset from a claimed count to a table key; the code reads keys as dtFirstKey through
	/// dtCrystalIncentive.Count, so with 3 claimed, key 4 is next.
	/// </summary>
	int dtFirstKey = 1;

	long _crystalIncentiveKey = 0L;
	int _myScore = 0;
	int _rewardIndexID = 0;

	// The key of the next reward to claim; the last reward's once every reward is claimed.
	int nextRewardKey {
		get { return Math.Min (LSHandler.Inst.crystalIncentive [LSHandler.Inst.user.uidUser].idCrystalIncentive + dtFirstKey, Datatable.Inst.dtCrystalIncentive.Count); }
	}

	void Start () {
		Init ();

		// InvokeRepeating calls Init by name one second after start and then every second, so the
		// display follows point changes without a claim.
		if ( m_AutoUpdate == true ) {
			InvokeRepeating ( "Init", 1.0f, 1.0f );
		}
	}


	void Init(){
		_myScore = 0;
		_rewardIndexID = 0;

		if (LSHandler.Inst.crystalIncentive.ContainsKey (LSHandler.Inst.user.uidUser)) {

			_myScore = LSHandler.Inst.crystalIncentive [LSHandler.Inst.user.uidUser].iPoint;

			// Every entry whose RankRange_Min..RankRange_Max holds the score overwrites
			// _rewardIndexID, so with overlapping ranges the last one enumerated wins.
			foreach( var item in Datatable.Inst.dtCrystalIncentive ){
				if( item.Value.RankRange_Min <= _myScore && _myScore <= item.Value.RankRange_Max) {
					_rewardIndexID = item.Value.ID;
				}
			}

			// No range holds the score, so Count + 1 marks a position past the last entry; 5
			// entries give 6.
			if( _rewardIndexID == 0 ) {
				_rewardIndexID = Datatable.Inst.dtCrystalIncentive.Count + 1;
			}
			
			// Everything is claimed: with 5 entries and idCrystalIncentive 5 there is no next
			// entry, so nothing can be claimed whatever the score.
			if (LSHandler.Inst.crystalIncentive [LSHandler.Inst.user.uidUser].idCrystalIncentive >= Datatable.Inst.dtCrystalIncentive.Count) {
				_rewardState = RewardState.None;
			} else if (LSHandler.Inst.crystalIncentive [LSHandler.Inst.user.uidUser].idCrystalIncentive < _rewardIndexID-1) {

				if( _myScore < Datatable.Inst.dtCrystalIncentive[LSHandler.Inst.crystalIncentive [LSHandler.Inst.user.uidUser].idCrystalIncentive+dtFirstKey].RwdPoint ){
					_rewardState = RewardState.None;
				} else {
					_rewardState = RewardState.IsReward;
				}

			} else if (LSHandler.Inst.crystalIncentive [LSHandler.Inst.user.uidUser].idCrystalIncentive == _rewardIndexID) {

				if( _myScore < Datatable.Inst.dtCrystalIncentive[LSHandler.Inst.crystalIncentive [LSHandler.Inst.user.uidUser].idCrystalIncentive+dtFirstKey].RwdPoint ){
					_rewardState = RewardState.None;
				} else {
					_rewardState = RewardState.IsReward;
				}

			} else {

				if( _myScore < Datatable.Inst.dtCrystalIncentive[LSHandler.Inst.crystalIncentive [LSHandler.Inst.user.uidUser].idCrystalIncentive+dtFirstKey].RwdPoint ){
					_rewardState = RewardState.None;
				} else {
					_rewardState = RewardState.IsReward;
				}

			}

		} else {

			// Without an incentive entry nothing can be claimed; the later steps then show entry
			// dtFirstKey as the first goal.
			_rewardState = RewardState.None;
			
		}

		// These redraws read _rewardState, so they must run after it is decided above.
		SetIncenTiveValue ();
		SetIncenTiveRewardImage ();
		SetTitleEffect ();
	}

	void SetTitleEffect(){
		switch (_rewardState) {
		case RewardState.IsReward:
			titleEffect.gameObject.SetActive (true);
			break;
		case RewardState.None:
			titleEffect.gameObject.SetActive (false);
			break;
		}
	}

	void Update (){

	}

	void SetIncenTiveRewardImage(){

		LSHandler.Reward reward = MakeRewardData ();

		rewardThumbnail.SetData (reward, false);

	}

	/// <summary>
	/// Reward for the thumbnail: the next unclaimed entry via nextRewardKey, which stays on the
	/// last entry once all are claimed, or entry dtFirstKey for a user with no incentive entry. An
	/// unknown Rwd_Type yields a null type with one empty string argument.
	/// </summary>
	LSHandler.Reward MakeRewardData (){
		if (LSHandler.Inst.crystalIncentive.ContainsKey (LSHandler.Inst.user.uidUser)) {
			switch (Datatable.Inst.dtCrystalIncentive [nextRewardKey].Rwd_Type) {
			case "Item":
				return LSHandler.MakeReward (null, "Item", new string[]{
					Datatable.Inst.dtCrystalIncentive [nextRewardKey].Rwd_Value,
					Datatable.Inst.dtCrystalIncentive [nextRewardKey].Rwd_Qt.ToString ()
				});
			case "Ticket":
				return LSHandler.MakeReward (null, "Ticket", new string[]{
					Datatable.Inst.dtCrystalIncentive[nextRewardKey].Rwd_Qt.ToString()
				});
			case "Gold":
				return LSHandler.MakeReward (null, "Gold", new string[]{
					Datatable.Inst.dtCrystalIncentive[nextRewardKey].Rwd_Qt.ToString()
				});
			case "Crystal":
				return LSHandler.MakeReward (null, "Crystal", new string[]{
					Datatable.Inst.dtCrystalIncentive[nextRewardKey].Rwd_Qt.ToString()
				});
			case "Servant":
				return LSHandler.MakeReward (null, "Servant", new string[]{
					Datatable.Inst.dtCrystalIncentive[nextRewardKey].Rwd_Value
				});
			default:
				return LSHandler.MakeReward (null, null, new string[]{ string.Empty });
			}
		} else {
			switch (Datatable.Inst.dtCrystalIncentive [dtFirstKey].Rwd_Type) {
			case "Item":
				return LSHandler.MakeReward (null, "Item", new string[]{
					Datatable.Inst.dtCrystalIncentive [dtFirstKey].Rwd_Value,
					Datatable.Inst.dtCrystalIncentive [dtFirstKey].Rwd_Qt.ToString ()
				});
			case "Ticket":
				return LSHandler.MakeReward (null, "Ticket", new string[]{
					Datatable.Inst.dtCrystalIncentive[dtFirstKey].Rwd_Qt.ToString()
				});
			case "Gold":
				return LSHandler.MakeReward (null, "Gold", new string[]{
					Datatable.Inst.dtCrystalIncentive[dtFirstKey].Rwd_Qt.ToString()
				});
			case "Crystal":
				return LSHandler.MakeReward (null, "Crystal", new string[]{
					Datatable.Inst.dtCrystalIncentive[dtFirstKey].Rwd_Qt.ToString()
				});
			case "Servant":
				return LSHandler.MakeReward (null, "Servant", new string[]{
					Datatable.Inst.dtCrystalIncentive[dtFirstKey].Rwd_Value
				});
			default:
				return LSHandler.MakeReward (null, null, new string[]{ string.Empty });
			}
		}
	}

	/// <summary>
	/// The box count text gets the claimed count and the table size; the gauge shows progress
	/// toward the next entry.
	/// </summary>
	void SetIncenTiveValue (){

		switch (_rewardState) {
		case RewardState.IsReward:
			// IsReward is set only for users with an incentive entry, so this lookup needs no
			// ContainsKey; passing ReqNextRank as both value and maximum draws the gauge full.
			rewardBoxCountView.text = LSUIHandler.Inst.StringBuilderAppendFormat (DatatableManager.GetUIText (UIText.CLUB_BONUSREWARD_BOXCOUNT), LSHandler.Inst.crystalIncentive [LSHandler.Inst.user.uidUser].idCrystalIncentive, Datatable.Inst.dtCrystalIncentive.Count);
			guageController.RedrawGauge (Datatable.Inst.dtCrystalIncentive [nextRewardKey].ReqNextRank, Datatable.Inst.dtCrystalIncentive [nextRewardKey].ReqNextRank);
			break;
		case RewardState.None:
			if (LSHandler.Inst.crystalIncentive.ContainsKey (LSHandler.Inst.user.uidUser)) {
				rewardBoxCountView.text = LSUIHandler.Inst.StringBuilderAppendFormat (DatatableManager.GetUIText (UIText.CLUB_BONUSREWARD_BOXCOUNT), LSHandler.Inst.crystalIncentive [LSHandler.Inst.user.uidUser].idCrystalIncentive, Datatable.Inst.dtCrystalIncentive.Count);

				// Nothing is claimed yet, so the whole point total counts toward the first entry's
				// ReqNextRank.
				if ( LSHandler.Inst.crystalIncentive[LSHandler.Inst.user.uidUser].idCrystalIncentive == 0 ) {
					guageController.RedrawGauge (LSHandler.Inst.crystalIncentive [LSHandler.Inst.user.uidUser].iPoint, Datatable.Inst.dtCrystalIncentive [nextRewardKey].ReqNextRank);

				} else {
					// Points count from the last claimed entry's RwdPoint: with 2 claimed, entry 2
					// RwdPoint 300 and iPoint 450, the gauge draws 150 against entry 3's
					// ReqNextRank.
					guageController.RedrawGauge (LSHandler.Inst.crystalIncentive [LSHandler.Inst.user.uidUser].iPoint - Datatable.Inst.dtCrystalIncentive [LSHandler.Inst.crystalIncentive [LSHandler.Inst.user.uidUser].idCrystalIncentive].RwdPoint, Datatable.Inst.dtCrystalIncentive [nextRewardKey].ReqNextRank);

				}
			} else {
				rewardBoxCountView.text = LSUIHandler.Inst.StringBuilderAppendFormat (DatatableManager.GetUIText (UIText.CLUB_BONUSREWARD_BOXCOUNT), 0, Datatable.Inst.dtCrystalIncentive.Count);
				guageController.RedrawGauge (0, Datatable.Inst.dtCrystalIncentive [dtFirstKey].RwdPoint);
			}
		
			break;
		}

	}

	/// <summary>
	/// Toggles the board: each direction slides it 158 units the opposite way over 0.3 seconds, so
	/// two toggles return it to its start, and the arrow is flipped by negating its y scale.
	/// </summary>
	void TouchRewardBoard () {
		if (isBoardAnimating) {
			return;
		}
		isBoardAnimating = true;
		Vector3 vScale = arrowImage.transform.localScale;
		Vector3 arrowPos = arrowImage.transform.localPosition;

		switch (boardState) {
		case BoardState.Show:
			rewardBoardButton.labelMarginTop = 40.72f;
			vScale.y = 1.0f;
			arrowImage.transform.localScale = vScale;
			arrowPos.y = 36.5f;
			arrowImage.transform.localPosition = arrowPos;
			getRewardButton.gameObject.SetActive (false);
			rewardBoardView.ChangePositionAnimation (0.3f, rewardBoardView.transform.localPosition.x, rewardBoardView.transform.localPosition.y - 158.0f, UIView.AnimationCurveOption.EaseOut, () =>{
				boardState = BoardState.Hide;
				isBoardAnimating = false;
			}, null);
			break;

		case BoardState.Hide:
			vScale.y = -1.0f;
			arrowImage.transform.localScale = vScale;
			arrowPos.y = 31.5f;
			arrowImage.transform.localPosition = arrowPos;
			getRewardButton.gameObject.SetActive (true);
			rewardBoardButton.labelMarginTop = 0.0f;
			rewardBoardView.ChangePositionAnimation (0.3f, rewardBoardView.transform.localPosition.x, rewardBoardView.transform.localPosition.y + 158.0f, UIView.AnimationCurveOption.EaseOut, () =>{
				boardState = BoardState.Show;
				isBoardAnimating = false;
			}, null);
			break;
		}
	}

	/// <summary>
	/// Claims the next entry, idCrystalIncentive + 1, when one is claimable; otherwise asks the
	/// player for more points.
	/// </summary>
	void TouchGetReward (){
		switch (_rewardState) {
		case RewardState.IsReward:

			SceneManager.Inst.ShowLoadingView (0.3f);

			LSHandler.Inst.doCrystalIncentive (
				LSHandler.Inst.crystalIncentive [LSHandler.Inst.user.uidUser].idCrystalIncentive + 1, 
				(result) => {
					SceneManager.Inst.HideLoadingView ();
					// A null result is success; Init is deferred to the popup's hide callback so
					// the display refreshes with the new claimed count after the popup closes.
					if (result == null) {
						LSUIHandler.Inst.rewards = LSHandler.Inst.rewards;
						BottomBar.Inst._ItemPopUpView.endOfHideItemPopupViewAnimationDelegate = () =>{
							Init();
						};
						BottomBar.Inst._ItemPopUpView.Show (LSUIHandler.Inst.rewards, false,true);
					} else {
						SSAlertView.ShowConfirmAlertView ((string)result, (UIAlertView alertView) => {
							Init ();
						});
					}
				}
			);
			break;
		case RewardState.None:
			SSAlertView.ShowConfirmAlertView (UIText.CRYSTALiNCENTIVE_NEED_MORE_POINT, null);
			break;
		}

	}

	void ShowIncentiveRewardList( UIButton btn )
	{
		incentiveRewardListPopup.IncentiveRewardListPopupShow ();
	}

}
