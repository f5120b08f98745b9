// Stand-in for the Facebook SDK for Unity (Facebook.Unity): it answers as a user who cancels.
// Init completes, nobody is logged in, a login reports a cancelled result (no error, still logged
// out), a Graph API call fails for want of a login, and app events are recorded nowhere.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public enum HttpMethod { GET, POST }

	public interface ILoginResult
	{
		string Error { get; }
	}

	public interface IGraphResult
	{
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
	}

	class Result : ILoginResult, IGraphResult
	{
		public string Error { get; set; }
		public IDictionary<string, object> ResultDictionary { get; set; }
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; private set; }

		public string TokenString { get; private set; }
		public string UserId { get; private set; }
	}

	public static class FB
	{
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		public static void Init(Action onInitComplete = null, Action<bool> onHideUnity = null)
		{
			onInitComplete?.Invoke();
		}

		public static void ActivateApp()
		{
		}

		public static void LogInWithPublishPermissions(IEnumerable<string> permissions, Action<ILoginResult> callback)
		{
			callback?.Invoke(new Result());
		}

		public static void LogOut()
		{
		}

		public static void API(string query, HttpMethod method, Action<IGraphResult> callback, WWWForm formData = null)
		{
			callback?.Invoke(new Result { Error = "Not logged in" });
		}

		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
		{
		}

		public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
		{
		}
	}
}
