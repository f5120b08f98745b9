/*
 * Shows one mate reward buff from the mate reward table and lets the player buy it with crystals
 * or with a cookie item. Show stores the reward ID, fills the name, description, thumbnail and
 * both prices, then plays the show animation. Each buy handler first picks a random mate and
 * checks whether the buff's effect is absent or finished. Only then does it compare the player's
 * balance with the price and send doMateReward, with code 3 for crystals and 2 for cookies.
 * Replies and failures are answered through mate dialogues.
 */
using UnityEngine;
using System;

using static _Datatable;
using LitJson;

public class MateBuffDetailpopup : MonoBehaviour
{
    [SerializeField] UILabel buffNameLabel;
    [SerializeField] UILabel buffDesc;
    [SerializeField] UIButton buyCookieButton;
	[SerializeField] UIButton buyCrystalButton;
    [SerializeField] UIImageView buffThumbnail;
	
    /// <summary>
    /// Invoked and cleared either by the hide animation's completion or by a successful purchase,
    /// so it runs at most once.
    /// </summary>
    System.Action _hideDelegate;
	
	/// <summary>
	/// Key into dtMateReward for every lookup here; set by Show before CustomInit reads it.
	/// </summary>
	int _mateRewardId;
	
    public void Show(int id, System.Action hideDelegate = null)
    {
		this._mateRewardId = id;
        CustomInit();
        this._hideDelegate = hideDelegate;
        AnimationEffect.PopupShowAnimation(GetComponent<UIView>(), () =>
        {
        });
    }

    void CustomInit()
    {					
		ResourceManager.Inst.LoadTexture(Datatable.Inst.dtMateReward[_mateRewardId].ThumnailPath, (texture) =>
		{
			buffThumbnail.image = texture;
		});
		
		buffNameLabel.text = Datatable.Inst.dtMateReward[_mateRewardId].Name;
		// Value is scaled by 100 before formatting, e.g. a Value of 0.15 puts 15 into the
		// description.
		buffDesc.text = LSUIHandler.Inst.StringBuilderAppendFormat(Datatable.Inst.dtMateReward[_mateRewardId].Desc, Datatable.Inst.dtMateReward[_mateRewardId].Value * 100d);
		buyCookieButton.SetTitle(UIControl.UIControlState.Normal, Datatable.Inst.dtMateReward[_mateRewardId].Price_Certain.ToString());
		// The markers hold the prices, while the buy handlers read the prices from the table
		// again.
		buyCookieButton.marker = Datatable.Inst.dtMateReward[_mateRewardId].Price_Certain;
		buyCrystalButton.SetTitle(UIControl.UIControlState.Normal, Datatable.Inst.dtMateReward[_mateRewardId].Price_Crystal.ToString());
		buyCrystalButton.marker = Datatable.Inst.dtMateReward[_mateRewardId].Price_Crystal;
    }
	
    private void TouchCloseButton(UIButton button)
    {
        HidePopup();
    }
	
    void HidePopup()
    {
        AnimationEffect.PopupHideAnimation(GetComponent<UIView>(), () =>
        {
            if (this._hideDelegate != null)
            {
                this._hideDelegate();
            }
            this._hideDelegate = null;
        });
    }
	
