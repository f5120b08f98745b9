/// <summary>
/// Tells an ordinary battle (0) apart from a raid battle (1).
/// </summary>
public enum BattleType
{
    Battle = 0,
    RaidBattle = 1,
}
