/*
 * Holds the client's account data and many server-fed collections on one shared instance, and
 * answers lookups over them. Login and signup events write the uid and password into privateData;
 * the signup-style events save it at once through SaveAccountConfig, and LoadAccount reverses that
 * on startup. ntfSyncTime records the gap between the server and device clocks. Every schedule
 * check (lessons, mileage, tea time, shops, crystal bonus, elections) compares against serverTime
 * built from that gap, so those checks only mean something after a sync has arrived. Server
 * message events put notice, maintenance, block and banner data into slot 0 of serverMessageInfos,
 * and a reflection path lookup lets URL templates pull live values out of this object.
 */
using UnityEngine;
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using NewTutorial;

using AL;
using UnityEngine.UI;

public partial class LSHandler
{
    AL.MsgContext sectx = null;
    AL.MsgContext chctx = null;

    /// <summary>
    /// Account credentials (uid, password, clientUID) that SaveAccountConfig writes to disk and
    /// LoadAccountConfig reads back; isNeedSignup and signUpUID read from it.
    /// </summary>
    PrivateData privateData = new PrivateData();
    /// <summary>
    /// Set by evtLogin and evtNhnLogin; they only hold it in memory and never save it with
    /// privateData.
    /// </summary>
    string churl = string.Empty;
    string token = string.Empty;
    string store = string.Empty;

    private string _resourceURL = string.Empty;
    public string resourceURL { get { return this._resourceURL; }  }

    private string _resourceID = string.Empty;
    public string resourceID { get { return this._resourceID; } }

    public string uidFb = null;
    public string uidGoogle = null;
    public string uidGameCenter = null;
    public long uidNhn = 0;
    public int signUpValue = 0;

    int useableFeedCount = 0;
    /// <summary>
    /// Guard flags that stop a second add or remove request for the video ad feed from being sent
    /// while one is still pending; each is cleared in its request's callback.
    /// </summary>
    bool isMakingFeedCustomVideoAD = false;
    bool isRemovingFeedCustomVideoAD = false;

    // Reaction type
    public int mateReactionType;
    public int mateRewardTypeId = 0;
    public Raid _raid;
    private string nhnFirstReviewKey = "nhnFirstReview";

    public AL.NetDictionary<int, Effect> saveEffects = new AL.NetDictionary<int, Effect>();

    public string metapsSenario;
    public string presentGiftNotifyType;

    public long m_PVPSeasonID;
    public System.Action<PVPRankData> OnRankList;
    public System.Action<System.Collections.IDictionary> PVPRewardCB;

    /// <summary>
    /// Reads appVersion from config as a number and truncates it to int before turning it into
    /// text, so a stored 123.0 becomes "123".
    /// </summary>
    private string appVersion { get { return ((int)Global.cfg.GetNumber("appVersion", 0)).ToString(); } }

    private Datatable dataTable { get { return Datatable.Inst; } }
    private __Datatable.GameSettingEx dataTableGameSettingEx { get { return __Datatable.GameSettingEx.Inst; } }

