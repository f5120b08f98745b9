/// <summary>
/// Holds one class value, Student, set explicitly to 3 rather than zero.
/// </summary>
public enum GuildClass
{
	Student = 3
}
