/// <summary>
/// Declares a MonoBehaviour with no members of its own.
/// </summary>
public class EnemyTeamScrollViewUI : UnityEngine.MonoBehaviour
{
}
