/// <summary>
/// Flag names numbered 0 to 3, with alterSidian_refresh_free as the default.
/// </summary>
public enum PVPFlagTypes
{
	alterSidian_refresh_free,
	alterSidian_battle_date,
	alterSidian_battle_max,
	alterSidian_refresh_first
}
