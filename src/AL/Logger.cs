/*
 * Builds one log line from its parts, for Debug.Log and the like: the parts joined by spaces.
 */
using System;
using System.Collections;
using System.Text;

namespace AL
{
	public class Logger
	{
		public static string Write(params object[] args)
		{
			var sb = new StringBuilder();
			if (args == null)
				return "null";
			for (int i = 0; i < args.Length; i++)
			{
				if (i > 0)
					sb.Append(' ');
				object arg = args[i];
				if (arg == null)
					sb.Append("null");
				else if (arg is string || arg is Exception || !(arg is IEnumerable))
					sb.Append(arg);
				else
					sb.Append(Util.JsonEncode2(arg));
			}
			return sb.ToString();
		}
	}
}
