/*
 * Builds the popup shown after an exploration finishes. CustomInit sorts the exploreDone and
 * exploreClear entries of LSUIHandler.Inst.rewards into three groups: one matching item reward,
 * servant EXP rewards and a one-time reward. It then fills the item slot and servant rows, and
 * stretches the background to the rows' fitted height. Closing runs as a chain of callbacks: a tap
 * while any servant gauge still animates only finishes the animations. The next tap hands
 * OneTimeReward to BattleLWF, which shows the one-time reward if there is one and then calls
 * ShowBossAndPlayStory, which also resumes a running tutorial.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapSpotsRewordPopUp : MonoBehaviour
{
	[SerializeField]
	private UISlicedImageView	rewardPopupImageView;
	[SerializeField]
	private	UISlicedImageView	rewardContainerImageView;
	[SerializeField]
	private UILabel				rewardPopupTitleLabel;
	[SerializeField]
	private UILabel				rewardPopupMessageLabel;
	
	[SerializeField]
	private UIViewContainer			viewContainer;
	[SerializeField]
	private	List<MapSpotsRewordServant> rewardServantsView;
	[SerializeField]
	private UIImageView			ItemImage;
	[SerializeField]
	private UILabel				ItemNameAndNumberLabel;

	[SerializeField]
	private	MapSpotsBattleLWF	BattleLWF;

	[SerializeField]
	private BattleRewardItem	battleRewardItem;
	[SerializeField]
	private GameObject			rewardCardObject;

	/// <summary>
	/// Baseline height subtracted from the fitted container height to get how much the backgrounds
	/// must grow.
	/// </summary>
	private static float		defaultContainerHeight = 224f;

	private LSHandler.Reward	itemReward;
	private LSHandler.Reward	oneTimeReward;

	private List<LSHandler.Reward>			servantExpReward		= new List<LSHandler.Reward>();
	private	List<MapSpotsRewordServant>		useRewardServants		= new List<MapSpotsRewordServant>();

	private	int					_idSpot;
	private int					_idExploreSpot;

	private ServantCardGetPlayer _servantCardGetPlayer;

	public void CustomInit(int idSpot, int idExploreSpot)
	{
		useRewardServants.Clear();

		itemReward		= null;
		servantExpReward.Clear();

		foreach(LSHandler.Reward oneReward in LSUIHandler.Inst.rewards)
		{
			if(oneReward.category.Equals("exploreDone") == true || oneReward.category.Equals("exploreClear") == true)
			{
				switch(oneReward.type)
				{
					case "Item":
						// values[0] holds the item ID; only the first reward matching the explore
						// spot's Item goes to the item slot, while any other Item reward,
						// including a second match, overwrites oneTimeReward.
						if(int.Parse(oneReward.values[0]) == Datatable.Inst.dtSpot[idExploreSpot].Item && itemReward == null)
						{
							itemReward		= oneReward;
						}
						else
						{
							oneTimeReward	= oneReward;
						}
					break;
					
					case "ServantEXP":
						servantExpReward.Add(oneReward);
					break;

					case "Servant":
						oneTimeReward = oneReward;
					break;

					case "Ticket": case "Gold": case "Crystal":
						// Currency rewards become the one-time reward only with a positive amount
						// in values[0].
						if(int.Parse(oneReward.values[0]) > 0)
						{
							oneTimeReward = oneReward;
						}
					break;
				}

				// The spot IDs are stored only when at least one reward qualifies; otherwise
				// earlier values stay.
				_idSpot			= idSpot;
				_idExploreSpot	= idExploreSpot;
			}
		}
		
		BattleLWF.SetBattleLWF();

		setRewardItem(itemReward);
		
		// Fills as many rows as there are both rows and EXP rewards. With 3 rows and 2 rewards,
		// viewCount is 2 and viewSpans becomes [0, 1, 3]: the filled row indices followed by the
		// total row count.
		int viewCount	= Mathf.Min(rewardServantsView.Count, servantExpReward.Count);
		int[] viewSpans	= new int[viewCount + 1];

		for(int i = 0; i < viewCount; i++)
		{
			rewardServantsView[i].setReward(servantExpReward[i]);
			useRewardServants.Add(rewardServantsView[i]);
			viewSpans[i]	= i;
		}

		viewSpans[viewSpans.Length - 1]	= rewardServantsView.Count;

		viewContainer.SetViews(viewSpans);

		// For a fitted height of 300, the backgrounds grow by 76 and the title and message move up
		// by 38, half the growth; a smaller fit gives a negative value and shrinks them.
		float		addedBackgroundHeight	= viewContainer.fitSizeRect.height - MapSpotsRewordPopUp.defaultContainerHeight;

		rewardPopupImageView.height			+= addedBackgroundHeight;
		rewardContainerImageView.height		+= addedBackgroundHeight;

		rewardPopupTitleLabel.transform.localPosition	+= new Vector3(0f, addedBackgroundHeight * 0.5f, 0f);
		rewardPopupMessageLabel.transform.localPosition	+= new Vector3(0f, addedBackgroundHeight * 0.5f, 0f);
	}

	void MakeServantCardGetPlayer()
	{
		if(_servantCardGetPlayer != null)	return;

		_servantCardGetPlayer =	ServantCardGetPlayer.Make(rewardCardObject.transform);
		_servantCardGetPlayer.transform.localPosition	= new Vector3(_servantCardGetPlayer.transform.localPosition.x, _servantCardGetPlayer.transform.localPosition.y, 0f);
		_servantCardGetPlayer.gameObject.SetActive(false);
	}

	void	setRewardItem(LSHandler.Reward reward)
	{
		// values[0] is the item ID and values[1] the count; unknown IDs leave the slot untouched,
		// and the thumbnail arrives later through the LoadTexture callback.
		if(Datatable.Inst.dtItem.ContainsKey(int.Parse(reward.values[0])) == true)
		{
			ResourceManager.Inst.LoadTexture(Datatable.Inst.dtItem[int.Parse(reward.values[0])].ThumbImage, delegate(Texture obj)
			{
				ItemImage.image = obj;
			});

			ItemNameAndNumberLabel.text = Datatable.Inst.dtItem[int.Parse(reward.values[0])].Name;

			// The count suffix is added only above one, so a count of 3 reads as the name followed
			// by " x3".
			if(int.Parse(reward.values[1]) > 1)
			{
				ItemNameAndNumberLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("{0} x{1}", ItemNameAndNumberLabel.text, reward.values[1]);
			}
		}
	}

	/// Event Handler
	private void	TouchCloseButton(UITapGestureRecognizer tapGestureRecognizer)
	{
		HidePopUp();
	}

	/// <summary>
	/// Returns true whenever there is a reward and the spot's OneTime_RWD text is non-empty; false
	/// sends OneTimeReward straight to the boss and story step.
	/// </summary>
	private	bool	CheckAndShowItemPopup(LSHandler.Reward oneReward, string splitTextList)
	{
		if(oneReward == null)
		{
			return false;
		}

		if(splitTextList.Length == 0)
		{
			return false;
		}

		if(_idSpot == _idExploreSpot)
		{
			return true;
		}

		return true;
	}

	private	void	OneTimeReward()
	{
		bool			rewardShowFlag	= CheckAndShowItemPopup(oneTimeReward, Datatable.Inst.dtSpot[_idExploreSpot].OneTime_RWD);

		if(rewardShowFlag == false)
		{
			ShowBossAndPlayStory();
			return;
		}

		// Both branches pass ShowBossAndPlayStory as the callback, so the boss and story follow
		// only after the reward display is dismissed.
		switch(oneTimeReward.type)
		{
			case "Item": case "Ticket": case "Gold": case "Crystal":
			battleRewardItem.ShowReward(oneTimeReward, null, ShowBossAndPlayStory);
			break;

			case "Servant":
			MakeServantCardGetPlayer();
			_servantCardGetPlayer.SetHideDelegate(ShowBossAndPlayStory);
			_servantCardGetPlayer.Play(long.Parse(oneTimeReward.values[0]), null, false);

			break;
		}
	}
	
	private	void	ShowBossAndPlayStory()
	{
		BattleLWF.ShowBossAndPlayStory(_idExploreSpot, _idSpot);
		ResumeTutorial();
	}

	private void	HidePopUp()
	{
		bool	animationChecker = false;

		// Any row still animating is snapped to its final state and the close is held back; a
		// later tap, with no row animating, closes.
		for(int i = 0; i < useRewardServants.Count ; i++)
		{
			if(useRewardServants[i].isAnimation != false)
			{
				animationChecker	= true;
				useRewardServants[i].setFinish();
			}
		}
		
		if(!animationChecker)
		{
			BattleLWF.TouchCloseButton(OneTimeReward);
		}
	}

	void ResumeTutorial()
	{
		if(TutorialManager.isProgress == true)
		{
			TutorialManager.Inst.Resume();
		}
	}
}
