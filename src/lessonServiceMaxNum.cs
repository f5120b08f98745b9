/// <summary>
/// Its single member ONE is set explicitly to 1, not zero.
/// </summary>
public enum lessonServiceMaxNum
{
	ONE = 1
}
