/*
 * Fills one event-bundle panel with its title, two descriptions, up to four reward slots, a
 * background texture and a purchase button, all read from the event-package table row named by a
 * schedule. SetData must run first, because every other method indexes the table with the stored
 * schedule. A per-schedule purchase flag decides whether the button shows the localized price or
 * the already-purchased state. A tap checks the crystal cap, asks for confirmation, then charges
 * directly on dev or stage configs or goes through store billing, and re-reads the flag on
 * success.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventPackage : MonoBehaviour {
	[SerializeField]
	private UILabel packageTitle;

	[SerializeField]
	private List<RewardThumbnail> itemThumbnailList;
	
	[SerializeField]
	private List<UILabel> itemCount;

	[SerializeField]
	private UIButton purchaseButton;

	[SerializeField]
	private UILabel desc0;

	[SerializeField]
	private UILabel desc1;

	[SerializeField]
	private UIImageView packageImageView;

	/// <summary>
	/// Set by SetData and read by every other method, so none of them may run before SetData has
	/// been called once.
	/// </summary>
	private LSHandler.EventPackageSchedule _eps;
	private System.Action _hideDelegate;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SetData(LSHandler.EventPackageSchedule eps, System.Action hideDelegate)
	{
		_eps = eps;
		// _eps is already replaced when this returns, but the labels, slots and button keep
		// whatever an earlier call showed.
		if(Datatable.Inst.dtEventPackage.ContainsKey(_eps.idEventPackage) == false)
		{
			return;
		}
		packageTitle.text = Datatable.Inst.dtEventPackage[_eps.idEventPackage].PackageTitle;
		desc0.text = Datatable.Inst.dtEventPackage[_eps.idEventPackage].Desc_0;
		desc1.text = Datatable.Inst.dtEventPackage[_eps.idEventPackage].Desc_1;
		_hideDelegate = hideDelegate;
		SetSlot();
		SetPackageBackgroundImage();
		SetPurChaseButton();
	}

	private void SetPackageBackgroundImage()
	{

		// The texture arrives through a callback, so the image may appear after SetData has
		// returned.
		ResourceManager.Inst.LoadTexture(Datatable.Inst.dtEventPackage[_eps.idEventPackage].GoodsImage, delegate(Texture tex){
			packageImageView.image = tex;
		});

	}

	private void SetSlot()
	{
		// Exactly four slots are filled, so itemThumbnailList and itemCount each need at least
		// four entries or the indexing throws.
		_Datatable.EventPackage ep = Datatable.Inst.dtEventPackage[_eps.idEventPackage];
		SetItemSlot(ep.Item_0_Thumb, ep.Item_0_Type, ep.Item_0_Value, ep.Item_0_Qt, 0);
		SetItemSlot(ep.Item_1_Thumb, ep.Item_1_Type, ep.Item_1_Value, ep.Item_1_Qt, 1);
		SetItemSlot(ep.Item_2_Thumb, ep.Item_2_Type, ep.Item_2_Value, ep.Item_2_Qt, 2);
		SetItemSlot(ep.Item_3_Thumb, ep.Item_3_Type, ep.Item_3_Value, ep.Item_3_Qt, 3);
	}

	private void SetPurChaseButton()
	{
		// The flag key holds the schedule uid, not the package id, so the one-time limit applies
		// per schedule; a new schedule of the same package is purchasable again.
		if(LSHandler.Inst.flags.ContainsKey("eventPackage_" + _eps.uidEventPackageSchedule) == true)
		{
			purchaseButton.isDisabled = true;
			purchaseButton.SetTitle(UIControl.UIControlState.Disabled, DatatableManager.GetUIText(UIText.EVENTPACKAGE_PURCHASE_ALREADY));
		}
		else
		{
			// The title is cleared first, so if the product is missing from the crystal-charge
			// table the button stays with an empty title.
			purchaseButton.SetTitle(UIControl.UIControlState.Normal, string.Empty);
			int id = Datatable.Inst.dtEventPackage[_eps.idEventPackage].IAPID;
			if(Datatable.Inst.dtCrystalCharge.ContainsKey(id) == false)
			{
				return;
			}
			string priceString = ShopUtil.GetPriceString(id);
			priceString = LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.HOME_POPUP_IAP_BUY_BUTTON), priceString);
			purchaseButton.SetTitle(UIControl.UIControlState.Normal, priceString);
		}
	}

	/// <summary>
	/// Receives any product id and acts only when it equals this panel's own IAPID, so a caller can
	/// pass the same id to every panel.
	/// </summary>
	public void SetAlreadyButton(int id)
	{
		int productId = Datatable.Inst.dtEventPackage[_eps.idEventPackage].IAPID;
		if(productId == id)
		{
			purchaseButton.isDisabled = true;
			purchaseButton.SetTitle(UIControl.UIControlState.Disabled, DatatableManager.GetUIText(UIText.EVENTPACKAGE_PURCHASE_ALREADY));
		}
	}

	/// <summary>
	/// An empty thumbnail path falls back to the reward's default thumbnail; the count label always
	/// shows the quantity, whatever the reward type.
	/// </summary>
	private void SetItemSlot(string thumString, string type, string value, int qt, int itemSlot)
	{
		LSHandler.Reward reward = MakeRewardData(string.Empty, type, value, qt.ToString());
		if(thumString != string.Empty)
		{
			itemThumbnailList[itemSlot].SetDataWithThumPath(reward, thumString);
		}
		else
		{
			itemThumbnailList[itemSlot].SetData(reward);
		}
		SetItemCountText(qt.ToString(), itemSlot);
	}

	/// <summary>
	/// category is ignored, and values holds the item value and then the quantity text. For type
	/// Gold with quantity 500 this becomes MakeReward(null, "Gold", "500"), whereas Servant passes
	/// the value instead; an unknown type gives a reward with a null type.
	/// </summary>
	private LSHandler.Reward MakeRewardData(string category = null, string type = null, params string[] values)
	{
		switch(type)
		{
		case "Item": return LSHandler.MakeReward(null, "Item", values[0], values[1]);
		case "Ticket": return LSHandler.MakeReward(null, "Ticket", values[1]);
		case "Gold": return LSHandler.MakeReward(null, "Gold", values[1]);
		case "Crystal": return LSHandler.MakeReward(null, "Crystal", values[1]);
		case "Servant": return LSHandler.MakeReward(null, "Servant", values[0]);
		default: return LSHandler.MakeReward(null, null, string.Empty);
		}
	}

	private void SetItemCountText(string count, int itemSlot)
	{
		itemCount[itemSlot].text = LSUIHandler.Inst.StringBuilderAppendFormat("X{0} ", count);
	}

	/// <summary>
	/// The crystal cap is checked before any dialog, so a capped user never sees the purchase
	/// confirmation.
	/// </summary>
	private void TouchPurChaseButton()
	{
		if(CrystalOverFlow()) return;

		int productId = Datatable.Inst.dtEventPackage[_eps.idEventPackage].IAPID;

		string game = Global.cfg.GetString("game", string.Empty);
		// The dev and stage configs skip store billing and charge through the game server; the
		// confirmation callback does nothing when the product is missing from the crystal-charge
		// table.
		if(game == "ss_dev" || game == "ss_stage")
		{
			SSAlertView.ShowConfirmCancelAlertView(UIText.HOME_POPUP_IAP_BUY_POPUP, delegate (UIAlertView alertView) {
				
				if(Datatable.Inst.dtCrystalCharge.ContainsKey(productId))
				{
					LSHandler.Inst.doCrystalCharge(productId, delegate(object result) {
						// A non-null result is treated as an error and its text is shown; only a
						// null result counts as success.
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
			});
		}
		else
		{
			SSAlertView.ShowConfirmCancelAlertView(UIText.HOME_POPUP_IAP_BUY_POPUP, (UIAlertView alertView) => 
			                                       {
				// Store billing calls SuccessPurchaseProduct on success; no failure callback is
				// passed here.
				ALInAppBillingManager.PurchaseProduct(productId, SuccessPurchaseProduct, null);
			}
			);
		}
	}

	/// <summary>
	/// The button is rebuilt from the purchase flag, so it switches to the purchased state only
	/// once that flag is present.
	/// </summary>
	private void SuccessPurchaseProduct()
	{
		SetPurChaseButton();
		SSAlertView.ShowConfirmAlertView(UIText.SHOP_ALERT_CRYSTALCHARGE_SUCCESS, null);
	}

	private bool CrystalOverFlow()
	{
		// The check uses >=, so a balance exactly at the cap already blocks the purchase.
		if(LSHandler.Inst.user.iCrystal >= GameSetting.Inst.CrystalMaxOverflow)
		{
			SSAlertView.ShowConfirmAlertView(UIText.SHOP_PAYMENTWALL_BUY_CRYSTALOVERFLOW, null);
			return true;
		}
		return false;
	}
}
