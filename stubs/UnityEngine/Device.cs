// Stand-in for the device: keyboard, movies, vibration and system information. The keyboard
// draws nothing: it holds what is typed on it while it is open. There is no video player: a movie
// "plays" at once and returns.
namespace UnityEngine
{
	public enum TouchScreenKeyboardType { Default = 0, ASCIICapable = 1, NumbersAndPunctuation = 2, URL = 3, NumberPad = 4, PhonePad = 5, NamePhonePad = 6, EmailAddress = 7 }

	// The on-screen keyboard: the one opened last is shown (visible) until it is closed (active
	// set false) or another opens; what is typed on it is its text.
	public partial class TouchScreenKeyboard
	{
		static TouchScreenKeyboard _shown;

		public string text { get; set; } = "";
		public bool active { get { return _shown == this; } set { if (value) _shown = this; else if (_shown == this) _shown = null; } }
		public bool done { get; set; }
		public bool wasCanceled { get; set; }
		public static bool hideInput { get; set; }
		public static bool visible { get { return _shown != null; } }

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default, bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "")
		{
			return new TouchScreenKeyboard { text = text ?? "", active = true };
		}
	}

	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }

	public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

	public static partial class Handheld
	{
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			Debug.Log("movie: " + path);
			return true;
		}

		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
		{
			return PlayFullScreenMovie(path, bgColor, controlMode, FullScreenMovieScalingMode.AspectFit);
		}

		public static void Vibrate() { }
	}

	public static partial class SystemInfo
	{
		public static string deviceUniqueIdentifier { get; set; } = "device-0001";
		public static string deviceName { get { return "stand-in"; } }
		public static string deviceModel { get { return "stand-in"; } }
		public static string operatingSystem { get { return "Android OS 9 / API-28"; } }
	}

	[System.AttributeUsage(System.AttributeTargets.Class)]
	public sealed partial class AddComponentMenu : System.Attribute
	{
		public AddComponentMenu(string menuName) { }
	}
}
