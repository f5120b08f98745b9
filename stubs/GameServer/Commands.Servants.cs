// Part of the game server stand-in: the commands of the servant and item screens (dorm, team,
// fusion, skill, sale, change, altar, atelier, items, ether). Each applies what the request plainly
// asks and pushes the changed records; where the client waits for a rule's result (a fusion, a
// summon's draw) it answers the plainest valid one, built from the request, the records and the
// data sheets.
using System.Collections;
using System.Collections.Generic;

namespace GameServer
{
	public partial class Server
	{
		// For the job tests: a record granted to an account (what a reward would give) under a new
		// key; the caller hands the client the same record as the push of it.
		public long Grant(long uid, string collection, string keyName, Dictionary<string, object> record)
		{
			lock (_lock)
			{
				long key = ++_lastUid;
				record[keyName] = key;
				_accounts[uid].records[collection][key.ToString()] = record;
				return key;
			}
		}

		// For the job tests: the user record (collection null) or a collection of an account.
		public IDictionary Read(long uid, string collection)
		{
			lock (_lock)
				return collection == null ? (IDictionary)_accounts[uid].user : _accounts[uid].records[collection];
		}

		// clientDataSet(json): the client's own settings (teams, locks), pushed back as the user
		// record's sClientData.
		string Ch_clientDataSet(Call c)
		{
			SetUser(c, new Dictionary<string, object> { { "sClientData", c.String(0) } });
			return null;
		}

		// leaderSet(uidServant, iLeaderType): the leader and which of its type's images leads.
		string Ch_leaderSet(Call c)
		{
			if (!c.account.records["Servant"].ContainsKey(c.String(0)))
				return "SERVANT_NOT_FOUND";
			SetUser(c, new Dictionary<string, object> { { "uidLeader", c.Long(0) }, { "iLeaderType", c.Long(1) } });
			return null;
		}
	}
}
