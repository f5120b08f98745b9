// Part of the game server stand-in: the shop commands (servant, item and gold shops, store
// receipts, the crystal-purchase incentive, level-up packs) and the operator's schedules (crystal
// bonus windows, event packages), which join pushes. A draw gives the first servant the shop's
// ServantShopRwdInfo rows list; a receipt is the purchase data of the billing stand-in (the real
// store's signature cannot be checked here), each order redeemed once.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace GameServer
{
	public partial class Server
	{
		// The operator's schedules by the event that carries them (evtCrystalBonus,
		// evtEventPackageSchedule): lists of entries as the client reads them.
		readonly Dictionary<string, List<Dictionary<string, object>>> _schedules = new Dictionary<string, List<Dictionary<string, object>>>();

		/// <summary>Sets one of the operator's schedules; users get it when they next join.</summary>
		public void Schedule(string evt, params Dictionary<string, object>[] entries)
		{
			lock (_lock)
				_schedules[evt] = entries.ToList();
		}

		// A schedule's entries, an empty list kept for one not set yet.
		List<Dictionary<string, object>> Schedules(string evt)
		{
			if (!_schedules.ContainsKey(evt))
				_schedules[evt] = new List<Dictionary<string, object>>();
			return _schedules[evt];
		}

		void PushSchedules(Call c)
		{
			foreach (KeyValuePair<string, List<Dictionary<string, object>>> s in _schedules)
				c.Push(s.Key, s.Value);
		}

		// The entries of a schedule whose window holds the present.
		IEnumerable<Dictionary<string, object>> Current(string evt)
		{
			List<Dictionary<string, object>> entries;
			if (!_schedules.TryGetValue(evt, out entries))
				return new Dictionary<string, object>[0];
			long now = Now;
			return entries.Where(e => Num(e["start"]) <= now && now < Num(e["finish"]));
		}

		static IEnumerable<Dictionary<string, object>> Rows(string sheet, string column, object value)
		{
			return Data.Sheet(sheet).Where(r => Convert.ToString(r[column], CultureInfo.InvariantCulture) == Convert.ToString(value, CultureInfo.InvariantCulture));
		}

		bool HasFlag(Call c, string name)
		{
			return Records(c, "Flag").ContainsKey(name);
		}

		// Gives a reward (Crystal, Gold, Ticket: count; Item: value is the item, count of it;
		// Servant: value is the servant), notes the user fields it changed in user (pushed once
		// by the caller) and adds its entry [category, type, values...] to rewards (evtRewards).
		void Give(Call c, string category, string type, string value, long count, Dictionary<string, object> user, List<object> rewards)
		{
			string field = null;
			switch (type)
			{
				case "Crystal": field = "iCrystal_google"; break;
				case "Gold": field = "iGold"; break;
				case "Ticket": field = "iTicket"; break;
				case "Item":
					AddItem(c, Num(value), count);
					rewards.Add(new List<object> { category, type, Num(value), count });
					return;
				case "Servant":
					rewards.Add(new List<object> { category, type, NewServant(c, Num(value)) });
					return;
				default: return;
			}
			user[field] = (user.ContainsKey(field) ? Num(user[field]) : UserInt(c, field)) + count;
			rewards.Add(new List<object> { category, type, count });
		}

		// A reward written as one value: an item as "item,count", a servant by its id, else the count.
		void GiveValue(Call c, string category, string type, string value, Dictionary<string, object> user, List<object> rewards)
		{
			if (string.IsNullOrEmpty(type))
				return;
			string[] parts = (value ?? string.Empty).Split(',');
			if (type == "Item")
				Give(c, category, type, parts[0], parts.Length > 1 ? Num(parts[1]) : 1, user, rewards);
			else if (type == "Servant")
				Give(c, category, type, value, 1, user, rewards);
			else
				Give(c, category, type, null, Num(value), user, rewards);
		}

		// A reward written as type, value and count (PackageDetailInfo, EventPackage, CrystalIncentive).
		void GiveCount(Call c, string category, string type, string value, long count, Dictionary<string, object> user, List<object> rewards)
		{
			if (!string.IsNullOrEmpty(type))
				Give(c, category, type, value, type == "Servant" ? 1 : count, user, rewards);
		}

		void Finish(Call c, Dictionary<string, object> user, List<object> rewards)
		{
			if (user.Count > 0)
				SetUser(c, user);
			c.Push("evtRewards", rewards);
		}

		// Takes a price (Crystal, Ticket or Gold) from the user; the error code when it is short.
		string Pay(Call c, string type, long price, Dictionary<string, object> user)
		{
			string field = type == "Crystal" ? "iCrystal_google" : type == "Ticket" ? "iTicket" : type == "Gold" ? "iGold" : null;
			if (field == null)
				return "INVALID_PARAM";
			long have = UserInt(c, field);
			if (have < price)
				return "NOT_ENOUGH_" + type.ToUpperInvariant();
			user[field] = have - price;
			return null;
		}

		/// <summary>The store's public key (SubjectPublicKeyInfo, base64) that signs its receipts; none, no receipt passes.</summary>
		public string StoreKey { get; set; }

		// Whether the store signed the receipt (SHA1 with RSA, base64) with the key the server knows.
		bool StoreSigned(string receipt, string signature)
		{
			try
			{
				using (RSA store = RSA.Create())
				{
					store.ImportSubjectPublicKeyInfo(Convert.FromBase64String(StoreKey), out _);
					return store.VerifyData(Encoding.UTF8.GetBytes(receipt), Convert.FromBase64String(signature), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
				}
			}
			catch (Exception e) when (e is FormatException || e is CryptographicException || e is ArgumentNullException)
			{
				return false;
			}
		}

		// crystalCharge_google(receipt, signature)
		string Ch_crystalCharge_google(Call c)
		{
			return Charge(c, "GoogleProductID");
		}

		// crystalCharge_freezeGoogle(receipt, signature)
		string Ch_crystalCharge_freezeGoogle(Call c)
		{
			return Charge(c, "Google_FreezeProductID");
		}

		// The product the receipt names, signed by the store (a CrystalCharge row by its store product id): its crystals
		// (with the bonus window open now), gold and reward, a monthly pass, the packages sold under
		// it, points of the crystal-purchase incentive, and the in-app product feed.
		string Charge(Call c, string column)
		{
			Dictionary<string, object> receipt = null;
			try
			{
				receipt = Json.Parse(c.String(0) ?? string.Empty) as Dictionary<string, object>;
			}
			catch (System.Text.Json.JsonException)
			{
			}
			if (receipt == null || !(receipt.GetValueOrDefault("orderId") is string) || !(receipt.GetValueOrDefault("productId") is string) || !StoreSigned(c.String(0), c.String(1)))
				return "RECEIPT_INVALID";
			Dictionary<string, object> product = Rows("CrystalCharge", column, receipt["productId"]).FirstOrDefault();
			if (product == null)
				return "RECEIPT_INVALID";
			Dictionary<string, object> orders = Records(c, "Receipt");
			if (orders.ContainsKey((string)receipt["orderId"]))
				return "RECEIPT_USED";
			orders[(string)receipt["orderId"]] = receipt;

			long id = Num(product["ID"]);
			var user = new Dictionary<string, object>();
			var rewards = new List<object>();
			long crystals = Num(product["CrystalValue"]);
			if (crystals > 0)
				crystals += Current("evtCrystalBonus").Where(b => Num(b["idCrystalCharge"]) == id).Select(b => Num(b["iBonus"])).FirstOrDefault();
			if (crystals > 0)
				Give(c, "crystalCharge", "Crystal", null, crystals, user, rewards);
			if (Num(product["GoldValue"]) > 0)
				Give(c, "crystalCharge", "Gold", null, Num(product["GoldValue"]), user, rewards);
			GiveValue(c, "crystalCharge", (string)product["RWD_Type"], (string)product["RWD_Value"], user, rewards);

			Dictionary<string, object> pass = Rows("MonthlyPay", "ID", product["MonthlyPayID"]).FirstOrDefault();
			if (Num(product["MonthlyPayID"]) > 0 && pass != null)
			{
				long today = (Now / 1000 * 1000 + (long)(double.Parse(Data.Setting("TimeOffsetHour") ?? "0", CultureInfo.InvariantCulture) * 3600000)) / 86400000;
				user["iMonthlyPayID"] = Num(pass["ID"]);
				user["iMonthlyPayEnd"] = Math.Max(UserInt(c, "iMonthlyPayEnd"), today) + Num(pass["DailyCount"]);
				GiveValue(c, "crystalCharge", (string)pass["Type_0"], (string)pass["Value_0"], user, rewards);
			}

			foreach (Dictionary<string, object> package in Rows("PackageShop", "IAPID", id))
			{
				if (Num(package["Type"]) == 1)
					SetFlag(c, "levelupPack_" + package["ID"], Now);
				else if (Num(package["Type"]) == 2)
				{
					SetFlag(c, "packageShop_" + package["ID"], Now);
					SetFlag(c, "eventPackage_" + id, Now);
				}
				foreach (Dictionary<string, object> detail in Rows("PackageDetailInfo", "PackageShop_ID", package["ID"]))
					GiveCount(c, "crystalCharge", (string)detail["Item_Type"], (string)detail["Item_Value"], Num(detail["Item_Qt"]), user, rewards);
			}

			foreach (Dictionary<string, object> package in Rows("EventPackage", "IAPID", id))
			{
				foreach (Dictionary<string, object> schedule in Current("evtEventPackageSchedule").Where(s => Num(s["idEventPackage"]) == Num(package["ID"])))
					SetFlag(c, "eventPackage_" + schedule["uidEventPackageSchedule"], Now);
				for (int i = 0; i < 4; i++)
					GiveCount(c, "crystalCharge", (string)package["Item_" + i + "_Type"], (string)package["Item_" + i + "_Value"], Num(package["Item_" + i + "_Qt"]), user, rewards);
			}

			if (crystals > 0)
			{
				Dictionary<string, object> incentive = Incentive(c);
				incentive["iPoint"] = Num(incentive["iPoint"]) + crystals;
				c.Push("evtCrystalIncentive", c.account.uid, incentive);
			}

			AddRecord(c, "Feed", "uidFeed", new Dictionary<string, object>
			{
				{ "uidUser", c.account.uid }, { "idFeed", 7 }, { "iState", 0 }, { "iStart", Now }, { "iExpire", 0 },
				{ "sData", Json.Write(new Dictionary<string, object> { { "customType", 3 }, { "productID", id } }) },
			});
			Finish(c, user, rewards);
			return null;
		}

		// shopServant(id, uidServant, freeFlag); a transform summon sends (id, uidServant).
		string Ch_shopServant(Call c)
		{
			Dictionary<string, object> shop = Rows("ServantShop", "ID", c.Long(0)).FirstOrDefault();
			if (shop == null)
				return "SHOP_SERVANT_INVALID";
			long uidMaterial = c.args.Count > 2 ? c.Long(1) : 0;
			bool free = c.args.Count > 3 && c.Long(2) == 1;
			string group = Convert.ToString(shop["Group"], CultureInfo.InvariantCulture);
			var user = new Dictionary<string, object>();
			var rewards = new List<object>();
			string category = uidMaterial != 0 ? "servantChange" : "shopServant";
			if (uidMaterial != 0 && (Num(shop["IsTransform"]) != 1 || !Records(c, "Servant").ContainsKey(uidMaterial.ToString(CultureInfo.InvariantCulture))))
				return "SERVANT_INVALID";

			if (free)
			{
				object last;
				long cooldown = (long)(Convert.ToDouble(shop["FreeCooldownHour"], CultureInfo.InvariantCulture) * 3600000);
				if (Num(shop["IsFree"]) == 0 || (Records(c, "Flag").TryGetValue("shopServantFree_" + group, out last) && Now - Num(((Dictionary<string, object>)last)["iValue"]) <= cooldown))
					return "SHOP_SERVANT_INVALID";
				SetFlag(c, "shopServantFree_" + group, Now);
			}
			else
			{
				Dictionary<string, object> first = HasFlag(c, "shopServantBeginner" + group) ? null : Rows("ServantShop1stPrice", "Group", group).FirstOrDefault();
				string type = (string)(first ?? shop)["Price_Type"];
				long price = Num((first ?? shop)["Price_Value"]);
				string error = Pay(c, type, price, user);
				if (error != null)
					return error;
				if (first != null || Num(shop["IsBeginner"]) == 1)
					SetFlag(c, "shopServantBeginner" + group, Now);
				rewards.Add(new List<object> { "shopServant", type, price });
			}

			Dictionary<string, object> drawn = Rows("ServantShopRwdInfo", "ServantShop_ID", shop["ID"]).OrderBy(r => Num(r["ID"])).FirstOrDefault();
			if (drawn == null)
				return "SHOP_SERVANT_INVALID";
			if (uidMaterial != 0)
			{
				Records(c, "Servant").Remove(uidMaterial.ToString(CultureInfo.InvariantCulture));
				c.Push("evtServant", uidMaterial, null);
			}
			Give(c, category, "Servant", Convert.ToString(drawn["ServantType_ID"], CultureInfo.InvariantCulture), 1, user, rewards);
			Finish(c, user, rewards);
			return null;
		}

		// shopItem(id): an ItemShop row, paid in crystals or gold; an instant-use item is used at once.
		string Ch_shopItem(Call c)
		{
			Dictionary<string, object> shop = Rows("ItemShop", "ID", c.Long(0)).FirstOrDefault();
			if (shop == null || Num(shop["OnService"]) != 1)
				return "INVALID_PARAM";
			var user = new Dictionary<string, object>();
			bool crystal = Num(shop["CurrencyType"]) == 1;
			string error = Pay(c, crystal ? "Crystal" : "Gold", Num(shop[crystal ? "Price_Crystal" : "Price_Gold"]), user);
			if (error != null)
				return error;
			if (user.Count > 0)
				SetUser(c, user);
			AddItem(c, Num(shop["Item_ID"]), Num(shop["Item_Quantity"]));
			if (Num(shop["InstantUse"]) == 1)
				return UseItem(c, Num(shop["Item_ID"]));
			return null;
		}

		// A period item starts (or lengthens) its effect by the item's Value in days.
		string UsePeriodItem(Call c, Dictionary<string, object> item)
		{
			long idItem = Num(item["ID"]);
			AddItem(c, idItem, -1);
			string key = Convert.ToString(item["Effect"], CultureInfo.InvariantCulture);
			Dictionary<string, object> effect = Record(c, "Effect", key)
				?? new Dictionary<string, object> { { "uidUser", c.account.uid }, { "idEffect", Num(item["Effect"]) }, { "iFinish", 0L } };
			effect["iFinish"] = Math.Max(Num(effect["iFinish"]), Now) + (long)(Convert.ToDouble(item["Value"], CultureInfo.InvariantCulture) * 86400000);
			Records(c, "Effect")[key] = effect;
			c.Push("evtEffect", Num(item["Effect"]), effect);
			return null;
		}

		// shopGold(id): a GoldShop row sold for crystals.
		string Ch_shopGold(Call c)
		{
			Dictionary<string, object> shop = Rows("GoldShop", "ID", c.Long(0)).FirstOrDefault();
			if (shop == null || Num(shop["IAPID"]) != 0 || Num(shop["OnService"]) == 0)
				return "INVALID_PARAM";
			var user = new Dictionary<string, object>();
			var rewards = new List<object>();
			string error = Pay(c, "Crystal", Num(shop["Price_Crystal"]), user);
			if (error != null)
				return error;
			Give(c, "shopGold", "Gold", null, Num(shop["GoldValue"]), user, rewards);
			GiveValue(c, "shopGold", (string)shop["RWD_Type"], (string)shop["RWD_Value"], user, rewards);
			Finish(c, user, rewards);
			return null;
		}

		// levelupPackReward(id): a LevelupPack row of a bought level-up package, once the level is reached.
		string Ch_levelupPackReward(Call c)
		{
			Dictionary<string, object> pack = Rows("LevelupPack", "ID", c.Long(0)).FirstOrDefault();
			if (pack == null || !HasFlag(c, "levelupPack_" + pack["PackageShopID"]))
				return "INVALID_PARAM";
			if (UserInt(c, "iLV") < Num(pack["User_Lv"]))
				return "NOT_ENOUGH_LEVEL";
			Dictionary<string, object> got = Records(c, "LevelupPackReward");
			string key = Convert.ToString(pack["ID"], CultureInfo.InvariantCulture);
			if (got.ContainsKey(key))
				return "ALREADY_REWARDED";
			var user = new Dictionary<string, object>();
			var rewards = new List<object>();
			GiveValue(c, "levelupPackReward", (string)pack["RWD_Type"], (string)pack["RWD_Value"], user, rewards);
			var record = new Dictionary<string, object> { { "idLevelupPack", Num(pack["ID"]) }, { "iType", 0 }, { "BattleReward", 0 } };
			got[key] = record;
			c.Push("evtLevelupPackReward", Num(pack["ID"]), record);
			Finish(c, user, rewards);
			return null;
		}

		// The user's crystal-purchase incentive (points from bought crystals, rewards taken in order).
		Dictionary<string, object> Incentive(Call c)
		{
			Dictionary<string, object> records = Records(c, "CrystalIncentive");
			string key = c.account.uid.ToString(CultureInfo.InvariantCulture);
			object found;
			if (!records.TryGetValue(key, out found))
				records[key] = found = new Dictionary<string, object> { { "uidCrystalIncentive", c.account.uid }, { "iPoint", 0L }, { "iCount", 0L }, { "idCrystalIncentive", 0L } };
			return (Dictionary<string, object>)found;
		}

		// crystalIncentive(id): the next CrystalIncentive reward, once the points reach it.
		string Ch_crystalIncentive(Call c)
		{
			Dictionary<string, object> incentive = Incentive(c);
			Dictionary<string, object> row = Rows("CrystalIncentive", "ID", c.Long(0)).FirstOrDefault();
			if (row == null || Num(row["ID"]) != Num(incentive["idCrystalIncentive"]) + 1)
				return "INVALID_PARAM";
			if (Num(incentive["iPoint"]) < Num(row["RwdPoint"]))
				return "NOT_ENOUGH_POINT";
			var user = new Dictionary<string, object>();
			var rewards = new List<object>();
			GiveCount(c, "crystalIncentive", (string)row["Rwd_Type"], (string)row["Rwd_Value"], Num(row["Rwd_Qt"]), user, rewards);
			incentive["idCrystalIncentive"] = Num(row["ID"]);
			c.Push("evtCrystalIncentive", c.account.uid, incentive);
			Finish(c, user, rewards);
			return null;
		}

		// crystalIncentiveReset(): the incentive starts over, while no reached reward waits.
		string Ch_crystalIncentiveReset(Call c)
		{
			Dictionary<string, object> incentive = Incentive(c);
			if (Data.Sheet("CrystalIncentive").Any(r => Num(r["ID"]) > Num(incentive["idCrystalIncentive"]) && Num(r["RwdPoint"]) <= Num(incentive["iPoint"])))
				return "INVALID_PARAM";
			incentive["iPoint"] = 0L;
			incentive["idCrystalIncentive"] = 0L;
			incentive["iCount"] = Num(incentive["iCount"]) + 1;
			c.Push("evtCrystalIncentive", c.account.uid, incentive);
			return null;
		}
	}
}
