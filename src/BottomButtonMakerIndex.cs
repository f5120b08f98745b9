/// <summary>
/// Names two positions: OK is 0 and Cancel is 1.
/// </summary>
public enum BottomButtonMakerIndex
{
	OK,
	Cancel
}
