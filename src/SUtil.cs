/// <summary>
/// String helpers of the alter-sidian (PVP) screens: Text turns a value into its text, Format fills
/// a format string, FullPath joins resource path parts with '/'.
/// </summary>
public static class SUtil
{
	public static string Text(object value)
	{
		return value == null ? string.Empty : value.ToString();
	}

	public static string Format(string format, params object[] args)
	{
		return string.Format(format, args);
	}

	public static string FullPath(string path, string name)
	{
		return path + "/" + name;
	}
}
