/*
 * Plays a servant card reward animation, then shows any item rewards one at a time through
 * battleRewardItem. Init loads data for a servant UID. On the first call it builds the animations
 * and their event handlers; on later calls it only swaps textures and text. Play starts the card.
 * The card's end, reached from the animation finishing, the sort_voice frame, Next or the skip
 * button, goes through EndOfRewardCardAnimation. Once no item rewards remain, EndOfAnimation
 * either enables the skip button, fires endOfAnimationDelegate and stops, or only fires the
 * delegate, depending on isUseTouchEvent and isAutoHide.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BattleRewardCard : MonoBehaviour
{
    private const string RewardCardLwfName = "reward_card";
    private const string RewardCardRareEffectLwfName = "rare";

    [SerializeField]
    SimpleLwfObject lwfRewardCard = null;
    [SerializeField]
    SimpleLwfObject lwfRewardCardRareEffect = null;
    [SerializeField]
    UIButton skipButton = null;
    [SerializeField]
    BattleRewardItem battleRewardItem = null;
    [SerializeField]
    UnityEngine.GameObject facebookButton = null;

    public bool isUseTouchEvent = false;

    public bool isAutoHide = false;

    public delegate void EndOfAnimationDelegateMethod();

    public EndOfAnimationDelegateMethod endOfAnimationDelegate = null;

    bool _isInit = false;
    bool _isPlaying = false;

    long _uidServant = 0;
    /// <summary>
    /// Zero-based rarity index into CardRarityImageName, clamped to its bounds by LoadData.
    /// </summary>
    int _servantRarityIndex = 0;

    string _currentCardImageName = string.Empty;

    /// <summary>
    /// Holds the five grade images, added only on the first Init.
    /// </summary>
    List<string> CardRarityImageName = new List<string>();

    /// <summary>
    /// Private copy of the pending item rewards; EndOfRewardCardAnimation takes them from the
    /// front.
    /// </summary>
    List<LSHandler.Reward> _itemRewards = null;

    public void Init(long uidServant, List<LSHandler.Reward> itemRewards)
    {
        // UID 0 means no card: the object is hidden, and the stored item rewards stay as they
        // were.
        if (uidServant == 0)
        {
            gameObject.SetActive(false);
            return;
        }

        if (_isInit)
        {
            ChangeUIDServant(uidServant);
        }
        else
        {
            gameObject.SetActive(true);
            // The grade list is filled before LoadData because LoadData clamps the rarity index to
            // its count.
            CardRarityImageName.Add(DatatableManager.GetUIImage(UIImageEnum.REWARD_CARD_GRADE_01));
            CardRarityImageName.Add(DatatableManager.GetUIImage(UIImageEnum.REWARD_CARD_GRADE_02));
            CardRarityImageName.Add(DatatableManager.GetUIImage(UIImageEnum.REWARD_CARD_GRADE_03));
            CardRarityImageName.Add(DatatableManager.GetUIImage(UIImageEnum.REWARD_CARD_GRADE_04));
            CardRarityImageName.Add(DatatableManager.GetUIImage(UIImageEnum.REWARD_CARD_GRADE_05));

            // LoadData runs before the animations load, so the image names that LWFDataCallback
            // substitutes are already set.
            LoadData(uidServant);

            lwfRewardCardRareEffect.LoadLWF();
            lwfRewardCard.LoadLWF();
            #region LWF Function
            lwfRewardCard.AddEventHandler(RewardCardRareEffectLwfName,
              (movie, button) =>
              {
                  // An index above 2 (rarity 4 or 5) counts as rare and gets optional vibration,
                  // the Facebook button and the rare effect. The achievement is reported for every
                  // rarity, using the clamped rarity value.
                  if (_servantRarityIndex > 2)
                  {
                      if (LSUIHandler.Inst.gameSettingData.enableGachaRareVibration)
                      {
                          Handheld.Vibrate();
                      }
                      if (facebookButton != null)
                      {
                          facebookButton.SetActive(true);
                      }
                      lwfRewardCardRareEffect.Play(0);
                  }
                  STUserPlatformService.UnlockingGetCardAchievement(_servantRarityIndex + 1);
              });
            lwfRewardCard.AddEventHandler("playvoice_get",
              (movie, button) =>
              {
                  VoiceManager.Inst.PlayVoiceByUID(_uidServant, VoiceType.Get);
              });
            lwfRewardCard.AddEventHandler("sort_voice",
              (movie, button) =>
              {
                  // When subtitles are off or the servant has no Get voice, the card ends at this
                  // frame instead of waiting for the animation to end.
                  if (LSUIHandler.Inst.gameSettingData.enableVoiceSubtitle == false || DatatableManager.GetIsServantVoiceByUID(_uidServant, VoiceType.Get) == false)
                    {
                        EndOfRewardCardAnimation();
                    }
              });
            #endregion

            lwfRewardCard.SetText("_text_charname01", DatatableManager.GetServantNameByUID(uidServant));
            lwfRewardCard.SetText("_text_string01", DatatableManager.GetServantVoiceCaptionByUID(uidServant, VoiceType.Get));

            _isInit = true;
            // The object stays hidden after setup until Play activates it.
            gameObject.SetActive(false);
        }

        if (itemRewards == null)
        {
            _itemRewards = null;
        }
        else
        {
            // Copied so that consuming rewards here does not change the caller's list.
            _itemRewards = new List<LSHandler.Reward>(itemRewards);
        }
    }

    public void Play()
    {
        if (_servantRarityIndex > 2)
        {
            SoundManager.Inst.PlayEffect(SoundEffect.CARD_GET_RARE);
        }
        else
        {
            SoundManager.Inst.PlayEffect(SoundEffect.CARD_GET_NORMAL);
        }

        gameObject.SetActive(true);
        // The skip button is shown only in touch mode and stays disabled until EndOfAnimation
        // enables it.
        skipButton.gameObject.SetActive(isUseTouchEvent);
        skipButton.isDisabled = true;
        _isPlaying = true;
        lwfRewardCard.Play();
    }

    public void Stop()
    {
        // Guarded by _isPlaying, so repeated calls act only once per Play.
        if (_isPlaying)
        {
            _isPlaying = false;
            skipButton.gameObject.SetActive(false);
            if (facebookButton != null)
            {
                facebookButton.SetActive(false);
            }
            lwfRewardCard.Stop();
            gameObject.SetActive(false);
            if (battleRewardItem != null)
            {
                battleRewardItem.HideItem();
            }
        }
    }

    /// <summary>
    /// Advances to the next item reward and returns true if any remain; otherwise it does nothing
    /// and returns false.
    /// </summary>
    public bool Next()
    {
        if (_itemRewards != null && _itemRewards.Count > 0)
        {
            EndOfRewardCardAnimation();
            return true;
        }
        else
        {
            return false;
        }
    }

    public void Pause()
    {
        lwfRewardCard.Pause();
    }

    /// <summary>
    /// With rewards pending, a tap shows the next one; otherwise it notifies the delegate and, when
    /// isAutoHide is set, stops the card.
    /// </summary>
    private void TouchSkipButton(UIButton button)
    {
        if (_itemRewards != null && _itemRewards.Count > 0)
        {
            EndOfRewardCardAnimation();
        }
        else
        {
            if (endOfAnimationDelegate != null)
            {
                endOfAnimationDelegate();
            }
            if (isAutoHide)
            {
                Stop();
                gameObject.SetActive(false);
            }

        }
    }
    private void TouchFacebookBragButton(UIButton button)
    {
        PopupManager.Inst.ShowSNSPopup(_uidServant);
    }

    /// <summary>
    /// Later Init calls reuse the loaded animation and swap the card and grade textures and both
    /// texts in place.
    /// </summary>
    private void ChangeUIDServant(long uidServant)
    {
        LoadData(uidServant);
        lwfRewardCard.ChangeTexture("reward_card_atlas", _currentCardImageName);
        lwfRewardCard.ChangeTexture("reward_card_title_atlas", CardRarityImageName[_servantRarityIndex]);
        lwfRewardCard.SetText("_text_charname01", DatatableManager.GetServantNameByUID(uidServant));
        lwfRewardCard.SetText("_text_string01", DatatableManager.GetServantVoiceCaptionByUID(uidServant, VoiceType.Get));
    }

    private void LoadData(long uidServant)
    {
        _uidServant = uidServant;
        _currentCardImageName = DatatableManager.GetServantImageNameByUID(_uidServant, ServantImageType.Card);
        // Rarity 1..5 becomes index 0..4, and out-of-range values are clamped: rarity 0 gives 0,
        // rarity 7 gives 4.
        _servantRarityIndex = DatatableManager.GetServantRarityByUID(_uidServant) - 1;
        if (_servantRarityIndex < 0)
        {
            _servantRarityIndex = 0;
        }
        else if (_servantRarityIndex >= CardRarityImageName.Count)
        {
            _servantRarityIndex = CardRarityImageName.Count - 1;
        }
    }

    /// <summary>
    /// Each call takes one pending reward and hands it to battleRewardItem, with EndOfAnimation as
    /// its completion; with none pending it goes straight to EndOfAnimation.
    /// </summary>
    private void EndOfRewardCardAnimation()
    {
        lwfRewardCard.Stop(false);
        if (_itemRewards != null && _itemRewards.Count > 0)
        {
            var reward = _itemRewards[0];
            _itemRewards.RemoveAt(0);
            if (battleRewardItem != null)
            {
                battleRewardItem.ShowReward(reward, EndOfAnimation);
            }
        }
        else
        {
            EndOfAnimation();
        }
    }

    /// <summary>
    /// isUseTouchEvent takes priority over isAutoHide; in touch mode only the skip button is
    /// enabled, and the delegate waits for a tap.
    /// </summary>
    private void EndOfAnimation()
    {
        if (isUseTouchEvent)
        {
            skipButton.isDisabled = false;
        }
        else if (isAutoHide)
        {
            if (endOfAnimationDelegate != null)
            {
                endOfAnimationDelegate();
            }
            Stop();
        }
        else
        {
            if (endOfAnimationDelegate != null)
            {
                endOfAnimationDelegate();
            }
        }
    }
    /// <summary>
    /// Replaces placeholder texture names in the loaded LWF data with the current card image, the
    /// grade image and the UI images.
    /// </summary>
    private void LWFDataCallback(LWF.Data data)
    {
        foreach (LWF.Format.Texture texture in data.textures)
        {
            if (texture.filename == "reward_card_atlas")
            {
                texture.filename = _currentCardImageName;
            }
            else if (texture.filename == "reward_card_title_atlas")
            {
                texture.filename = CardRarityImageName[_servantRarityIndex];
            }
            else if (texture.filename == "_reward_card01")
            {
                texture.filename = DatatableManager.GetUIImage(UIImageEnum.REWARD_CARD_UI_01);
            }
            else if (texture.filename == "_reward_card02")
            {
                texture.filename = DatatableManager.GetUIImage(UIImageEnum.REWARD_CARD_UI_02);
            }
            else if (texture.filename == "rare_atlas")
            {
                texture.filename = DatatableManager.GetUIImage(UIImageEnum.REWARD_CARD_RARE_EFFECT);
            }
        }
    }

    /// <summary>
    /// Tells the two animations apart by LWF name: the card ending moves on to rewards, and the
    /// rare effect ending only stops that effect.
    /// </summary>
    private void EndOfLwf(SimpleLwfObject lwf)
    {
        if (lwf.lwf.name == RewardCardLwfName)
        {
            EndOfRewardCardAnimation();
        }
        else if (lwf.lwf.name == RewardCardRareEffectLwfName)
        {
            lwfRewardCardRareEffect.Stop();
        }
    }
}
