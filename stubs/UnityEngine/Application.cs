// Stand-in for UnityEngine.Application, Screen and Input: a device with no screen input.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public static partial class Application
	{
		static string _persistent;

		/// <summary>Set by the start from its setting; a folder beside the program otherwise.</summary>
		public static string persistentDataPath
		{
			get
			{
				if (_persistent == null) _persistent = Path.Combine(AppContext.BaseDirectory, "data");
				Directory.CreateDirectory(_persistent);
				return _persistent;
			}
			// This setter does not exist in Unity, where persistentDataPath is read-only.
			set { _persistent = value; }
		}

		public static string dataPath { get { return AppContext.BaseDirectory; } }
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static string identifier { get; set; } = "game";
		public static int targetFrameRate { get; set; } = -1;

		/// <summary>The last URL the program asked to open (there is no browser here).</summary>
		public static string lastOpenedURL;

		public static void OpenURL(string url)
		{
			lastOpenedURL = url;
			Debug.Log("OpenURL: " + url);
		}

		public static bool isQuitting;

		public static void Quit()
		{
			// Only sets isQuitting and writes a log line here; in a Unity player, Quit shuts the
			// application down.
			isQuitting = true;
			Debug.Log("Application.Quit");
		}
	}

	public enum SystemLanguage { Chinese = 6, English = 10, French = 14, German = 15, Japanese = 22, Korean = 23, Spanish = 34, Thai = 36, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42 }

	public static partial class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public partial struct Resolution
	{
		public int width, height, refreshRate;
	}

	public static partial class Screen
	{
		public static int width { get; set; } = 640;
		public static int height { get; set; } = 1136;
		public static float dpi { get; set; } = 326f;
		public static bool fullScreen { get; set; }
		public static int sleepTimeout { get; set; }
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public partial struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public enum KeyCode { None = 0, Escape = 27 }

	public static partial class Input
	{
		public static int touchCount { get { return 0; } }
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
		public static bool GetKeyUp(KeyCode key) { return false; }
	}
}
