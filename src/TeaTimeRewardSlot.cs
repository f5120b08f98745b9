/*
 * Unity component that shows one numbered day slot with a reward thumbnail. SetData writes the day
 * label and, when given a reward, stores the state for SetRewardSlot, which sets the cover,
 * highlight and day background to match.
 */
using UnityEngine;

public class TeaTimeRewardSlot : MonoBehaviour
{
  public enum RewardState
	{
		NotRecived,
		TodayReward,
		Recived
	}

  [SerializeField] 
  private RewardThumbnail rewardThumbnail;
  [SerializeField] 
  private UIImageView itemImageView;
  [SerializeField] 
  private UIImageView teaTimeCover;
	[SerializeField] 
	private UILabel dayLabel;
	[SerializeField] 
	private UIImageView hilightImageView;
  [SerializeField] 
  private UIImageView dayBackgroundImageView;
  
	/// <summary>
	/// Set only when SetData receives a non-null reward.
	/// </summary>
	private RewardState _rewardState;
	
	private string dayBackgroundRecivedImageName = "day_box_disable";
	private string dayBackgroundNotRecivedRewardImageName = "day_box";

	private void OnEnable()
	{
	}

	public void SetData(int i, LSHandler.Reward reward = null, RewardState rewardState = RewardState.NotRecived)
	{
	  // Appends the day number to the localized text, so i = 3 shows that text followed by "3".
	  dayLabel.text = DatatableManager.GetUIText(UIText.TEATIME_POPUP_DAY_TEXT) + i; 
		if (reward != null)
		{
		  _rewardState = rewardState;
			rewardThumbnail.SetTeatimeData(reward, false);
			SetRewardSlot();
			return;
		}
		
		// Without a reward, rewardState is ignored and the slot looks like NotRecived.
		teaTimeCover.gameObject.SetActive(false);
		dayBackgroundImageView.SetTk2dImage(dayBackgroundNotRecivedRewardImageName, null);
		hilightImageView.gameObject.SetActive(false);
	}

	private void SetRewardSlot()
	{
		switch (_rewardState)
		{
			case RewardState.NotRecived:
				teaTimeCover.gameObject.SetActive(false);
				dayBackgroundImageView.SetTk2dImage(dayBackgroundNotRecivedRewardImageName, null);
				hilightImageView.gameObject.SetActive(false);
				break;
			// Leaves the day background as previously set on this slot.
			case RewardState.TodayReward:
				teaTimeCover.gameObject.SetActive(false);
				hilightImageView.gameObject.SetActive(true);
				break;
			case RewardState.Recived:
				teaTimeCover.gameObject.SetActive(true);
				dayBackgroundImageView.SetTk2dImage(dayBackgroundRecivedImageName, null);
				hilightImageView.gameObject.SetActive(false);
			break;
		}
	}
}
