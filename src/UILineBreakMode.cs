/// <summary>
/// Two wrap modes, with WithWordBreak as the 0 default.
/// </summary>
public enum UILineBreakMode
{
	WithWordBreak,
	WithoutWordBreak
}
