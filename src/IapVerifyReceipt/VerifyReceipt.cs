/*
 * Serializable receipt-verification result holding a status, detail, message, count and product
 * list.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace IapVerifyReceipt {
	
	[System.Serializable]
	public class VerifyReceipt {
		public int status;
		public string detail;
		public string message;
		public int count;
		public List<Product> product;
		
		public string ToString(){
			System.Text.StringBuilder sb = new System.Text.StringBuilder("[VerifyReceipt]\n");
			sb.Append("status: " + status + "\n");
			sb.Append("detail: " + detail + "\n");
			sb.Append("message: " + message + "\n");
			sb.Append("count: " + count + "\n");
			// A null product list is skipped; otherwise each product's own text is appended after
			// the labelled fields.
			if (product != null){
				foreach (Product p in product){
					sb.Append(p.ToString());
				}
			}
			
			return sb.ToString();
		}
	}
}