    public StoreVersion storeVersion = new StoreVersion();
    public NetDictionary<int, StoreVersion> storeVersions = new NetDictionary<int, StoreVersion>();
    public Version version = new Version();
    public NetDictionary<int, Version> versions = new NetDictionary<int, Version>();
    public List<MainNotice> mainNotices = new List<MainNotice>();
    public ServerMessageInfo serverMessageInfo = new ServerMessageInfo();
    public NetDictionary<int, ServerMessageInfo> serverMessageInfos = new NetDictionary<int, ServerMessageInfo>();
    public User user = new User();
    public NetDictionary<int, User> users = new NetDictionary<int, User>();
    public NetDictionary<long, Explore> explores = new NetDictionary<long, Explore>();
    public NetDictionary<int, ExploreReward> exploreRewards = new NetDictionary<int, ExploreReward>();
    public NetDictionary<int, Lesson> lessons = new NetDictionary<int, Lesson>();
    public List<EventLesson> eventLessons = new List<EventLesson>();
    public NetDictionary<long, Servant> servants = new NetDictionary<long, Servant>();
    public NetDictionary<int, Item> items = new NetDictionary<int, Item>();
    public NetDictionary<int, Recipe> recipes = new NetDictionary<int, Recipe>();
    public NetDictionary<long, Friend> friends = new NetDictionary<long, Friend>();
    public NetDictionary<long, Friend> friendInfos = new NetDictionary<long, Friend>();
    public NetDictionary<long, Feed> feeds = new NetDictionary<long, Feed>();
    public NetDictionary<long, Raid> raids = new NetDictionary<long, Raid>();
    public List<int> dailyBuff = new List<int>();
    public NetDictionary<int, Boss> bosses = new NetDictionary<int, Boss>();
    public NetDictionary<long, Battle> battles = new NetDictionary<long, Battle>();
    public NetDictionary<int, Mileage> mileages = new NetDictionary<int, Mileage>();
    public NetDictionary<int, MileageSchedule> mileageSchedules = new NetDictionary<int, MileageSchedule>();
    public List<EventData> eventDatas = new List<EventData>();
    public NetDictionary<long, Teatime> teatimes = new NetDictionary<long, Teatime>();
    public NetDictionary<long, TeaTimeSchedule> teatimeSchedules = new NetDictionary<long, TeaTimeSchedule>();
    public List<Turn> turns = new List<Turn>();
    public MileageRank mileageRank = new MileageRank();
    public NetDictionary<int, MileageRank> mileageRanks = new NetDictionary<int, MileageRank>();
    public NetDictionary<long, Message> messages = new NetDictionary<long, Message>();
    public NetDictionary<int, Effect> effects = new NetDictionary<int, Effect>();
    public NetDictionary<string, _Event> events = new NetDictionary<string, _Event>();
    public NetDictionary<string, Flag> flags = new NetDictionary<string, Flag>();
    public NetDictionary<int, List<ServantShopSchedule>> servantShopSchedules = new NetDictionary<int, List<ServantShopSchedule>>();
    public NetDictionary<int, List<CrystalBonus>> crystalBonus = new NetDictionary<int, List<CrystalBonus>>();
    public NetDictionary<int, LevelupPackReward> levelupPackRewards = new NetDictionary<int, LevelupPackReward>();
    public List<ServantMultiSchedule> servantMultiSchedules = new List<ServantMultiSchedule>();
    public List<LessonSchedule> lessonSchedules = new List<LessonSchedule>();
    public List<AreaSchedule> areaSchedules = new List<AreaSchedule>();
    public List<GuildInvite> guildInviteList = new List<GuildInvite>();
    public List<GuildFriend> guildInviteRecommand = new List<GuildFriend>();
    public List<GuildApply> guildApplyList = new List<GuildApply>();
    public List<GuildInfo> guildApplyRecommand = new List<GuildInfo>();
    public Dictionary<long, GuildInfoShort> guildInfoShorts = new Dictionary<long, GuildInfoShort>();
    public Dictionary<long, GuildInfoDetailEx> guildInfoDetails = new Dictionary<long, GuildInfoDetailEx>();
    public GuildRank guildRank = new GuildRank();
    public List<GuildBoard> guildBoardList = new List<GuildBoard>();
    public List<GuildLog> guildLogList = new List<GuildLog>();
    public NetDictionary<int, Collect> collects = new NetDictionary<int, Collect>();
    public NetDictionary<long, FondForest> fondForests = new NetDictionary<long, FondForest>();
    public NetDictionary<int, Election> elections = new NetDictionary<int, Election>();
    public NetDictionary<int, ElectionReward> electionRewards = new NetDictionary<int, ElectionReward>();
    public ElectionRank electionRank = new ElectionRank();
    public ElectionServantRank electionServantRank = new ElectionServantRank();
    public NetDictionary<int, ElectionSchedule> electionSchedules = new NetDictionary<int, ElectionSchedule>();
    public NetDictionary<int, SubStory> substorys = new NetDictionary<int, SubStory>();
    public NetDictionary<int, MissionBoard> missionBoards = new NetDictionary<int, MissionBoard>();
    public NetDictionary<string, Mission> missions = new NetDictionary<string, Mission>();
    public NetDictionary<long, CrystalIncentive> crystalIncentive = new NetDictionary<long, CrystalIncentive>();
    public List<MissionSchedule> missionSchedules = new List<MissionSchedule>();
    public List<EventPackageSchedule> eventPackageSchedules = new List<EventPackageSchedule>();
    public NetDictionary<int, MateServant> mateServants = new NetDictionary<int, MateServant>();
    public NetDictionary<int, MateQuest> mateQuests = new NetDictionary<int, MateQuest>();
    public ClientData clientData = new ClientData();
    public List<DtClient> dtClients = new List<DtClient>();
    public int m_iComebackPushPeriod = -1;
    public int m_iComebackPushTime = -1;			//	분단위, ex)10:23 -> 623
    public List<Reward> rewards = new List<Reward>();

    /// <summary>
    /// Most methods below go through Inst rather than this, so they always read the shared
    /// instance's collections.
    /// </summary>
    public static LSHandler Inst { get { return _inst; } }
    public long signUpUID { get { return this.privateData.clientUID; } }
    /// <summary>
    /// A uid of 0 means no account has been stored or assigned yet; LoadAccount uses the same test.
    /// </summary>
    public bool isNeedSignup { get { return this.privateData.uid == 0; } }

    public LSHandler()
    {

    }

