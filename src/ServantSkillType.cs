/// <summary>
/// Skill kinds numbered 0 to 4, with None as the default.
/// </summary>
public enum ServantSkillType
{
	None,
	AttackUP,
	Heal,
	ReduceDamage,
	ChangeAttribute
}
