// Part of the game server stand-in: the commands, one method each. Router_x answers the
// "sing-router" gateway, Se_x the session-less path (seRequest), Ch_x a session channel (the
// account is joined for all but uid, syncTime and join). A method returns the error code, or
// null on success, and pushes what changed through the client's evtXxx handlers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace GameServer
{
	public partial class Server
	{
		// The collections a new account starts with, empty; join sends each as evt<Name>s.
		static readonly string[] Collections =
		{
			"Servant", "Item", "Recipe", "Friend", "Feed", "Battle", "Msg", "Effect", "Flag", "CrystalIncentive", "LevelupPackReward",
			"AlterSidian", "AlterSidianClass", "AlterSidianDeck", "AlterSidianEnemy", "AlterSidianRP", "MateServant", "MateQuest", "Mileage", "Mission", "MissionBoard", "ElectionReward",
		};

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
				c.Push("evt" + name + "s", Records(account, name));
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
			long uid = NewServant(c, long.Parse(id));
			if (UserInt(c, "uidLeader") == 0)
				SetUser(c, new Dictionary<string, object> { { "uidLeader", uid } });
			return null;
		}

		// tutorialReward(step): the TutorialReward sheet's reward of a main tutorial step ("Type" and
		// "value[,count]"), once.
		string Ch_tutorialReward(Call c)
		{
			Dictionary<string, object> row = Row("TutorialReward", "ID", c.Long(0));
			if (row == null || Record(c, "Flag", "tutorialReward" + c.Long(0)) != null)
				return "INVALID_PARAM";
			SetFlag(c, "tutorialReward" + c.Long(0), 1);
			string[] value = Convert.ToString(row["RWD_ID"]).Split(',');
			var rewards = new List<object>();
			GiveReward(c, rewards, "tutorialReward", Convert.ToString(row["RWD_Type"]), long.Parse(value[0]), value.Length > 1 ? long.Parse(value[1]) : 1);
			c.Push("evtRewards", rewards);
			return null;
		}

		// ---- shared by the areas' commands ----------------------------------------------------------

		// A number as the records and sheets hold it (null or empty is 0).
		static long Num(object v)
		{
			return v == null || (v is string s && s.Length == 0) ? 0 : Convert.ToInt64(v, CultureInfo.InvariantCulture);
		}

		static long Int(Dictionary<string, object> record, string field)
		{
			object v;
			return record != null && record.TryGetValue(field, out v) ? Num(v) : 0;
		}

		static long UserInt(Call c, string field)
		{
			return Int(c.account.user, field);
		}

		// A collection of an account (made on first use).
		static Dictionary<string, object> Records(Account account, string collection)
		{
			Dictionary<string, object> records;
			if (!account.records.TryGetValue(collection, out records))
				account.records[collection] = records = new Dictionary<string, object>();
			return records;
		}

		static Dictionary<string, object> Records(Call c, string collection)
		{
			return Records(c.account, collection);
		}

		static Dictionary<string, object> Record(Call c, string collection, object key)
		{
			object record;
			return Records(c, collection).TryGetValue(Convert.ToString(key, CultureInfo.InvariantCulture), out record) ? (Dictionary<string, object>)record : null;
		}

		// The first row of a sheet whose column holds that value.
		static Dictionary<string, object> Row(string sheet, string column, object value)
		{
			foreach (Dictionary<string, object> row in Data.Sheet(sheet))
				if (Convert.ToString(row[column], CultureInfo.InvariantCulture) == Convert.ToString(value, CultureInfo.InvariantCulture))
					return row;
			return null;
		}

		// The day number the client reckons by (serverOffsetTimeDay).
		static long Today { get { return (Now + (long)(double.Parse(Data.Setting("TimeOffsetHour") ?? "0", CultureInfo.InvariantCulture) * 3600000)) / 86400000L; } }

		static void SetFlag(Call c, string name, long value)
		{
			var flag = new Dictionary<string, object> { { "sFlag", name }, { "iValue", value } };
			Records(c, "Flag")[name] = flag;
			c.Push("evtFlag", name, flag);
		}

		static long ItemCount(Call c, long idItem)
		{
			return Int(Record(c, "Item", idItem), "iCount");
		}

		// Adds count (negative to take) of an item, kept by its id as the client keeps items; a
		// record at no count goes.
		static void AddItem(Call c, long idItem, long count)
		{
			Dictionary<string, object> item = Record(c, "Item", idItem)
				?? new Dictionary<string, object> { { "uidItem", idItem }, { "uidUser", c.account.uid }, { "idItem", idItem }, { "iCount", 0L } };
			item["iCount"] = Int(item, "iCount") + count;
			if (Int(item, "iCount") <= 0)
			{
				Records(c, "Item").Remove(idItem.ToString());
				c.Push("evtItem", idItem, null);
				return;
			}
			Records(c, "Item")[idItem.ToString()] = item;
			c.Push("evtItem", idItem, item);
		}

		// A new servant card of that id at a level (up to its rarity's top level) with that level's
		// experience; one card (fusion 1, where the ServantLV sheet starts).
		long NewServant(Call c, long idServant, long level = 1)
		{
			level = Math.Max(1, Math.Min(level, MaxLevel(idServant)));
			return (long)AddRecord(c, "Servant", "uidServant", new Dictionary<string, object>
			{
				{ "uidUser", c.account.uid }, { "idServant", idServant }, { "iFusion", 1 }, { "iLV", level }, { "iEXP", Int(Row("ServantEXP", "LV", level), "EXP") }, { "iSkillLV", 1 },
			});
		}

		// The user field of a currency the data names.
		static string PriceField(string priceType)
		{
			switch (priceType)
			{
				case "Crystal": return "iCrystal_google";
				case "Gold": return "iGold";
				case "DarkCrystal": return "iDarkCrystal";
				case "DarkEther": return "iDarkEther";
			}
			return null;
		}

		// Takes an amount of a currency (a user field) when the user holds it, and pushes the rest.
		static bool Pay(Call c, string field, long amount)
		{
			if (field == null || UserInt(c, field) < amount)
				return false;
			if (amount != 0)
				SetUser(c, new Dictionary<string, object> { { field, UserInt(c, field) - amount } });
			return true;
		}

		// Action (AP) or battle (MP) points now: those at the last sync, and one a regen span since,
		// up to the most.
		static long Points(Call c, string kind)
		{
			long max = Int(c.account.user, "i" + kind + "Max"), points = Int(c.account.user, "i" + kind);
			double span = double.Parse(Data.Setting(kind + "RegenSec") ?? "0") * 1000;
			if (points < max && span > 0)
				points = Math.Min(max, points + (long)((Now - Int(c.account.user, "i" + kind + "Sync")) / span));
			return points;
		}

		// One key or a list of them.
		static long[] OneOrMany(object arg)
		{
			var keys = new List<long>();
			foreach (object k in arg as IList ?? new[] { arg })
				keys.Add(Num(k));
			return keys.ToArray();
		}

		// clientDataSet(json): the client's own data (tutorial step, settings, teams, locks), pushed
		// back as the user record's sClientData.
		string Ch_clientDataSet(Call c)
		{
			SetUser(c, new Dictionary<string, object> { { "sClientData", c.String(0) } });
			return null;
		}

		// A feed's own fields (its record and the sData it carries).
		static Dictionary<string, object> FeedData(Dictionary<string, object> feed)
		{
			var data = (Dictionary<string, object>)Json.Parse(Convert.ToString(feed["sData"]));
			foreach (KeyValuePair<string, object> field in feed)
				data[field.Key] = field.Value;
			return data;
		}

		// feedReward(uidFeed or uidFeeds): takes what each feed holds and removes it: an item feed's
		// (2) item; a notice (6) or goods (8) feed's gold, crystals, tickets, item or servant (its
		// type, iCount, idItem, idServant); a battle feed (3) whose boss fell in a fight the user was
		// in: a club raid's boss card and place reward, another boss with a level its card.
		string Ch_feedReward(Call c)
		{
			var rewards = new List<object>();
			foreach (long uidFeed in OneOrMany(c.args[1]))
			{
				Dictionary<string, object> feed = Record(c, "Feed", uidFeed);
				if (feed == null)
					return "FEED_INVALID";
				Dictionary<string, object> data = FeedData(feed);
				string type = data.ContainsKey("type") ? Convert.ToString(data["type"]) : null;
				switch (Int(data, "idFeed"))
				{
					case 2:
						HomeGive(c, rewards, "feed", "Item", Int(data, "idItem") + "," + Int(data, "iCount"));
						break;
					case 3:
						if (data.ContainsKey("raid"))
							RaidFeedReward(c, data, rewards);
						else if (Int(data, "iState") == 4 && Int(data, "iAttackHP") > 0 && Int(data, "iLV") != 0)
							AddReward(rewards, "feed", "Servant", NewServant(c, Int(Row("Enemy", "ID", data["idEnemy"]), "ServantID"), Int(Row("Enemy", "ID", data["idEnemy"]), "Level")));
						break;
					case 6:
					case 8:
						if (type == "Item")
							HomeGive(c, rewards, "feed", type, Int(data, "idItem") + "," + Int(data, "iCount"));
						else if (type == "Servant")
							HomeGive(c, rewards, "feed", type, Int(data, "idServant").ToString());
						else if (type != null)
							HomeGive(c, rewards, "feed", type, Int(data, "iCount").ToString());
						break;
				}
				RemoveRecord(c, "Feed", uidFeed);
			}
			c.Push("evtRewards", rewards);
			return null;
		}

		// feedRemove(uidFeed or uidFeeds): the feeds are dropped (a battle given up).
		string Ch_feedRemove(Call c)
		{
			foreach (long uidFeed in OneOrMany(c.args[1]))
			{
				if (Record(c, "Feed", uidFeed) == null)
					return "FEED_INVALID";
				RemoveRecord(c, "Feed", uidFeed);
			}
			return null;
		}

		// battleLog(uidBattle): the battle's record with who fought it (a club raid's is shared).
		string Ch_battleLog(Call c)
		{
			Dictionary<string, object> battle = Record(c, "Battle", c.Long(0));
			if (battle == null)
				return "BATTLE_INVALID";
			c.Push("evtBattle", c.Long(0), battle);
			return null;
		}

		// itemUse(idItem): uses one of the item as its row says: a forest bomb (Type 15), a period
		// item (bPeriod), a point drink (Effect 2 to 5), a summon stone (6), a servant slot item (8).
		string Ch_itemUse(Call c)
		{
			return UseItem(c, c.Long(0));
		}

		string UseItem(Call c, long idItem)
		{
			Dictionary<string, object> item = Row("Item", "ID", idItem);
			if (item == null)
				return "INVALID_PARAM";
			if (Int(item, "Type") == 15)
				return UseBomb(c, item);
			if (ItemCount(c, idItem) < 1)
				return "ITEM_NOT_ENOUGH";
			if (Int(item, "bPeriod") != 0)
				return UsePeriodItem(c, item);
			switch (Int(item, "Effect"))
			{
				case 2:
				case 3:
				case 4:
				case 5:
					return UseDrink(c, item);
				case 6:
					return UseSummonStone(c, item);
				case 8:
					return UseServantSlot(c, item);
				case 13:
					return UseExploreSlot(c, item);
			}
			return "ITEM_NOT_USABLE";
		}
	}
}
