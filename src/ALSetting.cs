using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// The app's settings for the outside services (analytics, ads and sign-in keys) and the
/// languages offered at first start. They are read once from the resource config/ALSetting: its
/// "android" part in an Android build, its "ios" part in an iOS build.
/// </summary>
public class ALSetting
{
	private const string SettingPath = "config/ALSetting";

	public class PlatformData
	{
		public string appsflyerKey;
		public string kochavaAppID;
		public string adColonyAppID;
		public string adColonyZoneID;
		public string unityAdsAppID;
		public string vungleAdsAppID;
		public List<SystemLanguage> supportedInitLanguages = new List<SystemLanguage>();
	}

	public class AndroidData : PlatformData
	{
		public string flurryKey;
	}

	public class IOSData : PlatformData
	{
		/// <summary>Indexed by STGameCenterManager.GameCenterAchievement.</summary>
		public List<string> gameCenterAchievementIDs = new List<string>();
	}

	private static ALSetting _inst = null;

	public static ALSetting inst
	{
		get
		{
			if (_inst == null)
			{
				_inst = Load();
			}
			return _inst;
		}
	}

	public PlatformData data;

	private static ALSetting Load()
	{
		// Languages are written by name, as SystemLanguage spells them.
		JsonMapper.RegisterImporter<string, SystemLanguage>((string name) => (SystemLanguage)Enum.Parse(typeof(SystemLanguage), name));

		JsonData json = JsonMapper.ToObject((Resources.Load(SettingPath) as TextAsset).text);
		ALSetting setting = new ALSetting();
#if UNITY_IOS
		setting.data = JsonMapper.ToObject<IOSData>(json["ios"].ToJson());
#else
		setting.data = JsonMapper.ToObject<AndroidData>(json["android"].ToJson());
#endif
		return setting;
	}
}
