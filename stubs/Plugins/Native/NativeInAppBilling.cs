// Stand-in for the device's in-app billing service (the store app and its payment sheet). It sells
// nothing: every purchase is answered unpaid (a refused payment, with no receipt), and no product
// has a store price. Only the job tests (assembly Game.Tests) can set it paid; a paid purchase
// answers with a receipt of the store's purchase-data form (order id, product id, time) and the
// store's signature of it (SHA1 with RSA, base64), made with a key of the store's own, new each
// run; the game's server checks it with the key's public half (PublicKey).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

[assembly: InternalsVisibleTo("Game.Tests")]

public static class NativeInAppBilling
{
	internal static bool paid;

	static readonly RSA Key = RSA.Create(2048);

	/// <summary>The public half of the store's signing key (SubjectPublicKeyInfo, base64), as the store gives it to the game's server.</summary>
	public static string PublicKey { get { return Convert.ToBase64String(Key.ExportSubjectPublicKeyInfo()); } }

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
		string data = System.Text.Json.JsonSerializer.Serialize(receipt);
		onResult(true, data, Convert.ToBase64String(Key.SignData(Encoding.UTF8.GetBytes(data), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1)));
	}

	/// <summary>The store's price text of productId; empty when the store has none.</summary>
	public static string GetPrice(string productId)
	{
		return string.Empty;
	}
}
