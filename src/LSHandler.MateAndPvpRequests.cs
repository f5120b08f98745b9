/*
 * Client-side request and state layer for one game session. Most methods send one server command:
 * they pass a command name and its arguments to Request, and hand the reply to the caller's
 * callback. The event handlers (evt...) merge server dictionaries into shared static PvP stores,
 * then rebuild the derived PvP reference data, so a store must be updated before anything reads
 * it. Other helpers read shared state such as serverTime, servants, flags and event lists to
 * answer UI questions: time-windowed table overrides, raid formation checks, incentive and package
 * eligibility. Collection unlocks are queued in maps and sent as one deferred batch.
 */
using AL;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public partial class LSHandler
{
	private static LSHandler _inst = new LSHandler();

	/// <summary>
	/// Config file name kept beside the binding flags. The flags match instance and static members,
	/// both public and non-public.
	/// </summary>
	private static string cfgFile = "private.json";
	private static BindingFlags stringValueBindingFlags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>
    /// Holds a numeric user id and up to two password strings.
    /// </summary>
    private class PrivateData
    {
        public long uid = 0;
        public string pw1 = string.Empty;
        public string pw2 = string.Empty;
        /// <summary>
        /// A uid of 0 means no account, so it returns 0 without calling ConvertUIDUser.
        /// </summary>
        public long clientUID
        {
            get
            {
				if (uid == 0)
                    return 0;
                return LSHandler.ConvertUIDUser(uid);
            }
        }

        /// <summary>
        /// Storing a new password always clears pw2, so a stale second value never survives an
        /// account change.
        /// </summary>
        public void SetData(long uid, string pw)
        {
            this.uid = uid;
            this.pw1 = pw;
            this.pw2 = string.Empty;
        }
    }

	/// <summary>
	/// Fixed to PlayStore. Market simply forwards to it.
	/// </summary>
	public static MarketType BuildMarket
	{
		get
		{
			return MarketType.PlayStore;
		}
	}
	public static MarketType Market
	{
		get
		{
			return BuildMarket;
		}
	}

	// 이벤트 유저별 운세 체크
	public void doFondForestCheck(int level, int iType, int stackCombo, int iletterType, Action<object> cb = null)
	{
		this.Request(AL.Util.mkargs("fondForestCheck", level, iType, stackCombo, iletterType), cb);
	}

	// 이벤트 서번트 투표 화면
	public void doElectionVote(int idServant, Action<object> cb = null)
	{
		this.Request(AL.Util.mkargs("electionVote", idServant), cb);
	}
	// 이벤트 서번트 투표 보상받기
	public void doElectionReward(int electionPopupId, int candidateId, Action<object> cb = null)
	{
		this.Request(AL.Util.mkargs("electionReward", electionPopupId, candidateId), cb);
	}
	// 이벤트 서번트 랭킹 보기
	public void doElectionRank(int idEledtion, int type, Action<object> cb = null)
	{
		this.Request(AL.Util.mkargs("electionRank", idEledtion, type), cb);
	}
	// 이벤트 캐릭터 랭킹
	public void doElectionServantRank(int idServant, int slot = -1, int count = 5, Action<object> cb = null)
	{
		this.Request(AL.Util.mkargs("electionServantRank", idServant, slot, count), cb);
	}
	// 서브 스토리 클리어
	public void doSubStoryClear(int idSubStory, Action<object> cb = null)
	{
		this.Request(AL.Util.mkargs("subStoryClear", idSubStory), cb);
	}

	// 미션판
	public void doMissionBoardClear(int idMissionBoard, Action<object> cb = null)
	{
		this.Request(AL.Util.mkargs("missionBoardClear", idMissionBoard), cb);
	}
	/// <summary>
	/// Sends the mission key string as is, unlike the id-based requests around it.
	/// </summary>
	public void doMissionClear(string key, Action<object> cb = null)
	{
		this.Request(AL.Util.mkargs("missionClear", key), cb);
	}

	public void doItemPurify(int idItem, int itemCount, Action<object> cb = null)
	{
		this.Request(AL.Util.mkargs("itemPurify", idItem, itemCount), cb);
	}

	public void doetherSummon(int idetherSummon, Action<object> cb = null)
	{
		this.Request(AL.Util.mkargs("etherSummon", idetherSummon), cb);
	}

	/// <summary>
	/// Unlike most requests here, cb has no default, so callers must pass a callback, even if it is
	/// null.
	/// </summary>
	public void doSmartPushRewardRequire(int idSmartPush, Action<object> cb)
	{
		this.Request(AL.Util.mkargs("smartPush", idSmartPush), cb);
	}
	public void doLevelUpPackReward(int idLevelUpPackReward, Action<object> cb)
	{
		this.Request(AL.Util.mkargs("levelupPackReward", idLevelUpPackReward), cb);
	}
	public void doGuildRaidSummon(int id, int selectLv, Action<object> cb = null)
	{
		this.Request(AL.Util.mkargs("guildRaidSummon", id, selectLv), cb);
	}
	public void doJJRouletteReward(Action<object> cb = null)
	{
		this.Request(AL.Util.mkargs("JJRouletteReward"), cb);
	}
	public void doVeronicaTeatimeReward(int groupId, string store, Action<object> cb = null)
	{
		this.Request(AL.Util.mkargs("veronicaTeatimeReward", groupId, store), cb);
	}
	public void doCrystalIncentive(int incentiveId, Action<object> cb = null)
	{
		this.Request(AL.Util.mkargs("crystalIncentive", incentiveId), cb);
	}
	public void doCrystalIncentiveReset(Action<object> cb = null)
	{
		this.Request(AL.Util.mkargs("crystalIncentiveReset"), cb);
	}

	public void doMateServantContract(int id, int type, Action<object> cb = null)
	{
		this.Request(AL.Util.mkargs("mateServantContract", id, type), cb);
	}
	public void doMateReaction(int reactionId, int mateType, Action<object> cb = null)
	{
		this.Request(AL.Util.mkargs("mateReaction", reactionId, mateType), cb);
	}
	public void doMateQuestRemove(int type, Action<object> cb = null)
	{
		this.Request(AL.Util.mkargs("mateQuestRemove", type), cb);
	}
	public void doMateReward(int type, int idMate, int payTypeId, Action<object> cb = null)
	{
		this.Request(AL.Util.mkargs("mateReward", type, idMate, payTypeId), cb);
	}
	public void doMateQuestClear(int type, Action<object> cb = null)
	{
		this.Request(AL.Util.mkargs("mateQuestClear", type), cb);
	}
	public void doMateQuestCreate(int type, int idMate, int clearValue0, int clearValue1, Action<object> cb = null)
	{
		this.Request(AL.Util.mkargs("mateQuestCreate", type, idMate, clearValue0, clearValue1), cb);
	}

	/// <summary>
	/// Both overloads send the same alterSidianPackShop command. The second adds a card uid as an
	/// extra argument.
	/// </summary>
	public void doAlterSidianPackSummon(int id, Action<object> cb = null)
	{
		this.Request(AL.Util.mkargs("alterSidianPackShop", id), cb);
	}

	public void doAlterSidianPackSummon(int id, long cardUid, Action<object> cb = null)
	{
		this.Request(AL.Util.mkargs("alterSidianPackShop", id, cardUid), cb);
	}

	public void doAlterSidianLvUp(int servantId, Action<object> cb = null)
	{
		this.Request(AL.Util.mkargs("alterSidianLVUP", servantId), cb);
	}
	/// <summary>
	/// Adds the fixed mode string "LV" after the class uid.
	/// </summary>
	public void doAlterSidianClassUP(long uid, Action<object> cb = null)
	{
		this.Request(AL.Util.mkargs("alterSidianClassUP", uid, "LV"), cb);
	}
	public void doAlterSidianSetClass(int servantId, long uidClass, Action<object> cb = null)
	{
		this.Request(AL.Util.mkargs("alterSidianSetClass", servantId, uidClass), cb);
	}
	public void doAlterSidianEnchant(long classUid, long[] classUids, Action<object> cb = null)
	{
		this.Request(AL.Util.mkargs("alterSidianEnchant", classUid, classUids), cb);
	}
	/// <summary>
	/// Same server command family, with the fixed mode string "special" after the class uid.
	/// </summary>
	public void doAlterSidianClassSkillLVUP_Special(long classUid, Action<object> cb = null)
	{
		this.Request(AL.Util.mkargs("alterSidianClassSkillLVUP", classUid, "special"), cb);
	}
    public void doAlterSidianPurchase(int unitCount, Action<object> cb = null)
    {
        this.Request(AL.Util.mkargs("alterSidianPurchase", unitCount), cb);
    }
    public void doAlterSidianClassSlotUP(Action<object> cb = null)
	{
		this.Request(AL.Util.mkargs("alterSidianClassSlotUP"), cb);
	}
	public void doAlterSidianReward(int type, Action<object> cb = null)
	{
		this.Request(AL.Util.mkargs("alterSidianReward", type), cb);
	}

	/// <summary>
	/// Queues a servant for the collection book unless the user's book bit is already set. Entries
	/// are keyed by idServant, so repeats before the flush keep only the latest uidServant. Only
	/// the call that finds the map empty schedules the flush task. Later calls just add to the map,
	/// and all of them go out in one servantBookSet request.
	/// </summary>
	public void checkServantBook(LSHandler.Servant svt)
	{
		if (svt == null)
			return;

		if (user.CheckServantBook(svt.idServant))
			return;

		bool isFirst = servantBookCheckMap.Count() == 0;
		servantBookCheckMap[svt.idServant] = svt.uidServant;

		if (isFirst)
		{
			Global.Inst.PushTask(delegate ()
			{
				// Runs later through PushTask, so it sends every uid collected up to then.
				// Clearing afterwards lets the next queued servant schedule a new batch.
				this.Request(AL.Util.mkargs("servantBookSet", servantBookCheckMap.Values.ToArray()), null);
				servantBookCheckMap.Clear();
			});
		}
	}

	/// <summary>
	/// Same batching as checkServantMaxLvBook's sibling, but only for servants whose iLV equals
	/// fullMaxLevel. Those already marked in the max-level book, or whose step is already MakeUp2,
	/// are skipped.
	/// </summary>
	public void checkServantMaxLvBook(LSHandler.Servant svt)
	{
		if (svt == null)
			return;

		if (svt.iLV != svt.fullMaxLevel)
			return;

		if (user.CheckServantMaxLvBook(svt.idServant))
			return;

		bool isFirst = servantMaxLvBookCheckMap.Count() == 0;
		servantMaxLvBookCheckMap[svt.idServant] = svt.uidServant;

		if (isFirst)
		{
			Global.Inst.PushTask(delegate ()
			{
				this.Request(AL.Util.mkargs("servantMaxLvSet", servantMaxLvBookCheckMap.Values.ToArray()), null);
				servantMaxLvBookCheckMap.Clear();
			});
		}
	}

	/// <summary>
	/// Undoes every applied table override and then drops all entries. It skips everything until
	/// Datatable is loaded. Each changed entry calls UpdateDT with a null value and true, the same
	/// call CheckDtClient uses when a window ends.
	/// </summary>
	private void ResetDtClient()
	{
		if (!Datatable.Inst.isLoaded)
			return;

		foreach (var d in dtClients)
		{
			if (d.isChanged)
			{
				d.isChanged = false;
				foreach (var data in d.sData)
				{
					Datatable.Inst.UpdateDT(data.sheet, data.type, data.index, null, true);
				}
			}
		}

		// Called once after all updates rather than per row, so post-processing runs a single time
		// per reset.
		Datatable.Inst.PostProcessUpdateDT();

		dtClients.Clear();
	}
	/// <summary>
	/// Applies or undoes time-limited table overrides against serverTime. The active window is
	/// [start, finish). For example, with start 100 and finish 200, an entry is applied when now is
	/// 150 and undone when now reaches 200.
	/// </summary>
	public void CheckDtClient()
	{
		if (!Datatable.Inst.isLoaded)
			return;

		long now = this.serverTime;
		// The first pass undoes expired overrides before the second pass applies new ones. So when
		// one entry ends and another begins on the same row in the same call, the undo cannot wipe
		// the newly applied value.
		for (int i = 0; i < dtClients.Count; ++i)
		{
			var d = dtClients[i];
			// Entries with start greater than finish are never undone here. The second pass also
			// never applies them, because no now can be both at least start and below finish.
			if (d.isChanged && d.start <= d.finish && now >= d.finish)
			{
				d.isChanged = false;
				for (int j = 0; j < d.sData.Count; ++j)
				{
					var data = d.sData[j];
					Datatable.Inst.UpdateDT(data.sheet, data.type, data.index, null, true);
				}
			}
		}
		for (int i = 0; i < dtClients.Count; ++i)
		{
			var d = dtClients[i];
			if (!d.isChanged && d.start <= now && now < d.finish)
			{
				d.isChanged = true;
				for (int j = 0; j < d.sData.Count; ++j)
				{
					var data = d.sData[j];
					Datatable.Inst.UpdateDT(data.sheet, data.type, data.index, data.value, false);
				}
			}
		}

		// Runs even when nothing changed in either pass.
		Datatable.Inst.PostProcessUpdateDT();
	}

	/// <summary>
	/// Flattens the first formation of currentRaidAlliance, a 3 by 3 grid, row by row into nine
	/// entries. Slots whose uid is not among the owned servants become 0, so the list always has
	/// length 9.
	/// </summary>
	public List<long> getRaidAllianceList()
	{
		List<long> retList = new List<long>();
		var raidAlliance = LSUIHandler.Inst.clientData.currentRaidAlliance[0];
		for ( int i = 0; i < 3; i ++ )
		{
			for ( int j = 0; j < 3; j ++ )
			{
				if ( Inst.servants.ContainsKey(raidAlliance[i][j]) )
					retList.Add( raidAlliance[i][j] );
				else
					retList.Add( 0 );
			}
		}
		return retList;
	}

	/// <summary>
	/// Returns true if any owned servant in the first raid formation has the given servantTypeID.
	/// Returns false when raidAlliance is null. Rows with no owned servants are dropped before the
	/// search, and slots with unknown uids are ignored.
	/// </summary>
	public bool checkTypeIDInRaidAlliance( int id )
	{
		List<long[]> allianceList = new List<long[]>();
		if (LSUIHandler.Inst.clientData.raidAlliance == null)
			return false;
		var raidAlliance = LSUIHandler.Inst.clientData.currentRaidAlliance[0];
		{
			for ( int i = 0; i < 3; i ++ )
			{
				List<long> list = new List<long>();
				for ( int j = 0; j < 3; j ++ )
				{
					if ( Inst.servants.ContainsKey(raidAlliance[i][j]) )
						list.Add( raidAlliance[i][j] );
				}
				if ( list.Count != 0 ) allianceList.Add(list.ToArray());
			}
		}

		for ( int i = 0; i < allianceList.Count; i ++ )
		{
			for ( int j = 0; j < allianceList[i].Length; j ++ )
			{
				if (Inst.servants[allianceList[i][j]].servantTypeID == id) return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Same formation scan as checkTypeIDInRaidAlliance, but compares the slot uid itself with id.
	/// </summary>
	public bool checkRaidAllianceByCardId( long id )
	{
		List<long[]> allianceList = new List<long[]>();
		if (LSUIHandler.Inst.clientData.raidAlliance == null)
			return false;
		var raidAlliance = LSUIHandler.Inst.clientData.currentRaidAlliance[0];
		{
			for ( int i = 0; i < 3; i ++ )
			{
				List<long> list = new List<long>();
				for ( int j = 0; j < 3; j ++ )
				{
					if ( Inst.servants.ContainsKey(raidAlliance[i][j]) )
						list.Add( raidAlliance[i][j] );
				}
				if ( list.Count != 0 ) allianceList.Add(list.ToArray());
			}
		}

		for ( int i = 0; i < allianceList.Count; i ++ )
		{
			for ( int j = 0; j < allianceList[i].Length; j ++ )
			{
				if (allianceList[i][j] == id) return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Picks the owned servant of the type with the highest iLV, breaking ties by higher iSkillLV.
	/// On a full tie, the one met first in enumeration wins. Returns 0 when no servant of the type
	/// exists.
	/// </summary>
	public long GetStrongServantByTypeID(int typeId)
	{
		int MAXLV = 0;
		int MAXSKILLLV = 0;

		long uid = 0;
		foreach (var s in Inst.servants)
		{
			if (s.Value.servantTypeID == typeId)
			{
				if (s.Value.iLV > MAXLV)
				{
					uid = s.Value.uidServant;
					MAXLV = s.Value.iLV;
					MAXSKILLLV = s.Value.iSkillLV;
				}
				else if(s.Value.iLV == MAXLV)
				{
					if(s.Value.iSkillLV > MAXSKILLLV)
					{
						uid = s.Value.uidServant;
						MAXLV = s.Value.iLV;
						MAXSKILLLV = s.Value.iSkillLV;
					}
				}
			}
		}
		return uid;
	}

	/// <summary>
	/// Treats serverOffsetTime as milliseconds since 1970-01-01. The result's Kind is Unspecified.
	/// </summary>
	public DateTime GetServerDateTime()
	{
		return new DateTime(1970, 1, 1) + TimeSpan.FromMilliseconds((double)Inst.serverOffsetTime);
	}

	/// <summary>
	/// Converts a millisecond timestamp counted from 1970-01-01.
	/// </summary>
	public DateTime ServerTimeConvert(double timestamp)
	{
		return new DateTime(1970, 1, 1, 0, 0, 0, 0).AddMilliseconds(timestamp);
	}

	/// <summary>
	/// Closes and nulls both contexts, so calling it again does nothing.
	/// </summary>
	public void Logout()
	{
		if (this.sectx != null)
		{
			this.sectx.Close();
			this.sectx = null;
		}
		if (this.chctx != null)
		{
			this.chctx.Close();
			this.chctx = null;
		}
	}

	/// <summary>
	/// True if some levelupPack_ flag names a shop id whose table row is not yet rewarded and whose
	/// User_Lv is at most the user's level. For example, the flag "levelupPack_12" yields 12, which
	/// matches rows with PackageShopID 12. A suffix that is not an integer makes int.Parse throw.
	/// </summary>
	public bool CanRecivePakageReword()
	{
		List<int> packageShopIds = new List<int>();
		foreach (string key in Inst.flags.Keys)
		{
			if (key.Contains("levelupPack_"))
			{
				string idText = key.Replace("levelupPack_", string.Empty);
				int packageShopId = int.Parse(idText);
				packageShopIds.Add(packageShopId);
			}
		}

		if (packageShopIds.Count > 0)
		{
			for (int i = 0; i < packageShopIds.Count; ++i)
			{
				int packageShopId = packageShopIds[i];
				foreach (var pack in Datatable.Inst.dtLevelupPack.Values)
				{
					// levelupPackRewards is keyed by the pack's ID, not by the shop id parsed from
					// the flag.
					if (packageShopId == pack.PackageShopID && !levelupPackRewards.ContainsKey(pack.ID) && pack.User_Lv <= user.iLV)
						return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Finds the first event data whose window strictly contains serverTime and returns -1 if there
	/// is none. It then formats that uid into the key, so uid 7 gives crystalChargeSumBonus7. It
	/// returns the matching event's iParam01, or 0 when no event carries that key.
	/// </summary>
	public int GetCurrentIncenTiveCount()
	{
		long uidEventData = -1;
		for (int i = 0; i < eventDatas.Count; ++i)
		{
			if (eventDatas[i].start < serverTime && serverTime < eventDatas[i].finish)
			{
				uidEventData = eventDatas[i].uidEventData;
				break;
			}
		}

		if ((int)uidEventData == -1)
			return -1;

		string eventKey = "crystalChargeSumBonus{0}";
		eventKey = LSUIHandler.Inst.StringBuilderAppendFormat(eventKey, new object[] { uidEventData });
		foreach (var e in Inst.events)
		{
			if (e.Value.sEvent == eventKey)
				return e.Value.iParam01;
		}
		return 0;
	}

	/// <summary>
	/// Converts milliseconds to whole days, truncating. For example, 172,800,000 ms becomes 172,800
	/// s, which is 2 days.
	/// </summary>
	public long GetServerTimeDay()
	{
		long seconds = Inst.serverOffsetTime;
		seconds /= 1000;
		return seconds / GameDefine.HOUR_SEC / 24;
	}

	/// <summary>
	/// Both bounds are exclusive, so a schedule is not current at exactly its start or its finish.
	/// </summary>
	public List<LSHandler.EventPackageSchedule> GetCurrentEventPackageSchedules()
	{
		List<LSHandler.EventPackageSchedule> retList = new List<LSHandler.EventPackageSchedule>();
		for (int i = 0; i < eventPackageSchedules.Count; ++i)
		{
			if (eventPackageSchedules[i].start < Inst.serverTime && Inst.serverTime < eventPackageSchedules[i].finish)
				retList.Add(eventPackageSchedules[i]);
		}
		return retList;
	}

	/// <summary>
	/// Returns the first key in crystalIncentive's enumeration order, or 0 when it is empty.
	/// </summary>
	public long GetCrystalIncentiveKey()
	{
		foreach (var incentive in Inst.crystalIncentive)
		{
			return incentive.Key;
		}
		return 0;
	}

	public class _Version : NetElement
	{
		public int ios;
		public int android;
		public int onestore;
		public int freezeGoogle;
		public int freezeApple;
		public int fhl;
    }
	public class Version : LSHandler._Version
	{
		/// <summary>
		/// The version number comes from the android field only.
		/// </summary>
		public int version { get { return android; } }
		public bool isAbleVersion
		{
			get
			{
				// A missing appVersion config reads as 0, so any positive server version then
				// fails this check. It reads LSHandler.Inst.version, not the instance it is called
				// on.
				int appVersion = (int)Global.cfg.GetNumber("appVersion", 0);

				return LSHandler.Inst.version.version <= appVersion;
			}
		}
    }

	public class _StoreVersion : NetElement
	{
		public int ios;
		public int android;
		public int onestore;
		public int freezeGoogle;
		public int freezeApple;
		public int fhl;
    }
	public class StoreVersion : LSHandler._StoreVersion
	{
		public int version { get { return android; } }
		public bool isAbleVersion
		{
			get
			{
				// Same check as Version.isAbleVersion, but against LSHandler.Inst.storeVersion.
				int appVersion = (int)Global.cfg.GetNumber("appVersion", 0);

				return LSHandler.Inst.storeVersion.version <= appVersion;
			}
		}
    }

	public class _MainNotice : NetElement
	{
		public string sTitle;
		public string sContent;
		public string sRightImage;
		public string sBackgroundImage;
		public string sUrl;
		public string sUrlButtonTitle;
		public long start;
		public long finish;
    }
	public class MainNotice : _MainNotice
	{
		/// <summary>
		/// Hides the raw field. Reading sUrl through a MainNotice reference returns the URL after
		/// GetParamsURL, while a _MainNotice reference still sees the raw string.
		/// </summary>
		public new string sUrl { get { return Inst.GetParamsURL(base.sUrl); } }
	}

	public class Notice : NetElement
	{
		public string sContent;
		public long start;
		public long finish;
	}

	public class Maintenance : NetElement
	{
        public string text;
	}

	public class Block : NetElement
	{
		public string text;
	}

	public class Banner : NetElement
	{
		public string sAction;
		public string sBannerImage;
		public string sValue;
		public int iOrder;
		public long activeStart;
		public long activeFinish;
		public int bActiveMarkDate;
		public long markStart;
		public long markFinish;
	}

	public class ServerMessageInfo : NetElement
	{
		public List<LSHandler.Notice> notices = new List<LSHandler.Notice>();
		public LSHandler.Maintenance maintenance = new LSHandler.Maintenance();
		public LSHandler.Block block = new LSHandler.Block();
		public List<LSHandler.Banner> banner = new List<LSHandler.Banner>();
	}

	public class _User : NetElement
	{
		public long uidUser;
		public string sName;
		public string sUID;
		public long iLastLogin;
		public string sGreeting;
		public int iCrystal_google;
		public int iCrystal_apple;
		public long iGold;
		public int iTicket;
		public long iEther;
		public int iLV;
		public long iEXP;
		public int iAP;
		public int iAPMax;
		public long iAPSync;
		public int iMP;
		public int iMPMax;
		public long iMPSync;
		public long uidLeader;
		public int iLeaderType;
		public int idTrophyItem;
		public int idSpot;
		public int iSpotRepeat;
		public int iExploreSlot;
		public int idExploreSpot;
		public long iExploreEnd;
		public int iLoginCount;
		public int iLoginKey;
		public int iLoginSeq;
		public int iLoginDays;
		public string sAPNS;
		public string sGCM;
		public string sIDFA;
		public string sAAID;
		public int iAltarEnergy;
		public int iInitServant;
		public int iServantSlot;
		public int iAlterSidianClassSlot;
		public int iFriendSlot;
		public int iGatchaMileage;
		public long iMsgDate;
		public int iAlarmPush;
		public int iAlarmGame;
		public int iAlarmMsg;
		public int iAlarmBattle;
		public int iAlarmRaid;
		public int iAlarmExcep;
		public long uidFbPresent;
		public int iFbPresent;
		public string sEmail;
		public string sLanguage;
		public string sLocale;
		public long uidGuild;
		public int iGuildClass;
		public long iFondTime_Crystal;
		public long iFondTime_Gold;
		public long iCreated;
		public long iMonthlyPayEnd;
		public long iMonthlyPayGift;
		public int iMonthlyPayID;
		public long iLastBattle;
		public int iMission;
		public int iEventMission;
		public int iDarkCrystal;
		public int iDarkEther;
    }

    public partial class User : _User
	{
		public User()
		{
		}

        /// <summary>
        /// Any uidGuild above 0 counts as membership.
        /// </summary>
        public bool IsHaveGuild
        {
            get { return this.uidGuild > 0; }
        }

		private static Comparison<MissionSchedule> missionScheduleComparison;

		public byte[] servantBook;
        public byte[] servantMaxLvBook;

        public int iGuildPoint;
        public int iGuildPointSum;

        /// <summary>
        /// Calls doDeviceSet only when the stored sUID differs from the current device identifier.
        /// </summary>
        public void CheckUDID()
        {
            var k = SystemInfo.deviceUniqueIdentifier;

            if (this.sUID != k)
                LSHandler.Inst.doDeviceSet(k, null);
        }
        public string udid { get { return SystemInfo.deviceUniqueIdentifier; } }
        /// <summary>
        /// Only the google crystal count is exposed here.
        /// </summary>
        public int iCrystal { get { return iCrystal_google; } }

        /// <summary>
        /// Returns false for ids with no servant table row. Otherwise it tests the bit at the row's
        /// ServantBookIDX in servantBook.
        /// </summary>
        public bool CheckServantBook(int idServant)
        {
            var d = DatatableManager.GetServant(idServant);
            if (d == null)
                return false;

            if (GetBookState(d.ServantBookIDX, ref this.servantBook))
                return true;
            return false;
        }
        /// <summary>
        /// True when the max-level bit is set, or when the type's current book step is already
        /// MakeUp2.
        /// </summary>
        public bool CheckServantMaxLvBook(int idServant)
        {
            var d = DatatableManager.GetServant(idServant);
            if (d == null)
                return false;

            if (GetBookState(d.ServantMaxLvBookIDX, ref this.servantMaxLvBook))
                return true;
            if (GetCurrentServantStep(idServant) == ServantBookType.MakeUp2)
                return true;
            return false;
        }

        /// <summary>
        /// The index selects a bit inside a byte array. For example, idx 10 gives offset 1, bit 2
        /// and mask 4, so the result is true only if book[1] &amp; 4 is nonzero. An offset past the
        /// array's end returns false.
        /// </summary>
        private bool GetBookState(int idx, ref byte[] book)
        {
            int offset = (idx / 8);
            int bit = (idx % 8);

            int mask = 1 << bit;
            var db = book;
            db = (offset < db.Length) ? db : null;
            if (db != null && ((db[offset] & mask) != 0))
                return true;

            return false;
        }

        /// <summary>
        /// Checks the type id plus 2, plus 1 and plus 0, in that order. It returns
        /// (ServantBookType)(i + 1) for the highest variant that has a table row and a book bit.
        /// For example, a hit on type id plus 2 returns value 3. It returns None when no variant is
        /// registered.
        /// </summary>
        public ServantBookType GetCurrentServantStep(int idServant)
        {
            idServant = DatatableManager.GetServantTypeID(idServant);

            for (int i = 2; i >= 0; --i)
            {
                if (Datatable.Inst.dtServant.ContainsKey(idServant + i) && CheckServantBook(idServant + i))
                    return (ServantBookType)(i + 1);
            }

            return ServantBookType.None;
        }
    }

	// alterSidianDeck
	public void evtAlterSidianDeck(object key, IDictionary d)
	{
		LSHandler.m_MyPVPData.m_DecInfos.UpdateValue(key, d);

		GameExtend.SetPVPMainData(LSHandler.m_MyPVPData.m_DecInfos, LSHandler.m_MyPVPData);
	}
	/// <summary>
	/// Bulk form: merges every entry in d, then does one rebuild.
	/// </summary>
	public void evtAlterSidianDecks(IDictionary d)
	{
		LSHandler.m_MyPVPData.m_DecInfos.UpdateValues(d);

		GameExtend.SetPVPMainData(LSHandler.m_MyPVPData.m_DecInfos, LSHandler.m_MyPVPData);
	}

	// alterSidian
	public void evtAlterSidian(object key, IDictionary d)
	{
		LSHandler.m_MyPVPData.m_AlterSidians.UpdateValue(key, d);

		GameExtend.SetPVPMainData(LSHandler.m_MyPVPData.m_AlterSidians, LSHandler.m_MyPVPData);
	}
	public void evtAlterSidians(IDictionary d)
	{
		LSHandler.m_MyPVPData.m_AlterSidians.UpdateValues(d);

		GameExtend.SetPVPMainData(LSHandler.m_MyPVPData.m_AlterSidians, LSHandler.m_MyPVPData);
	}

	// alterSidianClass
	public void evtAlterSidianClass(object key, IDictionary d)
	{
		LSHandler.m_MyPVPData.m_AlterSidianClasses.UpdateValue(key, d);

		GameExtend.SetPVPMainData(LSHandler.m_MyPVPData.m_AlterSidianClasses, LSHandler.m_MyPVPData);
	}
	public void evtAlterSidianClasss(IDictionary d)
	{
		LSHandler.m_MyPVPData.m_AlterSidianClasses.UpdateValues(d);

		GameExtend.SetPVPMainData(LSHandler.m_MyPVPData.m_AlterSidianClasses, LSHandler.m_MyPVPData);
	}

	/// <summary>
	/// Sends a fixed 0 before the deck ids.
	/// </summary>
	public void doSetDeck(int[] decks, Action<object> cb)
	{
		this.Request(AL.Util.mkargs("alterSidianSetDeck", 0, decks), cb);
	}

	public void doEnemyRefresh(EnemyRefreshType type, Action<object> cb)
	{
		this.Request(AL.Util.mkargs("alterSidianPvPEnemyRefresh", (int)type), cb);
	}

	// AlterSidianEnemy
	private static NetDictionary<long, AlterSidianEnemy> m_AlterSidianEnemys = new NetDictionary<long, AlterSidianEnemy>();
	public static NetDictionary<long, AlterSidianEnemy> AlterSidianEnemys { get { return m_AlterSidianEnemys; } set { m_AlterSidianEnemys = value; } }
	public static Dictionary<long, PVPRefereceData> m_PVPEnemys = new Dictionary<long, PVPRefereceData>();
	public static PVPRefereceData m_MyPVPData = new PVPRefereceData();
	/// <summary>
	/// Builds opponent data from one decoded dictionary. servantID and sName are read directly.
	/// iDate, iScore, iWin, iLose and iBattleCount keep their defaults when absent. Classes, decks
	/// and sidians are each merged and then passed to SetPVPMainData, in that order, on the new
	/// object rather than on m_MyPVPData.
	/// </summary>
	public PVPRefereceData GetPVPReferenceData(long uidEnemy, IDictionary oneEnemy)
	{
		PVPRefereceData refData = new PVPRefereceData();

		refData.servantID = Convert.ToInt32(oneEnemy["servantID"]);
		refData.sName = Convert.ToString(oneEnemy["sName"]);
		if (oneEnemy.Contains("iDate"))
			refData.iDate = Convert.ToInt64(oneEnemy["iDate"]);
		if (oneEnemy.Contains("iScore"))
			refData.iScore = Convert.ToInt32(oneEnemy["iScore"]);
		if (oneEnemy.Contains("iWin"))
			refData.iWin = Convert.ToInt32(oneEnemy["iWin"]);
		if (oneEnemy.Contains("iLose"))
			refData.iLose = Convert.ToInt32(oneEnemy["iLose"]);
		if (oneEnemy.Contains("iBattleCount"))
			refData.iBattleCount = Convert.ToInt32(oneEnemy["iBattleCount"]);
		refData.uidAlterSidianEnemy = uidEnemy;

		IDictionary oClass = oneEnemy["alterSidianClass"] as IDictionary;
		refData.m_AlterSidianClasses.UpdateValues(oClass);
		GameExtend.SetPVPMainData(refData.m_AlterSidianClasses, refData);

		IDictionary oDecks = oneEnemy["alterSidianDeck"] as IDictionary;
		refData.m_DecInfos.UpdateValues(oDecks);
		GameExtend.SetPVPMainData(refData.m_DecInfos, refData);

		IDictionary oSidians = oneEnemy["alterSidian"] as IDictionary;
		refData.m_AlterSidians.UpdateValues(oSidians);
		GameExtend.SetPVPMainData(refData.m_AlterSidians, refData);

		return refData;
	}
	/// <summary>
	/// Keeps m_PVPEnemys in step with m_AlterSidianEnemys. A null d removes the cached opponent.
	/// Otherwise the entry's sData is JSON-decoded after the store update and rebuilt into flagged
	/// enemy data.
	/// </summary>
	public void evtAlterSidianEnemy(object key, IDictionary d)
	{
		// 1. 데이터 먼저 설정
		LSHandler.m_AlterSidianEnemys.UpdateValue(key, d);

		// 2. pvp 용 데이터 갱신
		long uidEnemy = Convert.ToInt64(key);

		if (d == null )
		{
			LSHandler.m_PVPEnemys.Remove(uidEnemy);
			return;
		}
		
		// Reads the entry back from the store rather than from d, so the store update above must
		// come first.
		IDictionary oneEnemy = (IDictionary)AL.Util.JsonDecode(LSHandler.m_AlterSidianEnemys[uidEnemy].sData);

		PVPRefereceData refData = GetPVPReferenceData(uidEnemy, oneEnemy);
		
		refData.isEnemy = true;
		LSHandler.m_PVPEnemys[uidEnemy] = refData;
	}
	/// <summary>
	/// Bulk form of evtAlterSidianEnemy. The store takes all of d first. Then each key is removed
	/// or rebuilt, using the same null rule.
	/// </summary>
	public void evtAlterSidianEnemys(IDictionary d)
	{
		LSHandler.m_AlterSidianEnemys.UpdateValues(d);
		foreach (var pair in d.Keys)
        {
			object v = d[pair];

			long uidEnemy = Convert.ToInt64(pair);
			if (v == null)
			{
				LSHandler.m_PVPEnemys.Remove(uidEnemy);
				continue;
			}
			IDictionary oneEnemy = (IDictionary)AL.Util.JsonDecode(LSHandler.m_AlterSidianEnemys[uidEnemy].sData);

			PVPRefereceData refData = GetPVPReferenceData(uidEnemy, oneEnemy);

			refData.isEnemy = true;
			LSHandler.m_PVPEnemys[uidEnemy] = refData;
		}
	}

	public void doAlterSidianBattleResult( long uidEnemy, int resultFlag, string battleLog, Action<object> cb )
	{
		this.Request(AL.Util.mkargs("alterSidianBattle", uidEnemy, resultFlag, battleLog), cb); // 1: 승리, 0: 패배
	}

	// AlterSidianRP
	public void evtAlterSidianRP(object key, IDictionary d)
	{
		m_AlterSidianRP.UpdateValue(key, d);
	}
	public void evtAlterSidianRPs(IDictionary d)
	{
		m_AlterSidianRP.UpdateValues(d);
	}

	public void doPVPBattleStart(long uidEnemy, Action<object> _endCB)
	{
		this.Request(AL.Util.mkargs("alterSidianBattleStart", uidEnemy), _endCB);
	}

	// pvp 랭크
	public void doPVPRankList(int start, int count, Action<object> _endCB)
	{
		this.Request(AL.Util.mkargs("alterSidianRPRank", start, count), _endCB);
	}
	/// <summary>
	/// Copies the top-level fields into rankInfo and builds one entry per user, keyed by uidUser.
	/// The entries get uidAlterSidianEnemy 0 and are not flagged as enemies. A repeated uidUser
	/// makes Dictionary.Add throw. The result reaches callers only through OnRankList, and is
	/// dropped when nobody subscribes.
	/// </summary>
	public void evtAlterSidianRPRank(IDictionary d)
	{
		PVPRankData rankData = new PVPRankData();
		AL.Util.GetFields(rankData.rankInfo, d);

		IList users = d["users"] as IList;

		foreach( object v in users )
        {
			IDictionary oneEnemy = v as IDictionary;

			long uidEnemy = Convert.ToInt64(oneEnemy["uidUser"]);

			PVPRefereceData refData = GetPVPReferenceData(0, oneEnemy);

			rankData.rankRefDatas.Add(uidEnemy, refData);
		}
		
		if (OnRankList != null)
			OnRankList(rankData);
	}
	public void doGetSeason(Action<object> _endCB)
	{
		this.Request(AL.Util.mkargs("alterSidianRPGetSeason"), _endCB);
	}
	/// <summary>
	/// Only records the season id. It sends nothing.
	/// </summary>
	public void evtAlterSidianRPGetSeason(long season)
	{
		m_PVPSeasonID = season;
	}

	public void doAPCharge(int sidianID, Action<object> _endCB)
	{
		this.Request(AL.Util.mkargs("alterSidianAP", sidianID), _endCB);
	}
	/// <summary>
	/// Passes the raw dictionary to PVPRewardCB when one is set, and otherwise ignores it.
	/// </summary>
	public void evtPvpRewards(IDictionary d)
	{
		if (PVPRewardCB != null)
			PVPRewardCB(d);
	}
	public void doRankReward(Action<object> _endCB)
	{
		this.Request(AL.Util.mkargs("alterSidianRPReward"), _endCB);
	}
}
