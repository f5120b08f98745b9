/*
 * Holds general game settings on one shared instance. MakeGameSettingEx in __Datatable copies the
 * game settings table's key/value pairs into these fields through AL.Util.GetFields and then calls
 * Reset. Reset derives the millisecond values, parsed item id lists, initial servant list, total
 * caps and resolved UI texts from the loaded fields, so those derived fields only match the table
 * after Reset has run. The read-only properties assemble voice paths, store and inquiry texts, and
 * turn int flags into bools each time they are read.
 */
using AL;
using System;
using System.Collections.Generic;

public partial class __Datatable
{
    public class GameSettingEx : MemberToString
    {
        /// <summary>
        /// Created once when the type initializes, and Inst always returns this object, so a refill
        /// updates the same instance every caller already holds.
        /// </summary>
        static private GameSettingEx _inst = new GameSettingEx();
        static public GameSettingEx Inst { get { return _inst; } }

        // time, money
        public double     CheatTimeRatio      = 0;
        public double     APRegenSec          = 0;
        public double     MPRegenSec          = 0;
        /// <summary>
        /// Reset sets this to the ceiling of the seconds value times 1000, so 2.5 seconds gives
        /// 2500 and 0.0004 seconds rounds up to 1. MPRegenMilli and BattleIntervalMilli are derived
        /// the same way.
        /// </summary>
        public long       APRegenMilli        = 0;
        public long       MPRegenMilli        = 0;
        public int        GoldMax             = 0;
        public int        TicketMax           = 0;
        public int        ItemMaxCount        = 0;
        public float      BattleCostMPx1      = 0;
        public float      BattleCostMPx2      = 0;
        public float      BattleCostMPx3      = 0;
        public double     BattleIntervalSec   = 0;
        public long       BattleIntervalMilli = 0;
        public int        RegainAPItemShopID  = 0;
        public int        RegainMPItemShopID  = 0;
        /// <summary>
        /// Comma-separated item ids that Reset parses into RegainAPItemList, so "101,102" becomes
        /// 101 and 102. RegainMPItem feeds RegainMPItemList the same way.
        /// </summary>
        public string     RegainAPItem        = null;
        public string     RegainMPItem        = null;
        public List<int>  RegainAPItemList    = new List<int>();
        public List<string> HomeList          = new List<string>();
        public List<int>  RegainMPItemList    = new List<int>();
        public int        SellRewardItem1     = 0;
        public int        SellRewardItem2     = 0;
        public int        FriendMin           = 0;
        public int        FriendMax           = 0;
        public int        FriendAddMax        = 0;
        /// <summary>
        /// Reset overwrites this with FriendMax plus FriendAddMax, so 50 and 20 give 70.
        /// ServantTotalMax is built the same way from the servant pair.
        /// </summary>
        public int        FriendTotalMax      = 0;
        public int        LVTermAddFriend     = 0;
        public int        ServantMax          = 0;
        public int        ServantAddMax       = 0;
        public int        ServantTotalMax     = 0;
        public int        FeedMax             = 0;
        public int        MsgMax              = 0;
        public int        MsgIntervalSec      = 0;
        public int        MsgFormat           = 0;
        public string     MsgFormatText       = null;
        public int        InitialServant_0    = 0;
        public int        InitialServant_1    = 0;
        public int        InitialServant_2    = 0;
        /// <summary>
        /// Reset rebuilds this as exactly three entries, InitialServant_0 to _2 in that order, with
        /// zeros included.
        /// </summary>
        public List<int>  InitialServantList  = new List<int>();
        public string     LockedFeedThumbnail       = null;
        public string     OperatorThumbnail         = null;
        public string     SupportersThumbnail       = null;
        public string     ExploreTeamThumbnail      = null;
        public string     PlatformAndroidPathName   = null;
        public string     PlatformiOSPathName       = null;
        /// <summary>
        /// Returns PlatformAndroidPathName on every read.
        /// </summary>
        public string     PlatformPathName
        {
            get
            {
                return PlatformAndroidPathName;
            }
        }
        public string     VoicePath                 = null;
        /// <summary>
        /// A null VoicePath counts as empty. The "{language}/" token is removed and "{platform}" is
        /// replaced by PlatformPathName, so "snd/{language}/{platform}/" with "Android" becomes
        /// "snd/Android/".
        /// </summary>
        public string     PlatformVoicePath
        {
            get
            {
                string path = VoicePath;
                if (path == null) { path = string.Empty; }
                path = path.Replace("{language}/", string.Empty);
                path = path.Replace("{platform}", PlatformPathName);
                return path;
            }
        }
        public string     ServantVoicePath          = null;
        /// <summary>
        /// Appends ServantVoicePath to PlatformVoicePath, and a null suffix adds nothing because C#
        /// string concatenation treats null as empty. StoryVoicePath is joined the same way below.
        /// </summary>
        public string     PlatformServantVoicePath
        {
            get
            {
                return PlatformVoicePath + ServantVoicePath;
            }
        }
        public string     StoryVoicePath = null;
        public string     PlatformStoryVoicePath
        {
            get
            {
                return PlatformVoicePath + StoryVoicePath;
            }
        }
        public string     StoryConditionImage       = null;
        public double     FastLessonSpeed           = 0;
        public double     ExplorePayUnitSec         = 0;
        public int        ExplorePayUnitCrystal     = 0;
        public double     AddTSEnergyCoeff          = 0;
        public int        ProvisionVersion          = 0;
        /// <summary>
        /// The ints here that pair with a ...Text field are UI text ids. For each pair listed in
        /// Reset, Reset looks the id up with DatatableManager.GetUIText and stores the result in
        /// the Text partner.
        /// </summary>
        public int        ProvisionMessage          = 0;
        public string     ProvisionMessageText      = null;
        public int        ProvisionURL              = 0;
        public string     ProvisionURLText          = null;
        public int        PrivacyURL                = 0;
        public string     PrivacyURLText            = null;
        public int        CreditURL                 = 0;
        public string     CreditURLText             = null;
        public int        GoogleStoreURL            = 0;
        public string     GoogleStoreURLText        = null;
        /// <summary>
        /// Returns the Google store text on every read; the App Store and OneStore texts are
        /// reachable only through their own fields.
        /// </summary>
        public string     StoreURLText
        {
            get
            {
                return GoogleStoreURLText;
            }
        }
        public int        AppStoreURL               = 0;
        public string     AppStoreURLText           = null;
        public int        OneStoreURL               = 0;
        public string     OneStoreURLText           = null;
        public int        GoogleStoreFreezeURL      = 0;
        public int        AppStoreFreezeURL         = 0;
        public string     GoogleStoreFreezeURLText  = null;
        public string     GoogleStoreFhlURLText     = null;
        public string     AppStoreFreezeURLText     = null;
        public int        GameInquiryAddress        = 0;
        public int        GameFreezeInquiryAddress  = 0;
        public int        GameInquiryMailto         = 0;
        public int        OfficialHomePage          = 0;
        /// <summary>
        /// Prefers the current language's inquiry address and falls back to the UI text of
        /// GameInquiryAddress when that is null or empty. OfficialHomePageText below follows the
        /// same order.
        /// </summary>
        public string     GameInquiryAddressText
        {
            get
            {
                string address = DatatableManager.GetCurrentLanguageGameInquiryAddress();
                if (string.IsNullOrEmpty(address)) { address = DatatableManager.GetUIText(GameInquiryAddress); }
                return address;
            }
        }
        public string     GameInquiryMailtoText
        {
            get
            {
                // Uses the client uid, or 0 when LSHandler.Inst is null; a 0 is then replaced by
                // LSHandler.Inst.signUpUID.
                long uid = LSHandler.Inst != null ? LSHandler.Inst.user.clientUidUser : 0L;
                if (uid == 0L) { uid = LSHandler.Inst.signUpUID; }
                // The UI text of GameInquiryMailto acts as the format string, with the inquiry
                // address as argument 0 and the uid as argument 1.
                return string.Format(DatatableManager.GetUIText(GameInquiryMailto), GameInquiryAddressText, uid);
            }
        }
        public string     OfficialHomePageText
        {
            get
            {
                string homePage = DatatableManager.GetCurrentLanguageOfficialHomePage();
                if (string.IsNullOrEmpty(homePage)) { homePage = DatatableManager.GetUIText(OfficialHomePage); }
                return homePage;
            }
        }
        public int        HelpURL                   = 0;
        public string     HelpURLText               = null;
        public double     TimeOffsetHour            = 0.0;
        public string     IntroImage                = null;
        public int        AltarOpenLV               = 0;
        public int        AltarFull1                = 0;
        public int        AltarFull2                = 0;
        public int        AltarFull3                = 0;
        public float      AltarMiniGameSpeed        = 0f;
        public float      AltarPerfectRange1        = 0f;
        public float      AltarPerfectRange2        = 0f;
        public float      AltarPerfectRange3        = 0f;
        public float      AltarGreatRange1          = 0f;
        public float      AltarGreatRange2          = 0f;
        public float      AltarGreatRange3          = 0f;
        public float      FondforestHitBonusRatio   = 0f;
        public int        FondForestHitBonusPoint   = 0;
        public double     FondForestLevelRatio1     = 0.0;
        public double     FondForestLevelRatio2     = 0.0;
        public double     FondForestLevelRatio3     = 0.0;
        public double     FondForestLevelRatio4     = 0.0;
        public int        FondForestMaxCupidCombo   = 0;
        public int        Tutorial_RecipeID         = 0;
		public int        AppStoreInReview          = 0;
		/// <summary>
		/// The table stores these flags as ints, and each Is... property reads any nonzero value as
		/// true.
		/// </summary>
		public bool       IsAppStoreInReview        { get { return AppStoreInReview != 0; } }
        public int        EnableCouponCodeAndroid   = 0;
        public bool       IsEnableCouponCodeAndroid { get { return EnableCouponCodeAndroid != 0; } }
        public int        EnableCouponCodeIOS       = 0;
        public bool       IsEnableCouponCodeIOS     { get { return EnableCouponCodeIOS != 0; } }
        public int        EnableCountrySelect       = 0;
        public bool       IsEnableCountrySelect     { get { return EnableCountrySelect != 0; } }
        public int        ExploreServantSlotMax     = 0;
        public int        BossDownedLv              = 0;
        public int        BossChangedLv             = 0;
        public int        BossChangedLvCostCrystal  = 0;
		public float      VideoADIntervalSec        = 0;
		public long       VideoADIntervalMilli      = 0;
		public int        VideoADSender             = 0;
		public string     VideoADSenderText         = null;
		public int        VideoADMessage            = 0;
		public string     VideoADMessageText        = null;
        public int        EnableVideoAD             = 0;
        public bool       IsEnableVideoAD           { get { return EnableVideoAD != 0; } }
        public int 		  EnableUnityAds			= 0;
		public bool       IsEnableUnityAds          { get { return EnableUnityAds != 0; } }
        public int 		  EnableAdColony			= 0;
		public bool       IsEnableAdColony          { get { return EnableAdColony != 0; } }
        public int 		  EnableVungleAd			= 0;
        public bool       IsEnableVungleAd          { get { return EnableVungleAd != 0; } }
        public float      BannerRefreshSec          = 0f;
        public int        HomeNightStartSec         = 0;
        public int        HomeNightEndSec           = 0;
        public int        MonthlyPaySender          = 0;
        public int        MonthlyPayMessage         = 0;
        public int        FeedInappProductSender    = 0;
        public int        FeedInappProductMessage   = 0;
        public int        EnableExtendMonthlyPayDay = 0;
        public int        InitMissionBoard          = 0;
        public string     ServantPopupFilterList    = null;
        public int        FilterFusionValue         = 0;
        public int        FilterRarityValue         = 0;
        public int        FilterLvValue             = 0;

