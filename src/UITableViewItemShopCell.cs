/*
 * Shows one item-shop entry and runs its purchase flow. setData fills the thumbnail, the name with
 * its quantity, the description, the price with crystal or gold icons and a period badge from the
 * item tables. It also stores the logic object that BuyEnd later calls. TouchShopButton passes the
 * stored row to the static BuyItemShop. BuyItemShop checks slot limits, balances and the item cap
 * on the client, asks for confirmation and sends the request. It then picks a success message by
 * whether the item is used instantly, is a period item, or neither, and maps server error strings
 * to the same slot alerts the client checks use.
 */
using System;
using UnityEngine;

public class UITableViewItemShopCell : UITableViewCell
{
	private static String CrystalMiniIconName = "uiicon_crystal";
	private static String GoldMiniIconName = "uiicon_gold";
	private static String CrystalIconName = "crystal_buttonicon2";
	private static String GoldIconName = "gold_buttonicon2";

	[SerializeField]
	ItemThumbnail itemThumbnail;
	
	[SerializeField]
	UILabel nameLabel;
	
	[SerializeField]
	UILabel descLabel;
	
	[SerializeField]
	UIImageLabel moneyLabel;
	
	[SerializeField]
	UIImageView priceMiniIconImage;
	[SerializeField]
	UIImageView priceIconImage;

	[SerializeField]
	UnityEngine.GameObject periodObject;
	
	[SerializeField]
	UIImageLabel periodLabel;


	_Datatable.ItemShop m_Data = null;
	
	ItemShopLogic m_Logic = null;
	
	public void setData(_Datatable.ItemShop data, ItemShopLogic _logic)
	{
		m_Data = data;

		// If the item ID is not in the item table, no label or icon is touched, so the cell keeps
		// whatever an earlier row showed; m_Logic is still set below.
		if (Datatable.Inst.dtItem.ContainsKey(data.Item_ID))
		{
			_Datatable.Item itemData = Datatable.Inst.dtItem[data.Item_ID];

			itemThumbnail.SetData(data.Item_ID);
			// The name and quantity are joined with an "x", e.g. name "Potion" and quantity 3 give
			// "Potionx3".
			nameLabel.text = itemData.Name + "x" + data.Item_Quantity;
			descLabel.text = itemData.DescEffect;

			// Only the cash type (shown with crystal icons) and the gold type set a price; a
			// negative price leaves the label and icons unchanged.
			if (data.CurrencyType == CURRENCY_TYPE.TYPE_CASH)
			{
				if (data.Price_Crystal >= 0)
				{
					moneyLabel.text = data.Price_Crystal.ToString();
					priceMiniIconImage.SetTk2dImage(CrystalMiniIconName);
					priceIconImage.SetTk2dImage(CrystalIconName);
				}
			}
			else if(data.CurrencyType == CURRENCY_TYPE.TYPE_GOLD)
			{
				if (data.Price_Gold >= 0)
				{
					moneyLabel.text = data.Price_Gold.ToString();
					priceMiniIconImage.SetTk2dImage(GoldMiniIconName);
					priceIconImage.SetTk2dImage(GoldIconName);
				}
			}

			if (DatatableManager.GetIsPeriodItem(data.Item_ID))
			{
				periodObject.gameObject.SetActive(true);
				// A period item's badge shows the item row's Value.
				periodLabel.text = itemData.Value.ToString();
			}
			else
			{
				periodObject.gameObject.SetActive(false);
			}
		}
		
		m_Logic = _logic;
	}
	
	void TouchShopButton(UIButton button)
	{
		// The third argument runs when the instant-use success alert is confirmed: it clears the
		// popup suppression flag on the shared ItemShopLogic instance and re-checks the popup, and
		// does nothing if that instance is null.
		BuyItemShop(m_Data, BuyEnd, (UIAlertView _view) =>
		{
			if (ItemShopLogic.m_This != null)
			{
				ItemShopLogic.m_This.m_DontShowItemShopPopup = false;
				ItemShopLogic.m_This.CheckItemShopPopupShow();
			}
		});
	}

	private void BuyEnd()
	{
		Debug.Log("BuyEnd()");
		// Reached only after a successful purchase; m_Logic is whatever setData stored.
		m_Logic.CheckAllServerntSlotCheckOK();
	}

	public static void BuyItemShop(_Datatable.ItemShop data, Action endOfBuyItem = null, Action<UIAlertView> InstantUsetouchDelegate = null)
	{
		if (data == null)
		{
			return;
		}

		// The item table is read by indexer here, so an ID missing from dtItem throws, whereas
		// setData checks for the key first.
		String itemName = LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.SHOP_ITEMSHOP_ITEM_NAME_FORMAT), new System.Object[]
		{
			Datatable.Inst.dtItem[data.Item_ID].Name,
			data.Item_Quantity,
		});

//구입 요청: 서번트 최대 슬롯수 초과
		if (DatatableManager.GetItemType(data.Item_ID) == (int)ItemType.ServantSlot && (LSHandler.Inst.user.iServantSlot + data.Item_Quantity) > GameSetting.Inst.ServantAddMax)
		{
			// The check runs on the total after purchase, e.g. holding 8 slots with a max of 10
			// and buying 3 gives 11 > 10, so no request is sent.
			SSAlertView.ShowConfirmAlertView(UIText.SHOP_ALERT_INVALID_SERVANTSLOT);
			return;
		}

