/*
 * Shows a purchase popup for one item-shop entry, offering a crystal price, a gold price, or both.
 * Show calls SetData, which looks up the entry and its paired entry in the other currency, fills
 * the labels and arranges the buttons; the popup animates in only if that succeeds. Each buy
 * handler passes its entry to UITableViewItemShopCell.BuyItemShop, whose completion callback sets
 * _isBuy and hides the popup. Hide then reports _isBuy to the delegate given to Show. The
 * inspector layout of the buttons is captured once, so a later two-currency showing can restore it
 * after a single-currency showing has rearranged it.
 */
using UnityEngine;
using System;

public class DirectShopPopup : MonoBehaviour
{
	[SerializeField]
	private UIView _thisView;
	
	[SerializeField]
	private ItemThumbnail _itemThumbnail;
	[SerializeField]
	private UILabel _itemNameLabel;
	[SerializeField]
	private UILabel _itemEffectLabel;
	[SerializeField]
	private UILabel _itemDescriptionLabel;
	[SerializeField]
	private UIButton _buyCrystalButton;
	[SerializeField]
	private UIButton _buyGoldButton;
	[SerializeField]
	private UIButton _closeButton;
	
	[SerializeField]
	private UIImageLabel _priceCrystalImageLabel;
	[SerializeField]
	private UIImageLabel _priceGoldImageLabel;
	
	/// <summary>
	/// The crystal entry (currency CURRENCY_TYPE.TYPE_CASH) and the gold entry; either stays null
	/// when the entry has no pair.
	/// </summary>
	private _Datatable.ItemShop _crystalItemShop;
	private _Datatable.ItemShop _goldItemShop;
	
	/// <summary>
	/// Hide calls this with whether a purchase completed; it is replaced on every successful Show.
	/// </summary>
	private Action<bool> _hidePopupDelegate;
	private bool _isBuy;
	
	/// <summary>
	/// Original positions and widths of the buttons and price labels, recorded once in SetData.
	/// </summary>
	private bool _layoutSaved;
	private Vector3 _crystalButtonPos, _goldButtonPos, _closeButtonPos;
	private float _crystalButtonWidth, _goldButtonWidth, _closeButtonWidth, _priceCrystalWidth, _priceGoldWidth;
	
	public void Show (int idItemShop, Action<bool> hidePopupDelegate)
	{
		// On failure the previous delegate and _isBuy are left as they were, and no animation
		// plays.
		if (!SetData(idItemShop)) {
			_crystalItemShop = null;
			_goldItemShop = null;
			
			return;
		}

		_hidePopupDelegate = hidePopupDelegate;
		// Reset so that a purchase from an earlier showing is not reported again.
		_isBuy = false;
		
		AnimationEffect.PopupShowAnimation(_thisView, null);
	}
	
	public void Hide ()
	{
		// A popup that is already inactive neither calls the delegate nor animates.
		if ( !gameObject.activeInHierarchy ) {
			return;
		}
		
		if (_hidePopupDelegate != null) {
			_hidePopupDelegate (_isBuy);
		}
		
		AnimationEffect.PopupHideAnimation(_thisView, null);
	}
	
