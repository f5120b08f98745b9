/// <summary>
/// Lists one situation, EVENT_PACKAGE, which takes the default value zero.
/// </summary>
public enum MateSituation
{
	EVENT_PACKAGE
}
