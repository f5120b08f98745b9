// Part of the game server stand-in: the commands of the servant and item screens (dorm, team,
// fusion, skill, sale, change, altar, atelier, items, ether). Each applies what the request plainly
// asks and pushes the changed records; where the client waits for a rule's result (a fusion, a
// summon's draw) it answers the plainest valid one, built from the request, the records and the
// data sheets.
using System;
using System.Collections;
using System.Collections.Generic;

namespace GameServer
{
	public partial class Server
	{
		// For the job tests: grants to an account what a reward would give (a servant, items, a
		// user value); the caller hands the client the same record as the push of it.
		public long GrantServant(long uid, Dictionary<string, object> record)
		{
			lock (_lock)
			{
				long key = ++_lastUid;
				record["uidServant"] = key;
				_accounts[uid].records["Servant"][key.ToString()] = record;
				return key;
			}
		}

		public Dictionary<string, object> GrantItem(long uid, int idItem, long count)
		{
			lock (_lock)
			{
				var c = new Call(new List<object>()) { account = _accounts[uid] };
				AddItem(c, idItem, count);
				return Record(c, "Item", idItem);
			}
		}

		public void GrantUser(long uid, string field, object value)
		{
			lock (_lock)
				_accounts[uid].user[field] = value;
		}

		// For the job tests: the user record (collection null) or a collection of an account.
		public IDictionary Read(long uid, string collection)
		{
			lock (_lock)
				return collection == null ? (IDictionary)_accounts[uid].user : _accounts[uid].records[collection];
		}

		// leaderSet(uidServant, iLeaderType): the leader and which of its type's images leads.
		string Ch_leaderSet(Call c)
		{
			if (Servant(c, c.Long(0)) == null)
				return "SERVANT_NOT_FOUND";
			SetUser(c, new Dictionary<string, object> { { "uidLeader", c.Long(0) }, { "iLeaderType", c.Long(1) } });
			return null;
		}

		// A servant record of the account, or null.
		static Dictionary<string, object> Servant(Call c, long uid)
		{
			object record;
			return c.account.records["Servant"].TryGetValue(uid.ToString(), out record) ? (Dictionary<string, object>)record : null;
		}

		static void RemoveServant(Call c, long uid)
		{
			c.account.records["Servant"].Remove(uid.ToString());
			c.Push("evtServant", uid, null);
		}

		// The ServantType row of a servant id (its type's id drops the variation digit).
		static Dictionary<string, object> ServantType(object idServant)
		{
			long typeID = Convert.ToInt64(idServant) / 10 * 10;
			return Data.Sheet("ServantType").Find(row => Convert.ToInt64(row["ID"]) == typeID);
		}

		// fusion(uidTarget, uidMaterials): the materials join the target, which gains their fusion
		// counts up to its rarity's last (ServantLV ReqCard); the materials are gone.
		string Ch_fusion(Call c)
		{
			Dictionary<string, object> target = Servant(c, c.Long(0));
			long[] materials = OneOrMany(c.args[2]);
			if (target == null || materials.Length == 0)
				return "INVALID_PARAM";
			long fusion = Convert.ToInt64(target["iFusion"]);
			foreach (long uid in materials)
			{
				Dictionary<string, object> material = Servant(c, uid);
				if (material == null || uid == c.Long(0))
					return "SERVANT_NOT_FOUND";
				if (UserInt(c, "uidLeader") == uid)
					return "SERVANT_LEADER";
				fusion += Convert.ToInt64(material["iFusion"]);
			}
			long rarity = Convert.ToInt64(ServantType(target["idServant"])["Card_Rarity"]);
			long max = 0;
			foreach (Dictionary<string, object> row in Data.Sheet("ServantLV"))
				if (Convert.ToInt64(row["Rarity"]) == rarity)
					max = Math.Max(max, Convert.ToInt64(row["ReqCard"]));
			fusion = Math.Min(fusion, max);
			long added = fusion - Convert.ToInt64(target["iFusion"]);
			foreach (long uid in materials)
				RemoveServant(c, uid);
			target["iFusion"] = fusion;
			c.Push("evtServant", c.Long(0), target);
			c.Push("evtRewards", new List<object> { new List<object> { "fusion", "ServantFusion", c.Long(0), added } });
			return null;
		}

