/*
 * Shows one item's details. SetData fills the labels from the item table and picks one of three
 * layouts: a use button when the item is usable and owned, a purify button when a decomposition
 * popup is linked and the item can be purified, or no buttons. For period items it looks up the
 * matching active effect and refreshes the remaining time every second until
 * PeriodItemState.UpdateRemainTime returns false or the popup hides. Use calls doItemUse and maps
 * known server error keys to UI text. Purify hands the item to DecompositionpopupView, whose
 * success callback is forwarded to itemUseDelegate.
 */
using UnityEngine;

public class DetailPopupView : UIView {
	public ItemThumbnail itemThumbnail;
	
	public GameObject periodGameObject;
	
	public UILabel itemNameLabel;	
	public UILabel itemEffectLabel;	
	public UILabel itemDescriptionLabel;
	public UILabel itemRemainTimeLabel;
	public UILabel UseBUttonTitleLabel;
	public UIView thisView;
	public UIImageView backgroundImageView;
	public UIButton useItemButton;
	public UIButton closeButton;
    /// <summary>
    /// Null unless the item is a period item with an active entry in LSHandler.Inst.effects.
    /// </summary>
    LSHandler.Effect effect;

	public delegate void ItemUseDelegateMethod(int idItem);
	public ItemUseDelegateMethod itemUseDelegate;

	[SerializeField]
	DecompositionpopupView itemDecompositionpopupView;
	/// <summary>
	/// Selects TouchUseButton's action. It is set in the use and purify branches and left unchanged
	/// when no buttons are shown.
	/// </summary>
	bool isPurifyItem = false;
	int _ItemID;

	System.Action _buySuccesDelegate;

	/// <summary>
	/// The success callback is stored after SetData and runs only after a successful item use.
	/// </summary>
	public void Show(int idItem, bool isReadOnly = false, System.Action buySuccesDelegate = null) {
		SetData(idItem, isReadOnly);
		AnimationEffect.PopupShowAnimation(thisView);
		_buySuccesDelegate = buySuccesDelegate;
	}
	/// <summary>
	/// Cancelling the repeating refresh stops the timer from running on a hidden popup.
	/// </summary>
	public void Hide() {
		CancelInvoke("UpdateRemainTime");
		AnimationEffect.PopupHideAnimation(thisView);
	}
	void SetData(int idItem, bool isReadOnly) {
		bool isPeriodItem = DatatableManager.GetIsPeriodItem(idItem);
		effect = null;
		_ItemID = idItem;
		
		if(isPeriodItem){
			int itemEffectId = DatatableManager.GetItemEffect(idItem);
			
			if(LSHandler.Inst.effects.ContainsKey(itemEffectId)){
				effect = LSHandler.Inst.effects[itemEffectId];
			}
		}
			
		
		itemThumbnail.SetData(idItem);

		Vector3 labelPosition = itemEffectLabel.transform.localPosition;
		if (isPeriodItem) {
			labelPosition.y = -215;
			periodGameObject.SetActive(true);
			// The first repeat fires after one second, so an immediate call fills the label now.
			InvokeRepeating("UpdateRemainTime", 1, 1);
			UpdateRemainTime();
		} else {
			labelPosition.y = -190;
			periodGameObject.SetActive(false);
		}
		itemEffectLabel.transform.localPosition = labelPosition;
		
		
		itemNameLabel.text = DatatableManager.GetItemName(idItem);		
		itemEffectLabel.text = DatatableManager.GetItemDescEffect(idItem);		
		
		itemDescriptionLabel.text = DatatableManager.GetItemDesc(idItem);
		// isReadOnly suppresses only this use branch, so a read-only item can still get the purify
		// button.
		if (!isReadOnly && DatatableManager.GetIsUsableItem(idItem) && LSHandler.Inst.GetItemCount(idItem) > 0) {
            useItemButton.SetTitle(UIControl.UIControlState.Normal, DatatableManager.GetUIText(UIText.ATELIER_ITEM_USE));
			useItemButton.GetComponent<UILocalizationSetter>().text = UIText.ATELIER_ITEM_USE;
			backgroundImageView.height = 524;
			useItemButton.marker = idItem;
			useItemButton.gameObject.SetActive(true);
			closeButton.gameObject.SetActive(true);
			isPurifyItem = false;
		} else if (itemDecompositionpopupView == null || !DatatableManager.GetItemPurify(idItem)) {
			backgroundImageView.height = 456;
			useItemButton.gameObject.SetActive(false);
			closeButton.gameObject.SetActive(false);
		} else {
            useItemButton.SetTitle(UIControl.UIControlState.Normal, DatatableManager.GetUIText(UIText.ATELIER_ITEMPURIFY_BUTTON));
			useItemButton.GetComponent<UILocalizationSetter>().text = UIText.ATELIER_ITEMPURIFY_BUTTON;
			backgroundImageView.height = 524;
			useItemButton.gameObject.SetActive(true);
			closeButton.gameObject.SetActive(true);
			isPurifyItem = true;
		}
		
		// Disables the purify button when none are owned. Every other layout leaves the button
		// enabled.
		if(LSHandler.Inst.GetItemCount(idItem) <= 0 && isPurifyItem){
			useItemButton.isDisabled = true;
		}else{
			useItemButton.isDisabled = false;
		}
		
	}

