/*
 * A record the server sends: NetDictionary fills its fields and then calls OnUpdated.
 */
namespace AL
{
	public class NetElement
	{
		public virtual void OnUpdated()
		{
		}
	}
}
