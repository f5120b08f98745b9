/*
 * Plays the full-screen servant change result. Play resets the view, loads the before and after
 * card textures and runs the "Change01" animation in a coroutine, and taps are ignored until it
 * finishes. Each later tap shows one queued item reward, and the tap after the last one calls the
 * hide delegate and deactivates the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ServantChangePlayer : MonoBehaviour {
	
	private const string ServantChangeAnimationClipName = "Change01";
	
	[SerializeField] private Animation _servantChangeAnimation;
	[SerializeField] private UIImageView _beforeImageView;
	[SerializeField] private UIImageView _afterImageView;
	[SerializeField] private UIButton _snsBragButton;
	[SerializeField] private BattleRewardItem _rewardItemView;

	private long _uidAfterServant;
	
	/// <summary>
	/// True while the animation or a reward view is showing; TapBlockUpView drops taps while it is
	/// set.
	/// </summary>
	private bool _isPlaying;

	System.Action _hideDelgate;
	
	private List<LSHandler.Reward> _rewardItems = new List<LSHandler.Reward>();

	public void SetHideDelegate (System.Action hideDelegate) {
		_hideDelgate = hideDelegate;
	}
	
	public void Play (int idBeforeServant, long uidAfterServant, List<LSHandler.Reward> rewardItems) {
		Init ();
		_uidAfterServant = uidAfterServant;
		_rewardItems.Clear();
		// Rewards are copied into the player's own list, which Hide consumes from the front.
		_rewardItems.AddRange (rewardItems);

		int idAfterServant = 0;
		// If the uid is not an owned servant, the after card is loaded for id 0.
		if (LSHandler.Inst.servants.ContainsKey (_uidAfterServant)) {
			idAfterServant = LSHandler.Inst.servants [_uidAfterServant].idServant;
		}

		ResourceManager.Inst.LoadTexture(DatatableManager.GetServantImageNameByID(idBeforeServant, ServantImageType.Card), delegate(Texture texture) {
			_beforeImageView.image = texture;
		});
		ResourceManager.Inst.LoadTexture(DatatableManager.GetServantImageNameByID(idAfterServant, ServantImageType.Card), delegate(Texture texture) {
			_afterImageView.image = texture;
		});
		
		SoundManager.Inst.PlayEffect(SoundEffect.N_CHANGE_SERVANT);
		
		StartCoroutine (PlayAnimation());
	}

	public void Skip () {
		// Skip takes the same path as a tap, so it does nothing while the animation or a reward is
		// playing.
		TapBlockUpView(null);
	}

	private void Hide () {
		// One reward per tap: the first is shown and removed, and taps stay blocked until its view
		// reports back.
		if (_rewardItems.Count > 0) {
			_isPlaying = true;
			_rewardItemView.ShowReward (_rewardItems[0], delegate {
				_isPlaying = false;
				Mate.Inst.LoadMate(31);
			});

			_rewardItems.RemoveAt (0);
		} else {
			if (_hideDelgate != null) {
					_hideDelgate();
					Mate.Inst.LoadMate(31);
				}

			gameObject.SetActive(false);
		}
	}

	private void Init () {

		// 상태 초기화
		_isPlaying = false;

		// 텍스쳐 초기화
		_beforeImageView.image = null;
		_afterImageView.image = null;

		_snsBragButton.gameObject.SetActive(false);
		
		gameObject.SetActive(true);
	}

	private IEnumerator PlayAnimation() {
		// 광원이 빛나는 에니메이션을 수행
		_isPlaying = true;
		
		// 프레임 지연을 통한 시간 차이.
		yield return 0;

		_servantChangeAnimation.Play(ServantChangeAnimationClipName);
		// Polls each frame until the clip ends; only then are taps accepted.
		while (_servantChangeAnimation.isPlaying) {
			yield return 0;
		}
		_isPlaying = false;
	}

	private void FireEvent(SSAnimationEventer.EventType eventType) {
		// Only SNS_Show_Brag_Button is acted on; other event types are ignored.
		switch (eventType) {
			case SSAnimationEventer.EventType.SNS_Show_Brag_Button:
				ShowSNSButton();
				break;
			default:
				break;
		}
	}

	#region Touch Action
	
	private void TapBlockUpView (UITapGestureRecognizer tapGestureRecognizer) {
		
		if (_isPlaying) {
			return;
		}
		
		Hide ();
	}

	private void TouchFacebookBragButton (UIButton button) {
		PopupManager.Inst.ShowSNSPopup (_uidAfterServant);
	}	
	#endregion
	
	// 애니메이션.
	
	void ShowSNSButton () {
		// Rarity above 3 shows the brag button: 4 shows it, 3 does not.
		if (DatatableManager.GetServantRarityByUID(_uidAfterServant) > 3) {
			_snsBragButton.gameObject.SetActive(true);
		}
	}

}
