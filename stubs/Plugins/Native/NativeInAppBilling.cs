// Stand-in for the device's in-app billing service (the store app and its payment sheet). It sells
// nothing: every purchase is answered unpaid (a refused payment, with no receipt), and no product
// has a store price. Only the job tests (assembly Game.Tests) can set it paid; a paid purchase
// answers with a receipt of the store's purchase-data form (order id, product id, time) and no
// signature, which the stand-in cannot make.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

[assembly: InternalsVisibleTo("Game.Tests")]

public static class NativeInAppBilling
{
	internal static bool paid;

	/// <summary>Asks the store to sell productId; onResult gets paid, receipt and signature.</summary>
	public static void Purchase(string productId, Action<bool, string, string> onResult)
	{
		if (!paid)
		{
			Debug.Log("in-app billing: purchase of " + productId + " refused (unpaid)");
			onResult(false, null, null);
			return;
		}
		var receipt = new Dictionary<string, object>
		{
			{ "orderId", Guid.NewGuid().ToString("N") },
			{ "productId", productId },
			{ "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
			{ "purchaseState", 0 },
		};
		Debug.Log("in-app billing: purchase of " + productId + " paid");
		onResult(true, System.Text.Json.JsonSerializer.Serialize(receipt), string.Empty);
	}

	/// <summary>The store's price text of productId; empty when the store has none.</summary>
	public static string GetPrice(string productId)
	{
		return string.Empty;
	}
}