    /// <summary>
    /// Only checks that the file exists; it does not check that the file decodes or holds a
    /// non-zero uid, which LoadAccount does.
    /// </summary>
    public bool IsExistAccountConfig()
    {
        return System.IO.File.Exists(PersistentStore.GetPath(cfgFile));
    }

    /// <summary>
    /// Reverses SaveAccountConfig step by step: raw bytes, ALE decode, UTF-8 text, JSON, then
    /// fields copied into privateData. A missing or empty file returns false and leaves privateData
    /// unchanged.
    /// </summary>
    bool LoadAccountConfig()
    {
        byte[] bytes = Util.ReadFile(PersistentStore.GetPath(cfgFile));
        if (bytes == null || bytes.Length == 0)
            return false;

        bytes = Util.ALEDecode(bytes);

        string str = Util.Utf8Decode(bytes);
        Util.GetFields(privateData, Util.JsonDecode(str));
        return true;
    }

    public void SaveAccountConfig()
    {
        // The steps run in the opposite order to LoadAccountConfig (JSON, UTF-8, ALE encode), and
        // the two must stay mirrored or saved accounts will no longer load.
        string str = Util.JsonEncode2(privateData);

        byte[] bytes = Util.Utf8Encode(str);

        bytes = Util.ALEEncode(bytes);

        Util.WriteFile(PersistentStore.GetPath(cfgFile), bytes, true);
    }

    /// <summary>
    /// True only when a config file loaded and it carries a non-zero uid; a file holding uid 0
    /// counts the same as no account.
    /// </summary>
    public bool LoadAccount()
    {
        if (!LoadAccountConfig())
            return false;

        if (privateData.uid == 0)
            return false;

        return true;
    }

