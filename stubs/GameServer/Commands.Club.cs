// Part of the game server stand-in: the club (guild) commands of the club screens. The server
// keeps each club in memory (its record, members with their club points, applicants, invitations,
// board and log) and a member's club and class (1 leader, 2 manager, 3 student) in the member's
// user record; it pushes the club records through the client's evtGuildXxx handlers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Server
	{
		class Club
		{
			public Dictionary<string, object> guild;
			public readonly List<long> members = new List<long>();
			public readonly Dictionary<long, long> points = new Dictionary<long, long>();
			public readonly List<long> applicants = new List<long>();
			public readonly List<long> invited = new List<long>();
			public readonly List<Dictionary<string, object>> board = new List<Dictionary<string, object>>();
			public readonly List<Dictionary<string, object>> log = new List<Dictionary<string, object>>();
		}

		const int Leader = 1, Manager = 2, Student = 3;

		readonly Dictionary<long, Club> _clubs = new Dictionary<long, Club>();
		// How often an account gained points of a kind ("enter", "write") in a club on a day.
		readonly Dictionary<string, long> _gains = new Dictionary<string, long>();
		// Student council points of accounts in no club.
		readonly Dictionary<long, long> _councilPoints = new Dictionary<long, long>();
		// Pushes for an account that its next club request carries (see Give).
		readonly Dictionary<long, List<object[]>> _pending = new Dictionary<long, List<object[]>>();

		/// <summary>
		/// Test-side: what play earns and no request sets (a level, items the atelier makes, club
		/// points, or student council points out of a club), given to an account; its next club
		/// request carries the change to its client.
		/// </summary>
		public void Give(long uid, int level, int idItem = 0, int count = 0, long point = 0)
		{
			lock (_lock)
			{
				Account a = _accounts[uid];
				var call = new Call(new List<object>()) { account = a };
				if (level > 0)
				{
					a.user["iLV"] = level;
					call.Push("evtUser", 0, new Dictionary<string, object> { { "iLV", level } });
				}
				if (idItem != 0)
					AddItem(call, idItem, count);
				Club club;
				if (point != 0 && _clubs.TryGetValue(Get(a.user, "uidGuild"), out club))
				{
					club.points[uid] += point;
					call.Push("evtGuildPoint", point);
				}
				else if (point != 0)
				{
					_councilPoints[uid] = CouncilPoint(a) + point;
					call.Push("evtStudentCouncilPoint", new Dictionary<string, object> { { "iPoint", _councilPoints[uid] } });
				}
				foreach (IList e in (IList)call.Reply(null)["events"])
					Pending(a).Add(e.Cast<object>().ToArray());
			}
		}

		List<object[]> Pending(Account a)
		{
			if (!_pending.ContainsKey(a.uid))
				_pending[a.uid] = new List<object[]>();
			return _pending[a.uid];
		}

		// Sets fields of another player's user record; that player's next club request pushes them.
		void SetOther(Account a, Dictionary<string, object> fields)
		{
			foreach (KeyValuePair<string, object> field in fields)
				a.user[field.Key] = field.Value;
			Pending(a).Add(new object[] { "evtUser", 0, fields });
		}

		void Flush(Call c)
		{
			List<object[]> events;
			if (!_pending.TryGetValue(c.account.uid, out events))
				return;
			_pending.Remove(c.account.uid);
			foreach (object[] e in events)
				c.Push((string)e[0], e.Skip(1).ToArray());
		}

		static long Get(Dictionary<string, object> record, string field)
		{
			object v;
			return record.TryGetValue(field, out v) && v != null ? Convert.ToInt64(v) : 0;
		}

		static string Text(Dictionary<string, object> record, string field)
		{
			object v;
			return record.TryGetValue(field, out v) && v != null ? Convert.ToString(v) : string.Empty;
		}

		static int ClubSetting(string key)
		{
			foreach (Dictionary<string, object> row in Data.Sheet("ClubSetting"))
				if ((string)row["Key"] == key)
					return int.Parse((string)row["Value"]);
			return 0;
		}

		// The day number and weekday the client reckons by (serverOffsetTimeDay, serverDayOfWeek).
		static long Day { get { return (Now + (long)(double.Parse(Data.Setting("TimeOffsetHour") ?? "0") * 3600000)) / 86400000L; } }

		long CouncilPoint(Account a)
		{
			long p;
			return _councilPoints.TryGetValue(a.uid, out p) ? p : 0;
		}

		// The club of the caller (flushing what Give left for it), or null.
		Club MyClub(Call c)
		{
			Flush(c);
			Club club;
			return _clubs.TryGetValue(Get(c.account.user, "uidGuild"), out club) ? club : null;
		}

		static int ClassOf(Account a)
		{
			return (int)Get(a.user, "iGuildClass");
		}

		// A player as the client's Friend record shows one.
		Dictionary<string, object> Friend(Account a)
		{
			var leader = new Dictionary<string, object> { { "idServant", 0 }, { "iLV", 0 } };
			object servant;
			if (a.records["Servant"].TryGetValue(Get(a.user, "uidLeader").ToString(), out servant))
			{
				leader["idServant"] = Get((Dictionary<string, object>)servant, "idServant");
				leader["iLV"] = Get((Dictionary<string, object>)servant, "iLV");
			}
			return new Dictionary<string, object>
			{
				{ "uidFriend", a.uid }, { "sName", Text(a.user, "sName") }, { "iLastLogin", Get(a.user, "iLastLogin") },
				{ "sGreeting", Text(a.user, "sGreeting") }, { "iLV", Get(a.user, "iLV") }, { "uidGuild", Get(a.user, "uidGuild") },
				{ "iGuildClass", Get(a.user, "iGuildClass") }, { "idTrophyItem", Get(a.user, "idTrophyItem") }, { "leader", leader },
			};
		}

		// The club record with its leader (GuildInfo), its count of members and their points.
		Dictionary<string, object> Info(Club club)
		{
			var info = new Dictionary<string, object>(club.guild);
			info["iMember"] = club.members.Count;
			info["iPoint"] = club.points.Values.Sum();
			info["master"] = Friend(_accounts[Get(club.guild, "uidUser")]);
			return info;
		}

		Dictionary<string, object> Detail(Club club)
		{
			var users = club.members.Select(m => (object)new Dictionary<string, object> { { "iPoint", club.points[m] }, { "info", Friend(_accounts[m]) } }).ToList();
			return new Dictionary<string, object> { { "guild", Info(club) }, { "users", users } };
		}

		void Log(Club club, Account a, string type, string d0 = "", string d1 = "")
		{
			club.log.Insert(0, new Dictionary<string, object>
			{
				{ "uidGuildLog", ++_lastUid }, { "uidUser", a.uid }, { "sType", type }, { "dCreate", Now }, { "d0", d0 }, { "d1", d1 },
			});
		}

		// A player joins as a student; the caller's record is pushed now, another's on its next request.
		void Join(Call c, Club club, Account a)
		{
			var fields = new Dictionary<string, object> { { "uidGuild", Get(club.guild, "uidGuild") }, { "iGuildClass", Student } };
			if (a == c.account)
				SetUser(c, fields);
			else
				SetOther(a, fields);
			club.members.Add(a.uid);
			club.points[a.uid] = 0;
			foreach (Club other in _clubs.Values)
			{
				other.applicants.Remove(a.uid);
				other.invited.Remove(a.uid);
			}
			Log(club, a, "guildJoin", Text(a.user, "sName"));
		}

		void Leave(Call c, Club club, Account a)
		{
			var fields = new Dictionary<string, object> { { "uidGuild", 0 }, { "iGuildClass", 0 } };
			if (a == c.account)
				SetUser(c, fields);
			else
				SetOther(a, fields);
			club.members.Remove(a.uid);
			club.points.Remove(a.uid);
		}

		// The caller's club when the caller's class is at most maxClass (1 leader, 2 managers too).
		Club Staff(Call c, int maxClass, out string error)
		{
			Club club = MyClub(c);
			error = club == null ? "INVALID_GUILD" : ClassOf(c.account) > maxClass ? "GUILD_NO_AUTHORITY" : null;
			return error == null ? club : null;
		}

		// A member of the caller's club, by uid.
		Account Member(Club club, long uid)
		{
			return club.members.Contains(uid) ? _accounts[uid] : null;
		}

		// Adds club points of a kind (enter, write) up to its daily limit, and pushes the gain.
		void Gain(Call c, Club club, string kind, int point, int dailyLimit)
		{
			string key = c.account.uid + ":" + Get(club.guild, "uidGuild") + ":" + Day + ":" + kind;
			long count;
			_gains.TryGetValue(key, out count);
			if (point <= 0 || count >= dailyLimit)
				return;
			_gains[key] = count + 1;
			club.points[c.account.uid] += point;
			c.Push("evtGuildPoint", point);
		}

		void AddItem(Call c, int idItem, long count)
		{
			foreach (KeyValuePair<string, object> r in c.account.records["Item"])
			{
				var item = (Dictionary<string, object>)r.Value;
				if (Get(item, "idItem") != idItem)
					continue;
				item["iCount"] = Get(item, "iCount") + count;
				c.Push("evtItem", long.Parse(r.Key), item);
				return;
			}
			AddRecord(c, "Item", "uidItem", new Dictionary<string, object> { { "uidUser", c.account.uid }, { "idItem", idItem }, { "iCount", count } });
		}

		// A reward of a data sheet row (RwdType, RwdValue, its least quantity), given and listed.
		void Reward(Call c, string category, Dictionary<string, object> row, List<object> rewards)
		{
			string type = Text(row, "RwdType");
			long value = long.Parse(Text(row, "RwdValue"));
			long count = Get(row, "RwdQt_Min");
			switch (type)
			{
				case "Item":
					AddItem(c, (int)value, count);
					rewards.Add(new List<object> { category, type, value, count });
					break;
				case "Gold":
					SetUser(c, new Dictionary<string, object> { { "iGold", Get(c.account.user, "iGold") + value * Math.Max(count, 1) } });
					rewards.Add(new List<object> { category, type, value * Math.Max(count, 1) });
					break;
			}
		}

		void SetFlag(Call c, string name, long value)
		{
			var flag = new Dictionary<string, object> { { "sFlag", name }, { "iValue", value } };
			c.account.records["Flag"][name] = flag;
			c.Push("evtFlag", name, flag);
		}

		static long Flag(Account a, string name)
		{
			object flag;
			return a.records["Flag"].TryGetValue(name, out flag) ? Get((Dictionary<string, object>)flag, "iValue") : -1;
		}

		void SendMessage(Account from, Account to, string text)
		{
			long key = ++_lastUid;
			long idServant = Get((Dictionary<string, object>)Friend(from)["leader"], "idServant");
			var msg = new Dictionary<string, object>
			{
				{ "uidMsg", key }, { "iDate", Now }, { "uidSender", from.uid }, { "idServant", idServant }, { "sName", Text(from.user, "sName") }, { "sMsg", text },
			};
			to.records["Msg"][key.ToString()] = msg;
			Pending(to).Add(new object[] { "evtMsg", key, msg });
		}

		// guildCreate(name): the club opening item is spent.
		string Ch_guildCreate(Call c)
		{
			if (MyClub(c) != null)
				return "ALREADY_GUILD";
			int idItem = ClubSetting("ClubOpenItemID");
			var item = c.account.records["Item"].Values.Cast<Dictionary<string, object>>().FirstOrDefault(i => Get(i, "idItem") == idItem && Get(i, "iCount") > 0);
			if (item == null)
				return "NOT_ENOUGH_ITEM";
			AddItem(c, idItem, -1);
			long uidGuild = ++_lastUid;
			var club = new Club();
			club.guild = new Dictionary<string, object>
			{
				{ "uidGuild", uidGuild }, { "uidUser", c.account.uid }, { "sName", c.String(0) }, { "sNotice", string.Empty }, { "sGreeting", string.Empty },
				{ "iRewardHurdleMin", 0 }, { "idMark", ClubSetting("ClubDefaultEmblemMark") }, { "idFlag", ClubSetting("ClubDefaultEmblemFlag") },
				{ "iLeague", 0 }, { "rank", 0 }, { "diff", 0 },
			};
			_clubs[uidGuild] = club;
			club.members.Add(c.account.uid);
			club.points[c.account.uid] = 0;
			SetUser(c, new Dictionary<string, object> { { "uidGuild", uidGuild }, { "iGuildClass", Leader } });
			Log(club, c.account, "guildCreate", c.String(0));
			return null;
		}

		// guildInfoDetail(uidGuild)
		string Ch_guildInfoDetail(Call c)
		{
			MyClub(c);
			Club club;
			if (!_clubs.TryGetValue(c.Long(0), out club))
				return "INVALID_GUILD";
			c.Push("evtGuildInfoDetail", Detail(club));
			return null;
		}

		// guildInfo(uidGuild)
		string Ch_guildInfo(Call c)
		{
			MyClub(c);
			Club club;
			if (!_clubs.TryGetValue(c.Long(0), out club))
				return "INVALID_GUILD";
			c.Push("evtGuildInfo", Info(club));
			return null;
		}

		// guildEnter(): the day's points for entering the club.
		string Ch_guildEnter(Call c)
		{
			Club club = MyClub(c);
			if (club == null)
				return "INVALID_GUILD";
			Gain(c, club, "enter", ClubSetting("ClubPoint_Enter"), ClubSetting("ClubPoint_Enter_DailyLimit"));
			return null;
		}

		// guildNameSet(name)
		string Ch_guildNameSet(Call c)
		{
			string error;
			Club club = Staff(c, Leader, out error);
			if (club == null)
				return error;
			club.guild["sName"] = c.String(0);
			Log(club, c.account, "guildNameSet", c.String(0));
			return null;
		}

		// guildMark(idMark)
		string Ch_guildMark(Call c)
		{
			string error;
			Club club = Staff(c, Leader, out error);
			if (club == null)
				return error;
			club.guild["idMark"] = c.Long(0);
			return null;
		}

		// guildRewardHurdleMin(point): the least points a member needs for the rank reward.
		string Ch_guildRewardHurdleMin(Call c)
		{
			string error;
			Club club = Staff(c, Leader, out error);
			if (club == null)
				return error;
			if (c.Long(0) < 0 || c.Long(0) > ClubSetting("ClubRankRwdHurdleMax"))
				return "INVALID_PARAM";
			club.guild["iRewardHurdleMin"] = c.Long(0);
			c.Push("evtGuildInfoDetail", Detail(club));
			return null;
		}

		// guildGreeting(text)
		string Ch_guildGreeting(Call c)
		{
			string error;
			Club club = Staff(c, Manager, out error);
			if (club == null)
				return error;
			club.guild["sGreeting"] = c.String(0);
			c.Push("evtGuildInfoDetail", Detail(club));
			return null;
		}

		// guildNotice(text)
		string Ch_guildNotice(Call c)
		{
			string error;
			Club club = Staff(c, Leader, out error);
			if (club == null)
				return error;
			club.guild["sNotice"] = c.String(0);
			return null;
		}

		// guildApplyList(): the players who asked to join the caller's club.
		string Ch_guildApplyList(Call c)
		{
			string error;
			Club club = Staff(c, Manager, out error);
			if (club == null)
				return error;
			c.Push("evtGuildApply", club.applicants.Select(u => (object)new Dictionary<string, object> { { "user", Friend(_accounts[u]) } }).ToList());
			return null;
		}

		// guildApplyReq(uidGuild)
		string Ch_guildApplyReq(Call c)
		{
			if (MyClub(c) != null)
				return "ALREADY_GUILD";
			Club club;
			if (!_clubs.TryGetValue(c.Long(0), out club))
				return "INVALID_GUILD";
			if (club.applicants.Contains(c.account.uid))
				return "ALREADY_GUILD_APPLY";
			if (club.applicants.Count >= ClubSetting("ClubApplyMax_Guild"))
				return "GUILD_APPLY_FULL";
			club.applicants.Add(c.account.uid);
			return null;
		}

		// guildApplyAccept(uidUser)
		string Ch_guildApplyAccept(Call c)
		{
			string error;
			Club club = Staff(c, Manager, out error);
			if (club == null)
				return error;
			if (!club.applicants.Contains(c.Long(0)))
				return "INVALID_PARAM";
			Account a = _accounts[c.Long(0)];
			club.applicants.Remove(a.uid);
			if (Get(a.user, "uidGuild") != 0)
				return "ALREADY_GUILD";
			if (club.members.Count >= ClubSetting("ClubMemberMax"))
				return "GUILD_MEMBER_FULL";
			Join(c, club, a);
			return null;
		}

		// guildApplyRefuse([uidUser...])
		string Ch_guildApplyRefuse(Call c)
		{
			string error;
			Club club = Staff(c, Manager, out error);
			if (club == null)
				return error;
			foreach (object uid in (IList)c.args[1])
				club.applicants.Remove(Convert.ToInt64(uid));
			return null;
		}

		// guildInviteList(): the clubs that invited the caller.
		string Ch_guildInviteList(Call c)
		{
			MyClub(c);
			var list = _clubs.Values.Where(club => club.invited.Contains(c.account.uid))
				.Select(club => (object)new Dictionary<string, object> { { "guild", Info(club) }, { "master", Friend(_accounts[Get(club.guild, "uidUser")]) } }).ToList();
			c.Push("evtGuildInvite", list);
			return null;
		}

		// guildInviteRecommand(): players in no club the caller's club may invite, the last seen first.
		string Ch_guildInviteRecommand(Call c)
		{
			string error;
			Club club = Staff(c, Manager, out error);
			if (club == null)
				return error;
			var list = _accounts.Values.Where(a => a != c.account && Get(a.user, "uidGuild") == 0 && !club.invited.Contains(a.uid))
				.OrderByDescending(a => Get(a.user, "iLastLogin")).Take(ClubSetting("ClubInviteMax_User")).Select(a => (object)Friend(a)).ToList();
			c.Push("evtGuildInviteRecommand", list);
			return null;
		}

		// guildInviteReq(uidUser)
		string Ch_guildInviteReq(Call c)
		{
			string error;
			Club club = Staff(c, Manager, out error);
			if (club == null)
				return error;
			Account a;
			if (!_accounts.TryGetValue(c.Long(0), out a))
				return "USER_INVALID";
			if (Get(a.user, "uidGuild") != 0)
				return "ALREADY_GUILD";
			if (!club.invited.Contains(a.uid))
				club.invited.Add(a.uid);
			return null;
		}

		// guildInviteAccept(uidGuild)
		string Ch_guildInviteAccept(Call c)
		{
			if (MyClub(c) != null)
				return "ALREADY_GUILD";
			Club club;
			if (!_clubs.TryGetValue(c.Long(0), out club) || !club.invited.Contains(c.account.uid))
				return "INVALID_GUILD";
			if (club.members.Count >= ClubSetting("ClubMemberMax"))
				return "GUILD_MEMBER_FULL";
			Join(c, club, c.account);
			return null;
		}

		// guildInviteRefuse([uidGuild...])
		string Ch_guildInviteRefuse(Call c)
		{
			MyClub(c);
			foreach (object uid in (IList)c.args[1])
			{
				Club club;
				if (_clubs.TryGetValue(Convert.ToInt64(uid), out club))
					club.invited.Remove(c.account.uid);
			}
			return null;
		}

		// guildApplySearch(name): clubs whose name holds the text.
		string Ch_guildApplySearch(Call c)
		{
			MyClub(c);
			string name = c.String(0) ?? string.Empty;
			c.Push("evtGuildApplySearch", _clubs.Values.Where(club => Text(club.guild, "sName").Contains(name)).Select(club => (object)Info(club)).ToList());
			return null;
		}

		// guildApplyRecommand(): clubs with room for one more, the newest first.
		string Ch_guildApplyRecommand(Call c)
		{
			MyClub(c);
			c.Push("evtGuildApplyRecommand", _clubs.Values.Where(club => club.members.Count < ClubSetting("ClubMemberMax"))
				.OrderByDescending(club => Get(club.guild, "uidGuild")).Take(ClubSetting("ClubApplyMax_Guild")).Select(club => (object)Info(club)).ToList());
			return null;
		}

		// guildDropOut(): a member leaves; the leader cannot.
		string Ch_guildDropOut(Call c)
		{
			Club club = MyClub(c);
			if (club == null)
				return "INVALID_GUILD";
			if (ClassOf(c.account) == Leader)
				return "GUILD_LEADER_CANT_DROPOUT";
			Leave(c, club, c.account);
			Log(club, c.account, "guildDropOut", Text(c.account.user, "sName"));
			return null;
		}

		// guildKickOut(uidUser, message): the member leaves the club and gets the message.
		string Ch_guildKickOut(Call c)
		{
			string error;
			Club club = Staff(c, Manager, out error);
			if (club == null)
				return error;
			Account a = Member(club, c.Long(0));
			if (a == null || a == c.account || ClassOf(a) <= ClassOf(c.account))
				return "GUILD_NO_AUTHORITY";
			Leave(c, club, a);
			SendMessage(c.account, a, c.String(1));
			Log(club, c.account, "guildKickOut", Text(a.user, "sName"));
			return null;
		}

		// guildDelete(): the leader closes a club with no other member.
		string Ch_guildDelete(Call c)
		{
			string error;
			Club club = Staff(c, Leader, out error);
			if (club == null)
				return error;
			if (club.members.Count > 1)
				return "GUILD_MEMBER_EXIST";
			_clubs.Remove(Get(club.guild, "uidGuild"));
			SetUser(c, new Dictionary<string, object> { { "uidGuild", 0 }, { "iGuildClass", 0 } });
			return null;
		}

		// guildLeader(uidUser): the member and the leader swap classes.
		string Ch_guildLeader(Call c)
		{
			string error;
			Club club = Staff(c, Leader, out error);
			if (club == null)
				return error;
			Account a = Member(club, c.Long(0));
			if (a == null || a == c.account)
				return "INVALID_PARAM";
			SetUser(c, new Dictionary<string, object> { { "iGuildClass", ClassOf(a) } });
			SetOther(a, new Dictionary<string, object> { { "iGuildClass", Leader } });
			club.guild["uidUser"] = a.uid;
			Log(club, c.account, "guildLeader", Text(a.user, "sName"));
			return null;
		}

		// guildManager(uidUser): a student becomes a manager, up to ClubManagerMaxCount.
		string Ch_guildManager(Call c)
		{
			string error;
			Club club = Staff(c, Leader, out error);
			if (club == null)
				return error;
			Account a = Member(club, c.Long(0));
			if (a == null || ClassOf(a) != Student)
				return "INVALID_PARAM";
			if (club.members.Count(m => ClassOf(_accounts[m]) == Manager) >= ClubSetting("ClubManagerMaxCount"))
				return "GUILD_MANAGER_FULL";
			SetOther(a, new Dictionary<string, object> { { "iGuildClass", Manager } });
			Log(club, c.account, "guildManager", Text(a.user, "sName"));
			c.Push("evtGuildInfoDetail", Detail(club));
			return null;
		}

		// guildManagerKickOut(uidUser): a manager becomes a student again.
		string Ch_guildManagerKickOut(Call c)
		{
			string error;
			Club club = Staff(c, Leader, out error);
			if (club == null)
				return error;
			Account a = Member(club, c.Long(0));
			if (a == null || ClassOf(a) != Manager)
				return "INVALID_PARAM";
			SetOther(a, new Dictionary<string, object> { { "iGuildClass", Student } });
			Log(club, c.account, "guildManagerKickOut", Text(a.user, "sName"));
			c.Push("evtGuildInfoDetail", Detail(club));
			return null;
		}

		// sendGuildMsg(message): a message to each other member.
		string Ch_sendGuildMsg(Call c)
		{
			string error;
			Club club = Staff(c, Manager, out error);
			if (club == null)
				return error;
			foreach (long m in club.members.Where(m => m != c.account.uid))
				SendMessage(c.account, _accounts[m], c.String(0));
			SetUser(c, new Dictionary<string, object> { { "iMsgDate", Now } });
			return null;
		}

		// Board and log pages, newest first: from the newest (anchor 0), older than the anchor
		// ("prev") or newer than it ("next").
		static List<object> Page(List<Dictionary<string, object>> list, string key, long anchor, string direction, int count)
		{
			int at = list.FindIndex(r => Get(r, key) == anchor);
			if (anchor == 0)
				return list.Take(count).Cast<object>().ToList();
			if (at < 0)
				return new List<object>();
			if (direction == "prev")
				return list.Skip(at + 1).Take(count).Cast<object>().ToList();
			return list.Take(at).Skip(Math.Max(0, at - count)).Cast<object>().ToList();
		}

		// guildBoardList(anchor, direction, count)
		string Ch_guildBoardList(Call c)
		{
			Club club = MyClub(c);
			if (club == null)
				return "INVALID_GUILD";
			c.Push("evtGuildBoardList", c.Long(0), c.String(1), Page(club.board, "uidGuildBoard", c.Long(0), c.String(1), (int)c.Long(2)));
			return null;
		}

		// guildLogList(anchor, direction, count)
		string Ch_guildLogList(Call c)
		{
			Club club = MyClub(c);
			if (club == null)
				return "INVALID_GUILD";
			c.Push("evtGuildLogList", c.Long(0), c.String(1), Page(club.log, "uidGuildLog", c.Long(0), c.String(1), (int)c.Long(2)));
			return null;
		}

		// guildBoardWrite(title, content): the day's points for writing.
		string Ch_guildBoardWrite(Call c)
		{
			Club club = MyClub(c);
			if (club == null)
				return "INVALID_GUILD";
			club.board.Insert(0, new Dictionary<string, object>
			{
				{ "uidGuildBoard", ++_lastUid }, { "uidUser", c.account.uid }, { "sName", Text(c.account.user, "sName") },
				{ "idServant", ((Dictionary<string, object>)Friend(c.account)["leader"])["idServant"] }, { "sTitle", c.String(0) }, { "sContent", c.String(1) }, { "dCreate", Now },
			});
			Gain(c, club, "write", ClubSetting("ClubPoint_Write"), ClubSetting("ClubPoint_Write_DailyLimit"));
			return null;
		}

		// guildBoardDelete(uidGuildBoard): the writer's own post.
		string Ch_guildBoardDelete(Call c)
		{
			Club club = MyClub(c);
			if (club == null)
				return "INVALID_GUILD";
			int at = club.board.FindIndex(r => Get(r, "uidGuildBoard") == c.Long(0));
			if (at < 0 || Get(club.board[at], "uidUser") != c.account.uid)
				return "INVALID_PARAM";
			club.board.RemoveAt(at);
			return null;
		}

		// guildPointReward(): the week's rank reward of the club's rank (ClubRank, ClubRankRwd),
		// for a member with at least the club's least points; once a day (flag guildPointReward).
		string Ch_guildPointReward(Call c)
		{
			Club club = MyClub(c);
			if (club == null)
				return "INVALID_GUILD";
			if (Flag(c.account, "guildPointReward") == Day)
				return "ALREADY_GUILD_REWARD";
			SetFlag(c, "guildPointReward", Day);
			var rewards = new List<object>();
			long clubPoint = club.points.Values.Sum();
			var rank = Data.Sheet("ClubRank").FirstOrDefault(r => Get(r, "RankRange_Min") <= clubPoint && clubPoint <= Get(r, "RankRange_Max"));
			if (rank != null && club.points[c.account.uid] >= Get(club.guild, "iRewardHurdleMin"))
				foreach (var row in Data.Sheet("ClubRankRwd").Where(r => Get(r, "ClubRankRwdID") == Get(rank, "ClubRankRwdID")))
					Reward(c, "guildPointReward", row, rewards);
			c.Push("evtRewards", rewards);
			return null;
		}

		// guildBonusCircleReward([first]): the bonus rewards (ClubCircleRwdList) of a member (type
		// 0), of a player in no club (type 1) or that player's first reward (type 2), once a day.
		string Ch_guildBonusCircleReward(Call c)
		{
			Club club = MyClub(c);
			bool first = c.args.Count > 1 && c.Long(0) == 1;
			string flag = first ? "studentCouncilFirstReward" : "guildBonusCircleReward";
			if (first ? Flag(c.account, flag) >= 0 : Flag(c.account, flag) == Day)
				return "ALREADY_GUILD_BONUS_REWARD";
			int type = club != null ? 0 : first ? 2 : 1;
			int min = ClubSetting(club != null ? "BonusCircleRwdPointMin" : first ? "StudentCouncilFirstRwdPoint" : "StudentCouncilRwdPointMin");
			long points = club != null ? club.points[c.account.uid] : CouncilPoint(c.account);
			if (points < min)
				return "NOT_ENOUGH_GUILD_POINT";
			SetFlag(c, flag, Day);
			var rewards = new List<object>();
			foreach (var row in Data.Sheet("ClubCircleRwdList").Where(r => Get(r, "BonusRWDType") == type))
				Reward(c, "guildBonusCircleReward", row, rewards);
			c.Push("evtRewards", rewards);
			return null;
		}

		// guildRaidFeed(): the raid feeds of the caller's club.
		string Ch_guildRaidFeed(Call c)
		{
			MyClub(c);
			return null;
		}

		// clientDataSet(json): the client's own data, kept as it sends it.
		string Ch_clientDataSet(Call c)
		{
			c.account.user["sClientData"] = c.String(0);
			return null;
		}

		// friendInfo(uidUser): a player's profile, when there is one.
		string Ch_friendInfo(Call c)
		{
			Account a;
			if (_accounts.TryGetValue(c.Long(0), out a))
				c.Push("evtFriendInfo", a.uid, Friend(a));
			return null;
		}
	}
}
