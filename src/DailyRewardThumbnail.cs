/*
 * Fills a reward thumbnail, its count badge and its name label from one daily reward entry,
 * choosing the look by the reward's type. Gold, crystal and ticket rewards show a currency icon,
 * hide the badge and fold the count into the name text. Items show the item's own thumbnail, the
 * count on the badge and the item's name. Any other type hides the badge and blanks the name, and
 * leaves the thumbnail as it was.
 */
using UnityEngine;

public class DailyRewardThumbnail : MonoBehaviour
{
	[SerializeField]
	private ItemThumbnail itemThumbnail = null;

	[SerializeField]
	private UIImageLabel itemCountImageLabel = null;

	[SerializeField]
	private UILabel nameLabel = null;
	
	public void SetData( LSUIHandler.DailyReward dailyReward )
	{
		if ( dailyReward.type == LSUIHandler.DailyReward.DailyRewardType.Gold ) 
		{
			itemThumbnail.SetGold();
			
			itemCountImageLabel.gameObject.SetActive( false );

			nameLabel.text = DatatableManager.GetUIText (UIText.DAILYREWARD_GOLD) + " x" + dailyReward.count.ToString ();
		}
		else if ( dailyReward.type == LSUIHandler.DailyReward.DailyRewardType.Crystal ) 
		{
			itemThumbnail.SetCrystal();
			
			itemCountImageLabel.gameObject.SetActive( false );

			nameLabel.text = DatatableManager.GetUIText (UIText.DAILYREWARD_CRYSTAL) + " x" + dailyReward.count.ToString ();
		}
		else if ( dailyReward.type == LSUIHandler.DailyReward.DailyRewardType.Ticket )
		{
			itemThumbnail.SetTicket();

			itemCountImageLabel.gameObject.SetActive( false );
			
			// A single ticket shows the bare ticket text, while a count of 3 gives the ticket text
			// followed by " x3".
			if ( dailyReward.count > 1 ) 
			{
				nameLabel.text = DatatableManager.GetUIText (UIText.DAILYREWARD_TICKET) + " x" + dailyReward.count.ToString ();
			} 
			else 
			{
				nameLabel.text = DatatableManager.GetUIText (UIText.DAILYREWARD_TICKET);
			}
		}
		else if ( dailyReward.type == LSUIHandler.DailyReward.DailyRewardType.Item )
		{
			// Only items use the badge, so this is the one branch that turns it back on after
			// another type hid it.
			itemThumbnail.SetData( dailyReward.id );

			itemCountImageLabel.gameObject.SetActive( true );
			itemCountImageLabel.text = dailyReward.count.ToString();

			nameLabel.text = DatatableManager.GetItemName( dailyReward.id );
		}
		else
		{
			// The thumbnail is not reset here, so it keeps whatever an earlier call showed.
			itemCountImageLabel.gameObject.SetActive( false );
			
			nameLabel.text = string.Empty;
		}
	}
}