	void ItemPurify(int idItem){
		itemDecompositionpopupView.Show(idItem);			
		itemDecompositionpopupView.itempurifyDelegate = ItemPurifyDelegate;
	}
	void ItemPurifyDelegate(int idItem){
		if (itemUseDelegate != null)
			itemUseDelegate.Invoke(idItem);
	}
		
	void UpdateRemainTime() {
		if (!PeriodItemState.UpdateRemainTime(effect, itemRemainTimeLabel))
			CancelInvoke("UpdateRemainTime");
	}

	void TappedDetailPopView(){
		Hide();
	}
	/// <summary>
	/// The use path reads button.marker, which the use branch set to the item id. The purify path
	/// uses _ItemID and hides this popup before opening the decomposition popup.
	/// </summary>
	void TouchUseButton(UIButton button) {
		if(isPurifyItem == false)
			DoItemUse(button.marker);
		else{			
			if(LSHandler.Inst.GetItemCount(_ItemID) != 0){				
				Hide();				
				ItemPurify(_ItemID);
			}
		}
	}
	void TouchCloseButton(UIButton button) {
		Hide();
	}

	void DoItemUse(int idItem) {
		SceneManager.Inst.ShowLoadingView(0.3f);
		LSHandler.Inst.doItemUse(idItem, 
            (object doItemUseResult) => {
                SceneManager.Inst.HideLoadingView();
                if (doItemUseResult == null) {
                    Hide();
					if (itemUseDelegate != null)
						itemUseDelegate.Invoke(idItem);

					if (_buySuccesDelegate != null) {
						_buySuccesDelegate();
					}
                }
                else {
                    string msg;

                    // Known error keys are mapped to UI text, and any other key is shown as
                    // returned.
                    switch ((string)doItemUseResult) {
                        case "AP_ALREADY_MAX":
                            msg = DatatableManager.GetUIText(UIText.ATELIER_AP_ALREADY_MAX);
                            break;
                        case "MP_ALREADY_MAX":
                            msg = DatatableManager.GetUIText(UIText.ATELIER_MP_ALREADY_MAX);
                            break;
                        case "SERVANTSLOT_INVALID":
                            msg = DatatableManager.GetUIText(UIText.ATELIER_INVALID_SERVANTSLOT);
                            break;
                        case "FRIENDSLOT_INVALID":
                            msg = DatatableManager.GetUIText(UIText.ATELIER_INVALID_FRIENDSLOT);
                            break;
						case "EXPLORESLOT_INVALID":
                            msg = DatatableManager.GetUIText(UIText.ATELIER_MY_ITEM_SORT_BUTTON_MAX);
                            break;
                        default:
                            msg = (string)doItemUseResult;
                            break;
                    }
                    SSAlertView.ShowConfirmAlertView(msg);
                }
            }
        );
	}


}
