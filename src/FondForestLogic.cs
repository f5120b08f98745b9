/*
 * Runs the love-letter game screen, where the player shoots at the front servant to raise fondness
 * and may win that servant. Servants of the selected forest type are read from LSHandler into a
 * sorted list; the first entry is shown large and the rest go to the thumbnail rail. Touch
 * handlers start, hit, refresh and bomb; each server request reports failure as a message string
 * and success as null. After a server result, callbacks passed to Mate.Inst.LoadMate rebuild the
 * list and visuals. A full-screen touch-block view gates input while animations or server calls
 * are running.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Reports the front servant to the tooltip system, so the tooltip always describes whoever is
/// shown large.
/// </summary>
public class FondForestLogic : LSSceneLogic, TooltipEventer.IServantTooltipEventer
{
    /// <summary>
    /// Blocks input while active; _isAbleTouch toggles it instead of using a separate flag.
    /// </summary>
    [SerializeField] private UIView _touchBlockView;
    [SerializeField] private FondForestThumbnailRail _thumbnailRail;
    [SerializeField] private UILabel _remainFreeRefreshTimeLabel;
    [SerializeField] private UIImageView _freeRefreshMarkImageView;
    [SerializeField] private UIImageView _refreshIconImageView;
    [SerializeField] private UIImageLabel _refreshPriceLabel;
    [SerializeField] private UIImageLabel _costLabel;
    [SerializeField] private UIView _servantView;
    [SerializeField] private UIImageView _servantImageView;
    [SerializeField] private UIImageView _cupidServantImageView;
    [SerializeField] private UISpriteAnimationImageView _conditionSpriteAnimationImageView;
    [SerializeField] private FondForestFrontServantInfo _fondForestFrontServantInfo;
    [SerializeField] private UIImageLabel _letterCountLabel;
    [SerializeField] private UIView _startGameButton;
    [SerializeField] private UIView _hitGameButton;
    [SerializeField] private FondForestGame _game;
    [SerializeField] private FondForestShotEffector _shotEffector;
    [SerializeField] private UIView _envelopeView;
    [SerializeField] private UIView _letterView;
    [SerializeField] private GameObject _cupidComboObject;
    [SerializeField] private UIImageLabel _cupidComboImageLabel;
    [SerializeField] private UISpriteAnimationImageView _cupidComboSpriteImageView;
    [SerializeField] private STParticleController _cupidComboParticle;
    [SerializeField] private STParticleController _cupidHitParticle1;
    [SerializeField] private STParticleController _cupidHitParticle2;
    [SerializeField] private FondForestBombPopup _bombPopup;
    [SerializeField] private FondForestBombEffector _bombEffector;
    [SerializeField] private GameObject fondForestResultObject;
    [SerializeField] private FondForestServantListPopupView _servantListPopupView;
    [SerializeField] private UIButton letterbutton;
    [SerializeField] private UISlicedImageView gaugeimage;
    [SerializeField] private UISlicedImageView bonusgaugeimage;
    [SerializeField] private UIImageView gaugeback;
    [SerializeField] private UIImageView letterpaperleft;
    [SerializeField] private UIImageView letterpaperright;
    /// <summary>
    /// Indexed by the fondness level that DatatableManager.GetFondLevel returns, so it needs one
    /// entry for every level that call can produce.
    /// </summary>
    [SerializeField] private List<UISpriteAnimation> _conditionSpriteAnimation = new List<UISpriteAnimation>(); 

    /// <summary>
    /// Servants of _fondForesteType sorted by key; index 0 is the featured servant and indices 1
    /// and up feed the thumbnail rail.
    /// </summary>
    private List<LSHandler.FondForest> _fondForests = new List<LSHandler.FondForest>();
    private FondForestType _fondForesteType = FondForestType.Crystal;

    /// <summary>
    /// Interval in seconds for the repeating free-refresh countdown started in CustomInit.
    /// </summary>
    private static float updateFreeRefreshTick = 1f;
    private static Color RemainTextColor1 = new Color(1f, 1f, 1f);
    /// <summary>
    /// Second colour, used once less than a minute of the free-refresh wait remains.
    /// </summary>
    private static Color RemainTextColor2 = new Color(129f/255f, 242f/255f, 238f/255f);

    private Transform _servantTransform;
    /// <summary>
    /// Cached at scene init so each cost popup and slide-in restarts from the laid-out position
    /// rather than where the last animation left it.
    /// </summary>
    private Vector3 _originalCostLabelPosition;
    private Vector3 _originalServantPosition;
    private Vector3 _originalLetterViewPosition;
    private UIView _currentShowButton;
    private FondForestResultPlayer _fondForestResultPlayer;

    /// <summary>
    /// Derived from the touch-block view: touch is allowed exactly when that view is inactive, so
    /// the view's active state is the single source of truth.
    /// </summary>
    private bool _isAbleTouch
    {
        get
        {
            return !_touchBlockView.gameObject.activeSelf;
        }
        set
        {
            _touchBlockView.gameObject.SetActive(!value);
        }
    }

    public int GetIDTooltipServant(TooltipEventer tooltipEventer)
    {
        // An empty list yields 0 as the servant ID.
        if(_fondForests.Count > 0)
        {
            return _fondForests[0].idServant;
        }
        else
        {
            return 0;
        }
    }

    protected override void SceneInit()
    {
        base.SceneInit();

        // Routes the hardware back button through TouchBackButton so it obeys the same touch lock
        // as the on-screen button.
        SceneManager.Inst.SetBackButtonDelegate(() =>
        {
            TouchBackButton(null);
        });

        // Layout positions must be captured before CustomInit moves the envelope and letter views
        // off screen.
        _servantTransform = _servantView.transform;
        _originalCostLabelPosition = _costLabel.transform.localPosition;
        _originalServantPosition = _servantTransform.localPosition;
        _originalLetterViewPosition = _letterView.transform.localPosition;

        CustomInit();
        Mate.Inst.mateslice.ShowMateSlice();

        if (TutorialManager.Inst)
        {
            TutorialManager.Inst.CheckAndStartSubTutorial(TutorialManager.Sub_Type.FondForest);
        }
    }

    protected override void ShowAnimation(System.Action endOfShowAnimation, System.Action endedShowAnimationEvent)
    {
        base.ShowAnimation(() =>
        {
            // Slides the envelope up by its own height, undoing the downward offset CustomInit
            // applied.
            _envelopeView.ChangePositionAnimation(0.5f, _envelopeView.transform.localPosition.x, _envelopeView.transform.localPosition.y + _envelopeView.height, UIView.AnimationCurveOption.EaseOut, () =>
            {
                endOfShowAnimation();
            });

            UpdateServantImage();
            UpdateThumbnailRail(false);
        }
        , () =>
        {
            // Input is only unlocked after the base show animation has finished.
            _isAbleTouch = true;
        });
    }

    public override bool WillHideScene()
    {
        // While a game runs or input is locked, the method returns the opposite of the base
        // decision and skips hiding the servant list popup and the mate slice.
        if (_game.isGaming || !_isAbleTouch)
        {
            return !base.WillHideScene();
        }

        _servantListPopupView.Hide();
        Mate.Inst.mateslice.HideMateSlice();

        return base.WillHideScene();
    }

    private void CustomInit()
    {
        // The servant starts invisible; UpdateServantImage fades it in during the show animation.
        _servantView.alpha = 0f;

        // Both views are pushed down by their own heights so later animations can slide them up
        // into place.
        _envelopeView.transform.localPosition -= new Vector3(0, _envelopeView.height);
        _letterView.transform.localPosition -= new Vector3(0, _letterView.height);

        SetRefreshPrice();
        SetLetterCount();
        UpdateFondServant();

        // InvokeRepeating finds the method by its string name, so renaming
        // UpdateRemainFreeRefreshTime would silently stop the countdown.
        InvokeRepeating("UpdateRemainFreeRefreshTime", 0, updateFreeRefreshTick);
    }

    private void SetRefreshPrice()
    {
        _Datatable.FondForestPrice price = DatatableManager.GetFondForestPrice(_fondForesteType);

        if (price == null)
        {
            return;
        }

        // Builds the refresh icon sprite name from the lowercased price type of the current
        // forest's price row.
        _refreshIconImageView.SetTk2dImage(string.Format("fondicon_{0}", price.Renew_PriceType.ToLower()));
        _refreshPriceLabel.text = string.Format("{0}", price.Renew_PriceCount);
    }

    private void SetLetterCount()
    {
        UpdateLetterCount();
    }

    /// <summary>
    /// Reloads the servant list from LSHandler, then replays the slide-in and reverse-animates the
    /// rail; endOfAnimation runs when the servant fade-in ends.
    /// </summary>
    private void RefreshFondServant(System.Action endOfAnimation = null)
    {
        SoundManager.Inst.PlayEffect(SoundEffect.FOND_FOREST_RESET, false, true);

        UpdateFondServant();
        UpdateServantImage(endOfAnimation);
        UpdateThumbnailRail(true);
    }

    private void HideCupidAnimation()
    {
        // Stops the second hit particle and hides the sprites that PlayCupidAnimation and
        // PlayFlickerServantAnimation switched on.
        _cupidHitParticle2.Stop();
        _cupidComboSpriteImageView.gameObject.SetActive(false);
        _cupidServantImageView.gameObject.SetActive(false);
    }

    /// <summary>
    /// Rebuilds _fondForests from the shared LSHandler dictionary; sorting the keys first fixes
    /// which servant is at index 0 for a given server state.
    /// </summary>
    private void UpdateFondServant()
    {
        _fondForests.Clear();

        List<long> fondForestsKeys = LSHandler.Inst.fondForests.Keys.ToList();
        fondForestsKeys.Sort();

        for (int i = 0; i < fondForestsKeys.Count; i++)
        {
            LSHandler.FondForest fondForest = LSHandler.Inst.fondForests[fondForestsKeys[i]];

            // Only entries whose iType matches the current forest type are kept.
            if (fondForest.iType != (int)_fondForesteType)
            {
                continue;
            }

            _fondForests.Add(fondForest);
        }
    }

    /// <summary>
    /// With no servants the front info panel is cleared and the view stays transparent; otherwise
    /// the condition animation, combo counter, texture and info are set for index 0.
    /// </summary>
    private void UpdateServantImage(System.Action endOfAnimation = null)
    {
        _servantView.alpha = 0f;

        if (_fondForests.Count <= 0)
        {
            _fondForestFrontServantInfo.ResetServantInfo();
        }
        else
        {
            UpdateServantConditionSpriteAnimation(_fondForests[0], 0);
            UpdateCupidCombo(_fondForests[0]);

            ResourceManager.Inst.LoadTexture(DatatableManager.GetServantImageNameByID(_fondForests[0].idServant, ServantImageType.Battle), (texture) =>
            {
                // The same texture goes to the normal and the cupid overlay image so the flicker
                // effect matches the servant.
                _servantImageView.image = _cupidServantImageView.image = texture;
            });

            // Starts 400 units below its home position and rises back over 0.5 seconds while
            // fading in.
            _servantTransform.localPosition = new Vector3(_originalServantPosition.x, _originalServantPosition.y - 400.0f, _originalServantPosition.z);
            _servantView.ChangePositionAnimation(0.5f, _originalServantPosition.x, _originalServantPosition.y);
            _servantView.ChangeAlphaAnimation(0.5f, 1.0f, UIView.AnimationCurveOption.EaseOut, () =>
            {
                if (endOfAnimation != null)
                {
                    endOfAnimation();
                }
            });

            _fondForestFrontServantInfo.SetServantInfo(_fondForests[0].idServant);
        }
    }

    /// <summary>
    /// addFond lets a hit preview the level the servant would reach; for example, passing the
    /// reward fond for the current bar level shows the resulting condition before the server
    /// confirms it.
    /// </summary>
    private void UpdateServantConditionSpriteAnimation(LSHandler.FondForest fondForest, int addFond)
    {
        if (fondForest == null)
        {
            return;
        }

        int level = DatatableManager.GetFondLevel(fondForest.iFond + addFond, fondForest.iMaxFond);
        _conditionSpriteAnimationImageView.ChangeSpriteAnimiation(_conditionSpriteAnimation[level]);
        _conditionSpriteAnimationImageView.Play();
    }

    /// <summary>
    /// Unlike UpdateServantConditionSpriteAnimation, this stops the current animation first and
    /// uses only the stored fondness.
    /// </summary>
    private void ChangeConditionSpriteAnimation(LSHandler.FondForest fondForest)
    {
        if (fondForest == null)
        {
            return;
        }

        _conditionSpriteAnimationImageView.Stop();

        int level = DatatableManager.GetFondLevel(fondForest.iFond, fondForest.iMaxFond);
        _conditionSpriteAnimationImageView.ChangeSpriteAnimiation(_conditionSpriteAnimation[level]);
        _conditionSpriteAnimationImageView.Play();
    }

    /// <summary>
    /// Combines the server-stored combo with the combo of the game in progress; with a gold letter
    /// the in-game part is multiplied by _game.dubleHit. Returns true once the total reaches the
    /// configured maximum.
    /// </summary>
    private bool UpdateCupidCombo(LSHandler.FondForest fondforest)
    {
        int currentCupidCombo = fondforest.iCombo;

        if(_game.isGaming)
        {
            if (!_game.isGoldLetter)
            {
                currentCupidCombo += GetCupidCombo();
            }
            else
            {
                currentCupidCombo += GetCupidCombo() * _game.dubleHit;
            } 
        }
        // Caps the total so the remaining-count label never goes below zero; for example, with a
        // maximum of 10, iCombo 6 and an in-game combo of 3 doubled to 6, the total 12 becomes 10.
        if (currentCupidCombo > GameSetting.Inst.FondForestMaxCupidCombo)
        {
            currentCupidCombo = GameSetting.Inst.FondForestMaxCupidCombo;
        }
               


        if (currentCupidCombo <= 0)
        {
            _cupidComboObject.SetActive(false);
        }
        else
        {
            _cupidComboObject.SetActive(true);
            // Shows how many combo steps remain, not the combo itself; a total of 7 against a
            // maximum of 10 displays 3.
            _cupidComboImageLabel.text = (GameSetting.Inst.FondForestMaxCupidCombo - currentCupidCombo).ToString();
        }

        return currentCupidCombo >= GameSetting.Inst.FondForestMaxCupidCombo;
    }

    private void UpdateThumbnailRail(bool isReverseAnimation)
    {
        // With one or zero servants the rail is not updated, because index 0 is shown in the main
        // view.
        if (_fondForests.Count <= 1)
        {
            return;
        }

        // Passes every servant after the front one, in sorted order.
        _thumbnailRail.SetData(_fondForests.GetRange(1, (_fondForests.Count - 1)), isReverseAnimation);
    }

    /// <summary>
    /// Called every second by InvokeRepeating; reads the free flag and remaining seconds for the
    /// active forest type. Types other than Crystal and Gold leave the display unchanged.
    /// </summary>
    private void UpdateRemainFreeRefreshTime()
    {
        switch (_fondForesteType)
        {
            case FondForestType.Crystal:
                {
                    UpdateRemainFreeRefreshTime(LSHandler.Inst.user.isFreeCrystalFondForestRefresh, LSHandler.Inst.user.iRemainFreeCrystalFondForestRefreshSec);
                }
                break;

            case FondForestType.Gold:
                {
                    UpdateRemainFreeRefreshTime(LSHandler.Inst.user.isFreeGoldFondForestRefresh, LSHandler.Inst.user.iRemainFreeGoldFondForestRefreshSec);
                }
                break;
        }
    }

    private void UpdateRemainFreeRefreshTime(bool isAbleFree, long remainSec)
    {
        // When a free refresh is available, the free mark replaces the countdown label.
        if (isAbleFree)
        {
            _freeRefreshMarkImageView.gameObject.SetActive(true);
            _remainFreeRefreshTimeLabel.gameObject.SetActive(false);
        }
        else
        {
            _freeRefreshMarkImageView.gameObject.SetActive(false);
            _remainFreeRefreshTimeLabel.gameObject.SetActive(true);

            if (remainSec >= 60)
            {
                _remainFreeRefreshTimeLabel.fontColor = RemainTextColor1;
                // At a minute or more, shows whole hours and the minutes within the hour padded to
                // two digits; seconds are not shown.
                _remainFreeRefreshTimeLabel.text = string.Format("{0}:{1:0#}", (remainSec / GameDefine.HOUR_SEC), (remainSec / GameDefine.MIN_SEC) % 60);
            }
            else
            {
                _remainFreeRefreshTimeLabel.fontColor = RemainTextColor2;
                // Under a minute, shows the raw second count in the second colour.
                _remainFreeRefreshTimeLabel.text = string.Format("{0}", remainSec);
            }
        }
    }

    /// <summary>
    /// Shows how many letters of the selected kind the player owns; the gold letter uses the
    /// Price_1 item ID, the normal letter Price_0.
    /// </summary>
    private void UpdateLetterCount()
    {
        _Datatable.FondForestPrice fondForestPrice = DatatableManager.GetFondForestPrice(_fondForesteType);

        if (fondForestPrice == null)
        {
            _letterCountLabel.text = "0";
            return;
        }

        int itemId = fondForestPrice.Price_0_Value;

        if(_game.isGoldLetter)
        {
            itemId = fondForestPrice.Price_1_Value;
        }

        if (fondForestPrice != null && fondForestPrice.Price_0_Type == "Item" && LSHandler.Inst.items.ContainsKey(itemId))
        {
            int count = LSHandler.Inst.items[itemId].iCount;

            // During a game one letter is shown as already spent, so the label matches the count
            // after the round is charged.
            if (count > 0 && _game.isGaming)
            {
                count--;
            }

            _letterCountLabel.text = string.Format("{0}", count);
        }
        else
        {
            _letterCountLabel.text = "0";
        }
    }

    private void PlayShowCostAnimation()
    {
        // The renew price is negated so the popup reads as a deduction.
        int showCost = -DatatableManager.GetFondForestPrice(_fondForesteType).Renew_PriceCount;

        _costLabel.text = string.Format("{0}", showCost);
        // Stopping earlier animations and resetting position and alpha lets repeated refreshes
        // restart the popup from the start.
        _costLabel.StopAllAnimation(true);
        _costLabel.transform.localPosition = _originalCostLabelPosition;
        _costLabel.alpha = 1f;
        _costLabel.ChangeAlphaAnimation(0.4f, 0f, UIView.AnimationCurveOption.EaseOut);
        _costLabel.ChangePositionAnimation(0.4f, _originalCostLabelPosition.x, _originalCostLabelPosition.y + 30f, UIView.AnimationCurveOption.EaseOut, () =>
        {
            // After the popup ends, the servant list is reloaded and the condition animation
            // updated inside the LoadMate callback.
            Mate.Inst.LoadMate(13, 0, () =>
                {
                    UpdateFondServant();
                    ChangeConditionSpriteAnimation(_fondForests[0]);
                });
        });
    }

    /// <summary>
    /// Brief pulse: scales up to 1.1 in 0.1 seconds, then back to 1.0 in 0.05 seconds.
    /// </summary>
    private void PlayShakeServantAnimation()
    {
        _servantImageView.ChangeScaleAnimation(0.1f, 1.1f, 1.0f, UIView.AnimationCurveOption.EaseIn, () =>
        {
            _servantImageView.ChangeScaleAnimation(0.05f, 1.0f, 1.0f, UIView.AnimationCurveOption.EaseOut);
        }); 
    }

    /// <summary>
    /// Fades the cupid overlay in over 0.1 seconds and out over 0.05 seconds, over the same texture
    /// as the servant.
    /// </summary>
    private void PlayFlickerServantAnimation()
    {
        _cupidServantImageView.gameObject.SetActive(true);

        _cupidServantImageView.alpha = 0f;
        _cupidServantImageView.ChangeAlphaAnimation(0.1f, 1f, UIView.AnimationCurveOption.EaseIn, () =>
        {
            _cupidServantImageView.ChangeAlphaAnimation(0.05f, 0f, UIView.AnimationCurveOption.EaseOut);
        });
    }

    /// <summary>
    /// Nudges the servant 10 units left and back twice, each leg taking 0.1 seconds, starting from
    /// its current position.
    /// </summary>
    private void PlayCupidShakeServantAnimation()
    {
        float originalPostionX = _servantImageView.transform.localPosition.x;
        float originalPostionY = _servantImageView.transform.localPosition.y;

        _servantImageView.ChangePositionAnimation(0.1f, originalPostionX - 10f, originalPostionY, UIView.AnimationCurveOption.EaseIn, () =>
        {
            _servantImageView.ChangePositionAnimation(0.1f, originalPostionX, originalPostionY, UIView.AnimationCurveOption.EaseOut, () =>
            {
                _servantImageView.ChangePositionAnimation(0.1f, originalPostionX - 10f, originalPostionY, UIView.AnimationCurveOption.EaseIn, () =>
                {
                    _servantImageView.ChangePositionAnimation(0.1f, originalPostionX, originalPostionY, UIView.AnimationCurveOption.EaseOut);
                });
            });
        });
    }

    private void PlayBombHitServantAnimation()
    {
        float originalPositionY = _servantImageView.transform.localPosition.y;
        // Lift equals a tenth of the image width; a 400-wide image rises 40 units while shrinking
        // to 0.8, then both return over another 0.1 seconds.
        float moveOffset = _servantImageView.width * 0.2f * 0.5f;
        _servantImageView.ChangePositionAnimation(0.1f, _servantImageView.transform.localPosition.x, originalPositionY + moveOffset, UIView.AnimationCurveOption.Linear, () =>
        {
            _servantImageView.ChangePositionAnimation(0.1f, _servantImageView.transform.localPosition.x, originalPositionY, UIView.AnimationCurveOption.Linear);
        });

        _servantImageView.ChangeScaleAnimation(0.1f, 0.8f, 0.8f, UIView.AnimationCurveOption.Linear, () =>
        {
            _servantImageView.ChangeScaleAnimation(0.1f, 1.0f, 1.0f, UIView.AnimationCurveOption.Linear);
        });
    }

    private void PlayNormalShotAnimation()
    {
        // Shot effect starts at the game's current bar world position.
        _shotEffector.PlayNormalShot(_game.currentBarWorldPosition, Vector2.zero);
    }

    /// <summary>
    /// Advances to the next servant: reloads the list, replays the slide-in and pops the first
    /// thumbnail from the rail, then refreshes the condition animation after LoadMate finishes.
    /// </summary>
    private void PlayPopAnimation()
    {
        UpdateFondServant();
        UpdateServantImage();
        _thumbnailRail.Pop();

        Mate.Inst.LoadMate(40, 0, () =>
        {
            UpdateFondServant();
            UpdateServantConditionSpriteAnimation(_fondForests[0], 0);
        });
    }

    /// <summary>
    /// Hides the game and slides the letter view back to its hidden position, one letter height
    /// below where it started.
    /// </summary>
    private void PlayEndGameAnimation(System.Action endOfAnimation)
    {
        _game.Hide();

        _letterView.ChangePositionAnimation(0.5f, _letterView.transform.localPosition.x, _originalLetterViewPosition.y - _letterView.height, UIView.AnimationCurveOption.EaseOut, () =>
        {
            if (endOfAnimation != null)
            {
                endOfAnimation();
            }
        });
    }

    /// <summary>
    /// Creates the result player from a resource prefab on first use only and reuses it afterwards;
    /// it starts inactive and calls back into this class through its flash and hide delegates.
    /// </summary>
    private void MakeFondForestResultPlayer()
    {
        if (_fondForestResultPlayer != null)
        {
            return;
        }

        _fondForestResultPlayer = GameObject.Instantiate(Resources.Load<FondForestResultPlayer>("prefab/animation/ForestPlayer"));
        _fondForestResultPlayer.transform.parent = fondForestResultObject.transform;
        _fondForestResultPlayer.transform.localPosition = new Vector3(0.0f, 0.0f);
        _fondForestResultPlayer.SetFlashDelegate(FondForestResultFlashDelegate);
        _fondForestResultPlayer.SetHideDelegate(FondForestResultHideDelegate);
        _fondForestResultPlayer.gameObject.SetActive(false);
    }
    /// <summary>
    /// Invoked by the result player: swaps the hit button back to the start button with no pop
    /// animation and clears cupid effects.
    /// </summary>
    private void FondForestResultFlashDelegate()
    {
        PlaySwapGameButtonAnimation(_currentShowButton, _startGameButton, true);

        HideCupidAnimation();
    }
    /// <summary>
    /// Invoked when the result player closes. On a reward, the next servant pops in if others are
    /// queued, otherwise the list refreshes; LoadMate then reloads the list and visuals. Input is
    /// unlocked in both cases.
    /// </summary>
    private void FondForestResultHideDelegate(bool isReward)
    {
        if (isReward)
        {
            if (_fondForests.Count > 1)
            {
                PlayPopAnimation();
            }
            else
            {
                RefreshFondServant();
            }

            Mate.Inst.LoadMate(12, 0, () =>
                {
                    UpdateFondServant();
                    UpdateServantImage();
                    ChangeConditionSpriteAnimation(_fondForests[0]);
                });
        }

        _isAbleTouch = true;
    }

    /// <summary>
    /// Locks input until FondForestResultHideDelegate re-enables it.
    /// </summary>
    private void PlayGetAnimation(long uidServant)
    {
        _isAbleTouch = false;

        MakeFondForestResultPlayer();
        _fondForestResultPlayer.Play(uidServant);
    }

    private void PlayMissAnimation()
    {
        _isAbleTouch = false;

        MakeFondForestResultPlayer();
        // A servant uid of 0 asks the result player for the miss outcome.
        _fondForestResultPlayer.Play(0);
    }

    /// <summary>
    /// Ends the game visuals, then chains the combo particle, the combo sprite (paused on its last
    /// frame) and two hit particles; endOfAnimation runs only after the second hit particle
    /// completes.
    /// </summary>
    private void PlayCupidAnimation(System.Action endOfAnimation)
    {
        PlayEndGameAnimation(null);
        _game.Stop();

        _cupidComboParticle.Play(() =>
            {
                _cupidComboSpriteImageView.gameObject.SetActive(true);
                _cupidComboSpriteImageView.Play(0, () =>
                    {
                        _cupidComboSpriteImageView.Pause();
                    });

                _cupidHitParticle1.Play(() =>
                    {
                        _cupidHitParticle2.Play(() =>
                            {
                                if (endOfAnimation != null)
                                {
                                    endOfAnimation();
                                }
                            });
                    });
            });
    }

    /// <summary>
    /// Hides currentButton, shows swapButton and records it as _currentShowButton. Does nothing if
    /// either is null or if the swap has already happened.
    /// </summary>
    private void PlaySwapGameButtonAnimation(UIView currentButton, UIView swapButton, bool instant = false, float delay = 0f)
    {
        if (currentButton == null || swapButton == null)
        {
            return;
        }

        if (currentButton.gameObject.activeInHierarchy == false && swapButton.gameObject.activeInHierarchy == true)
        {
            return;
        }

        currentButton.gameObject.SetActive(false);
        _currentShowButton = swapButton;

        swapButton.gameObject.SetActive(true);
        // Zero scale until PerformEvent fires after delay, so the button does not flash in at full
        // size.
        swapButton.transform.localScale = new Vector3(0f, 0f, 0f);
        swapButton.StopAllAnimation(true);
        swapButton.PerformEvent(() => {
            // With instant set the button stays at full scale; otherwise it grows from 0.2 to 1.2
            // and settles at 1.0.
            swapButton.transform.localScale = new Vector3(1f, 1f, 1f);

            if (instant)
            {
                return;
            }

            swapButton.transform.localScale = new Vector3(0.2f, 0.2f, 1.0f);
            swapButton.ChangeScaleAnimation(0.2f, 1.2f, 1.2f, UIView.AnimationCurveOption.EaseOut, () => {
                swapButton.ChangeScaleAnimation(0.1f, 1.0f, 1.0f, UIView.AnimationCurveOption.EaseIn);
            });
        }, delay);


    }

    /// <summary>
    /// index is cast directly to the bomb effect type, so popup indices must match that enum's
    /// values.
    /// </summary>
    private void PlayBombAnimation(int index, bool success)
    {
        PlayBombHitServantAnimation();

        _bombEffector.ShowEffect((FondForestBombEffector.BombType)index, success, () =>
        {
            // A successful bomb advances to the next servant; a failed one only reloads the list
            // and condition after LoadMate.
            if (success)
            {
                PlayPopAnimation();
            }
            else
            {
                Mate.Inst.LoadMate(10, 0, () =>
                    {
                        UpdateFondServant();
                        ChangeConditionSpriteAnimation(_fondForests[0]);
                    });
            }
        });
    }

    /// <summary>
    /// Requires at least one servant and a price row, then checks the letter cost for the selected
    /// letter kind; CheckPrice shows its own alert when the player cannot pay.
    /// </summary>
    private bool CheckAbleGame()
    {
        if (_fondForests.Count <= 0)
        {
            SSAlertView.ShowConfirmAlertView(UIText.FOND_FOREST_NOT_ENOUGH_SERVANT);
            return false;
        }

        _Datatable.FondForestPrice fondForestPrice = DatatableManager.GetFondForestPrice(_fondForesteType);

        if (fondForestPrice == null)
            return false;

        bool result = false;

        if (!_game.isGoldLetter)
        {
            result = CheckPrice(fondForestPrice.Price_0_Type, fondForestPrice.Price_0_Value, fondForestPrice.Price_0_Count);
        }
        else
        {
            result = CheckPrice(fondForestPrice.Price_1_Type, fondForestPrice.Price_1_Value, fondForestPrice.Price_1_Count);
        }
           

        return result;
    }

    /// <summary>
    /// A free refresh for the current type passes without any price check; otherwise the renew
    /// price is checked.
    /// </summary>
    private bool CheckAbleRefresh()
    {
        switch (_fondForesteType)
        {
            case FondForestType.Crystal:
                {
                    if (LSHandler.Inst.user.isFreeCrystalFondForestRefresh)
                    {
 
                        return true;
                    }
                }
                break;

            case FondForestType.Gold:
                {
                    if (LSHandler.Inst.user.isFreeGoldFondForestRefresh)
                    {
 
                        return true;
                    }
                }
                break;
        }

        _Datatable.FondForestPrice fondForestPrice = DatatableManager.GetFondForestPrice(_fondForesteType);

        if(fondForestPrice == null)
            return false;

         bool result = CheckPrice(fondForestPrice.Renew_PriceType, fondForestPrice.Renew_PriceValue, fondForestPrice.Renew_PriceCount);
        

        return result;
    }

    private bool CheckAbleBomb()
    {
        // Counts every entry in LSHandler's dictionary, not only those of the current type.
        if (LSHandler.Inst.fondForests.Count <= 1)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns whether the player holds at least count of the given currency or item. Each failing
    /// case shows an alert; an unrecognised type returns false with no alert.
    /// </summary>
    private bool CheckPrice(string type, int value, int count)
    {
        bool result = false;

        switch (type)
        {
            case "Crystal":
                {
                    result = LSHandler.Inst.user.iCrystal >= count;

                    if (!result)
                    {
                        // Not enough crystals offers a jump to the crystal charge scene on
                        // confirm.
                        SSAlertView.ShowConfirmCancelAlertView(UIText.FOND_FOREST_NOT_ENOUGH_CRYSTAL, (UIAlertView alertView) =>
                            {
                                SceneManager.Inst.LoadSceneAsync("CrystalCharge");
                            });
                    }
                }
                break;

            case "Gold":
                {
                    result = LSHandler.Inst.user.iGold >= count;

                    if (!result)
                    {
                        SSAlertView.ShowConfirmAlertView(UIText.FOND_FOREST_NOT_ENOUGH_GOLD);
                    }
                }
                break;

            case "Item":
                {
                         // For items, value is the item ID and count the quantity needed; a
                         // missing item counts as zero.
                         result = LSHandler.Inst.items.ContainsKey(value) && LSHandler.Inst.items[value].iCount >= count;

                    if (!result)
                    {
                        // The shop entry for the shortage comes from the same price row column as
                        // the selected letter kind.
                        int idShopItem = 0;
                        _Datatable.FondForestPrice fondForestPrice = DatatableManager.GetFondForestPrice(_fondForesteType);

                        if (!_game.isGoldLetter)
                        {
                            if (fondForestPrice != null)
                            {
                                idShopItem = fondForestPrice.Price_0_ShopID;
                            }
                        }
                        else
                        {
                            if (fondForestPrice != null)
                            {
                                idShopItem = fondForestPrice.Price_1_ShopID;
                            }
                        }

                        string message = LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.FOND_FOREST_NOT_ENOUGH_ITEM), DatatableManager.GetItemName(value));

                        // If the shop has no such item, only the message is shown; otherwise a
                        // two-button alert offers the item shop (index 0) or an immediate
                        // purchase.
                        if (!Datatable.Inst.dtItemShop.ContainsKey(idShopItem))
                        {
                            SSAlertView.ShowConfirmAlertView(message);
                        }
                        else
                        {
                            UIAlertView.ShowAlert(message, DatatableManager.GetUIText(UIText.FOND_FOREST_GO_ITEM_SHOP, UIText.FOND_FOREST_BUY_NOW_ITEM), (UIAlertView alertView, int index)=> 
                                {
                                    if(index == 0)
                                    {
                                        SceneManager.Inst.LoadSceneAsync("ItemShop");
                                    }
                                    else
                                    {
                                        BottomBar.Inst.ShowDirectShopPopup(idShopItem, (bool isBuy) =>
                                            {
                                                // After a direct purchase, the letter label is
                                                // refreshed whether or not the purchase went
                                                // through.
                                                UpdateLetterCount();
                                            });
                                    }
                                });
                        }
                    }
                }
                break;
        }

        return result;
    }

    /// <summary>
    /// Sends the final bar level, forest type, computed cupid combo and letter kind to the server.
    /// A null result means success; a returned message is shown and confirming it resends the same
    /// request.
    /// </summary>
    private void CheckGame()
    {
        int cupidCombo = GetCupidCombo();

        SceneManager.Inst.ShowLoadingView();
        LSHandler.Inst.doFondForestCheck(_game.currentLevel, (int)_fondForesteType, cupidCombo, letterbutton.marker, (object fondForestCheckResult) =>
            {
                SceneManager.Inst.HideLoadingView();
                if (fondForestCheckResult == null)
                {
                    // On success the server's reward list is searched for a servant reward; a
                    // found uid plays the get sequence, otherwise the miss sequence.
                    long uidServant = CheckRewardCard();

                    SoundManager.Inst.PlayEffect(SoundEffect.FOND_FOREST_HEART, false, true);

                    if (uidServant != 0)
                    {
                        PlayGetAnimation(uidServant);
                    }
                    else
                    {
                        PlayMissAnimation();
                    }

                    UpdateLetterCount();
                }
                else
                {
                    SSAlertView.ShowConfirmAlertView((string)fondForestCheckResult, (UIAlertView alertView) =>
                        {
                            CheckGame();
                        });
                }
            });
    }



    /// <summary>
    /// Counts the consecutive bar levels, from the current level downward, whose reward fond would
    /// raise the front servant to condition level 4. Returns 0 with no servant, no level, or when
    /// the current level's reward does not reach level 4.
    /// </summary>
    private int GetCupidCombo()
    {
        if (_fondForests.Count <= 0)
        {
            return 0;
        }

        if (_game.currentLevel <= 0)
        {
            return 0;
        }

        int currentLevel = _game.currentLevel;
        int currentConditionLevel = DatatableManager.GetFondLevel(_fondForests[0].iFond, _fondForests[0].iMaxFond);

        // If the servant is already at condition level 4, the current level itself is returned as
        // the combo.
        if (currentConditionLevel == 4)
        {
            return currentLevel;
        }

        int currentRewardFond = DatatableManager.GetRewardFond(currentLevel);
        int currentRewardConditionLevel = DatatableManager.GetFondLevel(_fondForests[0].iFond + currentRewardFond, _fondForests[0].iMaxFond);

        if (currentRewardConditionLevel != 4)
        {
            return 0;
        }

        int cupidCombo = 0;
        int rewardConditionLevel = 0;
        // The loop includes level 0; for example, at level 3, if levels 3 and 2 reach condition 4
        // but level 1 does not, the combo is 2.
        for (int i = currentLevel; i >= 0; i--)
        {
            rewardConditionLevel = DatatableManager.GetFondLevel(_fondForests[0].iFond + DatatableManager.GetRewardFond(i), _fondForests[0].iMaxFond);

            if (rewardConditionLevel == 4)
            {
                cupidCombo++;
            }
            else
            {
                break;
            }
        }

        return cupidCombo;
    }

    /// <summary>
    /// Works on a copy of LSHandler's reward list and returns the first matching servant reward's
    /// first value parsed as a uid, or 0 when none matches.
    /// </summary>
    private long CheckRewardCard()
    {
        List<LSHandler.Reward> rewardList = new List<LSHandler.Reward>(LSHandler.Inst.rewards);

        for (int i = 0; i < rewardList.Count; i++)
        {
            if (LSHandler.isCorrectReward(rewardList[i], "fondForestCheck", "Servant"))
            {
                return long.Parse(rewardList[i].values[0]);
            }
        }

        return 0;
    }

    private void TouchBackButton(UIButton button)
    {
        if (_isAbleTouch)
        {
            SceneManager.Inst.BackSceneAsync();
        }
    }

    private void TouchStartGameButton(UIButton button)
    {
        // Ignored while a round is already running.
        if (_game.isGaming)
        {
            return;
        }

        if (CheckAbleGame())
        {
            SoundManager.Inst.ReadyEffect(SoundEffect.FOND_FOREST_SHOT, SoundEffect.FOND_FOREST_BAR_SUCCESS);

            // Input stays locked until the letter has slid up and the game has started.
            _isAbleTouch = false;

            _letterView.ChangePositionAnimation(0.5f, _letterView.transform.localPosition.x, _originalLetterViewPosition.y, UIView.AnimationCurveOption.EaseOut, () =>
                {
                    _game.Show(() =>
                    {
                        _game.Play();
                        // Called after Play so the count is shown with the current letter
                        // deducted.
                        UpdateLetterCount();
                        _isAbleTouch = true;
                    });
                });


            // Swaps the start button for the hit button at once, while the letter is still
            // sliding.
            PlaySwapGameButtonAnimation(_startGameButton, _hitGameButton);
        }
    }

    /// <summary>
    /// Toggles between normal and gold letters. The button's marker (0 normal, 1 gold) is sent to
    /// the server in CheckGame, and _game.isGoldLetter selects the price column and combo
    /// multiplier.
    /// </summary>
    private void TouchLetterChange(UIButton button)
    {
        if (_game.isGaming)
        {
            return;
        }

        SoundManager.Inst.PlayEffect(SoundEffect.SCENE_NEXT, false, true);

        if (letterbutton != null)
        {
            if (letterbutton.marker == 0)
            {
                letterbutton.SetSpriteName(UIControl.UIControlState.Normal, "fond_mailgold");
                button.SetSpriteName(UIControl.UIControlState.Normal, "loveletter_change_gold");
                gaugeimage.SetTk2dImage("gauge_cover_gold");
                bonusgaugeimage.SetTk2dImage("gauge_cover_gold");
                gaugeback.SetTk2dImage("under_gauge_gold");
                letterpaperleft.SetTk2dImage("under_paper_gold");
                letterpaperright.SetTk2dImage("under_paper_gold");
                letterbutton.marker = 1;
                _game.isGoldLetter = true;
                UpdateLetterCount();
            }
            else if (letterbutton.marker == 1)
            {
                letterbutton.SetSpriteName(UIControl.UIControlState.Normal, "fond_mailspecial");
                button.SetSpriteName(UIControl.UIControlState.Normal, "loveletter_change_nomal");
                gaugeimage.SetTk2dImage("gauge_cover");
                bonusgaugeimage.SetTk2dImage("gauge_cover");
                gaugeback.SetTk2dImage("under_gauge");
                letterpaperleft.SetTk2dImage("under_paper");
                letterpaperright.SetTk2dImage("under_paper");
                letterbutton.marker = 0;
                _game.isGoldLetter = false;
                UpdateLetterCount();
            }
        }       
    }

    private void TouchHitGameButton(UIButton button)
    {
        if (!_game.isGaming)
        {
            return;
        }
        // A true result from Hit keeps the round going; a false one ends it and sends the result
        // to the server.
        if (_game.Hit())
        {
            // Previews the fondness this hit would give before the server confirms it.
            UpdateServantConditionSpriteAnimation(_fondForests[0], DatatableManager.GetRewardFond(_game.currentLevel));


            // Reaching the cupid combo maximum ends the round early with the cupid sequence, then
            // submits the result.
            if (UpdateCupidCombo(_fondForests[0]))
            {
                _isAbleTouch = false;

                PlayCupidAnimation(() =>
                    {
                        CheckGame();
                    });
            }
            else
            {
                PlayNormalShotAnimation();
                PlayShakeServantAnimation();
            }
        }
        else
        {
            _isAbleTouch = false;
            PlayEndGameAnimation(() => {
                CheckGame();
            });
        }
    }

    private void TouchRefreshButton(UIButton button)
    {
        if (_game.isGaming)
        {
            return;
        }

        if (!CheckAbleRefresh())
        {
            return;
        }

        bool isAdmin = false;

        // If any stored servant is flagged isAdmin, the refresh needs the player's confirmation
        // first.
        foreach (KeyValuePair<long, LSHandler.FondForest> item in LSHandler.Inst.fondForests)
        {
            if (item.Value.isAdmin)
            {
                isAdmin = true;
                break;
            }
        }

        if (isAdmin)
        {
            SSAlertView.ShowConfirmCancelAlertView(UIText.FOND_FOREST_HAS_ADMIN_MESSAGE, (UIAlertView alertView) =>
                {
                    // The cost flag is computed when the dialog is confirmed, not when the button
                    // was pressed.
                    DoFondForestRefresh(IsCostAnimation());
                });
        }
        else
        {
            DoFondForestRefresh(IsCostAnimation());
        }
    }

    /// <summary>
    /// A free refresh for the current type shows no cost popup; all other cases do.
    /// </summary>
    private bool IsCostAnimation()
    {
        bool isCostAnimation = true;

        switch(_fondForesteType)
        {
            case FondForestType.Crystal:
                {
                    if (LSHandler.Inst.user.isFreeCrystalFondForestRefresh)
                    {
                        isCostAnimation = false;
                    }
                }
                break;

            case FondForestType.Gold:
                {
                    if(LSHandler.Inst.user.isFreeGoldFondForestRefresh)
                    {
                        isCostAnimation = false;                       
                    }
                }
                break;

        }

        return isCostAnimation;
    }

    /// <summary>
    /// Requests a new servant set from the server; on success input is locked until the new front
    /// servant finishes fading in, and the cost popup plays alongside when requested.
    /// </summary>
    private void DoFondForestRefresh(bool isCostAnimation)
    {
        SceneManager.Inst.ShowLoadingView();
        LSHandler.Inst.doFondForestRefresh((int)_fondForesteType, (object fondForestRefreshResult) =>
        {
            SceneManager.Inst.HideLoadingView();
            if (fondForestRefreshResult == null)
            {
                _isAbleTouch = false;

                RefreshFondServant(() =>
                {
                    _isAbleTouch = true;
                });

                if (isCostAnimation)
                {
                    PlayShowCostAnimation();
                }
            }
            else
            {
                SSAlertView.ShowConfirmAlertView((string)fondForestRefreshResult);
            }
        });
    }

    private void TouchBombButton(UIButton button)
    {
        if (_game.isGaming)
        {
            return;
        }

        // The popup calls PlayBombAnimation with the chosen bomb index and success flag.
        _bombPopup.Show(PlayBombAnimation);
    }

    private void TouchServantListButton(UIButton button)
    {
        if (_game.isGaming)
        {
            return;
        }

        // Blocked during a game, like the other scene buttons.
        _servantListPopupView.Show();
    }
}
