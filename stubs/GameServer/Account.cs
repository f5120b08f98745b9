// Part of the game server stand-in: an account and the records it holds, and a session channel.
using System.Collections.Generic;

namespace GameServer
{
	class Account
	{
		public long uid;
		public string pw;
		public string token;
		// The user record (evtUser) and the other collections by name (evt<Name>s: key -> record).
		public Dictionary<string, object> user = new Dictionary<string, object>();
		public Dictionary<string, Dictionary<string, object>> records = new Dictionary<string, Dictionary<string, object>>();
	}

	class Channel
	{
		public string id;
		public long uid;
		public Account account;
	}
}
