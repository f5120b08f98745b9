/// <summary>
/// Numbers the atelier tabs from 0; Max, equal to 3, is the tab count.
/// </summary>
public enum AtelierTabType
{
    Hot = 0,
    SummonStone = 1,
    Item = 2,
    Max = 3,
}
