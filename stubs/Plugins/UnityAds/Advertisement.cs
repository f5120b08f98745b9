// Stand-in for the Unity Ads add-on (UnityEngine.Advertisements): no ad is ever available. Show
// reports a failed result at once.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public string gamerSid { get; set; }
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		public static bool isSupported { get { return true; } }

		public static void Initialize(string gameId)
		{
		}

		public static bool IsReady()
		{
			return false;
		}

		public static void Show(string placementId, ShowOptions showOptions)
		{
			if (showOptions != null && showOptions.resultCallback != null)
				showOptions.resultCallback(ShowResult.Failed);
		}
	}
}