		// skillUp(uidServant, bTutorial): one skill level more for the SkillUpCost row of the
		// servant's attribute, skill and grade (-1 for any), paid with its item and gold.
		string Ch_skillUp(Call c)
		{
			Dictionary<string, object> servant = Servant(c, c.Long(0));
			if (servant == null)
				return "SERVANT_NOT_FOUND";
			Dictionary<string, object> type = ServantType(servant["idServant"]);
			long grade = Convert.ToInt64(servant["iSkillLV"]);
			Dictionary<string, object> cost = null;
			foreach (long attribute in new[] { Convert.ToInt64(type["Attribute"]), -1L })
				foreach (long skill in new[] { Convert.ToInt64(type["Skill"]), -1L })
					cost = cost ?? Data.Sheet("SkillUpCost").Find(row => Convert.ToInt64(row["Attribute"]) == attribute
						&& Convert.ToInt64(row["SkillID"]) == skill && Convert.ToInt64(row["SkillGrade"]) == grade);
			if (cost == null)
				return "SKILL_LEVEL_MAX";
			long idItem = Convert.ToInt64(cost["Cost_Item"]), gold = Convert.ToInt64(cost["Cost_Gold"]);
			if (ItemCount(c, idItem) < 1)
				return "ITEM_NOT_ENOUGH";
			if (UserInt(c, "iGold") < gold)
				return "GOLD_NOT_ENOUGH";
			AddItem(c, idItem, -1);
			SetUser(c, new Dictionary<string, object> { { "iGold", UserInt(c, "iGold") - gold } });
			servant["iSkillLV"] = grade + 1;
			c.Push("evtServant", c.Long(0), servant);
			return null;
		}

		// servantDisposal(uidServants): the servants go for their type's SellPrice in gold and its
		// SellRewardItem ("id,count"), each times the servant's fusion count.
		string Ch_servantDisposal(Call c)
		{
			long[] uids = OneOrMany(c.args[1]);
			foreach (long uid in uids)
				if (Servant(c, uid) == null)
					return "SERVANT_NOT_FOUND";
				else if (UserInt(c, "uidLeader") == uid)
					return "SERVANT_LEADER";
			long gold = 0;
			var items = new Dictionary<long, long>();
			foreach (long uid in uids)
			{
				Dictionary<string, object> servant = Servant(c, uid);
				Dictionary<string, object> type = ServantType(servant["idServant"]);
				long fusion = Convert.ToInt64(servant["iFusion"]);
				gold += Convert.ToInt64(type["SellPrice"]) * fusion;
				string[] item = Convert.ToString(type["SellRewardItem"]).Split(',');
				if (item.Length == 2)
					items[long.Parse(item[0])] = items.GetValueOrDefault(long.Parse(item[0])) + long.Parse(item[1]) * fusion;
				RemoveServant(c, uid);
			}
			var rewards = new List<object> { new List<object> { "servantDisposal", "Gold", gold } };
			SetUser(c, new Dictionary<string, object> { { "iGold", UserInt(c, "iGold") + gold } });
			foreach (KeyValuePair<long, long> item in items)
			{
				AddItem(c, item.Key, item.Value);
				rewards.Add(new List<object> { "servantDisposal", "Item", item.Key, item.Value });
			}
			c.Push("evtRewards", rewards);
			return null;
		}

		// servantChange(idServantChange, uidServant): the ServantChange row's material servant and
		// price (and material item) go for the servant its reward names.
		string Ch_servantChange(Call c)
		{
			Dictionary<string, object> change = Row("ServantChange", "ID", c.Long(0));
			Dictionary<string, object> servant = Servant(c, c.Long(1));
			if (change == null || servant == null)
				return "INVALID_PARAM";
			long idItem = Convert.ToInt64(change["MaterialItem_Id"]), items = Convert.ToInt64(change["MaterialItem_Value"]);
			if (idItem != 0 && ItemCount(c, idItem) < items)
				return "ITEM_NOT_ENOUGH";
			if (!Pay(c, PriceField(Convert.ToString(change["Price_Type"])), Convert.ToInt64(change["Price_Value"])))
				return "PRICE_NOT_ENOUGH";
			if (idItem != 0)
				AddItem(c, idItem, -items);
			RemoveServant(c, c.Long(1));
			object uid = NewServant(c, long.Parse(Convert.ToString(change["RWD_Value"])));
			c.Push("evtRewards", new List<object> { new List<object> { "servantChange", "Servant", uid } });
			return null;
		}

