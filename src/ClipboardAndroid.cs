/// <summary>
/// Copies text to the device's clipboard (NativeClipboard); false when it could not.
/// </summary>
public static class ClipboardAndroid
{
	public static bool SetClipboard(string text)
	{
		return NativeClipboard.SetText(text);
	}
}
