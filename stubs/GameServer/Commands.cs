// Part of the game server stand-in: the commands, one method each. Router_x answers the
// "sing-router" gateway, Se_x the session-less path (seRequest), Ch_x a session channel (the
// account is joined for all but uid, syncTime and join). A method returns the error code, or
// null on success, and pushes what changed through the client's evtXxx handlers.
using System.Collections.Generic;
using System.Text;

namespace GameServer
{
	public partial class Server
	{
		// The collections a new account starts with, empty; join sends each as evt<Name>s.
		static readonly string[] Collections = { "Servant", "Item", "Recipe", "Friend", "Feed", "Battle", "Msg", "Effect", "Flag" };

		// The resource index: rows of [id, path, size]; none, so the client uses its own copies.
		const string IndexID = "index";

		byte[] Resource(string id)
		{
			return id == IndexID ? Encoding.UTF8.GetBytes("[]") : null;
		}

		static Dictionary<string, object> Versions()
		{
			return new Dictionary<string, object> { { "ios", 0 }, { "android", 0 }, { "onestore", 0 }, { "freezeGoogle", 0 }, { "freezeApple", 0 }, { "fhl", 0 } };
		}

		// Pushes the given fields of the user record after setting them.
		static void SetUser(Call c, Dictionary<string, object> fields)
		{
			foreach (KeyValuePair<string, object> field in fields)
				c.account.user[field.Key] = field.Value;
			c.Push("evtUser", 0, fields);
		}

		string Router_init(Call c)
		{
			c.result = _base + "se";
			return null;
		}

		string Se_seed(Call c)
		{
			c.Push("evtSeed", IndexID, _base + "res/");
			return null;
		}

		string Se_version(Call c)
		{
			c.Push("evtVersion", Versions());
			return null;
		}

		string Se_storeVersion(Call c)
		{
			c.Push("evtStoreVersion", Versions());
			return null;
		}

		// signup(sUID, password, name, email)
		string Se_signup(Call c)
		{
			long now = Now;
			var account = new Account { uid = ++_lastUid, pw = c.String(1) };
			account.user = new Dictionary<string, object>
			{
				{ "uidUser", account.uid },
				{ "sUID", c.String(0) },
				{ "sName", c.String(2) },
				{ "sEmail", c.String(3) },
				{ "iLV", 1 },
				{ "iCreated", now },
				{ "iLastLogin", now },
				{ "sClientData", string.Empty },
				{ "sServantBook", string.Empty },
				{ "sServantMaxLv", string.Empty },
			};
			foreach (string name in Collections)
				account.records[name] = new Dictionary<string, object>();
			NewAccountBattle(account.user);
			_accounts[account.uid] = account;
			c.Push("evtSignup", account.uid, account.pw);
			return null;
		}

		// login(uid, password, udid, appVersion)
		string Se_login(Call c)
		{
			Account account;
			if (!_accounts.TryGetValue(c.Long(0), out account))
				return "USER_INVALID";
			if (account.pw != c.String(1))
				return "AUTH_INVALID";
			account.token = "t" + account.uid + "." + (++_lastToken);
			c.Push("evtLogin", _base + "ch", account.token);
			return null;
		}

		// uid(uid): the account this channel is for.
		string Ch_uid(Call c)
		{
			c.channel.uid = c.Long(0);
			return null;
		}

		// syncTime(clientMillis)
		string Ch_syncTime(Call c)
		{
			c.Push("ntfSyncTime", Now, c.Long(0));
			return null;
		}

		// join(token, store, udid, signUpValue)
		string Ch_join(Call c)
		{
			Account account;
			if (!_accounts.TryGetValue(c.channel.uid, out account))
				return "USER_INVALID";
			if (account.token == null || account.token != c.String(0))
				return "AUTH_INVALID";
			c.channel.account = account;
			c.account = account;
			account.user["iLastLogin"] = Now;
			c.Push("evtUser", 0, account.user);
			foreach (string name in Collections)
				c.Push("evt" + name + "s", account.records[name]);
			PushSchedules(c);
			return null;
		}

		// deviceSet(udid)
		string Ch_deviceSet(Call c)
		{
			SetUser(c, new Dictionary<string, object> { { "sUID", c.String(0) } });
			return null;
		}

		// languageSet(sLanguageType)
		string Ch_languageSet(Call c)
		{
			SetUser(c, new Dictionary<string, object> { { "sLanguage", c.String(0) } });
			return null;
		}

		// alarmSet(push, game, msg, battle, raid, excep)
		string Ch_alarmSet(Call c)
		{
			SetUser(c, new Dictionary<string, object>
			{
				{ "iAlarmPush", c.Long(0) },
				{ "iAlarmGame", c.Long(1) },
				{ "iAlarmMsg", c.Long(2) },
				{ "iAlarmBattle", c.Long(3) },
				{ "iAlarmRaid", c.Long(4) },
				{ "iAlarmExcep", c.Long(5) },
			});
			return null;
		}
	
		// Adds a record to a collection under a new key and pushes it (evt<Name>(key, record)).
		object AddRecord(Call c, string collection, string keyName, Dictionary<string, object> record)
		{
			long key = ++_lastUid;
			record[keyName] = key;
			c.account.records[collection][key.ToString()] = record;
			c.Push("evt" + collection, key, record);
			return key;
		}

		// initServant(index): the starting servant the GameSetting InitialServant_<index> names.
		string Ch_initServant(Call c)
		{
			string id = Data.Setting("InitialServant_" + c.Long(0));
			if (id == null)
				return "INVALID_PARAM";
			AddRecord(c, "Servant", "uidServant", new Dictionary<string, object>
			{
				{ "uidUser", c.account.uid }, { "idServant", long.Parse(id) }, { "iFusion", 0 }, { "iLV", 1 }, { "iEXP", 0 }, { "iSkillLV", 1 },
			});
			return null;
		}
	}
}
