/// <summary>
/// Builds the price text for a crystal-charge row. The product ID is chosen by market: OneStore and
/// Amazon prices go into the local price format, while PlayStore_Freeze and other markets use the
/// billing manager's price as is, and FHL gets none. A null or empty result falls back to the
/// dollar format with PriceDollar. The ID overload returns null for an unknown ID.
/// </summary>
public static class ShopUtil
{
	public static string GetPriceString(_Datatable.CrystalCharge data)
	{
		string text = string.Empty;
		if (LSHandler.Market == MarketType.OneStore)
		{
			text = LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.SHOP_CRYSTAL_PRICE_LOCAL), new object[]
			{
				ALInAppBillingManager.GetPrice(data.OneStoreProductID)
			});
		}
		else if (LSHandler.Market == MarketType.Amazon)
		{
			text = LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.SHOP_CRYSTAL_PRICE_LOCAL), new object[]
			{
				ALInAppBillingManager.GetPrice(data.AmazonProductID)
			});
		}
		else if (LSHandler.Market == MarketType.PlayStore_Freeze)
		{
			text = ALInAppBillingManager.GetPrice(data.Google_FreezeProductID);
		}
		else if (LSHandler.Market != MarketType.FHL)
		{
			text = ALInAppBillingManager.GetPrice(data.GoogleProductID);
		}
		// Under FHL the text is still empty here, so the dollar price is shown.
		if (text == null || text == string.Empty)
		{
			text = LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.SHOP_CRYSTAL_PRICE_DOLLAR), new object[]
			{
				data.PriceDollar
			});
		}
		return text;
	}

	public static string GetPriceString(int crystalChargeID_)
	{
		if (!Datatable.Inst.dtCrystalCharge.ContainsKey(crystalChargeID_))
		{
			return null;
		}
		_Datatable.CrystalCharge data = Datatable.Inst.dtCrystalCharge[crystalChargeID_];
		return ShopUtil.GetPriceString(data);
	}
}
