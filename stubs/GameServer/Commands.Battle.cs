// Part of the game server stand-in: the commands of the map, battle, lesson, story and library
// screens (explorations, battle feeds and their battles, lessons, side stories, collection
// missions, the forest). Each applies what the request plainly asks and pushes the changed
// records; where the client waits for a rule's result (a battle, an exploration's rewards) it
// answers the plainest valid one, built from the request, the records and the data sheets.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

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
			user["iAP"] = user["iAPMax"] = 50;
			user["iMP"] = user["iMPMax"] = 50;
			user["iAPSync"] = user["iMPSync"] = Now;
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
				case "Item": AddItem(c, value, count); AddReward(rewards, category, type, value, count); return;
				case "Servant": AddReward(rewards, category, type, NewServant(c, value)); return;
				case "Battle": AddReward(rewards, category, type, AddBattleFeed(c, value.ToString(CultureInfo.InvariantCulture), 0, LessonSubOf(c, value / 1000))); return;
				default: return;
			}
			AddReward(rewards, category, type, value);
		}

		// The lesson (at the user's grade in it) a battle is met in, or 0: an enemy is numbered by its
		// lesson (71002 is met in lesson 71).
		long LessonSubOf(Call c, long idLesson)
		{
			return Int(LessonSub(idLesson, Math.Max(1, Int(Record(c, "Lesson", idLesson), "iGrade"))), "ID");
		}

		// The LessonSubList row of a lesson's grade, or null.
		static Dictionary<string, object> LessonSub(long idLesson, long grade)
		{
			return Data.Sheet("LessonSubList").Find(row => Int(row, "LessonType") == idLesson && Int(row, "Grade") == grade);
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
			long[] uidServants = OneOrMany(c.args[1]);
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

		// The top level of a servant's rarity (the ServantLV sheet).
		static long MaxLevel(long idServant)
		{
			Dictionary<string, object> type = Row("ServantType", "ID", idServant / 10 * 10);
			long maxLevel = 1;
			foreach (Dictionary<string, object> row in Data.Sheet("ServantLV"))
				if (Int(row, "Rarity") == Int(type, "Card_Rarity"))
					maxLevel = Math.Max(maxLevel, Int(row, "LevelMax"));
			return maxLevel;
		}

		// A servant's HP or ATK at its level, between the type's Card_<stat>_Min and _Max over the
		// levels of its rarity.
		static long ServantStat(Dictionary<string, object> servant, string stat)
		{
			long idServant = Int(servant, "idServant");
			Dictionary<string, object> type = Row("ServantType", "ID", idServant / 10 * 10);
			long maxLevel = MaxLevel(idServant);
			long min = Int(type, "Card_" + stat + "_Min"), max = Int(type, "Card_" + stat + "_Max");
			return maxLevel <= 1 ? min : min + (max - min) * (Int(servant, "iLV") - 1) / (maxLevel - 1);
		}

		// The plainest battle of two sides: the squads strike in turn with their servants' ATK and
		// the enemy strikes back with its ATK, until one side's HP is gone; the turns as the client's
		// BattleManager replays them, the enemy's HP left and the damage dealt.
		static List<object> Fight(List<List<Dictionary<string, object>>> rows, Dictionary<string, object> enemy, ref long enemyHP, out long damage)
		{
			long teamHP = rows.Sum(row => row.Sum(s => ServantStat(s, "HP")));
			var turns = new List<object> { new Dictionary<string, object> { { "type", "rst" }, { "enhp", enemyHP }, { "hp", teamHP }, { "atks", new List<object>() } } };
			damage = 0;
			for (int front = 0; enemyHP > 0 && teamHP > 0; front = (front + 1) % rows.Count)
			{
				long strike = Math.Min(rows[front].Sum(s => ServantStat(s, "ATK")), enemyHP);
				var atks = rows[front].Select(s => (object)new Dictionary<string, object> { { "sid", 0 }, { "atk", ServantStat(s, "ATK") }, { "skl", 0 }, { "hp", 0 } }).ToList();
				enemyHP -= strike;
				damage += strike;
				turns.Add(new Dictionary<string, object> { { "type", "atk" }, { "enhp", -strike }, { "hp", 0 }, { "atks", atks } });
				if (enemyHP <= 0)
					break;
				long hit = Math.Min(Int(enemy, "ATK"), teamHP);
				teamHP -= hit;
				turns.Add(new Dictionary<string, object> { { "type", "dmg" }, { "enhp", 0 }, { "hp", -hit }, { "reduce", 0 }, { "atks", new List<object>() } });
			}
			return turns;
		}

		static long[][] Squads(object list)
		{
			var squads = new List<long[]>();
			foreach (object squad in (System.Collections.IList)list)
				squads.Add(OneOrMany(squad));
			return squads.ToArray();
		}

		// feedBattle(uidFeed, uidServants): one squad fights the feed's enemy.
		string Ch_feedBattle(Call c)
		{
			return FeedBattle(c, new[] { OneOrMany(c.args[2]) }, "BattleCostMPx1");
		}

		// feedBattle9(uidFeed, [uidServants, ...]): an alliance of up to three squads.
		string Ch_feedBattle9(Call c)
		{
			long[][] squads = Squads(c.args[2]);
			return FeedBattle(c, squads, "BattleCostMPx" + Math.Max(1, squads.Length));
		}

		// The battle, turn by turn, as the client's BattleManager replays it: "rst" (the enemy's HP
		// and the team's), then the squads' attacks ("atk": each servant of the squad in front
		// strikes with its ATK) and the enemy's ("dmg": its ATK off the team's HP, the next squad
		// coming to the front) in turn, until one side has no HP left. The enemy's HP stays with
		// the feed's battle record between fights.
		string FeedBattle(Call c, long[][] squads, string costSetting)
		{
			Dictionary<string, object> feed = Record(c, "Feed", c.Long(0));
			if (feed == null || Int(feed, "idFeed") != 3)
				return "FEED_INVALID";
			Dictionary<string, object> data = FeedData(feed);
			Dictionary<string, object> battle = Record(c, "Battle", Int(feed, "uidBattle"));
			if (Int(feed, "iState") == 4 || (battle != null && Int(battle, "iLeftHP") <= 0))
				return "BATTLE_DONE";
			var rows = new List<List<Dictionary<string, object>>>();
			foreach (long[] squad in squads)
			{
				var row = new List<Dictionary<string, object>>();
				foreach (long uidServant in squad)
				{
					Dictionary<string, object> servant = Record(c, "Servant", uidServant);
					if (servant == null)
						return "SERVANT_INVALID";
					row.Add(servant);
				}
				if (row.Count > 0)
					rows.Add(row);
			}
			if (rows.Count == 0)
				return "SERVANT_INVALID";
			Dictionary<string, object> enemy = Row("Enemy", "ID", data["idEnemy"]);
			long cost = (long)Math.Ceiling(Int(enemy, "MPCost") * double.Parse(Data.Setting(costSetting), CultureInfo.InvariantCulture));
			long mp = Points(c, "MP");
			if (mp < cost)
				return "MP_LACK";
			SetUser(c, new Dictionary<string, object> { { "iMP", mp - cost }, { "iMPSync", Now }, { "iLastBattle", Now } });

			long enemyHP = battle != null ? Int(battle, "iLeftHP") : Int(enemy, "HP");
			long damage;
			List<object> turns = Fight(rows, enemy, ref enemyHP, out damage);

			long uidBattle = battle != null ? Int(battle, "uidBattle") : ++_lastUid;
			var attacks = battle != null ? (List<object>)battle["attacks"] : new List<object>();
			attacks.Add(new Dictionary<string, object> { { "uidUser", c.account.uid }, { "iAttackHP", damage } });
			Records(c, "Battle")[uidBattle.ToString()] = battle = new Dictionary<string, object>
			{
				{ "uidBattle", uidBattle }, { "iLeftHP", enemyHP }, { "iExpire", 0 }, { "attacks", attacks }, { "friends", new List<object> { FriendRecord(c.account, 0) } },
			};
			c.Push("evtBattle", uidBattle, battle);

			var rewards = new List<object>();
			bool won = enemyHP <= 0;
			foreach (List<Dictionary<string, object>> row in rows)
				foreach (Dictionary<string, object> servant in row)
					GiveServantExp(c, rewards, "feed", Int(servant, "uidServant"), Math.Max(1, Int(enemy, "Level")));
			var fields = new Dictionary<string, object> { { "uidBattle", uidBattle }, { "iState", won ? 4 : 3 }, { "iAttackHP", Int(data, "iAttackHP") + damage } };
			if (won && Int(data, "idSpot") == UserInt(c, "idSpot") && Convert.ToString(Row("Spot", "ID", Int(data, "idSpot"))["Boss"]) == Convert.ToString(data["idEnemy"]))
				ClearSpot(c, Row("Spot", "ID", Int(data, "idSpot")));
			if (won && Int(data, "iLV") == 0)
			{
				// An enemy without a boss level joins as a card (at its level) and the feed is over.
				AddReward(rewards, "feed", "Servant", NewServant(c, Int(enemy, "ServantID"), Int(enemy, "Level")));
				RemoveRecord(c, "Feed", c.Long(0));
			}
			else
			{
				var sData = (Dictionary<string, object>)Json.Parse(Convert.ToString(feed["sData"]));
				sData["iAttackHP"] = fields["iAttackHP"];
				fields["sData"] = Json.Write(sData);
				SetRecord(c, "Feed", c.Long(0), fields);
			}
			c.Push("evtTurns", turns);
			c.Push("evtRewards", rewards);
			// Battle points come back by this server's clock: the client sets its own by it again.
			c.Push("ntfSyncTime", Now, 0);
			return null;
		}

		// bossFixedLvDown(uidFeed): the boss's level becomes BossChangedLv for
		// BossChangedLvCostCrystal crystals.
		string Ch_bossFixedLvDown(Call c)
		{
			Dictionary<string, object> feed = Record(c, "Feed", c.Long(0));
			if (feed == null || Int(FeedData(feed), "iLV") == 0)
				return "FEED_INVALID";
			long cost = long.Parse(Data.Setting("BossChangedLvCostCrystal"));
			if (UserInt(c, "iCrystal_google") < cost)
				return "CRYSTAL_LACK";
			SetUser(c, new Dictionary<string, object> { { "iCrystal_google", UserInt(c, "iCrystal_google") - cost } });
			var sData = (Dictionary<string, object>)Json.Parse(Convert.ToString(feed["sData"]));
			sData["iLV"] = long.Parse(Data.Setting("BossChangedLv"));
			SetRecord(c, "Feed", c.Long(0), new Dictionary<string, object> { { "sData", Json.Write(sData) } });
			return null;
		}

		// subStoryClear(idSubStory): a side story in service opens once the user holds each servant
		// it names at its top level (the ServantLV sheet for its rarity).
		string Ch_subStoryClear(Call c)
		{
			Dictionary<string, object> story = Row("SubStory", "ID", c.Long(0));
			if (story == null || Int(story, "OnService") == 0)
				return "SUBSTORY_INVALID";
			if (Record(c, "SubStory", c.Long(0)) != null)
				return "SUBSTORY_ALREADY";
			for (int i = 0; i < 5; i++)
			{
				long idServant = Int(story, "ServantID_" + i);
				if (idServant == 0)
					continue;
				bool held = false;
				foreach (object servant in Records(c, "Servant").Values)
				{
					var s = (Dictionary<string, object>)servant;
					if (Int(s, "idServant") == idServant && Int(s, "iLV") >= MaxLevel(idServant))
						held = true;
				}
				if (!held)
					return "SUBSTORY_CONDITION";
			}
			Records(c, "SubStory")[c.Long(0).ToString()] = new Dictionary<string, object> { { "uidUser", c.account.uid }, { "idSubStory", c.Long(0) }, { "uidSubStory", ++_lastUid } };
			c.Push("evtSubStory", c.Long(0), Record(c, "SubStory", c.Long(0)));
			return null;
		}

		// collectClear(idCollect): a collection mission whose conditions are met and whose servants
		// the user holds at their top level gives its reward (ClearRwd_Type, ClearRwd_Value) once.
		string Ch_collectClear(Call c)
		{
			Dictionary<string, object> mission = Row("CollectMission", "ID", c.Long(0));
			if (mission == null)
				return "COLLECT_INVALID";
			if (Record(c, "Collect", c.Long(0)) != null)
				return "COLLECT_ALREADY";
			for (int i = 0; i < 3; i++)
			{
				long idServant = Int(mission, "ServantID_" + i);
				if (idServant == 0)
					continue;
				bool held = false;
				foreach (object servant in Records(c, "Servant").Values)
				{
					var s = (Dictionary<string, object>)servant;
					if (Int(s, "idServant") / 10 * 10 == idServant && Int(s, "iLV") >= MaxLevel(idServant))
						held = true;
				}
				if (!held)
					return "COLLECT_CONDITION";
			}
			var rewards = new List<object>();
			string type = Convert.ToString(mission["ClearRwd_Type"]).Replace("Feed", "");
			string[] value = Convert.ToString(mission["ClearRwd_Value"]).Split(',');
			if (type == "Servant")
				AddReward(rewards, "collectClear", type, NewServant(c, long.Parse(value[0])));
			else
				GiveReward(c, rewards, "collectClear", type, long.Parse(value[0]), value.Length > 1 ? long.Parse(value[1]) : 1);
			Records(c, "Collect")[c.Long(0).ToString()] = new Dictionary<string, object> { { "idCollect", c.Long(0) }, { "uidCollect", ++_lastUid } };
			c.Push("evtCollect", c.Long(0), Record(c, "Collect", c.Long(0)));
			c.Push("evtRewards", rewards);
			return null;
		}

		// servantBookSet(uidServants): the servants met go into the user's servant book (a bit at
		// each one's ServantArousal IDX, sServantBook).
		string Ch_servantBookSet(Call c)
		{
			return SetBook(c, "sServantBook", "ServantArousal", 1);
		}

		// servantMaxLvSet(uidServants): the servants raised to their top level go into the top
		// level book (a bit at each one's ServantType IDX, sServantMaxLv).
		string Ch_servantMaxLvSet(Call c)
		{
			return SetBook(c, "sServantMaxLv", "ServantType", 10);
		}

		string SetBook(Call c, string field, string sheet, long typeOf)
		{
			byte[] book = Convert.FromBase64String(Convert.ToString(c.account.user.ContainsKey(field) ? c.account.user[field] : ""));
			foreach (long uidServant in OneOrMany(c.args[1]))
			{
				Dictionary<string, object> servant = Record(c, "Servant", uidServant);
				if (servant == null)
					return "SERVANT_INVALID";
				Dictionary<string, object> row = Row(sheet, "ID", Int(servant, "idServant") / typeOf * typeOf);
				long idx = Int(row, "IDX");
				if (book.Length <= idx / 8)
					Array.Resize(ref book, (int)(idx / 8) + 1);
				book[idx / 8] |= (byte)(1 << (int)(idx % 8));
			}
			SetUser(c, new Dictionary<string, object> { { field, Convert.ToBase64String(book) } });
			return null;
		}

		// lesson(idLesson, iGrade): one play of the lesson's grade at the user's level in it, for
		// its Cost_AP (LessonContents); the AP spent is the user's experience. After RepeatCount
		// plays the level goes up; past the grade's MaxLevel the grade is complete: its reward
		// (RWD_Complete_Type, RWD_Complete_ID) and the next grade.
		string Ch_lesson(Call c)
		{
			long idLesson = c.Long(0), grade = c.Long(1);
			Dictionary<string, object> sub = LessonSub(idLesson, grade);
			if (sub == null || Row("LessonType", "ID", idLesson) == null)
				return "LESSON_INVALID";
			Dictionary<string, object> lesson = Record(c, "Lesson", idLesson);
			if (lesson == null)
				Records(c, "Lesson")[idLesson.ToString()] = lesson = new Dictionary<string, object>
				{
					{ "uidLesson", ++_lastUid }, { "uidUser", c.account.uid }, { "idLesson", idLesson }, { "iKey", 0 }, { "iGrade", 1 }, { "iLV", 1 }, { "iRepeat", 0 },
				};
			if (grade > Int(lesson, "iGrade"))
				return "LESSON_INVALID";
			long level = grade < Int(lesson, "iGrade") ? Int(sub, "MaxLevel") : Int(lesson, "iLV");
			Dictionary<string, object> contents = null;
			foreach (Dictionary<string, object> row in Data.Sheet("LessonContents"))
				if (Int(row, "LessonType") == idLesson && Int(row, "Grade") == grade && Int(row, "Level") == level)
					contents = row;
			if (contents == null)
				return "LESSON_INVALID";
			long cost = Int(contents, "Cost_AP"), ap = Points(c, "AP");
			if (ap < cost)
				return "AP_LACK";

			var rewards = new List<object>();
			var user = new Dictionary<string, object> { { "iAP", ap - cost }, { "iAPSync", Now } };
			long exp = UserInt(c, "iEXP") + cost, lv = UserInt(c, "iLV");
			foreach (Dictionary<string, object> row in Data.Sheet("PlayerEXP"))
				if (Int(row, "EXP") <= exp && Int(row, "LV") > lv)
					lv = Int(row, "LV");
			user["iEXP"] = exp;
			AddReward(rewards, "lesson", "EXP", cost);
			if (lv > UserInt(c, "iLV"))
			{
				user["iLV"] = lv;
				AddReward(rewards, "lesson", "LV", lv);
			}
			SetUser(c, user);

			if (grade == Int(lesson, "iGrade"))
			{
				lesson["iRepeat"] = Int(lesson, "iRepeat") + 1;
				if (Int(lesson, "iRepeat") >= Int(contents, "RepeatCount"))
				{
					lesson["iRepeat"] = 0;
					lesson["iLV"] = Int(lesson, "iLV") + 1;
					if (Int(lesson, "iLV") > Int(sub, "MaxLevel"))
					{
						lesson["iLV"] = 1;
						lesson["iGrade"] = grade + 1;
						string type = Convert.ToString(sub["RWD_Complete_Type"]);
						string[] value = Convert.ToString(sub["RWD_Complete_ID"]).Split(',');
						if (type == "Servant")
							AddReward(rewards, "lessonComplete", type, NewServant(c, long.Parse(value[0])));
						else if (type.Length > 0)
							GiveReward(c, rewards, "lessonComplete", type, long.Parse(value[0]), value.Length > 1 ? long.Parse(value[1]) : 1);
						AddReward(rewards, "lesson", "LessonGrade", grade + 1);
					}
				}
				c.Push("evtLesson", idLesson, lesson);
			}
			long classmate = Classmate(c, idLesson);
			if (classmate != 0)
				AddReward(rewards, "lesson", "Friend", classmate);
			c.Push("evtRewards", rewards);
			// Action points come back by this server's clock: the client sets its own by it again.
			c.Push("ntfSyncTime", Now, 0);
			return null;
		}

		// A player met in the lesson: the lowest uid of the other players who hold a record of it and
		// are not in the user's friends (nor ask to be); 0 when there is none.
		long Classmate(Call c, long idLesson)
		{
			long classmate = 0;
			Dictionary<string, object> lessons;
			foreach (Account a in _accounts.Values)
				if (a != c.account && (classmate == 0 || a.uid < classmate) && a.records.TryGetValue("Lesson", out lessons)
					&& lessons.ContainsKey(idLesson.ToString()) && FriendOf(c.account, a.uid) == null)
					classmate = a.uid;
			return classmate;
		}

		// The forest's line of servants of a type (1 crystal, 2 gold), front first.
		List<long> FondLine(Call c, long type)
		{
			var line = new List<long>();
			foreach (KeyValuePair<string, object> entry in Records(c, "FondForest"))
				if (Int((Dictionary<string, object>)entry.Value, "iType") == type)
					line.Add(long.Parse(entry.Key));
			line.Sort();
			return line;
		}

		// Takes count of an item, or returns false when the user holds fewer.
		bool TakeItem(Call c, long idItem, long count)
		{
			Dictionary<string, object> item = Record(c, "Item", idItem);
			if (item == null || Int(item, "iCount") < count)
				return false;
			AddItem(c, idItem, -count);
			return true;
		}

		// Pays a price of the forest's sheet ("Crystal", "Gold" or "Item").
		string PayForest(Call c, string type, long value, long count)
		{
			string field = type == "Crystal" ? "iCrystal_google" : type == "Gold" ? "iGold" : null;
			if (field == null)
				return type == "Item" && TakeItem(c, value, count) ? null : "ITEM_LACK";
			if (UserInt(c, field) < count)
				return type.ToUpperInvariant() + "_LACK";
			SetUser(c, new Dictionary<string, object> { { field, UserInt(c, field) - count } });
			return null;
		}

		// fondForestRefresh(iType): a new line of servants, free once Renew_sec has passed since the
		// last free one, else for the Renew price (FondForestPrice). The line: for each FondForest
		// group, its first FondReward servant, with its sFond_min fondness.
		string Ch_fondForestRefresh(Call c)
		{
			long type = c.Long(0);
			Dictionary<string, object> price = Row("FondForestPrice", "TypeID", type);
			if (price == null)
				return "FOND_INVALID";
			string timeField = type == 1 ? "iFondTime_Crystal" : "iFondTime_Gold";
			if (Now - UserInt(c, timeField) >= Int(price, "Renew_sec") * 1000)
				SetUser(c, new Dictionary<string, object> { { timeField, Now } });
			else
			{
				string error = PayForest(c, Convert.ToString(price["Renew_PriceType"]), Int(price, "Renew_PriceValue"), Int(price, "Renew_PriceCount"));
				if (error != null)
					return error;
			}
			foreach (long uid in FondLine(c, type))
				RemoveRecord(c, "FondForest", uid);
			var groups = new List<Dictionary<string, object>>(Data.Sheet("FondForest"));
			groups.Sort((x, y) => Int(x, "ID").CompareTo(Int(y, "ID")));
			foreach (Dictionary<string, object> group in groups)
				foreach (Dictionary<string, object> reward in Data.Sheet("FondReward"))
					if (Int(reward, "NumGroup") == Int(group, "NumGroup"))
					{
						AddRecord(c, "FondForest", "uidFondForest", new Dictionary<string, object>
						{
							{ "uidUser", c.account.uid }, { "idFondReward", Int(reward, "ID") }, { "iCombo", 0 }, { "iFond", Int(reward, "sFond_min") }, { "iType", type },
						});
						break;
					}
			return null;
		}

		// fondForestCheck(level, iType, stackCombo, letterType): a letter (Price_<letterType>) sent
		// to the servant in front, whose fondness grows by the RWD_Fond of the level reached
		// (RWD_FondPrimium with the golden letter); the cupid combo adds up to
		// FondForestMaxCupidCombo. A servant whose fondness reaches Fond_Max joins as a card and
		// leaves the line.
		string Ch_fondForestCheck(Call c)
		{
			long level = c.Long(0), type = c.Long(1), combo = c.Long(2), letter = c.Long(3);
			Dictionary<string, object> price = Row("FondForestPrice", "TypeID", type);
			List<long> line = FondLine(c, type);
			if (price == null || line.Count == 0)
				return "FOND_INVALID";
			string error = PayForest(c, Convert.ToString(price["Price_" + letter + "_Type"]), Int(price, "Price_" + letter + "_Value"), Int(price, "Price_" + letter + "_Count"));
			if (error != null)
				return error;
			Dictionary<string, object> game = null;
			foreach (Dictionary<string, object> row in Data.Sheet("FondForestMiniGame"))
				if (Int(row, "HitNum") <= level && (game == null || Int(row, "HitNum") > Int(game, "HitNum")))
					game = row;
			Dictionary<string, object> front = Record(c, "FondForest", line[0]);
			Dictionary<string, object> reward = Row("FondReward", "ID", Int(front, "idFondReward"));
			long fond = Int(front, "iFond") + (game == null ? 0 : Int(game, letter == 1 ? "RWD_FondPrimium" : "RWD_Fond"));
			long maxCombo = long.Parse(Data.Setting("FondForestMaxCupidCombo"));
			var rewards = new List<object>();
			if (fond >= Int(reward, "Fond_Max"))
			{
				AddReward(rewards, "fondForestCheck", "Servant", NewServant(c, Int(reward, "Servant_ID")));
				RemoveRecord(c, "FondForest", line[0]);
			}
			else
				SetRecord(c, "FondForest", line[0], new Dictionary<string, object> { { "iFond", fond }, { "iCombo", Math.Min(maxCombo, Int(front, "iCombo") + combo) } });
			c.Push("evtRewards", rewards);
			return null;
		}

		// A forest bomb: the servant in front of a line of two or more leaves it (a bomb whose Value
		// is 1 always hits; a weaker one misses).
		string UseBomb(Call c, Dictionary<string, object> item)
		{
			var line = new List<long>();
			foreach (string key in Records(c, "FondForest").Keys)
				line.Add(long.Parse(key));
			line.Sort();
			if (line.Count < 2)
				return "FONDBOMB_COUNT_INVALID";
			if (!TakeItem(c, Int(item, "ID"), 1))
				return "ITEM_LACK";
			if (Convert.ToDouble(item["Value"], CultureInfo.InvariantCulture) >= 1)
				RemoveRecord(c, "FondForest", line[0]);
			return null;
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
