/*
 * Plays the card-get animation for one servant, identified by UID, and then walks through any
 * extra item rewards. Play resets the view, starts an async texture load, prepares a star-class
 * player cached per rarity, shows the matching rarity effect and caption, and runs the clip in a
 * coroutine. Animation events reach FireEvent to show the share button, play the voice, start the
 * star display and vibrate. _isPlaying decides what a tap or Skip does: speed everything up while
 * true, otherwise advance to the next item reward or hide and call the hide delegate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using STExtensions;

public class ServantCardGetPlayer : MonoBehaviour
{
    [SerializeField]
    private Animation _cardGetAnimation;
    [SerializeField]
    private UIImageView _cardImageView;
    [SerializeField]
    private UIImageView _backgroundImageView;
    [SerializeField]
    private GameObject _rarityObject;
    [SerializeField]
    private List<GameObject> _rarityEffects;
    [SerializeField]
    private UILabel _getCaptionLabel;
    [SerializeField]
    private UIButton _snsBragButton;
    [SerializeField]
    private BattleRewardItem _battleRewardItem;
    private long _uidServant;
    private List<LSHandler.Reward> _itemRewards;

    private const string ServantCardGetAnimationClipName = "CardSummon01";
    /// <summary>
    /// True while the card clip or an item reward is showing; taps then speed up instead of
    /// advancing.
    /// </summary>
    private bool _isPlaying = false;
    private System.Action _hideDelegate;

    private List<ParticleSystem> _particleSystems = new List<ParticleSystem>();
    /// <summary>
    /// Star-class players keyed by rarity, created once per rarity and reused by later Play calls.
    /// </summary>
    private Dictionary<int, ServantRarityPlayer> _rarityPlayers = new Dictionary<int, ServantRarityPlayer>();

    /// <summary>
    /// Index 0 maps to rarity 2 through index 3 for rarity 5; rarity 1 has no effect. When
    /// ContainsIndex rejects the index the property is null.
    /// </summary>
    private GameObject _rarity2Effect { get { return _rarityEffects.ContainsIndex(0) ? _rarityEffects[0] : null; } }
    private GameObject _rarity3Effect { get { return _rarityEffects.ContainsIndex(1) ? _rarityEffects[1] : null; } }
    private GameObject _rarity4Effect { get { return _rarityEffects.ContainsIndex(2) ? _rarityEffects[2] : null; } }
    private GameObject _rarity5Effect { get { return _rarityEffects.ContainsIndex(3) ? _rarityEffects[3] : null; } }

    /// <summary>
    /// The prefab's local position is restored after reparenting, since setting the parent keeps
    /// world position and would otherwise change it.
    /// </summary>
    public static ServantCardGetPlayer Make(Transform parent)
    {
        ServantCardGetPlayer cardSummonPlayer = Instantiate(Resources.Load<ServantCardGetPlayer>("prefab/animation/CardSummonPlayer"));
        var p = cardSummonPlayer.transform.localPosition;
        cardSummonPlayer.transform.parent = parent;
        cardSummonPlayer.transform.localPosition = p;
        return cardSummonPlayer;
    }

    public void SetHideDelegate(System.Action hideDelegate)
    {
        this._hideDelegate = hideDelegate;
    }

    public void Play(long uidServant, List<LSHandler.Reward> itemRewards = null, bool isHideBackground = false)
    {
        Init();
        this._backgroundImageView.gameObject.SetActive(!isHideBackground);

        this._uidServant = uidServant;
        // A copy, because Hide removes entries as they are shown and the caller's list must stay
        // untouched.
        this._itemRewards = (itemRewards != null) ? new List<LSHandler.Reward>(itemRewards) : null;
        SetCardImageView();
        SetRarity();
        SetRarityEffect();
        SetGetCaptionLabel();
        SoundManager.Inst.PlayEffect(SoundEffect.N_CARD_REWARD);
        StartCoroutine(PlayAnimation());
    }

    public void Skip()
    {
        // Skip acts like a tap, but only while the player is active in the hierarchy.
        if (gameObject.activeInHierarchy)
        {
            TapBlockUpView(null);
        }
    }

    private void SetCardImageView()
    {
        ResourceManager.Inst.LoadTexture(DatatableManager.GetServantImageNameByUID(this._uidServant, ServantImageType.Card), (texture) =>
        {
            _cardImageView.image = texture;
        });
    }

    private void SetRarity()
    {
        // Every cached player is hidden first; ShowRarity later activates only the one for this
        // rarity.
        foreach (var rarityPlayerPair in _rarityPlayers)
        {
            rarityPlayerPair.Value.gameObject.SetActive(false);
        }

        int rarity = DatatableManager.GetServantRarityByUID(this._uidServant);
        // A cached player for this rarity is reused, so each prefab is loaded at most once per
        // rarity.
        if (_rarityPlayers.ContainsKey(rarity)) { return; }

        // Rarities outside 1 to 5 fall back to the one-star prefab.
        string prefabName = "prefab/animation/StarClass01";
        switch (rarity)
        {
            case 1:
                prefabName = "prefab/animation/StarClass01";
                break;
            case 2:
                prefabName = "prefab/animation/StarClass02";
                break;
            case 3:
                prefabName = "prefab/animation/StarClass03";
                break;
            case 4:
                prefabName = "prefab/animation/StarClass04";
                break;
            case 5:
                prefabName = "prefab/animation/StarClass05";
                break;
        }

        var rarityPlayer = GameObject.Instantiate(Resources.Load<ServantRarityPlayer>(prefabName));
        rarityPlayer.transform.parent = _rarityObject.transform;
        rarityPlayer.transform.localPosition = new Vector3(0f, 0f, 0f);
        // Kept hidden until the CardGet_Show_StarClass event calls ShowRarity.
        rarityPlayer.gameObject.SetActive(false);
        _rarityPlayers[rarity] = rarityPlayer;
    }

    private void SetRarityEffect()
    {
        // All effects are switched off before the current one is turned on, so effects from an
        // earlier Play do not linger.
        for (int i = 0; i < _rarityEffects.Count; ++i)
        {
            if (_rarityEffects[i] == null) continue;
            _rarityEffects[i].SetActive(false);
        }

        switch (DatatableManager.GetServantRarityByUID(this._uidServant))
        {
            case 2:
                if (this._rarity2Effect != null)
                {
                    this._rarity2Effect.gameObject.SetActive(true);
                }
                break;
            case 3:
                if (this._rarity3Effect != null)
                {
                    this._rarity3Effect.gameObject.SetActive(true);
                }
                break;
            case 4:
                if (this._rarity4Effect != null)
                {
                    this._rarity4Effect.gameObject.SetActive(true);
                }
                break;
            case 5:
                if (this._rarity5Effect != null)
                {
                    this._rarity5Effect.gameObject.SetActive(true);
                }
                break;
        }
    }

    private void SetGetCaptionLabel()
    {
        // The caption appears only when the servant has a Get voice entry; ShowSNSButton uses the
        // same check to place the share button.
        if (DatatableManager.GetIsServantVoiceByUID(this._uidServant, VoiceType.Get))
        {
            this._getCaptionLabel.gameObject.SetActive(true);
            this._getCaptionLabel.text = DatatableManager.GetServantVoiceCaptionByUID(this._uidServant, VoiceType.Get);
        }
        else
        {
            this._getCaptionLabel.gameObject.SetActive(false);
        }
    }

    private void Hide()
    {
        // Each call shows one queued reward and returns: with two rewards, the first tap after the
        // card shows reward A, the next after A finishes shows B, and the third hides the player.
        // _isPlaying stays true during each reward, so taps meanwhile only speed up animation.
        if (this._itemRewards != null && this._itemRewards.Count > 0)
        {
            _isPlaying = true;
            this._battleRewardItem.ShowReward(this._itemRewards[0], () =>
            {
                _isPlaying = false;
            });
            this._itemRewards.RemoveAt(0);
            return;
        }
        gameObject.SetActive(false);
        if (this._hideDelegate != null)
        {
            this._hideDelegate();
        }
    }

    private void Init()
    {
        this._isPlaying = false;
        this._snsBragButton.gameObject.SetActive(false);
        this._battleRewardItem.gameObject.SetActive(false);
        // Cleared so the previous card does not show while SetCardImageView's load is still
        // pending.
        this._cardImageView.image = null;
        gameObject.SetActive(true);
    }

    private IEnumerator PlayAnimation()
    {
        // Set before the one-frame wait so a tap in that frame speeds up rather than hides.
        this._isPlaying = true;
        yield return 0;
        // Resets any speed-up left over from an earlier run before the clip starts.
        this.AnimationSpeedDown();
        _cardGetAnimation.Play(ServantCardGetAnimationClipName);

        while (_cardGetAnimation.isPlaying)
        {
            yield return 0;
        }
        this._isPlaying = false;
    }

    private void TapBlockUpView(UITapGestureRecognizer tapGestureRecognizer)
    {
        if (_isPlaying == true)
        {
            this.AnimationSpeedUp();
        }
        else
        {
            Hide();
        }
    }

    private void TouchFacebookBragButton(UIButton button)
    {
        PopupManager.Inst.ShowSNSPopup(_uidServant);
    }

    // Animation Event 처리 method
    private void FireEvent(SSAnimationEventer.EventType eventType)
    {
        // Event types not listed here are ignored.
        switch (eventType)
        {
            case SSAnimationEventer.EventType.SNS_Show_Brag_Button:
                this.ShowSNSButton();
                break;
            case SSAnimationEventer.EventType.CardGet_Play_Voice:
                this.PlayServanrGetVoice();
                break;
            case SSAnimationEventer.EventType.CardGet_Show_StarClass:
                this.ShowRarity();
                break;
            case SSAnimationEventer.EventType.CardGet_Play_Vibrate:
                this.PlayVibrate();
                break;
        }
    }

    private void ShowSNSButton()
    {
        if (DatatableManager.GetIsServantVoiceByUID(this._uidServant, VoiceType.Get))
        {
            // The button sits lower when the caption is visible: -565 instead of -460.
            this._snsBragButton.transform.localPosition = new Vector3(this._snsBragButton.transform.localPosition.x, -565f, this._snsBragButton.transform.localPosition.z);
        }
        else
        {
            this._snsBragButton.transform.localPosition = new Vector3(this._snsBragButton.transform.localPosition.x, -460f, this._snsBragButton.transform.localPosition.z);
        }

        // Only rarity 4 and 5 show the share button.
        if (DatatableManager.GetServantRarityByUID(this._uidServant) > 3)
        {
            this._snsBragButton.gameObject.SetActive(true);
        }
    }

    private void PlayServanrGetVoice()
    {
        VoiceManager.Inst.PlayVoiceByUID(this._uidServant, VoiceType.Get);
    }

    private void ShowRarity()
    {
        int rarity = DatatableManager.GetServantRarityByUID(this._uidServant);

        if (_rarityPlayers.ContainsKey(rarity))
        {
            _rarityPlayers[rarity].Play();
        }

        if (_rarityPlayers.ContainsKey(rarity))
        {
            _rarityPlayers[rarity].Play();
            // Rarities 1 to 3 share one sound, 4 and 5 each have their own, and other values play
            // none.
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

    private void AnimationSpeedUp()
    {
        ChangeAnimationSpeed(3f);
    }

    private void AnimationSpeedDown()
    {
        ChangeAnimationSpeed(1f);
    }

    private void GetAllParticles()
    {
        // The list is filled once, inactive children included, and reused by later speed changes;
        // particle systems added below this object afterwards are not in it.
        if (this._particleSystems.Count > 0)
        {
            return;
        }
        this._particleSystems.Clear();
        this._particleSystems.AddRange(this.transform.GetComponentsInChildren<ParticleSystem>(true));
    }

    private void ChangeAnimationSpeed(float speed)
    {
        GetAllParticles();
        // Speed reaches the card clip, every cached particle system and every rarity player;
        // rarity players keep the value even while inactive.
        this._cardGetAnimation[ServantCardGetAnimationClipName].speed = speed;
        for (int i = 0; i < _particleSystems.Count; ++i)
        {
            _particleSystems[i].playbackSpeed = speed;
        }
        foreach (var rarityPlayer in _rarityPlayers)
        {
            rarityPlayer.Value.SetSpeed(speed);
        }
    }

    private void PlayVibrate()
    {
        // Only rarity 4 and 5 vibrate.
        switch (DatatableManager.GetServantRarityByUID(this._uidServant))
        {
            case 1:
            case 2:
            case 3:
                break;
            case 4:
                LSUIHandler.Inst.GachaRareVibrate();
                break;
            case 5:
                LSUIHandler.Inst.GachaRareVibrate();
                break;
        }
    }
}
