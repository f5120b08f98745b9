// Part of the game server stand-in: the PVP (alter-sidian) commands. Units are the records
// "AlterSidian" (key idServant), classes "AlterSidianClass" (key uid), the deck "AlterSidianDeck"
// (key 0), opponents "AlterSidianEnemy" (key uid), season results "AlterSidianRP" (key season).
// Packs open to their plainest contents: the least amounts and the first candidates, in order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Server
	{
		/// <summary>An account's records of that collection (made on first use), for the tests.</summary>
		public Dictionary<string, object> Records(long uid, string collection)
		{
			lock (_lock)
				return Records(_accounts[uid], collection);
		}

		/// <summary>An account's user record, for the tests.</summary>
		public Dictionary<string, object> UserRecord(long uid)
		{
			lock (_lock)
				return _accounts[uid].user;
		}

		static long PvpSetting(string key)
		{
			Dictionary<string, object> row = Row("PvPSetting", "Key", key);
			return row == null ? 0 : (long)Convert.ToDouble(row["Value"]);
		}

		static long Season { get { return (Today - PvpSetting("PvP_Season_Start")) / 7; } }

		static void Put(Call c, string collection, object key, Dictionary<string, object> record)
		{
			Records(c.account, collection)[key.ToString()] = record;
			c.Push("evt" + collection, key, record);
		}

		static long Flag(Account account, string name)
		{
			object flag;
			return Records(account, "Flag").TryGetValue(name, out flag) ? Num(((IDictionary)flag)["iValue"]) : 0;
		}

		static long ApMax(long level)
		{
			return PvpSetting("PvPServant_Ap_Max_Base") + PvpSetting("PvPServant_Ap_Max_Up") * (level / PvpSetting("PvPServant_Ap_Max_Up_Level"));
		}

		// A unit's AP as the client counts it: full again on a new day.
		static long Ap(Dictionary<string, object> unit)
		{
			return Num(unit["iAPSync"]) < Today ? ApMax(Num(unit["iLV"])) : Num(unit["iAP"]);
		}

		// A new class, free (no unit has it yet), at its first level and skills.
		Dictionary<string, object> NewClass(Call c, long idClass)
		{
			Dictionary<string, object> row = Row("PvPServantClass", "ID", idClass);
			long uid = ++_lastUid;
			var record = new Dictionary<string, object>
			{
				{ "uidAlterSidianClass", uid }, { "uidUser", c.account.uid }, { "idClass", idClass }, { "idServant", 0 }, { "iLV", 1 }, { "iEXP", 0 },
				{ "iEnchantLV", 0 }, { "iEnchantMileage", 0 }, { "idBasicSkill", Num(row["BasicSkillID"]) }, { "idSpecialSkill", Num(row["SpecialSkillID"]) },
			};
			Put(c, "AlterSidianClass", uid, record);
			return record;
		}

		// Adds unit cards: a new unit, or more cards towards the next level of one the user has.
		void AddUnit(Call c, long idServant, long count)
		{
			Dictionary<string, object> unit = Record(c, "AlterSidian", idServant);
			if (unit == null)
				unit = new Dictionary<string, object>
				{
					{ "uidAlterSidian", ++_lastUid }, { "uidUser", c.account.uid }, { "idServant", idServant }, { "iLV", 1 }, { "iCount", 0 },
					{ "iAlter", 0 }, { "iAP", 0 }, { "iAPSync", 0 }, { "uidAlterSidianClass", 0 },
				};
			unit["iCount"] = Num(unit["iCount"]) + count;
			Put(c, "AlterSidian", idServant, unit);
		}

		// The candidates of a pack's filter, from PvPPackSummon, in order; a fixed id stands alone.
		static List<long> Candidates(long fixedID, string filter, string rewardType)
		{
			if (fixedID != 0)
				return new List<long> { fixedID };
			return Data.Sheet("PvPPackSummon").Where(r => (string)r["Filter"] == filter && (string)r["RewardType"] == rewardType).Select(r => Num(r["RewardID"])).ToList();
		}

		// Opens a pack: adds its contents to the account and lists them as rewards of that category.
		void OpenPack(Call c, long idPack, string category, List<object> rewards)
		{
			Dictionary<string, object> pack = Row("PvPPack", "ID", idPack);
			var currencies = new[] { new[] { "DarkCrystalMin", "iDarkCrystal", "DarkCrystal" }, new[] { "DarkEtherMin", "iDarkEther", "DarkEther" }, new[] { "GoldMin", "iGold", "Gold" } };
			foreach (string[] currency in currencies)
			{
				long amount = Num(pack[currency[0]]);
				if (amount <= 0)
					continue;
				SetUser(c, new Dictionary<string, object> { { currency[1], UserInt(c, currency[1]) + amount } });
				rewards.Add(new List<object> { category, currency[2], amount });
			}
			List<long> units = Candidates(Num(pack["ServantID"]), (string)pack["PackFilterServant"], "AlterSidian");
			for (int i = 0; i < Num(pack["ServantQty"]) && units.Count > 0; i++)
			{
				AddUnit(c, units[i % units.Count], 1);
				rewards.Add(new List<object> { category, "AlterSidian", units[i % units.Count], 1 });
			}
			List<long> classes = Candidates(Num(pack["ClassID"]), (string)pack["PackFilterClass"], "AlterSidianClass");
			for (int i = 0; i < Num(pack["ClassQty"]) && classes.Count > 0; i++)
			{
				Dictionary<string, object> made = NewClass(c, classes[i % classes.Count]);
				rewards.Add(new List<object> { category, "AlterSidianClass", classes[i % classes.Count], made["uidAlterSidianClass"] });
			}
		}

		// alterSidianReward(type): the reward of a first visit (type 0), once: the first pack.
		string Ch_alterSidianReward(Call c)
		{
			string flag = "alterSidian_reward_" + c.Long(0);
			if (Flag(c.account, flag) != 0)
				return "ALTERSIDIAN_REWARD_ALREADY";
			Dictionary<string, object> pack = Data.Sheet("PvPPack").OrderBy(r => Num(r["ID"])).FirstOrDefault();
			if (pack == null)
				return "INVALID_PARAM";
			var rewards = new List<object>();
			OpenPack(c, Num(pack["ID"]), flag + "_" + Num(pack["ID"]), rewards);
			c.Push("evtRewards", rewards);
			SetFlag(c, flag, 1);
			return null;
		}

		// alterSidianRPGetSeason()
		string Ch_alterSidianRPGetSeason(Call c)
		{
			c.Push("evtAlterSidianRPGetSeason", Season);
			return null;
		}

		// The opponent record of a bot player (PvPEnemyBotPlayer): its units from PvPEnemyServant.
		Dictionary<string, object> BotEnemy(Call c, Dictionary<string, object> bot)
		{
			var units = new Dictionary<string, object>();
			var deck = new List<object>();
			for (int slot = 1; slot <= 6; slot++)
			{
				long type = Num(bot["EnemyServantType_Slot" + slot]);
				Dictionary<string, object> servant = type == 0 ? null : Row("PvPEnemyServant", "Type", type);
				if (servant == null)
				{
					deck.Add(0);
					continue;
				}
				long id = Num(servant["PvPServantID"]);
				deck.Add(id);
				units[id.ToString()] = new Dictionary<string, object>
				{
					{ "idServant", id }, { "iLV", Num(servant["LV"]) }, { "iCount", 0 }, { "iAlter", 0 }, { "iAP", ApMax(Num(servant["LV"])) }, { "iAPSync", Today }, { "uidAlterSidianClass", 0 },
				};
			}
			var data = new Dictionary<string, object>
			{
				{ "servantID", Num(bot["ServantID"]) }, { "sName", "Bot " + Num(bot["ID"]) }, { "iScore", Num(bot["PvPScore"]) }, { "iWin", 0 }, { "iLose", 0 }, { "iBattleCount", 0 },
				{ "alterSidian", units }, { "alterSidianClass", new Dictionary<string, object>() },
				{ "alterSidianDeck", new Dictionary<string, object> { { "0", new Dictionary<string, object> { { "iKey", 0 }, { "sDeck", Json.Write(deck) }, { "iBP", 0 } } } } },
			};
			return new Dictionary<string, object>
			{
				{ "uidAlterSidianEnemy", ++_lastUid }, { "uidUser", 0 }, { "sData", Json.Write(data) }, { "iDate", Now }, { "sType", "bot" }, { "iBattle", 0 },
			};
		}

		// alterSidianPvPEnemyRefresh(type): free (1) once an interval, for dark crystals (2), a new
		// season (3) or the first time (4). The opponents are the bot players in service, first ones first.
		string Ch_alterSidianPvPEnemyRefresh(Call c)
		{
			long type = c.Long(0);
			long freeAt = Flag(c.account, "alterSidian_refresh_free");
			if (type < 1 || type > 4)
				return "INVALID_PARAM";
			if (type == 1 && freeAt != 0 && Now - freeAt <= PvpSetting("PvPBattleList_Free_Reset_Sec") * 1000)
				return "ALTERSIDIAN_REFRESH_NOT_FREE";
			if (type == 2 && !Pay(c, "iDarkCrystal", PvpSetting("PvPBattleList_Reset_DarkCrystalPrice")))
				return "NOT_ENOUGH_DARKCRYSTAL";
			var enemies = new Dictionary<string, object>();
			foreach (string key in Records(c.account, "AlterSidianEnemy").Keys)
				enemies[key] = null;
			Records(c.account, "AlterSidianEnemy").Clear();
			foreach (Dictionary<string, object> bot in Data.Sheet("PvPEnemyBotPlayer").Where(r => Num(r["OnService"]) != 0).Take((int)PvpSetting("PvPBattleList_Amount")))
			{
				Dictionary<string, object> enemy = BotEnemy(c, bot);
				Records(c.account, "AlterSidianEnemy")[enemy["uidAlterSidianEnemy"].ToString()] = enemy;
				enemies[enemy["uidAlterSidianEnemy"].ToString()] = enemy;
			}
			c.Push("evtAlterSidianEnemys", enemies);
			if (type == 1)
				SetFlag(c, "alterSidian_refresh_free", Now);
			if (type == 4)
				SetFlag(c, "alterSidian_refresh_first", Now);
			return null;
		}

		// alterSidianSetDeck(0, [six unit ids, 0 for an empty place]): the user's own units, each once.
		string Ch_alterSidianSetDeck(Call c)
		{
			var ids = ((IList)c.args[2]).Cast<object>().Select(Num).ToList();
			if (ids.Count != 6 || ids.Any(id => id != 0 && Record(c, "AlterSidian", id) == null) || ids.Where(id => id != 0).Distinct().Count() != ids.Count(id => id != 0))
				return "INVALID_PARAM";
			Dictionary<string, object> deck = Record(c, "AlterSidianDeck", c.Long(0));
			Put(c, "AlterSidianDeck", c.Long(0), new Dictionary<string, object>
			{
				{ "uidAlterSidianDeck", deck == null ? ++_lastUid : deck["uidAlterSidianDeck"] }, { "iKey", c.Long(0) }, { "sDeck", Json.Write(ids) }, { "iBP", ids.Where(id => id != 0).Sum(id => Bp(c, Record(c, "AlterSidian", id))) },
			});
			return null;
		}

		// A unit's battle power as the client counts it (PVPActor.BP): its stats, its level's and its class's.
		static long Bp(Call c, Dictionary<string, object> unit)
		{
			Dictionary<string, object> info = Row("PvPServantInfo", "ServantID", unit["idServant"]);
			Dictionary<string, object> owned = Num(unit["uidAlterSidianClass"]) == 0 ? null : Record(c, "AlterSidianClass", unit["uidAlterSidianClass"]);
			Dictionary<string, object> cls = Row("PvPServantClass", "ID", owned == null ? PvpSetting("PvPServantClass_Basic") : owned["idClass"]);
			long lv = Num(unit["iLV"]), classLv = owned == null ? 0 : Num(owned["iLV"]);
			var stats = new Dictionary<string, double>();
			double bp = 0;
			foreach (string stat in new[] { "Atk_Spd", "Luk", "Hit_Rate", "Dg_Rate", "Ph_Atk", "Mg_Atk", "Ph_Def", "Mg_Def", "HP" })
			{
				stats[stat] = Convert.ToDouble(Row("PvPServantStat", "ID", info["CharStatBaseID"])[stat]) + Convert.ToDouble(Row("PvPServantStat", "ID", info["CharStatUpID"])[stat]) * lv
					+ Convert.ToDouble(Row("PvPServantStat", "ID", cls["ClassStatBaseID"])[stat]) + Convert.ToDouble(Row("PvPServantStat", "ID", cls["ClassStatUpID"])[stat]) * classLv;
				bp += (long)(Convert.ToDouble(Row("PvPSetting", "Key", "BP_Rate_" + stat)["Value"]) * stats[stat]);
			}
			Dictionary<string, object> special = owned == null ? null : Row("PvPServantSkill", "ID", owned["idSpecialSkill"]);
			if (special != null)
				bp += (long)(Convert.ToDouble(Row("PvPSetting", "Key", "BP_Rate_SpecialSkill_Atk")["Value"]) * (Num(special["Ph_Skill_Atk"]) + (long)(stats["Ph_Atk"] * Convert.ToDouble(special["Ph_Atk_Coeff"]))
					+ Num(special["Mg_Skill_Atk"]) + (long)(stats["Mg_Atk"] * Convert.ToDouble(special["Mg_Atk_Coeff"]))));
			return (long)bp;
		}

		// alterSidianAP(idServant): a full AP for dark crystals (PvPServant_Ap_Cost a point).
		string Ch_alterSidianAP(Call c)
		{
			Dictionary<string, object> unit = Record(c, "AlterSidian", c.Long(0));
			if (unit == null)
				return "INVALID_PARAM";
			long max = ApMax(Num(unit["iLV"]));
			if (!Pay(c, "iDarkCrystal", PvpSetting("PvPServant_Ap_Cost") * max))
				return "NOT_ENOUGH_DARKCRYSTAL";
			unit["iAP"] = max;
			unit["iAPSync"] = Today;
			Put(c, "AlterSidian", c.Long(0), unit);
			return null;
		}

		// alterSidianBattleStart(uidEnemy): an opponent not yet fought, a deck whose units each have
		// AP; each spends one, and the opponent is marked fought.
		string Ch_alterSidianBattleStart(Call c)
		{
			Dictionary<string, object> enemy = Record(c, "AlterSidianEnemy", c.Long(0));
			Dictionary<string, object> deck = Record(c, "AlterSidianDeck", 0);
			if (enemy == null || Num(enemy["iBattle"]) != 0)
				return "ALTERSIDIAN_ENEMY_INVALID";
			var units = deck == null ? new List<Dictionary<string, object>>() : ((IList)Json.Parse((string)deck["sDeck"])).Cast<object>().Where(id => Num(id) != 0).Select(id => Record(c, "AlterSidian", id)).ToList();
			if (units.Count == 0)
				return "ALTERSIDIAN_DECK_EMPTY";
			if (units.Any(u => Ap(u) <= 0))
				return "ALTERSIDIAN_AP_NOT_ENOUGH";
			foreach (Dictionary<string, object> unit in units)
			{
				unit["iAP"] = Ap(unit) - 1;
				unit["iAPSync"] = Today;
				Put(c, "AlterSidian", unit["idServant"], unit);
			}
			enemy["iBattle"] = 1;
			Put(c, "AlterSidianEnemy", c.Long(0), enemy);
			return null;
		}

		// The account's result record of a season (made at the basic score on first use).
		Dictionary<string, object> SeasonResult(Call c, long season)
		{
			return Record(c, "AlterSidianRP", season) ?? new Dictionary<string, object>
			{
				{ "uidAlterSidianRP", ++_lastUid }, { "uidUser", c.account.uid }, { "iDate", season }, { "iScore", PvpSetting("PvP_Score_Basic") },
				{ "iWin", 0 }, { "iLose", 0 }, { "iBattleCount", 0 }, { "iReward", 0 },
			};
		}

		// Opens the packs of a reward row ("id" or "id,id") as "alterSidianPackUse_<id>" rewards.
		void OpenPacks(Call c, string packs, List<object> rewards)
		{
			foreach (string id in packs.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
				OpenPack(c, long.Parse(id), "alterSidianPackUse_" + id.Trim(), rewards);
		}

		// alterSidianBattle(uidEnemy, result 1 won / 0 lost / 2 gave up, log): the season's score
		// moves by the Elo rule the data sets (PvPRank_Elo_K); a win, up to the daily count, opens
		// the opponent type's win packs (PvPWinRwd: 1 bots, 2 users).
		string Ch_alterSidianBattle(Call c)
		{
			Dictionary<string, object> enemy = Record(c, "AlterSidianEnemy", c.Long(0));
			if (enemy == null || Num(enemy["iBattle"]) != 1)
				return "ALTERSIDIAN_ENEMY_INVALID";
			bool won = c.Long(1) == 1;
			Dictionary<string, object> result = SeasonResult(c, Season);
			long score = Num(result["iScore"]);
			long enemyScore = Num(((IDictionary)Json.Parse((string)enemy["sData"]))["iScore"]);
			double expected = 1 / (1 + Math.Pow(10, (enemyScore - score) / 400.0));
			long delta = (long)Math.Round(PvpSetting("PvPRank_Elo_K") * ((won ? 1 : 0) - expected));
			result["iScore"] = Math.Max(0, score + delta);
			result["iBattleCount"] = Num(result["iBattleCount"]) + 1;
			result[won ? "iWin" : "iLose"] = Num(result[won ? "iWin" : "iLose"]) + 1;
			var rewards = new List<object> { new List<object> { "alterSidianBattle", "AlterSidianScore", delta } };
			long count = Flag(c.account, "alterSidian_battle_date") == Today ? Flag(c.account, "alterSidian_battle_max") : 0;
			Dictionary<string, object> win = Row("PvPWinRwd", "EnemyType", (string)enemy["sType"] == "bot" ? 1 : 2);
			if (won && win != null && count < PvpSetting("PvPWinRwd_DailyMax"))
			{
				OpenPacks(c, Convert.ToString(win["PackID"]), rewards);
				SetFlag(c, "alterSidian_battle_date", Today);
				SetFlag(c, "alterSidian_battle_max", count + 1);
			}
			enemy["iBattle"] = 2;
			Put(c, "AlterSidianEnemy", c.Long(0), enemy);
			Put(c, "AlterSidianRP", Season, result);
			c.Push("evtRewards", rewards);
			return null;
		}

		// The results of a season, best score first, as the rank list entries.
		List<KeyValuePair<Account, Dictionary<string, object>>> Ranking(long season)
		{
			return _accounts.Values.Select(a => new KeyValuePair<Account, Dictionary<string, object>>(a, (Dictionary<string, object>)(Records(a, "AlterSidianRP").TryGetValue(season.ToString(), out object r) ? r : null)))
				.Where(e => e.Value != null).OrderByDescending(e => Num(e.Value["iScore"])).ThenBy(e => e.Key.uid).ToList();
		}

		// A ranked user as the rank list shows one: the leader (or the first servant), the name and
		// the deck's units.
		static Dictionary<string, object> RankedUser(Account a)
		{
			object leader, servant;
			if (!Records(a, "Servant").TryGetValue(Convert.ToString(a.user.TryGetValue("uidLeader", out leader) ? leader : 0), out servant))
				servant = Records(a, "Servant").Values.FirstOrDefault();
			return new Dictionary<string, object>
			{
				{ "uidUser", a.uid }, { "servantID", servant == null ? 0 : Num(((IDictionary)servant)["idServant"]) }, { "sName", a.user["sName"] },
				{ "alterSidian", Records(a, "AlterSidian") }, { "alterSidianClass", Records(a, "AlterSidianClass") }, { "alterSidianDeck", Records(a, "AlterSidianDeck") },
			};
		}

		// alterSidianRPRank(start, count): a page of this season's ranking; start -1 asks for the
		// user's own place (ALTERSIDIANRP_RANK_EMPTY before a first battle). A new season with no
		// results yet lists the season before.
		string Ch_alterSidianRPRank(Call c)
		{
			long season = Season;
			List<KeyValuePair<Account, Dictionary<string, object>>> ranking = Ranking(season);
			if (ranking.Count == 0 && c.Long(0) != -1)
				ranking = Ranking(--season);
			int start = (int)c.Long(0), count = (int)c.Long(1);
			if (start == -1)
			{
				start = ranking.FindIndex(e => e.Key == c.account);
				if (start == -1)
					return "ALTERSIDIANRP_RANK_EMPTY";
			}
			var ranks = new List<object>();
			var users = new List<object>();
			foreach (KeyValuePair<Account, Dictionary<string, object>> e in ranking.Skip(start).Take(count))
			{
				ranks.Add(new Dictionary<string, object>
				{
					{ "rank", ranking.IndexOf(e) + 1 }, { "score", e.Value["iScore"] }, { "user", e.Key.uid }, { "win", e.Value["iWin"] }, { "lose", e.Value["iLose"] }, { "battleCount", e.Value["iBattleCount"] },
				});
				users.Add(RankedUser(e.Key));
			}
			c.Push("evtAlterSidianRPRank", new Dictionary<string, object> { { "first", start }, { "season", season }, { "more", start + count < ranking.Count }, { "ranks", ranks }, { "users", users } });
			return null;
		}

		// alterSidianRPReward(): the reward of the user's place in the season before, once, after
		// the battles the data asks for (PvPRankReward_ReqBattleNum).
		string Ch_alterSidianRPReward(Call c)
		{
			long season = Season - 1;
			Dictionary<string, object> result = Record(c, "AlterSidianRP", season);
			if (result == null || Num(result["iReward"]) != 0 || Num(result["iBattleCount"]) < PvpSetting("PvPRankReward_ReqBattleNum"))
				return "ALTERSIDIANRP_REWARD_NONE";
			int rank = Ranking(season).FindIndex(e => e.Key == c.account) + 1;
			Dictionary<string, object> row = Data.Sheet("PvPRankRwd").FirstOrDefault(r => Num(r["RankRangeHigh"]) <= rank && rank <= Num(r["RankRangeLow"]));
			if (row == null)
				return "ALTERSIDIANRP_REWARD_NONE";
			var rewards = new List<object>();
			OpenPacks(c, Convert.ToString(row["PackID"]), rewards);
			result["iReward"] = 1;
			Put(c, "AlterSidianRP", season, result);
			c.Push("evtRewards", rewards);
			return null;
		}

		// alterSidianLVUP(idServant): the next level, for the cards and the dark ether its row asks.
		string Ch_alterSidianLVUP(Call c)
		{
			Dictionary<string, object> unit = Record(c, "AlterSidian", c.Long(0));
			Dictionary<string, object> level = unit == null ? null : Row("PvPServantLV", "LV", unit["iLV"]);
			if (level == null || Num(level["ReqCardCount"]) < 0)
				return "ALTERSIDIAN_MAX_LEVEL";
			if (Num(unit["iCount"]) < Num(level["ReqCardCount"]))
				return "ALTERSIDIAN_CARD_NOT_ENOUGH";
			if (!Pay(c, "iDarkEther", Num(level["PriceDarkEther"])))
				return "NOT_ENOUGH_DARKETHER";
			unit["iCount"] = Num(unit["iCount"]) - Num(level["ReqCardCount"]);
			unit["iLV"] = Num(unit["iLV"]) + 1;
			Put(c, "AlterSidian", c.Long(0), unit);
			return null;
		}

		static Dictionary<string, object> ClassLevel(Dictionary<string, object> owned)
		{
			long rarity = Num(Row("PvPServantClass", "ID", owned["idClass"])["Rarity"]);
			return Data.Sheet("PvPServantClassLV").FirstOrDefault(r => Num(r["Rarity"]) == rarity && Num(r["LV"]) == Num(owned["iLV"]));
		}

		// alterSidianClassUP(uidClass, "LV"): the class's next level, for the rest of the dark ether
		// its row asks, once its enchant level is reached.
		string Ch_alterSidianClassUP(Call c)
		{
			Dictionary<string, object> owned = Record(c, "AlterSidianClass", c.Long(0));
			Dictionary<string, object> level = owned == null ? null : ClassLevel(owned);
			if (level == null || Num(level["PriceDarkEther"]) < 0)
				return "ALTERSIDIAN_CLASS_MAX_LEVEL";
			if (Num(owned["iEnchantLV"]) < Num(level["ReqClassEnchantLV"]))
				return "ALTERSIDIAN_CLASS_ENCHANT_NOT_ENOUGH";
			if (!Pay(c, "iDarkEther", Math.Max(0, Num(level["PriceDarkEther"]) - Num(owned["iEXP"]))))
				return "NOT_ENOUGH_DARKETHER";
			owned["iLV"] = Num(owned["iLV"]) + 1;
			owned["iEXP"] = 0;
			Put(c, "AlterSidianClass", c.Long(0), owned);
			return null;
		}

		// alterSidianSetClass(idServant, uidClass): the unit takes the class; the class it had is
		// free again. Changing from a class of its own costs dark crystals; from the basic one, nothing.
		string Ch_alterSidianSetClass(Call c)
		{
			Dictionary<string, object> unit = Record(c, "AlterSidian", c.Long(0));
			Dictionary<string, object> owned = Record(c, "AlterSidianClass", c.Long(1));
			if (unit == null || owned == null || Num(owned["idServant"]) != 0)
				return "INVALID_PARAM";
			Dictionary<string, object> old = Num(unit["uidAlterSidianClass"]) == 0 ? null : Record(c, "AlterSidianClass", unit["uidAlterSidianClass"]);
			if (old != null && !Pay(c, "iDarkCrystal", PvpSetting("PvPServantClass_Change_DarkCrystal")))
				return "NOT_ENOUGH_DARKCRYSTAL";
			if (old != null)
			{
				old["idServant"] = 0;
				Put(c, "AlterSidianClass", old["uidAlterSidianClass"], old);
			}
			owned["idServant"] = c.Long(0);
			Put(c, "AlterSidianClass", c.Long(1), owned);
			unit["uidAlterSidianClass"] = c.Long(1);
			Put(c, "AlterSidian", c.Long(0), unit);
			return null;
		}

		// alterSidianEnchant(uidClass, [uidClass...]): free classes of the same group are spent for
		// gold (PriceGold each); the chance they add (SuccessProb each) or a full mileage raises the
		// enchant level, else the mileage grows.
		string Ch_alterSidianEnchant(Call c)
		{
			Dictionary<string, object> owned = Record(c, "AlterSidianClass", c.Long(0));
			var materials = ((IList)c.args[2]).Cast<object>().Select(uid => Record(c, "AlterSidianClass", uid)).ToList();
			if (owned == null || materials.Count == 0 || materials.Any(m => m == null || m == owned || Num(m["idServant"]) != 0
				|| Num(Row("PvPServantClass", "ID", m["idClass"])["Group"]) != Num(Row("PvPServantClass", "ID", owned["idClass"])["Group"])))
				return "INVALID_PARAM";
			long rarity = Num(Row("PvPServantClass", "ID", owned["idClass"])["Rarity"]);
			Dictionary<string, object> level = Data.Sheet("PvPServantClassEnchantLV").FirstOrDefault(r => Num(r["Rarity"]) == rarity && Num(r["LV"]) == Num(owned["iEnchantLV"]));
			if (level == null)
				return "ALTERSIDIAN_ENCHANT_MAX";
			if (!Pay(c, "iGold", Num(level["PriceGold"]) * materials.Count))
				return "NOT_ENOUGH_GOLD";
			foreach (Dictionary<string, object> m in materials)
			{
				Records(c.account, "AlterSidianClass").Remove(m["uidAlterSidianClass"].ToString());
				c.Push("evtAlterSidianClass", m["uidAlterSidianClass"], null);
			}
			long mileage = Num(owned["iEnchantMileage"]) + materials.Count;
			if (Convert.ToDouble(level["SuccessProb"]) * materials.Count >= 1 || mileage >= Num(level["MileageMax"]))
			{
				owned["iEnchantLV"] = Num(owned["iEnchantLV"]) + 1;
				owned["iEnchantMileage"] = 0;
			}
			else
				owned["iEnchantMileage"] = mileage;
			Put(c, "AlterSidianClass", c.Long(0), owned);
			return null;
		}

		// alterSidianClassSkillLVUP(uidClass, "special"): the special skill's next level, for gold.
		string Ch_alterSidianClassSkillLVUP(Call c)
		{
			Dictionary<string, object> owned = Record(c, "AlterSidianClass", c.Long(0));
			Dictionary<string, object> skill = owned == null ? null : Row("PvPServantSkill", "ID", owned["idSpecialSkill"]);
			if (skill == null || Num(skill["NextLevelID"]) == 0)
				return "ALTERSIDIAN_SKILL_MAX_LEVEL";
			if (Num(owned["iLV"]) < Num(skill["ReqClassLV"]))
				return "ALTERSIDIAN_CLASS_LV_NOT_ENOUGH";
			if (!Pay(c, "iGold", Num(skill["NextLevelUpGoldCost"])))
				return "NOT_ENOUGH_GOLD";
			owned["idSpecialSkill"] = Num(skill["NextLevelID"]);
			Put(c, "AlterSidianClass", c.Long(0), owned);
			return null;
		}

		// alterSidianClassSlotUP(): more class slots (PvPServantClass_Add_Unit) for dark crystals, up to the most.
		string Ch_alterSidianClassSlotUP(Call c)
		{
			long slots = UserInt(c, "iAlterSidianClassSlot");
			if (PvpSetting("PvPServantClass_Max") + slots >= PvpSetting("PvPServantClass_AddMax"))
				return "ALTERSIDIAN_CLASS_SLOT_MAX";
			if (!Pay(c, "iDarkCrystal", PvpSetting("PvPServantClass_Add_DarkCrystal")))
				return "NOT_ENOUGH_DARKCRYSTAL";
			SetUser(c, new Dictionary<string, object> { { "iAlterSidianClassSlot", slots + PvpSetting("PvPServantClass_Add_Unit") } });
			return null;
		}

		// alterSidianPackShop(idShop[, uidServant]): a shop row bought at its price. Packs (type 1)
		// and class packs (3) open PackQty times; a unit summon (2) makes the row's unit an alter
		// sidian, from a servant of the user's at its full level.
		string Ch_alterSidianPackShop(Call c)
		{
			Dictionary<string, object> shop = Row("PvPPackShop", "ID", c.Long(0));
			if (shop == null)
				return "INVALID_PARAM";
			long type = Num(shop["Type"]);
			if (type == 3 && Records(c.account, "AlterSidianClass").Count + Num(shop["PackQty"]) > PvpSetting("PvPServantClass_Max") + UserInt(c, "iAlterSidianClassSlot"))
				return "ALTERSIDIAN_CLASS_FULL";
			Dictionary<string, object> unit = Record(c, "AlterSidian", shop["ServantID"]);
			if (type == 2 && (c.args.Count < 3 || (unit != null && Num(unit["iAlter"]) != 0) || !Records(c.account, "Servant").ContainsKey(c.String(1))))
				return "ALTERSIDIAN_SUMMON_INVALID";
			string price = PriceField((string)shop["PriceType"]);
			if (price == null || !Pay(c, price, Num(shop["PriceValue"])))
				return "NOT_ENOUGH_" + ((string)shop["PriceType"]).ToUpperInvariant();
			var rewards = new List<object>();
			if (type == 2)
			{
				AddUnit(c, Num(shop["ServantID"]), 0);
				unit = Record(c, "AlterSidian", shop["ServantID"]);
				unit["iAlter"] = 1;
				Put(c, "AlterSidian", unit["idServant"], unit);
				rewards.Add(new List<object> { "alterSidianPackShop_" + c.Long(0), "AlterSidian", unit["idServant"], 0 });
			}
			else
				for (int i = 0; i < Num(shop["PackQty"]); i++)
					OpenPack(c, Num(shop["PackID"]), "alterSidianPackShop_" + Num(shop["PackID"]), rewards);
			c.Push("evtRewards", rewards);
			return null;
		}

		// alterSidianPurchase(units): dark crystals (DarkCrystal_Purchase_Unit a unit) for crystals
		// (DarkCrystal_Purchase_Unit_Price a unit), up to the day's most (the flags
		// alterSidian_purchase_date and _max keep the day and what it bought).
		string Ch_alterSidianPurchase(Call c)
		{
			long units = c.Long(0);
			long bought = Flag(c.account, "alterSidian_purchase_date") == Today ? Flag(c.account, "alterSidian_purchase_max") : 0;
			long darkCrystal = units * PvpSetting("DarkCrystal_Purchase_Unit");
			if (units <= 0 || bought + darkCrystal > PvpSetting("DarkCrystal_Purchase_DailyMax"))
				return "ALTERSIDIAN_PURCHASE_MAX";
			if (!Pay(c, "iCrystal_google", units * PvpSetting("DarkCrystal_Purchase_Unit_Price")))
				return "NOT_ENOUGH_CRYSTAL";
			SetUser(c, new Dictionary<string, object> { { "iDarkCrystal", UserInt(c, "iDarkCrystal") + darkCrystal } });
			SetFlag(c, "alterSidian_purchase_date", Today);
			SetFlag(c, "alterSidian_purchase_max", bought + darkCrystal);
			return null;
		}
	}
}
