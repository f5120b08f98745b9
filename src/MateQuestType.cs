/// <summary>
/// Two quest kinds with fixed values: ForestLesson is 22, Explore 32.
/// </summary>
public enum MateQuestType
{
	ForestLesson = 22,
	Explore = 32
}
