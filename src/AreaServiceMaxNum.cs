/// <summary>
/// Holds a single named limit, ONE, whose value is 1.
/// </summary>
public enum AreaServiceMaxNum
{
	ONE = 1
}
