/// <summary>
/// Integer codes for two currency kinds: cash is 1 and gold is 2.
/// </summary>
public static class CURRENCY_TYPE
{
	public const int TYPE_CASH = 1;
	public const int TYPE_GOLD = 2;
}