	void TouchBuyCrystalButton(UIButton btn)
	{
		// A zero ID is treated as having no mate to deliver the reward, and the purchase stops
		// with an alert.
		int mateId = Mate.Inst.GetMateIdRandom();
		if(mateId == 0)
		{
			SSAlertView.ShowConfirmAlertView (UIText.MATE_EMTY, null);
			return;
		}
		
		// check ends true when the player has no effect with this reward's Effect_ID or when that
		// effect's iFinish is before the server time; e.g. iFinish 1000 with server time 1200
		// allows a purchase, while 1500 gives the already-buffed dialogue.
		bool check = false;
		if(LSHandler.Inst.effects.ContainsKey(Datatable.Inst.dtMateReward[_mateRewardId].Effect_ID))
		{
			if(LSHandler.Inst.effects[Datatable.Inst.dtMateReward[_mateRewardId].Effect_ID].iFinish < LSHandler.Inst.serverTime)
			{
				check = true;
			}
		}
		else
		{
			check = true;
		}
		
		// The crystal balance is compared only when the buff could be bought, so an active buff is
		// reported as such even if crystals are short.
		if(check && LSHandler.Inst.user.iCrystal < Datatable.Inst.dtMateReward[_mateRewardId].Price_Crystal)
		{
			Mate.Inst.ShowDialogueByDialogueId((int)MateDialogueID.CrystalFailed, Mate.Inst.GetMateIdRandom(), null);
			HidePopup();
			return;
		}
		
		if(check)
		{
			SceneManager.Inst.ShowLoadingView(0.3f);		
			// Code 3 marks the crystal purchase and is passed on to ShowDialogueByRewardId on
			// success.
			LSHandler.Inst.doMateReward(_mateRewardId, mateId, 3, (callback) =>
			{
				SceneManager.Inst.HideLoadingView();			
		        if (callback == null)
		        {
					// HidePopup below has already started; whichever of this reply and the hide
					// animation's completion comes first runs the delegate, and the other finds
					// the field null.
					if(_hideDelegate != null)
					{
						_hideDelegate();
					}
					_hideDelegate = null;
					Mate.Inst.ShowDialogueByRewardId(_mateRewardId, Mate.Inst.OneMateId(), 3, null);
		        }
		        else
		        {
					// Each known mate error key maps to its own mate dialogue spoken by the chosen
					// mate; any other key falls back to the generic server error alert.
					switch((string)callback)
					{
					case "INVALID_MATE_DATA":
						Mate.Inst.ShowDialogueByDialogueId((int)MateDialogueID.ServerError1, mateId, null);
					break;					
					case "INVALID_MATE_SERVICE":
						Mate.Inst.ShowDialogueByDialogueId((int)MateDialogueID.ServerError2, mateId, null);
					break;					
					case "INVALID_MATE_MAX_COUNT":
						Mate.Inst.ShowDialogueByDialogueId((int)MateDialogueID.ServerError3, mateId, null);
					break;					
					case "INVALID_MATE_REACTION_DATA":
						Mate.Inst.ShowDialogueByDialogueId((int)MateDialogueID.ServerError4, mateId, null);
					break;					
					case "INVALID_MATE_REACTION_REWARD":
						Mate.Inst.ShowDialogueByDialogueId((int)MateDialogueID.ServerError5, mateId, null);
					break;					
					case "INVALID_MATE_REWARD_DATA":
						Mate.Inst.ShowDialogueByDialogueId((int)MateDialogueID.ServerError6, mateId, null);
					break;					
					case "INVALID_ACTIVE_EFFECT_DT":
						Mate.Inst.ShowDialogueByDialogueId((int)MateDialogueID.ServerError7, mateId, null);
					break;					
					case "INVALID_ACTIVE_EFFECT_EXPLORE":
						Mate.Inst.ShowDialogueByDialogueId((int)MateDialogueID.ServerError8, mateId, null);
					break;					
					case "INVALID_ACTIVE_EFFECT_ELECTION_INFO":
						Mate.Inst.ShowDialogueByDialogueId((int)MateDialogueID.ServerError9, mateId, null);
					break;					
					case "INVALID_MATE_QUEST_CREATE_DT":
						Mate.Inst.ShowDialogueByDialogueId((int)MateDialogueID.ServerError10, mateId, null);
					break;					
					case "INVALID_MATE_QUEST":
						Mate.Inst.ShowDialogueByDialogueId((int)MateDialogueID.ServerError11, mateId, null);
					break;					
					case "INVALID_MATE_QUEST_COUNT":
						Mate.Inst.ShowDialogueByDialogueId((int)MateDialogueID.ServerError12, mateId, null);
					break;					
					case "INVALID_MATE_QUEST_CREATE_CHECK":
						Mate.Inst.ShowDialogueByDialogueId((int)MateDialogueID.ServerError13, mateId, null);
					break;					
					case "INVALID_ALREADY_MATE_QUEST":
						Mate.Inst.ShowDialogueByDialogueId((int)MateDialogueID.ServerError14, mateId, null);
					break;
					default:
						SSAlertView.ShowConfirmAlertView (DatatableManager.GetServerErrorText((string)callback), null);
					break;
					}
				}
			});
		}
		else
		{
			Mate.Inst.ShowDialogueByDialogueId((int)MateDialogueID.AlreadyBuff, Mate.Inst.GetMateIdRandom(), null);
		}
		// Runs for both the request branch and the already-buffed branch, so the popup starts
		// closing without waiting for the server reply.
		HidePopup();
	}
	
