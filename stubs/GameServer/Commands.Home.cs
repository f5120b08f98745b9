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

		// The push of one call as the client's channel reads a reply.
		static string HomePushed(Call c)
		{
			return Json.Write(c.Reply(null));
		}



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
					SetUser(c, new Dictionary<string, object> { { field, Int(c.account.user, field) + long.Parse(v[0]) } });
					rewards.Add(new List<object> { category, type, long.Parse(v[0]) });
					break;
				case "Item":
					long idItem = long.Parse(v[0]), count = v.Length > 1 ? long.Parse(v[1]) : 1;
					AddItem(c, idItem, count);
					rewards.Add(new List<object> { category, type, idItem, count });
					break;
				case "Servant":
					rewards.Add(new List<object> { category, type, NewServant(c, long.Parse(v[0])) });
					break;
			}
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

		/// <summary>
		/// The operators publish an event schedule of a kind (VeronicaTeatime, EventPackage; Election:
		/// uidElectionSchedule, idElection, start, finish; Mileage: uidMileageSchedule, idMileage, start,
		/// finish); the answer is the push the connected client gets at once.
		/// </summary>
		public string PublishSchedule(string kind, Dictionary<string, object> schedule)
		{
			lock (_lock)
			{
				Schedules("evt" + kind + "Schedule").Add(schedule);
				var c = new Call(new List<object>());
				c.Push("evt" + kind + "Schedule", Schedules("evt" + kind + "Schedule"));
				return HomePushed(c);
			}
		}


		// The schedule of a kind whose field has that value and whose time window holds now (with the
		// days after its finish that it grants).
		Dictionary<string, object> HomeSchedule(string kind, string field, long value, long daysAfter = 0)
		{
			foreach (Dictionary<string, object> s in Schedules("evt" + kind + "Schedule"))
				if (Int(s, field) == value && Int(s, "start") <= Now && Now <= Int(s, "finish") + daysAfter * 86400000L)
					return s;
			return null;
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




		// feedCustom(sData, iExpire): a feed the client makes (a popup's, the video ad's), as sent.
		string Ch_feedCustom(Call c)
		{
			HomeFeed(c, 7, (Dictionary<string, object>)Json.Parse(c.String(0)), c.Long(1));
			return null;
		}

		// ---- Home ---------------------------------------------------------------------------------


		// dailyReward(): the first of a day counts the day: the days of this month and the days in
		// a row; it gives the DailyReward rows of both (Days: that day of the month; Sequence: the
		// last row the run has reached) and tells them in that order. Later the same day it gives none.
		string Ch_dailyReward(Call c)
		{
			var rewards = new List<object>();
			long today = Today, last = Int(c.account.user, "iLoginKey");
			if (last != today)
			{
				DateTime lastDate = new DateTime(1970, 1, 1).AddDays(last), todayDate = new DateTime(1970, 1, 1).AddDays(today);
				long days = last != 0 && lastDate.Year == todayDate.Year && lastDate.Month == todayDate.Month ? Int(c.account.user, "iLoginDays") + 1 : 1;
				long seq = last == today - 1 ? Int(c.account.user, "iLoginSeq") + 1 : 1;
				SetUser(c, new Dictionary<string, object> { { "iLoginKey", today }, { "iLoginDays", days }, { "iLoginSeq", seq } });
				Dictionary<string, object> daysRow = null, seqRow = null;
				foreach (Dictionary<string, object> row in Data.Sheet("DailyReward"))
				{
					if ((string)row["Type"] == "Days" && Int(row, "Value") == days)
						daysRow = row;
					if ((string)row["Type"] == "Sequence" && Int(row, "Value") <= seq && (seqRow == null || Int(row, "Value") > Int(seqRow, "Value")))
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
			long group = c.Long(0), today = Today;
			Dictionary<string, object> records = Records(c, "VeronicaTeatime"), teatime = null;
			object found;
			if (records.TryGetValue(group.ToString(), out found))
				teatime = (Dictionary<string, object>)found;
			Dictionary<string, object> schedule = HomeSchedule("VeronicaTeatime", "iGroup", group, teatime == null ? 0 : 1);
			if (schedule == null)
				return "INVALID_TEATIME";
			if (teatime != null && Int(teatime, "iRewardKey") == today)
				return "ALREADY_TEATIME_REWARD";
			long day = teatime == null ? 1 : Int(teatime, "iRewardDay") + 1;
			Dictionary<string, object> row = Data.Sheet("VeronicaTeatimeReward").Find((r) => Int(r, "Group") == group && Int(r, "Day") == day);
			if (row == null || day > Int(schedule, "iPeriod"))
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
			Dictionary<string, object> flag = Record(c, "Flag", "JJRouletteReward");
			if (flag != null && Now < Int(flag, "iValue") + long.Parse(Data.Setting("JJRouletteRefreshHour")) * 3600000L)
				return "ALREADY_JJROULETTE";
			List<Dictionary<string, object>> rows = Data.Sheet("JJRouletteReward");
			if (rows.Count == 0)
				return "INVALID_JJROULETTE";
			Dictionary<string, object> row = rows[0];
			string type = (string)row["RwdType"];
			var rewards = new List<object>();
			HomeGive(c, rewards, "JJRouletteReward", type, type == "Item" ? row["RwdValue"] + "," + row["RwdQt"] : type == "Servant" ? (string)row["RwdValue"] : Convert.ToString(row["RwdQt"]));
			SetFlag(c, "JJRouletteReward", Now);
			c.Push("evtRewards", rewards);
			return null;
		}
	
		// electionReward(idElectionPopup, idCandidate): the ElectionPopup row's attendance rewards, once a
		// popup; the election reward record (by popup) keeps the candidate it was taken for.
		string Ch_electionReward(Call c)
		{
			Dictionary<string, object> popup = Row("ElectionPopup", "ID", c.Long(0));
			if (popup == null)
				return "INVALID_ELECTION";
			if (Record(c, "ElectionReward", c.Long(0)) != null)
				return "ALREADY_ELECTION_REWARD";
			var reward = new Dictionary<string, object> { { "idElection", Int(popup, "ElectionID") }, { "uidUser", c.account.uid }, { "iType", Int(popup, "PopupType") }, { "iReward", c.Long(1) } };
			Records(c, "ElectionReward")[c.Long(0).ToString()] = reward;
			c.Push("evtElectionReward", c.Long(0), reward);
			var rewards = new List<object>();
			for (int i = 0; i < 2; i++)
			{
				string type = (string)popup["AttentRwd_" + i + "_Type"];
				if (!string.IsNullOrEmpty(type))
					HomeGive(c, rewards, "electionReward", type, type == "Item" ? popup["AttentRwd_" + i + "_Value"] + "," + popup["AttentRwd_" + i + "_Qt"] : type == "Servant" ? (string)popup["AttentRwd_" + i + "_Value"] : Convert.ToString(popup["AttentRwd_" + i + "_Qt"]));
			}
			c.Push("evtRewards", rewards);
			return null;
		}

		// ---- Home: mission boards -------------------------------------------------------------------

		// The user's normal board (iMission; GameSetting InitMissionBoard before the first).
		static long MissionBoardNow(Call c)
		{
			long board = UserInt(c, "iMission");
			return board != 0 ? board : long.Parse(Data.Setting("InitMissionBoard") ?? "0");
		}

		// The mission record of a board's slot mission (key "board_mission"), made at no progress.
		static Dictionary<string, object> MissionOf(Call c, long idBoard, long idMission)
		{
			string key = idBoard + "_" + idMission;
			Dictionary<string, object> mission = Record(c, "Mission", key);
			if (mission == null)
				Records(c, "Mission")[key] = mission = new Dictionary<string, object> { { "sKey", key }, { "idMission", idMission }, { "idMissionBoard", idBoard }, { "bReward", 0L }, { "iValue", 0L } };
			return mission;
		}

		/// <summary>
		/// Progress the game's play counts towards a mission of the account's normal board (the game
		/// server's rule, which no request of these screens makes): the mission's value set.
		/// </summary>
		public string SetMissionValue(long uid, long idMission, long value)
		{
			lock (_lock)
			{
				var c = new Call(new List<object>()) { account = _accounts[uid] };
				Dictionary<string, object> mission = MissionOf(c, MissionBoardNow(c), idMission);
				mission["iValue"] = value;
				c.Push("evtMission", mission["sKey"], mission);
				return HomePushed(c);
			}
		}

		// missionClear(sKey): a mission whose value has reached its MissionData Clear_Value_0 gives its
		// ClearRwd, once.
		string Ch_missionClear(Call c)
		{
			Dictionary<string, object> mission = Record(c, "Mission", c.String(0));
			Dictionary<string, object> row = mission == null ? null : Row("MissionData", "ID", mission["idMission"]);
			if (row == null)
				return "INVALID_MISSION";
			if (Int(mission, "bReward") != 0)
				return "ALREADY_MISSION_REWARD";
			if (Int(mission, "iValue") < Int(row, "Clear_Value_0"))
				return "NOT_CLEAR_MISSION";
			mission["bReward"] = 1L;
			c.Push("evtMission", mission["sKey"], mission);
			var rewards = new List<object>();
			HomeGive(c, rewards, "missionClear", (string)row["ClearRwd_Type"], (string)row["ClearRwd_Value"]);
			c.Push("evtRewards", rewards);
			return null;
		}

		// missionBoardClear(idMissionBoard): the user's board whose eight missions are all rewarded
		// gives its CompleteRWD, once, and the user moves on to its NextBoard.
		string Ch_missionBoardClear(Call c)
		{
			long idBoard = c.Long(0);
			Dictionary<string, object> row = Row("MissionBoard", "ID", idBoard);
			if (row == null || idBoard != MissionBoardNow(c))
				return "INVALID_MISSION";
			if (Record(c, "MissionBoard", idBoard) != null)
				return "ALREADY_MISSION_REWARD";
			for (int i = 0; i < 8; i++)
				if (Int(Record(c, "Mission", idBoard + "_" + Int(row, "MissionData_" + i)), "bReward") == 0)
					return "NOT_CLEAR_MISSION";
			var board = new Dictionary<string, object> { { "uidMissionBoard", ++_lastUid }, { "idMissionBoard", idBoard }, { "bReward", 1L } };
			Records(c, "MissionBoard")[idBoard.ToString()] = board;
			c.Push("evtMissionBoard", idBoard, board);
			var rewards = new List<object>();
			for (int i = 0; i < 3; i++)
				if (!string.IsNullOrEmpty((string)row["CompleteRWD_Type_" + i]))
					HomeGive(c, rewards, "missionBoardClear", (string)row["CompleteRWD_Type_" + i], (string)row["CompleteRWD_Value_" + i]);
			if (Int(row, "NextBoard") > 0)
				SetUser(c, new Dictionary<string, object> { { "iMission", Int(row, "NextBoard") } });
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
			if (!_presentCodes.TryGetValue(c.String(0), out idServant) || Int(c.account.user, "uidFbPresent") != 0)
				return "FB_CODE_INVALID";
			var rewards = new List<object>();
			HomeGive(c, rewards, "fbCode", "Servant", idServant.ToString());
			SetUser(c, new Dictionary<string, object> { { "uidFbPresent", ((List<object>)rewards[0])[2] }, { "iFbPresent", 1 } });
			c.Push("evtRewards", rewards);
			return null;
		}
	
		// ---- TopBar and BottomBar -----------------------------------------------------------------



	

		// A point drink (Effect 2/3 a share of the most, 4/5 an amount, its Value) restores action
		// (AP) or battle (MP) points up to the most.
		string UseDrink(Call c, Dictionary<string, object> row)
		{
			long effect = Int(row, "Effect");
			string kind = effect % 2 == 0 ? "AP" : "MP";
			long max = Int(c.account.user, "i" + kind + "Max"), value = (long)Convert.ToDouble(row["Value"]);
			long gain = effect <= 3 ? max * value / 100 : value;
			SetUser(c, new Dictionary<string, object> { { "i" + kind, Math.Min(max, Points(c, kind) + gain) }, { "i" + kind + "Sync", Now } });
			AddItem(c, Int(row, "ID"), -1);
			return null;
		}

	}
}
