/// <summary>
/// Team kinds: SQUAD is 1, ALLIANCE 1000, and RAIDALLIANCE follows as 1001.
/// </summary>
public enum KindOfTeam
{
	SQUAD = 1,
	ALLIANCE = 1000,
	RAIDALLIANCE
}
