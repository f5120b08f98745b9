// Stand-in for Unity's immediate-mode GUI: nothing is drawn.
namespace UnityEngine
{
	public partial class GUIStyleState
	{
		public Texture2D background { get; set; }
		public Color textColor { get; set; }
	}

	public partial class GUISkin : ScriptableObject
	{
		public GUIStyle button { get; set; } = new GUIStyle();
	}

	public static partial class GUIUtility
	{
		public static string systemCopyBuffer { get; set; } = "";
	}

	public partial class GUIStyle
	{
		public bool wordWrap { get; set; }
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public int fontSize { get; set; }
	}

	public partial class RectOffset
	{
		public int left, right, top, bottom;

		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }

		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }
	}

	public static partial class GUI
	{
		public static void Box(Rect position, string text, GUIStyle style) { }
		public static bool Button(Rect position, string text) { return false; }
		public static void Label(Rect position, string text) { }
		/// <summary>
		/// Gives back the text unchanged; Unity returns what the user typed.
		/// </summary>
		public static string TextField(Rect position, string text) { return text; }
		public static GUISkin skin { get; set; } = ScriptableObject.CreateInstance<GUISkin>();
	}
}
