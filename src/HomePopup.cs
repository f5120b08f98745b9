/*
 * Picks and shows a home-screen popup from the HomePopup datatable. It turns the user's answer
 * into a recorded ID, a purchase or a server-side feed. Check skips popups already recorded in
 * clientData.homePopupList or already backed by a FeedCustomPopup, and returns the lowest
 * remaining ID or -1. Show loads that row, takes the expiry from an existing feed or from
 * FeedExpireSec, and starts a once-a-second countdown. Button handlers hide the popup and go
 * through CheckMakeFeed and MakeFeed, which either record the ID or request a feed, retrying each
 * second. SetHomePopupID records an ID locally and saves client data.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static LSHandler;
using static _Datatable;

public class HomePopup : MonoBehaviour
{
    [SerializeField]
    private UIView _thisView;

    [SerializeField]
    private UIImageLabel _leftTimeLabel;
    [SerializeField]
    private UISlicedImageView _leftTimeLabelBackgroundImageView;
    [SerializeField]
    private UIImageView _contentImageView;
    [SerializeField]
    private LoadingView _loadingView;
    [SerializeField]
    private UILabel _commentLabel;
    [SerializeField]
    private UIButton _leftTextButton;
    [SerializeField]
    private UIButton _leftIconButton;
    [SerializeField]
    private UIImageView _iconImageView;
    [SerializeField]
    private UIImageLabel _iconLabel;
    [SerializeField]
    private UIButton _rightButton;
    [SerializeField]
    private UIButton _centerButton;

    /// <summary>
    /// Caller's callback from Show, run at the end of every Hide.
    /// </summary>
    private System.Action _hideDelegate;
    private _Datatable.HomePopup _data;
    private FeedCustomPopup _feedCustomPopup;
    /// <summary>
    /// Expiry in the same milliseconds as LSHandler.Inst.serverTime; UpdateTimeLabel counts down to
    /// it and MakeFeed sends it with the feed request.
    /// </summary>
    private long _expireTime;

    public int Check()
    {
        // Rows already filtered by account age in days and level; null and empty both mean no
        // popup.
        List<_Datatable.HomePopup> availableHomePopup = DatatableManager.GetAvailableHomePopup(LSHandler.Inst.user.iCreatedDays, LSHandler.Inst.user.iLV);
        if (availableHomePopup == null || availableHomePopup.Count <= 0)
        {
            return -1;
        }

        // Drops IDs recorded by SetHomePopupID, then IDs that already have a feed, so neither is
        // offered again.
        availableHomePopup.RemoveAll((_Datatable.HomePopup oneHomePopup) =>
        {
            return LSHandler.Inst.clientData.homePopupList.Contains(oneHomePopup.ID);
        });

        availableHomePopup.RemoveAll((_Datatable.HomePopup oneHomePopup) =>
        {
            return FindPopupFeed(oneHomePopup.ID) != null;
        });

        if (availableHomePopup == null || availableHomePopup.Count <= 0)
        {
            return -1;
        }

        // Ascending ID order makes the lowest ID win: with 7, 3 and 12 left, Check returns 3.
        availableHomePopup.Sort((_Datatable.HomePopup homePopup1, _Datatable.HomePopup homePopup2) =>
        {
            return homePopup1.ID.CompareTo(homePopup2.ID);
        });

        return availableHomePopup[0].ID;
    }

    public void Show(int idHomePopup, System.Action hideDelegate)
    {
        // Unknown IDs return before any field is set, including the hide delegate.
        if (!Datatable.Inst.dtHomePopup.ContainsKey(idHomePopup))
        {
            return;
        }

        _hideDelegate = hideDelegate;
        _data = Datatable.Inst.dtHomePopup[idHomePopup];
        _feedCustomPopup = FindPopupFeed(idHomePopup);
        // An existing feed keeps its own expiry, so the countdown continues where it was.
        // Otherwise expiry starts now: with FeedExpireSec 3600 it is serverTime plus 3,600,000 ms.
        if (_feedCustomPopup != null)
        {
            _expireTime = _feedCustomPopup.iExpire;
        }
        else
        {
            _expireTime = LSHandler.Inst.serverTime + _data.FeedExpireSec * 1000;    
        }
        
        // The loading view stays visible until the texture callback assigns the image.
        _loadingView.isVisible = true;
        ResourceManager.Inst.LoadTexture(_data.ContentImagePath, (Texture texutre) =>
        {
            _contentImageView.image = texutre;
            _loadingView.isVisible = false;
        });
        
        if(GameSetting.Inst.IsAppStoreInReview)
        {
            _commentLabel.text = string.Empty;
        }
        else
        {
            _commentLabel.text = _data.Comment;
        }
        
        // Type 1 shows the right button plus a left button shaped by LeftButton_Type. Type 2 shows
        // only the center button. Other values leave the buttons as they were.
        switch (_data.PopupType)
        {
            case 1:
                {
                    SetTwoButton();
                }
            break;

            case 2:
                {
                    SetOneButton();
                }
            break;
        }

        // Cancelling first stops a reopened popup from running two repeating timers; the first
        // tick at 0 s fills the label at once.
        CancelInvoke("UpdateTimeLabel");
        InvokeRepeating("UpdateTimeLabel", 0f, 1f);
        AnimationEffect.PopupShowAnimation(_thisView, null);
    }

    public void Hide()
    {
        // Lpack popups are recorded on every Hide, including the one TouchLeftButton makes before
        // loading the package shop.
        if (_data.LeftButton_Type == "Lpack")
        {
            SetHomePopupID(_data.ID);
        }

        CancelInvoke("UpdateTimeLabel");
        AnimationEffect.PopupHideAnimation(_thisView, null);

        // The delegate runs right after the hide animation is started, not when it ends.
        if (_hideDelegate != null)
        {
            _hideDelegate();
        }
    }

    /// <summary>
    /// Stops the countdown and hides the time label and its background; UpdateTimeLabel calls it
    /// when time runs out.
    /// </summary>
    public void SetNolimited()
    {
        CancelInvoke("UpdateTimeLabel");
        
        _leftTimeLabel.text = string.Empty;
        _leftTimeLabelBackgroundImageView.gameObject.SetActive(false);
    }

    void UpdateTimeLabel()
    {
       // Remaining milliseconds, clamped at zero through a float Max. Example: 3,725,000 ms gives
       // 3725 s, then 1 hour, 2 minutes and 5 seconds, shown as 01:02:05.
       long expireTime = (long)Mathf.Max(0f, _expireTime - LSHandler.Inst.serverTime);

		expireTime = expireTime / 1000L;
		long expireHour = expireTime / 3600L;
		long expireMin = (expireTime % 3600L) / 60L;
		long expireSec = (expireTime % 60L);

		// Anything under one second truncates to 0 and ends the countdown.
		if (expireTime <= 0L)
		{
			SetNolimited();
            return;
		}

        _leftTimeLabelBackgroundImageView.gameObject.SetActive(true);
        // Hours are not limited to 24, so 30 hours remaining shows as 30:00:00.
        _leftTimeLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("{0:00}:{1:00}:{2:00}", expireHour, expireMin, expireSec);
    }

    void SetTwoButton()
    {
        _centerButton.gameObject.SetActive(false);
        _rightButton.gameObject.SetActive(true);
        SetLeftButton();
    }

    void SetOneButton()
    {
        _centerButton.gameObject.SetActive(true);
        _leftTextButton.gameObject.SetActive(false);
        _leftIconButton.gameObject.SetActive(false);
        _rightButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Crystal and Gold show the icon button with LeftButton_Value as the amount. IAP and Lpack
    /// show the text button. Any other type only blanks the text button's title.
    /// </summary>
    void SetLeftButton()
    {
        switch (_data.LeftButton_Type)
        {
            case "Crystal":
                {
                    _leftTextButton.gameObject.SetActive(false);
                    _leftIconButton.gameObject.SetActive(true);
                    _iconImageView.SetTk2dImage("crystal", null);
                    _iconLabel.text = _data.LeftButton_Value;
                }
            break;
            case "Gold":
                {
                    _leftTextButton.gameObject.SetActive(false);
                    _leftIconButton.gameObject.SetActive(true);
                    _iconImageView.SetTk2dImage("gold", null);
                    _iconLabel.text = _data.LeftButton_Value;
                }
            break;
            case "IAP":
                {
                    _leftIconButton.gameObject.SetActive(false);
                    _leftTextButton.gameObject.SetActive(true);
                    // Cleared first so that if the charge key is missing, the early return leaves
                    // an empty title.
                    _leftTextButton.SetTitle(UIControl.UIControlState.Normal, string.Empty);

					// int.Parse throws a FormatException if LeftButton_Value is not an integer.
					int nKey = int.Parse(_data.LeftButton_Value);
					if(!Datatable.Inst.dtCrystalCharge.ContainsKey(nKey))
					{
						return;
					}

					string priceString = ShopUtil.GetPriceString(nKey);
					// The store price string is passed as the first format argument of the
					// localized button text.
					priceString = LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.HOME_POPUP_IAP_BUY_BUTTON), priceString);
					_leftTextButton.SetTitle(UIControl.UIControlState.Normal, priceString);
                }
            break;
            case "Lpack":
                {
                    _leftIconButton.gameObject.SetActive(false);
                    _leftTextButton.gameObject.SetActive(true);
                    _leftTextButton.SetTitle(UIControl.UIControlState.Normal, DatatableManager.GetUIText(UIText.HOMEPOPUP_GO_PACKAGESHOP));
                }
            break;
            default:
                {
                    _leftTextButton.SetTitle(UIControl.UIControlState.Normal, string.Empty);
                }
            break;
        }
    }
    
    FeedCustomPopup FindPopupFeed(int idHomePopup)
    {
        // Returns the first custom-popup feed for this ID among all feeds, or null.
        return LSHandler.Inst.feeds.Values.FirstOrDefault((Feed oneFeed) => oneFeed is FeedCustomPopup && (oneFeed as FeedCustomPopup).idPopup == idHomePopup) as FeedCustomPopup;
    }

    void CheckMakeFeed(Vector2 startAnimationPosition)
    {
        // Nothing happens if the ID is already recorded or already has a feed.
        if (LSHandler.Inst.clientData.homePopupList.Contains(_data.ID) || FindPopupFeed(_data.ID) != null)
        {
            return;
        }

        // IsMakeFeed 0 only records the ID. Any other value plays the add-feed animation from the
        // touched button and requests a feed.
        if (_data.IsMakeFeed == 0)
        {
            SetHomePopupID(_data.ID);
        }
        else
        {
            BottomBar.Inst.PlayAddFeedAnimation(startAnimationPosition);
            MakeFeed();
        }
    }

    void MakeFeed()
    {
        // A zero or negative expiry skips the request without recording the ID, so Check can offer
        // the popup again.
        if (_expireTime <= 0)
        {
            return;    
        }

        // Checked again because MakeFeed also runs from the retry timer, and a record or feed may
        // exist by then.
        if (LSHandler.Inst.clientData.homePopupList.Contains(_data.ID) || FindPopupFeed(_data.ID) != null)
        {
            return;
        }
        
        LSHandler.Inst.doFeedCustomPopup(_data.ID, _expireTime, (object doFeedCustomPopupResult)=>
        {
            // A null result records the ID. Any other result schedules another attempt one second
            // later, with no retry limit.
            if (doFeedCustomPopupResult == null)
            {
                SetHomePopupID(_data.ID);
            }
            else
            {
                Invoke("MakeFeed", 1f);
            }
        });
    }

    void SetHomePopupID(int idHomePopup)
    {
        // Adds the ID to the local list that Check and CheckMakeFeed read, then saves client data
        // with no callback.
        LSHandler.Inst.AddHomePopupFeed(idHomePopup);
        LSHandler.Inst.doClientDataSet(null);
    }

    /// <summary>
    /// Shows the rewards and hides this popup when the item popup's hide animation ends. It then
    /// records the ID and removes any existing feed for it.
    /// </summary>
    void SuccessPurchaseProduct()
    {
        LSUIHandler.Inst.rewards = LSHandler.Inst.rewards;
        BottomBar.Inst._ItemPopUpView.endOfHideItemPopupViewAnimationDelegate = () =>
        {
            Hide();
        };
        BottomBar.Inst._ItemPopUpView.Show(LSUIHandler.Inst.rewards, false, true);

        SetHomePopupID(_data.ID);
        LSHandler.FeedCustomPopup popupFeed = FindPopupFeed(_data.ID);
        if (popupFeed != null)
        {
            LSHandler.Inst.doFeedRemove(popupFeed.uidFeed, null);
        }
    }
    
	bool CrystalOverFlow()
    {
        // The test here is >=, while GoldOverFlow uses >. Crystals exactly at the maximum block
        // the purchase; gold exactly at its maximum does not.
        if (LSHandler.Inst.user.iCrystal >= GameSetting.Inst.CrystalMaxOverflow)
        {
            SSAlertView.ShowConfirmAlertView(UIText.SHOP_PAYMENTWALL_BUY_CRYSTALOVERFLOW, null);
            
            return true;
        }
		
		return false;
    }
	
	bool GoldOverFlow()
    {
        if (LSHandler.Inst.user.iGold > GameSetting.Inst.GoldMaxOverflow)
        {
            SSAlertView.ShowConfirmAlertView(UIText.SHOP_PAYMENTWALL_BUY_GOLDOVERFLOW, null);
            
            return true;
        }

        return false;
    }

    void TouchLeftButton(UIButton button)
    {
        // Crystal and Gold touches do nothing here.
        switch (_data.LeftButton_Type)
        {
            case "Crystal":
            {
            }
            break;
            case "Gold":
            {
            }
            break;
            case "IAP":
            {
				// The break leaves the switch after the overflow alert, so no purchase starts.
				if(CrystalOverFlow())
				break;
				
                int id = int.Parse(_data.LeftButton_Value);
                string config = Global.cfg.GetString("game", string.Empty);
                // For the ss_dev and ss_stage configs, the crystal charge is requested straight
                // from the server with no store purchase; a non-null result is shown as an error
                // alert.
                if (config == "ss_dev" || config == "ss_stage")
                {
                    if (Datatable.Inst.dtHomePopup.ContainsKey(_data.ID))
                    {
                        LSHandler.Inst.doCrystalCharge(id, (object result) =>
                        {
                            if(result != null)
                            {
                                SSAlertView.ShowConfirmAlertView(result + "error", null);
                            }
                            else
                            {
                                SuccessPurchaseProduct();
                            }
                        });
                    }
                    return;
                }

                // Other configs ask for confirmation first, then start the in-app purchase with
                // SuccessPurchaseProduct as its success callback.
                SSAlertView.ShowConfirmCancelAlertView(UIText.HOME_POPUP_IAP_BUY_POPUP,
                (UIAlertView alertView) =>
                {
                    ALInAppBillingManager.PurchaseProduct(id, SuccessPurchaseProduct, null);
                },
                null);
            }
            break;
            case "Lpack":
            {
                // TryParse stores the package ID in homePopupButtonValue before the scene loads,
                // or 0 if the value is not a number.
                int.TryParse (_data.LeftButton_Value, out LSUIHandler.Inst.homePopupButtonValue);
                SceneManager.Inst.LoadSceneAsync ("PackageShop");
                Hide ();
            }
            break;
        }
    }

    void TouchRightButton(UIButton button)
    {
        // Touches while the view animates are ignored, so a repeated tap does not hide again.
        if (_thisView.isAnimationPlaying)
        {   
            return;
        }

        Hide();
        // Hide runs first, so the hide delegate is called before the feed check; the feed
        // animation starts at the button's world position.
        CheckMakeFeed(button.transform.position);
    }

    void TouchCenterButton(UIButton button)
    {
        if (_thisView.isAnimationPlaying)
        {  
            return;
        }

        Hide();
        // Same path as TouchRightButton.
        CheckMakeFeed(button.transform.position);
    }
}
