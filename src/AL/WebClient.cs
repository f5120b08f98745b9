/*
 * The session-less channel (LSHandler.seRequest): requests go to the server URL that the router
 * gave, which SetURL may change between requests.
 */
namespace AL
{
	public class WebClient : MsgContext
	{
		public WebClient(string url, object handler) : base(url, handler)
		{
		}

		public void SetURL(string url)
		{
			_url = url;
		}
	}
}
