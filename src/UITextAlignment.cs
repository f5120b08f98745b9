/// <summary>
/// Horizontal text alignment choices: left, center or right of the line.
/// </summary>
public enum UITextAlignment
{
	Left,
	Center,
	Right,
}
