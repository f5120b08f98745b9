/*
 * Holds the game server URL that the router ("sing-router" gateway) gave; seRequest sends there.
 */
public class SingRouterHandler
{
	static SingRouterHandler _inst = new SingRouterHandler();
	public static SingRouterHandler Inst { get { return _inst; } }

	public string serverURL = string.Empty;
}
