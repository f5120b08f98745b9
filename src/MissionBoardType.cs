/// <summary>
/// Board kinds: Normal is 1 and Event 2; 0 has no name.
/// </summary>
public enum MissionBoardType
{
	Normal = 1,
	Event
}
