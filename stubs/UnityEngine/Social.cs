// Stand-in for UnityEngine.Social: the default platform's user does not sign in (answers as a
// user who cancels). A plug-in may make itself the active platform.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		string id { get; }
		string userName { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
	}

	class LocalUser : ILocalUser
	{
		public bool authenticated { get { return false; } }
		public string id { get { return "0"; } }
		public string userName { get { return ""; } }
		public void Authenticate(Action<bool> callback) { callback?.Invoke(false); }
	}

	class Local : ISocialPlatform
	{
		public ILocalUser localUser { get; } = new LocalUser();
	}
}

namespace UnityEngine
{
	public static partial class Social
	{
		public static SocialPlatforms.ISocialPlatform Active { get; set; } = new SocialPlatforms.Local();
		public static SocialPlatforms.ILocalUser localUser { get { return Active.localUser; } }

		public static void ShowAchievementsUI() { }

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			callback?.Invoke(localUser.authenticated);
		}
	}

	public sealed partial class WWW
	{
		/// <summary>
		/// Spaces become %20 and escapes use upper-case hex here; Unity's EscapeURL gives + and
		/// lower-case hex.
		/// </summary>
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? ""); }
	}

	public sealed partial class WWWForm
	{
		readonly System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, object>> _fields =
			new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, object>>();

		public void AddField(string fieldName, string value) { _fields.Add(new System.Collections.Generic.KeyValuePair<string, object>(fieldName, value)); }
		/// <summary>
		/// File name and MIME type are dropped; Unity's form sends them.
		/// </summary>
		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null) { _fields.Add(new System.Collections.Generic.KeyValuePair<string, object>(fieldName, contents)); }
	}
}
