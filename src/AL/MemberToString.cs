/*
 * A settings object whose text form is the JSON of its fields, so that Util.GetFields on the
 * decoded text gives it back.
 */
namespace AL
{
	public class MemberToString
	{
		public override string ToString()
		{
			return Util.JsonEncode2(this);
		}
	}
}
