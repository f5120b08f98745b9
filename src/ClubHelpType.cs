/// <summary>
/// Two club request kinds, Help as 1 and Hint as 2; no member is 0.
/// </summary>
public enum ClubHelpType
{
    Help = 1,
    Hint = 2
}
