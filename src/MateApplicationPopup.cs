/*
 * Lets the player take on a mate with either a free or a crystal-priced contract item. Show fills
 * the labels from the item and mate settings tables, loads the mate thumbnail, and enables the
 * free button only when no unexpired type-1 mate exists. A button press goes to TouchApplication.
 * It contracts directly when the matching item is already owned, and otherwise buys the item
 * through MateBuyAndContract first. MateContract then sends the contract and, on success, runs the
 * success delegate, a dialogue and the hide animation.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using static _Datatable;
using LitJson;

public class MateApplicationPopup : MonoBehaviour
{
	[SerializeField]
    UIImageView mateThumbnailImageView;	
	[SerializeField]
	UIButton freeButton;
	[SerializeField]
	UIButton crystalButton;
	[SerializeField]
	UILabel mateMaxCountDescLabel;	
	[SerializeField]
	UILabel normalItemTitleLabel;
	[SerializeField]
	UILabel normalItemDescLabel;
	[SerializeField]
	UILabel specialItemTitleLabel;
	[SerializeField]
	UILabel specialItemDescLabel;
	
	/// <summary>
	/// Run by HidePopup's animation callback and then cleared, so it fires at most once per Show.
	/// </summary>
	System.Action _hideDelegate;
	
	/// <summary>
	/// Mate whose ID goes to the contract request and the follow-up dialogue; set by Show, so Show
	/// must run before any button press.
	/// </summary>
	private _Datatable.Mate _dtMate = null;
	
	private System.Action _successDelegate = null;
	
	public void Show(_Datatable.Mate dtMate, System.Action successDelegate = null, System.Action hideDelegate = null)
    {
        this._dtMate = dtMate;
        this._hideDelegate = hideDelegate;
        this._successDelegate = successDelegate;
		normalItemTitleLabel.text = DatatableManager.GetItemName(MateSetting.Inst.FreeMateItem);
		normalItemDescLabel.text = Datatable.Inst.dtItem[MateSetting.Inst.FreeMateItem].Desc;
		specialItemTitleLabel.text = DatatableManager.GetItemName(MateSetting.Inst.PaidMateItem);
		specialItemDescLabel.text = Datatable.Inst.dtItem[MateSetting.Inst.PaidMateItem].Desc;
		// The format argument is the combined limit, e.g. PaidMateMax 3 and FreeMateMax 1 put 4
		// into the text.
		mateMaxCountDescLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.MATE_APPLICATION_DESC3), MateSetting.Inst.PaidMateMax + MateSetting.Inst.FreeMateMax);
		crystalButton.SetTitle(UIControl.UIControlState.Normal, Datatable.Inst.dtItem[MateSetting.Inst.PaidMateItem].Price_Crystal.ToString());
		SetFreeMateButton();
		ResourceManager.Inst.LoadTexture(DatatableManager.GetServantImageNameByID(_dtMate.ServantID, ServantImageType.Thumb), (texture) =>
		{
			mateThumbnailImageView.image = texture ;
		});
        AnimationEffect.PopupShowAnimation(GetComponent<UIView>(), () =>
        {
        });
	}
	
	void SetFreeMateButton()
	{
		// Becomes true when any type-1 mate's expiry is still after the server time, that is when
		// a free mate is active, and the free button is then disabled.
		bool isExpire = false;
		foreach(KeyValuePair<int, LSHandler.MateServant> data in LSHandler.Inst.mateServants)
		{
			if(data.Value.iType == 1 && LSHandler.Inst.serverTime < data.Value.iExpire)
			{
				isExpire = true;
			}
		}
		if(isExpire)
		{
			freeButton.isDisabled = true;
		}
		else
		{
			freeButton.isDisabled = false;
		}
	}
	
	/// <summary>
	/// Sends the contract for _dtMate with the given form type (1 free, 2 paid) under a loading
	/// view; a null callback means success, and any other value is an error key shown as server
	/// error text.
	/// </summary>
	void MateContract(int type)
	{
		SceneManager.Inst.ShowLoadingView(0.3f);		
		LSHandler.Inst.doMateServantContract(this._dtMate.ID, type, (callback) =>
		{
			SceneManager.Inst.HideLoadingView();			
			if (callback == null)
			{
				Debug.LogWarning("succed");
				// The dialogue, sound and HidePopup all sit inside this check, so without a
				// success delegate a successful contract leaves the popup open.
				if(this._successDelegate != null)
				{
					this._successDelegate();
					// HidePopup waits until the after-friendship dialogue finishes.
					Mate.Inst.ShowDialogueByDialogueId((int)MateDialogueID.AfterFriendShip, this._dtMate.ID, () =>
			        {
						HidePopup();
			        });
					SoundManager.Inst.PlayEffect(SoundEffect.APPLY_MATE, false, true);
				}
			}
			else
			{									
				SSAlertView.ShowConfirmAlertView (DatatableManager.GetServerErrorText((string)callback), null);
			}
		});	
	}
	
	/// <summary>
	/// Counts mates of type 1 whose expiry is later than the server time; expired entries are
	/// ignored.
	/// </summary>
	int GetFreeMateCount()
	{
		int cnt = 0;
		foreach(KeyValuePair<int, LSHandler.MateServant> data in LSHandler.Inst.mateServants)
		{
			if(data.Value.iType == 1 && LSHandler.Inst.serverTime < data.Value.iExpire)
			{
				cnt = cnt + 1;
			}
		}
		return cnt;
	}
	
	/// <summary>
	/// Same count as GetFreeMateCount, for type 2 mates.
	/// </summary>
	int GetPaidMateCount()
	{
		int cnt = 0;
		foreach(KeyValuePair<int, LSHandler.MateServant> data in LSHandler.Inst.mateServants)
		{
			if(data.Value.iType == 2 && LSHandler.Inst.serverTime < data.Value.iExpire)
			{
				cnt = cnt + 1;
			}
		}
		return cnt;
	}
	
	/// <summary>
	/// Values match the button markers and the type codes sent to the server: Free is 1, Paid is 2.
	/// </summary>
	enum ApplicationFormType
	{
		Free = 1,
		Paid,	
	}
	
	/// <summary>
	/// Buys the contract item from the shop and chains straight into MateContract only if the
	/// purchase succeeds.
	/// </summary>
	void MateBuyAndContract(int type)
	{
		if(type == (int)ApplicationFormType.Free)
		{
			// Any active free mate blocks buying another free item.
			if(GetFreeMateCount() > 0)
			{			
				SSAlertView.ShowConfirmAlertView (UIText.MATE_EXEED, null);
				return;
			}
				
			SceneManager.Inst.ShowLoadingView(0.3f);		
		    LSHandler.Inst.doShopItem(MateSetting.Inst.FreeMateItemShopId, (callback) =>
		    {
				SceneManager.Inst.HideLoadingView();			
		        if (callback == null)
		        {
					MateContract(type);
					// Refreshes the free button right after sending the contract, before the
					// contract's reply arrives.
					SetFreeMateButton();
		        }
		        else
		        {									
					// Unlike the paid path, the free purchase error is shown as the raw callback
					// string rather than mapped through GetServerErrorText.
					SSAlertView.ShowConfirmAlertView ((string)callback, null);
		        }
		    });	
		}
		else
		{
			// Checked on the client before the request, e.g. 50 crystals against a price of 100
			// shows the not-enough alert.
			if(LSHandler.Inst.user.iCrystal < Datatable.Inst.dtItem[MateSetting.Inst.PaidMateItem].Price_Crystal)
			{			
				SSAlertView.ShowConfirmAlertView (UIText.CRYSTAL_NOT_ENOUGH_ONLY, null);
				return;
			}
			
			// Rejects only when more than three paid mates are active, so with three active a
			// further purchase still goes through.
			if(GetPaidMateCount() > 3)
			{			
				SSAlertView.ShowConfirmAlertView (UIText.MATE_EXEED, null);
				return;
			}
				
			SceneManager.Inst.ShowLoadingView(0.3f);		
		    LSHandler.Inst.doShopItem(MateSetting.Inst.PaidMateItemShopId, (callback) =>
		    {
				SceneManager.Inst.HideLoadingView();			
		        if (callback == null)
		        {
					MateContract(type);
		        }
		        else
		        {						
					SSAlertView.ShowConfirmAlertView (DatatableManager.GetServerErrorText((string)callback), null);
		        }
		    });	
		}
	}
	
	/// <summary>
	/// Reads the button's marker as the form type: marker 1 means Free, 2 means Paid, and anything
	/// else does nothing. An owned item with a count above zero is used directly; a missing or
	/// empty item is bought first.
	/// </summary>
	void TouchApplication(UIButton btn)
	{
		switch((ApplicationFormType)btn.marker)
		{
		case ApplicationFormType.Free:
			if(LSHandler.Inst.items.ContainsKey(MateSetting.Inst.FreeMateItem))
			{					
				if(LSHandler.Inst.items[MateSetting.Inst.FreeMateItem].iCount > 0)
				{
					MateContract((int)ApplicationFormType.Free);
				}
				else
				{
					MateBuyAndContract((int)ApplicationFormType.Free);
				}
			}
			else
			{
				MateBuyAndContract((int)ApplicationFormType.Free);
			}
			break;
		case ApplicationFormType.Paid:
			if(LSHandler.Inst.items.ContainsKey(MateSetting.Inst.PaidMateItem))
			{					
				if(LSHandler.Inst.items[MateSetting.Inst.PaidMateItem].iCount > 0)
				{
					MateContract((int)ApplicationFormType.Paid);
				}
				else
				{
					MateBuyAndContract((int)ApplicationFormType.Paid);
				}
			}
			else
			{
				MateBuyAndContract((int)ApplicationFormType.Paid);
			}
			break;	
		default:
			break;
		}
	}
	
	void TouchCloseButton(UIButton button)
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
}
