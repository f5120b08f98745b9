/// <summary>
/// Two club information kinds: applying as 0, accepting as 1.
/// </summary>
public enum ClubInformationType
{
    CLUB_INFORMATION_APPLY = 0,
    CLUB_INFORMATION_ACCEPT = 1,
}