        public int GoldMaxOverflow = 0;
        public int TicketMaxOverflow = 0;
        public int ItemMaxCountOverflow = 0;
        public int CrystalMaxOverflow = 0;
        public int EtherMaxOverflow = 0;

        public int EtherSummonHighPrice = 0;
        public int EtherSummonBasicPrice = 0;
        public int       Election                  = 0;
        public int       RaidBattleAvailable       = 0;
        public int       RaidBattleCostCrystal     = 0;
        public float     RaidBattleExpireSec       = 0;
        public int       SmartPushType1Time1       = 0;
        public int       SmartPushType1Time2       = 0;
        public float     RaidBattleBroadcastDelaySec  = 0;
        public int       JJRoulette                = 0;
        public int       JJRouletteLevel           = 0;
        public string    JJRouletteBgImage         = null;
        public int       JJRouletteRefreshHour     = 0;
        public string    CrystalIncentiveImage     = null;

        public float     FictionNoticeTimeSec      = 0f;
        public string    VeronicaTeatimeBgImage    = null;
        public int       FreezeAdSetting           = 0;

        /// <summary>
        /// Reset does not touch these Freeze and Fhl texts.
        /// </summary>
        public string    FreezeProvisionURLText	   = null;
        public string    FreezeFrProvisionURLText  = null;
        public string    FreezePrivacyURLText      = null;
        public string    FreezeFrPrivacyURLText      = null;
        public int       FreezeServiceInformation  = 0;
        public string    FeedInappProductThumbnail = null;

