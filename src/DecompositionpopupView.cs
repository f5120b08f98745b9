/*
 * Lets the player pick how many of one item to purify, then sends the request. _itemid and
 * _itemcount are the shared state. Every count change recomputes the ether gained and the gold
 * cost as count times per-item table values, recolors the price and disables the use button when
 * gold can't cover it. A tap steps the count by one. Holding the button for 0.8 s starts a
 * coroutine that steps by ten every 0.1 s while the button stays highlighted. DoItemUse sends the
 * count to doItemPurify and, on success, updates ether, hides the popup, notifies
 * itempurifyDelegate and shows Ether rewards.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class DecompositionpopupView : UIView {

	/// <summary>
	/// The attribute applies to battleRewardItem, the next declared field.
	/// </summary>
	[SerializeField]

	BattleRewardItem battleRewardItem;
	public ItemThumbnail itemThumbnail;
	public UILabel itemCountLabel;
	public UILabel itemNameLabel;	
	public UILabel itemEffectLabel;	
	public UILabel itemDescriptionLabel;
	public UILabel GetEthercountLabel;
	public UILabel GoldPriceLabel;
	public UILabel EtherCountLabel;
	public UIView thisView;
	public UIImageView backgroundImageView;
	public UIButton itemcountDown;
	public UIButton itemcounUp;
	public UIButton useItemButton;
	public UIButton closeButton;
	/// <summary>
	/// The selected count. Single-step buttons keep it between 1 and the owned count, and it is 0
	/// when nothing is owned.
	/// </summary>
	private int _itemcount;
	private int _itemid;
	/// <summary>
	/// The click flags are set while a button is down, and the long flags are set by the delayed
	/// PressUp or PressDown. Both must be true to start a repeat coroutine.
	/// </summary>
	private bool _countupclick;
	private bool _countuplong;
	private bool _countdownclick;
	private bool _countdownlong;
	private Coroutine _countupCoroutine;
	private Coroutine _countdownCoroutine;

	/// <summary>
	/// Called with the item id after a successful purify; DetailPopupView assigns it.
	/// </summary>
	public DecompositionpopupView.ItemPurifyDelegateMethod itempurifyDelegate;

	public delegate void ItemPurifyDelegateMethod(int idItem);
	public void Show(int idItem) {
		SetData(idItem);
		AnimationEffect.PopupShowAnimation(thisView);
	}
	public void Hide() {
		AnimationEffect.PopupHideAnimation(thisView);
	}

	void SetData(int idItem) {
		_itemid = idItem;
		itemThumbnail.SetData(idItem);
		
		Vector3 labelPosition = itemEffectLabel.transform.localPosition;
		itemEffectLabel.transform.localPosition = labelPosition;
		
		
		itemNameLabel.text = DatatableManager.GetItemName(_itemid);	
				
		itemDescriptionLabel.text = DatatableManager.GetUIText(UIText.ATELIER_PURIFYMANUAL_TEXT);
		
		
		// Starts at 1 when any are owned, otherwise at the owned count.
		if(LSHandler.Inst.GetItemCount(_itemid) > 0){
			_itemcount = 1;
		}else{
			_itemcount = LSHandler.Inst.GetItemCount(_itemid);
		}
		
		itemCountLabel.text = _itemcount.ToString();
		
		GetEthercountLabel.text = SetEtherCount(_itemcount).ToString();
		GoldPriceLabel.text = SetGoldPrice(_itemcount).ToString();
		SetGoldPriceLabelState();
		
		if(DatatableManager.GetIsUsableItem(_itemid) && LSHandler.Inst.GetItemCount(_itemid) > 0){
			backgroundImageView.height = 524;
			useItemButton.marker = _itemid;
			useItemButton.gameObject.SetActive(true);
			closeButton.gameObject.SetActive(true);
		}
		
		SetDontPurify();
	}
	
	/// <summary>
	/// Example: count 3 and a purify value of 20 give 60 ether.
	/// </summary>
	int SetEtherCount(int itemcount){
		return itemcount * DatatableManager.GetItemPurifyValue(_itemid);
	}
	
	int SetGoldPrice(int itemcount){
		return itemcount * DatatableManager.GetItemPurifyPrice(_itemid);
	}
	
	/// <summary>
	/// The price turns red when it exceeds current gold, otherwise it takes the fixed dark color.
	/// </summary>
	void SetGoldPriceLabelState(){
		var price = SetGoldPrice(_itemcount);
		var gold = LSHandler.Inst.user.iGold;
		if(price > (int)gold){
			GoldPriceLabel.fontColor = Color.red;
		}else{
			GoldPriceLabel.fontColor = new Color32(48, 24 , 14,  255);
		}
	}
	
	void SetDontPurify(){
		var price = SetGoldPrice(_itemcount);
		var gold = LSHandler.Inst.user.iGold;
		// Also disabled when gold is zero, even if the price is zero too.
		if((price > (int)gold) || ((int)gold == 0)){
			useItemButton.isDisabled = true;
		}else{
			useItemButton.isDisabled = false;
		}
	}

	void TappedDetailPopView(){
	}
	void TouchUseButton(UIButton button) {
		DoItemUse(_itemid);
	}
	void TouchCloseButton(UIButton button) {
		Hide();
	}
	
	/// <summary>
	/// The count becomes min(gold / price, owned). Example: gold 1000 and price 300 give 3, and
	/// with only 2 owned the count becomes 2.
	/// </summary>
	void TouchItemAllButton(UIButton button){		
		var allcount = (int)LSHandler.Inst.user.iGold / DatatableManager.GetItemPurifyPrice(_itemid);
		
		if(allcount > LSHandler.Inst.GetItemCount(_itemid)){
			_itemcount = LSHandler.Inst.GetItemCount(_itemid);
		}else{
			_itemcount = allcount;
		}		
		
		itemCountLabel.text = _itemcount.ToString();
		
		GetEthercountLabel.text = SetEtherCount(_itemcount).ToString();
		GoldPriceLabel.text = SetGoldPrice(_itemcount).ToString();
		SetGoldPriceLabelState();
		SetDontPurify();
		
	}	
	
	/// <summary>
	/// Acts only above 1, so taps never go below 1. PressDown is scheduled for 0.8 s later, and any
	/// running up-repeat is stopped so both never run together.
	/// </summary>
	void TouchItemCountDown(UIButton button){
	if(_itemcount > 1){	
		
		_countdownclick = true;		
		_itemcount--;
				
		itemCountLabel.text = _itemcount.ToString();
		GetEthercountLabel.text = SetEtherCount(_itemcount).ToString();
		GoldPriceLabel.text = SetGoldPrice(_itemcount).ToString();
		SetGoldPriceLabelState();
		SetDontPurify();
		
		Invoke("PressDown", 0.8f);
		
		if(_countupCoroutine != null) StopCoroutine(_countupCoroutine);
	}
	}
	
	/// <summary>
	/// Clearing the click flag and cancelling the invoke keeps a pending PressDown from starting a
	/// repeat after release.
	/// </summary>
	void TouchItemCountDownStop(UIButton button){
		_countdownclick = false;
		if(_countdownCoroutine != null) StopCoroutine(_countdownCoroutine);
		CancelInvoke("PressDown");
	}	
	
	void PressDown(){
		_countdownlong = true;
		if(_countdownclick && _countdownlong){
			_countdownlong = false;
			_countdownCoroutine = StartCoroutine(PressItemCountDown());
		}
	}		

	/// <summary>
	/// Steps down by ten while the count is above 10 and the button is held. Example: 27 becomes
	/// 17, then 7, and since 7 is at most 10 it snaps to 1. A release at 17 leaves 17.
	/// </summary>
	IEnumerator PressItemCountDown(){
			
		while(_itemcount > 10 && itemcountDown.isHighlighted){			
				_itemcount -= 10;
					
				itemCountLabel.text = _itemcount.ToString();
				GetEthercountLabel.text = SetEtherCount(_itemcount).ToString();
				GoldPriceLabel.text = SetGoldPrice(_itemcount).ToString();
				SetGoldPriceLabelState();
				SetDontPurify();
					
				yield return new WaitForSeconds(0.1f);
		}
		
		if(_itemcount <= 10){
			_itemcount = 1;		
			itemCountLabel.text = _itemcount.ToString();
			GetEthercountLabel.text = SetEtherCount(_itemcount).ToString();
			GoldPriceLabel.text = SetGoldPrice(_itemcount).ToString();
			SetGoldPriceLabelState();
			SetDontPurify();
		}
		StopCoroutine(PressItemCountDown());
		yield return 0;
	}				
	
		
	/// <summary>
	/// Taps are capped at the owned count.
	/// </summary>
	void TouchItemCountUp(UIButton button){
	if(_itemcount < LSHandler.Inst.GetItemCount(_itemid)){	
		
		_countupclick = true;		
		_itemcount++;
				
		itemCountLabel.text = _itemcount.ToString();
		GetEthercountLabel.text = SetEtherCount(_itemcount).ToString();
		GoldPriceLabel.text = SetGoldPrice(_itemcount).ToString();
		SetGoldPriceLabelState();
		SetDontPurify();
		
		Invoke("PressUp", 0.8f);
		
		if(_countdownCoroutine != null) StopCoroutine(_countdownCoroutine);
	}
	}
	
	void TouchItemCountUpStop(UIButton button){
		_countupclick = false;
		if(_countupCoroutine != null) StopCoroutine(_countupCoroutine);
		CancelInvoke("PressUp");
	}	
	
	void PressUp(){
		_countuplong = true;
		if(_countupclick && _countuplong){
			_countuplong = false;
			_countupCoroutine = StartCoroutine(PressItemCountUp());
		}
	}		

	/// <summary>
	/// Adds ten per step and clamps to the owned count. Example: with 25 owned, 8 becomes 18, then
	/// 28, which is clamped to 25, and the loop ends.
	/// </summary>
	IEnumerator PressItemCountUp(){
			
		while((_itemcount < LSHandler.Inst.GetItemCount(_itemid)) && itemcounUp.isHighlighted){			
				_itemcount += 10;
			
				
				itemCountLabel.text = _itemcount.ToString();
				GetEthercountLabel.text = SetEtherCount(_itemcount).ToString();
				GoldPriceLabel.text = SetGoldPrice(_itemcount).ToString();
				SetGoldPriceLabelState();
				SetDontPurify();
				
				if(_itemcount > LSHandler.Inst.GetItemCount(_itemid)){
					_itemcount = LSHandler.Inst.GetItemCount(_itemid);
				
					itemCountLabel.text = _itemcount.ToString();
					GetEthercountLabel.text = SetEtherCount(_itemcount).ToString();
					GoldPriceLabel.text = SetGoldPrice(_itemcount).ToString();
					SetGoldPriceLabelState();
					SetDontPurify();
				}
				
					
				yield return new WaitForSeconds(0.1f);
		}		
		StopCoroutine(PressItemCountUp());
		yield return 0;
	}		

	/// <summary>
	/// The loading view is shown before the request and hidden in its callback. A null result means
	/// success, and any other result is a server error key passed to GetServerErrorText.
	/// </summary>
	void DoItemUse(int idItem) {
		SceneManager.Inst.ShowLoadingView(0.3f);
		LSHandler.Inst.doItemPurify(idItem, _itemcount,
			(object dopurifyResult) => {
				SceneManager.Inst.HideLoadingView();
				if (dopurifyResult == null) {				
					EtherCountLabel.text = LSHandler.Inst.user.iEther.ToString();
					Hide();					
					if (itempurifyDelegate != null)
						itempurifyDelegate.Invoke(idItem);
					
					SoundManager.Inst.PlayEffect(SoundEffect.N_LESSON_GOLDGET);
					// Only rewards of type "Ether" are displayed.
					foreach (LSHandler.Reward reward in LSHandler.Inst.rewards) {
						switch (reward.type) {
							case "Ether":
								battleRewardItem.ShowReward(reward);
								break;
						}
					}
				}
				else {
					SSAlertView.ShowConfirmAlertView(DatatableManager.GetServerErrorText((string)dopurifyResult));
				}   
			}
		);
	}
}