		static long SettingLong(string key)
		{
			return (long)Convert.ToDouble(Data.Setting(key), System.Globalization.CultureInfo.InvariantCulture);
		}

		// altarDevote(uidServants): the servants go into the altar's energy, each its type's
		// BaseTSEnergy times its fusion count plus its experience times AddTSEnergyCoeff, up to
		// the last level (AltarFull3).
		string Ch_altarDevote(Call c)
		{
			long[] uids = OneOrMany(c.args[1]);
			double energy = UserInt(c, "iAltarEnergy");
			foreach (long uid in uids)
			{
				Dictionary<string, object> servant = Servant(c, uid);
				if (servant == null)
					return "SERVANT_NOT_FOUND";
				if (UserInt(c, "uidLeader") == uid)
					return "SERVANT_LEADER";
				energy += Convert.ToInt64(ServantType(servant["idServant"])["BaseTSEnergy"]) * Convert.ToInt64(servant["iFusion"])
					+ Convert.ToInt64(servant["iEXP"]) * Convert.ToDouble(Data.Setting("AddTSEnergyCoeff"), System.Globalization.CultureInfo.InvariantCulture);
			}
			foreach (long uid in uids)
				RemoveServant(c, uid);
			SetUser(c, new Dictionary<string, object> { { "iAltarEnergy", Math.Min((long)energy, SettingLong("AltarFull3")) } });
			return null;
		}

		// A summon stone spends the altar energy of its level (Value: AltarFull1..3) and draws the
		// first servant type of its AltarRarity (and Attribute, when it names one).
		string UseSummonStone(Call c, Dictionary<string, object> item)
		{
			long cost = SettingLong("AltarFull" + Convert.ToInt64(item["Value"]));
			if (UserInt(c, "iAltarEnergy") < cost)
				return "ALTAR_ENERGY_NOT_ENOUGH";
			long rarity = Convert.ToInt64(item["AltarRarity"]), attribute = Convert.ToInt64(item["Attribute"]);
			Dictionary<string, object> type = Data.Sheet("ServantType").Find(row => Convert.ToInt64(row["Type"]) == 1
				&& Convert.ToInt64(row["Card_Rarity"]) == rarity && (attribute == 0 || Convert.ToInt64(row["Attribute"]) == attribute));
			if (type == null)
				return "INVALID_PARAM";
			AddItem(c, Int(item, "ID"), -1);
			SetUser(c, new Dictionary<string, object> { { "iAltarEnergy", UserInt(c, "iAltarEnergy") - cost } });
			object uid = NewServant(c, Convert.ToInt64(type["ID"]));
			c.Push("evtRewards", new List<object> { new List<object> { "itemUse", "Servant", uid } });
			return null;
		}

		// A servant slot item adds its Value to the user's servant slots, up to ServantAddMax
		// servants in all.
		string UseServantSlot(Call c, Dictionary<string, object> item)
		{
			long slots = UserInt(c, "iServantSlot") + (long)Convert.ToDouble(item["Value"], System.Globalization.CultureInfo.InvariantCulture);
			if (SettingLong("ServantMax") + slots > SettingLong("ServantAddMax"))
				return "SERVANTSLOT_INVALID";
			AddItem(c, Convert.ToInt64(item["ID"]), -1);
			SetUser(c, new Dictionary<string, object> { { "iServantSlot", slots } });
			return null;
		}

		// An explore slot item: one more servant may go exploring (by the item's Value), up to
		// ExploreServantSlotMax.
		string UseExploreSlot(Call c, Dictionary<string, object> item)
		{
			long slots = UserInt(c, "iExploreSlot") + (long)Convert.ToDouble(item["Value"], System.Globalization.CultureInfo.InvariantCulture);
			if (slots > SettingLong("ExploreServantSlotMax"))
				return "SERVANTSLOT_INVALID";
			AddItem(c, Convert.ToInt64(item["ID"]), -1);
			SetUser(c, new Dictionary<string, object> { { "iExploreSlot", slots } });
			return null;
		}

