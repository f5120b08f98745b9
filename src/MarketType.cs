/// <summary>
/// Store identifiers numbered 0 to 8; none is 0 and the default.
/// </summary>
public enum MarketType
{
	none,
	AppStore,
	PlayStore,
	OneStore,
	Amazon,
	FHL,
	AppStore_Freeze,
	PlayStore_Freeze,
	MELVIFEN
}
