/// <summary>
/// Item kinds as the Item sheet's Type column holds them.
/// </summary>
public class DTItem
{
	public enum ItemType
	{
		SUMMONITEM = 4
	}
}
