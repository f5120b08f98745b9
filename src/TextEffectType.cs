/// <summary>
/// Effect kinds numbered 0 to 10; None is 5, LevelUp the default.
/// </summary>
public enum TextEffectType
{
	LevelUp,
	ExplorationComplete,
	SkillUp,
	LessonComplete,
	Success,
	None,
	ClubOpen,
	MissionComplete,
	Good,
	Great,
	Perfect
}
