/// <summary>
/// Club setting tabs numbered from 0: Member, Join, then Club.
/// </summary>
public enum ClubSettingTapType
{
    Member = 0,
    Join = 1,
    Club = 2,
}
