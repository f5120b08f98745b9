/*
 * One product of a receipt-verification result (VerifyReceipt.product).
 */
namespace IapVerifyReceipt {

	[System.Serializable]
	public class Product {
	}
}
