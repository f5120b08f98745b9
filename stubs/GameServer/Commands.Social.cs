// Part of the game server stand-in: the commands of the social screens (friends, messages, mates,
// elections, mileage ranking). What one player does to another is written into the other
// account's records, which its client gets when it next joins.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public partial class Server
	{
		// The player as another player sees it (LSHandler.Friend), with the trust the viewer gives.
		Dictionary<string, object> FriendRecord(Account a, long trust)
		{
			var leader = new Dictionary<string, object> { { "idServant", 0 }, { "iLV", 0 } };
			object servant;
			if (a.records["Servant"].TryGetValue(Int(a.user, "uidLeader").ToString(), out servant))
			{
				leader["idServant"] = Int((Dictionary<string, object>)servant, "idServant");
				leader["iLV"] = Int((Dictionary<string, object>)servant, "iLV");
			}
			object name, greeting;
			a.user.TryGetValue("sName", out name);
			a.user.TryGetValue("sGreeting", out greeting);
			return new Dictionary<string, object>
			{
				{ "uidFriend", a.uid }, { "iTrust", trust }, { "sName", name }, { "sGreeting", greeting ?? string.Empty },
				{ "iLV", Int(a.user, "iLV") }, { "iLastLogin", Int(a.user, "iLastLogin") }, { "uidGuild", Int(a.user, "uidGuild") },
				{ "iGuildClass", Int(a.user, "iGuildClass") }, { "idTrophyItem", Int(a.user, "idTrophyItem") }, { "leader", leader },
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
				c.Push("evtFriendInfo", other.uid, FriendRecord(other, friend == null ? 0 : Int(friend, "iTrust")));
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

	

		// For the tests, where no request of theirs can: sets a field of an account's user record
		// (crystals a purchase would leave); the client gets it when it next joins.
		public void SetUserField(long uid, string field, object value)
		{
			lock (_lock)
				_accounts[uid].user[field] = value;
		}

		static long MateSetting(string key)
		{
			Dictionary<string, object> row = Row("MateSetting", "Key", key);
			return row == null ? 0 : Convert.ToInt64(row["Value"]);
		}

		// Takes a price in crystals (false when there are too few).
		bool PayCrystals(Call c, long price)
		{
			long crystals = Int(c.account.user, "iCrystal_google");
			if (crystals < price)
				return false;
			if (price > 0)
				SetUser(c, new Dictionary<string, object> { { "iCrystal_google", crystals - price } });
			return true;
		}

		// Cookies (MateRewardItemId) for a mate's reaction or quest, told as a reward of that category.
		void GiveCookies(Call c, string category, long count)
		{
			long cookie = MateSetting("MateRewardItemId");
			AddItem(c, cookie, count);
			c.Push("evtRewards", new List<object> { new List<object> { category, "Item", cookie, count } });
		}

		// mateServantContract(idMate, type): a contract with the mate (1 free, 2 paid) for the days
		// its contract item (FreeMateItem, PaidMateItem) gives; the item is used.
		string Ch_mateServantContract(Call c)
		{
			Dictionary<string, object> mate = Row("Mate", "ID", c.Long(0));
			long idItem = MateSetting(c.Long(1) == 1 ? "FreeMateItem" : "PaidMateItem");
			Dictionary<string, object> item = Row("Item", "ID", idItem);
			if (mate == null || Int(mate, "onService") == 0 || item == null)
				return "INVALID_MATE_DATA";
			if (ItemCount(c, idItem) < 1)
				return "NOT_ENOUGH_ITEM";
			AddItem(c, idItem, -1);
			var contract = new Dictionary<string, object>
			{
				{ "uidMateServant", ++_lastUid }, { "uidUser", c.account.uid }, { "idMate", c.Long(0) }, { "iType", c.Long(1) },
				{ "iExpire", Now + (long)(Convert.ToDouble(item["Value"]) * 86400000) },
			};
			Records(c, "MateServant")[c.String(0)] = contract;
			c.Push("evtMateServant", c.Long(0), contract);
			return null;
		}

		// mateReaction(reactionId, idMate): the mate's reaction of the kind its MateReaction row names
		// (CertainReactionType: 1 a line, with DialogueRewardCount cookies; 2 a quest; 3 the first
		// of its rewards).
		string Ch_mateReaction(Call c)
		{
			Dictionary<string, object> reaction = Row("MateReaction", "ReactionID", c.Long(0));
			if (reaction == null)
				return "INVALID_MATE_REACTION_DATA";
			if (!Records(c, "MateServant").ContainsKey(c.String(1)))
				return "INVALID_MATE_DATA";
			long type = Int(reaction, "CertainReactionType");
			if (type == 3)
				c.Push("evtMateReactionIdReward", Convert.ToInt64(Convert.ToString(reaction["ReactionId_Reward"]).Split(',')[0]));
			else
				c.Push("evtMateReactionType", type);
			if (type == 1)
				GiveCookies(c, "mateReaction", MateSetting("DialogueRewardCount"));
			return null;
		}

		// mateQuestCreate(type, idMate, clearValue0, clearValue1): a quest on the board, which holds
		// MatePerQuestBoard quests a mate.
		string Ch_mateQuestCreate(Call c)
		{
			Dictionary<string, object> quests = Records(c, "MateQuest");
			if (Row("MateQuest", "Clear_Type", c.Long(0)) == null)
				return "INVALID_MATE_QUEST_CREATE_DT";
			if (quests.ContainsKey(c.String(0)))
				return "INVALID_ALREADY_MATE_QUEST";
			if (quests.Count >= Records(c, "MateServant").Count * MateSetting("MatePerQuestBoard"))
				return "INVALID_MATE_QUEST_COUNT";
			var quest = new Dictionary<string, object>
			{
				{ "uidMateQuest", ++_lastUid }, { "uidUser", c.account.uid }, { "idMate", c.Long(1) }, { "iType", c.Long(0) },
				{ "iClearValue0", c.Long(2) }, { "iClearValue1", c.Long(3) }, { "iValue", 0 },
			};
			quests[c.String(0)] = quest;
			c.Push("evtMateQuest", c.Long(0), quest);
			return null;
		}

		// mateQuestClear(type): a quest done leaves the board for QuestRewardCount cookies.
		string Ch_mateQuestClear(Call c)
		{
			object quest;
			if (!Records(c, "MateQuest").TryGetValue(c.String(0), out quest) || Int((Dictionary<string, object>)quest, "iValue") < Int((Dictionary<string, object>)quest, "iClearValue0"))
				return "INVALID_MATE_QUEST";
			Records(c, "MateQuest").Remove(c.String(0));
			c.Push("evtMateQuest", c.Long(0), null);
			GiveCookies(c, "mateQuestClear", MateSetting("QuestRewardCount"));
			return null;
		}

		// mateQuestRemove(type): a quest leaves the board for QuestDeletePrice crystals (told as a
		// reward taken).
		string Ch_mateQuestRemove(Call c)
		{
			if (!Records(c, "MateQuest").ContainsKey(c.String(0)))
				return "INVALID_MATE_QUEST";
			if (!PayCrystals(c, MateSetting("QuestDeletePrice")))
				return "NOT_ENOUGH_CRYSTAL";
			Records(c, "MateQuest").Remove(c.String(0));
			c.Push("evtMateQuest", c.Long(0), null);
			c.Push("evtRewards", new List<object> { new List<object> { "mateQuestRemove", "Crystal", -MateSetting("QuestDeletePrice") } });
			return null;
		}

		// mateReward(idReward, idMate, payType): the buff of a MateReward row for its hours, paid in
		// cookies (2: Price_Certain) or crystals (3: Price_Crystal).
		string Ch_mateReward(Call c)
		{
			Dictionary<string, object> reward = Row("MateReward", "ID", c.Long(0));
			if (reward == null)
				return "INVALID_MATE_REWARD_DATA";
			long cookie = MateSetting("MateRewardItemId");
			if (c.Long(2) == 2)
			{
				if (ItemCount(c, cookie) < Int(reward, "Price_Certain"))
					return "NOT_ENOUGH_ITEM";
				AddItem(c, cookie, -Int(reward, "Price_Certain"));
			}
			else if (!PayCrystals(c, Int(reward, "Price_Crystal")))
				return "NOT_ENOUGH_CRYSTAL";
			string key = Convert.ToString(reward["Effect_ID"]);
			var effect = new Dictionary<string, object>
			{
				{ "uidUser", c.account.uid }, { "idEffect", Int(reward, "Effect_ID") }, { "iFinish", Now + Int(reward, "BuffTime_Hour") * 3600000 },
			};
			Records(c, "Effect")[key] = effect;
			c.Push("evtEffect", Int(reward, "Effect_ID"), effect);
			return null;
		}

	

		// ---- elections and the mileage ranking --------------------------------------------------

		/// <summary>
		/// An account's points in a mileage event, as the battles of the event leave them; the
		/// answer is the push its connected client gets at once.
		/// </summary>
		public string SetMileage(long uid, long idMileage, long score)
		{
			lock (_lock)
			{
				var c = new Call(new List<object>()) { account = _accounts[uid] };
				var mileage = new Dictionary<string, object> { { "uidMileage", idMileage }, { "idMileage", idMileage }, { "iScore", score }, { "iRewardScore", score } };
				Records(c, "Mileage")[idMileage.ToString()] = mileage;
				c.Push("evtMileage", idMileage, mileage);
				return Json.Write(c.Reply(null));
			}
		}

		// The schedule of a kind whose window holds now, and the id (field) it is for; 0 for none.
		long CurrentEvent(string kind, string field)
		{
			foreach (Dictionary<string, object> schedule in Schedules("evt" + kind + "Schedule"))
				if (Int(schedule, "start") <= Now && Now < Int(schedule, "finish"))
					return Int(schedule, field);
			return 0;
		}

		// A page of a ranking (rank, value, user) from slot (-1: the page that holds this player),
		// with the players as friend records.
		Dictionary<string, object> RankPage(Call c, List<KeyValuePair<Account, long>> ranked, string valueName, int slot, int count)
		{
			if (slot < 0)
				slot = Math.Max(0, ranked.FindIndex(r => r.Key == c.account)) / count * count;
			var ranks = new List<object>();
			var friends = new List<object>();
			for (int i = slot; i < ranked.Count && i < slot + count; i++)
			{
				ranks.Add(new Dictionary<string, object> { { "rank", i + 1 }, { valueName, ranked[i].Value }, { "user", ranked[i].Key.uid } });
				Dictionary<string, object> friend = FriendOf(c.account, ranked[i].Key.uid);
				friends.Add(FriendRecord(ranked[i].Key, friend == null ? 0 : Int(friend, "iTrust")));
			}
			return new Dictionary<string, object> { { "first", slot }, { "more", slot + count < ranked.Count }, { "ranks", ranks }, { "friends", friends } };
		}

		// The votes of every player in an election for a servant, most first.
		List<KeyValuePair<Account, long>> Voters(long idElection, long idServant)
		{
			var voters = new List<KeyValuePair<Account, long>>();
			foreach (Account a in _accounts.Values)
			{
				Dictionary<string, object> votes;
				if (!a.records.TryGetValue("Election", out votes))
					continue;
				foreach (Dictionary<string, object> vote in votes.Values)
					if (Int(vote, "idElection") == idElection && Int(vote, "idServant") == idServant && Int(vote, "iVote") > 0)
						voters.Add(new KeyValuePair<Account, long>(a, Int(vote, "iVote")));
			}
			voters.Sort((x, y) => y.Value != x.Value ? y.Value.CompareTo(x.Value) : x.Key.uid.CompareTo(y.Key.uid));
			return voters;
		}

		// electionVote(idServant): all the player's tickets (the election's Item_ID) go to the
		// servant in the election on now.
		string Ch_electionVote(Call c)
		{
			long idElection = CurrentEvent("Election", "idElection");
			Dictionary<string, object> election = Row("Election", "ID", idElection);
			if (election == null)
				return "INVALID_ELECTION";
			long tickets = ItemCount(c, Int(election, "Item_ID"));
			if (tickets < 1)
				return "NOT_ENOUGH_ITEM";
			AddItem(c, Int(election, "Item_ID"), -tickets);
			Dictionary<string, object> votes = Records(c, "Election");
			object found = null;
			foreach (Dictionary<string, object> v in votes.Values)
				if (Int(v, "idElection") == idElection && Int(v, "idServant") == c.Long(0))
					found = v;
			var vote = (Dictionary<string, object>)found ?? new Dictionary<string, object>
			{
				{ "uidElection", ++_lastUid }, { "idElection", idElection }, { "idServant", c.Long(0) }, { "iVote", 0L },
			};
			vote["iVote"] = Int(vote, "iVote") + tickets;
			votes[Convert.ToString(vote["uidElection"])] = vote;
			c.Push("evtElection", vote["uidElection"], vote);
			return null;
		}

		// electionRank(idElection, type): the election's candidates (Servant_N_ID) by their votes; an
		// election that no schedule has held has none.
		string Ch_electionRank(Call c)
		{
			Dictionary<string, object> election = Row("Election", "ID", c.Long(0));
			if (election == null || !Schedules("evtElectionSchedule").Exists(s => Int(s, "idElection") == c.Long(0)))
				return "INVALID_ELECTION";
			var totals = new List<KeyValuePair<long, long>>();
			for (int i = 0; i < 6; i++)
			{
				long idServant = Int(election, "Servant_" + i + "_ID");
				if (idServant == 0)
					continue;
				long total = 0;
				foreach (KeyValuePair<Account, long> voter in Voters(c.Long(0), idServant))
					total += voter.Value;
				totals.Add(new KeyValuePair<long, long>(idServant, total));
			}
			totals.Sort((x, y) => y.Value.CompareTo(x.Value));
			var ranks = new List<object>();
			for (int i = 0; i < totals.Count; i++)
				ranks.Add(new Dictionary<string, object> { { "rank", i + 1 }, { "iVote", totals[i].Value }, { "idServant", totals[i].Key } });
			c.Push("evtElectionRank", new Dictionary<string, object> { { "idElection", c.Long(0) }, { "ranks", ranks } });
			return null;
		}

		// electionServantRank(idServant, slot, count): a page of the servant's voters in the election on now.
		string Ch_electionServantRank(Call c)
		{
			long idElection = CurrentEvent("Election", "idElection");
			if (idElection == 0)
				return "INVALID_ELECTION";
			Dictionary<string, object> page = RankPage(c, Voters(idElection, c.Long(0)), "iVote", (int)c.Long(1), (int)c.Long(2));
			page["idElection"] = idElection;
			page["idServant"] = c.Long(0);
			c.Push("evtElectionServantRank", page);
			return null;
		}

		// mileageRank(slot, count): a page of the players by their points in the mileage event on now.
		string Ch_mileageRank(Call c)
		{
			long idMileage = CurrentEvent("Mileage", "idMileage");
			var ranked = new List<KeyValuePair<Account, long>>();
			foreach (Account a in _accounts.Values)
			{
				Dictionary<string, object> mileages;
				object mileage;
				if (a.records.TryGetValue("Mileage", out mileages) && mileages.TryGetValue(idMileage.ToString(), out mileage) && Int((Dictionary<string, object>)mileage, "iScore") > 0)
					ranked.Add(new KeyValuePair<Account, long>(a, Int((Dictionary<string, object>)mileage, "iScore")));
			}
			if (ranked.Count == 0)
				return "MILEAGE_RANK_EMPTY";
			if (!ranked.Exists(r => r.Key == c.account))
				return "MILEAGE_EMPTY";
			ranked.Sort((x, y) => y.Value != x.Value ? y.Value.CompareTo(x.Value) : x.Key.uid.CompareTo(y.Key.uid));
			Dictionary<string, object> page = RankPage(c, ranked, "score", (int)c.Long(0), (int)c.Long(1));
			page["mileage"] = idMileage;
			c.Push("evtMileageRank", page);
			return null;
		}
	}
}
