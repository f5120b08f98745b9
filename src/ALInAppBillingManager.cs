using System;
using UnityEngine;

/// <summary>
/// Store purchases of the crystal-charge products (CrystalCharge sheet). The store is asked
/// through NativeInAppBilling; a paid purchase goes to the server with its receipt, and only the
/// server's acceptance runs successPurchase. A refused purchase ends there. The purchase state
/// marks a paid purchase whose in-app product feed has not yet arrived (LSHandler.CreateCustomFeed
/// clears it).
/// </summary>
public class ALInAppBillingManager
{
	private static bool _purchaseState = false;

	public static void PurchaseProduct(int idCrystalCharge, Action successPurchase = null, string productName = null)
	{
		if (!Datatable.Inst.dtCrystalCharge.ContainsKey(idCrystalCharge))
			return;

		_Datatable.CrystalCharge data = Datatable.Inst.dtCrystalCharge[idCrystalCharge];
		bool isFreeze = LSHandler.Market == MarketType.PlayStore_Freeze;
		string productId = isFreeze ? data.Google_FreezeProductID : data.GoogleProductID;

		NativeInAppBilling.Purchase(productId, (bool paid, string receipt, string signature) =>
		{
			if (!paid)
			{
				Debug.Log("purchase not made: " + (productName ?? productId));
				return;
			}

			_purchaseState = true;
			Action<object> verified = (object result) =>
			{
				SceneManager.Inst.HideLoadingView();
				if (result != null)
				{
					SSAlertView.ShowConfirmAlertView(DatatableManager.GetServerErrorText((string)result));
					return;
				}
				if (successPurchase != null)
					successPurchase();
			};

			SceneManager.Inst.ShowLoadingView(0.3f);
			if (isFreeze)
				LSHandler.Inst.doCrystalCharge_Google_Freeze(receipt, signature, verified);
			else
				LSHandler.Inst.doCrystalCharge_Google(receipt, signature, verified);
		});
	}

	/// <summary>
	/// The store's price text of a product; empty when the store gives none.
	/// </summary>
	public static string GetPrice(string productId)
	{
		return NativeInAppBilling.GetPrice(productId);
	}

	public static bool GetPurchaseState()
	{
		return _purchaseState;
	}

	public static void ChangePurchaseState()
	{
		_purchaseState = false;
	}
}
