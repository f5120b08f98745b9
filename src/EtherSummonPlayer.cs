/*
 * Plays a one-shot card-get animation for ether summoning, built from a prefab and attached under
 * a given parent. Make creates the instance and keeps the prefab's local offset. Play reactivates
 * the object, shows or hides the background, replaces the rarity-star object with a fresh one,
 * turns on the rarity effect, plays a sound and starts a coroutine that runs the clip until it
 * stops. FireEvent either hides the object or calls the hide delegate, so SetHideDelegate must be
 * called before the matching event arrives.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EtherSummonPlayer : MonoBehaviour
{
	const string ServantCardGetAnimationClipName = "CardSummon01";

	[SerializeField]
	private Animation _cardGetAnimation;

	[SerializeField]
	private UIImageView _backgroundImageView;

	[SerializeField]
	private GameObject _rarityEffects;
	private GameObject _rarity3Effect {
		// The bool cast uses Unity's object test, so an unassigned or destroyed object yields
		// null.
		get { return (bool)_rarityEffects ? _rarityEffects : null; }
	}

	[SerializeField]
	private GameObject _rarityObject;

	private bool _isPlaying = false;
	private System.Action _hideDelegate = null;

	private ServantRarityPlayer _rarityPlayers = new ServantRarityPlayer ();
	private List<ParticleSystem> _particleSystems = new List<ParticleSystem>();

	public static EtherSummonPlayer Make(Transform parent)
	{
		EtherSummonPlayer instance = Instantiate<EtherSummonPlayer>(Resources.Load<EtherSummonPlayer>("prefab/animation/EtherSummon"));
		// The local position is read before reparenting and written back after, because setting
		// transform.parent keeps world position and would otherwise shift the local offset.
		Vector3 localPosition = instance.transform.localPosition;
		instance.transform.parent = parent;
		instance.transform.localPosition = localPosition;
		return instance;
	}

	private void Init()
	{
		_isPlaying = false;
		gameObject.SetActive (true);
	}

	public void Play(bool isHideBackground = false)
	{
		Init();
		_backgroundImageView.gameObject.SetActive (!isHideBackground);

		SetRarity();
		SetRarityEffect ();

		SoundManager.Inst.PlayEffect (SoundEffect.N_CARD_REWARD);

		StartCoroutine(PlayAnimation ());
	}

	public void SetHideDelegate(System.Action hideDelegate)
	{
		_hideDelegate = hideDelegate;
	}

	private void SetRarity()
	{
		string resourcePath = "prefab/animation/StarClass03";
		// Any earlier rarity player is destroyed first, so repeated Play calls leave only one
		// under _rarityObject.
		if (_rarityPlayers != null)
			Destroy (_rarityPlayers.gameObject);
		ServantRarityPlayer rarityPlayer = Instantiate<ServantRarityPlayer> (Resources.Load<ServantRarityPlayer> (resourcePath));
		rarityPlayer.transform.parent = _rarityObject.transform;
		rarityPlayer.transform.localPosition = new Vector3 (0f, 0f, 0f);
		// The new star object starts inactive.
		rarityPlayer.gameObject.SetActive (false);
		_rarityPlayers = rarityPlayer;
	}

	private void SetRarityEffect()
	{
		_rarity3Effect.gameObject.SetActive (true);
	}

	private IEnumerator PlayAnimation()
	{
		_isPlaying = true;

		// Waits one frame before starting the clip.
		yield return 0;

		_cardGetAnimation.Play (ServantCardGetAnimationClipName);
		// Polls once per frame until the clip ends, then clears _isPlaying.
		while (_cardGetAnimation.isPlaying)
			yield return 0;

		_isPlaying = false;
	}

	// Callback
	private void TapBlockUpView(UITapGestureRecognizer tapGestureRecognizer)
	{
	}

	private void GetAllParticles()
	{
		// The particle list is filled only on the first call; passing true also collects particles
		// on inactive children.
		if (_particleSystems.Count > 0)
		{
			return;
		}
		_particleSystems.Clear();
		_particleSystems.AddRange(transform.GetComponentsInChildren<ParticleSystem>(true));
	}

	private void ChangeAnimationSpeed(float speed)
	{
		GetAllParticles ();

		_cardGetAnimation [ServantCardGetAnimationClipName].speed = speed;

		for (int i = 0; i < _particleSystems.Count; ++i)
		{
			_particleSystems[i].playbackSpeed = speed;
		}

		// The same speed reaches the clip, every cached particle system and the rarity player.
		_rarityPlayers.SetSpeed (speed);
	}

	private void FireEvent(SSAnimationEventer.EventType eventType)
	{
		switch (eventType)
		{
		case SSAnimationEventer.EventType.SNS_Show_Brag_Button:
		{
			break;
		}

		case SSAnimationEventer.EventType.CardGet_Play_Voice:
		{
			// CardGet_Play_Voice hides the whole player.
			this.gameObject.SetActive (false);
		
			break;
		}

		case SSAnimationEventer.EventType.CardGet_Show_StarClass:
		{
			if (_hideDelegate != null)
			{
				_hideDelegate ();
			}
			break;
		}

		case SSAnimationEventer.EventType.CardGet_Play_Vibrate:
		{
			break;
		}

		default:
		{
			break;
		}
		}
	}
}
