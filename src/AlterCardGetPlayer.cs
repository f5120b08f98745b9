/*
 * Plays a card-reward reveal. Make instantiates the prefab under a parent, and Play stores the
 * servant uid and a copy of the rewards, plays a sound, runs the clip and every child particle
 * system at double speed, fades the card in, and starts a coroutine. The coroutine keeps
 * _isPlaying true until the "AlterCardSummon" clip stops. While that flag is set, a tap or Skip
 * raises the speed to 3; after it clears, a tap hides the object and calls the hide delegate.
 */
using UnityEngine;

using System;

using System.Collections;
using System.Collections.Generic;

public class AlterCardGetPlayer : MonoBehaviour
{
	/// <summary>
	/// Used both to play the clip and to index its AnimationState for speed changes, so it must
	/// name a clip on _cardGetAnimation.
	/// </summary>
	private const string ServantCardGetAnimationClipName = "AlterCardSummon";

	[SerializeField]
	private Animation	_cardGetAnimation;

	[SerializeField]
	private PVPCardUI card;
	
	// Data
	private long		            _uidServant;
	/// <summary>
	/// Play stores its own copy, so later changes to the caller's list do not reach this field.
	/// </summary>
	private List<LSHandler.Reward>	_itemRewards;
	
	// Anime
	private bool _isPlaying;
	/// <summary>
	/// Decides whether a tap speeds the animation up or hides the player.
	/// </summary>
	public bool isPlaying
	{
		get { return _isPlaying; }
	}
	
	// Delegate
	private Action _hideDelegate;
	
	// Perticle
	private List<ParticleSystem> _particleSystems = new List<ParticleSystem>();




	/// <summary>
	/// Reads the prefab's localPosition before reparenting and restores it afterwards, because
	/// assigning transform.parent keeps the world position and would otherwise shift the local
	/// offset under the new parent.
	/// </summary>
	public static AlterCardGetPlayer Make(Transform parent)
	{
		AlterCardGetPlayer sendObject = Instantiate(Resources.Load<AlterCardGetPlayer>("prefab/animation/CardSummonPlayer")) as AlterCardGetPlayer;
		Vector3 localPosition = sendObject.transform.localPosition;

		sendObject.transform.parent = parent;
		sendObject.transform.localPosition = localPosition;

		return sendObject;
	}
	
	
	public void SetHideDelegate(Action hideDelegate)
	{
		_hideDelegate = hideDelegate;
	}
	
	public void Play(long uidServant = 0, List<LSHandler.Reward> itemRewards = null, bool isHideBackground = false)
	{
		// Activates the object first, since Unity cannot start a coroutine on an inactive
		// GameObject.
		Init();


		_uidServant = uidServant;

		if(itemRewards == null)
		{
			_itemRewards = null;
		}
		else
		{
			_itemRewards = new List<LSHandler.Reward>(itemRewards);
		}

		SoundManager.Inst.PlayEffect(SoundEffect.N_CARD_REWARD, false, true);
		
		// The same speed goes to the clip, the particles and CardShow, so the fade lasts 2.7 / 2 =
		// 1.35 seconds.
		int speed = 2;
		ChangeAnimationSpeed(speed);

		CardShow(speed);
		
		// The coroutine sets _isPlaying before its first yield, so the flag is already true when
		// Play returns.
		StartCoroutine(PlayAnimation());
	}
	
	public void Skip()
	{
		// Ignored while inactive; otherwise it acts like a tap.
		if (gameObject.activeInHierarchy == false)
			return;

		TapBlockUpView(null);
	}
	
	public void Hide()
	{
		// Resets the card's alpha to 0 before deactivating, then notifies the optional hide
		// delegate.
		card.gameObject.ChangeAlphaAnimation(0, 0, LeanTweenType.linear, null);
		gameObject.SetActive(false);
		
		if(_hideDelegate != null)
			_hideDelegate();
	}
	
	private void Init()
	{
		_isPlaying = false;
		gameObject.SetActive(true);
	}
	
	private IEnumerator PlayAnimation()
	{

		_isPlaying = true;

		// Waits one frame before starting the clip, then polls every frame until the clip stops.
		yield return 0;

		_cardGetAnimation.Play(ServantCardGetAnimationClipName);
		
		while(_cardGetAnimation.isPlaying == true)
		{
			yield return 0;
		}
		
		_isPlaying = false;
	}
	
	
	#region ui action
	/// <summary>
	/// The recognizer argument is not used, which lets Skip pass null.
	/// </summary>
	private void TapBlockUpView(UITapGestureRecognizer tapGestureRecognizer)
	{
		if(_isPlaying)
		{
			AnimationSpeedUp();
		}
		else
		{
			Hide();
		}
	}
	
	public void TapCardReward()
	{
		// Unlike a background tap, a tap on the card does nothing while the animation runs.
		if(_isPlaying == true)
			return;

		Hide();
	}
	
	
	private void TouchFacebookBragButton(UIButton button)
	{
		PopupManager.Inst.ShowSNSPopup(_uidServant);
	}
	#endregion
	
	#region animation event
	private void FireEvent(SSAnimationEventer.EventType eventType)
	{
		switch(eventType)
		{
			case SSAnimationEventer.EventType.CardGet_Play_Vibrate :
			{
				break;
			}

			case SSAnimationEventer.EventType.Pvp_Reward_CardShow :
			{
				break;
			}
		}
	}

	private void PlayServanrGetVoice()
	{
		VoiceManager.Inst.PlayVoiceByUID(_uidServant, VoiceType.Get);
	}
	#endregion

	/// <summary> CardShow를 카드 등장 타이밍에 실행해줘야 한다 </summary>
	private void CardShow(int speed)
	{
		// The duration is divided by speed; for example, speed 2 gives a 1.35-second fade from 0.1
		// to 1.
		card.gameObject.ChangeAlphaAnimation(0.1f, 1f, LeanTweenType.linear, null, (2.7f/speed));
	}
	
	private void AnimationSpeedUp()
	{
		ChangeAnimationSpeed(3);
	}
	
	private void AnimationSpeedDown()
	{
		ChangeAnimationSpeed(1);
	}

	private void GetAllParticles()
	{
		// Collects the particles only once, including inactive children. Particle systems added
		// after the first call keep their own speed.
		if(_particleSystems.Count > 0)
			return;

		_particleSystems.Clear();
		_particleSystems.AddRange(transform.GetComponentsInChildren<ParticleSystem>(true));
	}
	

	/// <summary>
	/// Applies one speed to the clip state and to each particle system's playbackSpeed: 1, 2 or 3
	/// in this class.
	/// </summary>
	private void ChangeAnimationSpeed(float speed)
	{
		GetAllParticles();

		_cardGetAnimation[ServantCardGetAnimationClipName].speed = speed;

		for(int i=0; i<_particleSystems.Count; ++i)
		{
			_particleSystems[i].playbackSpeed = speed;
		}
	}

	private void PlayVibrate()
	{
		// Only rarity 4 or 5 vibrates. Rarities 1 to 3 and any other value do nothing.
		switch(DatatableManager.GetServantRarityByUID(_uidServant))
		{
			case 1:
			case 2:
			case 3:
				break;
				
			case 4:
			case 5:
				LSUIHandler.Inst.GachaRareVibrate();
				break;
		}
	}
}