	void TouchBuyCookieButton(UIButton btn)
	{
		int mateId = Mate.Inst.GetMateIdRandom();
		if(mateId == 0)
		{
			SSAlertView.ShowConfirmAlertView (UIText.MATE_EMTY, null);
			return;
		}
		
		bool check = false;
		if(LSHandler.Inst.effects.ContainsKey(Datatable.Inst.dtMateReward[_mateRewardId].Effect_ID))
		{
			if(LSHandler.Inst.effects[Datatable.Inst.dtMateReward[_mateRewardId].Effect_ID].iFinish < LSHandler.Inst.serverTime)
			{
				check = true;
			}
		}
		else
		{
			check = true;
		}
		
		if(check)
		{
			// A missing cookie item or a count below Price_Certain gives the cookie-failed
			// dialogue and closes the popup; e.g. 4 cookies against a price of 5 fails.
			if (!LSHandler.Inst.items.ContainsKey(MateSetting.Inst.MateRewardItemId))
			{
				Mate.Inst.ShowDialogueByDialogueId((int)MateDialogueID.CookieFailed, Mate.Inst.GetMateIdRandom(), null);
				HidePopup();
				return;
			}
			if (LSHandler.Inst.items[MateSetting.Inst.MateRewardItemId].iCount < Datatable.Inst.dtMateReward[_mateRewardId].Price_Certain)
			{
				Mate.Inst.ShowDialogueByDialogueId((int)MateDialogueID.CookieFailed, Mate.Inst.GetMateIdRandom(), null);
				HidePopup();
				return;
			}
			
			if(Datatable.Inst.dtMateReward[_mateRewardId].Price_Certain <= LSHandler.Inst.items[MateSetting.Inst.MateRewardItemId].iCount)
			{		
				// The reply goes to OnMateRewardBuy, which closes the popup only on success.
				LSHandler.Inst.doMateReward(_mateRewardId, mateId, 2, OnMateRewardBuy);
			}
			else
			{
				Mate.Inst.ShowDialogueByDialogueId((int)MateDialogueID.CookieFailed, Mate.Inst.GetMateIdRandom(), null);
				HidePopup();
			}
		}
		else
		{
			Mate.Inst.ShowDialogueByDialogueId((int)MateDialogueID.AlreadyBuff, Mate.Inst.GetMateIdRandom(), null);
			HidePopup();
		}
	}
	
	/// <summary>
	/// Handles the cookie purchase reply: null means success, and any other value is an error key
	/// shown as server error text while the popup stays open.
	/// </summary>
	void OnMateRewardBuy(object callback)
	{
		if (callback == null)
        {
			HidePopup();
			// The reward dialogue goes to Mate.Inst.mateId when it is set, and falls back to
			// OneMateId when it is zero.
			if(Mate.Inst.mateId == 0)
			{
				Mate.Inst.ShowDialogueByRewardId(_mateRewardId, Mate.Inst.OneMateId(), 2, null);
			}
			else
			{
				Mate.Inst.ShowDialogueByRewardId(_mateRewardId, Mate.Inst.mateId, 2, null);
			}
			// HidePopup has only started its animation, so calling and clearing the delegate here
			// means the animation's completion, if it runs later, finds it null and does not call
			// it again.
			if(_hideDelegate != null)
			{
				_hideDelegate();
			}
			_hideDelegate = null;
        }
        else
        {
			SSAlertView.ShowConfirmAlertView (DatatableManager.GetServerErrorText((string)callback), null);
        }
	}
}
