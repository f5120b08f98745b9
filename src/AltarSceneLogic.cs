/*
 * Controls the altar scene and shares its mode with other scenes through LSUIHandler.Inst.altar:
 * the type, the great-charge and stone-effect flags, the chosen stone and the energy before a
 * charge. On entry it shows the stone thumbnail and the altar's starting energy, then plays the
 * stone blast when flagged and, in Charge mode, animates the gauge to the user's energy. A summon
 * goes from a confirm dialog to a server request and then to a servant card player. That player's
 * white-out refreshes the scene, and its hide step resumes the tutorial or re-initializes the
 * altar.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class AltarSceneLogic : LSSceneLogic
{
    [SerializeField]
    private AltarPlayer _altarPlayer;
    
    [SerializeField]
    private ItemThumbnail _summonStoneThumbnail;
    
    [SerializeField]
    private GameObject _summonStoneCoverViewObject;

    [SerializeField]
    private GameObject _playerObject;

    // Animation
    ServantCardShopPlayer _servantCardShopPlayer;
    private STParticleController _summonStoneEffect;

    /// <summary>
    /// The card player exists only after the first summon, hence the null check.
    /// </summary>
    private bool _isPlaying
    {
        get
        {
            return _altarPlayer.isPlaying ||
                   _servantCardShopPlayer != null && _servantCardShopPlayer.isPlaying;
        }
    }

    protected override void SceneInit()
    {
        base.SceneInit();

        SceneManager.Inst.SetDefaultBackbuttonDelegate();
        CustomInit();
    }
    
    /// <summary>
    /// The stone blast starts with the scene's show animation, while the charge sequence waits
    /// until that animation has ended.
    /// </summary>
    protected override void ShowAnimation(System.Action endOfShowAnimation, System.Action endedShowAnimationEvent)
    {
        PlaySummonStone();

        base.ShowAnimation(endOfShowAnimation, delegate
        {
            if (LSUIHandler.Inst.altar.type == LSUIHandler.Altar.Type.Charge)
            {
                PlayCharge();
            }
        });
    }

    /// <summary>
    /// While an animation runs, this returns the inverse of the base result and leaves the altar
    /// flags untouched. Otherwise it drops Charge back to Normal and clears the great flag, so the
    /// next entry starts in idle.
    /// </summary>
    public override bool WillHideScene()
    {
        if (_isPlaying)
        {
            return !base.WillHideScene();
        }

        if (LSUIHandler.Inst.altar.type == LSUIHandler.Altar.Type.Charge)
        {
            LSUIHandler.Inst.altar.type = LSUIHandler.Altar.Type.Normal;
        }
        LSUIHandler.Inst.altar.isGreatCharge = false;

        return base.WillHideScene();
    }

    private void CustomInit()
    {
        _summonStoneThumbnail.touchButtonDelegate = TouchSummonStoneButton;
        // The cover stays up only while a stone blast is pending; PlaySummonStone hides it shortly
        // after the blast starts.
        _summonStoneCoverViewObject.SetActive(LSUIHandler.Inst.altar.isStoneEffect);
        
        Refresh();

        // During the main tutorial the manager is told the scene is ready. Otherwise a pending
        // altar sub-tutorial may start, and whether one is now in progress is stored as the shop
        // tutorial flag.
        if (TutorialManager.Inst)
        {
            if (TutorialManager.isProgress)
            {
                TutorialManager.Inst.SetSceneInit();
            }
            else
            {
                TutorialManager.Inst.CheckAndStartSubTutorial(TutorialManager.Sub_Type.Altar);

                LSUIHandler.Inst.servantShopData.isShopTutorial = TutorialManager.isProgress;
            }
        }
    }

    /// <summary>
    /// Also run by the card player's white-out, so the thumbnail and altar show the post-summon
    /// state beneath the card reveal.
    /// </summary>
    private void Refresh()
    {
        SetSummonStoneItem(LSUIHandler.Inst.altar.idSummonStoneItem);
        PlayIdle();
    }

    /// <summary>
    /// Created once and kept hidden until a summon plays. On hide, the tutorial path resumes the
    /// tutorial and clears the shop tutorial flag. Otherwise mate 38 loads, and when it ends the
    /// altar is re-initialized with the user's energy, without animation.
    /// </summary>
    private void MakeServantShopPlayer()
    {
        if(_servantCardShopPlayer != null)
        {
            return;
        }

        _servantCardShopPlayer = ServantCardShopPlayer.Make(_playerObject.transform);
        _servantCardShopPlayer.SetWhiteOutDelegate(delegate
        {
            Refresh();
        });

        _servantCardShopPlayer.SetHideDelegate(delegate
        {
            if (TutorialManager.isProgress)
            {
                TutorialManager.Inst.Resume();
                LSUIHandler.Inst.servantShopData.isShopTutorial = false;
            }
            else
            {
                Mate.Inst.LoadMate(38, endDelegate:delegate
                {
                    int currentAltarEnergy = 0;
                    currentAltarEnergy = LSHandler.Inst.user.iAltarEnergy;

                    _altarPlayer.Init(currentAltarEnergy);
                });
            }
        });

        _servantCardShopPlayer.gameObject.SetActive(false);
    }

    /// <summary>
    /// Created once under the scene's guide object; restoring the prefab's local position after
    /// reparenting keeps its offset relative to that guide.
    /// </summary>
    private void MakeSummonStoneEffect()
    {
        if(_summonStoneEffect != null)
        {
            return;
        }

        _summonStoneEffect = Instantiate(Resources.Load<STParticleController>("prefab/animation/Altar_SummonStoneBlast01"));
        Vector3 origianlPosition = _summonStoneEffect.transform.localPosition;
        _summonStoneEffect.transform.parent = _guideObject.transform;
        _summonStoneEffect.transform.localPosition = origianlPosition;
        _summonStoneEffect.gameObject.SetActive(false);
    }

    private void ChangeFullCharge()
    {
        PlayCharge();
    }

    private void ChangeSummonStone()
    {
        PlaySummonStone();
        SetSummonStoneItem(LSUIHandler.Inst.altar.idSummonStoneItem);
    }

    /// <summary>
    /// Charge mode starts the gauge at the energy from before charging, so PlayCharge can animate
    /// from there to the current energy. Normal shows the current energy directly, and any other
    /// type starts at 0.
    /// </summary>
    private void PlayIdle()
    {
        int currentAltarEnergy = 0;
        switch (LSUIHandler.Inst.altar.type)
        {
            case LSUIHandler.Altar.Type.Normal:
            {
                currentAltarEnergy = LSHandler.Inst.user.iAltarEnergy;
            }
            break;

            case LSUIHandler.Altar.Type.Charge:
            {
                currentAltarEnergy = LSUIHandler.Inst.altar.energyBeforeCharge;
            }
            break;
        }

        _altarPlayer.Init(currentAltarEnergy);
    }

    /// <summary>
    /// The great flag is passed by value before it is cleared, so clearing it right after the call
    /// cannot change this run, and a later entry will not replay the great effect.
    /// </summary>
    private void PlayCharge()
    {
        _altarPlayer.PlayCallBackAnimation(LSHandler.Inst.user.iAltarEnergy, LSUIHandler.Inst.altar.isGreatCharge, delegate
        {
            if (TutorialManager.isProgress)
            {
                TutorialManager.Inst.Resume();
            }

            Mate.Inst.LoadMate(36);
        });

        LSUIHandler.Inst.altar.isGreatCharge = false;
    }

    /// <summary>
    /// The flag is cleared first, so the blast plays once per flag. The cover is hidden 0.1 seconds
    /// in through Invoke, which finds HideSummonStoneCoverView by name, so renaming that method
    /// stops the cover from hiding.
    /// </summary>
    private void PlaySummonStone()
    {
        if (LSUIHandler.Inst.altar.isStoneEffect)
        {
            LSUIHandler.Inst.altar.isStoneEffect = false;

            MakeSummonStoneEffect();
            Invoke("HideSummonStoneCoverView", 0.1f);
            _summonStoneEffect.Play(delegate
            {
                Mate.Inst.LoadMate(37);
            });
        }
    }

    private void HideSummonStoneCoverView()
    {
        _summonStoneCoverViewObject.SetActive(false);
    }

    /// <summary>
    /// Each servant reward adds its first value, parsed as a long, to the reveal list. Of the item
    /// rewards matching values 0 and 1, only the last one is kept.
    /// </summary>
    private void PlayServantCardShop(List<LSHandler.Reward> rewards)
    {
        List<long> idList = new List<long>();
        LSHandler.Reward rewardItem = null;
        for (int i = 0; i < rewards.Count; i++)
        {
            LSHandler.Reward reward = rewards[i];
            if (LSHandler.isCorrectReward(reward, type: "Servant"))
            {
                idList.Add(long.Parse(reward.values[0]));
            }
            else if (LSHandler.isCorrectReward(reward, type: "Item", values:new int[] {0, 1}))
            {
                rewardItem = reward;
            }
        }

        MakeServantShopPlayer();
        _servantCardShopPlayer.Play(idList, rewardItem, ServantCardShopPlayer.Type.Crystal);
    }

    private void SetSummonStoneItem(int idItem)
    {
        // An unselected stone, or one the user no longer owns, shows the blank mark. During the
        // tutorial the stone is shown even with a count of zero.
        if (idItem == 0 || (LSHandler.Inst.GetItemCount(idItem) == 0 && !TutorialManager.isProgress))
        {
            _summonStoneThumbnail.SetBlankAltarMark();
        }
        else
        {
            _summonStoneThumbnail.SetData(idItem);
        }
    }

    // button event
    private void TouchBackButton(UIButton button)
    {
        if (_isPlaying)
        {
            return;
        }

        // Clearing the selection makes the next visit open with no stone chosen.
        LSUIHandler.Inst.altar.idSummonStoneItem = 0;
        SceneManager.Inst.BackSceneAsync();
    }
    
    private void TouchEnergyButton(UIButton button)
    {
        if (_isPlaying)
        {
            return;
        }

        if (LSHandler.Inst.user.isAltarEnergyFull3)
        {
            SSAlertView.ShowConfirmAlertView(UIText.ALTAR_FULL_ENERGY);
        }
        else
        {
            SceneManager.Inst.LoadSceneAsync("Charge");
        }
    }

    private void TouchSummonStoneButton(UIButton button)
    {
        if (_isPlaying)
        {
            return;
        }

        List<LSHandler.Item> summonItemList = LSHandler.Inst.items.Values.ToList();
        // Only summon-type items with a positive count qualify; the MyItem scene then opens in
        // stone-selection mode.
        summonItemList = summonItemList.FindAll(item => (DatatableManager.GetItemType(item.idItem) == (int)DTItem.ItemType.SUMMONITEM && item.iCount > 0));
        if (summonItemList.Count == 0)
        {
            SSAlertView.ShowConfirmAlertView(UIText.ALTAR_EMPTY_SUMMON_STONE_MESSAGE);
            return;
        }

        LSUIHandler.Inst.itemData.myItemType = LSUIHandler.ItemData.MyItemType.SelectSummonStone;
        SceneManager.Inst.LoadSceneAsync("MyItem");
    }

    private void TouchSummonButton(UIButton button)
    {
        if (_isPlaying)
        {
            return;
        }
        
        if (LSUIHandler.Inst.altar.idSummonStoneItem == 0)
        {
            SSAlertView.ShowConfirmAlertView(UIText.ALTAR_SELECT_SUMMON_STONE_MESSAGE);
            return;
        }

        // Whether there is enough energy is decided by the datatable check for the chosen stone.
        if (!DatatableManager.GetIsAbleSummon(LSUIHandler.Inst.altar.idSummonStoneItem))
        {
            SSAlertView.ShowConfirmAlertView(UIText.ALTAR_SHORT_ENERGY);
            return;
        }

        string confirmMessage = LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.ALTAR_SUMMON_CONFIRM_MESSAGE), DatatableManager.GetItemName(LSUIHandler.Inst.altar.idSummonStoneItem));
        SSAlertView.ShowConfirmCancelAlertView(confirmMessage, delegate(UIAlertView alertView)
        {
            DoSummon();
        });
    }

    private void DoSummon()
    {
        SceneManager.Inst.ShowLoadingView(0.3f);
        // Recorded before the request, while the user's energy still holds its pre-summon value.
        LSUIHandler.Inst.altar.energyBeforeSummon = LSHandler.Inst.user.iAltarEnergy;
        
        if (TutorialManager.isProgress)
        {
            // Tutorial summons go through a flag request instead of a real altar summon; both
            // paths end in DoSummonResult.
            LSHandler.Inst.doFlagSet("tutorialSummon", 2, delegate (object doFlagSetResult)
            {
                DoSummonResult(doFlagSetResult);
            });
        }
        else
        {
            LSHandler.Inst.doAltarSummon(LSUIHandler.Inst.altar.idSummonStoneItem, delegate (object doAltarSummonResult)
            {
                DoSummonResult(doAltarSummonResult);
            });
        }
    }

    /// <summary>
    /// A null result means success, but the reveal plays and the selection clears only when the
    /// first reward is a servant matching values 0. A non-null result is shown as an error message.
    /// </summary>
    private void DoSummonResult(object result)
            {
                SceneManager.Inst.HideLoadingView();
                if (result == null)
                {
            var reward = LSHandler.Inst.rewards[0];
            if (LSHandler.isCorrectReward(reward, type: "Servant", values:new int[] {0}))
            {
                LSUIHandler.Inst.altar.idSummonStoneItem = 0;
                PlayServantCardShop(LSHandler.Inst.rewards);
            }
        }
        else
                {
            SSAlertView.ShowConfirmAlertView((string) result);
                }
            }
    
    private void TouchHelpButton(UIButton button)
    {
        if (_isPlaying)
        {
            return;
        }

        if (TutorialManager.Inst != null)
        {
            TutorialManager.Inst.StartSubTutorial(TutorialManager.Sub_Type.AltarHelp);
        }
    }
}
