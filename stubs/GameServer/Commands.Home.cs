// Part of the game server stand-in: the commands of the home and hub screens (Home, Feed, Notice,
// settings, profile, top and bottom bars), and the operators' side of the server: what the game's
// operators publish for every player (main notices, banners) or give one account (a feed), which no
// game request makes. A publish or a gift answers with the push the server sends the connected
// client at once (a reply's JSON, as the client's channel reads it), for the host to hand on.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public partial class Server
	{
		readonly List<object> _mainNotices = new List<object>();
		readonly List<object> _banners = new List<object>();
		// Coupons: code -> the notice feed (sData) each account that redeems it gets; by whom used.
		readonly Dictionary<string, Dictionary<string, object>> _coupons = new Dictionary<string, Dictionary<string, object>>();
		readonly HashSet<string> _couponsUsed = new HashSet<string>();
		// Present codes (fbCode): code -> the servant it gives.
		readonly Dictionary<string, long> _presentCodes = new Dictionary<string, long>();
		// Event schedules by kind (VeronicaTeatime, Election, EventPackage, Mileage): evt<Kind>Schedule.
		readonly Dictionary<string, List<object>> _homeSchedules = new Dictionary<string, List<object>>();

		// The push of one call as the client's channel reads a reply.
		static string HomePushed(Call c)
		{
			return Json.Write(c.Reply(null));
		}

		static long HomeLong(Dictionary<string, object> record, string field)
		{
			object v;
			return record.TryGetValue(field, out v) && v != null ? Convert.ToInt64(v) : 0;
		}

		// The day number the client reckons by (serverOffsetTimeDay).
		static long HomeDay { get { return (Now + (long)(double.Parse(Data.Setting("TimeOffsetHour") ?? "0") * 3600000)) / 86400000L; } }

		// Gives a reward as the data sheets write it (type Gold, Crystal, Ticket: an amount; Item: "id,count";
		// Servant: an id) and lists it for evtRewards as [category, type, values...].
		void HomeGive(Call c, List<object> rewards, string category, string type, string value)
		{
			string[] v = value.Split(',');
			switch (type)
			{
				case "Gold":
				case "Crystal":
				case "Ticket":
					string field = type == "Gold" ? "iGold" : type == "Crystal" ? "iCrystal_google" : "iTicket";
					SetUser(c, new Dictionary<string, object> { { field, HomeLong(c.account.user, field) + long.Parse(v[0]) } });
					rewards.Add(new List<object> { category, type, long.Parse(v[0]) });
					break;
				case "Item":
					long idItem = long.Parse(v[0]), count = v.Length > 1 ? long.Parse(v[1]) : 1;
					HomeAddItem(c, idItem, count);
					rewards.Add(new List<object> { category, type, idItem, count });
					break;
				case "Servant":
					object uid = AddRecord(c, "Servant", "uidServant", new Dictionary<string, object>
					{
						{ "uidUser", c.account.uid }, { "idServant", long.Parse(v[0]) }, { "iFusion", 0 }, { "iLV", 1 }, { "iEXP", 0 }, { "iSkillLV", 1 },
					});
					rewards.Add(new List<object> { category, type, uid });
					break;
			}
		}

		// The account's items are kept by their id (the client's items are keyed so).
		void HomeAddItem(Call c, long idItem, long count)
		{
			object found;
			Dictionary<string, object> item;
			if (c.account.records["Item"].TryGetValue(idItem.ToString(), out found))
				item = (Dictionary<string, object>)found;
			else
				c.account.records["Item"][idItem.ToString()] = item = new Dictionary<string, object> { { "uidItem", ++_lastUid }, { "uidUser", c.account.uid }, { "idItem", idItem }, { "iCount", 0L } };
			item["iCount"] = HomeLong(item, "iCount") + count;
			c.Push("evtItem", idItem, item);
		}

		// ---- the operators' side ------------------------------------------------------------------

		/// <summary>A main notice (sTitle, sContent, sUrl, start, finish ...), read by mainNotice.</summary>
		public void PublishNotice(Dictionary<string, object> notice)
		{
			lock (_lock)
				_mainNotices.Add(notice);
		}

		/// <summary>A home banner (sAction, sValue, sBannerImage, iOrder, activeStart, activeFinish ...).</summary>
		public string PublishBanner(Dictionary<string, object> banner)
		{
			lock (_lock)
			{
				_banners.Add(banner);
				var c = new Call(new List<object>());
				c.Push("evtBanner", _banners);
				return HomePushed(c);
			}
		}

		/// <summary>
		/// What play elsewhere earns or spends and no request of these screens sets (crystals,
		/// action and battle points), set on an account's user record.
		/// </summary>
		public string GiveUser(long uid, Dictionary<string, object> fields)
		{
			lock (_lock)
			{
				var c = new Call(new List<object>()) { account = _accounts[uid] };
				SetUser(c, fields);
				return HomePushed(c);
			}
		}

		/// <summary>A coupon code and the notice feed (sender, message, type, iCount ...) it gives.</summary>
		public void PublishCoupon(string code, Dictionary<string, object> feed)
		{
			lock (_lock)
				_coupons[code] = feed;
		}

		/// <summary>A present code and the servant it gives, once an account.</summary>
		public void PublishPresentCode(string code, long idServant)
		{
			lock (_lock)
				_presentCodes[code] = idServant;
		}

		/// <summary>An event schedule of a kind (VeronicaTeatime, Election, EventPackage, Mileage).</summary>
		public string PublishSchedule(string kind, Dictionary<string, object> schedule)
		{
			lock (_lock)
			{
				HomeSchedules(kind).Add(schedule);
				var c = new Call(new List<object>());
				c.Push("evt" + kind + "Schedule", HomeSchedules(kind));
				return HomePushed(c);
			}
		}

		List<object> HomeSchedules(string kind)
		{
			if (!_homeSchedules.ContainsKey(kind))
				_homeSchedules[kind] = new List<object>();
			return _homeSchedules[kind];
		}

		// The schedule of a kind whose field has that value and whose time window holds now (with the
		// days after its finish that it grants).
		Dictionary<string, object> HomeSchedule(string kind, string field, long value, long daysAfter = 0)
		{
			foreach (Dictionary<string, object> s in HomeSchedules(kind))
				if (HomeLong(s, field) == value && HomeLong(s, "start") <= Now && Now <= HomeLong(s, "finish") + daysAfter * 86400000L)
					return s;
			return null;
		}

		// A collection the account holds that join does not send.
		static Dictionary<string, object> HomeRecords(Call c, string collection)
		{
			if (!c.account.records.ContainsKey(collection))
				c.account.records[collection] = new Dictionary<string, object>();
			return c.account.records[collection];
		}

		/// <summary>
		/// A feed the operators send to an account (idFeed: 2 item, 6 notice, 8 goods ...), its own
		/// fields in sData; iExpire 0 for none.
		/// </summary>
		public string GiveFeed(long uid, int idFeed, Dictionary<string, object> data, long iExpire = 0)
		{
			lock (_lock)
			{
				var c = new Call(new List<object>()) { account = _accounts[uid] };
				HomeFeed(c, idFeed, data, iExpire);
				return HomePushed(c);
			}
		}

		object HomeFeed(Call c, int idFeed, Dictionary<string, object> data, long iExpire)
		{
			return AddRecord(c, "Feed", "uidFeed", new Dictionary<string, object>
			{
				{ "uidUser", c.account.uid }, { "idFeed", idFeed }, { "iState", 1 }, { "iStart", Now }, { "iExpire", iExpire }, { "uidBattle", 0 }, { "sData", Json.Write(data) },
			});
		}

		// ---- Notice -------------------------------------------------------------------------------

		// mainNotice(): the notices the operators published.
		string Ch_mainNotice(Call c)
		{
			c.Push("evtMainNotice", _mainNotices);
			return null;
		}
	
		// ---- Feed ---------------------------------------------------------------------------------

		static List<long> HomeKeys(object arg)
		{
			var keys = new List<long>();
			if (arg is System.Collections.IList)
				foreach (object k in (System.Collections.IList)arg)
					keys.Add(Convert.ToInt64(k));
			else
				keys.Add(Convert.ToInt64(arg));
			return keys;
		}

		// feedReward(uidFeed or uidFeeds): takes what each feed holds and removes it: an item feed's
		// item; a notice or goods feed's gold, crystals, tickets, item or servant (its type, iCount,
		// idItem, idServant).
		string Ch_feedReward(Call c)
		{
			var rewards = new List<object>();
			foreach (long uidFeed in HomeKeys(c.args[1]))
			{
				object found;
				if (!c.account.records["Feed"].TryGetValue(uidFeed.ToString(), out found))
					return "FEED_INVALID";
				var feed = (Dictionary<string, object>)found;
				var data = (Dictionary<string, object>)Json.Parse(Convert.ToString(feed["sData"]));
				string type = data.ContainsKey("type") ? Convert.ToString(data["type"]) : null;
				switch (HomeLong(feed, "idFeed"))
				{
					case 2:
						HomeGive(c, rewards, "feed", "Item", HomeLong(data, "idItem") + "," + HomeLong(data, "iCount"));
						break;
					case 6:
					case 8:
						if (type == "Item")
							HomeGive(c, rewards, "feed", type, HomeLong(data, "idItem") + "," + HomeLong(data, "iCount"));
						else if (type == "Servant")
							HomeGive(c, rewards, "feed", type, HomeLong(data, "idServant").ToString());
						else if (type != null)
							HomeGive(c, rewards, "feed", type, HomeLong(data, "iCount").ToString());
						break;
				}
				c.account.records["Feed"].Remove(uidFeed.ToString());
				c.Push("evtFeed", uidFeed, null);
			}
			c.Push("evtRewards", rewards);
			return null;
		}

		// feedRemove(uidFeed or uidFeeds): the feeds are dropped.
		string Ch_feedRemove(Call c)
		{
			foreach (long uidFeed in HomeKeys(c.args[1]))
			{
				if (!c.account.records["Feed"].Remove(uidFeed.ToString()))
					return "FEED_INVALID";
				c.Push("evtFeed", uidFeed, null);
			}
			return null;
		}

		// feedCustom(sData, iExpire): a feed the client makes (a popup's, the video ad's), as sent.
		string Ch_feedCustom(Call c)
		{
			HomeFeed(c, 7, (Dictionary<string, object>)Json.Parse(c.String(0)), c.Long(1));
			return null;
		}

		// ---- Home ---------------------------------------------------------------------------------

		// clientDataSet(json): the client's own data (tutorial step, settings), kept as it sends it.
		string Ch_clientDataSet(Call c)
		{
			c.account.user["sClientData"] = c.String(0);
			return null;
		}

		// dailyReward(): the first of a day counts the day: the days of this month and the days in
		// a row; it gives the DailyReward rows of both (Days: that day of the month; Sequence: the
		// last row the run has reached) and tells them in that order. Later the same day it gives none.
		string Ch_dailyReward(Call c)
		{
			var rewards = new List<object>();
			long today = HomeDay, last = HomeLong(c.account.user, "iLoginKey");
			if (last != today)
			{
				DateTime lastDate = new DateTime(1970, 1, 1).AddDays(last), todayDate = new DateTime(1970, 1, 1).AddDays(today);
				long days = last != 0 && lastDate.Year == todayDate.Year && lastDate.Month == todayDate.Month ? HomeLong(c.account.user, "iLoginDays") + 1 : 1;
				long seq = last == today - 1 ? HomeLong(c.account.user, "iLoginSeq") + 1 : 1;
				SetUser(c, new Dictionary<string, object> { { "iLoginKey", today }, { "iLoginDays", days }, { "iLoginSeq", seq } });
				Dictionary<string, object> daysRow = null, seqRow = null;
				foreach (Dictionary<string, object> row in Data.Sheet("DailyReward"))
				{
					if ((string)row["Type"] == "Days" && HomeLong(row, "Value") == days)
						daysRow = row;
					if ((string)row["Type"] == "Sequence" && HomeLong(row, "Value") <= seq && (seqRow == null || HomeLong(row, "Value") > HomeLong(seqRow, "Value")))
						seqRow = row;
				}
				foreach (Dictionary<string, object> row in new[] { daysRow, seqRow })
					if (row != null)
						HomeGive(c, rewards, "dailyReward", (string)row["RWD_Type"], (string)row["RWD_ID"]);
			}
			c.Push("evtRewards", rewards);
			return null;
		}
	
		// veronicaTeatimeReward(iGroup, store): the tea time of a current schedule gives its next day's
		// reward (VeronicaTeatimeReward of the group), once a day; the account's tea time record (by
		// group) counts the days taken.
		string Ch_veronicaTeatimeReward(Call c)
		{
			long group = c.Long(0), today = HomeDay;
			Dictionary<string, object> records = HomeRecords(c, "VeronicaTeatime"), teatime = null;
			object found;
			if (records.TryGetValue(group.ToString(), out found))
				teatime = (Dictionary<string, object>)found;
			Dictionary<string, object> schedule = HomeSchedule("VeronicaTeatime", "iGroup", group, teatime == null ? 0 : 1);
			if (schedule == null)
				return "INVALID_TEATIME";
			if (teatime != null && HomeLong(teatime, "iRewardKey") == today)
				return "ALREADY_TEATIME_REWARD";
			long day = teatime == null ? 1 : HomeLong(teatime, "iRewardDay") + 1;
			Dictionary<string, object> row = Data.Sheet("VeronicaTeatimeReward").Find((r) => HomeLong(r, "Group") == group && HomeLong(r, "Day") == day);
			if (row == null || day > HomeLong(schedule, "iPeriod"))
				return "INVALID_TEATIME";
			if (teatime == null)
			{
				teatime = new Dictionary<string, object> { { "uidVeronicaTeatime", ++_lastUid }, { "uidUser", c.account.uid }, { "iGroup", group }, { "iCreated", today } };
				records[group.ToString()] = teatime;
			}
			teatime["iRewardKey"] = today;
			teatime["iRewardDay"] = day;
			c.Push("evtVeronicaTeatime", group, teatime);
			var rewards = new List<object>();
			HomeGive(c, rewards, "veronicaTeatimeReward", (string)row["RWD_Type"], (string)row["RWD_ID"]);
			c.Push("evtRewards", rewards);
			return null;
		}
	
		// JJRouletteReward(): the roulette's prize, once in JJRouletteRefreshHour hours: the first row
		// of JJRouletteReward (its quantity of the currency, or its item or servant); the flag
		// JJRouletteReward keeps the time it was taken.
		string Ch_JJRouletteReward(Call c)
		{
			object flag;
			if (c.account.records["Flag"].TryGetValue("JJRouletteReward", out flag)
				&& Now < HomeLong((Dictionary<string, object>)flag, "iValue") + long.Parse(Data.Setting("JJRouletteRefreshHour")) * 3600000L)
				return "ALREADY_JJROULETTE";
			List<Dictionary<string, object>> rows = Data.Sheet("JJRouletteReward");
			if (rows.Count == 0)
				return "INVALID_JJROULETTE";
			Dictionary<string, object> row = rows[0];
			string type = (string)row["RwdType"];
			var rewards = new List<object>();
			HomeGive(c, rewards, "JJRouletteReward", type, type == "Item" ? row["RwdValue"] + "," + row["RwdQt"] : type == "Servant" ? (string)row["RwdValue"] : Convert.ToString(row["RwdQt"]));
			var record = new Dictionary<string, object> { { "sFlag", "JJRouletteReward" }, { "iValue", Now } };
			c.account.records["Flag"]["JJRouletteReward"] = record;
			c.Push("evtFlag", "JJRouletteReward", record);
			c.Push("evtRewards", rewards);
			return null;
		}
	
		// ---- UserInformation, GameInquiry, GameSetting -----------------------------------------------

		// nameSet(sName)
		string Ch_nameSet(Call c)
		{
			SetUser(c, new Dictionary<string, object> { { "sName", c.String(0) } });
			return null;
		}

		// emailSet(sEmail): an address, at least something@something.
		string Ch_emailSet(Call c)
		{
			string email = c.String(0) ?? string.Empty;
			int at = email.IndexOf('@');
			if (at <= 0 || at == email.Length - 1)
				return "INVALID_EMAIL";
			SetUser(c, new Dictionary<string, object> { { "sEmail", email } });
			return null;
		}

		// passwordSet(password): the account's new password (as the client hashes it).
		string Ch_passwordSet(Call c)
		{
			if (string.IsNullOrEmpty(c.String(0)))
				return "INVALID_PARAM";
			c.account.pw = c.String(0);
			return null;
		}

		// greetingSet(sGreeting)
		string Ch_greetingSet(Call c)
		{
			SetUser(c, new Dictionary<string, object> { { "sGreeting", c.String(0) } });
			return null;
		}
	
		// ---- SettingMain --------------------------------------------------------------------------

		// coupon(code): a published coupon, once an account: its notice feed.
		string Ch_coupon(Call c)
		{
			Dictionary<string, object> feed;
			if (!_coupons.TryGetValue(c.String(0), out feed))
				return "INVALID_COUPON";
			if (!_couponsUsed.Add(c.account.uid + ":" + c.String(0)))
				return "ALREADY_USED_COUPON";
			HomeFeed(c, 6, new Dictionary<string, object>(feed), 0);
			return null;
		}

		// fbCode(code): a published present code gives its servant, once an account (uidFbPresent
		// keeps the servant given).
		string Ch_fbCode(Call c)
		{
			long idServant;
			if (!_presentCodes.TryGetValue(c.String(0), out idServant) || HomeLong(c.account.user, "uidFbPresent") != 0)
				return "FB_CODE_INVALID";
			var rewards = new List<object>();
			HomeGive(c, rewards, "fbCode", "Servant", idServant.ToString());
			SetUser(c, new Dictionary<string, object> { { "uidFbPresent", ((List<object>)rewards[0])[2] }, { "iFbPresent", 1 } });
			c.Push("evtRewards", rewards);
			return null;
		}
	
		// ---- TopBar and BottomBar -----------------------------------------------------------------

		static long HomePvpSetting(string key)
		{
			foreach (Dictionary<string, object> row in Data.Sheet("PvPSetting"))
				if ((string)row["Key"] == key)
					return Convert.ToInt64(Convert.ToDouble(row["Value"]));
			return 0;
		}

		void HomeFlag(Call c, string name, long value)
		{
			var flag = new Dictionary<string, object> { { "sFlag", name }, { "iValue", value } };
			c.account.records["Flag"][name] = flag;
			c.Push("evtFlag", name, flag);
		}

		// alterSidianPurchase(units): dark crystals (DarkCrystal_Purchase_Unit each unit) for
		// crystals (DarkCrystal_Purchase_Unit_Price each unit), up to DarkCrystal_Purchase_DailyMax a
		// day (the flags alterSidian_purchase_date and _max keep the day and what it bought).
		string Ch_alterSidianPurchase(Call c)
		{
			long units = c.Long(0), today = HomeDay;
			object date, max;
			long bought = c.account.records["Flag"].TryGetValue("alterSidian_purchase_date", out date) && HomeLong((Dictionary<string, object>)date, "iValue") == today
				&& c.account.records["Flag"].TryGetValue("alterSidian_purchase_max", out max) ? HomeLong((Dictionary<string, object>)max, "iValue") : 0;
			long dark = units * HomePvpSetting("DarkCrystal_Purchase_Unit"), price = units * HomePvpSetting("DarkCrystal_Purchase_Unit_Price");
			if (units <= 0 || bought + dark > HomePvpSetting("DarkCrystal_Purchase_DailyMax"))
				return "ALTERSIDIAN_PURCHASE_MAX";
			if (HomeLong(c.account.user, "iCrystal_google") < price)
				return "NOT_ENOUGH_CRYSTAL";
			SetUser(c, new Dictionary<string, object>
			{
				{ "iCrystal_google", HomeLong(c.account.user, "iCrystal_google") - price }, { "iDarkCrystal", HomeLong(c.account.user, "iDarkCrystal") + dark },
			});
			HomeFlag(c, "alterSidian_purchase_date", today);
			HomeFlag(c, "alterSidian_purchase_max", bought + dark);
			return null;
		}
	
		// Action (AP) or battle (MP) points now: those at the last sync, and one a regen span since,
		// up to the most.
		static long HomePoints(Call c, string kind)
		{
			long max = HomeLong(c.account.user, "i" + kind + "Max"), points = HomeLong(c.account.user, "i" + kind);
			double span = double.Parse(Data.Setting(kind + "RegenSec") ?? "0") * 1000;
			if (points < max && span > 0)
				points = Math.Min(max, points + (long)((Now - HomeLong(c.account.user, "i" + kind + "Sync")) / span));
			return points;
		}

		// itemUse(idItem): uses one of the item: a point drink (Effect 2/3 a share of the most, 4/5 an
		// amount, its Value) restores action (AP) or battle (MP) points up to the most.
		string Ch_itemUse(Call c)
		{
			long idItem = c.Long(0);
			Dictionary<string, object> row = Data.Sheet("Item").Find((r) => HomeLong(r, "ID") == idItem);
			object owned;
			if (row == null || !c.account.records["Item"].TryGetValue(idItem.ToString(), out owned) || HomeLong((Dictionary<string, object>)owned, "iCount") <= 0)
				return "ITEM_NOT_FOUND";
			long effect = HomeLong(row, "Effect");
			if (effect < 2 || effect > 5)
				return "ITEM_NOT_USABLE";
			string kind = effect % 2 == 0 ? "AP" : "MP";
			long max = HomeLong(c.account.user, "i" + kind + "Max"), value = (long)Convert.ToDouble(row["Value"]);
			long gain = effect <= 3 ? max * value / 100 : value;
			SetUser(c, new Dictionary<string, object> { { "i" + kind, Math.Min(max, HomePoints(c, kind) + gain) }, { "i" + kind + "Sync", Now } });
			var item = (Dictionary<string, object>)owned;
			item["iCount"] = HomeLong(item, "iCount") - 1;
			c.Push("evtItem", idItem, item);
			return null;
		}

		// shopItem(idItemShop): buys the ItemShop row's items for its crystals or gold.
		string Ch_shopItem(Call c)
		{
			Dictionary<string, object> row = Data.Sheet("ItemShop").Find((r) => HomeLong(r, "ID") == c.Long(0));
			if (row == null || HomeLong(row, "OnService") == 0)
				return "ITEMSHOP_INVALID";
			long crystal = HomeLong(row, "Price_Crystal"), gold = HomeLong(row, "Price_Gold");
			if (HomeLong(c.account.user, "iCrystal_google") < crystal)
				return "NOT_ENOUGH_CRYSTAL";
			if (HomeLong(c.account.user, "iGold") < gold)
				return "NOT_ENOUGH_GOLD";
			SetUser(c, new Dictionary<string, object> { { "iCrystal_google", HomeLong(c.account.user, "iCrystal_google") - crystal }, { "iGold", HomeLong(c.account.user, "iGold") - gold } });
			HomeAddItem(c, HomeLong(row, "Item_ID"), HomeLong(row, "Item_Quantity"));
			return null;
		}
	}
}
