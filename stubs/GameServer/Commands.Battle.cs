// Part of the game server stand-in: the commands of the map, battle, lesson, story and library
// screens (explorations, battle feeds and their battles, lessons, side stories, collection
// missions, the forest). Each applies what the request plainly asks and pushes the changed
// records; where the client waits for a rule's result (a battle, an exploration's rewards) it
// answers the plainest valid one, built from the request, the records and the data sheets.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GameServer
{
	public partial class Server
	{
		// What a new account starts with on the map: the first spot of the first zone, one
		// exploration slot, and action and battle points.
		static void NewAccountBattle(Dictionary<string, object> user)
		{
			long zone = 0;
			foreach (Dictionary<string, object> row in Data.Sheet("Zone"))
				if (Int(row, "IsEvent") == 0 && (zone == 0 || Int(row, "ID") < zone))
				{
					zone = Int(row, "ID");
					user["idSpot"] = Int(row, "StartSpotID");
				}
			user["iExploreSlot"] = 1;
			user["iAP"] = user["iAPMax"] = 10;
			user["iMP"] = user["iMPMax"] = 10;
			user["iAPSync"] = user["iMPSync"] = Now;
		}

		static long Int(Dictionary<string, object> row, string name)
		{
			object v;
			return row.TryGetValue(name, out v) && v != null && !(v is string s && s.Length == 0) ? Convert.ToInt64(v, CultureInfo.InvariantCulture) : 0;
		}

		static Dictionary<string, object> Row(string sheet, string keyName, object key)
		{
			foreach (Dictionary<string, object> row in Data.Sheet(sheet))
				if (Convert.ToString(row[keyName], CultureInfo.InvariantCulture) == Convert.ToString(key, CultureInfo.InvariantCulture))
					return row;
			return null;
		}

		static Dictionary<string, object> Records(Call c, string collection)
		{
			Dictionary<string, object> records;
			if (!c.account.records.TryGetValue(collection, out records))
				c.account.records[collection] = records = new Dictionary<string, object>();
			return records;
		}

		static Dictionary<string, object> Record(Call c, string collection, long key)
		{
			object record;
			return Records(c, collection).TryGetValue(key.ToString(), out record) ? (Dictionary<string, object>)record : null;
		}

		// Removes a record and tells the client (evt<Name>(key, null)).
		static void RemoveRecord(Call c, string collection, long key)
		{
			Records(c, collection).Remove(key.ToString());
			c.Push("evt" + collection, key, null);
		}

		// Sets the fields of a record and pushes the record.
		static void SetRecord(Call c, string collection, long key, Dictionary<string, object> fields)
		{
			Dictionary<string, object> record = Record(c, collection, key);
			foreach (KeyValuePair<string, object> field in fields)
				record[field.Key] = field.Value;
			c.Push("evt" + collection, key, record);
		}

		static long UserInt(Call c, string name)
		{
			return Int(c.account.user, name);
		}

		static long[] Longs(object list)
		{
			var values = new List<long>();
			foreach (object v in (System.Collections.IList)list)
				values.Add(Convert.ToInt64(v, CultureInfo.InvariantCulture));
			return values.ToArray();
		}

		// A reward the client lists after the request: [category, type, values...].
		static void AddReward(List<object> rewards, string category, string type, params object[] values)
		{
			var reward = new List<object> { category, type };
			foreach (object v in values)
				reward.Add(Convert.ToString(v, CultureInfo.InvariantCulture));
			rewards.Add(reward);
		}

		// Gives one reward of a sheet's "Type,value[,count]" form and lists it.
		void GiveReward(Call c, List<object> rewards, string category, string type, long value, long count)
		{
			switch (type)
			{
				case "Crystal": SetUser(c, new Dictionary<string, object> { { "iCrystal_google", UserInt(c, "iCrystal_google") + value } }); break;
				case "Gold": SetUser(c, new Dictionary<string, object> { { "iGold", UserInt(c, "iGold") + value } }); break;
				case "Ticket": SetUser(c, new Dictionary<string, object> { { "iTicket", UserInt(c, "iTicket") + value } }); break;
				case "Item": GiveItem(c, value, count); AddReward(rewards, category, type, value, count); return;
				case "Servant": AddReward(rewards, category, type, GiveServant(c, value)); return;
				default: return;
			}
			AddReward(rewards, category, type, value);
		}

		void GiveItem(Call c, long idItem, long count)
		{
			foreach (KeyValuePair<string, object> entry in Records(c, "Item"))
			{
				var item = (Dictionary<string, object>)entry.Value;
				if (Int(item, "idItem") == idItem)
				{
					SetRecord(c, "Item", long.Parse(entry.Key), new Dictionary<string, object> { { "iCount", Int(item, "iCount") + count } });
					return;
				}
			}
			AddRecord(c, "Item", "uidItem", new Dictionary<string, object> { { "uidUser", c.account.uid }, { "idItem", idItem }, { "iCount", count } });
		}

		long GiveServant(Call c, long idServant)
		{
			return (long)AddRecord(c, "Servant", "uidServant", new Dictionary<string, object>
			{
				{ "uidUser", c.account.uid }, { "idServant", idServant }, { "iFusion", 0 }, { "iLV", 1 }, { "iEXP", 0 }, { "iSkillLV", 1 },
			});
		}

		// Adds experience to a servant; its level follows the ServantEXP sheet (the total a level
		// needs), up to the top level of the sheet.
		void GiveServantExp(Call c, List<object> rewards, string category, long uidServant, long exp)
		{
			Dictionary<string, object> servant = Record(c, "Servant", uidServant);
			if (servant == null)
				return;
			long total = Int(servant, "iEXP") + exp;
			long level = Int(servant, "iLV");
			foreach (Dictionary<string, object> row in Data.Sheet("ServantEXP"))
				if (Int(row, "EXP") <= total && Int(row, "LV") > level)
					level = Int(row, "LV");
			SetRecord(c, "Servant", uidServant, new Dictionary<string, object> { { "iEXP", total }, { "iLV", level } });
			AddReward(rewards, category, "ServantEXP", uidServant, exp);
		}

		// explore(uidServants, idSpot): sends the servants to a spot the user has reached; the
		// exploration ends after the spot's time.
		string Ch_explore(Call c)
		{
			long[] uidServants = Longs(c.args[1]);
			long idSpot = c.Long(1);
			Dictionary<string, object> spot = Row("Spot", "ID", idSpot);
			if (spot == null || !SpotReached(c, idSpot))
				return "SPOT_INVALID";
			if (UserInt(c, "idExploreSpot") != 0)
				return "EXPLORE_NOT_DONE";
			if (uidServants.Length == 0)
				return "SERVANT_INVALID";
			foreach (long uidServant in uidServants)
			{
				if (Record(c, "Servant", uidServant) == null)
					return "SERVANT_INVALID";
				foreach (object explore in Records(c, "Explore").Values)
					if (Int((Dictionary<string, object>)explore, "uidServant") == uidServant)
						return "SERVANT_ALREADY_USE";
			}
			foreach (long uidServant in uidServants)
				AddRecord(c, "Explore", "uidExplore", new Dictionary<string, object> { { "uidServant", uidServant } });
			long seconds = Int(spot, "Time_Hour") * 3600 + Int(spot, "Time_Min") * 60 + Int(spot, "Time_Sec");
			SetUser(c, new Dictionary<string, object> { { "idExploreSpot", idSpot }, { "iExploreEnd", Now + seconds * 1000 } });
			// The end is a time of this server's clock: the client sets its own by it again.
			c.Push("ntfSyncTime", Now, 0);
			return null;
		}

		// A spot of the zone path up to the user's spot (or an event zone's spot).
		static bool SpotReached(Call c, long idSpot)
		{
			Dictionary<string, object> spot = Row("Spot", "ID", idSpot);
			Dictionary<string, object> zone = Row("Zone", "ID", Int(spot, "ZoneID"));
			if (zone == null)
				return false;
			if (Int(zone, "IsEvent") != 0)
				return true;
			Dictionary<string, object> current = Row("Spot", "ID", UserInt(c, "idSpot"));
			if (current == null)
				return false;
			if (Int(spot, "ZoneID") < Int(current, "ZoneID"))
				return true;
			for (Dictionary<string, object> s = Row("Spot", "ID", Int(zone, "StartSpotID")); s != null; s = Row("Spot", "ID", Int(s, "NextID")))
			{
				if (Int(s, "ID") == idSpot)
					return true;
				if (Int(s, "ID") == UserInt(c, "idSpot"))
					return false;
			}
			return false;
		}

		// Ends the exploration: the servants come back.
		void EndExplore(Call c)
		{
			foreach (string key in new List<string>(Records(c, "Explore").Keys))
				RemoveRecord(c, "Explore", long.Parse(key));
			SetUser(c, new Dictionary<string, object> { { "idExploreSpot", 0 }, { "iExploreEnd", 0 } });
		}

		// exploreCancel()
		string Ch_exploreCancel(Call c)
		{
			if (UserInt(c, "idExploreSpot") == 0)
				return "EXPLORE_INVALID";
			EndExplore(c);
			return null;
		}

		// exploreDone(pay): the client asks once its clock says the exploration is over, or pays
		// crystals for the time left (ExplorePayUnitCrystal for each ExplorePayUnitSec begun).
		// Rewards: the spot's item, the exploration's minutes as experience for each servant, the
		// spot's one-time reward the first time, and its boss as a battle feed; a spot without a
		// boss cleared at the user's spot opens the next one.
		string Ch_exploreDone(Call c)
		{
			long idSpot = UserInt(c, "idExploreSpot");
			Dictionary<string, object> spot = Row("Spot", "ID", idSpot);
			if (spot == null)
				return "EXPLORE_INVALID";
			if (c.args.Count > 1 && Convert.ToBoolean(c.args[1]))
			{
				long left = Math.Max(0, UserInt(c, "iExploreEnd") - Now);
				long unit = (long)(double.Parse(Data.Setting("ExplorePayUnitSec"), CultureInfo.InvariantCulture) * 1000);
				long crystals = (left + unit - 1) / unit * long.Parse(Data.Setting("ExplorePayUnitCrystal"));
				if (UserInt(c, "iCrystal_google") < crystals)
					return "CRYSTAL_LACK";
				SetUser(c, new Dictionary<string, object> { { "iCrystal_google", UserInt(c, "iCrystal_google") - crystals } });
			}

			var rewards = new List<object>();
			var uidServants = new List<long>();
			foreach (object explore in Records(c, "Explore").Values)
				uidServants.Add(Int((Dictionary<string, object>)explore, "uidServant"));
			EndExplore(c);

			GiveReward(c, rewards, "exploreDone", "Item", Int(spot, "Item"), 1);
			long minutes = Math.Max(1, Int(spot, "Time_Hour") * 60 + Int(spot, "Time_Min"));
			foreach (long uidServant in uidServants)
				GiveServantExp(c, rewards, "exploreDone", uidServant, minutes);
			string[] once = Convert.ToString(spot["OneTime_RWD"]).Split(',');
			if (once.Length >= 2 && Record(c, "ExploreReward", idSpot) == null)
			{
				GiveReward(c, rewards, "exploreDone", once[0], long.Parse(once[1]), once.Length > 2 ? long.Parse(once[2]) : 1);
				Records(c, "ExploreReward")[idSpot.ToString()] = new Dictionary<string, object> { { "idSpot", idSpot }, { "uidExploreReward", idSpot } };
				c.Push("evtExploreReward", idSpot, Record(c, "ExploreReward", idSpot));
			}

			string boss = Convert.ToString(spot["Boss"]);
			if (boss != "0" && boss.Length > 0)
				AddReward(rewards, "exploreClear", "Battle", AddBattleFeed(c, boss, idSpot, 0));
			else if (idSpot == UserInt(c, "idSpot"))
				ClearSpot(c, spot);
			c.Push("evtRewards", rewards);
			return null;
		}

		// A battle feed (idFeed 3) against an enemy met at a spot or a lesson; a boss with a level
		// keeps it (iLV). Its own fields travel in sData.
		long AddBattleFeed(Call c, string idEnemy, long idSpot, long idLessonSub)
		{
			Dictionary<string, object> enemy = Row("Enemy", "ID", idEnemy);
			var data = new Dictionary<string, object> { { "idEnemy", idEnemy }, { "idSpot", idSpot }, { "idLessonSub", idLessonSub }, { "idServant", Int(enemy, "ServantID") } };
			if (Int(enemy, "EnemyType") == 3)
				data["iLV"] = Int(enemy, "Level");
			return (long)AddRecord(c, "Feed", "uidFeed", new Dictionary<string, object>
			{
				{ "uidUser", c.account.uid }, { "idFeed", 3 }, { "iState", 2 }, { "iStart", Now }, { "iExpire", 0 }, { "uidBattle", 0 },
				{ "sData", Json.Write(data) },
			});
		}

		// The user's spot is cleared: the next spot opens, or the last one counts a repeat.
		void ClearSpot(Call c, Dictionary<string, object> spot)
		{
			if (Int(spot, "NextID") != 0)
				SetUser(c, new Dictionary<string, object> { { "idSpot", Int(spot, "NextID") }, { "iSpotRepeat", 0 } });
			else
				SetUser(c, new Dictionary<string, object> { { "iSpotRepeat", UserInt(c, "iSpotRepeat") + 1 } });
		}
	}
}
