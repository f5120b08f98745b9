/*
 * Shows a ticket count and a row of jewels for gatcha mileage, and animates ticket changes through
 * a lazily created player that applies the new values when it reports the ticket update.
 */
using UnityEngine;

public class GatchaMileageView : MonoBehaviour
{
	[SerializeField]
	private UILabel ticketLabel;
	[SerializeField]
	private UIView[] jewels;

	private ServantShopTicketPlayer servantShopTicketPlayer;
	
	private int currentTicket;

	public void SetGatchaMileage(int ticket, int gatchaMileage)
	{
		SetGatchaMileage(gatchaMileage);
		currentTicket = ticket;
		ticketLabel.text = currentTicket.ToString();
	}

	private void SetGatchaMileage(int gatchaMileage)
	{
		int i = 0;
		// Lights the first min(mileage, jewel count) jewels and hides the rest: mileage 3 with 5
		// jewels shows indexes 0 to 2, and zero or negative mileage hides all.
		int count = Mathf.Min(gatchaMileage, jewels.Length);
		for (; i < count; i++)
			jewels[i].gameObject.SetActive(true);

		count = jewels.Length;
		for (; i < count; i++)
			jewels[i].gameObject.SetActive(false);
	}

	private void MakeServantShopTicketPlayer()
	{
		if (servantShopTicketPlayer != null)
			return;

		servantShopTicketPlayer = Instantiate(Resources.Load<ServantShopTicketPlayer>("prefab/animation/ServantShopTicketPlayer"));
		Vector3 position = servantShopTicketPlayer.transform.localPosition;

		// Reading localPosition first and restoring it after reparenting keeps the prefab's own
		// offset under this view's parent.
		servantShopTicketPlayer.transform.SetParent(transform.parent);
		servantShopTicketPlayer.transform.localPosition = position;
	}

	public void Play(int newTicket, int newGatchaMileage)
	{
		MakeServantShopTicketPlayer();

		servantShopTicketPlayer.SetTicketUpdateDelegate(()=> {
			SetGatchaMileage(newTicket, newGatchaMileage);
		});
		// Plays the difference from the count on screen; currentTicket changes only when the
		// update callback runs.
		servantShopTicketPlayer.Play(newTicket - currentTicket);
	}

	public void Stop()
	{
		if (servantShopTicketPlayer == null)
			return;

		servantShopTicketPlayer.Stop();
	}
}
