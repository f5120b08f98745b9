/*
 * Static helpers for the PvP summon screens. They read the logged-in user's currency and servant
 * data from LSHandler and the game tables from Datatable, and either resolve servants, packs and
 * classes to table keys or display strings, or check whether the user can afford an amount.
 * Nothing is cached, so every call scans the current dictionaries and results follow whatever data
 * was last loaded. A price-type string is first mapped with GetPriceType and then passed to
 * PriceCheck, which is how the pack slot's summon confirmation uses them.
 */
using System.Collections.Generic;
using UnityEngine;


// 다크 루시드 관련 전용 클래스
public class DarkBravatiaHelper : MonoBehaviour
{
	public enum PriceType
	{
		None,
		DarkCrystal,
		Glod,
		DarkEther,
	}

	/// <summary>
	/// Matching is exact and case-sensitive. Any other string, null included, falls through to
	/// None, and PriceCheck treats None as unaffordable.
	/// </summary>
	public static PriceType GetPriceType(string s)
	{
		switch(s)
		{
			case "Gold":
				return DarkBravatiaHelper.PriceType.Glod;
			case "DarkCrystal":
				return DarkBravatiaHelper.PriceType.DarkCrystal;
			case "DarkEther":
				return DarkBravatiaHelper.PriceType.DarkEther;
		}
		return DarkBravatiaHelper.PriceType.None;
	}

	// 비용 체크
	public static bool PriceCheck( PriceType type, int amount)
	{
		// Each currency case returns true only when the balance is at least amount, so a balance
		// of 100 passes for 100 but not for 101. A failing case breaks out to the final false, and
		// a zero or negative amount always passes for the three currencies.
		switch(type)
		{
			case PriceType.DarkCrystal:
				if( LSHandler.Inst.user.iDarkCrystal >= amount)
					return true;
				else
					break;
			case PriceType.DarkEther:
				if( LSHandler.Inst.user.iDarkEther >= amount)
					return true;
				else 
					break;
			case PriceType.Glod:
				if( LSHandler.Inst.user.iGold >= amount)
					return true;
				else
					break;
			default:
				return false;
		}
		return false;
	}


	public static bool CheckAlreadySummon( int servantId )
	{
		// Gives true only when the id is a key of m_AlterSidians and its entry has a nonzero
		// iAlter. A missing id, or an entry with iAlter 0, gives false.
		foreach(KeyValuePair<int, PVPActor> d in LSHandler.m_MyPVPData.m_AlterSidians)
		{
			if( d.Key == servantId)
			{
				if( 0 != d.Value.iAlter)
					return true;
			}
		}
		return false;
	}

	// 요청받은 서번트 아이디로우선 순위로 잇는지. MAX LEVEL
	public static long FindAlterAvailServantUidByServantID( int servantID)
	{
		// The return value is one of three results. It is 0 when CheckAlreadySummon holds.
		// Otherwise it is the uidServant of the first owned servant with that id whose iLV equals
		// fullMaxLevel, in dictionary enumeration order. It is -1 when neither holds.
		long ret = -1;

		if(true == CheckAlreadySummon(servantID))
		{
			// 0 == 소환가능.
			ret = 0;
			return ret;
		}


		foreach(KeyValuePair<long, LSHandler.Servant> d in LSHandler.Inst.servants)
		{
			if(d.Value.idServant == servantID)
			{
				if(d.Value.iLV == d.Value.fullMaxLevel)
				{
					ret = d.Value.uidServant;
					return ret;
				}
			}
		}
		return ret;
	}

	// 서번트 아이디로 이게 목록인지아닌지 
	public static bool IsAlterList( int servantID )
	{
		// Ids absent from m_AlterSidians count as listed, as do entries with iAlter 0. Only an
		// entry with a nonzero iAlter returns false.
		if( LSHandler.m_MyPVPData.m_AlterSidians.ContainsKey(servantID))
		{
			if(LSHandler.m_MyPVPData.m_AlterSidians[servantID].iAlter == 0)
				return true;
			else
				return false;  // 이미 가지고있어. -1등급 이성은 되지 않는다.
		}
		return true;
	}
	// 서번트 아이디로 팩 가격 가져오기
	public static int GetAlterPackPriceIdBySidianId( int servantID )
	{
		int ret = 0;
		// Returns the PriceValue of the first shop row whose ServantID matches, in dictionary
		// enumeration order, and 0 when no row matches.
		foreach(KeyValuePair<int, _Datatable.PvPPackShop> d in Datatable.Inst.dtPvPPackShop)
		{
			if( d.Value.ServantID == servantID)
			{
				return d.Value.PriceValue;
			}
		}
		return ret;
	}

