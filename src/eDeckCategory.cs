/// <summary>
/// Holds one deck category, ALTERSIDIAN_PVP, which takes the default value zero.
/// </summary>
public enum eDeckCategory
{
	ALTERSIDIAN_PVP
}
