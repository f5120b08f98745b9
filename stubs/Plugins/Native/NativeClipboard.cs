// Stand-in for the device's clipboard: it keeps the last text copied to it.
public static class NativeClipboard
{
	static string _text = string.Empty;

	public static bool SetText(string value)
	{
		_text = value;
		return true;
	}
}
