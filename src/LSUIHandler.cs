/*
 * Holds the process-wide UI state shared across scenes and popups: one lazily created singleton
 * that carries scene hand-off fields, formatting helpers, feed and message bookkeeping, squad and
 * alliance views, and persisted settings. The static constructor builds the singleton, registers
 * eight persistable sub-objects, loads them from an encoded file and writes them back, so
 * persisted values exist before any member is read. Nested data classes subscribe to LSHandler
 * collection events when they are constructed, so LSHandler.Inst and its collections must already
 * exist when LSUIHandler is first touched. Squad and alliance properties reshape LSHandler's
 * client data in place and hand out working copies that Clear() discards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using SimpleJSON;

//-------------------------------------------------
public class LSUIHandler
{
	//-----------------------------------------------
	public UserInformation.ManageType manageType;		// UserInfomation에서 정한 이동. 지역변수는 이곳에서만 사용한다.

	/// <summary>
	/// Scene-to-scene hand-off values: a scene sets them before switching and the next scene reads
	/// them; nothing in this class resets them.
	/// </summary>
	public ClubBoardLogic.SceneType boardType;		// 클럽 게시판 이용 방식이 화면마다 다르기 때문에 이렇게 해 둔다 각 씬에서만 사용하는 방식으로
	public ClubRaidBossLogic.TapType raidBossTapType;

	/// <summary>
	/// Hand-off ids for the marriage flow, held here so the next scene can read them after a
	/// transition.
	/// </summary>
	public int MateUserActionId;		// 결혼한 유저의 uid
	public int MateConId;				// 결혼 등록한 컨텐츠 ID
	public int MateReactionId;			// 결혼 성공시 파도파도 팝업 적용 id

	public int homePopupButtonValue;		// 팝업상인 버튼 value
	/// <summary>
	/// Both flags are plain hand-off state; this class never reads or clears them.
	/// </summary>
	public bool fusionEndMateFlag;			// 합체하는 서번트와 결혼이 풀려서 다른 서번트와 결혼이 해제되도면 해제되는 몬스터 상세로 이동하기 위해서 필요한 플레그
	public bool changeEndMateFlag;			// 합체하는 서번트와 결혼이 풀렸을 때 공용으로 필요한 플래그 (합체/SkUP)
	public int MateConListId;				// 결혼상태에서 클릭해서 이동한 서번트 리스트 conID 저장

	/// <summary>
	/// Process-lifetime flags; they are not part of the saved data, so they reset on every launch.
	/// </summary>
	public bool oneTimeFlag;				// 타이틀 씬 프로모션이 자동으로 다시 켜지지 않게하기 위해서 (다르게 해도될듯하지만 편하라고 만들어둠)
	public bool checkVersionFlag;			// 앱내 버전체크 됐는지 확인하는 전역 플래그
	public bool flexUpdateCancel;

	//-----------------------------------------------
	private static LSUIHandler _inst = new LSUIHandler();

	/// <summary>
	/// Single shared instance, created by the static field initializer before the static
	/// constructor body runs, so Inst is already valid inside that constructor.
	/// </summary>
	public static LSUIHandler Inst { get { return _inst; } }

	//-----------------------------------------------
	private string saveDataPath = "appData.txt";
	/// <summary>
	/// Name-to-encoded-string map written to and read from the save file; LoadData replaces it
	/// wholesale with the decoded dictionary.
	/// </summary>
	private Dictionary<string, object> savedData = new Dictionary<string, object>();
	/// <summary>
	/// Objects whose fields are persisted; SaveData and LoadData key each one by its runtime type
	/// name, so every entry must be of a distinct type or they would overwrite each other.
	/// </summary>
	private List<AL.MemberToString> savedDataList = new List<AL.MemberToString>();

	//-----------------------------------------------
	private void MakeSavedDataList()
	{
		// Locked and guarded on Count so a second call does not register the same objects twice.
		lock (savedDataList)
		{
			if (savedDataList.Count != 0)
				return;

			// The eight registered objects are field instances of this singleton, so loading fills
			// the same objects the rest of the game reads.
			savedDataList.Add(ciData);
			savedDataList.Add(introData);
			savedDataList.Add(country);
			savedDataList.Add(language);
			savedDataList.Add(provisionData);
			savedDataList.Add(remoteNotificationData);
            savedDataList.Add(localNotificationData);
			savedDataList.Add(gameSettingData);
		}
	}

	//-----------------------------------
	static LSUIHandler()
	{
		// Shared by every StringBuilderAppendFormat call; it must exist before any formatting
		// helper runs.
		stringBuilder = new System.Text.StringBuilder();

		// Club name and board text length limits; these values are set here and not loaded from
		// the save file.
		minClubNamingLength = 3;
		maxClubNamingLength = 12;

		minClubBoardContentsLength = 0;
		maxClubBoardContentsLength = 400;

		// Order matters: the list must exist before loading, and loading precedes saving so stored
		// values are not overwritten by defaults; the save then rewrites the file from the merged
		// state.
		Inst.MakeSavedDataList();
		Inst.LoadData();
		Inst.SaveData();
	}

	//영구저장
	//LSUIHandler로 저장하는 값은 영구적이다.
	public void SaveData()
	{
		// Any exception in encoding or writing is swallowed, so a failed save leaves the previous
		// file and gives the caller no signal.
		try
		{
			// An empty list means registration has not run yet; saving then would write an empty
			// map over good data.
			if (savedDataList.Count == 0)
				return;

			savedData.Clear();

			for (int i = 0; i < savedDataList.Count; i++)
			{
				AL.MemberToString data = savedDataList[i];
				// Each object's ToString output becomes the value stored under its type name, e.g.
				// key "GameSettingData".
				savedData[data.GetType().Name] = data.ToString();
			}

			// Pipeline: dictionary to JSON, JSON to UTF-8 bytes, bytes through ALEEncode, then
			// written to the persistent path; LoadData undoes the steps in reverse order.
			string json = AL.Util.JsonEncode2(savedData);
			byte[] bytes = AL.Util.Utf8Encode(json);
			bytes = AL.Util.ALEEncode(bytes);
			AL.Util.WriteFile(AL.PersistentStore.GetPath(saveDataPath), bytes, true);
		}
		catch
		{
		}
	}

	/// <summary>
	/// Reverses SaveData: read, ALEDecode, UTF-8 decode, JSON decode, then copies fields into each
	/// registered object whose type name is present. Missing file, null bytes or any exception
	/// leaves the objects at their constructed defaults.
	/// </summary>
	public void LoadData()
	{
		try
		{
			if (savedDataList.Count == 0)
				return;

			if (!File.Exists(AL.PersistentStore.GetPath(saveDataPath)))
				return;

			byte[] bytes = AL.Util.ReadFile(AL.PersistentStore.GetPath(saveDataPath));
			if (bytes == null)
				return;

			bytes = AL.Util.ALEDecode(bytes);
			string json = AL.Util.Utf8Decode(bytes);
			// The cast assumes the top-level JSON is an object; anything else throws and the catch
			// leaves every registered object untouched.
			savedData = (Dictionary<string, object>)AL.Util.JsonDecode(json);

			for (int i = 0; i < savedDataList.Count; i++)
			{
				AL.MemberToString data = savedDataList[i];
				// Objects absent from the file, such as a type registered after the file was
				// written, keep their defaults.
				if (!savedData.ContainsKey(data.GetType().Name))
					continue;

				// Each stored value is itself a JSON string, so it is decoded a second time before
				// GetFields copies its values onto the live object.
				AL.Util.GetFields(data, AL.Util.JsonDecode((string)savedData[data.GetType().Name]));
			}
		}
		catch
		{
		}
	}

	//NGUI public
	//-----------------------------------
	public PackagePopup eventPackagePopup;
	public DisplayRewardListPopup displayRewardListPopup;
	/// <summary>
	/// Both slot references are set by reward-selection UI so later code can check what was chosen.
	/// </summary>
	public AlterSidianInfoSlot selectAlterSidianSlot;		// 파도의 보상중. 제대의 고룡을 선택 했을 경우. 선택 여부 확인을 위해 처리.
	public AlterSidianClassSlot classSlot;					// 파도의 보상중. 제대의 고룡을 선택 했을 경우. 선택 여부 확인을 위해 처리.
	public bool needClearAllSpotPopup;						// ClearAllSpotPopup

	/// <summary>
	/// Returns the stored popup or null; callers must handle null when none was registered through
	/// SetEventPackagePopup.
	/// </summary>
	public PackagePopup GetEventPackage()
	{
		if (eventPackagePopup != null)
			return eventPackagePopup;

		return null;
	}

	public void SetDisplayRewardListPopup(DisplayRewardListPopup drlp)
	{
		displayRewardListPopup = drlp;
	}

	/// <summary>
	/// Returns whatever SetDisplayRewardListPopup last stored, or null.
	/// </summary>
	public DisplayRewardListPopup GetDisplayRewardListPopup()
	{
		if (displayRewardListPopup != null)
			return displayRewardListPopup;

		return null;
	}

	public void SetEventPackagePopup(PackagePopup ep)
	{
		eventPackagePopup = ep;
	}

	/// <summary>
	/// Returns false for every iapID.
	/// </summary>
	public bool GetAlreadyPurchaseState(int iapID)
	{
		return false;
	}

	//-----------------------------------
	public int storyTextID;
	public int tutorialTextID;
	public bool isExistDailyReward;

	//-----------------------------------
	public LSHandler.Servant fusionBase;
	/// <summary>
	/// Fusion selection passed between servant screens.
	/// </summary>
	public ServantsInfo fusionServant;
	public int fusionMaterial;

	//-----------------------------------
	//GC 방지용 stringBuilder
	private static System.Text.StringBuilder stringBuilder;

	public static int minClubNamingLength;
	public static int maxClubNamingLength;

	public static int minClubBoardContentsLength;
	public static int maxClubBoardContentsLength;

	//-----------------------------------
	public long firstUidGuildBoard;
	public CollectMissionType collectMissionType;
	/// <summary>
	/// Filled by LoadTipData; each call appends, so calling it twice doubles the entries.
	/// </summary>
	public List<int> tipList = new List<int>();

	/// <summary>
	/// Appends six ids: three from the loop (the end bound is exclusive) and three listed one by
	/// one.
	/// </summary>
	public void LoadTipData()
	{
		for (int i = 2609; i < 2612; i++)
			tipList.Add(i);

		tipList.Add(2614);
		tipList.Add(2615);
		tipList.Add(2617);
	}

	public List<AlterSidianClassSlot> alterSidianClassSlotList = new List<AlterSidianClassSlot>();

	//양식본 편법
	public AtelierTabType atelierTabType;
	public GameSettingTapType gameSettingTapType;
	public ClubSettingTapType clubSettingTapType;
	/// <summary>
	/// Defaults to MemberType_Member until a screen sets another type.
	/// </summary>
	public ClubMemberLogic.MemberType memberType = ClubMemberLogic.MemberType.MemberType_Member;

	public BattleType battleType;
	public bool raidEditFlag;

	//-----------------------------------
	public bool availableExploreFinish = true;

	//전역 씬 인식
	public Dictionary<string, long> dicSceneData = new Dictionary<string, long>();
	public Dictionary<string, float> dicTableViewPositionY = new Dictionary<string, float>();

	//-----------------------------------
	public CIData ciData = new CIData();
	public IntroData introData = new IntroData();
	public Country country = new Country();
	public Language language = new Language();

	//-----------------------------------
	public Altar altar = new Altar();
	public RaidBossSummon raidBossSummon = new RaidBossSummon();

	/// <summary>
	/// MessageData and FeedData subscribe to LSHandler events in their constructors, which run as
	/// this singleton is built.
	/// </summary>
	public FeedData feedData = new FeedData();
	public PlayLessonData playLessonData = new PlayLessonData();
	public BattleData battleData = new BattleData();
	public ReadyForBattleData readyForBattleData = new ReadyForBattleData();
	public ItemData itemData = new ItemData();
	public FriendData friendData = new FriendData();
	public ServantShopData servantShopData = new ServantShopData();

	/// <summary>
	/// Two independent reward trackers; InitDailyReward seeds days from the login-sequence and
	/// login-day counters.
	/// </summary>
	public DailyReward daysReward = new DailyReward();
	public DailyReward seqReward = new DailyReward();

	public MessageData messageData = new MessageData();

	public ProvisionData provisionData = new ProvisionData();
	public RemoteNotificationData remoteNotificationData = new RemoteNotificationData();
	public LocalNotificationData localNotificationData = new LocalNotificationData();
	public GameSettingData gameSettingData = new GameSettingData();

	public SceneSortData sceneSortData = new SceneSortData();

	//조건이 쓸데없이 많은데 정리 안함
	public _ClientData clientData = new _ClientData();

	//Battle 에서 리워드를 넘겨주는 용도
	public List<LSHandler.Reward> rewards				= new List<LSHandler.Reward>();

	public KindOfTeam kindOfTeam						= KindOfTeam.SQUAD;
	public PackageType packageShopMenu					= PackageType.LevelUp;

	public List<int> raidBuffList = new List<int>();

	//레이드 도움말 체크용 변수
	public ClubHelpType clubHelpType = ClubHelpType.Help;

	/// <summary>
	/// Map of servant uid to uid used by servant-change selection screens.
	/// </summary>
	public Dictionary<long, long> dicSeletedServantChange = new Dictionary<long, long>();
	/// <summary>
	/// True when typeId is in LSHandler's daily buff list or in this object's raidBuffList; either
	/// list alone is enough.
	/// </summary>
	public bool checkRaidBuffServant(int typeId)
	{
		if (LSHandler.Inst.dailyBuff.Contains(typeId) == true)
			return true;
		if (Inst.raidBuffList.Contains(typeId))
			return true;

		return false;
	}

	/// <summary>
	/// Counts squads in the first alliance that hold at least one servant still owned. Reading
	/// clientData.alliance first normalizes the data to one alliance of three squads. Example:
	/// squads [5,0,0], [0,0,0], [7,8,0] with servants 5, 7 and 8 owned gives 2; the break stops a
	/// squad from counting more than once.
	/// </summary>
	public int CountAllianceLine()
	{
		int count = 0;
		List<long[]> alliance = clientData.alliance[0];
		for (int i = 0; i < alliance.Count; i++)
		{
			for (int j = 0; j < alliance[i].Length; j++)
			{
				if (LSHandler.Inst.servants.ContainsKey(alliance[i][j]))
				{
					count++;
					break;
				}
			}
		}
		return count;
	}

	//-----------------------------------
	public void GachaRareVibrate()
	{
		// Vibrates only when the rare-gacha vibration setting is on.
		if (LSUIHandler.Inst.gameSettingData.enableGachaRareVibration == true)
			Vibrate();
	}

	private void Vibrate()
	{
		Handheld.Vibrate();
	}

	/// <summary>
	/// Resets both reward types to None and copies the current login counters; SetData fills type,
	/// id and count later.
	/// </summary>
	public void InitDailyReward()
	{
		seqReward.type = DailyReward.DailyRewardType.None;
		seqReward.days = LSHandler.Inst.user.iLoginSeq;

		daysReward.type = DailyReward.DailyRewardType.None;
		daysReward.days = LSHandler.Inst.user.iLoginDays;
	}

	public string uidFormatter
	{
		// Composite format for uids: 12345678 formats as "012 345 678", padded to nine digits in
		// groups of three.
		get { return "{0:000 000 000}"; }
	}

	//-----------------------------------
	//전역 씬 인식
	public void Clear()
	{
		dicSceneData.Clear();

		clientData.currentSquads.Clear();
		dicTableViewPositionY.Clear();
	}

	//-----------------------------------
	public string StringBuilderAppendFormat(string format, params object[] args)
	{
		// The shared builder is emptied before each use so text from a previous call never leaks
		// into the result; ToString returns a new string.
		stringBuilder.Remove(0, stringBuilder.Length);
		return stringBuilder.AppendFormat(format, args).ToString();
	}

	/// <summary>
	/// Same as the string overload, with the format text looked up from the UI text table.
	/// </summary>
	public string StringBuilderAppendFormat(UIText idText, params object[] args)
	{
		stringBuilder.Remove(0, stringBuilder.Length);
		return stringBuilder.AppendFormat(DatatableManager.GetUIText(idText), args).ToString();
	}

	//클럽 게시판 해당 날짜를 알려줌
	public string GetBoardFullDate(long date)
	{
		// After ToClientTime the value is treated as milliseconds since 0001-01-01; multiplying by
		// 10000 converts it to DateTime ticks of 100 ns.
		date = LSHandler.Inst.ToClientTime(date);
		return new System.DateTime(date * 10000).ToString(DatatableManager.GetUIText(UIText.CLUB_BOARD_FULL_DATE_FORMAT));
	}

		//클럽 게시판 기준에 따르는 날짜를 알려줌
	public string GetBoardDate(long date)
	{
		// Picks a format by comparing the post time with midnight at the start of today. A post
		// after today's midnight uses the day format; a post at or before midnight uses the time
		// format.
		date = LSHandler.Inst.ToClientTime(date);
		System.DateTime currrentDate = System.DateTime.Now;
		// Despite its name, this value is today's date at 00:00, built from year, month and day
		// only.
		System.DateTime yesterdayDate = new System.DateTime(currrentDate.Year, currrentDate.Month, currrentDate.Day);
		System.DateTime boardDate = new System.DateTime(date * 10000);

		if (yesterdayDate.Ticks < boardDate.Ticks)
			return boardDate.ToString(DatatableManager.GetUIText(UIText.CLUB_BOARD_DATE_DAY_FORMAT));
		else
			return boardDate.ToString(DatatableManager.GetUIText(UIText.CLUB_BOARD_DATE_TIME_FORMAT));
	}

	//-----------------------------------
	public float fAltarEnergyPercent
	{
		// Percent for the current user's altar energy.
		get { return GetAltarEnergyPercent(LSHandler.Inst.user.iAltarEnergy); }
	}

	public float GetAltarEnergyPercent(int iAltarEnergy)
	{
		// Maps energy onto a 0 to 300 scale, 100 per band. Example with thresholds 1000, 2000,
		// 3000: energy 1234 falls in the second band, percent = 100, devide = 234, deno = 1000,
		// giving 123.4. Energy beyond the third threshold is capped at 300 by the Min below.
		float percent = 0f;
		int devide = 0,
			deno = 0;

		if (iAltarEnergy < GameSetting.Inst.AltarFull1)
		{
			percent = 0;
			devide = iAltarEnergy - 0;
			deno = GameSetting.Inst.AltarFull1;
		}
		else if (iAltarEnergy < GameSetting.Inst.AltarFull2)
		{
			percent = 100;
			devide = iAltarEnergy - GameSetting.Inst.AltarFull1;
			deno = GameSetting.Inst.AltarFull2 - GameSetting.Inst.AltarFull1;
		}
		else
		{
			percent = 200;
			devide = iAltarEnergy - GameSetting.Inst.AltarFull2;
			deno = GameSetting.Inst.AltarFull3 - GameSetting.Inst.AltarFull2;
		}

		//-----------------
		double value = (double)devide / deno * 1000;		//소숫점 첫째자릿수까지 뽑기 위해 일단 조정
		value = (int)value / 10f;							//뽑은 소숫점 첫째자리만 남김

		// Min caps the in-band part at 100, which only matters in the top band where energy can
		// pass AltarFull3.
		return percent + (float)System.Math.Min(value, 100);
	}

	public int GetAltarEnergyStep(int iAltarEnergy)
	{
		// Returns the band index 0 to 3; unlike GetAltarEnergyPercent it has a distinct step once
		// energy reaches AltarFull3.
		if (iAltarEnergy < GameSetting.Inst.AltarFull1)
			return 0;
		else if (iAltarEnergy < GameSetting.Inst.AltarFull2)
			return 1;
		else if (iAltarEnergy < GameSetting.Inst.AltarFull3)
			return 2;
		else
			return 3;
	}

	//앱스토어 버전 출력 전용
	public static string GetAppVersionString()
	{
		// Reads the numeric appVersion from config, defaulting to 0, and formats it as at least
		// four digits.
		int iVersion = (int)Global.cfg.GetNumber("appVersion", 0);
		string strVersion = Inst.StringBuilderAppendFormat("{0:0000}", iVersion);
		
		// Only exact four-character results are reshaped; 12345 or a negative value such as
		// "-0012" are returned unchanged.
		if(strVersion.Length != 4)
			return strVersion;

		// Example: 1234 becomes "1.234", then "1.2.34", and removing the last character gives
		// "1.2.3"; 0012 becomes "0.0.1". The fourth digit is always dropped.
		strVersion = strVersion.Insert(1, ".").Insert(3, ".");
		strVersion = strVersion.Remove(strVersion.Length-1);
		
		return strVersion;
	}

	//-----------------------------------
	public static string ItemNameFormat(int idItem, int count, bool dontOmitCount = false)
	{
		// Counts of 0 or 1 are omitted unless dontOmitCount is set; otherwise item 7 with count 3
		// formats as "name x 3".
		if (!dontOmitCount && count <= 1)
			return DatatableManager.GetItemName(idItem);

		return Inst.StringBuilderAppendFormat("{0} x {1}", DatatableManager.GetItemName(idItem), count);
	}

	public static string CrystalNameFormat(int count)
	{
		// These helpers all share the "{0} x {1}" pattern with a label from the UI text table and
		// go through the shared builder.
		return Inst.StringBuilderAppendFormat("{0} x {1}", DatatableManager.GetUIText(UIText.DAILYREWARD_CRYSTAL), count);
	}

	public static string GoldNameFormat(int count)
	{
		return Inst.StringBuilderAppendFormat("{0} x {1}", DatatableManager.GetUIText(UIText.DAILYREWARD_GOLD), count);
	}

	public static string TicketNameFormat(int count)
	{
		return Inst.StringBuilderAppendFormat("{0} x {1}", DatatableManager.GetUIText(UIText.DAILYREWARD_TICKET), count);
	}

	public static string EtherNameFormat(int count)
	{
		return Inst.StringBuilderAppendFormat("{0} x {1}", DatatableManager.GetUIText(UIText.DAILYREWARD_ETHER), count);
	}

	public static string DarkEtherNameFormat(int count)
	{
		return Inst.StringBuilderAppendFormat("{0} x {1}", DatatableManager.GetUIText(UIText.DAILYREWARD_DARKETHER), count);
	}

	public static string DarkCrystalNameFormat(int count)
	{
		return Inst.StringBuilderAppendFormat("{0} x {1}", DatatableManager.GetUIText(UIText.DAILYREWARD_DARKCRYSTAL), count);
	}

	public static string AlterSidianNameFormat(int id, int count)
	{
		// Uses the servant name table for the id, not the item table.
		return Inst.StringBuilderAppendFormat("{0} x {1}", DatatableManager.GetServantNameByID(id), count);
	}

	public static string ClubPointNameFormat(int count)
	{
		return Inst.StringBuilderAppendFormat("{0} x {1}", DatatableManager.GetUIText(UIText.CLUB_RANKREWARD_CLUBPOINT), count);
	}

	//-----------------------------------
	public List<long> RemoveUnusedFeed(ref List<LSHandler.Feed> _list)
	{
		// Filters _list in place and returns uids of expired feeds that should also be removed
		// from the server-side collection. Removal uses RemoveAt followed by i-- so the element
		// shifted into slot i is checked next.
		List<long> expiredFeeds = new List<long>();
		List<long> removeFeeds = new List<long>();

		for (int i = 0; i < _list.Count; i++)
		{
			// Feeds that have not started yet are dropped from the list but never reported.
			if (_list[i].iStart > LSHandler.Inst.serverTime)
			{
				_list.RemoveAt(i);
				i--;
			}
			else if (_list[i].isExpired)
			{
				// Expired battles against Exceptional enemies are always recorded as candidates,
				// whatever their level, tutorial or next-spot values.
				if (_list[i].idFeed == (int)ServerFeedType.Battle && (_list[i] as LSHandler.FeedBattle).enemyType == (int)EnemyType.Exceptional)
				{
					expiredFeeds.Add(_list[i].uidFeed);
				}
				else
				{
					// Expired battles against Unknown enemies are dropped without being recorded;
					// continue skips the shared removal below because it already happened.
					if (_list[i].idFeed == (int)ServerFeedType.Battle && (_list[i] as LSHandler.FeedBattle).enemyType == (int)EnemyType.Unknown)
					{
						_list.RemoveAt(i);
						i--;
						continue;
					}

					// Other expired feeds are recorded only when level, tutorial and next spot are
					// all zero; all expired feeds are removed from the list either way.
					if (_list[i].iLv == 0 && _list[i].iTutorial == 0 && _list[i].idSpotNext == 0)
						expiredFeeds.Add(_list[i].uidFeed);
				}

				_list.RemoveAt(i);
				i--;
			}
			else if (_list[i].uidBattle != 0 && !LSHandler.Inst.battles.ContainsKey(_list[i].uidBattle))
			{
				_list.RemoveAt(i);
				i--;
			}
		}

		// Second pass: a candidate is returned only if it still exists in LSHandler's feeds and is
		// not null.
		for (int i = 0; i < expiredFeeds.Count; i++)
		{
			if (!LSHandler.Inst.feeds.ContainsKey(expiredFeeds[i]))
				continue;

			LSHandler.Feed feed = LSHandler.Inst.feeds[expiredFeeds[i]];
			if (feed == null)
				continue;

			// Non-battle feeds must have reached End; battle feeds may pass in any state.
			if (feed.iState != (int)ServerFeedState.End && feed.idFeed != (int)ServerFeedType.Battle)
				continue;

			// A battle still in progress (not End, battle present, enemy HP above 0, expiry after
			// server time) is kept.
			if (feed.iState != (int)ServerFeedState.End && feed.idFeed == (int)ServerFeedType.Battle && LSHandler.Inst.battles.ContainsKey(feed.uidBattle)
				&& (feed as LSHandler.FeedBattle).enemyCurrentHP > 0
				&& (feed as LSHandler.FeedBattle).iExpire > LSHandler.Inst.serverTime)
				continue;

			// Feeds without a battle uid are never returned, so the result holds only
			// battle-linked feeds.
			if (feed.uidBattle == 0)
				continue;

			removeFeeds.Add(expiredFeeds[i]);
		}

		return removeFeeds;
	}

	//-----------------------------------

	public class CIData : AL.MemberToString
	{
		/// <summary>
		/// Entries rebuilt by SetCIData; rows whose image cannot be resolved are left out, so the
		/// list can be shorter than the source table.
		/// </summary>
		public List<Data> ciDatas = new List<Data>();

		public CIData()
		{

		}

		/// <summary>
		/// Loads CI rows for the current language into the singleton's ciData and saves at once, so
		/// the next launch can use them before tables are read.
		/// </summary>
		public void SetCurrentLanguageCIData()
		{
			List<_Datatable.CI> ciDatas = DatatableManager.GetCIData(LSUIHandler.Inst.language.GetLanguageType());
			LSUIHandler.Inst.ciData.SetCIData(ciDatas);
			LSUIHandler.Inst.SaveData();
		}

		public void SetCIData(List<_Datatable.CI> ci)
		{
			// Clears first, so the result reflects only the given rows; an empty input leaves an
			// empty list.
			ciDatas.Clear();

			for (int i = 0; i < ci.Count; i++)
				AddCIData(ci[i]);
		}

		void AddCIData(_Datatable.CI ciData)
		{
			// The image path is resolved to a resource id; a null id means the resource is
			// unavailable, and the row is skipped.
			string idImage = ResourceManager.Inst.GetID(AL.ResourceManager.rawImagePath + ciData.CIImage);

			if (idImage == null)
				return;

			Data data = new Data();
			data.image = ciData.CIImage;
			data.idImage = idImage;
			data.backgroundColor_R = ciData.BackgroundColor_R;
			data.backgroundColor_G = ciData.BackgroundColor_G;
			data.backgroundColor_B = ciData.BackgroundColor_B;
			data.offset_X = ciData.Offset_X;
			data.offset_Y = ciData.Offset_Y; ;
			ciDatas.Add(data);
		}

		//-----------------------------------
		public class Data : AL.MemberToString
		{
			/// <summary>
			/// Serializable fields persisted through the parent CIData; colors and offsets are kept
			/// as doubles.
			/// </summary>
			public string image;
			public string idImage;
			public double backgroundColor_R;
			public double backgroundColor_G;
			public double backgroundColor_B;
			public double offset_X;
			public double offset_Y;

			public Data()
			{

			}

			public Color backgroundColor
			{
				// Built from the three stored channels; Unity's three-argument Color sets alpha to
				// 1.
				get { return new Color((float)backgroundColor_R, (float)backgroundColor_G, (float)backgroundColor_B); }
			}
		}
	}

	//-----------------------------------
	public class IntroData : AL.MemberToString
	{
		/// <summary>
		/// Defaults to empty and never becomes null through SetIntroImage, so the saved value is
		/// always a string.
		/// </summary>
		public string introImage = string.Empty;

		public IntroData()
		{

		}

		public void SetIntroImage(string image)
		{
			if (image == null)
				image = string.Empty;
			introImage = image;
		}
	}

	public class Language : AL.MemberToString
	{
		/// <summary>
		/// An empty languageType means "not chosen yet"; the next read detects and applies the
		/// system language.
		/// </summary>
		public string languageType = string.Empty;
		/// <summary>
		/// -99 marks an unset mode; any negative value makes SetLanguage reset the forced
		/// line-break mode instead of forcing one.
		/// </summary>
		public int linebreakMode = -99;

		public Language()
		{

		}

		/// <summary>
		/// Applies a language choice: stores type and mode, updates the global line-break setting,
		/// tells the active scene, and reinitializes the built-in string table. A null argument
		/// changes nothing.
		/// </summary>
		public void SetLanguage(_Datatable.Language language)
		{
			if (language == null)
				return;
			// languageType is assigned before GetLineBreakMode runs, so its InitLanguage check
			// finds a value when LanguageType is non-empty and does not call back into
			// SetLanguage.
			this.languageType = language.LanguageType;
			this.linebreakMode = language.LineBreakMode;

			if(linebreakMode < 0)
			{
				UIViewGlobalSetting.ResetForceLineBreakMode();
			}
			else
			{
				UIViewGlobalSetting.SetForceLineBreakMode((UILineBreakMode)GetLineBreakMode());
			}

			// Scene notification is skipped when no scene manager or current scene exists, such as
			// during startup.
			if(SceneManager.Inst != null && SceneManager.Inst.currentScene != null)
			{
				SceneManager.Inst.currentScene.OnChangedLanguage();
			}

			NormalSingleton<BuiltInStringTable>.Instance.Init();
		}

		/// <summary>
		/// Looks up a per-language string in a config dictionary keyed by language code. Example:
		/// with {"ko":…, "en":…}, current language "ja" and config language "en", the "en" entry is
		/// returned. When the key is absent, defaultText is returned.
		/// </summary>
		public string GetGlobalText(AL.Config cfg, string key, string defaultText)
		{
			System.Collections.IDictionary dic = cfg.GetDictionary(key, null);
			if (dic != null)
			{
				string lang = GetLanguageType();
				if (!dic.Contains(lang))
				{
					lang = GetDefaultLanguageType();
				}
				return (string)dic[lang];
			}
			else
			{
				return defaultText;
			}
		}

		/// <summary>
		/// Both getters call InitLanguage first, so the first read on a fresh install picks and
		/// applies the system language.
		/// </summary>
		public string GetLanguageType()
		{
			InitLanguage();
			return this.languageType;
		}

		public int GetLineBreakMode()
		{
			InitLanguage();
			return this.linebreakMode;
		}

		void InitLanguage()
		{
			if (string.IsNullOrEmpty(languageType))
				SetLanguage(GetSystemLanguage());
		}

		/// <summary>
		/// Only languages in the supported list map to their own code; others go to the Unknown
		/// case, which uses the config defaults.
		/// </summary>
		_Datatable.Language GetSystemLanguage()
		{
			var systemLanguage = Application.systemLanguage;

			for (int i = 0; i < ALSetting.inst.data.supportedInitLanguages.Count; ++i)
			{
				if (ALSetting.inst.data.supportedInitLanguages[i] == systemLanguage)
					return GetSystemLanguage(systemLanguage);
			}

			return GetSystemLanguage(SystemLanguage.Unknown);
		}

		_Datatable.Language GetSystemLanguage(SystemLanguage systemLanguage)
		{
			switch (systemLanguage)
			{
				case SystemLanguage.Korean: return MakeLanguage("ko", UILineBreakMode.WithWordBreak);
				case SystemLanguage.Japanese: return MakeLanguage("ja", UILineBreakMode.WithWordBreak);
				case SystemLanguage.English: return MakeLanguage("en", UILineBreakMode.WithoutWordBreak);
				// Generic Chinese maps to the same code as ChineseTraditional.
				case SystemLanguage.Chinese: return MakeLanguage("zht", UILineBreakMode.WithWordBreak);
				case SystemLanguage.Spanish: return MakeLanguage("es", UILineBreakMode.WithWordBreak);
				case SystemLanguage.Thai: return MakeLanguage("th", UILineBreakMode.WithWordBreak);
				case SystemLanguage.German: return MakeLanguage("de", UILineBreakMode.WithWordBreak);
				case SystemLanguage.French: return MakeLanguage("fr", UILineBreakMode.WithWordBreak);
				case SystemLanguage.ChineseTraditional: return MakeLanguage("zht", UILineBreakMode.WithWordBreak); // TW
				case SystemLanguage.ChineseSimplified: return MakeLanguage("zhs", UILineBreakMode.WithWordBreak); // Chinese Simplified
				// Config "language" defaults to "en" and "linebreakmode" defaults to 1 when the
				// config has no value.
				default: return MakeLanguage(GetDefaultLanguageType(), (UILineBreakMode)GetDefaultLinebreakMode());
			}
		}

		_Datatable.Language MakeLanguage(string languageType, UILineBreakMode lineBreakMode)
		{
			return new _Datatable.Language() { LanguageType = languageType, LineBreakMode = (int)lineBreakMode };
		}

		string GetDefaultLanguageType()
		{
			return Global.cfg.GetString("language", "en");
		}

		int GetDefaultLinebreakMode()
		{
			return (int)Global.cfg.GetNumber("linebreakmode", 1);
		}
	}

	//-----------------------------------
	public class Country : AL.MemberToString
	{
		/// <summary>
		/// Persisted but never set or read in this class.
		/// </summary>
		public string countryCode = string.Empty;

		public Country()
		{

		}
	}

	//-----------------------------------
	public class Altar
	{
		/// <summary>
		/// Altar screen state; the two energy snapshots start at -1 so a screen can tell that no
		/// value has been captured yet.
		/// </summary>
		public Type type;
		public int energyBeforeCharge = -1;
		public int energyBeforeSummon = -1;
		public bool isGreatCharge;
		public bool isStoneEffect;
		public int idSummonStoneItem;

		public enum Type
		{
			Normal,
			Charge
		}

		public Altar()
		{

		}
	}

	public class RaidBossSummon
	{
		/// <summary>
		/// Default summon item id until a screen selects another.
		/// </summary>
		public int idRaidBossSummonItem = 18000000;		// 초기값은 18000000
		public bool isEffect;							// 팩업으로 넘어가는 도중 보스 항아리 있음. 구출하기와 보스소환 버튼 눌러지지 않게도 처리할것.

		public RaidBossSummon()
		{

		}
	}

	//-----------------------------------
	public class MessageData
	{
		/// <summary>
		/// Optional single listener, called after the unread count is updated for a new message.
		/// </summary>
		public delegate void AddMessageDelegate(long messageUid, LSHandler.Message message);
		public AddMessageDelegate addMessageDelegate = null;

		/// <summary>
		/// Cached unread count, recomputed by CountNewMessage from all loaded messages minus the
		/// read list.
		/// </summary>
		private int _countOfNewMessage = 0;
		public int countOfNewMessage { get { return _countOfNewMessage; } }

		/// <summary>
		/// Stays false until TurnOnNewMessageReceive, so messages loaded before that never trigger
		/// the top-bar notice.
		/// </summary>
		private bool isOnNewMessage = false;

		public MessageData()
		{
			// Subscribes as soon as the singleton builds this object, so LSHandler.Inst.messages
			// must already exist at that point.
			LSHandler.Inst.messages.OnUpdated += OnUpdatedMessage;
			LSHandler.Inst.messages.OnNew += OnNewMessage;
		}

		~MessageData()
		{
			LSHandler.Inst.messages.OnUpdated -= OnUpdatedMessage;
			LSHandler.Inst.messages.OnNew -= OnNewMessage;
		}

		public void TurnOnNewMessageReceive()
		{
			isOnNewMessage = true;
		}

		/// <summary>
		/// Recounts only for unread messages, shows the top-bar notice only when receiving is on
		/// and the message is at most 1000 serverTime units old, then forwards to the listener.
		/// </summary>
		void OnNewMessage(long messageUid, LSHandler.Message message)
		{
			// 신규로 다운받은 메시지가 안읽은 메시지인 경우.
			if (LSHandler.Inst.clientData.readMessageList.Contains(messageUid) == false)
			{
				CountNewMessage();
			}

			// 메시지 도착 patch 알림.
			if(isOnNewMessage && LSHandler.Inst.serverTime - message.iDate <= 1000)
			{
				TopBar.Inst.ShowReceiveMessage();
			}

			if (addMessageDelegate != null)
			{
				addMessageDelegate(messageUid, message);
			}
		}

		/// <summary>
		/// Only an update with a null message, presumably a removal, leads to a recount; updates
		/// that carry a message are ignored.
		/// </summary>
		void OnUpdatedMessage(long messageUid, LSHandler.Message message)
		{
			if (message != null)
				return;

			// 다운받은 메시지가 안읽은 메시지인 경우.
			if (LSHandler.Inst.clientData.readMessageList.Contains(messageUid) == false)
			{
				CountNewMessage();
			}
		}

		/// <summary>
		/// Marks a message read once; repeated calls return early. The read list is pruned of uids
		/// no longer loaded, sent through doClientDataSet, and the unread count is refreshed.
		/// </summary>
		public void ReadMessage(long messageUid)
		{
			// 다운받은 메시지에 대해서는 메시지를 읽는다.
			if (LSHandler.Inst.clientData.readMessageList.Contains(messageUid) == true)
				return;

			LSHandler.Inst.clientData.readMessageList.Add(messageUid);
			UpdateReadMessagList();
			LSHandler.Inst.doClientDataSet();
			CountNewMessage();
		}

		//------------------------
		public void DeleteMessage(long[] messageUids, System.Action<object> cb)
		{
			// Works on a copy so the caller's array is untouched; uids not loaded locally are
			// dropped, using i-- to recheck the shifted slot.
			List<long> ids = new List<long>(messageUids);

			for (int i = 0; i < ids.Count; i++)
				if (!LSHandler.Inst.messages.ContainsKey(ids[i]))
					ids.RemoveAt(i--);

			// When nothing remains, the callback fires at once with null and no server request is
			// made.
			if (ids.Count == 0)
			{
				if (cb != null)
					cb(null);
				return;
			}

			// The unread count is refreshed only when the server result is null; the caller's
			// callback receives the result in every case.
			System.Action<object> callback = (result) =>
			{
				if (result == null)
					CountNewMessage();
				if (cb != null)
					cb(result);
			};
			LSHandler.Inst.doDelMsg(ids.ToArray(), callback);
		}

		/// <summary>
		/// RemoveAll keeps only unread uids, so the count equals the loaded messages missing from
		/// the read list.
		/// </summary>
		void CountNewMessage()
		{
			List<long> messages = new List<long>(LSHandler.Inst.messages.Keys);
			messages.RemoveAll((long messageUid) =>
			{
				return LSHandler.Inst.clientData.readMessageList.Contains(messageUid);
			});

			_countOfNewMessage = messages.Count;
		}

		/// <summary>
		/// Drops read uids whose message is no longer loaded, keeping the read list no larger than
		/// the loaded set.
		/// </summary>
		void UpdateReadMessagList()
		{
			List<long> readMessageList = LSHandler.Inst.clientData.readMessageList;

			for (int i = 0; i < readMessageList.Count; i++)
			{
				if (!LSHandler.Inst.messages.ContainsKey(readMessageList.ToArray()[i]))
					readMessageList.RemoveAt(i--);
			}
		}
	}

	//-----------------------------------
	public class FeedData
	{
		public delegate void AddFeedDelegateMethod(LSHandler.Feed feed);
		public AddFeedDelegateMethod addFeedDelegate = null;

		public delegate void RemoveFeedDelegateMethod(long uidFeed);
		public RemoveFeedDelegateMethod removeFeedDelegate = null;

		public delegate void UpdatedFeedDelegateMethod(LSHandler.Feed feed);
		public UpdatedFeedDelegateMethod updateFeedDelegate = null;

		/// <summary>
		/// Kept sorted by SortFeed after every add; removals use the event's uid and updates only
		/// notify the listener.
		/// </summary>
		public List<LSHandler.Feed> feedList = new List<LSHandler.Feed>();

		/// <summary>
		/// Both gates start false; TurnOnNewFeedReceive and TurnOnNewBattleReceive enable listener
		/// calls and top-bar notices.
		/// </summary>
		private bool isOnNewFeed = false;
		private bool isOnNewBattle = false;

		public FeedData()
		{
			LSHandler.Inst.feeds.OnNew += OnNewFeed;
			LSHandler.Inst.feeds.OnUpdated += OnUpdatedFeed;
			LSHandler.Inst.battles.OnNew += OnNewBattle;
		}

		~FeedData()
		{
			LSHandler.Inst.feeds.OnNew -= OnNewFeed;
			LSHandler.Inst.feeds.OnUpdated -= OnUpdatedFeed;
			LSHandler.Inst.battles.OnNew -= OnNewBattle;
		}

		//-----------
		public List<LSHandler.Feed> GetFeedList(int state = 0, List<LSHandler.Feed> originalFeedList = null, bool getBoss = false)
		{
			// Filters a feed list by filter bits in state; it defaults to this object's list, and
			// raid or member feeds (matched by substring in sData) are excluded unless getBoss is
			// true.
			if (originalFeedList == null)
				originalFeedList = feedList;

			//튜토리얼~
			if (TutorialManager.isProgress) state = 65536;

			List<LSHandler.Feed> resultList = new List<LSHandler.Feed>();

			for (int i = 0; i < originalFeedList.Count; i++)
			{
				LSHandler.Feed feed = originalFeedList[i];

				if (feed.sData.IndexOf("raid") != -1 && !getBoss)
					continue;

				if (feed.sData.IndexOf("members") != -1 && !getBoss)
					continue;

				// The Init value bypasses all filtering and returns every remaining feed.
				if (state == (int)PopupFilter.Init)
				{
					resultList.Add(feed);
				}else{
					// 09.08 '결투' 필터가 '기타'로 분류되어 있어 처리 예외처리
					if( FilterAndSorterPopup.CheckFilterBit(state, PopupFilter.EnemyType_Etc) )
					{
						// With the Etc bit set, non-battle feeds and battles whose enemy is not
						// Irregular, Boss, Exceptional or Intruder are accepted at once.
						if (feed.idFeed != (int)ServerFeedType.Battle)
						{
							resultList.Add(feed);
							continue;
						}
						else
						{
							LSHandler.FeedBattle feedBattle = feed as LSHandler.FeedBattle;
							int enemyType = feedBattle.enemyType;

							if (enemyType != (int)EnemyType.Irregular && enemyType != (int)EnemyType.Boss &&
								enemyType != (int)EnemyType.Exceptional && enemyType != (int)EnemyType.Intruder)
							{
								resultList.Add(feed);
								continue;
							}
						}
					}

					// When state equals exactly 1048576 and nothing else, no further checks run,
					// so only feeds accepted above remain.
					if ((state ^ 1048576) == 0)
					{
						continue;
					}

					// 허거덩10 enemyAttribute
					if (feed.idFeed == (int)ServerFeedType.Battle)
					{
						// Battle feeds must pass both the attribute and the enemy-type bit checks;
						// non-battle feeds reach here only to be dropped.
						LSHandler.FeedBattle feedBattle = feed as LSHandler.FeedBattle;

						if (FilterAndSorterPopup.CheckAttributeFilterBit(state, feedBattle.enemyAttribute)
							&& FilterAndSorterPopup.CheckEnemyTypeFilterBit(state, feedBattle.enemyType))
						{	
							resultList.Add(feed);
						}
					}
				}

			}

			return resultList;
		}


		/// <summary>
		/// Collects feeds whose sData contains "raid" or "members"; each match adds the feed
		/// separately, so a feed containing both strings appears twice.
		/// </summary>
		public List<LSHandler.Feed> GetBossFeedList(int state = 0, List<LSHandler.Feed> originalFeedList = null)
		{
			if (originalFeedList == null)
				originalFeedList = feedList;

			List<LSHandler.Feed> resultList = new List<LSHandler.Feed>();

			for (int i = 0; i < originalFeedList.Count; i++)
			{
				LSHandler.Feed feed = originalFeedList[i];

				if (feed.sData.IndexOf("raid") != -1)
					resultList.Add(feed);

				if (feed.sData.IndexOf("members") != -1)
					resultList.Add(feed);
			}
			return resultList;
		}

		public void TurnOnNewFeedReceive()
		{
			isOnNewFeed = true;
		}

		public void TurnOnNewBattleReceive()
		{
			isOnNewBattle = true;
		}

		/// <summary>
		/// Returns feeds that have started and are not expired; the local list hides the field of
		/// the same name.
		/// </summary>
		public LSHandler.Feed[] UseableFeed()
		{
			List<LSHandler.Feed> feedList = new List<LSHandler.Feed>();
			foreach (LSHandler.Feed iter in this.feedList)
			{
				if (iter.iStart > LSHandler.Inst.serverTime)
					continue;

				if (iter.isExpired)
					continue;

				feedList.Add(iter);
			}
			return feedList.ToArray();
		}

		/// <summary>
		/// Adds every new feed; the raid broadcast notice fires only once receiving is on, for
		/// battle feeds marked "members", after the configured delay.
		/// </summary>
		void OnNewFeed(long uidFeed, LSHandler.Feed feed)
		{
			AddFeed(feed);
			
			LSHandler.FeedBattle feedBattle = feed as LSHandler.FeedBattle;

			if (isOnNewFeed && feedBattle != null && feedBattle.sData.IndexOf("members") != -1)
			{
				TopBar.Inst.ShowFriendRaidFeedBattleMessage(GameSetting.Inst.RaidBattleBroadcastDelaySec);
			}
		}

		/// <summary>
		/// A null feed in an update means the uid was removed.
		/// </summary>
		void OnUpdatedFeed(long uidFeed, LSHandler.Feed feed)
		{
			if (feed == null)
				RemoveFeed(uidFeed);
			else
				UpdateFeed(feed);
		}

		/// <summary>
		/// SingleOrDefault throws if more than one feed points at the same battle, so at most one
		/// feed may reference a battle uid.
		/// </summary>
		void OnNewBattle(long uidBattle, LSHandler.Battle battle)
		{
			// 전투 피드가 없는 전투라면 이 함수를 더 진행하지 않아도 됨.
			LSHandler.Feed existFeed = LSHandler.Inst.feeds.Values.SingleOrDefault((LSHandler.Feed oneFeed) => { return oneFeed.uidBattle == uidBattle;});
			if (existFeed == null)
				return;

			// Notices are shown only for unexpired battles that are not the player's own, once
			// battle receiving is on.
			if (isOnNewBattle && !battle.isExpired && !battle.isMine)
			{
				TopBar.Inst.ShowFriendFeedBattleMessage();
			}
		}

		/// <summary>
		/// The sort runs on every add; the listener is told only about feeds that have started and
		/// only after receiving is on.
		/// </summary>
		void AddFeed(LSHandler.Feed feed)
		{
			feedList.Add(feed);
			SortFeed();

			if (isOnNewFeed && addFeedDelegate != null && feed.iStart <= LSHandler.Inst.serverTime)
				addFeedDelegate(feed);
		}

		/// <summary>
		/// The listener runs before removal, so it can still find the feed in feedList.
		/// </summary>
		void RemoveFeed(long uidFeed)
		{
			if (removeFeedDelegate != null)
				removeFeedDelegate(uidFeed);

			int index = feedList.FindIndex((LSHandler.Feed feed) => { return feed.uidFeed == uidFeed; });
			if (index != -1)
				feedList.RemoveAt(index);
		}

		void UpdateFeed(LSHandler.Feed feed)
		{
			if (updateFeedDelegate != null)
				updateFeedDelegate(feed);
		}

		void SortFeed()
		{
			feedList.Sort(iStartSort);
		}

		/// <summary>
		/// Video-ad custom feeds come first, then newer iStart before older, ties broken by larger
		/// uid. Example: iStart 200 comes before 100, and with equal iStart uid 9 comes before uid
		/// 5.
		/// </summary>
		int iStartSort(LSHandler.Feed feed1, LSHandler.Feed feed2)
		{
			if (feed1.idFeed == (int)ServerFeedType.Custom && feed1 is LSHandler.FeedCustomVideoAD)
				return -1;

			if (feed2.idFeed == (int)ServerFeedType.Custom && feed2 is LSHandler.FeedCustomVideoAD)
				return 1;

			if (feed1.iStart == feed2.iStart)
				return feed2.uidFeed.CompareTo(feed1.uidFeed);
			else
				return feed2.iStart.CompareTo(feed1.iStart);
		}
	}

	//-----------------------------------
	public class PlayLessonData
	{
		public HashSet<long> metFriend = new HashSet<long>();
	}

	//-----------------------------------
	public class BattleData
	{
		/// <summary>
		/// Battle setup shared with the battle scene; servant arrays hold three squads of three.
		/// </summary>
		public int battleRowCount;
		public string battleBackgroundImageName;
		public LSHandler.Servant[] servants = new LSHandler.Servant[servantCount];
		public int[] idServants = new int[servantCount];
		public int idClearDialog;
		public LSHandler.FeedBattle feedBattle;
		public List<LSHandler.Reward> rewards = new List<LSHandler.Reward>();
		public List<LSHandler.Turn> turns = new List<LSHandler.Turn>();
		public bool isWin;
		private long _uidFeed;
		/// <summary>
		/// Nine slots is three squads times three members; the instance arrays read this static
		/// value, which is set before any instance exists.
		/// </summary>
		private static int servantCount = 9;
		
		public int backIndex
		{
			// 1 while the battle's feed is still loaded, 2 once it is gone.
			get { return LSHandler.Inst.feeds.ContainsKey(_uidFeed) == true ? 1 : 2; }
		}

		/// <summary>
		/// Ignores unknown or non-battle feeds, leaving the previous battle's data in place.
		/// </summary>
		public void SetBattleBaseInforamtion(long uidFeed)
		{
			if (!LSHandler.Inst.feeds.ContainsKey(uidFeed))
				return;

			if (LSHandler.Inst.feeds[uidFeed].idFeed != (int)ServerFeedType.Battle)
				return;

			_uidFeed = uidFeed;
			feedBattle = LSHandler.Inst.feeds[_uidFeed] as LSHandler.FeedBattle;

			battleBackgroundImageName = feedBattle.battleBackgroundImageName;
			idClearDialog = 0;

			// A clear dialog is set only when the spot's boss is the enemy being fought; otherwise
			// it stays 0 and CheckStoryChapter skips the story.
			if (feedBattle.idSpot != 0 && DatatableManager.GetBossID(feedBattle.idSpot) == feedBattle.idEnemy)
				idClearDialog = DatatableManager.GetClearDialog(feedBattle.idSpot);
		}

		public void SetServant(long[] _uidServants)
		{
			List<long[]> squads = new List<long[]>();
			squads.Add(_uidServants);

			SetServant(squads);
		}

		/// <summary>
		/// Clears all nine slots, then fills slot i*3+j; the second member of the third squad lands
		/// in slot 7. Input must hold at most three squads of at most three uids, and every uid
		/// must be a current servant, or the lookup throws.
		/// </summary>
		public void SetServant(List<long[]> _uidServants)
		{
			InitBattleData();

			for (int i = 0; i < _uidServants.Count; i++)
			{
				for (int j = 0; j < _uidServants[i].Length; j++)
				{
					int idx = (i * 3) + j;
					servants[idx] = LSHandler.Inst.servants[_uidServants[i][j]];

					// A squad image override replaces the servant id used for display; the servant
					// reference itself is unchanged.
					if (LSHandler.Inst.clientData.dtSquadsImage.ContainsKey(servants[idx].idServant))
						idServants[idx] = (int)LSHandler.Inst.clientData.dtSquadsImage[servants[idx].idServant];
					else
						idServants[idx] = servants[idx].idServant;
				}
			}
		}

		/// <summary>
		/// The last "atk" or "dmg" turn decides isWin; other turn types are ignored, and with
		/// neither isWin keeps its previous value.
		/// </summary>
		public void CheckStoryChapter()
		{
			foreach (LSHandler.Turn turn in turns)
			{
				switch (turn.type)
				{
					case "atk":
						isWin = true;
						break;

					case "dmg":
						isWin = false;
						break;
				}
			}

			if (!isWin)
				return;

			if (idClearDialog == 0)
				return;

			if (!Datatable.Inst.dtStoryText.ContainsKey(idClearDialog))
				return;

			// Stores the clear-dialog story only on a win with a valid dialog id present in the
			// story table.
			LSHandler.Inst.clientData.SetStoryData(Datatable.Inst.dtStoryText[idClearDialog]);
		}

		private void InitBattleData()
		{
			for (int i = 0; i < servantCount; i++)
			{
				idServants[i] = 0;
				servants[i] = null;
			}
		}
	}

	//-----------------------------------
	public class ReadyForBattleData
	{
		public LSHandler.FeedBattle feedBattle;

		public ReadyForBattleData()
		{

		}
	}

	//-----------------------------------
	public class ItemData
	{
		/// <summary>
		/// Set by item screens to tell shared popups which flow opened them.
		/// </summary>
		public MyItemType myItemType;

		public enum MyItemType
		{
			Normal,
			SelectSummonStone,		// 아이템 정보 샾에서 소환하기 버튼을 눌러 ItemUsePopup이 나왔을 때의 상태
			Trophy,					// 승리자의 보상. 보물상자 팝업에서 선택을 못하게 막음
			SelectRaidBossSummon	// 보스 소환석 선택 중
		}
	}

	//-----------------------------------
	public class FriendData
	{
		public Type friendType;

		public enum Type
		{
			Friend,
			FriendRequest
		}
	}

	//-----------------------------------
	public class ServantShopData
	{
		public Type type;
		/// <summary>
		/// Shop state, including ticket and mileage snapshots, for comparison after a gacha.
		/// </summary>
		public bool isCrystalOrTicket;
		public bool isPlayGatchaMileage = false;
		public int oldTicket;
		public int oldGatchaMileage;
		public bool isShopTutorial = false;

		public enum Type
		{
			Normal,
			Altar
		}
	}

	//-----------------------------------
	public class DailyReward
	{
		public int days;
		public DailyRewardType type;
		public int id;
		public int count;

		public DailyReward()
		{

		}

		/// <summary>
		/// Tests reward kinds in order Gold, Crystal, Ticket, Item and stops at the first match; an
		/// unmatched reward leaves type, id and count unchanged. int.Parse throws on non-numeric
		/// values.
		/// </summary>
		public void SetData(LSHandler.Reward reward)
		{
			//골드
			if (LSHandler.isCorrectReward(reward, null, "Gold", new int[] { 0 }))
			{
				type = DailyRewardType.Gold;
				this.count = int.Parse(reward.values[0]);
				return;
			}

			if (LSHandler.isCorrectReward(reward, null, "Crystal", new int[] { 0 }))
			{
				type = DailyRewardType.Crystal;
				this.count = int.Parse(reward.values[0]);
				return;
			}

			//티켓
			if (LSHandler.isCorrectReward(reward, null, "Ticket", new int[] { 0 }))
			{
				type = DailyRewardType.Ticket;
				this.count = int.Parse(reward.values[0]);
				return;
			}

			//아이템
			if (LSHandler.isCorrectReward(reward, null, "Item", new int[] { 0, 1 }))
			{
				type = DailyRewardType.Item;
				this.id = int.Parse(reward.values[0]);
				this.count = int.Parse(reward.values[1]);
				return;
			}
		}

		public enum DailyRewardType
		{
			None,
			Gold,
			Crystal,
			Ticket,
			Item
		}
	}

	//-----------------------------------
	public class ProvisionData : AL.MemberToString
	{
		/// <summary>
		/// Persisted agreement state; Reset zeros both fields and saves at once, so the reset
		/// survives a restart.
		/// </summary>
		public int isAgree;
		public int provisionVersion;

		public ProvisionData()
		{

		}

		public void Reset()
		{
			isAgree = 0;
			provisionVersion = 0;
			LSUIHandler.Inst.SaveData();
		}
	}
	//-----------------------------------
	public class RemoteNotificationData : AL.MemberToString
	{
		/// <summary>
		/// Persisted but never set or read in this class.
		/// </summary>
		public string registerKey = string.Empty;

		public RemoteNotificationData()
		{

		}
	}
	//-----------------------------------
	public class LocalNotificationData : AL.MemberToString
	{
        /// <summary>
        /// Persisted exploration snapshot compared with user updates to decide when to schedule or
        /// cancel the completion notification.
        /// </summary>
        public int idExploreSpot = 0;
        public long iExploreEnd = 0;
        public string spotName = string.Empty;

        public LocalNotificationData()
        {
            // Subscribes while the singleton is built, so LSHandler.Inst.users must already exist.
            LSHandler.Inst.users.OnNew += OnNew;
            LSHandler.Inst.users.OnUpdated += OnUpdatedUser;
        }

        // 생성되지는 않음. app -> client 요청으로 변경되었기 때문.
        void OnNew(int id, LSHandler.User user) 
        {
		}

		/// <summary>
		/// Handles three transitions: exploring starts (schedule), stops (cancel), or moves to a
		/// different spot (cancel then reschedule). The same spot with a new end time matches no
		/// branch, so iExploreEnd keeps its old value.
		/// </summary>
		void OnUpdatedUser(int id, LSHandler.User user)
		{
			//경유
			if (idExploreSpot == 0 && user.idExploreSpot != 0)
			{
				idExploreSpot = user.idExploreSpot;
				iExploreEnd = user.iExploreEnd;
				MonoSingle<GameLocalNotificationManager>.mThis.ReserveExploreComplete();
            }

			//중지
            else if (idExploreSpot != 0 && user.idExploreSpot == 0)
			{
				// Only the spot is cleared; iExploreEnd keeps the finished value until the next
				// start overwrites it.
				idExploreSpot = 0;

                MonoSingle<GameLocalNotificationManager>.mThis.CancelExploreComplete();
            }

            //변경
            else if (idExploreSpot != 0 && user.idExploreSpot != 0 && idExploreSpot != user.idExploreSpot)
			{
				idExploreSpot = user.idExploreSpot;
				iExploreEnd = user.iExploreEnd;

				MonoSingle<GameLocalNotificationManager>.mThis.CancelExploreComplete();
				MonoSingle<GameLocalNotificationManager>.mThis.ReserveExploreComplete();
		    }
		}

        /// <summary>
        /// Requires the game-push master switch, the explore-complete sub-switch, an active spot,
        /// and an exploration not yet complete.
        /// </summary>
        public bool CanRegistExploreCompleteNotification()
        {
			if (!LSUIHandler.Inst.gameSettingData.Check_Sub_ExploreComplete || 
				this.idExploreSpot == 0 || LSHandler.Inst.user.isExploreComplete)
				return false;

			return true;
		}

		public long GetExploreCompleteDelayMillis()
		{
			// Time left as end minus server time: end 5000 at server time 3200 gives 1800; it
			// turns negative once the end has passed.
			return this.iExploreEnd - LSHandler.Inst.serverTime;
		}
    }
	//-----------------------------------
	

	public class GameSettingData : AL.MemberToString
	{
		// 전체옵션--------------------
		public bool enablePlayBgm = true;
		/// <summary>
		/// Persisted audio, push and vibration settings, with defaults used until a saved file
		/// overrides them.
		/// </summary>
		public bool enablePlaySe = true;
		public bool enablePlayVoice = true;

		public float bgmVolume	 = 0.5f;
		public float seVolume	 = 1f;
		public float voiceVolume = 1f;

		public bool enableChargeAlramPush = true;
		public bool enableHelpAlramPush = true;
		public bool enableGameAlramPush = true;
		public bool enablePushVibrate = true;

		public bool enableInGameVibrate = true;
		public bool enableVoiceSubtitle = true;

		public bool enableGachaRareVibration = true;
		public bool enableEventAlramPush = true;
		public bool enableVideoADFeed = true;
		public bool enableFriendReccomend = true;

		// 세부옵션-------------------
		public bool enable_Sub_AP_Charge = true;			// AP
		public bool enable_Sub_MP_Charge = true;			// MP
		public bool enable_Sub_PondForestFreeChange = false;		// 연못숲 선물
		public bool enable_Sub_AdvertiseFeedInit = false;			// 광고피드
		public bool enable_Sub_JJLuckyDrawFree = true;		// 쩔복권
		public bool enable_Sub_FreeLuckyDraw = true;		// 쩔프렌드_무료메달뽑기
		public bool enable_Sub_FeedDestroy = false;					// 파도소멸
		public bool enable_Sub_NotExplore = false;				// 쉬고있는 서번트
		public bool enable_Sub_ExploreComplete = true;		// 탐사완료
		public bool enable_Sub_MessageRecived = true;		// 메시지도착
		public bool enable_Sub_FriendHelp = true;			// 쩔프렌드
		public bool enable_Sub_RaidBossCall = true;			// 개척자출동

		/// <summary>
		/// Each Check property requires both a master push switch and its sub-switch: charge pushes
		/// gate AP, MP, pond, ad feed and both lucky draws; game pushes gate feed destroy, idle,
		/// explore complete and messages; help pushes gate friend help and raid call.
		/// </summary>
		public bool Check_Sub_AP_Charge { get { return enableChargeAlramPush == true && enable_Sub_AP_Charge == true; } }
		public bool Check_Sub_MP_Charge { get { return enableChargeAlramPush == true && enable_Sub_MP_Charge == true; } }
		public bool Check_Sub_PondForestFreeChange { get { return enableChargeAlramPush == true && enable_Sub_PondForestFreeChange == true; } }
		public bool Check_Sub_AdvertiseFeedInit { get { return enableChargeAlramPush == true && enable_Sub_AdvertiseFeedInit == true; } }
		public bool Check_Sub_JJLuckyDrawFree { get { return enableChargeAlramPush == true && enable_Sub_JJLuckyDrawFree == true; } }
		public bool Check_Sub_FreeLuckyDraw { get { return enableChargeAlramPush == true && enable_Sub_FreeLuckyDraw == true; } }
		public bool Check_Sub_FeedDestroy { get { return enableGameAlramPush == true && enable_Sub_FeedDestroy == true; } }
		public bool Check_Sub_NotExplore { get { return enableGameAlramPush == true && enable_Sub_NotExplore == true; } }
		public bool Check_Sub_ExploreComplete { get { return enableGameAlramPush == true && enable_Sub_ExploreComplete == true; } }
		public bool Check_Sub_MessageRecived { get { return enableGameAlramPush == true && enable_Sub_MessageRecived == true; } }
		public bool Check_Sub_FriendHelp { get { return enableHelpAlramPush == true && enable_Sub_FriendHelp == true; } }
		public bool Check_Sub_RaidBossCall { get { return enableHelpAlramPush == true && enable_Sub_RaidBossCall == true; } }
		
	}

	//-----------------------------------
	public class _ClientData
	{
		/// <summary>
		/// Squads are normalized to three, alliances to one alliance of three squads.
		/// </summary>
		private int MaxCountOfSquad = 3;
		/// <summary>
		/// Working copy edited by formation screens; an empty list makes the getter copy from
		/// server data again.
		/// </summary>
		private List<long[]> _currentSquads = new List<long[]>();

		private int MaxCountOfAlliance = 1;
		private int MaxSquadCountInAlliance = 3;

		private int MaxCountOfRaidAlliance = 1;
		private int MaxSquadCountInRaidAlliance = 3;

		private List<List<long[]>> _currentRaidAlliance = new List<List<long[]>>();
		private List<List<long[]>> _currentAlliance = new List<List<long[]>>();

		private Dictionary<long, long> _currentSquadsImage = new Dictionary<long, long>();

		/// <summary>
		/// Normalizes LSHandler's stored squads in place on every read: an empty list becomes three
		/// empty squads, uids of servants no longer owned become 0, missing squads are padded and
		/// extras trimmed to three. Existing arrays are not resized.
		/// </summary>
		public List<long[]> squads
		{
			get
			{
				//서버에서 받아온 값이 없으면 초기셋팅
				if (LSHandler.Inst.clientData.squads.Count <= 0)
				{
					for (int i = 0; i < MaxCountOfSquad; i++)
						LSHandler.Inst.clientData.squads.Add(new long[3]);
				}
				else
				{
					//List의 개수가 3보다 적을때
					for (int i = 0; i < MaxCountOfSquad; i++)
					{
						if (i < LSHandler.Inst.clientData.squads.Count)
						{
							//List의 Array가 3이하일 경우
							for (int j = 0; j < LSHandler.Inst.clientData.squads[i].Length; j++)
							{
								//서번트 List에 속하지 않은 uid를 0L로 set
								if (!LSHandler.Inst.servants.ContainsKey(LSHandler.Inst.clientData.squads[i][j]))
									LSHandler.Inst.clientData.squads[i][j] = 0L;
							}
						}
						else
							LSHandler.Inst.clientData.squads.Add(new long[3]);
					}

					//예외처리. List Count의 값이 MaxCountOfSquad보다 클 경우
					if (LSHandler.Inst.clientData.squads.Count - MaxCountOfSquad > 0)
						LSHandler.Inst.clientData.squads.RemoveRange(MaxCountOfSquad, LSHandler.Inst.clientData.squads.Count - MaxCountOfSquad);
				}
				return LSHandler.Inst.clientData.squads;
			}

			set
			{
				// Replaces the stored list directly; normalization happens on the next read.
				LSHandler.Inst.clientData.squads = value;
			}
		}

		//임시 저장용 편성 데이터에 서버에서 온 데이터 복사해서 초기화
		public List<long[]> currentSquads
		{
			set
			{
				_currentSquads = value;
			}

			// Copies the first three uids of each normalized squad into new arrays, so edits do
			// not touch server data until assigned back; every squad array must hold at least
			// three entries.
			get
			{
				if (_currentSquads.Count <= 0)
				{
					for (int i = 0; i < LSUIHandler.Inst.clientData.squads.Count; i++)
						_currentSquads.Add(new long[] { LSUIHandler.Inst.clientData.squads[i][0],
														LSUIHandler.Inst.clientData.squads[i][1],
														LSUIHandler.Inst.clientData.squads[i][2] });
				}
				return _currentSquads;
			}
		}


		//레이드 파도결사대~
		public List<List<long[]>> raidAlliance
		{
			// Same normalization as alliance, applied to the raid alliance: one alliance of three
			// squads, unknown uids zeroed, missing squads padded, extras trimmed.
			get
			{
				//서버에서 받아온 값이 없으면 초기셋팅
				if(LSHandler.Inst.clientData.raidAlliance.Count <= 0)
				{
					for (int i = 0; i < MaxCountOfAlliance; i++)
					{
						List<long[]> _squad = new List<long[]>();
						for (int j = 0; j < MaxSquadCountInAlliance; j++)
						{
							_squad.Add(new long[] { 0, 0, 0 });
						}
						LSHandler.Inst.clientData.raidAlliance.Add(_squad);
					}

				}
				else
				{
					//Alliance List의 개수가 MaxCountOfAlliance보다 적을때
					for (int i = 0; i < MaxCountOfAlliance; i++)
					{
						if (i < LSHandler.Inst.clientData.raidAlliance.Count)
						{
							//Alliance List 안의 Squad List의 개수가 MaxSquadCountInAlliance보다 적을때
							for(int j = 0; j < MaxSquadCountInAlliance; j++)
							{
								//Alliance List 안의 Squad List가 존재 할 경우
								if(j < LSHandler.Inst.clientData.raidAlliance[i].Count)
								{
									//List의 Array가 3이하일 경우
									for (int k = 0; k < LSHandler.Inst.clientData.raidAlliance[i][j].Length; k++)
									{
										//서번트 List에 속하지 않은 uid를 0L로 set
										if (!LSHandler.Inst.servants.ContainsKey(LSHandler.Inst.clientData.raidAlliance[i][j][k]))
											LSHandler.Inst.clientData.raidAlliance[i][j][k] = 0L;
									}
								}
								else
									LSHandler.Inst.clientData.raidAlliance[i].Add(new long[3]);
							}
							
						}
						else
						{
							List<long[]> _squad = new List<long[]>();
							//추가해줘야 하는 squad의 수 만큼
							for (int j = 0; j < MaxSquadCountInAlliance; j++)
							{
								_squad.Add(new long[] { 0, 0, 0 });
							}
							LSHandler.Inst.clientData.raidAlliance.Add(_squad);
						}

						//예외처리. List Count의 값이 MaxCountOfSquad보다 클 경우
						if (LSHandler.Inst.clientData.raidAlliance[i].Count - MaxSquadCountInAlliance > 0)
							LSHandler.Inst.clientData.raidAlliance[i].RemoveRange(MaxSquadCountInAlliance,
								LSHandler.Inst.clientData.raidAlliance[i].Count - MaxSquadCountInAlliance);

					}

					//예외처리. List Count의 값이 MaxCountOfAlliance보다 클 경우
					if (LSHandler.Inst.clientData.raidAlliance.Count - MaxCountOfAlliance > 0)
						LSHandler.Inst.clientData.raidAlliance.RemoveRange(MaxCountOfAlliance,
							LSHandler.Inst.clientData.raidAlliance.Count - MaxCountOfAlliance);
				}

				return LSHandler.Inst.clientData.raidAlliance;
			}
			set
			{
				LSHandler.Inst.clientData.raidAlliance = value;
			}
		}
		public List<List<long[]>> currentRaidAlliance
		{
			set
			{
				_currentRaidAlliance = value;
			}

			// Deep-copies the normalized raid alliance on first read after being emptied, copying
			// three uids per squad.
			get
			{
				if (_currentRaidAlliance.Count <= 0)
				{
					for (int i = 0; i < LSUIHandler.Inst.clientData.raidAlliance.Count; i++)
					{
						List<long[]> tmpSquad = new List<long[]>();
						for (int j = 0; j < LSUIHandler.Inst.clientData.raidAlliance[i].Count; j++)
							tmpSquad.Add(new long[] { LSUIHandler.Inst.clientData.raidAlliance[i][j][0],
													LSUIHandler.Inst.clientData.raidAlliance[i][j][1], 
													LSUIHandler.Inst.clientData.raidAlliance[i][j][2] });
						_currentRaidAlliance.Add(tmpSquad);
					}
				}
				return _currentRaidAlliance;
			}
		}

		//파도 결사대에 관한 정보
		public List<List<long[]>> alliance
		{
			// Normalizes LSHandler's alliance in place on every read, as squads does, to one
			// alliance of three squads; CountAllianceLine relies on this shape.
			get
			{
				//서버에서 받아온 값이 없으면 초기셋팅
				if (LSHandler.Inst.clientData.alliance.Count <= 0)
				{
					for(int i = 0; i < MaxCountOfAlliance; i++)
					{
						List<long[]> _squad = new List<long[]>();
						for (int j = 0; j < MaxSquadCountInAlliance; j++)
						{
							_squad.Add(new long[] { 0, 0, 0 });
						}
						LSHandler.Inst.clientData.alliance.Add(_squad);
					}
						
				}
				else
				{
					//Alliance List의 개수가 MaxCountOfAlliance보다 적을때
					for (int i = 0; i < MaxCountOfAlliance; i++)
					{
						if (i < LSHandler.Inst.clientData.alliance.Count)
						{
							//Alliance List 안의 Squad List의 개수가 MaxSquadCountInAlliance보다 적을때
							for (int j = 0; j < MaxSquadCountInAlliance; j++)
							{
								//Alliance List 안의 Squad List가 존재 할 경우
								if (j < LSHandler.Inst.clientData.alliance[i].Count)
								{
									//List의 Array가 3이하일 경우
									for (int k = 0; k < LSHandler.Inst.clientData.alliance[i][j].Length; k++)
									{
										//서번트 List에 속하지 않은 uid를 0L로 set
										if (!LSHandler.Inst.servants.ContainsKey(LSHandler.Inst.clientData.alliance[i][j][k]))
											LSHandler.Inst.clientData.alliance[i][j][k] = 0L;
									}
								}
								else
									LSHandler.Inst.clientData.alliance[i].Add(new long[3]);
							}

						}
						else
						{
							List<long[]> _squad = new List<long[]>();
							//추가해줘야 하는 squad의 수 만큼
							for (int j = 0; j < MaxSquadCountInAlliance; j++)
							{
								_squad.Add(new long[] { 0, 0, 0 });
							}
							LSHandler.Inst.clientData.alliance.Add(_squad);
						}

						//예외처리. List Count의 값이 MaxCountOfSquad보다 클 경우
						if (LSHandler.Inst.clientData.alliance[i].Count - MaxSquadCountInAlliance > 0)
							LSHandler.Inst.clientData.alliance[i].RemoveRange(MaxSquadCountInAlliance,
								LSHandler.Inst.clientData.alliance[i].Count - MaxSquadCountInAlliance);

					}

					//예외처리. List Count의 값이 MaxCountOfAlliance보다 클 경우
					if (LSHandler.Inst.clientData.alliance.Count - MaxCountOfAlliance > 0)
						LSHandler.Inst.clientData.alliance.RemoveRange(MaxCountOfAlliance,
							LSHandler.Inst.clientData.alliance.Count - MaxCountOfAlliance);
				}

				return LSHandler.Inst.clientData.alliance;
			}
			set
			{
				LSHandler.Inst.clientData.alliance = value;
			}
		}
		public List<List<long[]>> currentAlliance
		{
			set
			{
				_currentAlliance = value;
			}

			// Deep copy built when empty; the loop bound reads LSHandler's stored alliance while
			// the elements are read through the normalizing property.
			get
			{
				if (_currentAlliance.Count <= 0)
				{
					for (int i = 0; i < LSHandler.Inst.clientData.alliance.Count; i++)
					{
						List<long[]> tmpSquad = new List<long[]>();
						for (int j = 0; j < LSHandler.Inst.clientData.alliance[i].Count; j++)
							tmpSquad.Add(new long[] { LSUIHandler.Inst.clientData.alliance[i][j][0],
													LSUIHandler.Inst.clientData.alliance[i][j][1],
													LSUIHandler.Inst.clientData.alliance[i][j][2] });
						_currentAlliance.Add(tmpSquad);
					}
				}
				return _currentAlliance;
			}
		}


		//파도 결사대에 관한 정보
		public Dictionary<long, long> currentSquadsImage
		{
			set
			{
				_currentSquadsImage = value;
			}

			// Lazily copies the server squad-image map when empty; later server changes are not
			// picked up until the copy is emptied or replaced.
			get
			{
				if (_currentSquadsImage.Count <= 0)
				{
					foreach (KeyValuePair<long, long> kvp in LSHandler.Inst.clientData.dtSquadsImage)
					{
						_currentSquadsImage[kvp.Key] = kvp.Value;
					}
				}
				return _currentSquadsImage;
			}
		}
	}

	//-----------------------------------
	public class SceneSortData
	{
		/// <summary>
		/// Sort option and check state per list screen, starting from the filter popup's default
		/// tables.
		/// </summary>
		public int atelier = FilterAndSorterPopup.InitSorter[FilterAndSorterPopup.PopupType.AtelierRecipe];
		public FilterRightCheckButton.CheckBoxState atelierState = FilterAndSorterPopup.InitSorterState[FilterAndSorterPopup.PopupType.AtelierRecipe];

		public int servants = FilterAndSorterPopup.InitSorter[FilterAndSorterPopup.PopupType.ServantList];
		public FilterRightCheckButton.CheckBoxState servantsState = FilterAndSorterPopup.InitSorterState[FilterAndSorterPopup.PopupType.ServantList];

		public int fustionServant = FilterAndSorterPopup.InitSorter[FilterAndSorterPopup.PopupType.ServantFusion];
		public FilterRightCheckButton.CheckBoxState fustionServantState = FilterAndSorterPopup.InitSorterState[FilterAndSorterPopup.PopupType.ServantFusion];

		public int skillUp = FilterAndSorterPopup.InitSorter[FilterAndSorterPopup.PopupType.ServantSkillUp];
		public FilterRightCheckButton.CheckBoxState skillUpState = FilterAndSorterPopup.InitSorterState[FilterAndSorterPopup.PopupType.ServantSkillUp];

		public int sellServant = FilterAndSorterPopup.InitSorter[FilterAndSorterPopup.PopupType.ServantSell];
		public FilterRightCheckButton.CheckBoxState sellServantState = FilterAndSorterPopup.InitSorterState[FilterAndSorterPopup.PopupType.ServantSell];

		public int friendList = FilterAndSorterPopup.InitSorter[FilterAndSorterPopup.PopupType.FriendList];
		public FilterRightCheckButton.CheckBoxState friendListState = FilterAndSorterPopup.InitSorterState[FilterAndSorterPopup.PopupType.FriendList];
		
		public int album = FilterAndSorterPopup.InitSorter[FilterAndSorterPopup.PopupType.Album];
		public FilterRightCheckButton.CheckBoxState albumState = FilterAndSorterPopup.InitSorterState[FilterAndSorterPopup.PopupType.Album];

		public int clubMine = FilterAndSorterPopup.InitSorter[FilterAndSorterPopup.PopupType.Club]; 
		public FilterRightCheckButton.CheckBoxState clubMineState = FilterAndSorterPopup.InitSorterState[FilterAndSorterPopup.PopupType.Club]; 

		/// <summary>
		/// The charge screen starts from the servant list defaults.
		/// </summary>
		public int charge = FilterAndSorterPopup.InitSorter[FilterAndSorterPopup.PopupType.ServantList]; 
		public FilterRightCheckButton.CheckBoxState chargeState = FilterAndSorterPopup.InitSorterState[FilterAndSorterPopup.PopupType.ServantList];
	}
}