//구입 요청: 친구 최대 슬롯수 초과
		if (DatatableManager.GetItemType(data.Item_ID) == (int)ItemType.FriendSlot && (LSHandler.Inst.user.iFriendSlot + data.Item_Quantity) > GameSetting.Inst.FriendAddMax)
		{
			SSAlertView.ShowConfirmAlertView(UIText.SHOP_ALERT_INVALID_FRIENDSLOT);
			return;
		}

		//구입 요청: 모험슬롯 최대 슬롯수 초과
		if (DatatableManager.GetItemType(data.Item_ID) == (int)ItemType.ExploreSlot && (LSHandler.Inst.user.iExploreSlot + data.Item_Quantity) > GameSetting.Inst.ExploreServantSlotMax)
		{
			SSAlertView.ShowConfirmAlertView(UIText.SHOP_ALERT_INVALID_EXPLORESLOT);
			return;
		}
//크리스탈 부족
		if (LSHandler.Inst.user.iCrystal < data.Price_Crystal)
		{
			// Crystal and gold balances are both checked for every currency type; confirming this
			// alert loads the CrystalCharge scene, and cancelling does nothing.
			SSAlertView.ShowConfirmCancelAlertView(UIText.SHOP_ALERT_NOTENOUGHCRYSTAL, 
				                                       (alertView) => {
//보석상점으로 이동
					SceneManager.Inst.LoadSceneAsync("CrystalCharge");
				},
				null
			);
			return;
		}
//골드 부족
		if (LSHandler.Inst.user.iGold < data.Price_Gold)
		{
			SSAlertView.ShowConfirmAlertView(UIText.SHOP_ALERT_NOTENOUGHGOLD);
			return;
		}

		//아이템 최대 소지량 초과
		if (LSHandler.Inst.GetItemCount(data.Item_ID) >= GameSetting.Inst.ItemMaxCountOverflow)
		{
			// The cap compares the count already held, not the count after purchase, so holding
			// one below the cap allows any quantity.
			SSAlertView.ShowConfirmAlertView(UIText.SHOP_PAYMENTWALL_BUY_ITEMOVERFLOW);
			return;
		}

		String buyItem = LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.SHOP_ALERT_BUYITEM), new System.Object[]
		{
			itemName,
		});
		SSAlertView.ShowConfirmCancelAlertView(buyItem,
			(alertView) =>  {
				// The loading view stays up until the server replies; a null result means success,
				// and a string names the failure.
				SceneManager.Inst.ShowLoadingView();
//구입 요청
				LSHandler.Inst.doShopItem(data.ID, (shopItemResult) => {
					SceneManager.Inst.HideLoadingView();
					if(shopItemResult == null) {
						if(data.InstantUse == 1) {
							SSAlertView.ShowConfirmAlertView(LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.SHOP_ALERT_ITEMBUYSUCCESS_INSTANTUSE), new System.Object[]
							{
								itemName,
							}),
							InstantUsetouchDelegate);
						}
						else if(DatatableManager.GetIsPeriodItem(data.Item_ID)) {
							String itemBuy = LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.SHOP_ALERT_ITEMBUYSUCCESS_PERIOD), new System.Object[]
							{
								itemName,
							});
							SSAlertView.ShowConfirmCancelAlertView(itemBuy,
								(alertView1) => {
//구입 성공알림, 아이템 사용 요청
									DoItemUse(data.Item_ID);
								},
								(alertView1) => {
//구입 성공알림, 아이템 보관
									SSAlertView.ShowConfirmAlertView(LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.SHOP_ALERT_ITEM_KEEPED), new System.Object[]
									{
										itemName,
									}));
								});
						}
						else {
							SSAlertView.ShowConfirmAlertView(LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.SHOP_ALERT_ITEMBUYSUCCESS_NORMAL), new System.Object[]
							{
								itemName,
							}));
						}
						
						// endOfBuyItem runs right after the success alert is shown, not when it is
						// dismissed, and only on success.
						if (endOfBuyItem != null)
						{
							endOfBuyItem();
						}
					}
					else if((String)shopItemResult == "SERVANTSLOT_INVALID") {
//구입 요청: 서번트 최대 슬롯수 초과
						SSAlertView.ShowConfirmAlertView(UIText.SHOP_ALERT_INVALID_SERVANTSLOT);
					}
					else if((String)shopItemResult == "FRIENDSLOT_INVALID") {
//구입 요청: 친구 최대 슬롯수 초과
						SSAlertView.ShowConfirmAlertView(UIText.SHOP_ALERT_INVALID_FRIENDSLOT);
					}
					//구입 요청: 모험슬롯 최대 슬롯수 초과
					else if((String)shopItemResult == "EXPLORESLOT_INVALID") {
						SSAlertView.ShowConfirmAlertView(UIText.SHOP_ALERT_INVALID_EXPLORESLOT);
					}
					else {
//구입 요청 실패
						SSAlertView.ShowConfirmAlertView(UIText.SHOP_ALERT_BUYFAIL);
					}

				});
			}, null
			);
	}

	static void DoItemUse(int idItem) {
//아이템 사용 요청
		SceneManager.Inst.ShowLoadingView();
		LSHandler.Inst.doItemUse(idItem, (doItemUseResult) => {
			SceneManager.Inst.HideLoadingView();
			if(doItemUseResult == null) {
				SSAlertView.ShowConfirmAlertView(UIText.SHOP_ALERT_ITEMEFFECT_INVOKE);
			}
			else {
				// Any non-null result is shown directly as the alert text.
				SSAlertView.ShowConfirmAlertView((String)doItemUseResult);
			}
		});
	}
}
