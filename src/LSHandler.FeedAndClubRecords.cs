/*
 * Defines client-side records that are filled from server data, plus computed properties that read
 * shared singletons: server time from LSHandler.Inst, lookup tables from Datatable and
 * DatatableManager, and settings from GameSetting. Time checks compare stored millisecond
 * timestamps against LSHandler.Inst.serverTime, so their results change as that clock advances
 * even when no field is updated. Custom feeds pick their subtype from a customType value in a JSON
 * payload. An in-app purchase feed can also show an alert and update open popups. ClientData keeps
 * saved player settings and squad lists and writes them back through doClientDataSet. Mission
 * boards and missions derive their states from each other and from the shared mission schedule
 * list, which is sorted in place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public partial class LSHandler {
	public static class MateLocation {
		public const int Mileage = 0;
	}

	public class FeedExplore : LSHandler.Feed {
		public int idServant;
		public int idSpot;
	}

	public class FeedNotice : LSHandler.Feed {
		public string sender;
		public string message;
		public string type;
		public string leftImage;
		public string rightImage;
		public int iCount;
		public int idServant;
		public int idItem;
		public int idPack;
	}

	public class FeedCustom : LSHandler.Feed {
		public const string customTypeKey = "customType";
		public int customType;

		/// <summary>
		/// Decodes sData once to read customType. It returns 1 as FeedCustomPopup, 2 as
		/// FeedCustomVideoAD, 3 as FeedCustomInappProduct and any other value as a plain Feed. No
		/// fields of the returned object are filled here. int.Parse throws a FormatException if the
		/// value is not numeric text.
		/// </summary>
		public static LSHandler.Feed CreateCustomFeed(string sData)
		{
			int type = int.Parse((AL.Util.JsonDecode(sData) as IDictionary)[FeedCustom.customTypeKey].ToString());
			LSHandler.Feed result;
			if (type != (int)CustomFeedType.Popup)
			{
				if (type != (int)CustomFeedType.VideoAD)
				{
					if (type != 3)
					{
						return new LSHandler.Feed();
					}
					LSHandler.FeedCustomInappProduct feedCustomInappProduct = new LSHandler.FeedCustomInappProduct();
					// Only the purchase branch has side effects. When a purchase state is pending,
					// it shows the success alert, calls ChangePurchaseState, and then passes the
					// productID from the same payload to whichever popups are open.
					if (ALInAppBillingManager.GetPurchaseState())
					{
						SSAlertView.ShowConfirmAlertView(UIText.FHL_INAPPPURCHASE_SUCCESS, null);
						ALInAppBillingManager.ChangePurchaseState();
						int productId = int.Parse((AL.Util.JsonDecode(sData) as IDictionary)["productID"].ToString());
						if (LSUIHandler.Inst.GetEventPackage() != null)
						{
							// The event package popup is updated only for the lite, standard and
							// premium package ids. The reward list popup below gets every product
							// id.
							if (productId == GameSetting.Inst.LitePackageId || productId == GameSetting.Inst.PackageId || productId == GameSetting.Inst.PremiumPackageId)
							{
								LSUIHandler.Inst.eventPackagePopup.SetButtonChange(productId);
							}
						}
						if (LSUIHandler.Inst.GetDisplayRewardListPopup() != null)
						{
							LSUIHandler.Inst.displayRewardListPopup.SetAleradyPruchaseButton(productId);
						}
					}
					// The in-app product feed is returned whether or not a purchase was pending.
					// Only the alert and popup updates depend on that state.
					result = feedCustomInappProduct;
					return result;
				}
				return new LSHandler.FeedCustomVideoAD();
			}
			return new LSHandler.FeedCustomPopup();
		}
	}

	public class FeedCustomPopup : LSHandler.FeedCustom {
		public int idPopup;
		public int idSender;
		public int idMessage;
		public string sLeftImagePath;
		public string sRightImagePath;
	}

	public class FeedCustomVideoAD : LSHandler.FeedCustom {
		/// <summary>
		/// Sender and message are read from GameSetting on every access, so every video-ad feed
		/// shows the same current text rather than anything stored on the feed.
		/// </summary>
		public string sender {
			get {
				return GameSetting.Inst.VideoADSenderText;
			}
		}

		public string message {
			get {
				return GameSetting.Inst.VideoADMessageText;
			}
		}
	}

	public class FeedCustomInappProduct : LSHandler.FeedCustom {
		public int productId {
			get {
				// Decodes this.sData again on every read. The message getter reads productId
				// several times, so one message costs several JSON decodes.
				int result = int.Parse((AL.Util.JsonDecode(this.sData) as IDictionary)["productID"].ToString());
				return result;
			}
		}

		public string sender {
			get {
				return DatatableManager.GetUIText(GameSetting.Inst.FeedInappProductSender);
			}
		}

		public string message {
			get {
				string text = string.Empty;
				// A charge row of type 1 shows its crystal amount, for example CrystalValue 300
				// gives "300Crystal". Type 4 shows the gold amount. Any other type uses the row's
				// Desc. The chosen text is then passed as the single format argument to the
				// FeedInappProductMessage UI text.
				if (Datatable.Inst.dtCrystalCharge[this.productId].Type == 1) {
					text = Datatable.Inst.dtCrystalCharge[this.productId].CrystalValue + "Crystal";
				} else if (Datatable.Inst.dtCrystalCharge[this.productId].Type == 4) {
					text = Datatable.Inst.dtCrystalCharge[this.productId].GoldValue + "Gold";
				} else {
					text = Datatable.Inst.dtCrystalCharge[this.productId].Desc;
				}
				string result = LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(GameSetting.Inst.FeedInappProductMessage), new object[]
				{
					text
				});
				return result;
			}
		}
	}

	public class FeedGoods : LSHandler.Feed {
		public string type;
		public int iCount;
		public int idServant;
		public int idItem;
	}

	public class Boss : AL.NetElement {
		public long uidBoss;
		public string idEnemy;
		public int iLV;
		public int iBattle;
		public int iCntLVDn;
		
	}

	public class _Battle : AL.NetElement {
		public class Attack {
			public long uidUser;
			public int iAttackHP;
		}

		public long uidBattle;
		public int iLeftHP;
		public long iExpire;
		public List<LSHandler._Battle.Attack> attacks;
		public List<LSHandler.Friend> friends;
		
	}

	public class Battle : LSHandler._Battle {
		public bool isEnd {
			get {
				// A battle counts as ended once the remaining HP is zero or below. Overkill that
				// leaves negative HP still counts.
				return this.iLeftHP <= 0;
			}
		}

		public bool isExpired {
			get {
				// Expired at the exact expiry instant as well as after it, because the difference
				// is tested with <= 0.
				return this.iExpire - LSHandler.Inst.serverTime <= 0L;
			}
		}

		public bool isMine {
			get {
				// SingleOrDefault throws InvalidOperationException if more than one feed carries
				// this uidBattle, so at most one feed per battle is expected. The battle is the
				// player's own only when its feed has idFeed 3 and a uidFriend of zero.
				LSHandler.Feed feed = LSHandler.Inst.feeds.Values.SingleOrDefault((LSHandler.Feed oneFeed) => oneFeed.uidBattle == this.uidBattle);
				return feed != null && feed.idFeed == (int)ServerFeedType.Battle && (feed as LSHandler.FeedBattle).uidFriend == 0L;
			}
		}

		public override void OnUpdated() {
			base.OnUpdated();
			// After the base update, a battle whose HP has dropped to zero or below calls
			// OnUpdated on every feed linked to it by uidBattle, so those feeds run their own
			// update logic. Battles with HP left touch no feeds.
			if (0 >= this.iLeftHP) {
				AL.Util.ForEach<long, LSHandler.Feed>(LSHandler.Inst.feeds, delegate(long k, LSHandler.Feed v) {
					if (v.uidBattle == this.uidBattle) {
						v.OnUpdated();
					}
				});
			}
		}
	}

	public class EventData : AL.NetElement {
		public long uidEventData;
		public string sEvent;
		public string sData;
		public List<LSHandler.Item> items;
		public long start;
		public long finish;
		
	}

	public class Teatime : AL.NetElement {
		public long uidUser;
		public int iGroup;
		public int iRewardKey;
		public int iRewardDay;
		public long iCreated;
		public long uidVeronicaTeatime;
		
	}

	public class TeaTimeSchedule : AL.NetElement {
		public long uidVeronicaTeatimeSchedule;
		public int iGroup;
		public int iPeriod;
		public int bActive;
		public int bUserCreated;
		public int bApple;
		public int bGoogle;
		public int bOnestore;
		public int bAmazon;
		public int bFreezeGoogle;
		public int bFreezeApple;
		public int bFHL;
		public long start;
		public long finish;
		public long userCreated;
		
	}

	public class Mileage : AL.NetElement {
		public long uidMileage;
		public int idMileage;
		public long iScore;
		public long iRewardScore;
		
	}

	public class _MileageSchedule : AL.NetElement {
		public long uidMileageSchedule;
		public int idMileage;
		public long start;
		public long finish;
		
	}

	public class MileageSchedule : LSHandler._MileageSchedule {
		public string sName {
			get {
				return DatatableManager.GetMileageEventName(this.idMileage);
			}
		}
	}

	public class Turn : AL.NetElement {
		public class Attack : AL.MemberToString {
			public int sid;
			public int atk;
			public int skl;
			public int hp;
		}

		public string type;
		public int hp;
		public int enhp;
		public int reduce;
		public List<LSHandler.Turn.Attack> atks;
		public int mileage;
		public int total;
		public int add;
		public int guildPoint;
		
	}

	public class MileageRank : AL.NetElement {
		public class Rank : AL.MemberToString {
			public int rank;
			public int score;
			public long user;
		}

		public int first;
		public bool more;
		public int mileage;
		public List<LSHandler.MileageRank.Rank> ranks;
		public List<LSHandler.Friend> friends;
		
	}

	public class _Message : AL.NetElement {
		public long uidMsg;
		public long iDate;
		public long uidSender;
		public int idServant;
		public string sName;
		public string sMsg;
		
	}

	public class Message : LSHandler._Message {
		/// <summary>
		/// Built lazily on the first read and cached in _sSafeMsg, so later reads skip the filter
		/// pass. Each filter word found in the message is replaced by asterisks of the same length:
		/// a filter text "abc" turns "xabcx" into "x***x". string.Replace matches ordinally, so
		/// case must match exactly. Filters run in table order, each on the output of the previous
		/// one.
		/// </summary>
		public string sSafeMsg {
			get {
				if (this._sSafeMsg == null) {
					this._sSafeMsg = this.sMsg;
					foreach (_Datatable.TextFiltering current in Datatable.Inst.dtTextFiltering) {
						string oldValue = current.Text;
						// The shared static builder is cleared and refilled for each filter word
						// so that it holds exactly one asterisk per character of that word.
						LSHandler.Message.sb.Remove(0, LSHandler.Message.sb.Length);
						LSHandler.Message.sb.Append('*', oldValue.Length);
						this._sSafeMsg = this._sSafeMsg.Replace(oldValue, LSHandler.Message.sb.ToString());
					}
				}
				return this._sSafeMsg;
			}
		}

		private static System.Text.StringBuilder sb = new System.Text.StringBuilder();

		private string _sSafeMsg;
	}

	public class _Effect : AL.NetElement {
		public long uidUser;
		public int idEffect;
		public long iFinish;
		
	}

	public class Effect : LSHandler._Effect {
		public int idItem {
			get {
				return DatatableManager.GetItemIDByEffect(this.idEffect);
			}
		}

		public bool isEnable {
			get {
				// True while any time is left. The millisecond value is clamped at zero, so an
				// effect past iFinish reads false rather than negative.
				return this.iRemainMilis > 0L;
			}
		}

		public long iRemainDay {
			get {
				// The units chain down by integer division, each truncating. For example,
				// 90,061,000 ms left gives 90,061 seconds, 1,501 minutes, 25 hours and 1 day.
				return this.iRemainHour / 24L;
			}
		}

		public long iRemainHour {
			get {
				return this.iRemainMinute / 60L;
			}
		}

		public long iRemainMinute {
			get {
				return this.iRemainSecond / 60L;
			}
		}

		public long iRemainSecond {
			get {
				return this.iRemainMilis / 1000L;
			}
		}

		public long iRemainMilis {
			get {
				// Never negative. Past the finish time every derived unit reads zero.
				return Math.Max(this.iFinish - LSHandler.Inst.serverTime, 0L);
			}
		}
	}

	public class Flag : AL.NetElement {
		public string sFlag;
		public long iValue;
		
	}

	public class RaidDailyBuff : AL.NetElement {
		public string date;
		public string sData;
		
	}

	public class RaidDailyBuffServat : AL.NetElement {
		public int idServant;
		
	}

	public class ServantShopSchedule : AL.NetElement {
		public int idServantShop;
		public long start;
		public long finish;
		
	}

	public class LevelupPackReward : AL.NetElement {
		public int idLevelupPack;
		public int iType;
		public int BattleReward;
		
	}

	public class CrystalBonus : AL.NetElement {
		public int idCrystalCharge;
		public int iBonus;
		public string sText;
		public long start;
		public long finish;
		public int bAll;
		public string sData;
		private IDictionary sDataDic;

		/// <summary>
		/// Returns true at once when bAll is 1. Otherwise the bonus applies only if the decoded
		/// sData has the flag key for this market and its value converts to 1. A missing key gives
		/// false. Any exception while reading the flag, such as when sData was empty and the
		/// dictionary is still null, or when the value does not convert, also gives false.
		/// </summary>
		public bool IsEanbleBounsByMarket(MarketType _MarketType)
		{
			// sData is decoded once and the dictionary is cached on the instance. Later calls
			// reuse it even when the market type differs.
			if (this.sDataDic == null && !string.IsNullOrEmpty(this.sData))
			{
				this.sDataDic = (AL.Util.JsonDecode(this.sData) as IDictionary);
			}
			bool result;
			if (this.bAll == 1)
			{
				result = true;
				return result;
			}
			try
			{
				string key = LSHandler.Inst.MarketTypeToFlagString(_MarketType);
				if (this.sDataDic.Contains(key))
				{
					int flagValue = Convert.ToInt32(this.sDataDic[key]);
					result = (flagValue == 1);
					return result;
				}
			}
			catch
			{
				result = false;
				return result;
			}
			result = false;
			return result;
		}
	}

	public class _ClientData : AL.NetElement {
		public int tutorialStep;
		public int tutorialSubValue;
		public int storyID;
		public bool bReview;
		public long lastFeedAdTime;
		public int electionID;
		public bool raidBossPopupFlag;
		public long checkEventPackageDay;
		public int Explore_AccumulateCount;
		public int Election_AccumulateCount;
		public int SellServant_AccumulateCount;
		public int Mileage_AccumulateScore;
		public int ServantChange_AccumulateCount;
		public bool PVP_Fast_Mode;
		public bool PVPActorSelectUI_AP0Hide;
		public bool DisableSkillDirection;
		public bool AutoSkill;
		
		/// <summary>
		/// Every collection starts out non-null, so lookups such as GetSquadNumber and
		/// GetAllianceNumber can iterate without null checks. Each long[] in squads holds servant
		/// uids. Each alliance entry is a list of such arrays.
		/// </summary>
		public List<long[]> squads = new List<long[]>();
		public List<List<long[]>> alliance = new List<List<long[]>>();
		public List<List<long[]>> raidAlliance = new List<List<long[]>>();
		public List<long> lockingServantList = new List<long>();
		public List<long> readMessageList = new List<long>();
		public List<int> homePopupList = new List<int>();
		public Dictionary<long, long> dtSquadsImage = new Dictionary<long, long>();
		public Dictionary<int, int> electionData = new Dictionary<int, int>();
		public Dictionary<string, string> oneStoreIapInfo = new Dictionary<string, string>();
		public List<int> mateOneTimeConList = new List<int>();
		public Dictionary<int, long> mateUserActionIdTimeDic = new Dictionary<int, long>();
	}

	public class ClientData : LSHandler._ClientData {
		/// <summary>
		/// Clears the stored election data only when a different election id arrives, then records
		/// that id. Repeated calls with the current id keep the existing entries.
		/// </summary>
		public void ClearElectionData(int id) {
			if (this.electionID != id) {
				this.electionData.Clear();
				this.electionID = id;
			}
		}

		/// <summary>
		/// Moves the saved story progress forward only, and only for text of TextType 0 outside
		/// chapter 1000. It writes to LSHandler.Inst.clientData rather than to this instance. It
		/// saves through doClientDataSet with an empty callback, so nothing happens when the save
		/// completes.
		/// </summary>
		public void SetStoryData(_Datatable.StoryText storyText) {
			if (storyText == null) {
				return;
			}
			if (storyText.TextType == 0 && storyText.Chapter != 1000 && storyText.ID > LSHandler.Inst.clientData.storyID) {
				LSHandler.Inst.clientData.storyID = storyText.ID;
				LSHandler.Inst.doClientDataSet(delegate (object obj) {
				});
			}
		}

		/// <summary>
		/// Returns the 1-based position of the first squad that contains the servant uid, or 0 when
		/// none does. For example, a uid found in squads[2] returns 3.
		/// </summary>
		public int GetSquadNumber(long uidServant) {
			for (int i = 0; i < this.squads.Count; i++) {
				for (int j = 0; j < this.squads[i].Length; j++) {
					if (this.squads[i][j] == uidServant) {
						return i + 1;
					}
				}
			}
			return 0;
		}

		/// <summary>
		/// Drops dtSquadsImage entries whose key matches the idServant of no owned servant placed
		/// in any squad or alliance. Squad and alliance entries whose uid is not in
		/// LSHandler.Inst.servants are skipped. Keys to remove are gathered first and removed after
		/// the loop, because removing from a Dictionary while enumerating it throws
		/// InvalidOperationException.
		/// </summary>
		public void RemoveUnnecessarySquadsServantImageData() {
			bool isUsed = false;
			List<long> list = new List<long>();
			foreach (KeyValuePair<long, long> current in LSHandler.Inst.clientData.dtSquadsImage) {
				isUsed = false;
				for (int i = 0; i < LSUIHandler.Inst.clientData.squads.Count; i++) {
					for (int j = 0; j < LSUIHandler.Inst.clientData.squads[i].Length; j++) {
						if (LSHandler.Inst.servants.ContainsKey(LSUIHandler.Inst.clientData.squads[i][j])) {
							if (LSHandler.Inst.servants[LSUIHandler.Inst.clientData.squads[i][j]].idServant == current.Key) {
								isUsed = true;
							}
						}
					}
				}
				for (int k = 0; k < LSUIHandler.Inst.clientData.alliance.Count; k++) {
					for (int l = 0; l < LSUIHandler.Inst.clientData.alliance[k].Count; l++) {
						for (int m = 0; m < LSUIHandler.Inst.clientData.alliance[k][l].Length; m++) {
							if (LSHandler.Inst.servants.ContainsKey(LSUIHandler.Inst.clientData.alliance[k][l][m])) {
								if (LSHandler.Inst.servants[LSUIHandler.Inst.clientData.alliance[k][l][m]].idServant == current.Key) {
									isUsed = true;
								}
							}
						}
					}
				}
				if (!isUsed) {
					list.Add(current.Key);
				}
			}
			for (int i = 0; i < list.Count; i++) {
				LSHandler.Inst.clientData.dtSquadsImage.Remove(list[i]);
			}
		}

		/// <summary>
		/// Returns the stored value for the servant id, or 0 when there is no entry.
		/// </summary>
		public long GetDtSquadsServantImage(long servantID) {
			long result;
			if (this.dtSquadsImage.ContainsKey(servantID)) {
				result = this.dtSquadsImage[servantID];
			} else {
				result = 0L;
			}
			return result;
		}

		/// <summary>
		/// Returns the 1-based index of the first alliance whose arrays contain the servant uid, or
		/// 0. The inner list position does not affect the result.
		/// </summary>
		public int GetAllianceNumber(long uidServant) {
			for (int i = 0; i < this.alliance.Count; i++) {
				for (int j = 0; j < this.alliance[i].Count; j++) {
					for (int k = 0; k < this.alliance[i][j].Length; k++) {
						if (this.alliance[i][j][k] == uidServant) {
							return i + 1;
						}
					}
				}
			}
			return 0;
		}

		/// <summary>
		/// Removes locked uids for servants the player no longer owns. RemoveAt(i--) steps the
		/// index back so the element that shifts into slot i is still checked.
		/// </summary>
		public void ArrangeLockingServantList() {
			for (int i = 0; i < this.lockingServantList.Count; i++) {
				if (!LSHandler.Inst.servants.ContainsKey(this.lockingServantList[i])) {
					this.lockingServantList.RemoveAt(i--);
				}
			}
		}

		/// <summary>
		/// A linear search over the list.
		/// </summary>
		public bool IsContainsLockingServant(long uidServant) {
			return this.lockingServantList.IndexOf(uidServant) >= 0;
		}
	}

	public class _Event : AL.NetElement {
		public long uidEvent;
		public string sEvent;
		public int iParam01;
		
	}

	public class _ServantMultiSchedule : AL.NetElement {
		public int idServant;
		public long start;
		public long finish;
		public int iMultiple;
		public int iType;
		
	}

	public class ServantMultiSchedule : LSHandler._ServantMultiSchedule {
		public bool bOnService {
			get {
				long now = LSHandler.Inst.serverTime;
				// Both bounds are inclusive, so a schedule counts as on service at exactly its
				// start and finish times.
				return this.start <= now && this.finish >= now;
			}
		}
	}

	public class LessonSchedule : AL.NetElement {
		public int idLesson;
		public long start;
		
	}

	public class AreaSchedule : AL.NetElement {
		public int idArea;
		public long start;
		
	}

	public class Guild : AL.NetElement {
		public long uidGuild;
		public long uidUser;
		public string sName;
		public string sNotice;
		public string sGreeting;
		public int iRewardHurdleMin;
		public int idMark;
		public int idFlag;
		public int iLeague;
		public int iPoint;
		public int iMember;
		public int rank;
		public int diff;
		
	}

	public class GuildInfo : LSHandler.Guild {
		/// <summary>
		/// master starts as an empty Friend, so it is never null before data is applied.
		/// </summary>
		public LSHandler.Friend master = new LSHandler.Friend();
	}

	public class _GuildFriend : AL.NetElement {
		public int iPoint;
		public LSHandler.Friend info = new LSHandler.Friend();
		
	}

	public class GuildFriend : LSHandler._GuildFriend {
		/// <summary>
		/// Each of these properties reads from info. info is created with the object, so a reader
		/// never finds it null.
		/// </summary>
		public string sName {
			get {
				return this.info.sName;
			}
		}

		public long iLastLogin {
			get {
				return this.info.iLastLogin;
			}
		}

		public int iLV {
			get {
				return this.info.iLV;
			}
		}

		public int iGuildClass {
			get {
				return this.info.iGuildClass;
			}
		}
	}

	public class GuildInfoDetail : AL.NetElement {
		public LSHandler.GuildInfo guild = new LSHandler.GuildInfo();
		public List<LSHandler.GuildFriend> users;
		
	}

	public class GuildInvite : AL.NetElement {
		/// <summary>
		/// The field is typed as Guild but holds a GuildInfo instance from construction onward.
		/// </summary>
		public LSHandler.Guild guild = new LSHandler.GuildInfo();
		public LSHandler.Friend master = new LSHandler.Friend();
		
	}

	public class GuildApply : AL.NetElement {
		public LSHandler.Friend user = new LSHandler.Friend();
		
	}

	public class GuildInfoShort : AL.NetElement {
		public long uidGuild;
		public string sName;
		public int idMark;
		public int idFlag;
		public int iLeague;
		public long timeStamp;
	}

	public class GuildInfoDetailEx : LSHandler.GuildInfoDetail {
		public long timeStamp;
	}

	public class GuildRank : AL.NetElement {
		public int first;
		public int date;
		public bool more;
		public List<LSHandler.GuildInfo> ranks = new List<LSHandler.GuildInfo>();
		
	}

	public class GuildBoard : AL.NetElement {
		public long uidGuildBoard;
		public long uidUser;
		public string sName;
		public int idServant;
		public string sTitle;
		public string sContent;
		public long dCreate;
		
	}

	public class GuildLog : AL.NetElement {
		public long uidGuildLog;
		public long uidUser;
		public string sType;
		public long dCreate;
		public string d0;
		public string d1;
		
	}

	public class Collect : AL.NetElement {
		public long uidUser;
		public int idCollect;
		public long uidCollect;
		
	}

	public class _FondForest : AL.NetElement {
		public long uidFondForest;
		public long uidUser;
		public int idFondReward;
		public int iCombo;
		public int iFond;
		public int iType;
		
	}

	public class FondForest : LSHandler._FondForest {
		public int idServant {
			get {
				// These values come from the lookup tables keyed by idFondReward. iFondLevel
				// combines the stored iFond with the table's maximum.
				return DatatableManager.GetFondForestServantID(this.idFondReward);
			}
		}

		public int iMaxFond {
			get {
				return DatatableManager.GetFondMax(this.idFondReward);
			}
		}

		public int iFondLevel {
			get {
				return DatatableManager.GetFondLevel(this.iFond, this.iMaxFond);
			}
		}

		public bool isAdmin {
			get {
				_Datatable.FondForest fondForest = DatatableManager.GetFondForest(this.idFondReward);
				// False when there is no table row for this reward id, as well as when the row's
				// IsAdmin is 0.
				return fondForest != null && fondForest.IsAdmin != 0;
			}
		}
	}

	public class Election : AL.NetElement {
		public int uidElection;
		public int idElection;
		public int idServant;
		public int iVote;
		
	}

	public class ElectionSchedule : AL.NetElement {
		public long uidElectionSchedule;
		public int idElection;
		public long start;
		public long finish;
		
	}

	public class ElectionRank : AL.NetElement {
		public class Rank : AL.MemberToString {
			public int rank;
			public int iVote;
			public int idServant;
		}

		public int idElection;
		public List<LSHandler.ElectionRank.Rank> ranks;
		
	}

	public class ElectionReward : AL.NetElement {
		public int idElection;
		public long uidUser;
		public int iType;
		public int iReward;
		
	}

	public class ElectionServantRank : AL.NetElement {
		public class Rank : AL.MemberToString {
			public int rank;
			public int iVote;
			public long user;
		}

		public int first;
		public bool more;
		public int idElection;
		public int idServant;
		public List<LSHandler.ElectionServantRank.Rank> ranks;
		public List<LSHandler.Friend> friends;
		
	}

	public class SubStory : AL.NetElement {
		public long uidUser;
		public int idSubStory;
		public long uidSubStory;
		
	}

	public class _MissionBoard : AL.NetElement {
		public long uidMissionBoard;
		public int idMissionBoard;
		public int bReward;
		
	}

	public class MissionBoard : LSHandler._MissionBoard {
		public MissionBoardType boardType {
			get {
				return (MissionBoardType)DatatableManager.GetMissionBoardType(this.idMissionBoard);
			}
		}

		public bool isReward {
			get {
				return this.bReward != 0;
			}
		}

		public bool isAble {
			get {
				return DatatableManager.GetAbleMissionBoard(this.idMissionBoard);
			}
		}

		public bool isActive {
			get {
				MissionBoardType boardType = this.boardType;
				bool result;
				// Normal boards are always active, and types other than Normal and Event never
				// are. An Event board is active when any currently able schedule has a board chain
				// that reaches this board.
				if (boardType != MissionBoardType.Normal) {
					if (boardType != MissionBoardType.Event) {
						result = false;
						return result;
					}
					// Sorts the shared LSHandler.Inst.missionSchedules list in place by
					// uidEventMission. Every caller sees that new order afterward, and the
					// schedules are checked from the lowest uid up.
					LSHandler.Inst.missionSchedules.Sort((LSHandler.MissionSchedule ms1, LSHandler.MissionSchedule ms2) => ms1.uidEventMission.CompareTo(ms2.uidEventMission));
					foreach (LSHandler.MissionSchedule current in LSHandler.Inst.missionSchedules) {
						if (current.isAble && this.isParent(current.idMissionBoard)) {
							result = true;
							return result;
						}
					}
					result = false;
					return result;
				}
				result = true;
				return result;
			}
		}

		public string comment {
			get {
				return DatatableManager.GetMissionBoardComment(this.idMissionBoard);
			}
		}

		/// <summary>
		/// Valid indexes run from 0 to 7, one for each of the eight mission slots on a board. The
		/// getter maps the slot to a mission id through the table. It then scans all missions for
		/// one with both this board id and that mission id, and returns null when the index is out
		/// of range or nothing matches.
		/// </summary>
		public LSHandler.Mission GetMission(int index) {
			LSHandler.Mission result;
			if (index >= 0 && index <= 7) {
				int idMission = DatatableManager.GetIDMissionFormMissionBoard(this.idMissionBoard, index);
				foreach (KeyValuePair<string, LSHandler.Mission> current in LSHandler.Inst.missions) {
					if (current.Value.idMissionBoard == this.idMissionBoard && current.Value.idMission == idMission) {
						result = current.Value;
						return result;
					}
				}
				result = null;
				return result;
			}
			result = null;
			return result;
		}

		public MissionState state {
			get {
				// A board that has been rewarded is AfterReward. Otherwise, if any of the eight
				// slots has no mission or a mission not yet rewarded, the board is Ing. Only when
				// all eight missions are AfterReward does the board become BeforeReward, meaning
				// its own reward can now be claimed. Each slot calls GetMission twice, so each
				// lookup scan runs twice.
				if (this.bReward != 0) {
					return MissionState.AfterReward;
				}
				for (int i = 0; i < 8; i++) {
					if (this.GetMission(i) == null || this.GetMission(i).state != MissionState.AfterReward) {
						return MissionState.Ing;
					}
				}
				return MissionState.BeforeReward;
			}
		}

		public long finish {
			get {
				// Uses the same in-place sort as isActive and returns the finish time of the
				// schedule with the lowest uid whose chain reaches this board. It does not check
				// whether that schedule is able, and it returns -1 when no schedule matches.
				LSHandler.Inst.missionSchedules.Sort((LSHandler.MissionSchedule ms1, LSHandler.MissionSchedule ms2) => ms1.uidEventMission.CompareTo(ms2.uidEventMission));
				foreach (LSHandler.MissionSchedule current in LSHandler.Inst.missionSchedules) {
					if (this.isParent(current.idMissionBoard)) {
						return current.finish;
					}
				}
				return -1L;
			}
		}

		/// <summary>
		/// Walks from the given board through each next board from the table until an id of zero or
		/// below. Returns true if this board appears on the way, for example a chain from 10 to 11
		/// to 0 reaches board 11.
		/// </summary>
		private bool isParent(int idParentMissionBoard) {
			int idBoard = idParentMissionBoard;
			while (idBoard > 0) {
				if (idBoard == this.idMissionBoard) {
					return true;
				}
				idBoard = DatatableManager.GetNextMissionBoard(idBoard);
			}
			return false;
		}
	}

	public class _Mission : AL.NetElement {
		public string sKey;
		public int idMission;
		public int idMissionBoard;
		public int bReward;
		public int iValue;
		
	}

	public class Mission : LSHandler._Mission {
		private LSHandler.Reward reward;

		public string title {
			get {
				return DatatableManager.GetMissionTitle(this.idMission);
			}
		}

		public int maxValue {
			get {
				return DatatableManager.GetMissionMaxCount(this.idMission);
			}
		}

		public int linkType {
			get {
				return DatatableManager.GetMissionLinkType(this.idMission);
			}
		}

		public int linkValue {
			get {
				return DatatableManager.GetMissionLinkValue(this.idMission);
			}
		}

		public MissionState state {
			get {
				// A mission that has been rewarded is AfterReward. One whose progress has reached
				// or passed the table maximum is BeforeReward, for example iValue 5 against
				// maxValue 5. Anything lower is Ing.
				if (this.bReward != 0) {
					return MissionState.AfterReward;
				}
				if (this.iValue >= this.maxValue) {
					return MissionState.BeforeReward;
				}
				return MissionState.Ing;
			}
		}

		public LSHandler.Reward rewardData {
			get {
				// The reward is fetched from the table on the first read and cached. If the lookup
				// yields null, it is tried again on the next read.
				if (this.reward == null) {
					this.reward = DatatableManager.GetMissionReward(this.idMission);
				}
				return this.reward;
			}
		}

		public string rewardImagePath {
			get {
				return DatatableManager.GetMissionRewardThumbnailImage(this.idMission);
			}
		}
	}

	public class _MissionSchedule : AL.NetElement {
		public long uidEventMission;
		public int idMissionBoard;
		public int bActive;
		public long start;
		public long finish;
		
	}

	public class MissionSchedule : LSHandler._MissionSchedule {
		public bool isActive {
			get {
				// Active once the start time has passed, whatever the finish time. isAble below
				// also requires now to be strictly before finish, and both of its bounds are
				// exclusive.
				return this.bActive != 0 && this.start < LSHandler.Inst.serverTime;
			}
		}

		public bool isAble {
			get {
				long now = LSHandler.Inst.serverTime;
				return this.bActive != 0 && this.start < now && now < this.finish;
			}
		}
	}

	public class _EventPackageSchedule : AL.NetElement {
		public long uidEventPackageSchedule;
		public int idEventPackage;
		public int bActive;
		public long start;
		public long finish;
		
	}

	public class EventPackageSchedule : LSHandler._EventPackageSchedule {
		public bool isActive {
			get {
				// Both bounds are exclusive, and serverTime is read once for each comparison.
				return this.bActive != 0 && this.start < LSHandler.Inst.serverTime && LSHandler.Inst.serverTime < this.finish;
			}
		}
	}

	public class _MateServant : AL.NetElement {
		public long uidUser;
		public int idMate;
		public int iType;
		public long iExpire;
		public long uidMateServant;
		
	}

	public class MateServant : LSHandler._MateServant {
		public int servantID {
			get {
				// Indexes dtMate directly by idMate on every read.
				return Datatable.Inst.dtMate[this.idMate].ServantID;
			}
		}

		/// <summary>
		/// Works like Effect but counts down to iExpire. The value is clamped at zero, so an
		/// expired mate reads false and every unit of remaining time reads zero.
		/// </summary>
		public bool isRemain {
			get {
				return this.iRemainMilis > 0L;
			}
		}

		public long iRemainDay {
			get {
				return this.iRemainHour / 24L;
			}
		}

		public long iRemainHour {
			get {
				return this.iRemainMinute / 60L;
			}
		}

		public long iRemainMinute {
			get {
				return this.iRemainSecond / 60L;
			}
		}

		public long iRemainSecond {
			get {
				return this.iRemainMilis / 1000L;
			}
		}

		public long iRemainMilis {
			get {
				return Math.Max(this.iExpire - LSHandler.Inst.serverTime, 0L);
			}
		}
	}

	public class MateQuest : AL.NetElement {
		public long uidUser;
		public int idMate;
		public int iType;
		public int iClearValue0;
		public int iClearValue1;
		public int iValue;
		public long uidMateQuest;
		
	}

	public class DtClientData : AL.NetElement {
		public string sheet;
		public string type;
		public string index;
		public string value;
		
	}

	public class DtClient : AL.NetElement {
		public long uidDT;
		public List<LSHandler.DtClientData> sData;
		public long start;
		public long finish;
		public bool isChanged;
		
	}

	public class CrystalIncentive : AL.NetElement {
		public long uidCrystalIncentive;
		public int iPoint;
		public int iCount;
		public int idCrystalIncentive;
		
	}

	public class Reward : AL.NetElement {
		public string category;
		public string type;
		public List<string> values = new List<string>();
	}

	public partial class PVPRefereceData {
		public int servantID;
		public string sName;
		public bool isEnemy;
		public long uidAlterSidianEnemy;
		public long iDate;
		public int iScore;
		public int iWin;
		public int iLose;
		public int iBattleCount;
		public AL.NetDictionary<int, PVPActor> m_AlterSidians = new AL.NetDictionary<int, PVPActor>();
		public AL.NetDictionary<long, PVPClass> m_AlterSidianClasses = new AL.NetDictionary<long, PVPClass>();
		public AL.NetDictionary<int, PVPDeck> m_DecInfos = new AL.NetDictionary<int, PVPDeck>();

		/// <summary>
		/// Sums the BP of each nonzero entry in the deck list stored under the given deck key of
		/// m_DecInfos, reading each entry from m_AlterSidians by its id.
		/// </summary>
		public int GetBP(int deck) {
			int bp = 0;
			List<int> deckList = this.m_DecInfos[deck].Deck;
			for (int i = 0; i < deckList.Count; i++) {
				if (deckList[i] != 0) {
					bp += this.m_AlterSidians[deckList[i]].BP;
				}
			}
			return bp;
		}

		/// <summary>
		/// Returns null when the sidian id is unknown. A sidian with uidAlterSidianClass 0 gets a
		/// new PVPClass carrying the basic class id from PvPSetting. Otherwise the getter returns
		/// the class stored under that uid.
		/// </summary>
		public PVPClass GetClass(int sidianID) {
			PVPClass pvpClass = null;
			if (this.m_AlterSidians.ContainsKey(sidianID)) {
				if (this.m_AlterSidians[sidianID].uidAlterSidianClass == 0L) {
					pvpClass = new PVPClass();
					pvpClass.idClass = PvPSetting.Inst.PvPServantClass_Basic;
				} else {
					pvpClass = this.m_AlterSidianClasses[this.m_AlterSidians[sidianID].uidAlterSidianClass];
				}
			}
			return pvpClass;
		}
	}
}
