/*
 * Holds the game's data tables in memory and resolves their localized text. Nested row classes
 * carry one public field per column, and their virtual string properties fetch text by calling
 * Datatable.Inst.GetML with the row's runtime type, a column key and the row's id or key. Each
 * Load method receives one raw table object, swaps in a fresh collection and passes it, with the
 * data, to AL.Util.GetDictFields or GetListFields. LoadML alone parses its rows itself, into dtML.
 * GetML(Type, key, id) joins its parts into a dotted key for GetML(string), so LoadML must run
 * before any text lookup because dtML starts null.
 */
using UnityEngine;
using System.Collections.Generic;


using System;

/// <summary>
/// Callers read the tables directly through these public fields. The dictionaries are created empty
/// with the instance, while dtML and the six List tables stay null until their Load method runs.
/// </summary>
public class _Datatable
{
	/// <summary>
	/// Row type for the dtArea table, which uses int keys. Its only computed member is the
	/// localized Name, looked up by ID.
	/// </summary>
	public class Area
	{
		public int ID;
		public int OnService;
		public int Chapter;
		public string Image;
		public int CloudEffect;
		public virtual string Name
		{
			get
			{
				// GetType() returns the runtime type, so a subclass of Area would look up under
				// its own type name. Type.Name of a nested class leaves out the enclosing
				// _Datatable. Under the scheme of GetML(Type, key, id) below, ID 3 therefore gives
				// the key Area.Name.3.
				return Datatable.Inst.GetML(GetType(), "Name", ID.ToString());
			}
		}
	}

	/// <summary>
	/// Row type for dtAtrRelation, which uses int keys. It holds six double columns numbered
	/// HitOnAtr_0 to HitOnAtr_5 next to an int AtrValue, and it has no localized text.
	/// </summary>
	public class AtrRelation
	{
		public int AtrValue;
		public double HitOnAtr_0;
		public double HitOnAtr_1;
		public double HitOnAtr_2;
		public double HitOnAtr_3;
		public double HitOnAtr_4;
		public double HitOnAtr_5;
	}

	/// <summary>
	/// Row type for dtAttribute with two int columns and no localized text.
	/// </summary>
	public class Attribute
	{
		public int Value;
		public int Week;
	}

	/// <summary>
	/// Boss rows are loaded into the dtBoss List rather than a dictionary, so finding a row by Type
	/// or LV means scanning that list.
	/// </summary>
	public class Boss
	{
		public int Type;
		public int LV;
		public int MPCost;
		public double IncRatio_HP;
		public double IncRatio_ATK;
	}

	/// <summary>
	/// Row type for dtCI, which uses int keys. The colour channels and offsets are stored as
	/// separate double columns, and this class does not combine them into any colour or vector
	/// value.
	/// </summary>
	public class CI
	{
		public int ID;
		public string LanguageType;
		public string CIImage;
		public double BackgroundColor_R;
		public double BackgroundColor_G;
		public double BackgroundColor_B;
		public double Offset_X;
		public double Offset_Y;
	}

	/// <summary>
	/// Row type for dtClubCircleRwdList. RwdType and RwdValue are kept as strings while the
	/// quantity columns are ints, and only RwdTitle is localized.
	/// </summary>
	public class ClubCircleRwdList
	{
		public int ID;
		public int BonusRWDType;
		public int ClubRankRwdID;
		public string RwdType;
		public string RwdValue;
		public int RwdQt_Min;
		public int RwdQt_Max;
		public virtual string RwdTitle
		{
			get
			{
				// Keyed by this row's own ID. For example, ID 12 gives
				// ClubCircleRwdList.RwdTitle.12, not a key built from ClubRankRwdID.
				return Datatable.Inst.GetML(GetType(), "RwdTitle", ID.ToString());
			}
		}
	}

	/// <summary>
	/// Row type for dtClubEmblem with only plain columns.
	/// </summary>
	public class ClubEmblem
	{
		public int ID;
		public int Type;
		public int Sort;
		public string ThumbImage;
	}

	/// <summary>
	/// Row type for dtClubHelpText. Its two localized columns, Title and Content, share the same ID
	/// and differ only in the middle key segment.
	/// </summary>
	public class ClubHelpText
	{
		public int ID;
		public int Type;
		public int WeekDay;
		public string RightImage;
		public string BackgroundImage;
		public virtual string Title
		{
			get
			{
				// ID 4 resolves to ClubHelpText.Title.4 under the dotted scheme.
				return Datatable.Inst.GetML(GetType(), "Title", ID.ToString());
			}
		}
		public virtual string Content
		{
			get
			{
				// For ID 4 this resolves to ClubHelpText.Content.4, so both texts of a row must be
				// present under the same ID.
				return Datatable.Inst.GetML(GetType(), "Content", ID.ToString());
			}
		}
	}

	/// <summary>
	/// Row type identified by a string Key rather than an int ID, matching the string keys of
	/// dtClubLogText.
	/// </summary>
	public class ClubLogText
	{
		public string Key;
		public int ParameterCount;
		public virtual string Text
		{
			get
			{
				// ToString() on a string returns the same string, so Key abc gives
				// ClubLogText.Text.abc. A null Key throws NullReferenceException here before any
				// lookup happens.
				return Datatable.Inst.GetML(GetType(), "Text", Key.ToString());
			}
		}
	}