	/// <summary>
	/// The placeholders take the class name and the enchant count in GetClassNameIncludeEnchant.
	/// </summary>
	public const string classNameFormat = "{0} + {1}";

	public static string GetClassNameByID(int classId)
	{
		// An unknown id gives an empty string instead of reaching the dictionary indexer, which
		// would throw KeyNotFoundException.
		if( false == Datatable.Inst.dtPvPServantClass.ContainsKey(classId))
		{
			return string.Empty;
		}

		return Datatable.Inst.dtPvPServantClass[classId].Name;
	}


	public static int GetEnchantClassKeyId( PVPActor _pvpActor)
	{
		// For a non-basic class this returns the key of the first enchant row whose Rarity and LV
		// equal the class's rarity and iEnchantLV. The basic class and an unmatched pair both
		// return the fixed key 100.
		if( _pvpActor.Class.idClass != PvPSetting.Inst.PvPServantClass_Basic)
		{ //기본이 아니고. 강화 레벨 찾아야함.
			foreach(KeyValuePair<int, _Datatable.PvPServantClassEnchantLV> item in Datatable.Inst.dtPvPServantClassEnchantLV)
			{
				if( _pvpActor.Class.ClassTBL.Rarity == item.Value.Rarity &&
				   _pvpActor.Class.iEnchantLV == item.Value.LV )
				{
					return item.Key;
				}
			}		
		}
		return 100;
	}
	/// <summary>
	/// Same lookup as the PVPActor overload but takes the class directly, so both overloads must
	/// change together if the matching rule changes.
	/// </summary>
	public static int GetEnchantClassKeyId( PVPClass _pvpClass)
	{
		if( _pvpClass.idClass != PvPSetting.Inst.PvPServantClass_Basic)
		{ //기본이 아니고. 강화 레벨 찾아야함.
			foreach(KeyValuePair<int, _Datatable.PvPServantClassEnchantLV> item in Datatable.Inst.dtPvPServantClassEnchantLV)
			{
				if( _pvpClass.ClassTBL.Rarity == item.Value.Rarity &&
								_pvpClass.iEnchantLV == item.Value.LV )
				{
					return item.Key;
				}
			}		
		}
		return 100;
	}



	public static int GetClassLvKey( PVPActor _pvpActor)
	{
		// Evolution-level counterpart of GetEnchantClassKeyId: it matches Rarity and iLV against
		// dtPvPServantClassLV and returns 1001 for the basic class or when no row matches.
		if( _pvpActor.Class.idClass != PvPSetting.Inst.PvPServantClass_Basic)
		{ // 진화 레벨 찾기
			foreach(KeyValuePair<int, _Datatable.PvPServantClassLV> item in Datatable.Inst.dtPvPServantClassLV)
			{
				if( _pvpActor.Class.ClassTBL.Rarity == item.Value.Rarity 
				   && _pvpActor.Class.iLV == item.Value.LV )
				{
					return item.Key;
				}
			}	
		}
		return 1001;
	}

	// 클래스리스트에서 조사
	public static int GetClassLvKey( PVPClass _pvpClass)
	{
		// Same rule as the PVPActor overload, applied to a class taken from a class list.
		if( _pvpClass.idClass != PvPSetting.Inst.PvPServantClass_Basic)
		{ // 진화 레벨 찾기
			foreach(KeyValuePair<int, _Datatable.PvPServantClassLV> item in Datatable.Inst.dtPvPServantClassLV)
			{
				if( _pvpClass.ClassTBL.Rarity == item.Value.Rarity 
				   && _pvpClass.iLV == item.Value.LV )
				{
					return item.Key;
				}
			}	
		}
		return 1001;
	}



	public static int ApChargeCost( PVPActor _pvpActor)
	{
		int servantMaxLevel = PvPSetting.Inst.PvPServant_Ap_Max_Up;
		// This is integer division, so one extra AP point is added per full
		// PvPServant_Ap_Max_Up_Level levels. For example, a step of 10 gives a level-25 actor 2
		// extra points. A step of 0 throws DivideByZeroException.
		int uplevel = _pvpActor.iLV / PvPSetting.Inst.PvPServant_Ap_Max_Up_Level;
		
		int maxAp = PvPSetting.Inst.PvPServant_Ap_Max_Base + uplevel;

		// The cost covers the whole maximum AP. For example, a base of 5 plus 2 extra points at a
		// per-point cost of 10 gives 70.
		int upCost = maxAp * PvPSetting.Inst.PvPServant_Ap_Cost;
		return upCost;
	}

	public static string GetClassNameIncludeEnchant(string name, int inchantCount)
	{
		// Formats through the shared LSUIHandler builder using classNameFormat.
		return LSUIHandler.Inst.StringBuilderAppendFormat(classNameFormat, name, inchantCount);
	}
}
