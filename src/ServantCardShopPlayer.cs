/*
 * Plays the card reveal sequence after a servant draw: one card for each queued servant UID, then
 * an optional item reward, after which it hides itself. Play picks the opening clip, takes the UID
 * list and starts the first card. Each tap either speeds the running animation up to five times
 * normal or, once it has stopped, calls Hide. Hide then moves on to the next card with the
 * follow-up clip, shows the reward, or closes. Per-card visuals such as rarity stars, voice,
 * vibration, caption and the brag button are started through FireEvent by event type. Rarity star
 * players are created on first need and cached by rarity for the rest of the sequence.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using STExtensions;

  public class ServantCardShopPlayer : MonoBehaviour
  {
    /// <summary>
    /// The first clip opens crystal draws, the second opens gold or ticket draws, and the third
    /// plays for every later card.
    /// </summary>
    private const string ServantCardShop1AnimationClipName = "Gacha01";
    private const string ServantCardShop2AnimationClipName = "Gacha02";
    private const string ServantCardShop3AnimationClipName = "Gacha03";

    public enum Type
    {
      Crystal,
      GoldOrTicket,
    }

    [SerializeField]
    private Animation _cardShopAnimation = null;

    [SerializeField]
    private UIImageView _cardImageView = null;

    [SerializeField]
    private GameObject _rarityObject = null;
    [SerializeField]
    private List<GameObject> _rarityEffects = null;
    [SerializeField]
    private GameObject _highRarityEffect = null;

    [SerializeField]
    private UILabel _getCaptionLabel = null;

    [SerializeField]
    private UIButton _snsBragButton = null;

    [SerializeField]
    private BattleRewardItem _battleRewardItem = null;

    /// <summary>
    /// Remaining servants to reveal. This is the caller's own list, and SetServant removes entries
    /// from its front, so the caller's list empties as cards are shown.
    /// </summary>
    private List<long> _uidServants = null;
    private long _currentUidServant;
    /// <summary>
    /// Reward shown after the last card. Hide clears it once it has been shown.
    /// </summary>
    private LSHandler.Reward _itemReward = null;

    private string _animationClipName = null;

    /// <summary>
    /// Star players cached by rarity value and created only once each.
    /// </summary>
    private Dictionary<int, ServantRarityPlayer> _rarityPlayers = new Dictionary<int, ServantRarityPlayer>();
    private List<ParticleSystem> _particleSystems = new List<ParticleSystem>();

    /// <summary>
    /// True while a clip or the reward is running. While it is true, taps speed the animation up
    /// instead of hiding.
    /// </summary>
    private bool   _isPlaying = false;
    public bool isPlaying
    {
      get
      {
        return _isPlaying;
      }
    }

    private System.Action _whiteOutDelegate = null;
    private System.Action _hideDelegate = null;

    private GameObject _rarity2Effect
    {
      get
      {
        // Rarity effects are mapped by list index, from index 0 for rarity 2 up to index 3 for
        // rarity 5. A missing index yields null.
        return _rarityEffects.ContainsIndex(0) ? _rarityEffects[0] : null;
      }
    }
    private GameObject _rarity3Effect
    {
      get
      {
        return _rarityEffects.ContainsIndex(1) ? _rarityEffects[1] : null;
      }
    }
    private GameObject _rarity4Effect
    {
      get
      {
        return _rarityEffects.ContainsIndex(2) ? _rarityEffects[2] : null;
      }
    }
    private GameObject _rarity5Effect
    {
      get
      {
        return _rarityEffects.ContainsIndex(3) ? _rarityEffects[3] : null;
      }
    }


    public static ServantCardShopPlayer Make(Transform parent)
    {
      var player = Instantiate(
        Resources.Load<ServantCardShopPlayer>("prefab/animation/ServantCardShopPlayer"));

      // Setting transform.parent keeps the world position, so the prefab's own local position is
      // saved first and restored under the new parent.
      var localPosition = player.transform.localPosition;
      player.transform.parent = parent;
      player.transform.localPosition = localPosition;

      return player;
    }

    public void SetWhiteOutDelegate(System.Action whiteOutDelegate)
    {
      _whiteOutDelegate = whiteOutDelegate;
    }

    public void SetHideDelegate(System.Action hideDelegate)
    {
      _hideDelegate = hideDelegate;
    }

    public void Play(List<long> uidServants, LSHandler.Reward itemReward, Type animationType)
    {
      _battleRewardItem.gameObject.SetActive(false);

      // ガチャ演出再生
      _animationClipName = ServantCardShop1AnimationClipName;
      // Any type other than the two listed keeps the first clip.
      switch (animationType)
      {
        case Type.Crystal:
          _animationClipName = ServantCardShop1AnimationClipName;
          break;
        case Type.GoldOrTicket:
          _animationClipName = ServantCardShop2AnimationClipName;
          break;
      }

      _uidServants = uidServants;
      _itemReward = itemReward;

      // Init runs before SetServant so the old card image is cleared before the new texture loads.
      Init();
      SetServant();

      SoundManager.Inst.PlayEffect(SoundEffect.N_CARD_GACHA);

      StartCoroutine(PlayAnimation());
    }

    private void Next()
    {
      Init();
      SetServant();

      // Every card after the first uses the third clip and skips the restart toggle in
      // PlayAnimation.
      _animationClipName = ServantCardShop3AnimationClipName;

      StartCoroutine(PlayNextAnimation());
    }

    private void SetServant()
    {
      // With an empty list it returns, and the previous card's UID stays current.
      if (_uidServants.Count <= 0)
        return;

      _currentUidServant = _uidServants[0];
      _uidServants.RemoveAt(0);

      SetCardImageView();
      SetRarity();
      SetRarityEffect();
    }

    private void SetCardImageView()
    {
      ResourceManager.Inst.LoadTexture(DatatableManager.GetServantImageNameByUID(_currentUidServant, ServantImageType.Card), (Texture texture) => {
        _cardImageView.image = texture;
      });
    }

    private void SetRarity()
    {
      foreach (var kvp in _rarityPlayers)
      {
        kvp.Value.gameObject.SetActive(false);
      }

      // Hides every cached player, then creates one for a rarity not seen yet. The new player
      // stays hidden until ShowRarity plays it. A rarity outside 1 to 5 loads StarClass01 but is
      // cached under its own value.
      var rarity = DatatableManager.GetServantRarityByUID(_currentUidServant);

      if (_rarityPlayers.ContainsKey(rarity))
        return;

      var rarityPlayerPath = "prefab/animation/StarClass01";
      switch (rarity) {
        case 1:
          rarityPlayerPath = "prefab/animation/StarClass01";
          break;
        case 2:
          rarityPlayerPath = "prefab/animation/StarClass02";
          break;
        case 3:
          rarityPlayerPath = "prefab/animation/StarClass03";
          break;
        case 4:
          rarityPlayerPath = "prefab/animation/StarClass04";
          break;
        case 5:
          rarityPlayerPath = "prefab/animation/StarClass05";
          break;
      }

      var rarityPlayer = Instantiate(
        Resources.Load<ServantRarityPlayer>(rarityPlayerPath));

      rarityPlayer.transform.parent           = _rarityObject.transform;
      // Centers the new player under _rarityObject.
      rarityPlayer.transform.localPosition    = new Vector3(0, 0, 0);
      rarityPlayer.gameObject.SetActive(false);

      _rarityPlayers[rarity] = rarityPlayer;
    }

    private void SetRarityEffect()
    {
      for (var i = 0; i < _rarityEffects.Count; i++)
      {
        if (_rarityEffects[i] == null)
          continue;

        // Turns off every non-null effect before enabling the one for the current rarity.
        _rarityEffects[i].SetActive(false);
      }

      var rarity = DatatableManager.GetServantRarityByUID(_currentUidServant);
      switch (rarity)
      {
        case 2:
          if (_rarity2Effect != null)
            _rarity2Effect.gameObject.SetActive(true);
          break;
        case 3:
          if (_rarity3Effect != null)
            _rarity3Effect.gameObject.SetActive(true);
          break;
        case 4:
          if (_rarity4Effect != null)
            _rarity4Effect.gameObject.SetActive(true);
          break;
        case 5:
          if (_rarity5Effect != null)
            _rarity5Effect.gameObject.SetActive(true);
          break;
      }

      // The high-rarity effect shows only for rarities 4 and 5.
      _highRarityEffect.SetActive(rarity > 3);
    }

    private void Hide()
    {
      // Order of steps: the next card if any remain, otherwise the reward once, otherwise close.
      VoiceManager.Inst.StopAllVoice();
      if (_uidServants != null && _uidServants.Count > 0)
      {
        Next();
      }
      else if (_itemReward != null)
      {
        // _isPlaying stays true until the reward's callback, so a tap during the reward speeds up
        // instead of closing.
        _isPlaying = true;
        _battleRewardItem.ShowReward(_itemReward,()=>{
          _isPlaying = false;
        });

       // Cleared so that the following Hide closes the player.
       _itemReward = null;
      }
      else
      {
        if (_hideDelegate != null)
        {
          _hideDelegate();
        }
        gameObject.SetActive(false);

        // Runs after the hide delegate and after this object is deactivated.
        SceneManager.Inst.ReleaseResource();
      }
    }

    private void Init()
    {
      _isPlaying = false;
      _snsBragButton.gameObject.SetActive(false);
      _cardImageView.image = null;
      _getCaptionLabel.gameObject.SetActive(false);
      // Reactivates the object, which Hide may have turned off in an earlier sequence.
      gameObject.SetActive(true);
    }

    private void GetAllParticles()
    {
      // The list is collected once, including inactive children, and later calls keep it. Rarity
      // players created after that point are sped up through their own SetSpeed.
      if (_particleSystems.Count > 0)
        return;

      _particleSystems.Clear();
      _particleSystems.AddRange(transform.GetComponentsInChildren<ParticleSystem>(true));
    }

    private IEnumerator PlayAnimation()
    {
      _isPlaying = true;
      // Switches the object off for one frame and back on before the clip starts.
      _cardShopAnimation.gameObject.SetActive(false);
      yield return 0;
      _cardShopAnimation.gameObject.SetActive(true);
      // Resets the speed to normal in case a tap left it at 5 during a previous card.
      AnimationSpeedDown();

      _cardShopAnimation.Play(_animationClipName);
      // The coroutine waits one frame at a time until the clip ends, then clears _isPlaying so the
      // next tap hides.
      while (_cardShopAnimation.isPlaying)
      {
        yield return 0;
      }
      _isPlaying = false;

      var rarity = DatatableManager.GetServantRarityByUID(_currentUidServant);
      AnimationSpeedDown();
    }

    private IEnumerator PlayNextAnimation()
    {
      _isPlaying = true;
      AnimationSpeedDown();

      _cardShopAnimation.Play(_animationClipName);
      while (_cardShopAnimation.isPlaying)
      {
        yield return 0;
      }
      _isPlaying = false;
      AnimationSpeedDown();
    }

    private void AnimationSpeedUp()
    {
      ChangeAnimationSpeed(5f);
    }

    private void AnimationSpeedDown()
    {
      ChangeAnimationSpeed(1f);
    }

    private void ChangeAnimationSpeed(float speed)
    {
      // Sets the current clip, every cached particle system and every rarity player to the same
      // speed: 5 while the user taps through, 1 otherwise. _animationClipName must name a clip of
      // _cardShopAnimation.
      GetAllParticles();

      _cardShopAnimation[_animationClipName].speed = speed;

      for (int i = 0; i < _particleSystems.Count; i++)
      {
        _particleSystems[i].playbackSpeed = speed;
      }

      foreach (var kvp in _rarityPlayers)
      {
        kvp.Value.SetSpeed(speed);
      }
    }

    private void TapBlockUpView(UITapGestureRecognizer tapGestureRecognizer)
    {
      if (_isPlaying == false)
      {
        Hide();
      }
      else
      {
        AnimationSpeedUp();
      }
    }

    private void TouchFacebookBragButton(UIButton button)
    {
      PopupManager.Inst.ShowSNSPopup(_currentUidServant);
    }

    #region AnimationEvent

    private void FireEvent(SSAnimationEventer.EventType eventType)
    {
      switch (eventType)
      {
        case SSAnimationEventer.EventType.Shop_CardShop_WhiteOut:
          InvokeWhiteOut();
          break;
        case SSAnimationEventer.EventType.SNS_Show_Brag_Button:
          TutorialResume();
          ShowSNSButton();
          break;
        case SSAnimationEventer.EventType.CardGet_Play_Voice:
          PlayServanrGetVoice();
          break;
        case SSAnimationEventer.EventType.CardGet_Show_StarClass:
          ShowRarity();
          break;
        case SSAnimationEventer.EventType.CardGet_Play_Vibrate:
          PlayVibrate();
          break;
        case SSAnimationEventer.EventType.CardGet_Show_Caption:
          SetGetCaptionLabel();
          break;
      }
    }

    private void InvokeWhiteOut()
    {
      if (_whiteOutDelegate != null)
      {
        _whiteOutDelegate();
      }
    }

    private void TutorialResume()
    {
        // Copies the shop tutorial flag and resumes the tutorial at most once, clearing the flag
        // so later cards do not resume it again.
        TutorialManager.isProgress = LSUIHandler.Inst.servantShopData.isShopTutorial;
        if (TutorialManager.isProgress)
        {
            TutorialManager.Inst.Resume();
            LSUIHandler.Inst.servantShopData.isShopTutorial = false;
        }
    }

    private void ShowSNSButton()
    {
      // The brag button appears only for rarity 4 and above. It sits lower, at -565, when the
      // servant has a get voice, whose caption then fills the label; otherwise it sits at -460.
      if (DatatableManager.GetServantRarityByUID(_currentUidServant) > 3)
      {
        _snsBragButton.gameObject.SetActive(true);
		if (DatatableManager.GetIsServantVoiceByUID(_currentUidServant, VoiceType.Get))
        {
          _snsBragButton.transform.localPosition = new Vector3(
          _snsBragButton.transform.localPosition.x, -565f, _snsBragButton.transform.localPosition.z);
        }
        else
        {
          _snsBragButton.transform.localPosition = new Vector3(
          _snsBragButton.transform.localPosition.x, -460f, _snsBragButton.transform.localPosition.z);
        }
      }
    }

    private void PlayServanrGetVoice()
    {
        VoiceManager.Inst.PlayVoiceByUID(_currentUidServant, VoiceType.Get);
    }

    private void ShowRarity()
    {
      var rarity = DatatableManager.GetServantRarityByUID(_currentUidServant);
      // Plays only a player that SetRarity has cached. Rarities 1 to 3 share one sound.
      if (_rarityPlayers.ContainsKey(rarity))
      {
        _rarityPlayers[rarity].Play();

        switch (rarity)
        {
          case 1:
          case 2:
          case 3:
            SoundManager.Inst.PlayEffect(SoundEffect.N_CARD_3STAR);
            break;
          case 4:
            SoundManager.Inst.PlayEffect(SoundEffect.N_CARD_4STAR);
            break;
          case 5:
            SoundManager.Inst.PlayEffect(SoundEffect.N_CARD_5STAR);
            break;
        }
      }
    }

    private void PlayVibrate()
    {
      var rarity = DatatableManager.GetServantRarityByUID(_currentUidServant);
      // Vibrates only for rarities 4 and 5.
      switch (rarity)
      {
        case 1:
        case 2:
        case 3:
          break;
        case 4:
        case 5:
          LSUIHandler.Inst.GachaRareVibrate ();
          break;
      }
    }

    private void SetGetCaptionLabel()
    {
      // The caption is shown only when the servant has a get voice, and is hidden otherwise.
      if (DatatableManager.GetIsServantVoiceByUID(_currentUidServant, VoiceType.Get))
      {
        _getCaptionLabel.gameObject.SetActive(true);
        _getCaptionLabel.text = DatatableManager.GetServantVoiceCaptionByUID(_currentUidServant, VoiceType.Get);
      }
      else
      {
        _getCaptionLabel.gameObject.SetActive(false);
      }
    }

    #endregion
  }