        public string    FhlProvisionURLText      = null;
        public string    FhlPrivacyURLText        = null;
        public int       GoogleStoreFhlURL        = 0;
        public int       GameFhlInquiryAddress    = 0;
        public string FhlPayUrl            = null;
        public string FhlGameCode          = null;
        public string FhlHashKey           = null;
        public string FhlPayCallbackURL    = null;
        public string FhlOrderId           = null;
        public string FhlNextUrl           = null;
        public string FhlSigFormat         = null;
        public string OneTimePurchaseProductId = null;
        public int    LitePackageId        = 0;
        public int    PackageId            = 0;
        public int    PremiumPackageId     = 0;

        public string NonAutoFusionServant = null;

        /// <summary>
        /// Derives the computed fields from values that must already be filled, so it has to run
        /// after the table fill. The lists are cleared first, so a second call rebuilds them
        /// instead of appending.
        /// </summary>
        public void Reset()
        {
            APRegenMilli   = (long)Math.Ceiling(APRegenSec * (float)1000);
            MPRegenMilli   = (long)Math.Ceiling(MPRegenSec * (float)1000);
            BattleIntervalMilli = (long)Math.Ceiling(BattleIntervalSec * (float)1000);
            RegainAPItemList.Clear();
            // Each list is parsed inside AL.Util.CheckException. int.Parse throws on a token that
            // is not a number, such as the empty one a trailing comma leaves, and ids added before
            // that token stay in the list. A null source string makes Split throw.
            AL.Util.CheckException(() => {
                string[] buf = RegainAPItem.Split(',');
                for (int i=0; i<buf.Length; ++i) { RegainAPItemList.Add(int.Parse(buf[i])); }
            });
            RegainMPItemList.Clear();
            AL.Util.CheckException(() => {
                string[] buf = RegainMPItem.Split(',');
                for (int i=0; i<buf.Length; ++i) { RegainMPItemList.Add(int.Parse(buf[i])); }
            });
            InitialServantList.Clear();
            InitialServantList.Add(InitialServant_0);
            InitialServantList.Add(InitialServant_1);
            InitialServantList.Add(InitialServant_2);
            FriendTotalMax  = FriendMax  + FriendAddMax;
            ServantTotalMax = ServantMax + ServantAddMax;
            // These are stored strings, so they keep the text returned when Reset ran. The inquiry
            // and home page properties, by contrast, look their text up on every read.
            MsgFormatText = DatatableManager.GetUIText(MsgFormat);
            ProvisionMessageText     = DatatableManager.GetUIText(ProvisionMessage);
            ProvisionURLText         = DatatableManager.GetUIText(ProvisionURL);
            PrivacyURLText           = DatatableManager.GetUIText(PrivacyURL);
            CreditURLText            = DatatableManager.GetUIText(CreditURL);
            GoogleStoreURLText       = DatatableManager.GetUIText(GoogleStoreURL);
            AppStoreURLText          = DatatableManager.GetUIText(AppStoreURL);
            OneStoreURLText          = DatatableManager.GetUIText(OneStoreURL);
            GoogleStoreFreezeURLText = DatatableManager.GetUIText(GoogleStoreFreezeURL);
            GoogleStoreFhlURLText    = DatatableManager.GetUIText(GoogleStoreFhlURL);
            AppStoreFreezeURLText    = DatatableManager.GetUIText(AppStoreFreezeURL);
            HelpURLText              = DatatableManager.GetUIText(HelpURL);
			// Here the float seconds value is multiplied by the int 1000 in float arithmetic and
			// then rounded up, so 30.5 seconds gives 30500.
			VideoADIntervalMilli     = (long)Math.Ceiling(VideoADIntervalSec * 1000);
			VideoADSenderText        = DatatableManager.GetUIText(VideoADSender);
			VideoADMessageText       = DatatableManager.GetUIText(VideoADMessage);
        }
    }
}