    /// <summary>
    /// Expects a string "template key1,key2": the part before the first space is a string.Format
    /// template, and each comma-separated key is a dotted path resolved by GetStringValue. For
    /// example, "page?id={0}&amp;lv={1} user.uidUser,user.iLV" fills {0} and {1} with those two
    /// user fields. Only the first two space-separated tokens are used. A null, empty or
    /// single-token string, or any exception, returns the input unchanged.
    /// </summary>
    public string GetParamsURL(string url)
    {
        try
        {
            if (string.IsNullOrEmpty(url))
            {
                return url;
            }
            else
            {
                var tokens = url.Split(' ');
                if (tokens.Length > 1)
                {
                    var paramKeys = tokens[1];
                    string[] makeKeys = paramKeys.Split(',');
                    List<string> paramValues = new List<string>();
                    foreach (string key in makeKeys)
                    {
                        paramValues.Add(Inst.GetStringValue(key));
                    }
                    return string.Format(tokens[0], paramValues.ToArray());
                }
                else
                {
                    return url;
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogWarning(AL.Logger.Write("Make GetParamsURL Fail", url, ex));
            return url;
        }
    }

    public string GetStringValue(string path)
    {
        // Walks a dotted path starting from the shared instance. "user.sName" reads the field user
        // and then its sName; "items.5.iCount" indexes the items dictionary with key "5" cast to
        // its key type and then reads iCount.
        var tokens = path.Split('.');
        object obj = Inst;
        foreach (var token in tokens)
        {
            try
            {
                // Generic lists take the token as an integer index; generic dictionaries convert
                // the token to the container type's first generic argument before the lookup. Any
                // other generic type turns the result into null.
                if (obj.GetType().IsGenericType)
                {
                    if (obj is IList)
                        obj = ((IList)obj)[int.Parse(token)];
                    else if (obj is IDictionary)
                    {
                        var key = Util.CastValue(obj.GetType().GetGenericArguments()[0], token);
                        obj = ((IDictionary)obj)[key];
                    }
                    else
                        obj = null;
                }
                else
                {
                    // Single throws when no member, or more than one member, has this name; the
                    // catch then sets obj to null.
                    var member = obj.GetType().GetMember(token, stringValueBindingFlags).Single();

                    if (member.MemberType == MemberTypes.Property)
                        obj = obj.GetType().GetProperty(token, stringValueBindingFlags).GetGetMethod(true).Invoke(obj, null);
                    else if (member.MemberType == MemberTypes.Field)
                        obj = obj.GetType().GetField(token, stringValueBindingFlags).GetValue(obj);
                }
            }
            catch (Exception ex)
            {
                // The loop keeps going after a failure, so each remaining token also fails on the
                // null object and logs its own warning. The method then returns an empty string.
                obj = null;
                Debug.LogWarning(AL.Logger.Write("GetStringValue Fail", path, token, ex));
            }
        }

        return (obj == null) ? string.Empty : obj.ToString();
    }

    public void evtSeed(string resID, string resURL)
    {
        this._resourceID = resID;
        this._resourceURL = resURL;
    }

    /// <summary>
    /// Saves the account at once, so that LoadAccount succeeds on the next launch. evtFbLogin,
    /// evtGoogleLogin and evtGameCenterLogin follow the same pattern.
    /// </summary>
    public void evtSignup(long uid, string pw)
    {
        privateData.SetData(uid, pw);

        SaveAccountConfig();
    }

    /// <summary>
    /// Only the endpoint and token are kept, in memory; privateData and the saved file are not
    /// touched.
    /// </summary>
    public void evtLogin(string url, string token)
    {
        churl = url;
        this.token = token;
    }

    public void evtFbLogin(long uid, string pw)
    {
        privateData.SetData(uid, pw);

        SaveAccountConfig();
    }

    public void evtGoogleLogin(long uid, string pw)
    {
        privateData.SetData(uid, pw);

        SaveAccountConfig();
    }

	public void evtGoogleLogin2(long uid, string pw)
	{
		evtGoogleLogin (uid, pw);
	}

	public void evtGameCenterLogin(long uid, string pw)
	{
		privateData.SetData (uid, pw);

		SaveAccountConfig();
	}

    public void evtUidFb(string uidFb)
    {
        this.uidFb = uidFb;
    }

    public void evtUidGoogle(string uidGoogle)
    {
        this.uidGoogle = uidGoogle;
        // If Google Play Games is already signed in as a different user than the one the server
        // reports, that session is signed out so the two do not stay mismatched.
        if (STGooglePlayGameServicesManager.inst.isAuthenticated)
        {
            if (STGooglePlayGameServicesManager.inst.userID != uidGoogle)
            {
                STGooglePlayGameServicesManager.inst.SignOut();
            }
        }
    }

    public void evtUidGameCenter(string uidGameCenter)
    {
		this.uidGameCenter = uidGameCenter;
    }

    /// <summary>
    /// Sets privateData.uid in memory only; the change reaches disk only when SaveAccountConfig is
    /// next called.
    /// </summary>
    public void evtNhnGetId(long uid, long uidNhn)
    {
		privateData.uid = uid;
        this.uidNhn = uidNhn;
    }

    public void evtNhnSignup(long uid, long uidNhn)
    {
		privateData.uid = uid;
        this.uidNhn = uidNhn;
    }

    public void evtNhnLogin(string url, string token)
    {
        churl = url;
        this.token = token;
    }

    /// <summary>
    /// A fixed, order-dependent transform: one XOR with a constant followed by six Util.SwapBit
    /// calls with fixed position pairs. Changing the order or any pair changes the result for every
    /// uid.
    /// </summary>
    public static long ConvertUIDUser(long uiduser)
    {
        uiduser ^= 0x10000000L;
        uiduser = Util.SwapBit(uiduser, 21-20, 21);
        uiduser = Util.SwapBit(uiduser, 23-20, 18);
        uiduser = Util.SwapBit(uiduser, 24-20, 17);
        uiduser = Util.SwapBit(uiduser, 25-20, 15);
        uiduser = Util.SwapBit(uiduser, 30-20, 20);
        uiduser = Util.SwapBit(uiduser, 34-20, 24);
        return uiduser;
    }

	//	클라이언트와 서버와의 시간차.
	long serverTimeDT = 0;

	/// <summary>
	/// serverTimeDT is in the same units as Util.Millis. If the server reported 1,000,500 while
	/// Util.Millis was 1,000,000, the offset is 500, so ToServerTime(2,000) gives 2,500 and
	/// ToClientTime(2,500) gives back 2,000.
	/// </summary>
	public long ToServerTime(long clientTime)
    {
        return clientTime + serverTimeDT;
    }

	public long ToClientTime(long serverTime)
    {
        return serverTime - serverTimeDT;
    }
	
	/// <summary>
	/// Treats serverTime as milliseconds since 1970-01-01, drops the sub-second part, and shifts by
	/// TimeOffsetHour before taking DayOfWeek. The result is therefore 0 for Sunday through 6 for
	/// Saturday in the offset zone.
	/// </summary>
	public int serverDayOfWeek
	{
		get
		{
			DateTime date = new DateTime (1970, 1, 1);
			date = date.AddSeconds (Inst.serverTime / 1000);
			date = date.AddHours (GameSetting.Inst.TimeOffsetHour);
			
			return (int)date.DayOfWeek;
		}
	}

	//	서버 시간 0시 강제 설정변경에 쓰입니다.
	public long serverOffsetTime
	{
		get{
			// DateTime(1,1,1) has 0 ticks, so the result is (serverTime / 1000) * 1000 +
			// TimeOffsetHour * 3,600,000: server epoch milliseconds cut to whole seconds and
			// shifted by the offset.
			DateTime date = new DateTime (1, 1, 1);
			date = date.AddSeconds (Inst.serverTime / 1000);
			date = date.AddHours (GameSetting.Inst.TimeOffsetHour);

			return date.Ticks / TimeSpan.TicksPerMillisecond;
		}
	}

	public long serverOffsetTimeDay
	{
		// Whole days of the shifted time, so the value changes at offset midnight. With offset 9
		// and serverTime 54,000,000, the shifted value is 86,400,000, giving day 1 rather than 0.
		get{ return serverOffsetTime / 1000 / 24 / 60 / 60;}
	}

	public long serverTime
    {
        get { return ToServerTime(Util.Millis); }
    }

    public long clientTime
    {
        get { return Util.Millis; }
    }

    public void ntfSyncTime(long remoteTime, long localTime)
    {
        // localTime is ignored; the offset is taken against the device clock at the moment this
        // call runs.
        serverTimeDT = remoteTime - clientTime;
    }

    /// <summary>
    /// Slot 0 of versions is the only entry used; version is pointed back at it after each update.
    /// storeVersion and storeVersions follow the same pattern.
    /// </summary>
    public void evtVersion(System.Collections.IDictionary d)
    {
        versions.UpdateValue(0, d);
        version = versions[0];
    }

    public void evtStoreVersion(System.Collections.IDictionary d)
    {
        storeVersions.UpdateValue(0, d);
        storeVersion = storeVersions[0];
    }

    public void evtMainNotice(System.Collections.IList d)
    {
        // Each call replaces the whole notice list rather than adding to it.
        mainNotices = new List<MainNotice>();
        Util.ForEach(d, (d2) =>
        {
            var o = new MainNotice();
            Util.GetFields(o, d2);
            mainNotices.Add(o);
        }
        );
    }

    public void evtNotice(System.Collections.IList d)
    {
        // Notice, maintenance, block and banner each wrap their payload under one key and send it
        // through the same slot-0 UpdateValue path, so serverMessageInfo always mirrors that
        // single entry.
        IDictionary dict = new System.Collections.Hashtable();
        dict["notices"] = d;
        serverMessageInfos.UpdateValue(0, dict);
        serverMessageInfo = serverMessageInfos[0];
    }

    public void evtMaintenance(IDictionary d)
    {
        IDictionary dict = new System.Collections.Hashtable();
        dict["maintenance"] = d;
        serverMessageInfos.UpdateValue(0, dict);
        serverMessageInfo = serverMessageInfos[0];
    }

    public void evtBlock(IDictionary d)
    {
        IDictionary dict = new System.Collections.Hashtable();
        dict["block"] = d;
        serverMessageInfos.UpdateValue(0, dict);
        serverMessageInfo = serverMessageInfos[0];

    }

    public void evtBanner(IList d)
    {
        IDictionary dict = new System.Collections.Hashtable();
        dict["banner"] = d;
        serverMessageInfos.UpdateValue(0, dict);
        serverMessageInfo = serverMessageInfos[0];
    }

    public void evtEventData(IDictionary d)
    {
        // When the key is absent, the previous eventDatas list is kept; when it is present, the
        // list is cleared and rebuilt from the payload.
        if (d.Contains("crystalChargeSumBonus"))
        {
            IList list = (IList)d["crystalChargeSumBonus"];
            eventDatas.Clear();
            Util.ForEach(list, (l2) =>
            {
                var o = new EventData();
                Util.GetFields(o, l2);
                eventDatas.Add(o);
            }
            );
        }
    }

    /// <summary>
    /// Returns null for ids that have no lesson type entry, and for category-5 lessons that have no
    /// event lesson active right now. Otherwise a missing or invalid cached Lesson is replaced with
    /// a new one and stored, so later calls get the same object.
    /// </summary>
    public Lesson GetLesson(int idLesson)
    {
        if (!Datatable.Inst.dtLessonType.ContainsKey(idLesson))
            return null;

        if (DatatableManager.GetLessonCategoryByIDLesson(idLesson) == 5 && GetAvailableEventLesson(idLesson) == null)
        {
            return null;
        }

        if (!Inst.lessons.ContainsKey(idLesson) || !Inst.lessons[idLesson].isValid)
            Inst.lessons[idLesson] = new Lesson(idLesson);

        return Inst.lessons[idLesson];
    }

    public EventLesson GetAvailableEventLesson(int idLesson)
    {
        List<EventLesson> eventLessonList = null;
        eventLessonList = eventLessons.FindAll(delegate (EventLesson eventLesson)
        {
            return eventLesson.idEventLesson == idLesson;
        });

        if (eventLessonList != null)
        {
            foreach (EventLesson eventLesson in eventLessonList)
            {
                // The start time is inclusive and the finish time exclusive. When several event
                // lessons with this id cover now, the first one in list order wins.
                if (Inst.serverTime >= eventLesson.start && Inst.serverTime < eventLesson.finish)
                {
                    return eventLesson;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Maps the id to its servant type and returns the owned servant of that type with the highest
    /// iLV. On a tie, the one enumerated first stays; if none is owned, the result is null.
    /// </summary>
    public Servant GetMaxLevelServant(int idServant)
    {
        Servant resultServant = null;
        int targetTypeID = DatatableManager.GetServantTypeID(idServant);

        foreach (KeyValuePair<long, Servant> kvp in Inst.servants)
        {
            if (kvp.Value.servantTypeID != targetTypeID)
                continue;

            if (resultServant == null)
            {
                resultServant = kvp.Value;
                continue;
            }

            if (kvp.Value.iLV > resultServant.iLV)
            {
                resultServant = kvp.Value;
            }
        }

        return resultServant;
    }

    public int GetItemCount(int _idItem)
    {
        if (items.ContainsKey(_idItem))
            return items[_idItem].iCount;
        return 0;
    }

    public bool IsRecipeExist(int _idRecipe)
    {
        return recipes.ContainsKey(_idRecipe);
    }

    /// <summary>
    /// Counts friends whose iTrust is non-zero. CountOfRequestedFriend counts the rest (iTrust ==
    /// 0), so the two always add up to friends.Count.
    /// </summary>
    public int CountOfFriend()
    {
        int count = 0;

        Dictionary<long, Friend>.Enumerator itor = this.friends.GetEnumerator();
        while (itor.MoveNext())
        {
            Friend friend = itor.Current.Value;

            if (friend.iTrust == 0)
                continue;

            ++count;
        }

        return count;
    }

    public int CountOfRequestedFriend()
    {
        int count = 0;

        Dictionary<long, Friend>.Enumerator itor = this.friends.GetEnumerator();
        while (itor.MoveNext())
        {
            Friend friend = itor.Current.Value;

            if (friend.iTrust != 0)
                continue;

            ++count;
        }

        return count;
    }

    public Friend MakeFriendFromME()
    {
        // The nested leader initializer sets values on the leader object that Friend already
        // holds; if Friend left leader null, this would throw NullReferenceException.
        return new Friend
        {
            uidFriend = LSHandler.Inst.user.uidUser,
            sName = LSHandler.Inst.user.sName,
            iLastLogin = LSHandler.Inst.user.iLastLogin,
            sGreeting = LSHandler.Inst.user.sGreeting,
            iLV = LSHandler.Inst.user.iLV,
            leader = { idServant = LSHandler.Inst.user.idLeaderServant, iLV = LSHandler.Inst.user.iLeaderLV },
            uidGuild = LSHandler.Inst.user.uidGuild,
            iGuildClass = LSHandler.Inst.user.iGuildClass,
            idTrophyItem = LSHandler.Inst.user.idTrophyItem
        };
    }

    /// <summary>
    /// First adds or removes the custom video ad feed so that it matches the current ad settings.
    /// It then counts feed list 0 after RemoveUnusedFeed has filtered it.
    /// </summary>
    public int UseableFeedCount()
    {
        // 동영상이 출력되어야하는지 체크.
        if (GameSetting.Inst.IsEnableVideoAD &&
            LSUIHandler.Inst.gameSettingData.enableVideoADFeed &&
            DatatableManager.GetCurrentCountUseVideoAD() == true)
        {
            MakeCustomVideoFeed();
        }
        else
        {
            RemoveCustomVideoFeed();
        }

        long now = serverTime;
        useableFeedCount = 0;
        var feeds = LSUIHandler.Inst.feedData.GetFeedList(0);
        LSUIHandler.Inst.RemoveUnusedFeed(ref feeds);

        return feeds.Count;
    }

    /// <summary>
    /// Returns the first FeedCustomVideoAD found among the shared feeds, or null if there is none.
    /// </summary>
    public FeedCustomVideoAD IsExistFeedCustomVideoAD()
    {
        var itor = Inst.feeds.GetEnumerator();
        while (itor.MoveNext())
        {
            var feed = itor.Current.Value;
            if (feed is FeedCustomVideoAD)
            {
                return feed as FeedCustomVideoAD;
            }
        }

        return null;
    }

    private void MakeCustomVideoFeed()
    {
        // Skips the request when an ad feed already exists or one is already being made, so at
        // most one add request is outstanding at a time.
        if (IsExistFeedCustomVideoAD() != null || isMakingFeedCustomVideoAD == true)
        {
            return;
        }

        isMakingFeedCustomVideoAD = true;

        Inst.doFeedCustomVideoAD(delegate (object obj)
        {
            isMakingFeedCustomVideoAD = false;
        });
    }

    private void RemoveCustomVideoFeed()
    {
        if (isRemovingFeedCustomVideoAD == true)
        {
            return;
        }

        // When no ad feed exists there is nothing to remove, so the flag is not set and no request
        // is sent.
        var feedCustomVideoAD = IsExistFeedCustomVideoAD();
        if (feedCustomVideoAD == null)
        {
            return;
        }

        isRemovingFeedCustomVideoAD = true;

        Inst.doFeedRemove(feedCustomVideoAD.uidFeed, delegate (object obj)
        {
            isRemovingFeedCustomVideoAD = false;
        });
    }

    public TeaTimeSchedule GetCurrentTeatimeSchedule()
    {
        foreach (var uid in teatimeSchedules.Keys)
        {
            TeaTimeSchedule ts = teatimeSchedules[uid];


            // When the user already has a teatime for this schedule's group, the end date is
            // pushed out by iPeriod - 1 days; with iPeriod 3 it ends two days later, and with
            // iPeriod 1 it does not move. Both bounds are shifted by TimeOffsetHour and compared
            // inclusively.
            if (Inst.teatimes.ContainsKey(ts.iGroup))
            {
                DateTime start = Inst.ServerTimeConvert(ts.start);
                start = start.AddHours(GameSetting.Inst.TimeOffsetHour);
                DateTime finish = Inst.ServerTimeConvert(ts.finish);
                finish = finish.AddHours(GameSetting.Inst.TimeOffsetHour).AddDays(ts.iPeriod - 1);
                DateTime now = Inst.GetServerDateTime();
                if (now.CompareTo(start) >= 0 && now.CompareTo(finish) <= 0)
                    return ts;
            }
            else
            {
                DateTime start = Inst.ServerTimeConvert(ts.start);
                start = start.AddHours(GameSetting.Inst.TimeOffsetHour);
                DateTime finish = Inst.ServerTimeConvert(ts.finish);
                finish = finish.AddHours(GameSetting.Inst.TimeOffsetHour);
                DateTime now = Inst.GetServerDateTime();
                if (now.CompareTo(start) >= 0 && now.CompareTo(finish) <= 0)
                    return ts;
            }
        }

        return null;
    }

    public MileageSchedule GetCurrentMileageSchedule()
    {
        // Returns the first schedule, in dictionary order, whose start is at or before serverTime
        // and whose finish is after it; otherwise null.
        foreach (var uid in mileageSchedules.Keys)
        {
            MileageSchedule ms = mileageSchedules[uid];
            if (ms.start <= serverTime && serverTime < ms.finish)
                return ms;
        }

        return null;
    }

    /// <summary>
    /// Null when no mileage schedule is active, or when the active one's idMileage has no loaded
    /// Mileage.
    /// </summary>
    public Mileage GetCurrentMileage()
    {
        MileageSchedule ms = GetCurrentMileageSchedule();
        if (ms != null && mileages.ContainsKey(ms.idMileage))
            return mileages[ms.idMileage];

        return null;
    }

    /// <summary>
    /// True when any schedule window for this shop contains the current server time; now is read
    /// once so every window is checked against the same instant.
    /// </summary>
    public bool IsServantShopSchedule(int idServantShop)
    {
        if (servantShopSchedules.ContainsKey(idServantShop))
        {
            var shopslist = servantShopSchedules[idServantShop];
            long now = serverTime;
            for (int i = 0; i < shopslist.Count; i++)
            {
                if (shopslist[i].start <= now && now < shopslist[i].finish)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Maps a market to the name of its per-market flag; unlisted markets return an empty string.
    /// </summary>
    public string MarketTypeToFlagString(MarketType _market)
    {
        switch (_market)
        {
            case MarketType.AppStore:
                {
                    return "bApple";
                }
            case MarketType.OneStore:
                {
                    return "bOnestore";
                }
            case MarketType.PlayStore:
                {
                    return "bGoogle";
                }
            case MarketType.Amazon:
                {
                    return "bAmazon";
                }
            case MarketType.PlayStore_Freeze:
                {
                    return "bFreezeGoogle";
                }
            case MarketType.AppStore_Freeze:
                {
                    return "bFreezeApple";
                }
            case MarketType.FHL:
                {
                    return "bFhl";
                }
            default:
                {
                    return string.Empty;
                }
        }
    }

    /// <summary>
    /// Returns the first bonus, in list order, that is enabled for the current Market and whose
    /// half-open window contains now; otherwise null.
    /// </summary>
    public CrystalBonus GetCrystalBonus(int idCrystalCharge)
    {
        if (crystalBonus.ContainsKey(idCrystalCharge))
        {
            var shopslist = crystalBonus[idCrystalCharge];
            long now = serverTime;
            for (int i = 0; i < shopslist.Count; i++)
            {
                if (shopslist[i].IsEanbleBounsByMarket(Market) == false)
                {
                    continue;
                }

                if (shopslist[i].start <= now && now < shopslist[i].finish)
                {
                    return shopslist[i];
                }
            }
        }

        return null;
    }

    public bool IsTutorialComplete()
    {
        // Uses >=, so any step at or past ENHANCEMENT_COMPLETE counts as complete.
        return clientData.tutorialStep >= (int)TUTORIAL_STEP.ENHANCEMENT_COMPLETE;
    }

    /// <summary>
    /// Toggles the lock: if Remove finds the uid it is unlocked and false is returned; otherwise it
    /// is added and true is returned. The return value therefore says whether the servant is locked
    /// now.
    /// </summary>
    public bool LockAndUnlockServant(long uidServant)
    {
        if (!clientData.lockingServantList.Remove(uidServant))
        {
            clientData.lockingServantList.Add(uidServant);
            return true;
        }

        return false;
    }

    public bool isLockingServant(long uidServant)
    {
        return clientData.lockingServantList.Contains(uidServant);
    }

    public void AddHomePopupFeed(int idHomePopup)
    {
        // Keeps homePopupList free of duplicates, so adding the same id twice has no effect.
        if(!clientData.homePopupList.Contains(idHomePopup))
        {
            clientData.homePopupList.Add(idHomePopup);
        }
    }

    public int GetServantHPMultiple(int idServantType)
    {
        // Uses the last matching in-service entry in list order and clamps it to 1 to 5: an
        // iMultiple of 8 gives 5, 0 gives 1, and no entry gives 1. GetServantATKMultiple does the
        // same for the ATK type.
        var data = servantMultiSchedules.FindLast(obj => obj.idServant == idServantType && obj.iType == (int)ServantMultipleType.HP && obj.bOnService == true);
        if (data != null)
        {
            return Mathf.Clamp(data.iMultiple, 1, 5);   // 단위 조정
        }

        return 1;
    }

    public int GetServantATKMultiple(int idServantType)
    {
        var data = servantMultiSchedules.FindLast(obj => obj.idServant == idServantType && obj.iType == (int)ServantMultipleType.ATK && obj.bOnService == true);
        if (data != null)
        {
            return Mathf.Clamp(data.iMultiple, 1, 5);   // 단위 조정
        }

        return 1;
    }

    public int OnServiceLessonSubList(int lessonID)
    {
        // Only start is checked, strictly before now, and finish is never looked at; any matching
        // entry is enough to return the single-sublist value. OnServiceArea applies the same rule
        // to areas.
        var subListData = lessonSchedules.FindLast(obj => obj.idLesson == lessonID && obj.start < Inst.serverTime);

        if (subListData != null)
        {
            return (int)(lessonServiceMaxNum.ONE); //최대 서브목록 개수 : 1개
        }

        return 0; // 상시서비스 하지 않음.
    }

    public int OnServiceArea(int areaID)
    {
        var areaData = areaSchedules.FindLast(obj => obj.idArea == areaID && obj.start < Inst.serverTime);

        if (areaData != null)
        {
            return (int)(AreaServiceMaxNum.ONE); //special 지역 개수 : 1개
        }

        return 0; // 상시서비스 하지 않음.
    }

    /// <summary>
    /// Among schedules whose half-open window contains now, returns the one with the highest
    /// uidElectionSchedule, so overlapping schedules resolve to the highest uid.
    /// </summary>
    public ElectionSchedule GetCurrentElectionSchedule()
    {
        ElectionSchedule curES = null;
        foreach (int key in electionSchedules.Keys)
        {
            if (electionSchedules[key].start <= serverTime && serverTime < electionSchedules[key].finish)
            {
                if (curES == null || curES.uidElectionSchedule < electionSchedules[key].uidElectionSchedule)
                {
                    curES = electionSchedules[key];
                }
            }
        }
        return curES;
    }

    /// <summary>
    /// Prefers the current schedule. Otherwise it returns the ended schedule (finish at or before
    /// now) with the highest uidElectionSchedule, or null if none has ended.
    /// </summary>
    public ElectionSchedule GetFinalElectionSchedule()
    {
        var currentElectionSchedule = GetCurrentElectionSchedule();
        if (currentElectionSchedule != null)
            return currentElectionSchedule;
        ElectionSchedule curES = null;
        foreach (int key in electionSchedules.Keys)
        {
            if (electionSchedules[key].start <= serverTime && electionSchedules[key].finish <= serverTime)
            {
                if (curES == null || curES.uidElectionSchedule < electionSchedules[key].uidElectionSchedule)
                {
                    curES = electionSchedules[key];
                }
            }
        }

        return curES;
    }

    private Dictionary<int, long> servantBookCheckMap = new Dictionary<int, long>();
    private Dictionary<int, long> servantMaxLvBookCheckMap = new Dictionary<int, long>();

    public NetDictionary<long, AlterSidianRP> m_AlterSidianRP = new NetDictionary<long, AlterSidianRP>();
}
