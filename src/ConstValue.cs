/// <summary>
/// Holds one shared integer constant, TutorialStoryID, set to 1000.
/// </summary>
public class ConstValue
{
    public const int TutorialStoryID = 1000;
}
