/// <summary>
/// Attributes numbered 0 to 5, with None as the default.
/// </summary>
public enum ServantAttributeType
{
	None,
	Frozen,
	Flame,
	Electric,
	Darkness,
	Holy
}
