/*
 * Plays a minigame's reward-card and fail animations over a tap-catching view and reports when
 * each is done. PlayRewardLWF loads the reward and rare animations and hooks their frame events
 * once, then sets the servant's card, grade image and texts and plays. When the reward animation
 * ends, a tap on _tapView hides it and runs the stored reward callback. PlayFailLWF loads its
 * animation once in the same way; its end hides the view and runs the fail callback without
 * waiting for a tap.
 */
using System.Collections.Generic;
using UnityEngine;

public class FondForestLWFLoader : MonoBehaviour
{
    [SerializeField]
    SimpleLwfObject _rewardLwf = null;
    [SerializeField]
    SimpleLwfObject _failLwf = null;
    [SerializeField]
    SimpleLwfObject _rareLwf = null;

    [SerializeField]
    UIView _tapView = null;

    /// <summary>
    /// Five grade images, filled in Awake before any animation can use them.
    /// </summary>
    List<string> CardRarityImageName = new List<string>();

    System.Action _endOfRewardLwf;
    System.Action _endOfFailLwf;
    System.Action _gameButtonAnimationOfFail;

    bool _initReward = false;
    bool _initfail = false;

    int _idServant = 0;
    int _servantRarity = 0;

    /// <summary>
    /// Set only after the reward animation has ended, so earlier taps are ignored.
    /// </summary>
    bool _isAbleTap = false;

    private void Awake()
    {
        CardRarityImageName.Add(DatatableManager.GetUIImage(UIImageEnum.REWARD_CARD_GRADE_01));
        CardRarityImageName.Add(DatatableManager.GetUIImage(UIImageEnum.REWARD_CARD_GRADE_02));
        CardRarityImageName.Add(DatatableManager.GetUIImage(UIImageEnum.REWARD_CARD_GRADE_03));
        CardRarityImageName.Add(DatatableManager.GetUIImage(UIImageEnum.REWARD_CARD_GRADE_04));
        CardRarityImageName.Add(DatatableManager.GetUIImage(UIImageEnum.REWARD_CARD_GRADE_05));
    }

    public void PlayRewardLWF(int idServant, System.Action endOfRewardLWF)
    {
        _tapView.gameObject.SetActive(true);
        _isAbleTap = false;
        // Animations are loaded and handlers registered only on the first call; later calls only
        // change textures and text.
        if (_initReward == false)
        {
            _rareLwf.LoadLWF();
            _rewardLwf.LoadLWF();

            #region LWF Function
            _rewardLwf.AddEventHandler("rare", PlayRareEffect);
            _rewardLwf.AddEventHandler("sort_voice", CheckVoice);
            _rewardLwf.AddEventHandler("playvoice_get", PlayVoice);
            _rewardLwf.AddEventHandler("playsound_get", PlayGetSound);
            _rewardLwf.AddEventHandler("playsound_UI_MiniGame_Heart", PlayHeartSound);
            #endregion

            _initReward = true;
        }
        _idServant = idServant;
        // Rarity 1..5 becomes index 0..4, clamped to the list bounds; an index above 2 is treated
        // as rare by the sound and effect handlers.
        _servantRarity = DatatableManager.GetServantRarityByID(_idServant) - 1;
        if (_servantRarity < 0)
        {
            _servantRarity = 0;
        }
        else if (_servantRarity >= CardRarityImageName.Count)
        {
            _servantRarity = CardRarityImageName.Count - 1;
        }
        _rewardLwf.ChangeTexture("reward_card", DatatableManager.GetServantImageNameByID(_idServant, ServantImageType.Card));
        _rewardLwf.ChangeTexture("reward_card_title_atlas", CardRarityImageName[_servantRarity]);
        _rewardLwf.SetText("_text_charname01", DatatableManager.GetServantNameByID(_idServant));
        _rewardLwf.SetText("_text_string01", DatatableManager.GetServantVoiceCaptionByID(_idServant, VoiceType.Get));
        _rewardLwf.Play();

        _endOfRewardLwf = endOfRewardLWF;
    }

    public void PlayFailLWF(System.Action gameButtonAnimationOfFail, System.Action endOfFailLWF)
    {
        _tapView.gameObject.SetActive(true);
        if (_initfail == false)
        {
            _failLwf.LoadLWF();

            #region LWF Function
            // The fail animation triggers the caller's game-button animation at one of its frames.
            _failLwf.AddEventHandler("playanimation_UI_GameButton", PlayFailGameButtonAnimation);
            _failLwf.AddEventHandler("playsound_UI_MiniGame_Heart", PlayHeartSound);
            #endregion

            _initfail = true;
        }
        _failLwf.Play();

        _endOfFailLwf = endOfFailLWF;
        _gameButtonAnimationOfFail = gameButtonAnimationOfFail;
    }

