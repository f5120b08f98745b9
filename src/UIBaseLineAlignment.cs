/// <summary>
/// Vertical alignments numbered 0 to 2, so Bottom is the default.
/// </summary>
public enum UIBaseLineAlignment
{
	Bottom,
	Center,
	Top
}
