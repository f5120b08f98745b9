/*
 * ShowReward tries four readers in order: an owned servant by its uid, a servant by its table id,
 * an item with a count, then a currency count. The first reader that accepts the reward fills the
 * thumbnail and the name label, and the || stops there, so later readers never run. Each reader
 * switches between the servant and item thumbnails itself. The hide callback is kept in a field so
 * that HideItem can hand it to the hide animation later, whether it is called directly or through
 * the tap callback Hide.
 */
using UnityEngine;

/// <summary>
/// The popup that shows one reward (a servant, an item, crystals, gold, tickets, dark ether or
/// dark crystals) after a battle, a summon or a purchase. endOfAnimation runs once it has shown
/// (at once for a reward it cannot show); hideAction runs once it has hidden, by a tap or by
/// HideItem.
/// </summary>
public class BattleRewardItem : MonoBehaviour
{
	[SerializeField]
	private UIView rewardItemView;
	[SerializeField]
	private ServantThumbnail servantThumbnail;
	[SerializeField]
	private ItemThumbnail itemThumbnail;
	[SerializeField]
	private UILabel itemNameLabel;

	/// <summary>
	/// Set by the latest ShowReward; a second ShowReward before hiding replaces it.
	/// </summary>
	private System.Action _hideAction;

	public void ShowReward(LSHandler.Reward reward, System.Action endOfAnimation = null, System.Action hideAction = null)
	{
		_hideAction = hideAction;

		if (SetServant(reward) || SetServantID(reward) || SetItem(reward) || SetCount(reward))
		{
			AnimationEffect.PopupShowAnimation(rewardItemView, endOfAnimation);
		}
		else if (endOfAnimation != null)
		{
			// No reader accepted the reward, so nothing is shown, but the caller's chain still
			// goes on.
			endOfAnimation();
		}
	}

	public void HideItem()
	{
		AnimationEffect.PopupHideAnimation(rewardItemView, _hideAction);
	}

	private bool SetServant(LSHandler.Reward reward)
	{
		if (!LSHandler.isCorrectReward(reward, null, "Servant", new int[] { 0 }))
			return false;

		// Here values[0] is a uid in the player's own servants, and the servant's table id is what
		// gets shown.
		long uidServant = long.Parse(reward.values[0]);
		if (!LSHandler.Inst.servants.ContainsKey(uidServant))
			return false;

		ShowServant(LSHandler.Inst.servants[uidServant].idServant);
		return true;
	}

	private bool SetServantID(LSHandler.Reward reward)
	{
		if (!LSHandler.isCorrectReward(reward, null, "ServantID", new int[] { 0 }))
			return false;

		// Here values[0] is the table id itself, checked against the servant table.
		int idServant = int.Parse(reward.values[0]);
		if (!Datatable.Inst.dtServant.ContainsKey(idServant))
			return false;

		ShowServant(idServant);
		return true;
	}

	private void ShowServant(int idServant)
	{
		itemThumbnail.gameObject.SetActive(false);
		servantThumbnail.gameObject.SetActive(true);
		servantThumbnail.setData(idServant);
		itemNameLabel.text = DatatableManager.GetServantNameByID(idServant);
	}

	private bool SetItem(LSHandler.Reward reward)
	{
		if (!LSHandler.isCorrectReward(reward, null, "Item", new int[] { 0, 1 }))
			return false;

		int idItem = int.Parse(reward.values[0]);
		int iCount = int.Parse(reward.values[1]);
		// A count of zero or less is not shown by this reader.
		if (iCount <= 0)
			return false;

		ShowItem();
		itemThumbnail.SetData(idItem);
		itemNameLabel.text = LSUIHandler.ItemNameFormat(idItem, iCount, false);
		return true;
	}

	/// <summary>
	/// Rewards that are a count of one currency.
	/// </summary>
	private bool SetCount(LSHandler.Reward reward)
	{
		if (!LSHandler.isCorrectReward(reward, null, null, new int[] { 0 }))
			return false;

		int iCount;
		// TryParse turns a non-numeric value into a refusal, where int.Parse in the readers above
		// would throw.
		if (!int.TryParse(reward.values[0], out iCount) || iCount <= 0)
			return false;

		switch (reward.type)
		{
			case "Crystal":
				ShowItem();
				itemThumbnail.SetCrystal();
				itemNameLabel.text = LSUIHandler.CrystalNameFormat(iCount);
				return true;
			case "Gold":
				ShowItem();
				itemThumbnail.SetGold();
				itemNameLabel.text = LSUIHandler.GoldNameFormat(iCount);
				return true;
			case "Ticket":
				ShowItem();
				itemThumbnail.SetTicket();
				itemNameLabel.text = LSUIHandler.TicketNameFormat(iCount);
				return true;
			case "DarkEther":
				ShowItem();
				itemThumbnail.SetDarkEther();
				itemNameLabel.text = LSUIHandler.DarkEtherNameFormat(iCount);
				return true;
			case "DarkCrystal":
				ShowItem();
				itemThumbnail.SetDarkCrystal();
				itemNameLabel.text = LSUIHandler.DarkCrystalNameFormat(iCount);
				return true;
		}
		// Any other type is not a currency this popup can show.
		return false;
	}

	private void ShowItem()
	{
		itemThumbnail.gameObject.SetActive(true);
		servantThumbnail.gameObject.SetActive(false);
	}

	// Callback
	private void Hide(UITapGestureRecognizer tapGestureRecognizer)
	{
		// The recognizer argument is not used; any tap hides the popup with the stored callback.
		HideItem();
	}
}
