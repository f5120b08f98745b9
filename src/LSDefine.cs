/// <summary>
/// Values of the server's records as the client compares them.
/// </summary>
public class LSDefine
{
	/// <summary>A feed's iState.</summary>
	public enum FeedState : byte
	{
		/// <summary>The boss was not beaten in time: the feed is over (state 4, as FeedBattle.iState reports it).</summary>
		Failed = 4
	}
}
