/// <summary>
/// Holds two string constants, All and No, and no instance fields.
/// </summary>
public struct PackFilter
{
	public const string All = "All";

	public const string No = "No";
}
