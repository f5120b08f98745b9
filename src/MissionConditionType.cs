/// <summary>
/// Condition kinds: Level is 1 and HasItem 2; 0 has no name.
/// </summary>
public enum MissionConditionType
{
	Level = 1,
	HasItem
}
