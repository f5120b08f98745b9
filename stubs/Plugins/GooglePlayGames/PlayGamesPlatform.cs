// Stand-in for Google Play Games plug-in for Unity (GooglePlayGames): it answers as a user who
// cancels. Activate makes it Unity's active social platform; its local user never signs in, and
// Authenticate reports false.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
	public struct PlayGamesClientConfiguration
	{
		public class Builder
		{
			public PlayGamesClientConfiguration Build()
			{
				return new PlayGamesClientConfiguration();
			}
		}
	}
}

namespace GooglePlayGames
{
	using GooglePlayGames.BasicApi;

	public class PlayGamesLocalUser : ILocalUser
	{
		public bool authenticated { get { return false; } }
		public string id { get { return string.Empty; } }
		public string userName { get { return string.Empty; } }
		public string accessToken { get { return string.Empty; } }

		public void Authenticate(Action<bool> callback)
		{
			Authenticate(callback, false);
		}

		public void Authenticate(Action<bool> callback, bool silent)
		{
			callback?.Invoke(false);
		}
	}

	public class PlayGamesPlatform : ISocialPlatform
	{
		static PlayGamesPlatform _instance;

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (_instance == null)
					_instance = new PlayGamesPlatform();
				return _instance;
			}
		}

		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			_instance = new PlayGamesPlatform();
		}

		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		public ILocalUser localUser { get; } = new PlayGamesLocalUser();

		public void SignOut()
		{
		}
	}
}
