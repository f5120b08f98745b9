/// <summary>
/// Package kinds numbered 0 to 3, with none as the default.
/// </summary>
public enum PackageType
{
	none,
	LevelUp,
	Limited,
	Special
}
