/// <summary>
/// Currency kinds numbered 0 to 2, so Won is the default.
/// </summary>
public enum PriceType
{
	Won,
	Dollar,
	Yen
}
