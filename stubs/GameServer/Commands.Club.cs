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
			public readonly List<Raid> raids = new List<Raid>();
		}

		// A raid boss the club summoned: its record (evtRaid) and the battle all members fight.
		class Raid
		{
			public Dictionary<string, object> raid;
			public Dictionary<string, object> battle;
			public Dictionary<string, object> data;
		}

		const int Leader = 1, Manager = 2, Student = 3;

		readonly Dictionary<long, Club> _clubs = new Dictionary<long, Club>();
		// How often an account gained points of a kind ("enter", "write") in a club on a day.
		readonly Dictionary<string, long> _gains = new Dictionary<string, long>();
		// Student council points of accounts in no club.
		readonly Dictionary<long, long> _councilPoints = new Dictionary<long, long>();
		// Pushes for an account that its next club request carries (see Earn).
		readonly Dictionary<long, List<object[]>> _pending = new Dictionary<long, List<object[]>>();

		/// <summary>
		/// Test-side: what play earns and no request sets (a level, items the atelier makes, club
		/// points, or student council points out of a club, battle points), given to an account;
		/// its next club request carries the change to its client.
		/// </summary>
		public void Earn(long uid, int level, int idItem = 0, int count = 0, long point = 0, long mp = 0)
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
				if (mp > 0)
				{
					var fields = new Dictionary<string, object> { { "iMP", mp }, { "iMPMax", mp }, { "iMPSync", Now } };
					foreach (KeyValuePair<string, object> field in fields)
						a.user[field.Key] = field.Value;
					call.Push("evtUser", 0, fields);
				}
				Club club;
				if (point != 0 && _clubs.TryGetValue(Int(a.user, "uidGuild"), out club))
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

		long CouncilPoint(Account a)
		{
			long p;
			return _councilPoints.TryGetValue(a.uid, out p) ? p : 0;
		}

		// The club of the caller (flushing what Earn left for it), or null.
		Club MyClub(Call c)
		{
			Flush(c);
			Club club;
			return _clubs.TryGetValue(Int(c.account.user, "uidGuild"), out club) ? club : null;
		}

		static int ClassOf(Account a)
		{
			return (int)Int(a.user, "iGuildClass");
		}

		// The club record with its leader (GuildInfo), its count of members and their points.
		Dictionary<string, object> Info(Club club)
		{
			var info = new Dictionary<string, object>(club.guild);
			info["iMember"] = club.members.Count;
			info["iPoint"] = club.points.Values.Sum();
			info["master"] = FriendRecord(_accounts[Int(club.guild, "uidUser")], 0);
			return info;
		}

		Dictionary<string, object> Detail(Club club)
		{
			var users = club.members.Select(m => (object)new Dictionary<string, object> { { "iPoint", club.points[m] }, { "info", FriendRecord(_accounts[m], 0) } }).ToList();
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
			var fields = new Dictionary<string, object> { { "uidGuild", Int(club.guild, "uidGuild") }, { "iGuildClass", Student } };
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

		// A player leaves the club, and the club's raid feeds leave the player.
		void Leave(Call c, Club club, Account a)
		{
			var fields = new Dictionary<string, object> { { "uidGuild", 0 }, { "iGuildClass", 0 } };
			if (a == c.account)
				SetUser(c, fields);
			else
				SetOther(a, fields);
			foreach (Raid raid in club.raids)
				foreach (var feed in a.records["Feed"].Where(r => Int((Dictionary<string, object>)r.Value, "uidBattle") == Int(raid.battle, "uidBattle")).ToList())
				{
					a.records["Feed"].Remove(feed.Key);
					if (a == c.account)
						c.Push("evtFeed", long.Parse(feed.Key), null);
					else
						Pending(a).Add(new object[] { "evtFeed", long.Parse(feed.Key), null });
				}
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
			string key = c.account.uid + ":" + Int(club.guild, "uidGuild") + ":" + Today + ":" + kind;
			long count;
			_gains.TryGetValue(key, out count);
			if (point <= 0 || count >= dailyLimit)
				return;
			_gains[key] = count + 1;
			club.points[c.account.uid] += point;
			c.Push("evtGuildPoint", point);
		}

		// A reward of a data sheet row (RwdType, RwdValue, its least quantity), given and listed.
		void RowReward(Call c, string category, Dictionary<string, object> row, List<object> rewards)
		{
			string type = Text(row, "RwdType");
			long value = long.Parse(Text(row, "RwdValue"));
			long count = Int(row, "RwdQt_Min");
			switch (type)
			{
				case "Item":
					AddItem(c, (int)value, count);
					rewards.Add(new List<object> { category, type, value, count });
					break;
				case "Gold":
					SetUser(c, new Dictionary<string, object> { { "iGold", Int(c.account.user, "iGold") + value * Math.Max(count, 1) } });
					rewards.Add(new List<object> { category, type, value * Math.Max(count, 1) });
					break;
			}
		}

		static long DayFlag(Account a, string name)
		{
			object flag;
			return a.records["Flag"].TryGetValue(name, out flag) ? Int((Dictionary<string, object>)flag, "iValue") : -1;
		}

		void SendMessage(Account from, Account to, string text)
		{
			long key = ++_lastUid;
			long idServant = Int((Dictionary<string, object>)FriendRecord(from, 0)["leader"], "idServant");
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
			var item = c.account.records["Item"].Values.Cast<Dictionary<string, object>>().FirstOrDefault(i => Int(i, "idItem") == idItem && Int(i, "iCount") > 0);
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
			c.Push("evtGuildApply", club.applicants.Select(u => (object)new Dictionary<string, object> { { "user", FriendRecord(_accounts[u], 0) } }).ToList());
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
			if (Int(a.user, "uidGuild") != 0)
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
				.Select(club => (object)new Dictionary<string, object> { { "guild", Info(club) }, { "master", FriendRecord(_accounts[Int(club.guild, "uidUser")], 0) } }).ToList();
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
			var list = _accounts.Values.Where(a => a != c.account && Int(a.user, "uidGuild") == 0 && !club.invited.Contains(a.uid))
				.OrderByDescending(a => Int(a.user, "iLastLogin")).Take(ClubSetting("ClubInviteMax_User")).Select(a => (object)FriendRecord(a, 0)).ToList();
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
			if (Int(a.user, "uidGuild") != 0)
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
				.OrderByDescending(club => Int(club.guild, "uidGuild")).Take(ClubSetting("ClubApplyMax_Guild")).Select(club => (object)Info(club)).ToList());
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
			_clubs.Remove(Int(club.guild, "uidGuild"));
			Leave(c, club, c.account);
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
			int at = list.FindIndex(r => Int(r, key) == anchor);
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
				{ "idServant", ((Dictionary<string, object>)FriendRecord(c.account, 0)["leader"])["idServant"] }, { "sTitle", c.String(0) }, { "sContent", c.String(1) }, { "dCreate", Now },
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
			int at = club.board.FindIndex(r => Int(r, "uidGuildBoard") == c.Long(0));
			if (at < 0 || Int(club.board[at], "uidUser") != c.account.uid)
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
			if (DayFlag(c.account, "guildPointReward") == Today)
				return "ALREADY_GUILD_REWARD";
			SetFlag(c, "guildPointReward", Today);
			var rewards = new List<object>();
			long clubPoint = club.points.Values.Sum();
			var rank = Data.Sheet("ClubRank").FirstOrDefault(r => Int(r, "RankRange_Min") <= clubPoint && clubPoint <= Int(r, "RankRange_Max"));
			if (rank != null && club.points[c.account.uid] >= Int(club.guild, "iRewardHurdleMin"))
				foreach (var row in Data.Sheet("ClubRankRwd").Where(r => Int(r, "ClubRankRwdID") == Int(rank, "ClubRankRwdID")))
					RowReward(c, "guildPointReward", row, rewards);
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
			if (first ? DayFlag(c.account, flag) >= 0 : DayFlag(c.account, flag) == Today)
				return "ALREADY_GUILD_BONUS_REWARD";
			int type = club != null ? 0 : first ? 2 : 1;
			int min = ClubSetting(club != null ? "BonusCircleRwdPointMin" : first ? "StudentCouncilFirstRwdPoint" : "StudentCouncilRwdPointMin");
			long points = club != null ? club.points[c.account.uid] : CouncilPoint(c.account);
			if (points < min)
				return "NOT_ENOUGH_GUILD_POINT";
			SetFlag(c, flag, Today);
			var rewards = new List<object>();
			foreach (var row in Data.Sheet("ClubCircleRwdList").Where(r => Int(r, "BonusRWDType") == type))
				RowReward(c, "guildBonusCircleReward", row, rewards);
			c.Push("evtRewards", rewards);
			return null;
		}

		// guildRaidFeed(): the raid feeds of the caller's club, each member's own feed of each raid.
		string Ch_guildRaidFeed(Call c)
		{
			Club club = MyClub(c);
			if (club != null)
				foreach (Raid raid in club.raids)
					RaidFeed(c, raid);
			return null;
		}

		// The caller's feed of a raid (made when missing), pushed with the raid's battle.
		Dictionary<string, object> RaidFeed(Call c, Raid raid)
		{
			long uidBattle = Int(raid.battle, "uidBattle");
			c.account.records["Battle"][uidBattle.ToString()] = raid.battle;
			c.Push("evtBattle", uidBattle, raid.battle);
			foreach (KeyValuePair<string, object> r in c.account.records["Feed"])
			{
				var feed = (Dictionary<string, object>)r.Value;
				if (Int(feed, "uidBattle") != uidBattle)
					continue;
				c.Push("evtFeed", long.Parse(r.Key), feed);
				return feed;
			}
			var data = new Dictionary<string, object>(raid.data) { { "iCount", 0 }, { "iAttackHP", 0 } };
			long key = (long)AddRecord(c, "Feed", "uidFeed", new Dictionary<string, object>
			{
				{ "uidUser", c.account.uid }, { "idFeed", 3 }, { "iState", 2 }, { "iStart", Int(raid.raid, "iStart") }, { "iExpire", Int(raid.battle, "iExpire") },
				{ "uidBattle", uidBattle }, { "sData", Json.Write(data) },
			});
			return (Dictionary<string, object>)c.account.records["Feed"][key.ToString()];
		}

		// guildRaidSummon(idRaidList, level): a summon stone (an item of type 18 whose Value names
		// the boss list row, 0 any) calls up the row's boss (the first one for any) at that level
		// (its HP by the Boss sheet row of the boss's type and level) for RaidBattleExpireSec.
		string Ch_guildRaidSummon(Call c)
		{
			Club club = MyClub(c);
			if (club == null)
				return "INVALID_GUILD";
			long id = c.Long(0), level = c.Long(1);
			var stone = c.account.records["Item"].Values.Cast<Dictionary<string, object>>().FirstOrDefault(i =>
			{
				var row = Row("Item", "ID", Int(i, "idItem"));
				return Int(i, "iCount") > 0 && row != null && Int(row, "Type") == 18 && Convert.ToInt64(row["Value"]) == id;
			});
			var list = Data.Sheet("RaidList").FirstOrDefault(r => id == 0 || Int(r, "ID") == id);
			var enemy = list == null ? null : Row("Enemy", "ID", list["EnemyID"]);
			var boss = enemy == null ? null : Data.Sheet("Boss").FirstOrDefault(r => Int(r, "Type") == Int(enemy, "BossType") && Int(r, "LV") == level);
			if (stone == null)
				return "NOT_ENOUGH_ITEM";
			if (boss == null)
				return "INVALID_PARAM";
			AddItem(c, (int)Int(stone, "idItem"), -1);
			long uidRaid = ++_lastUid, uidBattle = ++_lastUid;
			long expire = Now + (long)(double.Parse(Data.Setting("RaidBattleExpireSec")) * 1000);
			var raid = new Raid();
			raid.raid = new Dictionary<string, object>
			{
				{ "uidRaid", uidRaid }, { "idEnemy", enemy["ID"] }, { "iLv", level }, { "iStatus", 0 }, { "iCnt", 0 }, { "uidRaidGuild", Int(club.guild, "uidGuild") }, { "iStart", Now },
			};
			raid.battle = new Dictionary<string, object>
			{
				{ "uidBattle", uidBattle }, { "iLeftHP", (long)(Int(enemy, "HP") * Convert.ToDouble(boss["IncRatio_HP"])) }, { "iExpire", expire },
				{ "attacks", new List<object>() }, { "friends", new List<object>() },
			};
			raid.data = new Dictionary<string, object>
			{
				{ "raid", uidRaid }, { "idEnemy", enemy["ID"] }, { "iLV", level }, { "idServant", Int(enemy, "ServantID") }, { "uidMember", c.account.uid },
			};
			club.raids.Add(raid);
			c.Push("evtRaid", uidRaid, raid.raid);
			RaidFeed(c, raid);
			return null;
		}

		// feedBattleRaid(uidFeed, [uidServants, ...], crystal): the raid team attacks the club's
		// raid boss, free up to RaidBattleAvailable times, then for RaidBattleCostCrystal crystals.
		// As a battle feed's fight: "rst", then the squads' attacks ("atk") and the boss's ("dmg")
		// in turn until one side has no HP; the damage stays with the raid's battle, which every
		// member fights, and a fallen boss ends every member's feed.
		string Ch_feedBattleRaid(Call c)
		{
			Club club = MyClub(c);
			if (club == null)
				return "INVALID_GUILD";
			object record;
			if (!c.account.records["Feed"].TryGetValue(c.Long(0).ToString(), out record))
				return "FEED_INVALID";
			var feed = (Dictionary<string, object>)record;
			var data = (Dictionary<string, object>)Json.Parse(Text(feed, "sData"));
			Raid raid = club.raids.FirstOrDefault(r => Int(r.raid, "uidRaid") == Int(data, "raid"));
			if (raid == null)
				return "FEED_INVALID";
			if (Int(raid.battle, "iLeftHP") <= 0 || Int(raid.battle, "iExpire") <= Now)
				return "BATTLE_DONE";
			var rows = new List<List<Dictionary<string, object>>>();
			foreach (IList squad in (IList)c.args[2])
			{
				var row = new List<Dictionary<string, object>>();
				foreach (object uid in squad)
				{
					object servant;
					if (!c.account.records["Servant"].TryGetValue(Convert.ToString(uid), out servant))
						return "SERVANT_INVALID";
					row.Add((Dictionary<string, object>)servant);
				}
				if (row.Count > 0)
					rows.Add(row);
			}
			if (rows.Count == 0)
				return "SERVANT_INVALID";
			var enemy = Row("Enemy", "ID", data["idEnemy"]);
			var boss = Data.Sheet("Boss").First(r => Int(r, "Type") == Int(enemy, "BossType") && Int(r, "LV") == Int(data, "iLV"));
			long cost = Int(boss, "MPCost");
			long mp = Points(c, "MP");
			if (mp < cost)
				return "MP_LACK";
			var user = new Dictionary<string, object> { { "iMP", mp - cost }, { "iMPSync", Now }, { "iLastBattle", Now } };
			if (c.Long(2) == 1)
			{
				long crystals = long.Parse(Data.Setting("RaidBattleCostCrystal"));
				if (Int(c.account.user, "iCrystal_google") < crystals)
					return "CRYSTAL_LACK";
				user["iCrystal_google"] = Int(c.account.user, "iCrystal_google") - crystals;
			}
			else if (Int(data, "iCount") >= long.Parse(Data.Setting("RaidBattleAvailable")))
				return "RAID_ENTER_LIMIT";
			SetUser(c, user);

			long enemyHP = Int(raid.battle, "iLeftHP"), damage;
			List<object> turns = Fight(rows, enemy, ref enemyHP, out damage);

			raid.battle["iLeftHP"] = enemyHP;
			var attacks = (List<object>)raid.battle["attacks"];
			var attack = attacks.Cast<Dictionary<string, object>>().FirstOrDefault(a => Int(a, "uidUser") == c.account.uid);
			if (attack == null)
			{
				attacks.Add(attack = new Dictionary<string, object> { { "uidUser", c.account.uid }, { "iAttackHP", 0L } });
				((List<object>)raid.battle["friends"]).Add(FriendRecord(c.account, 0));
				raid.raid["iCnt"] = attacks.Count;
			}
			attack["iAttackHP"] = Int(attack, "iAttackHP") + damage;
			c.Push("evtBattle", Int(raid.battle, "uidBattle"), raid.battle);
			data["iCount"] = Int(data, "iCount") + 1;
			data["iAttackHP"] = Int(data, "iAttackHP") + damage;
			feed["sData"] = Json.Write(data);
			if (enemyHP <= 0)
			{
				raid.raid["iStatus"] = 3;
				foreach (long m in club.members)
					foreach (KeyValuePair<string, object> r in _accounts[m].records["Feed"])
					{
						var other = (Dictionary<string, object>)r.Value;
						if (Int(other, "uidBattle") != Int(raid.battle, "uidBattle"))
							continue;
						other["iState"] = 4;
						if (m != c.account.uid)
							Pending(_accounts[m]).Add(new object[] { "evtFeed", long.Parse(r.Key), other });
					}
			}
			c.Push("evtFeed", c.Long(0), feed);
			c.Push("evtTurns", turns);
			c.Push("evtRewards", new List<object>());
			return null;
		}

		// A raid feed whose boss fell in a fight the user was in: the boss's card and the reward of
		// the user's place by damage (the Raid sheet row of the level: RWD_1st, _2nd, _3rd for the
		// rest).
		void RaidFeedReward(Call c, Dictionary<string, object> data, List<object> rewards)
		{
			Dictionary<string, object> battle = Record(c, "Battle", Int(data, "uidBattle"));
			if (Int(data, "iState") != 4 || Int(data, "iAttackHP") <= 0 || battle == null)
				return;
			var attacks = ((List<object>)battle["attacks"]).Cast<Dictionary<string, object>>();
			int place = attacks.Count(a => Int(a, "iAttackHP") > Int(data, "iAttackHP"));
			long uidServant = NewServant(c, Int(data, "idServant"));
			rewards.Add(new List<object> { "feedReward", "Servant", uidServant });
			var row = Row("Raid", "RaidLV", Int(data, "iLV"));
			string rank = new[] { "1st", "2nd", "3rd" }[Math.Min(place, 2)];
			if (row != null)
				RowReward(c, "feedReward", new Dictionary<string, object>
				{
					{ "RwdType", row["RWD_" + rank + "_Type"] }, { "RwdValue", row["RWD_" + rank + "_Value"] }, { "RwdQt_Min", 1 },
				}, rewards);
		}

	}
}
