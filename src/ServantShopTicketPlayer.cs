/*
 * Plays the ticket-get animation and reports the ticket update to a listener. Play resets every
 * visual through Init, chooses the sound and ticket visuals from the ticket value, and starts a
 * coroutine that hides the object once the "Ticket01" clip stops. An animation event arriving
 * through FireEvent triggers UpdateTicket, which shows the count particle and calls the delegate
 * set by SetTicketUpdateDelegate.
 */
using System;
using System.Collections;
using UnityEngine;

public class ServantShopTicketPlayer : MonoBehaviour
{
	private const string ServantShopTicketAnimationClipName = "Ticket01";

	[SerializeField]
	private Animation _servantShopTicketAnimation;

	[SerializeField]
	private UIImageView _ticket1ImageView;

	[SerializeField]
	private UIImageView _ticket2ImageView;

	[SerializeField]
	private ParticleSystem _ticket1ParticleSystem;

	[SerializeField]
	private ParticleSystem _ticket2ParticleSystem;

	[SerializeField]
	private GameObject _ticketCountParticleObject;

	private int _ticket;

	private Action _updateDelegate;

	public void SetTicketUpdateDelegate(Action updateDelegate)
	{
		this._updateDelegate = updateDelegate;
	}

	public void Play(int ticket)
	{
		// Init also activates the object, which must happen before StartCoroutine because Unity
		// will not start a coroutine on an inactive object.
		this.Init();
		// Zero plays the piece sound; any other value plays the full ticket sound.
		if (ticket == 0)
		{
			SoundManager.Inst.PlayEffect(SoundEffect.N_TICKETPICE_GET, false, true);
		}
		else
		{
			SoundManager.Inst.PlayEffect(SoundEffect.N_TICKET_GET, false, true);
		}
		this._ticket = ticket;
		// Values 0 and 1 show the first ticket visuals and 2 shows the second; any other value
		// shows neither but still runs the animation.
		if (this._ticket == 0 || this._ticket == 1)
		{
			this._ticket1ImageView.gameObject.SetActive(true);
			this._ticket1ParticleSystem.gameObject.SetActive(true);
			this._ticket = ticket;
		}
		else if (this._ticket == 2)
		{
			this._ticket2ImageView.gameObject.SetActive(true);
			this._ticket2ParticleSystem.gameObject.SetActive(true);
		}
		base.StartCoroutine(this.PlayAnimation());
	}

	public void Stop()
	{
		base.StopAllCoroutines();
		base.gameObject.SetActive(false);
	}

	private void Init()
	{
		this._ticket1ImageView.gameObject.SetActive(false);
		this._ticket2ImageView.gameObject.SetActive(false);
		this._ticket1ParticleSystem.gameObject.SetActive(false);
		this._ticket2ParticleSystem.gameObject.SetActive(false);
		this._ticketCountParticleObject.SetActive(false);
		base.gameObject.SetActive(true);
	}

	private IEnumerator PlayAnimation()
	{
		this._servantShopTicketAnimation.Play(ServantShopTicketAnimationClipName);
		// Polls each frame until the clip ends, then hides the whole player.
		while (this._servantShopTicketAnimation.isPlaying)
		{
			yield return 0;
		}
		base.gameObject.SetActive(false);
		yield break;
	}

	private void FireEvent(SSAnimationEventer.EventType eventType)
	{
		if (eventType == SSAnimationEventer.EventType.Shop_Ticket_Update)
		{
			this.UpdateTicket();
		}
	}

	private void UpdateTicket()
	{
		// The count particle appears only for positive tickets; the delegate is called in every
		// case.
		if (this._ticket > 0)
		{
			this._ticketCountParticleObject.SetActive(true);
		}
		if (this._updateDelegate != null)
		{
			this._updateDelegate();
		}
	}
}
