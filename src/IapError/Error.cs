/*
 * Serializable in-app purchase error record holding the request id, error code and message.
 * ToString writes them as labelled lines under an "[Error]" header.
 */
using UnityEngine;

namespace IapError {
	[System.Serializable]
	public class Error {
		public string requestId;
		public string errorCode;
		public string errorMessage;
		
		public string ToString(){
			System.Text.StringBuilder sb = new System.Text.StringBuilder("[Error]\n");
			sb.Append("requestId: " + requestId + "\n");
			sb.Append("errorCode: " + errorCode + "\n");
			sb.Append("errorMessage: " + errorMessage + "\n");
			
			return sb.ToString();
		}
	}
}
