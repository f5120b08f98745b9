/*
 * Shows one gold product in a table and buys it either by in-app purchase or with crystals.
 * setData remembers the gold row and the optional crystal-charge row: a non-null crystal-charge
 * row means an in-app price and icons, and null means a crystal price. TouchChargeButton follows
 * the same split. The in-app path charges directly when the "game" config is "ss_dev" or
 * "ss_stage", or else confirms and buys through the billing manager. The crystal path checks the
 * balance, confirms, and calls the server while a loading view is shown.
 */
using UnityEngine;

public class UITableViewGoldChargeCell : UITableViewCell
{
	public delegate void ReloadDelegateMethod();

	[SerializeField]
	private UIImageView thumbnailImage;

	[SerializeField]
	private UILabel itemNameLabel;

	[SerializeField]
	private UILabel descLabel;

	[SerializeField]
	private UILabel moneyLabel;

	[SerializeField]
	private GameObject IapPayIcon;

	[SerializeField]
	private GameObject IapPayIcon2;

	[SerializeField]
	private GameObject CrystalPayIcon;

	[SerializeField]
	private GameObject CrystalPayIcon2;

	public UITableViewGoldChargeCell.ReloadDelegateMethod reloadDelegate;

	private int iBonus;

	private _Datatable.CrystalCharge iapData;

	private _Datatable.GoldShop goldShopData;

	public void setData(_Datatable.CrystalCharge data, _Datatable.GoldShop goldShopData_)
	{
		this.iapData = data;
		this.goldShopData = goldShopData_;
		this.itemNameLabel.text = goldShopData_.Name;
		ResourceManager.Inst.LoadTexture(goldShopData_.GoodsThumb, delegate(Texture tex)
		{
			this.thumbnailImage.image = tex;
		});
		string text = string.Empty;
		// The second pay icons are optional in the layout, hence the null checks.
		if (data != null)
		{
			text = ShopUtil.GetPriceString(data);
			this.IapPayIcon.SetActive(true);
			if (this.IapPayIcon2 != null)
			{
				this.IapPayIcon2.SetActive(true);
			}
			this.CrystalPayIcon.SetActive(false);
			if (this.CrystalPayIcon2 != null)
			{
				this.CrystalPayIcon2.SetActive(false);
			}
		}
		else
		{
			text = LSUIHandler.Inst.StringBuilderAppendFormat("{0}", new object[]
			{
				goldShopData_.Price_Crystal
			});
			this.IapPayIcon.SetActive(false);
			if (this.IapPayIcon2 != null)
			{
				this.IapPayIcon2.SetActive(false);
			}
			this.CrystalPayIcon.SetActive(true);
			if (this.CrystalPayIcon2 != null)
			{
				this.CrystalPayIcon2.SetActive(true);
			}
		}
		this.moneyLabel.text = text;
		this.descLabel.text = goldShopData_.Desc;
	}

	private void TouchChargeButton(UIButton button)
	{
		if (this.iapData != null)
		{
			string @string = Global.cfg.GetString("game", string.Empty);
			// With these config values the store is skipped and the server charges directly,
			// reporting either the gold amount or the error.
			if (@string == "ss_dev" || @string == "ss_stage")
			{
				if (Datatable.Inst.dtCrystalCharge.ContainsKey(this.iapData.ID))
				{
					LSHandler.Inst.doCrystalCharge(this.iapData.ID, delegate(object result)
					{
						string message = LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.SHOP_ITEMSHOP_ITEM_NAME_FORMAT), new object[]
						{
							DatatableManager.GetUIText(UIText.SHOP_IAP_GOLD),
							this.goldShopData.GoldValue
						});
						if (result != null)
						{
							SSAlertView.ShowConfirmAlertView(result + "error", null);
						}
						else
						{
							SSAlertView.ShowConfirmAlertView(message, null);
						}
					});
				}
			}
			else
			{
				string message = LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.SHOP_ITEM_BUY_COMFIRM), new object[]
				{
					this.goldShopData.Name
				});
				SSAlertView.ShowConfirmCancelAlertView(message, delegate(UIAlertView alertView)
				{
					ALInAppBillingManager.PurchaseProduct(this.iapData.ID, null, this.goldShopData.Name);
				}, null);
			}
			return;
		}
		// A balance equal to the price is enough; for example, 50 crystals buy a 50-crystal item.
		if (LSHandler.Inst.user.iCrystal >= this.goldShopData.Price_Crystal)
		{
			string message = LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.SHOP_ITEM_BUY_COMFIRM), new object[]
			{
				this.goldShopData.Name
			});
			SSAlertView.ShowConfirmCancelAlertView(message, delegate(UIAlertView alertView)
			{
				// The loading view covers the server request and is hidden before any result alert
				// appears.
				SceneManager.Inst.ShowLoadingView(0.3f);
				LSHandler.Inst.doShopGoldByCrystal(this.goldShopData.ID, delegate(object obj)
				{
					SceneManager.Inst.HideLoadingView();
					if (obj != null)
					{
						SSAlertView.ShowConfirmAlertView((string)obj, null);
					}
					else
					{
						SSAlertView.ShowConfirmAlertView(UIText.SHOP_ALERT_CRYSTALCHARGE_SUCCESS, null);
					}
				});
			}, null);
			return;
		}
		// With too few crystals, the player is offered the crystal charge scene instead.
		SSAlertView.ShowConfirmCancelAlertView(UIText.SHOP_ALERT_NOTENOUGHCRYSTAL, delegate(UIAlertView alertView)
		{
			SceneManager.Inst.LoadSceneAsync("CrystalCharge");
		}, null);
	}
}
