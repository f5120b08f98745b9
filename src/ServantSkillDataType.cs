/// <summary>
/// Skill text fields numbered 0 to 2, so SkillName is the default.
/// </summary>
public enum ServantSkillDataType
{
	SkillName,
	SkillDescription,
	SkillCastScript
}