    private void PlayFailGameButtonAnimation(LWF.Movie moive, LWF.Button button)
    {
        if (_gameButtonAnimationOfFail != null)
        {
            _gameButtonAnimationOfFail();
        }
    }

    private void PlayRareEffect(LWF.Movie moive, LWF.Button button)
    {
        // The rare effect and optional vibration play only for an index above 2; the achievement
        // is reported for every rarity, using the clamped value.
        if (_servantRarity > 2)
        {
            if (LSUIHandler.Inst.gameSettingData.enableGachaRareVibration)
            {
                Handheld.Vibrate();
            }
            _rareLwf.Play();
        }
        STUserPlatformService.UnlockingGetCardAchievement(_servantRarity + 1);
    }

    private void CheckVoice(LWF.Movie moive, LWF.Button button)
    {
        // Without subtitles or a Get voice, the reward ends at this frame, which opens the view to
        // taps.
        if (LSUIHandler.Inst.gameSettingData.enableVoiceSubtitle == false || DatatableManager.GetIsServantVoiceByID(_idServant, VoiceType.Get) == false)
        {
            EndOfReward();
        }
    }

    private void PlayHeartSound(LWF.Movie moive, LWF.Button button)
    {
        SoundManager.Inst.PlayEffect(SoundEffect.FOND_FOREST_HEART);
    }

    private void PlayVoice(LWF.Movie moive, LWF.Button button)
    {
        VoiceManager.Inst.PlayVoiceByID(_idServant, VoiceType.Get);
    }

    private void PlayGetSound(LWF.Movie moive, LWF.Button button)
    {
        if (_servantRarity > 2)
        {
            SoundManager.Inst.PlayEffect(SoundEffect.CARD_GET_RARE);
        }
        else
        {
            SoundManager.Inst.PlayEffect(SoundEffect.CARD_GET_NORMAL);
        }
    }

    private void PlaySuccessSound(LWF.Movie movie, LWF.Button button)
    {
        SoundManager.Inst.PlayEffect(SoundEffect.FOND_FOREST_HEART_SUCCESS);
    }

    private void PlayFailSound(LWF.Movie movie, LWF.Button button)
    {
        SoundManager.Inst.PlayEffect(SoundEffect.FOND_FOREST_HEART_FAIL);
    }

    private void EndOfReward()
    {
        // The tap view stays active here, so the reward callback waits for TapView.
        _isAbleTap = true;
        _rewardLwf.Stop(false);
    }

    private void EndOfFail()
    {
        _tapView.gameObject.SetActive(false);
        _failLwf.Stop();

        if (_endOfFailLwf != null)
        {
            _endOfFailLwf();
        }
    }
    private void EndOfRare()
    {
        _rareLwf.Stop();
    }

    private void TapView(UITapGestureRecognizer tapGestureRecognizer)
    {
        if(_isAbleTap == false)
        {
            return;
        }

        // Cleared first so a second tap cannot run the reward callback twice.
        _isAbleTap = false;
       
        _tapView.gameObject.SetActive(false);
        _rewardLwf.Stop();

        if (_endOfRewardLwf != null)
        {
            _endOfRewardLwf();
        }
    }

    /// <summary>
    /// Replaces placeholder texture names in the loaded LWF data with the minigame UI image, the
    /// current grade image and the rare effect image.
    /// </summary>
    private void LWFDataCallback(LWF.Data data)
    {
        foreach (LWF.Format.Texture texture in data.textures)
        {
            if(texture.filename == "fondforest")
            {
                texture.filename = DatatableManager.GetUIImage(UIImageEnum.FOND_FOREST_UI);
            }
            else if(texture.filename == "reward_card_title_atlas")
            {
                texture.filename = CardRarityImageName[_servantRarity];
            }
            else if(texture.filename == "rare_atlas")
            {
                texture.filename = DatatableManager.GetUIImage(UIImageEnum.REWARD_CARD_RARE_EFFECT);
            }          
        }
    }

    /// <summary>
    /// Matches the finished animation by object reference and routes it to its end handler.
    /// </summary>
    private void EndOfLwf(SimpleLwfObject lwf)
    {
        if (lwf == _rewardLwf)
        {
            EndOfReward();
        }
        else if (lwf == _failLwf)
        {
            EndOfFail();
        }
        else if (lwf == _rareLwf)
        {
            EndOfRare();
        }
    }
}
