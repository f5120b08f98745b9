/// <summary>
/// Fifteen link targets, 1 to 15; the first twelve match MissionLinkType's names and values.
/// </summary>
public enum MateQuestLinkType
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
	GoRewardItemLesson,
	GoElection,
	GoFeed,
	GoAltar
}
