// Part of the game server stand-in: the commands of the social screens (friends, messages, mates,
// elections, mileage ranking). What one player does to another is written into the other
// account's records, which its client gets when it next joins.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public partial class Server
	{
		static long Number(Dictionary<string, object> record, string key)
		{
			object value;
			return record.TryGetValue(key, out value) && value != null ? Convert.ToInt64(value) : 0;
		}

		// The player as another player sees it (LSHandler.Friend), with the trust the viewer gives.
		Dictionary<string, object> FriendRecord(Account a, long trust)
		{
			var leader = new Dictionary<string, object> { { "idServant", 0 }, { "iLV", 0 } };
			object servant;
			if (a.records["Servant"].TryGetValue(Number(a.user, "uidLeader").ToString(), out servant))
			{
				leader["idServant"] = Number((Dictionary<string, object>)servant, "idServant");
				leader["iLV"] = Number((Dictionary<string, object>)servant, "iLV");
			}
			object name, greeting;
			a.user.TryGetValue("sName", out name);
			a.user.TryGetValue("sGreeting", out greeting);
			return new Dictionary<string, object>
			{
				{ "uidFriend", a.uid }, { "iTrust", trust }, { "sName", name }, { "sGreeting", greeting ?? string.Empty },
				{ "iLV", Number(a.user, "iLV") }, { "iLastLogin", Number(a.user, "iLastLogin") }, { "uidGuild", Number(a.user, "uidGuild") },
				{ "iGuildClass", Number(a.user, "iGuildClass") }, { "idTrophyItem", Number(a.user, "idTrophyItem") }, { "leader", leader },
			};
		}

		Dictionary<string, object> FriendOf(Account a, long uid)
		{
			object friend;
			return a.records["Friend"].TryGetValue(uid.ToString(), out friend) ? (Dictionary<string, object>)friend : null;
		}

		// friendInfo(uidFriend): the player of that uid (evtFriendInfo); none when there is no such player.
		string Ch_friendInfo(Call c)
		{
			Account other;
			if (_accounts.TryGetValue(c.Long(0), out other))
			{
				Dictionary<string, object> friend = FriendOf(c.account, other.uid);
				c.Push("evtFriendInfo", other.uid, FriendRecord(other, friend == null ? 0 : Number(friend, "iTrust")));
			}
			return null;
		}

		// friendRequest(uidFriend): the other player gets a request from this one (iTrust 0).
		string Ch_friendRequest(Call c)
		{
			Account other;
			if (!_accounts.TryGetValue(c.Long(0), out other) || other == c.account)
				return "INVALID_PARAM";
			if (FriendOf(other, c.account.uid) == null)
				other.records["Friend"][c.account.uid.ToString()] = FriendRecord(c.account, 0);
			return null;
		}

		// friendAccept(uidFriend): a request to this player becomes a friendship on both sides.
		string Ch_friendAccept(Call c)
		{
			Account other;
			Dictionary<string, object> friend = FriendOf(c.account, c.Long(0));
			if (friend == null || !_accounts.TryGetValue(c.Long(0), out other))
				return "INVALID_PARAM";
			friend = FriendRecord(other, 1);
			c.account.records["Friend"][other.uid.ToString()] = friend;
			other.records["Friend"][c.account.uid.ToString()] = FriendRecord(c.account, 1);
			c.Push("evtFriend", other.uid, friend);
			return null;
		}

		// friendDismiss(uidFriend): a friend, or a request to this player, is removed on both sides.
		string Ch_friendDismiss(Call c)
		{
			if (FriendOf(c.account, c.Long(0)) == null)
				return "INVALID_PARAM";
			c.account.records["Friend"].Remove(c.String(0));
			Account other;
			if (_accounts.TryGetValue(c.Long(0), out other))
				other.records["Friend"].Remove(c.account.uid.ToString());
			c.Push("evtFriend", c.Long(0), null);
			return null;
		}

		// sendMsg(uidFriend, msg): a message from this player in the other player's box; the
		// sender's last message time is now.
		string Ch_sendMsg(Call c)
		{
			Account other;
			if (!_accounts.TryGetValue(c.Long(0), out other))
				return "INVALID_PARAM";
			long now = Now;
			long key = ++_lastUid;
			Dictionary<string, object> sender = FriendRecord(c.account, 0);
			other.records["Msg"][key.ToString()] = new Dictionary<string, object>
			{
				{ "uidMsg", key }, { "iDate", now }, { "uidSender", c.account.uid },
				{ "idServant", ((Dictionary<string, object>)sender["leader"])["idServant"] }, { "sName", sender["sName"] }, { "sMsg", c.String(1) },
			};
			SetUser(c, new Dictionary<string, object> { { "iMsgDate", now } });
			return null;
		}

		// delMsg(uidMsgs): those messages leave this player's box.
		string Ch_delMsg(Call c)
		{
			foreach (object uid in (System.Collections.IList)c.args[1])
			{
				if (c.account.records["Msg"].Remove(Convert.ToString(uid)))
					c.Push("evtMsg", Convert.ToInt64(uid), null);
			}
			return null;
		}

		// clientDataSet(json): the client's own settings, kept as the user's sClientData.
		string Ch_clientDataSet(Call c)
		{
			c.account.user["sClientData"] = c.String(0);
			return null;
		}
	}
}