	/// <summary>
	/// Returns false when the id is unknown, or when both currencies exist but sell different
	/// quantities; for example, a crystal entry of quantity 10 paired with a gold entry of quantity
	/// 5 fails.
	/// </summary>
	private bool SetData (int idItemShop)
	{
		// Cleared first so that a pair from the previous showing cannot survive a failed lookup.
		_crystalItemShop = null;
		_goldItemShop = null;
		
		_Datatable.ItemShop itemShop = DatatableManager.GetItemShop(idItemShop);
		
		if (itemShop == null) {
			return false;
		}
		
		if ( itemShop.CurrencyType == CURRENCY_TYPE.TYPE_CASH ) // Crystal
		{
			_crystalItemShop = itemShop;
			_goldItemShop = DatatableManager.GetPairItemShop(itemShop.ID);
		}
		else if ( itemShop.CurrencyType == CURRENCY_TYPE.TYPE_GOLD ) // Gold
		{
			_goldItemShop = itemShop;
			_crystalItemShop = DatatableManager.GetPairItemShop(itemShop.ID);
		}
		
		// Both entries share one name-and-quantity label, so a pair must sell the same quantity.
		if ( _crystalItemShop != null && _goldItemShop != null &&
			_crystalItemShop.Item_Quantity != _goldItemShop.Item_Quantity ) {
			return false;
		}
			
		// The display uses the entry that was looked up, whichever currency it is priced in.
		_itemThumbnail.SetData(itemShop.Item_ID);
		_itemNameLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat
			(DatatableManager.GetUIText(UIText.SHOP_ITEMSHOP_ITEM_NAME_FORMAT), 
				DatatableManager.GetItemName(itemShop.Item_ID), itemShop.Item_Quantity);
		_itemEffectLabel.text = DatatableManager.GetItemDescEffect(itemShop.Item_ID);
		_itemDescriptionLabel.text = DatatableManager.GetItemDesc(itemShop.Item_ID);
		
		if ( _crystalItemShop != null ) {
			_priceCrystalImageLabel.text = _crystalItemShop.Price_Crystal.ToString();
		}
		if ( _goldItemShop != null ) {
			_priceGoldImageLabel.text = _goldItemShop.Price_Gold.ToString();
		}
		
		// This must run before the branches below move the buttons; recording any later could save
		// a single-currency layout as the original.
		if ( !_layoutSaved ) {
			_crystalButtonPos = _buyCrystalButton.transform.localPosition;
			_goldButtonPos = _buyGoldButton.transform.localPosition;
			_closeButtonPos = _closeButton.transform.localPosition;
			_crystalButtonWidth = _buyCrystalButton.width;
			_goldButtonWidth = _buyGoldButton.width;
			_closeButtonWidth = _closeButton.width;
			_priceCrystalWidth = _priceCrystalImageLabel.width;
			_priceGoldWidth = _priceGoldImageLabel.width;
			_layoutSaved = true;
		}
		
		// Single-currency layout: the missing currency's button is hidden and the remaining buy
		// button goes to x 30 with width 160 and a price label width of 100. The close button goes
		// to x 246 with width 160.
		if ( _crystalItemShop == null ) {
			_buyCrystalButton.gameObject.SetActive(false);
			
			_buyGoldButton.gameObject.SetActive(true);
			_buyGoldButton.transform.localPosition = new Vector3(30, _buyGoldButton.transform.localPosition.y, _buyGoldButton.transform.localPosition.z);
			_buyGoldButton.width = 160;
			_priceGoldImageLabel.width = 100;
			
			_closeButton.transform.localPosition = new Vector3(246, _closeButton.transform.localPosition.y, _closeButton.transform.localPosition.z);
			_closeButton.width = 160;
		} else if ( _goldItemShop == null ) {
			_buyGoldButton.gameObject.SetActive(false);
			
			_buyCrystalButton.gameObject.SetActive(true);
			_buyCrystalButton.transform.localPosition = new Vector3(30, _buyGoldButton.transform.localPosition.y, _buyGoldButton.transform.localPosition.z);
			_buyCrystalButton.width = 160;
			_priceCrystalImageLabel.width = 100;
			
			_closeButton.transform.localPosition = new Vector3(246, _closeButton.transform.localPosition.y, _closeButton.transform.localPosition.z);
			_closeButton.width = 160;
		} else {
			_buyCrystalButton.gameObject.SetActive(true);
			_buyGoldButton.gameObject.SetActive(true);
			_buyCrystalButton.transform.localPosition = _crystalButtonPos;
			_buyGoldButton.transform.localPosition = _goldButtonPos;
			_closeButton.transform.localPosition = _closeButtonPos;
			_buyCrystalButton.width = _crystalButtonWidth;
			_buyGoldButton.width = _goldButtonWidth;
			_closeButton.width = _closeButtonWidth;
			_priceCrystalImageLabel.width = _priceCrystalWidth;
			_priceGoldImageLabel.width = _priceGoldWidth;
		}
		
		return true;
	}
	
	private void TouchCloseButton (UIButton button)
	{
		Hide();
	}
	
	private void TouchBuyCrystalButton( UIButton button )
	{
		if (_crystalItemShop == null) {
			return;
		}
		
		// The callback sets _isBuy before calling Hide, so the delegate receives true.
		UITableViewItemShopCell.BuyItemShop(_crystalItemShop, () => { 
			_isBuy = true;
			Hide();
		});
	}
	
	private void TouchBuyGoldButton( UIButton button )
	{
		if (_goldItemShop == null) {
			return;
		}

		UITableViewItemShopCell.BuyItemShop(_goldItemShop, () => { 
			_isBuy = true;
			Hide();
		});
	}
}