	/// <summary>
	/// Row type for dtClubRank. It holds a pair of int rank-range columns, a ClubRankRwdID link
	/// column and two localized texts keyed by ID.
	/// </summary>
	public class ClubRank
	{
		public int ID;
		public int RankRange_Min;
		public int RankRange_Max;
		public int ClubRankRwdID;
		public string ThumbImage;
		public virtual string RankGrade
		{
			get
			{
				// Gives ClubRank.RankGrade.<ID>. RankDesc below uses the same ID with a different
				// middle segment.
				return Datatable.Inst.GetML(GetType(), "RankGrade", ID.ToString());
			}
		}
		public virtual string RankDesc
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "RankDesc", ID.ToString());
			}
		}
	}

	/// <summary>
	/// Row type for dtClubRankLeague. It has int range columns and a FrameID, with LeagueName
	/// localized by ID.
	/// </summary>
	public class ClubRankLeague
	{
		public int ID;
		public int LeagueRange_Min;
		public int LeagueRange_Max;
		public int FrameID;
		public virtual string LeagueName
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "LeagueName", ID.ToString());
			}
		}
	}

	/// <summary>
	/// Row type for dtClubRankRwd. It carries both its own ID and a ClubRankRwdID column, and its
	/// title text is looked up by ID, not by ClubRankRwdID.
	/// </summary>
	public class ClubRankRwd
	{
		public int ID;
		public int ClubRankRwdID;
		public string RwdType;
		public string RwdValue;
		public int RwdQt_Min;
		public int RwdQt_Max;
		public virtual string RwdTitle
		{
			get
			{
				// ID 7 gives ClubRankRwd.RwdTitle.7, whatever its ClubRankRwdID value is.
				return Datatable.Inst.GetML(GetType(), "RwdTitle", ID.ToString());
			}
		}
	}

	/// <summary>
	/// Setting row held in dtClubSetting under string keys. Value stays a string, and nothing in
	/// this class converts it according to Type.
	/// </summary>
	public class ClubSetting
	{
		public string Key;
		public string Type;
		public string Value;
	}

	/// <summary>
	/// Row type for dtCollectMission. MissionStart and MissionEnd are kept as raw strings, and
	/// nothing here parses them into dates.
	/// </summary>
	public class CollectMission
	{
		public int ID;
		public int Sort;
		public string ActiveCond_Type;
		public string ActiveCond_Value;
		public int ServantID_0;
		public int ServantID_1;
		public int ServantID_2;
		public string ClearRwd_Type;
		public string ClearRwd_Value;
		public int MissionType;
		public string MissionStart;
		public string MissionEnd;
		public virtual string MissionTitle
		{
			get
			{
				// Only the title is localized, keyed by ID, so CollectMission ID 2 gives
				// CollectMission.MissionTitle.2.
				return Datatable.Inst.GetML(GetType(), "MissionTitle", ID.ToString());
			}
		}
	}

	/// <summary>
	/// Row type identified by its string CountryCode, matching dtCountry's string keys.
	/// </summary>
	public class Country
	{
		public string CountryCode;
		public int UseVideoAD;
		public virtual string CountryName
		{
			get
			{
				// A null CountryCode throws NullReferenceException at ToString(). Code XX gives
				// Country.CountryName.XX.
				return Datatable.Inst.GetML(GetType(), "CountryName", CountryCode.ToString());
			}
		}
	}

	/// <summary>
	/// Row type for dtCrystalCharge. Prices appear both as double columns and as string columns,
	/// the product identifiers are plain strings, and only Desc is localized.
	/// </summary>
	public class CrystalCharge
	{
		public int ID;
		public int Type;
		public int CrystalValue;
		public int GoldValue;
		public string RWD_Type;
		public string RWD_Value;
		public int MonthlyPayID;
		public int ReferenceTableID;
		public string GoodsThumb;
		public double PriceWon;
		public double PriceDollar;
		public double PriceYen;
		public string GoogleProductID;
		public string AppleProductID;
		public string NaverProductID;
		public string OneStoreProductID;
		public string AmazonProductID;
		public string Google_FreezeProductID;
		public string Apple_FreezeProductID;
		public string FHLPriceDollar;
		public string FHLPriceCoin;
		public virtual string Desc
		{
			get
			{
				// ID 1 gives CrystalCharge.Desc.1, and every other column is read straight from
				// the row.
				return Datatable.Inst.GetML(GetType(), "Desc", ID.ToString());
			}
		}
	}

	/// <summary>
	/// Row type for dtCrystalIncentive with int range columns and reward columns, and no localized
	/// text.
	/// </summary>
	public class CrystalIncentive
	{
		public int ID;
		public int RankRange_Min;
		public int RankRange_Max;
		public int ReqNextRank;
		public int RwdPoint;
		public string Rwd_Type;
		public string Rwd_Value;
		public int Rwd_Qt;
	}

	/// <summary>
	/// DailyReward rows go into the dtDailyReward List, so they have no key. Value is an int while
	/// each reward and feed column is a string.
	/// </summary>
	public class DailyReward
	{
		public string Type;
		public int Value;
		public int IsRandom;
		public string RWD_Type;
		public string RWD_ID;
		public string RWD_ThumbImage;
		public string FeedRWD_0_Type;
		public string FeedRWD_0_ID;
		public string FeedRWD_0_ThumbImage;
		public string FeedRWD_1_Type;
		public string FeedRWD_1_ID;
		public string FeedRWD_1_ThumbImage;
	}

	/// <summary>
	/// Row type for dtElection with nine localized columns, all keyed by ID. The Servant_n_Speech
	/// texts are numbered 0 to 5 like the Servant_n_ID columns, but nothing in this class links the
	/// two sets.
	/// </summary>
	public class Election
	{
		public int ID;
		public int IDX;
		public int ElectionType;
		public int Servant_0_ID;
		public int Servant_1_ID;
		public int Servant_2_ID;
		public int Servant_3_ID;
		public int Servant_4_ID;
		public int Servant_5_ID;
		public int Item_ID;
		public string Date_Start;
		public string Date_End;
		public int OnService;
		public virtual string Name
		{
			get
			{
				// ID 2 gives Election.Name.2. SubTitle and HideCandidate below use the same ID.
				return Datatable.Inst.GetML(GetType(), "Name", ID.ToString());
			}
		}
		public virtual string SubTitle
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "SubTitle", ID.ToString());
			}
		}
		public virtual string HideCandidate
		{
			get
			{
				// This is read as localized text like the other columns, so it comes back as a
				// string rather than a flag.
				return Datatable.Inst.GetML(GetType(), "HideCandidate", ID.ToString());
			}
		}
		public virtual string Servant_0_Speech
		{
			get
			{
				// The key segment here keeps the underscores of the property name, so ID 2 gives
				// Election.Servant_0_Speech.2. Desc_0 in EventPackage uses a dotted segment
				// instead.
				return Datatable.Inst.GetML(GetType(), "Servant_0_Speech", ID.ToString());
			}
		}
		public virtual string Servant_1_Speech
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "Servant_1_Speech", ID.ToString());
			}
		}
		public virtual string Servant_2_Speech
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "Servant_2_Speech", ID.ToString());
			}
		}
		public virtual string Servant_3_Speech
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "Servant_3_Speech", ID.ToString());
			}
		}
		public virtual string Servant_4_Speech
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "Servant_4_Speech", ID.ToString());
			}
		}
		public virtual string Servant_5_Speech
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "Servant_5_Speech", ID.ToString());
			}
		}
	}

	/// <summary>
	/// Row type for dtElectionCandidate. It holds three numbered victory-reward triples of type,
	/// value and quantity, plus two localized speeches keyed by ID.
	/// </summary>
	public class ElectionCandidate
	{
		public int ID;
		public int ElectionID;
		public int Candidate;
		public string VictoryRwd_0_Type;
		public string VictoryRwd_0_Value;
		public int VictoryRwd_0_Qt;
		public string VictoryRwd_1_Type;
		public string VictoryRwd_1_Value;
		public int VictoryRwd_1_Qt;
		public string VictoryRwd_2_Type;
		public string VictoryRwd_2_Value;
		public int VictoryRwd_2_Qt;
		public string BgImage;
		public virtual string SpeechVictory
		{
			get
			{
				// ID 6 gives ElectionCandidate.SpeechVictory.6, and SpeechLose uses the same ID.
				return Datatable.Inst.GetML(GetType(), "SpeechVictory", ID.ToString());
			}
		}
		public virtual string SpeechLose
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "SpeechLose", ID.ToString());
			}
		}
	}

	/// <summary>
	/// Row type for dtElectionPopup with plain columns only. Its date columns stay strings.
	/// </summary>
	public class ElectionPopup
	{
		public int ID;
		public int ElectionID;
		public int Level;
		public int PopupType;
		public string AttentRwd_0_Type;
		public string AttentRwd_0_Value;
		public int AttentRwd_0_Qt;
		public string AttentRwd_1_Type;
		public string AttentRwd_1_Value;
		public int AttentRwd_1_Qt;
		public int CandidateID;
		public string Date_Start;
		public string Date_End;
	}

	/// <summary>
	/// Row type whose ID is a string, matching the string keys of dtEnemy. It has no localized
	/// text.
	/// </summary>
	public class Enemy
	{
		public string ID;
		public int EnemyType;
		public int BossType;
		public int MPCost;
		public int ServantID;
		public int Level;
		public int HP;
		public int ATK;
	}

	/// <summary>
	/// Row type for dtEtherSummonRwdList, localized by ID like the other reward-list rows.
	/// </summary>
	public class EtherSummonRwdList
	{
		public int ID;
		public int EtherSummonType;
		public string RwdType;
		public string RwdValue;
		public int RwdQt_Min;
		public int RwdQt_Max;
		public virtual string RwdTitle
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "RwdTitle", ID.ToString());
			}
		}
	}

	/// <summary>
	/// Row type for dtEventBanner. Its ContentImagePath is fetched through GetML, so the path is
	/// per-language text rather than a column of the row.
	/// </summary>
	public class EventBanner
	{
		public int ID;
		public int Link_Type;
		public int Effect;
		public int OnService;
		public virtual string ContentImagePath
		{
			get
			{
				// ID 8 gives EventBanner.ContentImagePath.8.
				return Datatable.Inst.GetML(GetType(), "ContentImagePath", ID.ToString());
			}
		}
	}

	/// <summary>
	/// Row type for dtEventPackage. It holds four numbered item groups, Item_0 to Item_3, each with
	/// type, value, quantity and thumb, plus three localized texts.
	/// </summary>
	public class EventPackage
	{
		public int ID;
		public int IAPID;
		public string GoodsImage;
		public string Item_0_Type;
		public string Item_0_Value;
		public int Item_0_Qt;
		public string Item_0_Thumb;
		public string Item_1_Type;
		public string Item_1_Value;
		public int Item_1_Qt;
		public string Item_1_Thumb;
		public string Item_2_Type;
		public string Item_2_Value;
		public int Item_2_Qt;
		public string Item_2_Thumb;
		public string Item_3_Type;
		public string Item_3_Value;
		public int Item_3_Qt;
		public string Item_3_Thumb;
		public virtual string PackageTitle
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "PackageTitle", ID.ToString());
			}
		}
		public virtual string Desc_0
		{
			get
			{
				// The property is named Desc_0 but its key segment is Desc.0, so ID 5 gives
				// EventPackage.Desc.0.5. Renaming the property leaves the lookup unchanged, while
				// editing the string changes it.
				return Datatable.Inst.GetML(GetType(), "Desc.0", ID.ToString());
			}
		}
		public virtual string Desc_1
		{
			get
			{
				// Same pattern: ID 5 gives EventPackage.Desc.1.5.
				return Datatable.Inst.GetML(GetType(), "Desc.1", ID.ToString());
			}
		}
	}

	/// <summary>
	/// Row type for dtFondForest with a double Prob column and no localized text.
	/// </summary>
	public class FondForest
	{
		public int ID;
		public int NumGroup;
		public double Prob;
		public int IsAdmin;
	}

	/// <summary>
	/// Row type for dtFondForestMiniGame. It has int reward columns and double speed and range
	/// columns.
	/// </summary>
	public class FondForestMiniGame
	{
		public int HitNum;
		public int RWD_Fond;
		public int RWD_FondPrimium;
		public double GameSpeed;
		public double GameRangeMin;
		public double GameRangeMax;
	}

	/// <summary>
	/// Row type for dtFondForestPrice, identified by TypeID rather than ID. It holds two numbered
	/// price groups and a renew price.
	/// </summary>
	public class FondForestPrice
	{
		public int TypeID;
		public string Price_0_Type;
		public int Price_0_Value;
		public int Price_0_Count;
		public int Price_0_ShopID;
		public string Price_1_Type;
		public int Price_1_Value;
		public int Price_1_Count;
		public int Price_1_ShopID;
		public string Renew_PriceType;
		public int Renew_PriceValue;
		public int Renew_PriceCount;
		public int Renew_sec;
	}

	/// <summary>
	/// Row type for dtFondReward with int columns only.
	/// </summary>
	public class FondReward
	{
		public int ID;
		public int NumGroup;
		public int Servant_ID;
		public int Fond_Max;
		public int sFond_min;
		public int sFond_max;
	}

	/// <summary>
	/// Setting row held in dtGameSetting under string keys. Its Value is a string that this class
	/// does not convert.
	/// </summary>
	public class GameSetting
	{
		public string Key;
		public string Type;
		public string Value;
	}

	/// <summary>
	/// Row type for dtGoldShop. Name and Desc are localized by ID.
	/// </summary>
	public class GoldShop
	{
		public int ID;
		public int SortNum;
		public int IAPID;
		public int Price_Crystal;
		public int GoldValue;
		public string RWD_Type;
		public string RWD_Value;
		public string GoodsThumb;
		public int OnService;
		public virtual string Name
		{
			get
			{
				// ID 10 gives GoldShop.Name.10, and Desc differs only in the middle segment.
				return Datatable.Inst.GetML(GetType(), "Name", ID.ToString());
			}
		}
		public virtual string Desc
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "Desc", ID.ToString());
			}
		}
	}

	/// <summary>
	/// Row type for dtHomePopup. The feed image paths are plain columns, while ContentImagePath and
	/// Comment come from localized text.
	/// </summary>
	public class HomePopup
	{
		public int ID;
		public int Days;
		public int Level;
		public int PopupType;
		public string LeftButton_Type;
		public string LeftButton_Value;
		public int IsMakeFeed;
		public int FeedExpireSec;
		public int FeedSender;
		public int FeedMessage;
		public string FeedLeftImagePath;
		public string FeedRightImagePath;
		public virtual string ContentImagePath
		{
			get
			{
				// ID 1 gives HomePopup.ContentImagePath.1. This is the same column key EventBanner
				// uses, and the two are kept apart only by the type-name prefix.
				return Datatable.Inst.GetML(GetType(), "ContentImagePath", ID.ToString());
			}
		}
		public virtual string Comment
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "Comment", ID.ToString());
			}
		}
	}

	/// <summary>
	/// Row type for dtItem. It has numeric columns, including a double Value, and three localized
	/// texts keyed by ID.
	/// </summary>
	public class Item
	{
		public int ID;
		public int Type;
		public int ItemGrade;
		public int AltarRarity;
		public int Attribute;
		public int Effect;
		public double Value;
		public int bPeriod;
		public string ThumbImage;
		public int Price_Crystal;
		public int Price_Gold;
		public int bPurify;
		public int PurifyGoldPrice;
		public int PurifyValue;
		public virtual string Name
		{
			get
			{
				// ID 100 gives Item.Name.100. DescEffect and Desc below use the same ID.
				return Datatable.Inst.GetML(GetType(), "Name", ID.ToString());
			}
		}
		public virtual string DescEffect
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "DescEffect", ID.ToString());
			}
		}
		public virtual string Desc
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "Desc", ID.ToString());
			}
		}
	}

	/// <summary>
	/// Row type for dtItemShop with int columns only. It links to an item through Item_ID but does
	/// not resolve it here.
	/// </summary>
	public class ItemShop
	{
		public int ID;
		public int Item_ID;
		public int Item_Quantity;
		public int CurrencyType;
		public int Price_Crystal;
		public int Price_Gold;
		public int SortNum;
		public int InstantUse;
		public int OnService;
		public int SaleCond_OverServantSlot;
		public int SaleCond_UnderServantSlot;
	}

	/// <summary>
	/// Row type for dtItemShopPopup with three localized texts, Title, Name and Desc, all keyed by
	/// ID.
	/// </summary>
	public class ItemShopPopup
	{
		public int ID;
		public int ServantSlot;
		public string ThumbImage;
		public virtual string Title
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "Title", ID.ToString());
			}
		}
		public virtual string Name
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "Name", ID.ToString());
			}
		}
		public virtual string Desc
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "Desc", ID.ToString());
			}
		}
	}

	/// <summary>
	/// Row type for dtJJRouletteReward with a double Prob column. Nothing in this class normalizes
	/// or sums the probabilities.
	/// </summary>
	public class JJRouletteReward
	{
		public int ID;
		public string RwdType;
		public string RwdValue;
		public int RwdQt;
		public double Prob;
	}

	/// <summary>
	/// Row type for dtLanguage. Every column is a plain string or int, and there is no GetML
	/// lookup.
	/// </summary>
	public class Language
	{
		public int ID;
		public string LanguageType;
		public int LineBreakMode;
		public string LanguageName;
		public string GameInquiryAddress;
		public string OfficialHomePage;
	}

	/// <summary>
	/// LessonContents rows go into the dtLessonContents List, so they have no key and any lookup by
	/// LessonType, Grade or Level scans the list.
	/// </summary>
	public class LessonContents
	{
		public int LessonType;
		public int Grade;
		public int Level;
		public int RepeatCount;
		public int Cost_AP;
	}

	/// <summary>
	/// Row type for dtLessonSubList. It has a localized SubName and five intro texts whose key
	/// segments carry two-digit numbers.
	/// </summary>
	public class LessonSubList
	{
		public int ID;
		public int LessonType;
		public int Grade;
		public int MaxLevel;
		public int OnService;
		public int NpcID;
		public string RWD_Complete_Type;
		public string RWD_Complete_ID;
		public string LessonImage;
		public string BattleImage;
		public string RWD_Info;
		public virtual string SubName
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "SubName", ID.ToString());
			}
		}
		public virtual string IntroText_00
		{
			get
			{
				// The segment is IntroText.00, so with ID 9 the five properties read
				// LessonSubList.IntroText.00.9 through LessonSubList.IntroText.04.9.
				return Datatable.Inst.GetML(GetType(), "IntroText.00", ID.ToString());
			}
		}
		public virtual string IntroText_01
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "IntroText.01", ID.ToString());
			}
		}
		public virtual string IntroText_02
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "IntroText.02", ID.ToString());
			}
		}
		public virtual string IntroText_03
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "IntroText.03", ID.ToString());
			}
		}
		public virtual string IntroText_04
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "IntroText.04", ID.ToString());
			}
		}
	}

	/// <summary>
	/// Row type for dtLessonType. Inside LessonContents and LessonSubList, the name LessonType
	/// refers to their int field rather than to this class.
	/// </summary>
	public class LessonType
	{
		public int ID;
		public int Category;
		public int SortNum;
		public int Week;
		public virtual string Name
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "Name", ID.ToString());
			}
		}
	}

	/// <summary>
	/// Row type for dtLevelupPack with Name localized by ID.
	/// </summary>
	public class LevelupPack
	{
		public int ID;
		public int PackageShopID;
		public int User_Lv;
		public string RWD_Type;
		public string RWD_Value;
		public string GoodsThumb;
		public virtual string Name
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "Name", ID.ToString());
			}
		}
	}

	/// <summary>
	/// Row type for dtMate. Its onService column starts in lower case, unlike the OnService columns
	/// of other rows, so code reading it must use this exact spelling.
	/// </summary>
	public class Mate
	{
		public int ID;
		public int ServantID;
		public int onService;
		public virtual string Desc
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "Desc", ID.ToString());
			}
		}
	}

	/// <summary>
	/// Row type for dtMateActiveConList with int columns only.
	/// </summary>
	public class MateActiveConList
	{
		public int ID;
		public int ConId;
		public int ActiveCheck;
		public int ActiveChecktype;
		public int ActiveCheckValue_Min;
		public int ActiveCheckValue_Max;
		public int InterverMinute;
		public int MateReactionID;
	}

	/// <summary>
	/// Row type for dtMateCon. CertainActiveConId is an int while RandomActiveConId is a string,
	/// and nothing in this class parses it.
	/// </summary>
	public class MateCon
	{
		public int UserActionType;
		public int ActiveType;
		public int CertainActiveConId;
		public string RandomActiveConId;
	}

	/// <summary>
	/// Row type for dtMateDialogue. It has int link-type and link-value pairs numbered 1 to 3, a
	/// localized Text, and three localized link titles.
	/// </summary>
	public class MateDialogue
	{
		public int ID;
		public int OnDistractor;
		public int DialogueType;
		public int AnimType_S;
		public int AnimType_M;
		public int EmoticonType;
		public int NextID;
		public int Link1_Type;
		public int Link1_Value;
		public int Link2_Type;
		public int Link2_Value;
		public int Link3_Type;
		public int Link3_Value;
		public virtual string Text
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "Text", ID.ToString());
			}
		}
		public virtual string Link1_Title
		{
			get
			{
				// The key segment is Link1.Title, so ID 4 gives MateDialogue.Link1.Title.4. Link2
				// and Link3 follow the same form.
				return Datatable.Inst.GetML(GetType(), "Link1.Title", ID.ToString());
			}
		}
		public virtual string Link2_Title
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "Link2.Title", ID.ToString());
			}
		}
		public virtual string Link3_Title
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "Link3.Title", ID.ToString());
			}
		}
	}

	/// <summary>
	/// Row type for dtMateDialogueList, with its own localized Text keyed by its own ID rather than
	/// by MateDialogueID.
	/// </summary>
	public class MateDialogueList
	{
		public int ID;
		public int MateDialogueID;
		public int MateID;
		public virtual string Text
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "Text", ID.ToString());
			}
		}
	}

	/// <summary>
	/// Row type without an ID field. Its MissionTitle is keyed by Clear_Type instead.
	/// </summary>
	public class MateQuest
	{
		public int Clear_Type;
		public int QuestType;
		public int SubType;
		public int Link_Type;
		public int QuestDialogueID;
		public int CompleteDialogueID;
		public int ClearValue0_Min;
		public int ClearValue0_Max;
		public int ClearValue1_Min;
		public int ClearValue1_Max;
		public int ClearValue1_ExtraCheckType;
		public virtual string MissionTitle
		{
			get
			{
				// Rows with the same Clear_Type therefore share one title. Clear_Type 3 gives
				// MateQuest.MissionTitle.3 for each of them.
				return Datatable.Inst.GetML(GetType(), "MissionTitle", Clear_Type.ToString());
			}
		}
	}

	/// <summary>
	/// Single-column row for dtMateQuestItem.
	/// </summary>
	public class MateQuestItem
	{
		public int QuestItemID;
	}

	/// <summary>
	/// Row type for dtMateReaction. The three ReactionId_ columns are strings, and nothing in this
	/// class splits or parses them.
	/// </summary>
	public class MateReaction
	{
		public int ReactionID;
		public int CertainReactionType;
		public int ActiveReaction_Type;
		public int DialogueRewardType;
		public string ReactionId_Dialogue;
		public string ReactionId_Quest;
		public string ReactionId_Reward;
	}

	/// <summary>
	/// Row type for dtMateReward. It has a double Value, price columns and a localized Name and
	/// Desc keyed by ID.
	/// </summary>
	public class MateReward
	{
		public int ID;
		public int Type;
		public int Effect_ID;
		public double Value;
		public int BuffTime_Hour;
		public string Item_Rwd_Type;
		public string Item_Rwd_Value;
		public int Item_Rwd_Qt;
		public string ThumnailPath;
		public int Price_Random;
		public int Price_Certain;
		public int Price_Crystal;
		public int DialogueID;
		public virtual string Name
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "Name", ID.ToString());
			}
		}
		public virtual string Desc
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "Desc", ID.ToString());
			}
		}
	}

	/// <summary>
	/// Setting row held in dtMateSetting under string keys, with its Value left as a string.
	/// </summary>
	public class MateSetting
	{
		public string Key;
		public string Type;
		public string Value;
	}

	/// <summary>
	/// Row type for dtMileage with two localized texts, EventName and PointName, keyed by ID.
	/// </summary>
	public class Mileage
	{
		public int ID;
		public string ThumbImage;
		public virtual string EventName
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "EventName", ID.ToString());
			}
		}
		public virtual string PointName
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "PointName", ID.ToString());
			}
		}
	}

	/// <summary>
	/// Row type for dtMileageRwd. Its RwdID is a string, and RwdName is localized by ID.
	/// </summary>
	public class MileageRwd
	{
		public int ID;
		public int AccPoint;
		public string RwdType;
		public string RwdID;
		public int FrameAttr;
		public string ThumbImage;
		public virtual string RwdName
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "RwdName", ID.ToString());
			}
		}
	}

	/// <summary>
	/// Row type for dtMissionBoard. It holds eight int MissionData_ columns, three string reward
	/// type and value pairs, and an int BoardComment, with no localized text.
	/// </summary>
	public class MissionBoard
	{
		public int ID;
		public int Board_Type;
		public int ActiveCond_Type;
		public string ActiveCond_Value;
		public int NextBoard;
		public int MissionData_0;
		public int MissionData_1;
		public int MissionData_2;
		public int MissionData_3;
		public int MissionData_4;
		public int MissionData_5;
		public int MissionData_6;
		public int MissionData_7;
		public string CompleteRWD_Type_0;
		public string CompleteRWD_Value_0;
		public string CompleteRWD_Type_1;
		public string CompleteRWD_Value_1;
		public string CompleteRWD_Type_2;
		public string CompleteRWD_Value_2;
		public string RWD_ThumbImage;
		public int BoardComment;
	}

	/// <summary>
	/// Row type for dtMissionData with MissionTitle localized by ID.
	/// </summary>
	public class MissionData
	{
		public int ID;
		public int MissionGroup;
		public int Clear_Type;
		public int Clear_Value_0;
		public int Clear_Value_1;
		public int Link_Type;
		public string ClearRwd_Type;
		public string ClearRwd_Value;
		public string ThumbImage;
		public virtual string MissionTitle
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "MissionTitle", ID.ToString());
			}
		}
	}

	/// <summary>
	/// Row type for dtMonthlyPay. It holds five numbered Type and Value string pairs and four
	/// localized item names.
	/// </summary>
	public class MonthlyPay
	{
		public int ID;
		public int DailyCount;
		public string Type_0;
		public string Value_0;
		public string Type_1;
		public string Value_1;
		public string Type_2;
		public string Value_2;
		public string Type_3;
		public string Value_3;
		public string Type_4;
		public string Value_4;
		public string GoodsImage;
		public virtual string FirstPurchaseItemName
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "FirstPurchaseItemName", ID.ToString());
			}
		}
		public virtual string FirstDayItemName_0
		{
			get
			{
				// The segment is FirstDayItemName.0, so ID 2 gives
				// MonthlyPay.FirstDayItemName.0.2.
				return Datatable.Inst.GetML(GetType(), "FirstDayItemName.0", ID.ToString());
			}
		}
		public virtual string FirstDayItemName_1
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "FirstDayItemName.1", ID.ToString());
			}
		}
		public virtual string EverydayItemName
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "EverydayItemName", ID.ToString());
			}
		}
	}

	/// <summary>
	/// Row type for dtPackageDetailInfo that links to a package through PackageShop_ID.
	/// </summary>
	public class PackageDetailInfo
	{
		public int ID;
		public int PackageShop_ID;
		public string Item_Type;
		public string Item_Value;
		public int Item_Qt;
		public virtual string Item_Name
		{
			get
			{
				// The property is Item_Name but the key segment is Item.Name, so ID 3 gives
				// PackageDetailInfo.Item.Name.3.
				return Datatable.Inst.GetML(GetType(), "Item.Name", ID.ToString());
			}
		}
	}

	/// <summary>
	/// Row type for dtPackageShop. Its date columns stay strings, and four texts, including
	/// BannerImagePath, are localized by ID.
	/// </summary>
	public class PackageShop
	{
		public int ID;
		public int Level;
		public int Type;
		public int SortNum;
		public int IAPID;
		public int Repeat;
		public int BlockCondition;
		public string GoodsThumb;
		public int Recommend;
		public int OnService;
		public int IsEvent;
		public string Date_Start;
		public string Date_End;
		public virtual string Name
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "Name", ID.ToString());
			}
		}
		public virtual string BannerImagePath
		{
			get
			{
				// The banner path comes from localized text, so each language can supply its own
				// path under PackageShop.BannerImagePath.<ID>.
				return Datatable.Inst.GetML(GetType(), "BannerImagePath", ID.ToString());
			}
		}
		public virtual string Desc_0
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "Desc.0", ID.ToString());
			}
		}
		public virtual string Desc_1
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "Desc.1", ID.ToString());
			}
		}
	}

	/// <summary>
	/// Row type for dtPlayerEXP with int LV, EXP and ReqEXP columns.
	/// </summary>
	public class PlayerEXP
	{
		public int LV;
		public int EXP;
		public int ReqEXP;
	}

	/// <summary>
	/// Row type for dtPvPEnemyBotPlayer. Its six slot columns are long rather than int.
	/// </summary>
	public class PvPEnemyBotPlayer
	{
		public int ID;
		public int ServantID;
		public long EnemyServantType_Slot1;
		public long EnemyServantType_Slot2;
		public long EnemyServantType_Slot3;
		public long EnemyServantType_Slot4;
		public long EnemyServantType_Slot5;
		public long EnemyServantType_Slot6;
		public int PvPScore;
		public int OnService;
	}

	/// <summary>
	/// Row type for dtPvPEnemyServant. Type is a long, the same width as the bot slot columns.
	/// </summary>
	public class PvPEnemyServant
	{
		public int ID;
		public long Type;
		public int PvPServantID;
		public int LV;
		public int ClassID;
		public int ClassLV;
		public int SpecialSkillLV;
	}

	/// <summary>
	/// Row type for dtPvPPack. It holds int min and max pairs, filter strings with sort, ID and
	/// quantity columns, and Name and Desc localized by ID.
	/// </summary>
	public class PvPPack
	{
		public int ID;
		public int ClubPointMin;
		public int ClubPointMax;
		public int DarkCrystalMin;
		public int DarkCrystalMax;
		public int DarkEtherMin;
		public int DarkEtherMax;
		public int GoldMin;
		public int GoldMax;
		public string PackFilterServant;
		public int ServantSort;
		public int ServantID;
		public int ServantQty;
		public string PackFilterItem;
		public int ItemSort;
		public int ItemID;
		public int ItemQty;
		public string PackFilterClass;
		public int ClassSort;
		public int ClassID;
		public int ClassQty;
		public string PackImage;
		public string FeedPackImage;
		public virtual string Name
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "Name", ID.ToString());
			}
		}
		public virtual string Desc
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "Desc", ID.ToString());
			}
		}
	}

	/// <summary>
	/// Row type for dtPvPPackShop. PriceType is a string, and the event dates are kept as raw
	/// strings.
	/// </summary>
	public class PvPPackShop
	{
		public int ID;
		public int Type;
		public int SortNum;
		public int PackID;
		public int PackQty;
		public string PriceType;
		public int PriceValue;
		public int ServantID;
		public int IsEvent;
		public string EventStart;
		public string EventEnd;
	}

	/// <summary>
	/// Row type for dtPvPPackSummon with a string Filter and RewardType and an int RewardID.
	/// </summary>
	public class PvPPackSummon
	{
		public int ID;
		public int PackType;
		public string Filter;
		public string RewardType;
		public int RewardID;
	}

	/// <summary>
	/// Row type for dtPvPRankRwd. PackID is a string rather than an int, and RankGroup is localized
	/// by ID.
	/// </summary>
	public class PvPRankRwd
	{
		public int ID;
		public int RankRangeHigh;
		public int RankRangeLow;
		public string PackID;
		public virtual string RankGroup
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "RankGroup", ID.ToString());
			}
		}
	}

	/// <summary>
	/// Row type for dtPvPServantClass that references stat and skill rows by int ID. Its Name is
	/// localized.
	/// </summary>
	public class PvPServantClass
	{
		public int ID;
		public int Group;
		public int Rarity;
		public int IV;
		public int ClassStatBaseID;
		public int ClassStatUpID;
		public int BasicSkillID;
		public int SpecialSkillID;
		public string BigSizeImage;
		public string SmallSizeImage;
		public string EmblemBigSizeImage;
		public string EmblemSmallSizeImage;
		public virtual string Name
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "Name", ID.ToString());
			}
		}
	}

	/// <summary>
	/// Row type for dtPvPServantClassEnchantLV with a double SuccessProb column.
	/// </summary>
	public class PvPServantClassEnchantLV
	{
		public int ID;
		public int Rarity;
		public int LV;
		public int PriceGold;
		public double SuccessProb;
		public int MileageMax;
	}

	/// <summary>
	/// Row type for dtPvPServantClassLV with int columns only.
	/// </summary>
	public class PvPServantClassLV
	{
		public int ID;
		public int Rarity;
		public int LV;
		public int ReqClassEnchantLV;
		public int PriceDarkEther;
		public int TotalDarkEther;
	}

	/// <summary>
	/// Row type identified by ServantID, held in dtPvPServantInfo under int keys.
	/// </summary>
	public class PvPServantInfo
	{
		public int ServantID;
		public int Type;
		public int CharStatBaseID;
		public int CharStatUpID;
		public string BattleImage;
		public string CardImage;
		public string ThumbImage;
	}

	/// <summary>
	/// Row type for dtPvPServantLV with int columns only.
	/// </summary>
	public class PvPServantLV
	{
		public int LV;
		public int ReqCardCount;
		public int PriceDarkEther;
	}

	/// <summary>
	/// Single-column row holding only a ServantID.
	/// </summary>
	public class PvPServantService
	{
		public int ServantID;
	}

	/// <summary>
	/// Row type for dtPvPServantSkill. It has int, string and double columns and a localized Name
	/// and Desc keyed by ID.
	/// </summary>
	public class PvPServantSkill
	{
		public int ID;
		public int TypeID;
		public int Level;
		public int ReqClassLV;
		public int NextLevelID;
		public int NextLevelUpGoldCost;
		public int SkillType;
		public int EffectType;
		public int FirstTargetingTypeID;
		public int SecondTargetingTypeID;
		public int AttackType;
		public int DirectionType;
		public string AttackVFX;
		public string BulletVFX;
		public string HitVFX;
		public string AttackSound;
		public string BulletSound;
		public string HitSound;
		public string MissSound;
		public int RequiredSP;
		public double Skill_C_Hit_Rate;
		public int Ph_Skill_Atk;
		public double Ph_Atk_Coeff;
		public int Mg_Skill_Atk;
		public double Mg_Atk_Coeff;
		public double Ph_Pen;
		public double Mg_Pen;
		public virtual string Name
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "Name", ID.ToString());
			}
		}
		public virtual string Desc
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "Desc", ID.ToString());
			}
		}
	}

	/// <summary>
	/// Row type for dtPvPServantSkillTargetingType with Desc localized by ID.
	/// </summary>
	public class PvPServantSkillTargetingType
	{
		public int ID;
		public int Type;
		public virtual string Desc
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "Desc", ID.ToString());
			}
		}
	}

	/// <summary>
	/// Row type for dtPvPServantStat. Most stats are ints, while Hit_Rate and Dg_Rate are doubles.
	/// </summary>
	public class PvPServantStat
	{
		public int ID;
		public int Atk_Spd;
		public int Luk;
		public int HP;
		public int Ph_Atk;
		public int Ph_Def;
		public int Mg_Atk;
		public int Mg_Def;
		public double Hit_Rate;
		public double Dg_Rate;
	}

	/// <summary>
	/// Setting row held in dtPvPSetting under string keys, with its Value left as a string.
	/// </summary>
	public class PvPSetting
	{
		public string Key;
		public string Type;
		public string Value;
	}

	/// <summary>
	/// Row type for dtPvPWinRwd. Like PvPRankRwd, its PackID is a string.
	/// </summary>
	public class PvPWinRwd
	{
		public int ID;
		public int EnemyType;
		public string PackID;
	}

	/// <summary>
	/// Row type for dtRaid with three ordinal reward pairs, all strings.
	/// </summary>
	public class Raid
	{
		public int ID;
		public int RaidLV;
		public string RWD_1st_Type;
		public string RWD_1st_Value;
		public string RWD_2nd_Type;
		public string RWD_2nd_Value;
		public string RWD_3rd_Type;
		public string RWD_3rd_Value;
	}

	/// <summary>
	/// Row type for dtRaidList. EnemyID is a string, matching the string ID of Enemy rows, and the
	/// dates stay strings.
	/// </summary>
	public class RaidList
	{
		public int ID;
		public int SummonItemRandom;
		public int SummonItemSpecial;
		public string EnemyID;
		public int BuffSidian_0_ID;
		public int BuffSidian_1_ID;
		public int BuffSidian_2_ID;
		public string Date_Start;
		public string Date_End;
	}

	/// <summary>
	/// Row type identified by RecipeID rather than ID. It holds three numbered material ID and
	/// count pairs.
	/// </summary>
	public class Recipe
	{
		public int RecipeID;
		public int SortNum;
		public int LessonGrade;
		public int IsHot;
		public string Date_Start;
		public string Date_End;
		public int Item_ID;
		public int Item_Count;
		public int Material_0_ID;
		public int Material_1_ID;
		public int Material_2_ID;
		public int Material_0_Count;
		public int Material_1_Count;
		public int Material_2_Count;
		public int RequiredGold;
		public int CraftEffect;
		public int InstantCraft;
		public int MakePopupType;
		public virtual string Name
		{
			get
			{
				// Keyed by RecipeID, so recipe 15 gives Recipe.Name.15, and Desc uses the same id.
				return Datatable.Inst.GetML(GetType(), "Name", RecipeID.ToString());
			}
		}
		public virtual string Desc
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "Desc", RecipeID.ToString());
			}
		}
	}

	/// <summary>
	/// Row type identified by its string Type, matching dtRewardType's string keys.
	/// </summary>
	public class RewardType
	{
		public string Type;
		public string ThumbImage;
	}

	/// <summary>
	/// Row type for dtServantArousal with int link columns and image-path strings.
	/// </summary>
	public class ServantArousal
	{
		public int ID;
		public int Type;
		public int TypeID;
		public int VariationID;
		public int ArousalID;
		public int IDX;
		public string BattleImage;
		public string CardImage;
		public string ThumbImage;
	}

	/// <summary>
	/// Row type for dtServantChange. The lowercase desc is a plain column, separate from the
	/// localized RwdDesc.
	/// </summary>
	public class ServantChange
	{
		public int ID;
		public string desc;
		public int SortNum;
		public string Price_Type;
		public int Price_Value;
		public int Material_Type;
		public int Material_Value;
		public int MaterialItem_Id;
		public int MaterialItem_Value;
		public string RWD_Type;
		public string RWD_Value;
		public int Condition_LevelMax;
		public int Condition_fusionMax;
		public int OnService;
		public string Date_Start;
		public string Date_End;
		public int FilterType;
		public int IsHot;
		public virtual string RwdDesc
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "RwdDesc", ID.ToString());
			}
		}
	}

	/// <summary>
	/// Row type for dtServantEXP with the same three columns as PlayerEXP but kept in its own
	/// table.
	/// </summary>
	public class ServantEXP
	{
		public int LV;
		public int EXP;
		public int ReqEXP;
	}

	/// <summary>
	/// ServantLV rows go into the dtServantLV List, so any lookup by Rarity scans that list.
	/// </summary>
	public class ServantLV
	{
		public int Rarity;
		public int ReqCard;
		public int LevelMax;
	}

	/// <summary>
	/// Row type for dtServantShop. Its Name is a plain string column rather than a localized
	/// property, while ProductDesc and DetailDesc go through GetML.
	/// </summary>
	public class ServantShop
	{
		public int ID;
		public string Name;
		public int Mark;
		public int SortNum;
		public string Price_Type;
		public int Price_Value;
		public int Group;
		public int IsInfo;
		public int IsEvent;
		public int IsBeginner;
		public int IsFree;
		public double FreeCooldownHour;
		public int IsTransform;
		public int MaterialRarity;
		public int Repeat;
		public int GatchaMileage;
		public string RWD_Type;
		public string RWD_ID;
		public string FreeRWD_Type;
		public string FreeRWD_ID;
		public string BackImage;
		public int ServantThumb_Left;
		public int ServantThumb_Right;
		public string MiddleImage;
		public string FreeMiddleImage;
		public virtual string ProductDesc
		{
			get
			{
				// ID 20 gives ServantShop.ProductDesc.20, and DetailDesc uses the same ID.
				return Datatable.Inst.GetML(GetType(), "ProductDesc", ID.ToString());
			}
		}
		public virtual string DetailDesc
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "DetailDesc", ID.ToString());
			}
		}
	}

	/// <summary>
	/// Row type identified by Group, held in dtServantShop1stPrice under int keys.
	/// </summary>
	public class ServantShop1stPrice
	{
		public int Group;
		public string Price_Type;
		public int Price_Value;
		public string BackImage;
		public string MiddleImage;
	}

	/// <summary>
	/// Row type for dtServantShopRwdInfo that links a shop row to a servant type by int IDs.
	/// </summary>
	public class ServantShopRwdInfo
	{
		public int ID;
		public int ServantShop_ID;
		public int ServantType_ID;
	}

	/// <summary>
	/// Row type for dtServantSkill. It holds five double effect columns numbered by level 1 to 5,
	/// plus three localized texts.
	/// </summary>
	public class ServantSkill
	{
		public int ID;
		public int ScriptParamWt;
		public int Effect_Type;
		public double Effect_LV_1;
		public double Effect_LV_2;
		public double Effect_LV_3;
		public double Effect_LV_4;
		public double Effect_LV_5;
		public virtual string Name
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "Name", ID.ToString());
			}
		}
		public virtual string Script
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "Script", ID.ToString());
			}
		}
		public virtual string CastScript
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "CastScript", ID.ToString());
			}
		}
	}

	/// <summary>
	/// Row type for dtServantType with numeric card columns and five localized texts keyed by ID.
	/// </summary>
	public class ServantType
	{
		public int ID;
		public int Type;
		public int TypeID;
		public int AlbumNum;
		public int IDX;
		public int Card_Rarity;
		public int BaseServantExp;
		public int Card_HP_Min;
		public int Card_ATK_Min;
		public int Card_HP_Max;
		public int Card_ATK_Max;
		public int Skill;
		public int Attribute;
		public int SellPrice;
		public string SellRewardItem;
		public int BaseTSEnergy;
		public virtual string Name
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "Name", ID.ToString());
			}
		}
		public virtual string Desc
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "Desc", ID.ToString());
			}
		}
		public virtual string Illustrator
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "Illustrator", ID.ToString());
			}
		}
		/// <summary>
		/// Inside ServantType the name ServantVoice refers to this string property rather than to
		/// the ServantVoice row class. ID 9 gives ServantType.ServantVoice.9.
		/// </summary>
		public virtual string ServantVoice
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "ServantVoice", ID.ToString());
			}
		}
		public virtual string StoryVoice
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "StoryVoice", ID.ToString());
			}
		}
	}

	/// <summary>
	/// Row type for dtServantVoice. It has a SoundName and VoiceLanguageType as plain strings, and
	/// Caption localized by ID.
	/// </summary>
	public class ServantVoice
	{
		public int ID;
		public int ServantID;
		public int SituationType;
		public string SoundName;
		public string VoiceLanguageType;
		public virtual string Caption
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "Caption", ID.ToString());
			}
		}
	}

	/// <summary>
	/// Row type identified by its string Message, matching dtServerErrorText's string keys. It
	/// points to a UI text through the int UITextID.
	/// </summary>
	public class ServerErrorText
	{
		public string Message;
		public int UITextID;
	}

	/// <summary>
	/// Row type for dtSkillEffect, identified by Effect_Type.
	/// </summary>
	public class SkillEffect
	{
		public int Effect_Type;
		public int DispType;
	}

	/// <summary>
	/// SkillUpCost rows go into the dtSkillUpCost List and are found by scanning it.
	/// </summary>
	public class SkillUpCost
	{
		public int Attribute;
		public int SkillID;
		public int SkillGrade;
		public int Cost_Item;
		public int Cost_Gold;
	}

	/// <summary>
	/// Row type for dtSmartPush with three numbered feed reward pairs and four localized texts.
	/// </summary>
	public class SmartPush
	{
		public int ID;
		public int CheckType;
		public int CheckValue;
		public string FeedRWD_0_Type;
		public string FeedRWD_0_ID;
		public string FeedRWD_1_Type;
		public string FeedRWD_1_ID;
		public string FeedRWD_2_Type;
		public string FeedRWD_2_ID;
		public string FeedSenderThumb;
		public virtual string PushText_0
		{
			get
			{
				// The segment is PushText.0, so ID 6 gives SmartPush.PushText.0.6.
				return Datatable.Inst.GetML(GetType(), "PushText.0", ID.ToString());
			}
		}
		public virtual string PushText_1
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "PushText.1", ID.ToString());
			}
		}
		public virtual string FeedSenderName
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "FeedSenderName", ID.ToString());
			}
		}
		public virtual string FeedText
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "FeedText", ID.ToString());
			}
		}
	}

	/// <summary>
	/// Row type for dtSpot. Inside Spot the name Boss refers to this string column rather than to
	/// the Boss row class.
	/// </summary>
	public class Spot
	{
		public int ID;
		public int NextID;
		public int TypeID;
		public int ZoneID;
		public int Time_Hour;
		public int Time_Min;
		public int Time_Sec;
		public string Boss;
		public int ClearDialog;
		public int Item;
		public string OneTime_RWD;
		public string BattleAreaImage;
		public string ThumbImage;
		public string RWD_Info;
		public virtual string Name
		{
			get
			{
				// ID 11 gives Spot.Name.11.
				return Datatable.Inst.GetML(GetType(), "Name", ID.ToString());
			}
		}
	}

	/// <summary>
	/// Row type for dtStoryText. Servant, Background, Voice and similar columns are strings, and
	/// only Text is localized.
	/// </summary>
	public class StoryText
	{
		public int ID;
		public int Chapter;
		public string Servant;
		public string Background;
		public string Condition;
		public int TextType;
		public string Voice;
		public string Animation;
		public string Action;
		public virtual string Text
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "Text", ID.ToString());
			}
		}
	}

	/// <summary>
	/// Row type for dtSubStory with double banner geometry columns and a localized Title.
	/// </summary>
	public class SubStory
	{
		public int ID;
		public int Sort;
		public int ServantID_0;
		public int ServantID_1;
		public int ServantID_2;
		public int ServantID_3;
		public int ServantID_4;
		public int StoryTextID;
		public string BannerPath;
		public double Banner_X;
		public double Banner_Y;
		public double Banner_Width;
		public double Banner_Height;
		public int IsNew;
		public int OnService;
		public virtual string Title
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "Title", ID.ToString());
			}
		}
	}

	/// <summary>
	/// TextFiltering rows go into the dtTextFiltering List, each holding one string.
	/// </summary>
	public class TextFiltering
	{
		public string Text;
	}

	/// <summary>
	/// Row type for dtTutorial whose Script text is localized by ID.
	/// </summary>
	public class Tutorial
	{
		public int ID;
		public int DialogBoxType;
		public int ServantArousalID;
		public string SceneName;
		public string EnterAction;
		public string ExitAction;
		public virtual string Script
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "Script", ID.ToString());
			}
		}
	}

	/// <summary>
	/// Row type for dtTutorialReward with string reward columns.
	/// </summary>
	public class TutorialReward
	{
		public int ID;
		public string RWD_Type;
		public string RWD_ID;
	}

	/// <summary>
	/// Row type for dtUIImage holding an int ID and a Nodename string.
	/// </summary>
	public class UIImage
	{
		public int ID;
		public string Nodename;
	}

	/// <summary>
	/// Row type for dtUIText. Its only column besides ID is the localized Text.
	/// </summary>
	public class UIText
	{
		public int ID;
		public virtual string Text
		{
			get
			{
				// ID 500 gives UIText.Text.500.
				return Datatable.Inst.GetML(GetType(), "Text", ID.ToString());
			}
		}
	}

	/// <summary>
	/// Row type for dtVeronicaTeatime with two int columns.
	/// </summary>
	public class VeronicaTeatime
	{
		public int ID;
		public int Group;
	}

	/// <summary>
	/// Row type for dtVeronicaTeatimeReward with a Day column and string reward columns.
	/// </summary>
	public class VeronicaTeatimeReward
	{
		public int ID;
		public int Group;
		public int Day;
		public string RWD_Type;
		public string RWD_ID;
		public string RWD_ThumbImage;
	}

	/// <summary>
	/// Row type for dtZone. It links to an area by AreaID and to a start spot by StartSpotID, and
	/// its Name is localized.
	/// </summary>
	public class Zone
	{
		public int ID;
		public int AreaID;
		public int IsEvent;
		public int IconPos_X;
		public int IconPos_Y;
		public int StartSpotID;
		public virtual string Name
		{
			get
			{
				return Datatable.Inst.GetML(GetType(), "Name", ID.ToString());
			}
		}
	}

	/// <summary>
	/// Localized text keyed by the full dotted key. It is null until LoadML runs, and LoadML fills
	/// it in place rather than replacing it.
	/// </summary>
	public Dictionary<string, string> dtML;

	// List
	public List<Boss> dtBoss;
	/// <summary>
	/// These List tables keep rows without keys and are null until their Load method assigns a new
	/// list.
	/// </summary>
	public List<DailyReward> dtDailyReward;
	public List<LessonContents> dtLessonContents;
	public List<ServantLV> dtServantLV;
	public List<SkillUpCost> dtSkillUpCost;
	public List<TextFiltering> dtTextFiltering;

	// Dictionary
	public Dictionary<int, Area> dtArea = new Dictionary<int, Area>();
	/// <summary>
	/// These dictionaries exist from construction, so reading one before its Load method runs finds
	/// no rows instead of failing on null.
	/// </summary>
	public Dictionary<int, AtrRelation> dtAtrRelation = new Dictionary<int, AtrRelation>();
	public Dictionary<int, Attribute> dtAttribute = new Dictionary<int, Attribute>();
	public Dictionary<int, CI> dtCI = new Dictionary<int, CI>();
	public Dictionary<int, ClubCircleRwdList> dtClubCircleRwdList = new Dictionary<int, ClubCircleRwdList>();
	public Dictionary<int, ClubEmblem> dtClubEmblem = new Dictionary<int, ClubEmblem>();
	public Dictionary<int, ClubHelpText> dtClubHelpText = new Dictionary<int, ClubHelpText>();
	/// <summary>
	/// One of the string-keyed tables, alongside the setting tables, Country, Enemy, RewardType and
	/// ServerErrorText.
	/// </summary>
	public Dictionary<string, ClubLogText> dtClubLogText = new Dictionary<string, ClubLogText>();
	public Dictionary<int, ClubRank> dtClubRank = new Dictionary<int, ClubRank>();
	public Dictionary<int, ClubRankLeague> dtClubRankLeague = new Dictionary<int, ClubRankLeague>();
	public Dictionary<int, ClubRankRwd> dtClubRankRwd = new Dictionary<int, ClubRankRwd>();
	public Dictionary<string, ClubSetting> dtClubSetting = new Dictionary<string, ClubSetting>();
	public Dictionary<int, CollectMission> dtCollectMission = new Dictionary<int, CollectMission>();
	public Dictionary<string, Country> dtCountry = new Dictionary<string, Country>();
	public Dictionary<int, CrystalCharge> dtCrystalCharge = new Dictionary<int, CrystalCharge>();
	public Dictionary<int, CrystalIncentive> dtCrystalIncentive = new Dictionary<int, CrystalIncentive>();
	public Dictionary<int, Election> dtElection = new Dictionary<int, Election>();
	public Dictionary<int, ElectionCandidate> dtElectionCandidate = new Dictionary<int, ElectionCandidate>();
	public Dictionary<int, ElectionPopup> dtElectionPopup = new Dictionary<int, ElectionPopup>();
	public Dictionary<string, Enemy> dtEnemy = new Dictionary<string, Enemy>();
	public Dictionary<int, EtherSummonRwdList> dtEtherSummonRwdList = new Dictionary<int, EtherSummonRwdList>();
	public Dictionary<int, EventBanner> dtEventBanner = new Dictionary<int, EventBanner>();
	public Dictionary<int, EventPackage> dtEventPackage = new Dictionary<int, EventPackage>();
	public Dictionary<int, FondForest> dtFondForest = new Dictionary<int, FondForest>();
	public Dictionary<int, FondForestMiniGame> dtFondForestMiniGame = new Dictionary<int, FondForestMiniGame>();
	public Dictionary<int, FondForestPrice> dtFondForestPrice = new Dictionary<int, FondForestPrice>();
	public Dictionary<int, FondReward> dtFondReward = new Dictionary<int, FondReward>();
	public Dictionary<string, GameSetting> dtGameSetting = new Dictionary<string, GameSetting>();
	public Dictionary<int, GoldShop> dtGoldShop = new Dictionary<int, GoldShop>();
	public Dictionary<int, HomePopup> dtHomePopup = new Dictionary<int, HomePopup>();
	public Dictionary<int, Item> dtItem = new Dictionary<int, Item>();
	public Dictionary<int, ItemShop> dtItemShop = new Dictionary<int, ItemShop>();
	public Dictionary<int, ItemShopPopup> dtItemShopPopup = new Dictionary<int, ItemShopPopup>();
	public Dictionary<int, JJRouletteReward> dtJJRouletteReward = new Dictionary<int, JJRouletteReward>();
	public Dictionary<int, Language> dtLanguage = new Dictionary<int, Language>();
	public Dictionary<int, LessonSubList> dtLessonSubList = new Dictionary<int, LessonSubList>();
	public Dictionary<int, LessonType> dtLessonType = new Dictionary<int, LessonType>();
	public Dictionary<int, LevelupPack> dtLevelupPack = new Dictionary<int, LevelupPack>();
	public Dictionary<int, Mate> dtMate = new Dictionary<int, Mate>();
	public Dictionary<int, MateActiveConList> dtMateActiveConList = new Dictionary<int, MateActiveConList>();
	public Dictionary<int, MateCon> dtMateCon = new Dictionary<int, MateCon>();
	public Dictionary<int, MateDialogue> dtMateDialogue = new Dictionary<int, MateDialogue>();
	public Dictionary<int, MateDialogueList> dtMateDialogueList = new Dictionary<int, MateDialogueList>();
	public Dictionary<int, MateQuest> dtMateQuest = new Dictionary<int, MateQuest>();
	public Dictionary<int, MateQuestItem> dtMateQuestItem = new Dictionary<int, MateQuestItem>();
	public Dictionary<int, MateReaction> dtMateReaction = new Dictionary<int, MateReaction>();
	public Dictionary<int, MateReward> dtMateReward = new Dictionary<int, MateReward>();
	public Dictionary<string, MateSetting> dtMateSetting = new Dictionary<string, MateSetting>();
	public Dictionary<int, Mileage> dtMileage = new Dictionary<int, Mileage>();
	public Dictionary<int, MileageRwd> dtMileageRwd = new Dictionary<int, MileageRwd>();
	public Dictionary<int, MissionBoard> dtMissionBoard = new Dictionary<int, MissionBoard>();
	public Dictionary<int, MissionData> dtMissionData = new Dictionary<int, MissionData>();
	public Dictionary<int, MonthlyPay> dtMonthlyPay = new Dictionary<int, MonthlyPay>();
	public Dictionary<int, PackageDetailInfo> dtPackageDetailInfo = new Dictionary<int, PackageDetailInfo>();
	public Dictionary<int, PackageShop> dtPackageShop = new Dictionary<int, PackageShop>();
	public Dictionary<int, PlayerEXP> dtPlayerEXP = new Dictionary<int, PlayerEXP>();
	public Dictionary<int, PvPEnemyBotPlayer> dtPvPEnemyBotPlayer = new Dictionary<int, PvPEnemyBotPlayer>();
	public Dictionary<int, PvPEnemyServant> dtPvPEnemyServant = new Dictionary<int, PvPEnemyServant>();
	public Dictionary<int, PvPPack> dtPvPPack = new Dictionary<int, PvPPack>();
	public Dictionary<int, PvPPackShop> dtPvPPackShop = new Dictionary<int, PvPPackShop>();
	public Dictionary<int, PvPPackSummon> dtPvPPackSummon = new Dictionary<int, PvPPackSummon>();
	public Dictionary<int, PvPRankRwd> dtPvPRankRwd = new Dictionary<int, PvPRankRwd>();
	public Dictionary<int, PvPServantClass> dtPvPServantClass = new Dictionary<int, PvPServantClass>();
	public Dictionary<int, PvPServantClassEnchantLV> dtPvPServantClassEnchantLV = new Dictionary<int, PvPServantClassEnchantLV>();
	public Dictionary<int, PvPServantClassLV> dtPvPServantClassLV = new Dictionary<int, PvPServantClassLV>();
	public Dictionary<int, PvPServantInfo> dtPvPServantInfo = new Dictionary<int, PvPServantInfo>();
	public Dictionary<int, PvPServantLV> dtPvPServantLV = new Dictionary<int, PvPServantLV>();
	public Dictionary<int, PvPServantService> dtPvPServantService = new Dictionary<int, PvPServantService>();
	public Dictionary<int, PvPServantSkill> dtPvPServantSkill = new Dictionary<int, PvPServantSkill>();
	public Dictionary<int, PvPServantSkillTargetingType> dtPvPServantSkillTargetingType = new Dictionary<int, PvPServantSkillTargetingType>();
	public Dictionary<int, PvPServantStat> dtPvPServantStat = new Dictionary<int, PvPServantStat>();
	public Dictionary<string, PvPSetting> dtPvPSetting = new Dictionary<string, PvPSetting>();
	public Dictionary<int, PvPWinRwd> dtPvPWinRwd = new Dictionary<int, PvPWinRwd>();
	public Dictionary<int, Raid> dtRaid = new Dictionary<int, Raid>();
	public Dictionary<int, RaidList> dtRaidList = new Dictionary<int, RaidList>();
	public Dictionary<int, Recipe> dtRecipe = new Dictionary<int, Recipe>();
	public Dictionary<string, RewardType> dtRewardType = new Dictionary<string, RewardType>();
	public Dictionary<int, ServantArousal> dtServantArousal = new Dictionary<int, ServantArousal>();
	public Dictionary<int, ServantChange> dtServantChange = new Dictionary<int, ServantChange>();
	public Dictionary<int, ServantEXP> dtServantEXP = new Dictionary<int, ServantEXP>();
	public Dictionary<int, ServantShop> dtServantShop = new Dictionary<int, ServantShop>();
	public Dictionary<int, ServantShop1stPrice> dtServantShop1stPrice = new Dictionary<int, ServantShop1stPrice>();
	public Dictionary<int, ServantShopRwdInfo> dtServantShopRwdInfo = new Dictionary<int, ServantShopRwdInfo>();
	public Dictionary<int, ServantSkill> dtServantSkill = new Dictionary<int, ServantSkill>();
	public Dictionary<int, ServantType> dtServantType = new Dictionary<int, ServantType>();
	public Dictionary<int, ServantVoice> dtServantVoice = new Dictionary<int, ServantVoice>();
	public Dictionary<string, ServerErrorText> dtServerErrorText = new Dictionary<string, ServerErrorText>();
	public Dictionary<int, SkillEffect> dtSkillEffect = new Dictionary<int, SkillEffect>();
	public Dictionary<int, SmartPush> dtSmartPush = new Dictionary<int, SmartPush>();
	public Dictionary<int, Spot> dtSpot = new Dictionary<int, Spot>();
	public Dictionary<int, StoryText> dtStoryText = new Dictionary<int, StoryText>();
	public Dictionary<int, SubStory> dtSubStory = new Dictionary<int, SubStory>();
	public Dictionary<int, Tutorial> dtTutorial = new Dictionary<int, Tutorial>();
	public Dictionary<int, TutorialReward> dtTutorialReward = new Dictionary<int, TutorialReward>();
	public Dictionary<int, UIImage> dtUIImage = new Dictionary<int, UIImage>();
	public Dictionary<int, UIText> dtUIText = new Dictionary<int, UIText>();
	public Dictionary<int, VeronicaTeatime> dtVeronicaTeatime = new Dictionary<int, VeronicaTeatime>();
	public Dictionary<int, VeronicaTeatimeReward> dtVeronicaTeatimeReward = new Dictionary<int, VeronicaTeatimeReward>();
	public Dictionary<int, Zone> dtZone = new Dictionary<int, Zone>();

	/// <summary>
	/// Returns the stored text or string.Empty for an unknown key, using ContainsKey and then the
	/// indexer. If dtML is still null it throws NullReferenceException, and a null key makes
	/// ContainsKey throw ArgumentNullException.
	/// </summary>
	public virtual string GetML(string key)
	{
		return dtML.ContainsKey(key) ? dtML[key] : string.Empty;
	}

	/// <summary>
	/// Joins the type's simple name, the column key and the id with dots, then defers to
	/// GetML(string). For example, typeof(Item), Desc and 7 give Item.Desc.7. String concatenation
	/// turns a null key or id into an empty segment, so a null id gives Item.Desc. instead of
	/// throwing, while a null type throws at type.Name.
	/// </summary>
	public string GetML(System.Type type, string key, string id)
	{
		return GetML(type.Name + "." + key + "." + id);
	}

	/// <summary>
	/// Fills dtML from a table of rows in which each row maps ID to the key and Text to the string.
	/// The outer entry keys are not used, and only the ID column decides where the text goes.
	/// </summary>
	public void LoadML(object objs)
	{
		// dtML is created only on the first call and never cleared, so later calls merge into it
		// rather than replacing it.
		if(dtML == null)	dtML = new Dictionary<string, string>();

		// objs and each row value must implement IDictionary; otherwise the cast throws
		// InvalidCastException partway through, keeping the rows added so far.
		foreach(System.Collections.DictionaryEntry p in (System.Collections.IDictionary)objs)
		{
			System.Collections.IDictionary row = (System.Collections.IDictionary)p.Value;
			// Assigning through the indexer means a repeated ID overwrites the earlier text, so
			// the last row wins. Both values must be strings or the cast throws, and a null ID
			// throws ArgumentNullException.
			dtML[(string)row["ID"]] = (string)row["Text"];
		}
	}

	/// <summary>
	/// Replaces the Area table from raw data.
	/// </summary>
	public void LoadArea(object objs)
	{
		// A new dictionary replaces the old one rather than clearing it, so any reference taken to
		// the previous dtArea keeps its old rows. dtArea points at the new dictionary before the
		// fill call runs, whatever that call then does.
		dtArea = new Dictionary<int, _Datatable.Area>();
		// The fresh dictionary and the raw data are handed to AL.Util.GetDictFields.
		AL.Util.GetDictFields(dtArea, objs);
	}

	public void LoadAtrRelation(object objs)
	{
		dtAtrRelation = new Dictionary<int, _Datatable.AtrRelation>();
		AL.Util.GetDictFields(dtAtrRelation, objs);
	}

	public void LoadAttribute(object objs)
	{
		dtAttribute = new Dictionary<int, _Datatable.Attribute>();
		AL.Util.GetDictFields(dtAttribute, objs);
	}

	/// <summary>
	/// List tables use the same replace-then-fill order as the dictionaries but call
	/// AL.Util.GetListFields.
	/// </summary>
	public void LoadBoss(object objs)
	{
		dtBoss = new List<_Datatable.Boss>();
		// dtBoss is already the new empty list at this point, so code reading it during the call
		// sees that list.
		AL.Util.GetListFields(dtBoss, objs);
	}

	public void LoadCI(object objs)
	{
		dtCI = new Dictionary<int, _Datatable.CI>();
		AL.Util.GetDictFields(dtCI, objs);
	}

	public void LoadClubCircleRwdList(object objs)
	{
		dtClubCircleRwdList = new Dictionary<int, _Datatable.ClubCircleRwdList>();
		AL.Util.GetDictFields(dtClubCircleRwdList, objs);
	}

	public void LoadClubEmblem(object objs)
	{
		dtClubEmblem = new Dictionary<int, _Datatable.ClubEmblem>();
		AL.Util.GetDictFields(dtClubEmblem, objs);
	}

	public void LoadClubHelpText(object objs)
	{
		dtClubHelpText = new Dictionary<int, _Datatable.ClubHelpText>();
		AL.Util.GetDictFields(dtClubHelpText, objs);
	}

	/// <summary>
	/// Builds a string-keyed table, matching the string Key column of ClubLogText rows.
	/// </summary>
	public void LoadClubLogText(object objs)
	{
		dtClubLogText = new Dictionary<string, _Datatable.ClubLogText>();
		AL.Util.GetDictFields(dtClubLogText, objs);
	}

	public void LoadClubRank(object objs)
	{
		dtClubRank = new Dictionary<int, _Datatable.ClubRank>();
		AL.Util.GetDictFields(dtClubRank, objs);
	}

	public void LoadClubRankLeague(object objs)
	{
		dtClubRankLeague = new Dictionary<int, _Datatable.ClubRankLeague>();
		AL.Util.GetDictFields(dtClubRankLeague, objs);
	}

	public void LoadClubRankRwd(object objs)
	{
		dtClubRankRwd = new Dictionary<int, _Datatable.ClubRankRwd>();
		AL.Util.GetDictFields(dtClubRankRwd, objs);
	}

	/// <summary>
	/// Builds the string-keyed ClubSetting table. Values stay strings after loading.
	/// </summary>
	public void LoadClubSetting(object objs)
	{
		dtClubSetting = new Dictionary<string, _Datatable.ClubSetting>();
		AL.Util.GetDictFields(dtClubSetting, objs);
	}

	public void LoadCollectMission(object objs)
	{
		dtCollectMission = new Dictionary<int, _Datatable.CollectMission>();
		AL.Util.GetDictFields(dtCollectMission, objs);
	}

	/// <summary>
	/// Builds the string-keyed Country table keyed to match CountryCode.
	/// </summary>
	public void LoadCountry(object objs)
	{
		dtCountry = new Dictionary<string, _Datatable.Country>();
		AL.Util.GetDictFields(dtCountry, objs);
	}

	public void LoadCrystalCharge(object objs)
	{
		dtCrystalCharge = new Dictionary<int, _Datatable.CrystalCharge>();
		AL.Util.GetDictFields(dtCrystalCharge, objs);
	}

	public void LoadCrystalIncentive(object objs)
	{
		dtCrystalIncentive = new Dictionary<int, _Datatable.CrystalIncentive>();
		AL.Util.GetDictFields(dtCrystalIncentive, objs);
	}

	/// <summary>
	/// DailyReward rows are filled into a new List through GetListFields.
	/// </summary>
	public void LoadDailyReward(object objs)
	{
		dtDailyReward = new List<_Datatable.DailyReward>();
		AL.Util.GetListFields(dtDailyReward, objs);
	}

	public void LoadElection(object objs)
	{
		dtElection = new Dictionary<int, _Datatable.Election>();
		AL.Util.GetDictFields(dtElection, objs);
	}

	public void LoadElectionCandidate(object objs)
	{
		dtElectionCandidate = new Dictionary<int, _Datatable.ElectionCandidate>();
		AL.Util.GetDictFields(dtElectionCandidate, objs);
	}

	public void LoadElectionPopup(object objs)
	{
		dtElectionPopup = new Dictionary<int, _Datatable.ElectionPopup>();
		AL.Util.GetDictFields(dtElectionPopup, objs);
	}

	/// <summary>
	/// Builds the string-keyed Enemy table to match its string ID column.
	/// </summary>
	public void LoadEnemy(object objs)
	{
		dtEnemy = new Dictionary<string, _Datatable.Enemy>();
		AL.Util.GetDictFields(dtEnemy, objs);
	}

	public void LoadEtherSummonRwdList(object objs)
	{
		dtEtherSummonRwdList = new Dictionary<int, _Datatable.EtherSummonRwdList>();
		AL.Util.GetDictFields(dtEtherSummonRwdList, objs);
	}

	public void LoadEventBanner(object objs)
	{
		dtEventBanner = new Dictionary<int, _Datatable.EventBanner>();
		AL.Util.GetDictFields(dtEventBanner, objs);
	}

	public void LoadEventPackage(object objs)
	{
		dtEventPackage = new Dictionary<int, _Datatable.EventPackage>();
		AL.Util.GetDictFields(dtEventPackage, objs);
	}

	public void LoadFondForest(object objs)
	{
		dtFondForest = new Dictionary<int, _Datatable.FondForest>();
		AL.Util.GetDictFields(dtFondForest, objs);
	}

	public void LoadFondForestMiniGame(object objs)
	{
		dtFondForestMiniGame = new Dictionary<int, _Datatable.FondForestMiniGame>();
		AL.Util.GetDictFields(dtFondForestMiniGame, objs);
	}

	public void LoadFondForestPrice(object objs)
	{
		dtFondForestPrice = new Dictionary<int, _Datatable.FondForestPrice>();
		AL.Util.GetDictFields(dtFondForestPrice, objs);
	}

	public void LoadFondReward(object objs)
	{
		dtFondReward = new Dictionary<int, _Datatable.FondReward>();
		AL.Util.GetDictFields(dtFondReward, objs);
	}

	/// <summary>
	/// Builds the string-keyed GameSetting table.
	/// </summary>
	public void LoadGameSetting(object objs)
	{
		dtGameSetting = new Dictionary<string, _Datatable.GameSetting>();
		AL.Util.GetDictFields(dtGameSetting, objs);
	}

	public void LoadGoldShop(object objs)
	{
		dtGoldShop = new Dictionary<int, _Datatable.GoldShop>();
		AL.Util.GetDictFields(dtGoldShop, objs);
	}

	public void LoadHomePopup(object objs)
	{
		dtHomePopup = new Dictionary<int, _Datatable.HomePopup>();
		AL.Util.GetDictFields(dtHomePopup, objs);
	}

	public void LoadItem(object objs)
	{
		dtItem = new Dictionary<int, _Datatable.Item>();
		AL.Util.GetDictFields(dtItem, objs);
	}

	public void LoadItemShop(object objs)
	{
		dtItemShop = new Dictionary<int, _Datatable.ItemShop>();
		AL.Util.GetDictFields(dtItemShop, objs);
	}

	public void LoadItemShopPopup(object objs)
	{
		dtItemShopPopup = new Dictionary<int, _Datatable.ItemShopPopup>();
		AL.Util.GetDictFields(dtItemShopPopup, objs);
	}

	public void LoadJJRouletteReward(object objs)
	{
		dtJJRouletteReward = new Dictionary<int, _Datatable.JJRouletteReward>();
		AL.Util.GetDictFields(dtJJRouletteReward, objs);
	}

	public void LoadLanguage(object objs)
	{
		dtLanguage = new Dictionary<int, _Datatable.Language>();
		AL.Util.GetDictFields(dtLanguage, objs);
	}

	/// <summary>
	/// LessonContents is loaded into a new List through GetListFields.
	/// </summary>
	public void LoadLessonContents(object objs)
	{
		dtLessonContents = new List<_Datatable.LessonContents>();
		AL.Util.GetListFields(dtLessonContents, objs);
	}

	public void LoadLessonSubList(object objs)
	{
		dtLessonSubList = new Dictionary<int, _Datatable.LessonSubList>();
		AL.Util.GetDictFields(dtLessonSubList, objs);
	}

	public void LoadLessonType(object objs)
	{
		dtLessonType = new Dictionary<int, _Datatable.LessonType>();
		AL.Util.GetDictFields(dtLessonType, objs);
	}

	public void LoadLevelupPack(object objs)
	{
		dtLevelupPack = new Dictionary<int, _Datatable.LevelupPack>();
		AL.Util.GetDictFields(dtLevelupPack, objs);
	}

	public void LoadMate(object objs)
	{
		dtMate = new Dictionary<int, _Datatable.Mate>();
		AL.Util.GetDictFields(dtMate, objs);
	}

	public void LoadMateActiveConList(object objs)
	{
		dtMateActiveConList = new Dictionary<int, _Datatable.MateActiveConList>();
		AL.Util.GetDictFields(dtMateActiveConList, objs);
	}

	public void LoadMateCon(object objs)
	{
		dtMateCon = new Dictionary<int, _Datatable.MateCon>();
		AL.Util.GetDictFields(dtMateCon, objs);
	}

	public void LoadMateDialogue(object objs)
	{
		dtMateDialogue = new Dictionary<int, _Datatable.MateDialogue>();
		AL.Util.GetDictFields(dtMateDialogue, objs);
	}

	public void LoadMateDialogueList(object objs)
	{
		dtMateDialogueList = new Dictionary<int, _Datatable.MateDialogueList>();
		AL.Util.GetDictFields(dtMateDialogueList, objs);
	}

	/// <summary>
	/// MateQuest rows have no ID field, but they are still loaded into an int-keyed dictionary
	/// through GetDictFields.
	/// </summary>
	public void LoadMateQuest(object objs)
	{
		dtMateQuest = new Dictionary<int, _Datatable.MateQuest>();
		AL.Util.GetDictFields(dtMateQuest, objs);
	}

	public void LoadMateQuestItem(object objs)
	{
		dtMateQuestItem = new Dictionary<int, _Datatable.MateQuestItem>();
		AL.Util.GetDictFields(dtMateQuestItem, objs);
	}

	public void LoadMateReaction(object objs)
	{
		dtMateReaction = new Dictionary<int, _Datatable.MateReaction>();
		AL.Util.GetDictFields(dtMateReaction, objs);
	}

	public void LoadMateReward(object objs)
	{
		dtMateReward = new Dictionary<int, _Datatable.MateReward>();
		AL.Util.GetDictFields(dtMateReward, objs);
	}

	/// <summary>
	/// Builds the string-keyed MateSetting table.
	/// </summary>
	public void LoadMateSetting(object objs)
	{
		dtMateSetting = new Dictionary<string, _Datatable.MateSetting>();
		AL.Util.GetDictFields(dtMateSetting, objs);
	}

	public void LoadMileage(object objs)
	{
		dtMileage = new Dictionary<int, _Datatable.Mileage>();
		AL.Util.GetDictFields(dtMileage, objs);
	}

	public void LoadMileageRwd(object objs)
	{
		dtMileageRwd = new Dictionary<int, _Datatable.MileageRwd>();
		AL.Util.GetDictFields(dtMileageRwd, objs);
	}

	public void LoadMissionBoard(object objs)
	{
		dtMissionBoard = new Dictionary<int, _Datatable.MissionBoard>();
		AL.Util.GetDictFields(dtMissionBoard, objs);
	}

	public void LoadMissionData(object objs)
	{
		dtMissionData = new Dictionary<int, _Datatable.MissionData>();
		AL.Util.GetDictFields(dtMissionData, objs);
	}

	public void LoadMonthlyPay(object objs)
	{
		dtMonthlyPay = new Dictionary<int, _Datatable.MonthlyPay>();
		AL.Util.GetDictFields(dtMonthlyPay, objs);
	}

	public void LoadPackageDetailInfo(object objs)
	{
		dtPackageDetailInfo = new Dictionary<int, _Datatable.PackageDetailInfo>();
		AL.Util.GetDictFields(dtPackageDetailInfo, objs);
	}

	public void LoadPackageShop(object objs)
	{
		dtPackageShop = new Dictionary<int, _Datatable.PackageShop>();
		AL.Util.GetDictFields(dtPackageShop, objs);
	}

	public void LoadPlayerEXP(object objs)
	{
		dtPlayerEXP = new Dictionary<int, _Datatable.PlayerEXP>();
		AL.Util.GetDictFields(dtPlayerEXP, objs);
	}

	public void LoadPvPEnemyBotPlayer(object objs)
	{
		dtPvPEnemyBotPlayer = new Dictionary<int, _Datatable.PvPEnemyBotPlayer>();
		AL.Util.GetDictFields(dtPvPEnemyBotPlayer, objs);
	}

	public void LoadPvPEnemyServant(object objs)
	{
		dtPvPEnemyServant = new Dictionary<int, _Datatable.PvPEnemyServant>();
		AL.Util.GetDictFields(dtPvPEnemyServant, objs);
	}

	public void LoadPvPPack(object objs)
	{
		dtPvPPack = new Dictionary<int, _Datatable.PvPPack>();
		AL.Util.GetDictFields(dtPvPPack, objs);
	}

	public void LoadPvPPackShop(object objs)
	{
		dtPvPPackShop = new Dictionary<int, _Datatable.PvPPackShop>();
		AL.Util.GetDictFields(dtPvPPackShop, objs);
	}

	public void LoadPvPPackSummon(object objs)
	{
		dtPvPPackSummon = new Dictionary<int, _Datatable.PvPPackSummon>();
		AL.Util.GetDictFields(dtPvPPackSummon, objs);
	}

	public void LoadPvPRankRwd(object objs)
	{
		dtPvPRankRwd = new Dictionary<int, _Datatable.PvPRankRwd>();
		AL.Util.GetDictFields(dtPvPRankRwd, objs);
	}

	public void LoadPvPServantClass(object objs)
	{
		dtPvPServantClass = new Dictionary<int, _Datatable.PvPServantClass>();
		AL.Util.GetDictFields(dtPvPServantClass, objs);
	}

	public void LoadPvPServantClassEnchantLV(object objs)
	{
		dtPvPServantClassEnchantLV = new Dictionary<int, _Datatable.PvPServantClassEnchantLV>();
		AL.Util.GetDictFields(dtPvPServantClassEnchantLV, objs);
	}

	public void LoadPvPServantClassLV(object objs)
	{
		dtPvPServantClassLV = new Dictionary<int, _Datatable.PvPServantClassLV>();
		AL.Util.GetDictFields(dtPvPServantClassLV, objs);
	}

	public void LoadPvPServantInfo(object objs)
	{
		dtPvPServantInfo = new Dictionary<int, _Datatable.PvPServantInfo>();
		AL.Util.GetDictFields(dtPvPServantInfo, objs);
	}

	public void LoadPvPServantLV(object objs)
	{
		dtPvPServantLV = new Dictionary<int, _Datatable.PvPServantLV>();
		AL.Util.GetDictFields(dtPvPServantLV, objs);
	}

	public void LoadPvPServantService(object objs)
	{
		dtPvPServantService = new Dictionary<int, _Datatable.PvPServantService>();
		AL.Util.GetDictFields(dtPvPServantService, objs);
	}

	public void LoadPvPServantSkill(object objs)
	{
		dtPvPServantSkill = new Dictionary<int, _Datatable.PvPServantSkill>();
		AL.Util.GetDictFields(dtPvPServantSkill, objs);
	}

	public void LoadPvPServantSkillTargetingType(object objs)
	{
		dtPvPServantSkillTargetingType = new Dictionary<int, _Datatable.PvPServantSkillTargetingType>();
		AL.Util.GetDictFields(dtPvPServantSkillTargetingType, objs);
	}

	public void LoadPvPServantStat(object objs)
	{
		dtPvPServantStat = new Dictionary<int, _Datatable.PvPServantStat>();
		AL.Util.GetDictFields(dtPvPServantStat, objs);
	}

	/// <summary>
	/// Builds the string-keyed PvPSetting table.
	/// </summary>
	public void LoadPvPSetting(object objs)
	{
		dtPvPSetting = new Dictionary<string, _Datatable.PvPSetting>();
		AL.Util.GetDictFields(dtPvPSetting, objs);
	}

	public void LoadPvPWinRwd(object objs)
	{
		dtPvPWinRwd = new Dictionary<int, _Datatable.PvPWinRwd>();
		AL.Util.GetDictFields(dtPvPWinRwd, objs);
	}

	public void LoadRaid(object objs)
	{
		dtRaid = new Dictionary<int, _Datatable.Raid>();
		AL.Util.GetDictFields(dtRaid, objs);
	}

	public void LoadRaidList(object objs)
	{
		dtRaidList = new Dictionary<int, _Datatable.RaidList>();
		AL.Util.GetDictFields(dtRaidList, objs);
	}

	/// <summary>
	/// Recipe rows are identified by RecipeID, and their table is int-keyed.
	/// </summary>
	public void LoadRecipe(object objs)
	{
		dtRecipe = new Dictionary<int, _Datatable.Recipe>();
		AL.Util.GetDictFields(dtRecipe, objs);
	}

	/// <summary>
	/// Builds the string-keyed RewardType table to match its Type column.
	/// </summary>
	public void LoadRewardType(object objs)
	{
		dtRewardType = new Dictionary<string, _Datatable.RewardType>();
		AL.Util.GetDictFields(dtRewardType, objs);
	}

	public void LoadServantArousal(object objs)
	{
		dtServantArousal = new Dictionary<int, _Datatable.ServantArousal>();
		AL.Util.GetDictFields(dtServantArousal, objs);
	}

	public void LoadServantChange(object objs)
	{
		dtServantChange = new Dictionary<int, _Datatable.ServantChange>();
		AL.Util.GetDictFields(dtServantChange, objs);
	}

	public void LoadServantEXP(object objs)
	{
		dtServantEXP = new Dictionary<int, _Datatable.ServantEXP>();
		AL.Util.GetDictFields(dtServantEXP, objs);
	}

	/// <summary>
	/// ServantLV is loaded into a new List through GetListFields.
	/// </summary>
	public void LoadServantLV(object objs)
	{
		dtServantLV = new List<_Datatable.ServantLV>();
		AL.Util.GetListFields(dtServantLV, objs);
	}

	public void LoadServantShop(object objs)
	{
		dtServantShop = new Dictionary<int, _Datatable.ServantShop>();
		AL.Util.GetDictFields(dtServantShop, objs);
	}

	public void LoadServantShop1stPrice(object objs)
	{
		dtServantShop1stPrice = new Dictionary<int, _Datatable.ServantShop1stPrice>();
		AL.Util.GetDictFields(dtServantShop1stPrice, objs);
	}

	public void LoadServantShopRwdInfo(object objs)
	{
		dtServantShopRwdInfo = new Dictionary<int, _Datatable.ServantShopRwdInfo>();
		AL.Util.GetDictFields(dtServantShopRwdInfo, objs);
	}

	public void LoadServantSkill(object objs)
	{
		dtServantSkill = new Dictionary<int, _Datatable.ServantSkill>();
		AL.Util.GetDictFields(dtServantSkill, objs);
	}

	public void LoadServantType(object objs)
	{
		dtServantType = new Dictionary<int, _Datatable.ServantType>();
		AL.Util.GetDictFields(dtServantType, objs);
	}

	public void LoadServantVoice(object objs)
	{
		dtServantVoice = new Dictionary<int, _Datatable.ServantVoice>();
		AL.Util.GetDictFields(dtServantVoice, objs);
	}

	/// <summary>
	/// Builds the string-keyed ServerErrorText table to match its Message column.
	/// </summary>
	public void LoadServerErrorText(object objs)
	{
		dtServerErrorText = new Dictionary<string, _Datatable.ServerErrorText>();
		AL.Util.GetDictFields(dtServerErrorText, objs);
	}

	public void LoadSkillEffect(object objs)
	{
		dtSkillEffect = new Dictionary<int, _Datatable.SkillEffect>();
		AL.Util.GetDictFields(dtSkillEffect, objs);
	}

	/// <summary>
	/// SkillUpCost is loaded into a new List through GetListFields.
	/// </summary>
	public void LoadSkillUpCost(object objs)
	{
		dtSkillUpCost = new List<_Datatable.SkillUpCost>();
		AL.Util.GetListFields(dtSkillUpCost, objs);
	}

	public void LoadSmartPush(object objs)
	{
		dtSmartPush = new Dictionary<int, _Datatable.SmartPush>();
		AL.Util.GetDictFields(dtSmartPush, objs);
	}

	public void LoadSpot(object objs)
	{
		dtSpot = new Dictionary<int, _Datatable.Spot>();
		AL.Util.GetDictFields(dtSpot, objs);
	}

	public void LoadStoryText(object objs)
	{
		dtStoryText = new Dictionary<int, _Datatable.StoryText>();
		AL.Util.GetDictFields(dtStoryText, objs);
	}

	public void LoadSubStory(object objs)
	{
		dtSubStory = new Dictionary<int, _Datatable.SubStory>();
		AL.Util.GetDictFields(dtSubStory, objs);
	}

	/// <summary>
	/// TextFiltering is loaded into a new List through GetListFields.
	/// </summary>
	public void LoadTextFiltering(object objs)
	{
		dtTextFiltering = new List<_Datatable.TextFiltering>();
		AL.Util.GetListFields(dtTextFiltering, objs);
	}

	public void LoadTutorial(object objs)
	{
		dtTutorial = new Dictionary<int, _Datatable.Tutorial>();
		AL.Util.GetDictFields(dtTutorial, objs);
	}

	public void LoadTutorialReward(object objs)
	{
		dtTutorialReward = new Dictionary<int, _Datatable.TutorialReward>();
		AL.Util.GetDictFields(dtTutorialReward, objs);
	}

	public void LoadUIImage(object objs)
	{
		dtUIImage = new Dictionary<int, _Datatable.UIImage>();
		AL.Util.GetDictFields(dtUIImage, objs);
	}

	/// <summary>
	/// Replaces the UIText table. Its rows resolve their text through dtML, so UIText rows return
	/// text only after LoadML has filled the matching keys.
	/// </summary>
	public void LoadUIText(object objs)
	{
		dtUIText = new Dictionary<int, _Datatable.UIText>();
		AL.Util.GetDictFields(dtUIText, objs);
	}

	public void LoadVeronicaTeatime(object objs)
	{
		dtVeronicaTeatime = new Dictionary<int, _Datatable.VeronicaTeatime>();
		AL.Util.GetDictFields(dtVeronicaTeatime, objs);
	}

	public void LoadVeronicaTeatimeReward(object objs)
	{
		dtVeronicaTeatimeReward = new Dictionary<int, _Datatable.VeronicaTeatimeReward>();
		AL.Util.GetDictFields(dtVeronicaTeatimeReward, objs);
	}

	/// <summary>
	/// Replaces the Zone table. Its Name text depends on dtML in the same way as the other
	/// localized rows.
	/// </summary>
	public void LoadZone(object objs)
	{
		dtZone = new Dictionary<int, _Datatable.Zone>();
		AL.Util.GetDictFields(dtZone, objs);
	}
}
