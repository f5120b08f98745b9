// Part of the game server stand-in: one request being answered, with its arguments (after the
// command name), the channel and account it came on, and the reply it builds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace GameServer
{
	class Call
	{
		public readonly IList args;
		public Channel channel;
		public Account account;
		public object result;
		readonly List<object> _events = new List<object>();

		public Call(IList args)
		{
			this.args = args;
		}

		public long Long(int i)
		{
			return Convert.ToInt64(args[i + 1], CultureInfo.InvariantCulture);
		}

		public string String(int i)
		{
			return args[i + 1] == null ? null : Convert.ToString(args[i + 1], CultureInfo.InvariantCulture);
		}

		// A push: the client calls its method of that name with these arguments.
		public void Push(string evt, params object[] values)
		{
			var e = new List<object> { evt };
			e.AddRange(values);
			_events.Add(e);
		}

		public IDictionary Reply(string error)
		{
			return new Dictionary<string, object> { { "error", error }, { "result", result }, { "events", _events } };
		}
	}
}
