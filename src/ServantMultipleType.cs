/// <summary>
/// Multiplier targets: ATK is 1 and HP 2; 0 has no name.
/// </summary>
public enum ServantMultipleType
{
	ATK = 1,
	HP
}
