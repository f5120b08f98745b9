// Stand-in for the device's in-app billing service (the store app and its payment sheet). It sells
// nothing: every purchase is answered unpaid (a refused payment, with no receipt), and no product
// has a store price.
using System;
using UnityEngine;

public static class NativeInAppBilling
{
	/// <summary>Asks the store to sell productId; onResult gets paid, receipt and signature.</summary>
	public static void Purchase(string productId, Action<bool, string, string> onResult)
	{
		Debug.Log("in-app billing: purchase of " + productId + " refused (unpaid)");
		onResult(false, null, null);
	}

	/// <summary>The store's price text of productId; empty when the store has none.</summary>
	public static string GetPrice(string productId)
	{
		return string.Empty;
	}
}