		// produce(idRecipe, bTutorial): the Recipe row's materials and gold go for its item.
		string Ch_produce(Call c)
		{
			Dictionary<string, object> recipe = Row("Recipe", "RecipeID", c.Long(0));
			if (recipe == null)
				return "INVALID_PARAM";
			for (int i = 0; i < 3; i++)
			{
				long id = Convert.ToInt64(recipe["Material_" + i + "_ID"]);
				if (id != 0 && ItemCount(c, id) < Convert.ToInt64(recipe["Material_" + i + "_Count"]))
					return "ITEM_NOT_ENOUGH";
			}
			long gold = Convert.ToInt64(recipe["RequiredGold"]);
			if (UserInt(c, "iGold") < gold)
				return "GOLD_NOT_ENOUGH";
			for (int i = 0; i < 3; i++)
			{
				long id = Convert.ToInt64(recipe["Material_" + i + "_ID"]);
				if (id != 0 && Convert.ToInt64(recipe["Material_" + i + "_Count"]) > 0)
					AddItem(c, id, -Convert.ToInt64(recipe["Material_" + i + "_Count"]));
			}
			if (gold > 0)
				SetUser(c, new Dictionary<string, object> { { "iGold", UserInt(c, "iGold") - gold } });
			AddItem(c, Convert.ToInt64(recipe["Item_ID"]), Convert.ToInt64(recipe["Item_Count"]));
			return null;
		}

		// itemPurify(idItem, count): the items go for their PurifyValue in ether, paying their
		// PurifyGoldPrice in gold.
		string Ch_itemPurify(Call c)
		{
			Dictionary<string, object> item = Row("Item", "ID", c.Long(0));
			long count = c.Long(1);
			if (item == null || Convert.ToInt64(item["bPurify"]) == 0 || count < 1)
				return "INVALID_PARAM";
			if (ItemCount(c, c.Long(0)) < count)
				return "ITEM_NOT_ENOUGH";
			long gold = Convert.ToInt64(item["PurifyGoldPrice"]) * count, ether = Convert.ToInt64(item["PurifyValue"]) * count;
			if (UserInt(c, "iGold") < gold)
				return "GOLD_NOT_ENOUGH";
			AddItem(c, c.Long(0), -count);
			SetUser(c, new Dictionary<string, object> { { "iGold", UserInt(c, "iGold") - gold }, { "iEther", UserInt(c, "iEther") + ether } });
			c.Push("evtRewards", new List<object> { new List<object> { "itemPurify", "Ether", ether } });
			return null;
		}

		// trophySet(idTrophyItem): the trophy item held shown on the profile (0 for none).
		string Ch_trophySet(Call c)
		{
			if (c.Long(0) != 0 && ItemCount(c, c.Long(0)) < 1)
				return "ITEM_NOT_ENOUGH";
			SetUser(c, new Dictionary<string, object> { { "idTrophyItem", c.Long(0) } });
			return null;
		}

		// etherSummon(type): 1 (basic) or 2 (high) for its ether price; the draw is the first
		// EtherSummonRwdList row of that type (items), at its least quantity.
		string Ch_etherSummon(Call c)
		{
			long price = SettingLong(c.Long(0) == 2 ? "EtherSummonHighPrice" : "EtherSummonBasicPrice");
			Dictionary<string, object> row = Data.Sheet("EtherSummonRwdList").Find(r => Convert.ToInt64(r["EtherSummonType"]) == c.Long(0));
			if (row == null || Convert.ToString(row["RwdType"]) != "Item")
				return "INVALID_PARAM";
			if (UserInt(c, "iEther") < price)
				return "ETHER_NOT_ENOUGH";
			long idItem = long.Parse(Convert.ToString(row["RwdValue"])), count = Convert.ToInt64(row["RwdQt_Min"]);
			SetUser(c, new Dictionary<string, object> { { "iEther", UserInt(c, "iEther") - price } });
			AddItem(c, idItem, count);
			c.Push("evtRewards", new List<object> { new List<object> { "etherSummon", "Item", idItem, count } });
			return null;
		}
	}
}
