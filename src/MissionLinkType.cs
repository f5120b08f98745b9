/// <summary>
/// Link targets 1 to 12, sharing names and values with MateQuestLinkType's first twelve.
/// </summary>
public enum MissionLinkType
{
	GoLesson = 1,
	GoFondForest,
	GoSelectPlayLesson,
	GoDailyLesson,
	GoExplore,
	GoSelectExplore,
	GoRewardServantLesson,
	GoFusion,
	GoChangeServant,
	GoSkillUP,
	GoSellServant,
	GoRewardItemLesson
}
