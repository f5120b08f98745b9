/*
 * Static lookups over the game tables in Datatable.Inst, combined with the player's live state
 * from LSHandler.Inst. They cover lessons, servants, enemies and bosses, items and recipes, shops
 * and prices, the forest minigame, languages and countries, voices, missions, and UI text and
 * images. Most getters check that the key exists before indexing a table. On a miss they pass
 * their arguments to one of the Error helpers at the bottom, which logs a warning with a stack
 * trace and returns that type's default, and the getter returns it. By-UID getters resolve a
 * player's servant instance to its table ID and call the by-ID version. The only stored state is
 * the four static comparison delegates used for sorting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using AL;
using STExtensions;
using static __Datatable;
using static _Datatable;

/// <summary>
/// Every member is static and reads Datatable.Inst and LSHandler.Inst on each call, so results
/// follow whatever those singletons hold at call time.
/// </summary>
public class DatatableManager
{
	#region Sorting Comparison

	/// <summary>
	/// Ascending SortNum order, used by GetAvailableLessonType to order the available lesson types.
	/// </summary>
	static Comparison<LessonType> sortByLessonTypeSortNum = (x, y) =>
	{
		return x.SortNum.CompareTo(y.SortNum);
	};

	/// <summary>
	/// Arguments are swapped to sort by descending ID, so sub-lists with IDs 101, 103, 102 come out
	/// as 103, 102, 101.
	/// </summary>
	static Comparison<LessonSubList> sortByLessonSubListIDInverse = (x, y) =>
	{
		return y.ID.CompareTo(x.ID);
	};

	/// <summary>
	/// Compares the ID field in ascending order; GetCIData uses it after filtering by language.
	/// </summary>
	static Comparison<CI> sortByCISortNum = (x, y) =>
	{
		return x.ID.CompareTo(y.ID);
	};

	/// <summary>
	/// Sorts ascending by CountryName with string.CompareTo, which compares using the current
	/// culture.
	/// </summary>
	static Comparison<Country> sortByCountryName = (x, y) =>
	{
		return x.CountryName.CompareTo(y.CountryName);
	};

	#endregion

	/// <summary>
	/// Linear interpolation from minValue at level 1 to maxValue at maxLevel. The difference is
	/// held in a long, so the product with (level - 1) is computed in 64 bits, and integer division
	/// truncates. Example: min 100, max 1000, maxLevel 10, level 4 gives 100 + 900*3/9 = 400, and
	/// level 5 gives 100 + 3600/9 = 500. Levels outside 1..maxLevel extrapolate rather than clamp.
	/// </summary>
	public static int CalculateInterpolation(int minValue, int maxValue, int maxLevel, int level)
	{
		long temp = maxValue - minValue;

		return (int)(minValue + (temp * (level - 1) / (maxLevel - 1)));
	}

	/// <summary>
	/// Converts a table's reward type and value strings into an LSHandler.Reward. "Servant" is
	/// forwarded under the key "ServantID". "Item" splits the value on commas, so "3001,5" becomes
	/// ["3001","5"], and uses the array overload. Any other type forwards the value string
	/// unchanged.
	/// </summary>
	static LSHandler.Reward MakeReward(string type, string value)
	{
		switch(type)
		{
		case "Servant":
			return LSHandler.MakeReward (null, "ServantID", value);
		case "Item":
			string[] itemValuePair = value.Split(',');
			return LSHandler.MakeReward(null, type, itemValuePair);
		default:
			return LSHandler.MakeReward(null, type, value);
		}
	}

	#region Lesson

	/// <summary>
	/// A lesson type is available only when three things hold: it exists, at least one of its
	/// sub-lists has OpenService() of 1 or more, and its category rule passes. Magic and craft
	/// lessons always pass. Day-of-week lessons pass only when Week equals the server's day of
	/// week. Event lessons pass when LSHandler returns an event entry for this ID. Any other
	/// category returns false.
	/// </summary>
	public static bool	IsAvailableLessonType(int idLesson)
	{
		if (!Datatable.Inst.dtLessonType.ContainsKey(idLesson))
			return false;

		// LastOrDefault on a sequence of KeyValuePair yields a default pair whose Value is null
		// when nothing matches, which the null check below relies on. Only whether some open
		// sub-list exists matters here, not which one.
		var targetLessonSubList = Datatable.Inst.dtLessonSubList.Where(kvp => kvp.Value.LessonType == idLesson)
			.Where((kvp) =>
			{
				if (kvp.Value.OpenService() < 1)
					return false;

				return true;
			})
			.LastOrDefault().Value;
		
		if (targetLessonSubList == null)
			return false;

		var lessonData = Datatable.Inst.dtLessonType[idLesson];
		var enumLessonCategory = (LessonCategory)lessonData.Category;
		switch (enumLessonCategory)
		{
		case LessonCategory.MagicLesson:
		case LessonCategory.CraftLesson:
			return true;
		
		case LessonCategory.DayOfWeekLesson:
			return lessonData.Week == LSHandler.Inst.serverDayOfWeek;

		case LessonCategory.EventLesson:
			return LSHandler.Inst.GetAvailableEventLesson(idLesson) != null;
		}

		return false;
	}

	/// <summary>
	/// Rebuilds the whole available lesson-type list on each call to check this sub-list's parent
	/// type. It then requires the player's lesson record for that type to exist with iGrade at
	/// least the sub-list's Grade. For example, a sub-list of Grade 3 with a player iGrade of 2
	/// returns false. An unknown sub-list returns false without logging.
	/// </summary>
	public static bool IsAvailableLessionSubList(int idLessonSubList)
	{
		if (!Datatable.Inst.dtLessonSubList.ContainsKey(idLessonSubList))
		{
			return false;
		}

		var lessonSubList = Datatable.Inst.dtLessonSubList[idLessonSubList];
		LessonType[] available = DatatableManager.GetAvailableLessonType();
        var foundLesson = available.FirstOrDefault((LessonType oneLesson) => {
			return oneLesson.ID == lessonSubList.LessonType;
		});
		if(foundLesson == null)
		{
			return false;
		}

		var lesson = LSHandler.Inst.GetLesson(lessonSubList.LessonType);
		return lesson != null && lesson.iGrade >= lessonSubList.Grade;
	}

	/// <summary>
	/// Returns the first lesson type, in dictionary enumeration order, whose category is
	/// day-of-week and whose Week matches the server day. If none matches, it logs and returns 0.
	/// </summary>
	public static int	GetDayOfWeekLessonID()
	{
		foreach (var lesson in Datatable.Inst.dtLessonType.Values)
		{
			if (lesson.Category == (int)LessonCategory.DayOfWeekLesson && lesson.Week == LSHandler.Inst.serverDayOfWeek)
				return lesson.ID;
		}

		return (int)ErrorInt("GetDayOfWeekLessonID");
	}

	/// <summary>
	/// Runs every lesson type through IsAvailableLessonType, which rescans all sub-lists for each
	/// type, then sorts the survivors by SortNum.
	/// </summary>
	public static LessonType[] GetAvailableLessonType()
	{
		var result = new List<LessonType>();

		foreach (var lesson in Datatable.Inst.dtLessonType)
		{
			if (IsAvailableLessonType(lesson.Key))
				result.Add(lesson.Value);
		}

		result.Sort(sortByLessonTypeSortNum);

		return result.ToArray();
	}

	/// <summary>
	/// Concatenates the per-type results in the SortNum order of the types. Within each type's
	/// block the sub-lists are in descending ID order.
	/// </summary>
	public static LessonSubList[] GetAvailableLessonSubList()
	{
		var result = new List<LessonSubList>();
		LessonType[] available = GetAvailableLessonType();
		foreach (LessonType oneLessonType in available)
		{
			var list = GetAvailableLessonSubList(oneLessonType.ID);
			result.AddRange(list);
		}

		return result.ToArray();
	}

	/// <summary>
	/// Unavailable types give an empty array. Otherwise it keeps the sub-lists of this type whose
	/// Grade is at most the player's iGrade for the lesson: with iGrade 2, grades 1 and 2 are kept
	/// and grade 3 is dropped. The player's lesson record is read directly, so it has to exist for
	/// any type that passes the availability check.
	/// </summary>
	public static LessonSubList[] GetAvailableLessonSubList(int idLesson)
	{
		var result = new List<LessonSubList>();
		if (!IsAvailableLessonType(idLesson))
			return result.ToArray();

		var lesson = LSHandler.Inst.GetLesson(idLesson);
		foreach (var lessonSubList in Datatable.Inst.dtLessonSubList)
		{
			if (lessonSubList.Value.LessonType == idLesson && lesson.iGrade >= lessonSubList.Value.Grade)
			{
				result.Add(lessonSubList.Value);
			}
		}

		result.Sort(sortByLessonSubListIDInverse);

		return result.ToArray();
	}

	/// <summary>
	/// Linear scan over all lesson types. The result follows dictionary enumeration order, and a
	/// category with no lessons yields an empty array.
	/// </summary>
	public static int[]	GetLessonIDByCategory(LessonCategory lessonCategory)
	{
		var result = new List<int>();
		foreach (var lesson in Datatable.Inst.dtLessonType.Values)
		{
			if (lesson.Category == (int)lessonCategory)
				result.Add(lesson.ID);
		}

		return result.ToArray();
	}

	/// <summary>
	/// Delegates grade and rank selection to the per-type content container. Only an unknown
	/// lessonType is logged here; whatever the container returns, including null, is passed
	/// through.
	/// </summary>
	public static LessonContents GetLessonContent(int lessonType, int lessonGrade, int lessonRank)
	{
		if (Datatable.Inst.dtLessonContentByType.ContainsKey(lessonType))
		{
			return Datatable.Inst.dtLessonContentByType[lessonType].GetLessonContent(lessonGrade, lessonRank);
		}

		return (LessonContents)ErrorObject(lessonType, lessonGrade, lessonRank);
	}

	public static int GetLessonCategoryByIDLesson(int idLesson)
	{
		if (Datatable.Inst.dtLessonType.ContainsKey(idLesson))
		{
			return Datatable.Inst.dtLessonType[idLesson].Category;
		}

		return (int)ErrorInt(idLesson);
	}

	/// <summary>
	/// Resolves the sub-list to its parent lesson type, then reads that type's category. A missing
	/// sub-list and a LessonType with no row both log the sub-list ID and return 0.
	/// </summary>
	public static int GetLessonCategoryByIDLessonSub(int idLessonSub)
	{
		if (Datatable.Inst.dtLessonSubList.ContainsKey(idLessonSub))
		{
			int lessonType = Datatable.Inst.dtLessonSubList[idLessonSub].LessonType;
			if (Datatable.Inst.dtLessonType.ContainsKey(lessonType))
			{
				return Datatable.Inst.dtLessonType[lessonType].Category;
			}
		}

		return (int)ErrorInt(idLessonSub);
	}

	public static int GetLessonID(int idLessonSub)
	{
		if (Datatable.Inst.dtLessonSubList.ContainsKey(idLessonSub))
		{
			return Datatable.Inst.dtLessonSubList[idLessonSub].LessonType;
		}

		return (int)ErrorInt(idLessonSub);
	}

	public static int GetLessonGrade(int idLessonSub)
	{
		if (Datatable.Inst.dtLessonSubList.ContainsKey(idLessonSub))
		{
			return Datatable.Inst.dtLessonSubList[idLessonSub].Grade;
		}

		return (int)ErrorInt(idLessonSub);
	}

	public static int GetLessonMaxLevel(int idLessonSub)
	{
		if (Datatable.Inst.dtLessonSubList.ContainsKey(idLessonSub))
		{
			return Datatable.Inst.dtLessonSubList[idLessonSub].MaxLevel;
		}

		return (int)ErrorInt(idLessonSub);
	}

	/// <summary>
	/// Looks up content by lesson type, grade and level. An unknown type or a null content both log
	/// the three arguments and return 0.
	/// </summary>
	public static int GetLessonMaxRepeat(int idLesson, int grade, int level)
	{
		if (Datatable.Inst.dtLessonContentByType.ContainsKey(idLesson))
		{
			LessonContents lessonContent = Datatable.Inst.dtLessonContentByType[idLesson].GetLessonContent(grade, level); 
			if(lessonContent != null)
				return lessonContent.RepeatCount;
		}

		return (int)ErrorInt(idLesson, grade, level);
	}

	/// <summary>
	/// The AP cost comes from the sub-list's lesson type and grade plus the requested level. While
	/// CheckApBuff is true, the base cost is multiplied by the Value of dtMateReward entry 14 and
	/// floored: Cost_AP 15 with Value 0.5 gives floor(7.5) = 7. Any failed lookup logs
	/// (idLessonSub, level) and returns 0.
	/// </summary>
	public static int GetLessonCostAP(int idLessonSub, int level)
	{
		if (Datatable.Inst.dtLessonSubList.ContainsKey(idLessonSub))
		{
			int idLesson = Datatable.Inst.dtLessonSubList[idLessonSub].LessonType;
			int grade = Datatable.Inst.dtLessonSubList[idLessonSub].Grade;
			if (Datatable.Inst.dtLessonContentByType.ContainsKey(idLesson))
			{
				LessonContents lessonContent = Datatable.Inst.dtLessonContentByType[idLesson].GetLessonContent(grade, level); 
				if(lessonContent != null)
				{
					// Entry 14 of dtMateReward is indexed directly here and in CheckApBuff, so
					// that entry must exist whenever content is found.
					if (CheckApBuff())
					{
						return Mathf.FloorToInt((float)(lessonContent.Cost_AP * Datatable.Inst.dtMateReward[14].Value));
					}
					return lessonContent.Cost_AP;
				}
			}
		}

		return (int)ErrorInt(idLessonSub, level);
	}

	/// <summary>
	/// True only when the player's effects include the Effect_ID of dtMateReward entry 14 and that
	/// effect's iFinish is still later than serverTime. An effect whose iFinish equals serverTime
	/// counts as over.
	/// </summary>
	public static bool CheckApBuff()
	{
		if(LSHandler.Inst.effects.ContainsKey(Datatable.Inst.dtMateReward[14].Effect_ID) &&
			LSHandler.Inst.effects[Datatable.Inst.dtMateReward[14].Effect_ID].iFinish > LSHandler.Inst.serverTime)
		{
			return true;
		}
		else
			return false;
	}

	

	public static string GetLessonName(int idLessonSub)
	{
		if (Datatable.Inst.dtLessonSubList.ContainsKey(idLessonSub))
		{
			return Datatable.Inst.dtLessonSubList[idLessonSub].SubName;
		}

		return (string)ErrorString(idLessonSub);
	}

	public static int GetLessonNpcID(int idLessonSub)
	{
		if (Datatable.Inst.dtLessonSubList.ContainsKey(idLessonSub))
		{
			return Datatable.Inst.dtLessonSubList[idLessonSub].NpcID;
		}

		return (int)ErrorInt(idLessonSub);
	}

	/// <summary>
	/// Goes through the servant table with the sub-list's NpcID, so the NPC ID must also be a
	/// servant key; otherwise the servant lookup logs with the NPC ID.
	/// </summary>
	public static string GetLessonNpcImageName(int idLessonSub, ServantImageType servantImageType)
	{
		if (Datatable.Inst.dtLessonSubList.ContainsKey(idLessonSub))
		{
			int ServantID = Datatable.Inst.dtLessonSubList[idLessonSub].NpcID;
			return GetServantImageNameByID(ServantID, servantImageType);
		}

		return (string)ErrorString(idLessonSub, servantImageType);
	}

	public static string GetLessonBackgrounImageName(int idLessonSub)
	{
		if (Datatable.Inst.dtLessonSubList.ContainsKey(idLessonSub))
		{
			return Datatable.Inst.dtLessonSubList[idLessonSub].LessonImage;
		}

		return (string)ErrorString(idLessonSub);
	}

	/// <summary>
	/// Collects the non-empty intro texts in field order 00 to 04 and returns one at random.
	/// UnityEngine.Random.Range with int arguments excludes the upper bound, so the index runs from
	/// 0 to count-1: with three texts, each has a one-in-three chance. No texts, or an unknown ID,
	/// logs and returns an empty string.
	/// </summary>
	public static string GetLessonComment(int idLessonSub)
	{
		if (Datatable.Inst.dtLessonSubList.ContainsKey(idLessonSub))
		{
			List<string> texts = new List<string>();
			var lessonSubList = Datatable.Inst.dtLessonSubList[idLessonSub];
			if (!string.IsNullOrEmpty(lessonSubList.IntroText_00))
				texts.Add(lessonSubList.IntroText_00);

			if (!string.IsNullOrEmpty(lessonSubList.IntroText_01))
				texts.Add(lessonSubList.IntroText_01);

			if (!string.IsNullOrEmpty(lessonSubList.IntroText_02))
				texts.Add(lessonSubList.IntroText_02);

			if (!string.IsNullOrEmpty(lessonSubList.IntroText_03))
				texts.Add(lessonSubList.IntroText_03);

			if (!string.IsNullOrEmpty(lessonSubList.IntroText_04))
				texts.Add(lessonSubList.IntroText_04);
			
			if (texts.Count == 0)
				return ErrorString(idLessonSub);
			int index = UnityEngine.Random.Range(0, texts.Count);
			return texts[index];
		}

		return (string)ErrorString(idLessonSub);
	}

	public static string	GetBattleImageNameByLessonID(int idLessonSub)
	{
		if (Datatable.Inst.dtLessonSubList.ContainsKey(idLessonSub))
		{
			return Datatable.Inst.dtLessonSubList[idLessonSub].BattleImage;
		}

		return (string)ErrorString(idLessonSub);
	}
	#endregion

	#region Servant

	/// <summary>
	/// Unlike the other servant getters, a miss returns null without logging.
	/// </summary>
	public static Servant GetServant(int idServant)
	{
		if (Datatable.Inst.dtServant.ContainsKey(idServant))
		{
			return Datatable.Inst.dtServant[idServant];
		}
		return null;
	}

	public static int GetServantTypeID(int idServant)
	{
		if (Datatable.Inst.dtServant.ContainsKey(idServant))
		{
			return Datatable.Inst.dtServant[idServant].typeID;
		}

		return (int)ErrorInt(idServant);
	}

	public static int GetServantType(int idServant)
	{
		if (Datatable.Inst.dtServant.ContainsKey(idServant))
		{
			return Datatable.Inst.dtServant[idServant].type;
		}
		return (int)ErrorInt(idServant);
	}

	public static int GetServantAlbumNumber(int idServant)
	{
		if (Datatable.Inst.dtServant.ContainsKey(idServant))
		{
			return Datatable.Inst.dtServant[idServant].AlbumNumber;
		}

		return (int)ErrorInt(idServant);
	}

	#region ImageRes

	/// <summary>
	/// Only the Thumb, Battle and Card image types return a value. Any other ServantImageType falls
	/// out of the switch and, like an unknown ID, logs and returns an empty string.
	/// </summary>
	public static string GetServantImageNameByID(int idServant, ServantImageType servantImageType)
	{
		if (Datatable.Inst.dtServant.ContainsKey(idServant))
		{
			switch(servantImageType)
			{
			case ServantImageType.Thumb:
				return Datatable.Inst.dtServant[idServant].ThumbImage;

			case ServantImageType.Battle:
				return Datatable.Inst.dtServant[idServant].BattleImage;

			case ServantImageType.Card:
				return Datatable.Inst.dtServant[idServant].CardImage;
			}
		}

		return (string)ErrorString(idServant, servantImageType);
	}

	/// <summary>
	/// Resolves the player's servant instance, keyed by its long UID, to its table ID and defers to
	/// the by-ID version. The other by-UID methods below use the same two-step lookup.
	/// </summary>
	public static string GetServantImageNameByUID(long uidServant, ServantImageType servantImageType)
	{
		if (!LSHandler.Inst.servants.ContainsKey(uidServant))
		{
			return (string)ErrorString(uidServant, servantImageType);
		}
		else
		{
			return GetServantImageNameByID(LSHandler.Inst.servants[uidServant].idServant, servantImageType);
		}

	}
	#endregion

	#region Name

	public static string GetServantNameByID(int idServant)
	{
		if (Datatable.Inst.dtServant.ContainsKey(idServant))
		{
			return Datatable.Inst.dtServant[idServant].Name;
		}

		return (string)ErrorString(idServant);
	}

	public static string GetServantNameByUID(long uidServant)
	{
		if (!LSHandler.Inst.servants.ContainsKey(uidServant))
		{
			return (string)ErrorString(uidServant);
		}
		else
		{
			return GetServantNameByID(LSHandler.Inst.servants[uidServant].idServant);
		}
	}
	#endregion

       /// <summary>
       /// A miss logs but returns rarity 1 rather than 0. Callers that go on to read
       /// dtServantLevelInformation, such as GetServantMaxLevel, then use the rarity 1 row.
       /// GetServantRarityByUID uses the same fallback.
       /// </summary>
       public static int GetServantRarityByID(int idServant)
	{
		if (Datatable.Inst.dtServant.ContainsKey(idServant))
		{
			return Datatable.Inst.dtServant[idServant].Card_Rarity;
		}

		ErrorInt(idServant);
		return 1;
	}

	/// <summary>
	/// Parses the comma-separated setting into ints. TryParse leaves filter at 0 on failure and
	/// zeros are skipped, so "2,x,0,5" yields [2, 5]. A null setting gives an empty list.
	/// </summary>
	public static List<int> GetServantPopupFilterList()
	{
		var list = new List<int>();

		if (GameSettingEx.Inst.ServantPopupFilterList == null)
			return list;

		var intList = GameSettingEx.Inst.ServantPopupFilterList.Split(',');
		int filter = 0;
		for (int i = 0; i < intList.Length; ++i)
		{
			filter = 0;
			int.TryParse(intList[i], out filter);

			if (filter != 0)
				list.Add(filter);
		}

		return list;
	}

         public static int GetServantRarityByUID(long uidServant)
	{
		if (!LSHandler.Inst.servants.ContainsKey(uidServant))
		{
			ErrorInt(uidServant);
			return 1;
		}
		else
		{
			return GetServantRarityByID(LSHandler.Inst.servants[uidServant].idServant);
		}
	}

	

        /// <summary>
        /// True when the servant exists and its Skill ID is a key of the skill table. An unknown
        /// servant returns false without logging.
        /// </summary>
        public static bool GetIsExistServantSkill(int idServant)
	{
		if (Datatable.Inst.dtServant.ContainsKey(idServant))
		{
			return Datatable.Inst.dtServantSkill.ContainsKey(Datatable.Inst.dtServant[idServant].Skill);
		}

		return false;
	}

	#region Skill

	public static string GetServantSkillDataByID(int idServant, ServantSkillDataType dataType)
	{
		if (Datatable.Inst.dtServant.ContainsKey(idServant))
		{
			return GetServantSKillDataBySID(Datatable.Inst.dtServant[idServant].Skill, dataType);
		}

		return (string)ErrorString(idServant, dataType);
	}

	public static string GetServantSkillDataByUID(long uidServant, ServantSkillDataType dataType)
	{
		if (LSHandler.Inst.servants.ContainsKey(uidServant))
		{
			return GetServantSkillDataByID(LSHandler.Inst.servants[uidServant].idServant, dataType);
		}

		return (string)ErrorString(uidServant, dataType);
	}

	/// <summary>
	/// Picks one text column of the skill row by dataType. An unknown skill ID, or a data type
	/// outside the three cases, logs and returns an empty string.
	/// </summary>
	public static string GetServantSKillDataBySID(int idSkill, ServantSkillDataType dataType)
	{
		if (Datatable.Inst.dtServantSkill.ContainsKey(idSkill))
		{
			var data = Datatable.Inst.dtServantSkill[idSkill];
			switch(dataType)
			{
			case ServantSkillDataType.SkillName:
				return data.Name;

			case ServantSkillDataType.SkillDescription:
				return data.Script;

			case ServantSkillDataType.SkillCastScript:
				return data.CastScript;
			}
		}

		return (string)ErrorString(idSkill, dataType);
	}

	/// <summary>
	/// Two-hop lookup: servant to skill, then skill Effect_Type to the effect's DispType. A missing
	/// servant logs and returns 0.
	/// </summary>
	public static int GetServantSkillEffectDisplayTypeByID(int idServant)
	{
		if (!Datatable.Inst.dtServant.ContainsKey(idServant))
		{
			return (int)ErrorInt(idServant);
		}

		return GetServantSkillEffectDisplayTypeSID(Datatable.Inst.dtServant[idServant].Skill);
	}
	
	/// <summary>
	/// A missing skill returns 0 here without logging, while a missing effect type logs in
	/// GetServantSkillEffectDisplayType.
	/// </summary>
	public static int GetServantSkillEffectDisplayTypeSID(int idServantSkill)
	{
		if (Datatable.Inst.dtServantSkill.ContainsKey(idServantSkill))
		{
			return GetServantSkillEffectDisplayType(Datatable.Inst.dtServantSkill[idServantSkill].Effect_Type);
		}

		return 0;
	}
	
	public static int GetServantSkillEffectDisplayType(int servantEffectType)
	{
		if (Datatable.Inst.dtSkillEffect.ContainsKey(servantEffectType))
		{
			return Datatable.Inst.dtSkillEffect[servantEffectType].DispType;
		}
		
		return (int)ErrorInt(servantEffectType);
	}

	/// <summary>
	/// Multiplies the per-level effect column by ScriptParamWt for skill levels 1 to 5: Effect_LV_3
	/// = 20 with ScriptParamWt = 0.01 gives 0.2. A missing servant or skill, or any other level,
	/// logs and returns 0.
	/// </summary>
	public static double GetServantSkillEffect(int idServant, int skillLevel)
	{
		if (Datatable.Inst.dtServant.ContainsKey(idServant) && Datatable.Inst.dtServantSkill.ContainsKey(Datatable.Inst.dtServant[idServant].Skill))
		{
			var data = Datatable.Inst.dtServantSkill[Datatable.Inst.dtServant[idServant].Skill];
			switch (skillLevel)
			{
			case 1:
				return data.Effect_LV_1 * data.ScriptParamWt;

			case 2:
				return data.Effect_LV_2 * data.ScriptParamWt;

			case 3:
				return data.Effect_LV_3 * data.ScriptParamWt;

			case 4:
				return data.Effect_LV_4 * data.ScriptParamWt;

			case 5:
				return data.Effect_LV_5 * data.ScriptParamWt;
			}
		}

		return (int)ErrorDouble(idServant, skillLevel);
	}

	/// <summary>
	/// Takes both the table ID and the current iSkillLV from the player's servant instance.
	/// </summary>
	public static double GetServantSkillEffect(long uidServant)
	{
		if (LSHandler.Inst.servants.ContainsKey(uidServant))
		{
			return GetServantSkillEffect(LSHandler.Inst.servants[uidServant].idServant, LSHandler.Inst.servants[uidServant].iSkillLV);
		}

		return ErrorDouble(uidServant);
	}

	#endregion

	/// <summary>
	/// True only when the attribute row exists and its Week equals the server's day of week. An
	/// unknown attribute returns false without logging.
	/// </summary>
	public static bool CheckClubBonusPoint(int feedAttribute)
	{
        if (!Datatable.Inst.dtAttribute.ContainsKey(feedAttribute))
			return false;

		if (Datatable.Inst.dtAttribute[feedAttribute].Week == LSHandler.Inst.serverDayOfWeek)
			return true;

		return false;
	}

	#region Status

	#region Attribute
	public static int GetServantAttributeByID(int idServant)
	{
		if (Datatable.Inst.dtServant.ContainsKey(idServant))
		{
			return Datatable.Inst.dtServant[idServant].Attribute;
		}

		return (int)ErrorInt(idServant);
	}

	public static long GetServantAttributeByUID(long uidServant)
	{
		if (LSHandler.Inst.servants.ContainsKey(uidServant))
		{
			return GetServantAttributeByID(LSHandler.Inst.servants[uidServant].idServant);
		}

		return ErrorInt(uidServant);
	}

	/// <summary>
	/// Looks up both servants' attributes first. An unknown servant yields attribute 0 from the
	/// error path, and that 0 is then used as an ordinary attribute key.
	/// </summary>
	public static double GetServantAttributeRelationByID(int idAttackServant, int idDamagedServant)
	{
		return GetServantAttributeRelation(GetServantAttributeByID(idAttackServant), GetServantAttributeByID(idDamagedServant));
	}

	/// <summary>
	/// Reads the attacker's row and selects the HitOnAtr column named by the defender's attribute,
	/// so only damagedAttribute values 0 to 5 resolve, and the defender's attribute must also be a
	/// row key. For example, attacker 2 against attribute 4 returns row 2's HitOnAtr_4. Anything
	/// else logs and returns 0.
	/// </summary>
	public static double GetServantAttributeRelation(int attackAttribute, int damagedAttribute)
	{
		if (Datatable.Inst.dtAtrRelation.ContainsKey(attackAttribute) && Datatable.Inst.dtAtrRelation.ContainsKey(damagedAttribute))
		{
			switch (damagedAttribute)
			{
			case 0:
				return Datatable.Inst.dtAtrRelation[attackAttribute].HitOnAtr_0;
			case 1:
				return Datatable.Inst.dtAtrRelation[attackAttribute].HitOnAtr_1;
			case 2:
				return Datatable.Inst.dtAtrRelation[attackAttribute].HitOnAtr_2;
			case 3:
				return Datatable.Inst.dtAtrRelation[attackAttribute].HitOnAtr_3;
			case 4:
				return Datatable.Inst.dtAtrRelation[attackAttribute].HitOnAtr_4;
			case 5:
				return Datatable.Inst.dtAtrRelation[attackAttribute].HitOnAtr_5;
			}
		}
		return ErrorDouble(attackAttribute, damagedAttribute);
	}
	#endregion

     /// <summary>
     /// Reads the player's servant's table ID and current iFusion, then defers to the (idServant,
     /// fusion) overload.
     /// </summary>
     public static int GetServantMaxLevel(long uidServant)
	{
		if (LSHandler.Inst.servants.ContainsKey(uidServant))
		{
			return GetServantMaxLevel(LSHandler.Inst.servants[uidServant].idServant, LSHandler.Inst.servants[uidServant].iFusion);
		}

		return ErrorInt(uidServant);	
	}
	/// <summary>
	/// fusion is 1-based and is decremented to index the rarity row's MaxLevelList, so fusion 1
	/// reads element 0 and fusion 3 reads element 2. A fusion of 0 or less, one past the list
	/// length, or a missing rarity row logs and returns 0. The logged fusion is the
	/// already-decremented value.
	/// </summary>
	public static int GetServantMaxLevel(int idServant, int fusion)
	{
		int rarity = DatatableManager.GetServantRarityByID(idServant);
		--fusion;

		if (Datatable.Inst.dtServantLevelInformation.ContainsKey(rarity) && 0 <= fusion && fusion < Datatable.Inst.dtServantLevelInformation[rarity].MaxLevelList.Count)
		{
			return Datatable.Inst.dtServantLevelInformation[rarity].MaxLevelList[fusion];
		}

		return ErrorInt(idServant, fusion);
	}

	public static int GetServantFullMaxLevelByUID(long uidServant)
	{
		if (LSHandler.Inst.servants.ContainsKey(uidServant))
			return DatatableManager.GetServantFullMaxLevelByID(LSHandler.Inst.servants[uidServant].idServant);

		return (int)ErrorInt(uidServant);
	}

	/// <summary>
	/// Reads the single MaxLevel of the servant's rarity row rather than a per-fusion cap. Unknown
	/// servants fall back to rarity 1 through GetServantRarityByID.
	/// </summary>
	public static int GetServantFullMaxLevelByID(int idServant)
	{
		int rarity = DatatableManager.GetServantRarityByID(idServant);

		if (Datatable.Inst.dtServantLevelInformation.ContainsKey(rarity))
		{
			return Datatable.Inst.dtServantLevelInformation[rarity].MaxLevel;
		}

		return ErrorInt(idServant);
	}

	/// <summary>
	/// Servants of type 3 return 1 before any rarity lookup. Others return their rarity row's
	/// MaxFusion. An unknown UID or a missing rarity row logs the UID and returns 0.
	/// </summary>
	public static int GetServantMaxFusion(long uidServant)
	{
		if (LSHandler.Inst.servants.ContainsKey(uidServant))
		{
			var idServant = LSHandler.Inst.servants[uidServant].idServant;
			var serVant = DatatableManager.GetServantType(idServant);
			
			//재료용 servant
			if(serVant == 3)
			{
				return 1;
			}

			int rarity = DatatableManager.GetServantRarityByID(idServant);

			if (Datatable.Inst.dtServantLevelInformation.ContainsKey(rarity))
			{
				return Datatable.Inst.dtServantLevelInformation[rarity].MaxFusion;
			}
		}

		return ErrorInt(uidServant);
	}

	/// <summary>
	/// Interpolates HP from Card_HP_Min at level 1 to Card_HP_Max at Card_MaxLV using
	/// CalculateInterpolation. GetServantATK does the same with the ATK columns.
	/// </summary>
	public static int GetServantHP(int idServant, int level)
	{
		if (Datatable.Inst.dtServant.ContainsKey(idServant))
		{
			return CalculateInterpolation(Datatable.Inst.dtServant[idServant].Card_HP_Min, Datatable.Inst.dtServant[idServant].Card_HP_Max, Datatable.Inst.dtServant[idServant].Card_MaxLV, level);
		}

		return (int)ErrorInt(idServant, level);
	}

	public static int GetServantATK(int idServant, int level)
	{
		if (Datatable.Inst.dtServant.ContainsKey(idServant))
		{
			return CalculateInterpolation(Datatable.Inst.dtServant[idServant].Card_ATK_Min, Datatable.Inst.dtServant[idServant].Card_ATK_Max, Datatable.Inst.dtServant[idServant].Card_MaxLV, level);
		}

		return (int)ErrorInt(idServant, level);
	}

	public static int GetServantMP(int idServant)
	{
		if (Datatable.Inst.dtServant.ContainsKey(idServant))
		{
			return Datatable.Inst.dtServant[idServant].Card_MP;
		}

		return (int)ErrorInt(idServant);
	}
	#endregion

	#region Exppediency

	/// <summary>
	/// EXP is read from the row keyed by level; GetServantLevelByExp compares experience against
	/// these values as per-level thresholds.
	/// </summary>
	public static int GetServantExpByLevel(int level)
	{
		if (Datatable.Inst.dtServantEXP.ContainsKey(level))
		{
			return Datatable.Inst.dtServantEXP[level].EXP;
		}

		return (int)ErrorInt(level);
	}

	public static int GetServantRequiredExpByLevel(int level)
	{
		if (Datatable.Inst.dtServantEXP.ContainsKey(level))
		{
			return Datatable.Inst.dtServantEXP[level].ReqEXP;
		}

		return (int)ErrorInt(level);
	}

	/// <summary>
	/// Walks the levels in ascending key order. It returns the first level whose EXP equals exp, or
	/// the level before the first one whose EXP exceeds exp. With thresholds L1=0, L2=100, L3=250:
	/// exp 100 gives 2, exp 180 stops at L3 and gives 2, and exp 300 passes every row, logs, and
	/// returns the highest level.
	/// </summary>
	public static int GetServantLevelByExp(int exp)
	{
		// Keys are copied and sorted because Dictionary enumeration order is not tied to key
		// order, and the walk depends on ascending levels.
		var levels = Datatable.Inst.dtServantEXP.Keys.ToArray();
		Array.Sort(levels); 
		foreach(var level in levels)
		{
			if(exp < Datatable.Inst.dtServantEXP[level].EXP)
			{
				return level - 1;
			}
			else if(exp == Datatable.Inst.dtServantEXP[level].EXP)
			{
				return level;
			}
		}

		ErrorInt(exp);
		return levels[levels.Length - 1];
	}

	public static int GetServantBaseServantExp(int idServant)
	{
		if (Datatable.Inst.dtServant.ContainsKey(idServant))
		{
			return Datatable.Inst.dtServant[idServant].BaseServantExp;
		}

		return (int)ErrorInt(idServant);
	}

	/// <summary>
	/// Rarities below 3 return 0 without logging. Otherwise it reports which arousal level lies
	/// strictly between startLevel and endLevel, testing arousalLevel1 before arousalLevel2. With
	/// arousal levels 40 and 60: start 35 and end 45 give 1, start 55 and end 65 give 2, and start
	/// 40 and end 45 give neither. Neither crossed, or a missing rarity row, logs and returns 0.
	/// </summary>
	public static int GetServantaArousalByRarity(int startLevel, int endLevel, int rarity)
	{
		if (rarity < 3)
			return 0;

		if (Datatable.Inst.dtServantLevelInformation.ContainsKey(rarity))
		{
			var servantInfo = Datatable.Inst.dtServantLevelInformation[rarity];
			if (startLevel < servantInfo.arousalLevel1 && servantInfo.arousalLevel1 < endLevel)
				return 1;

			if (startLevel < servantInfo.arousalLevel2 && servantInfo.arousalLevel2 < endLevel)
				return 2;
		}

		return (int)ErrorInt(startLevel, endLevel, rarity);	
	}

	/// <summary>
	/// Checks the servant table but then indexes dtServantArousal directly, so the same ID must
	/// exist there too. An unknown servant returns null without logging.
	/// </summary>
	public static _Datatable.ServantArousal GetServantArousal(int idServant)
	{
		if(!Datatable.Inst.dtServant.ContainsKey(idServant))
			return null;

		return Datatable.Inst.dtServantArousal[idServant];
	}

	public static int GetServantaArousalByID(int startLevel, int endLevel, int idServant)
	{
		if (Datatable.Inst.dtServant.ContainsKey(idServant))
		{
			return GetServantaArousalByRarity(startLevel, endLevel, Datatable.Inst.dtServant[idServant].Card_Rarity);
		}

		return ErrorInt(startLevel, endLevel, idServant);
	}

	public static int GetServantaArousalByUID(int startLevel, int endLevel, long uidServant)
	{
		if (LSHandler.Inst.servants.ContainsKey(uidServant))
		{
			return GetServantaArousalByID(startLevel, endLevel, LSHandler.Inst.servants[uidServant].idServant);
		}

		return ErrorInt(startLevel, endLevel, uidServant);	
	}
	#endregion

	#region Voice/Story
	/// <summary>
	/// The voice actor comes from the servant's type row, not the servant row. A missing servant or
	/// a missing type row both log the servant ID and return an empty string.
	/// </summary>
	public static string GetServantVoiceActorByID(int idServant)
	{
		if (!Datatable.Inst.dtServant.ContainsKey(idServant))
		{
			return (string)ErrorString(idServant);
		}

		if (!Datatable.Inst.dtServantType.ContainsKey(Datatable.Inst.dtServant[idServant].typeID))
		{
			return (string)ErrorString(idServant);
		}

		return Datatable.Inst.dtServantType[Datatable.Inst.dtServant[idServant].typeID].ServantVoice;
	}

	/// <summary>
	/// Picks one entry from the type's semicolon-separated StoryVoice list. When the story text has
	/// a servant list, the servant must appear in it and its mapped index is used. When the story
	/// text has no list, index 0 is used. With StoryVoice "A;B;C", index 2 returns "C" and index 3
	/// returns null. The type row is indexed directly, so the servant's typeID must exist in
	/// dtServantType.
	/// </summary>
	public static string GetServantStoryVoiceActorByServantIDAndTextID( int idServant, int storyTextid )
	{
		int voiceIndex = 0;
		if( !Datatable.Inst.dtServant.ContainsKey( idServant ) )
		{
			return ( string )ErrorString( idServant );
		}

		if( Datatable.Inst.dtStoryServantList.ContainsKey( storyTextid ) )
		{
			if( Datatable.Inst.dtStoryServantList[storyTextid].dtServantVoiceIndex.ContainsKey( idServant ) )
			{
				voiceIndex = Datatable.Inst.dtStoryServantList[storyTextid].dtServantVoiceIndex[idServant];
			}
			else
			{
				// A story that lists servants but not this one yields null rather than falling
				// back to index 0.
				return null;
			}
		}

		string[] servantStoryVoiceArray = Datatable.Inst.dtServantType[Datatable.Inst.dtServant[idServant].typeID].StoryVoice.Split( ';' );

		if( voiceIndex < servantStoryVoiceArray.Length )
			return servantStoryVoiceArray[voiceIndex];

		return null;
	}

	/// <summary>
	/// Returns a new list built from the story's ID list, so callers can change it without touching
	/// the table. storyid is indexed directly and must exist.
	/// </summary>
	public static List<int> GetStoryServantList(int storyid)
    {
		var result = new List<int>(Datatable.Inst.dtStoryServantList[storyid]._servantIdList);
		return result;
	}

	public static string GetServantVoiceActorByUID(long uidServant)
	{
		if (LSHandler.Inst.servants.ContainsKey(uidServant))
			return GetServantVoiceActorByID (LSHandler.Inst.servants [uidServant].idServant);

		return (string)ErrorString(uidServant);
	}
	#endregion

	#region Change
	/// <summary>
	/// Condition_LevelMax 0 passes unconditionally. A value of 1 requires the servant's iLV to
	/// equal its fullMaxLevel. Any other value, an unknown UID or an unknown change ID returns
	/// false.
	/// </summary>
	public static bool GetCheckLevelCondition(long uidServant, int idServantChange)
	{
		if (LSHandler.Inst.servants.ContainsKey(uidServant) && Datatable.Inst.dtServantChange.ContainsKey(idServantChange))
		{
			var hostServant = LSHandler.Inst.servants[uidServant];
			var targetServantChangeData = Datatable.Inst.dtServantChange[idServantChange];
			if (targetServantChangeData.Condition_LevelMax == 0)
				return true;

			if (targetServantChangeData.Condition_LevelMax == 1 && hostServant.iLV == hostServant.fullMaxLevel)
				return true;
		}
		return false;

	}

	/// <summary>
	/// Same shape as the level check. A value of 0 passes; a value of 1 requires the servant not to
	/// be of the EXPJoker type and its iFusion to equal maxFusion.
	/// </summary>
	public static bool GetCheckFusionCondition(long uidServant, int idServantChange)
	{
		if (LSHandler.Inst.servants.ContainsKey(uidServant) && Datatable.Inst.dtServantChange.ContainsKey(idServantChange))
		{
			var hostServant = LSHandler.Inst.servants[uidServant];
			var targetServantChangeData = Datatable.Inst.dtServantChange[idServantChange];

			if (targetServantChangeData.Condition_fusionMax == 0)
				return true;

			if (targetServantChangeData.Condition_fusionMax == 1 && hostServant.type != (int)ServantType.EXPJoker && hostServant.iFusion == hostServant.maxFusion)
				return true;
		}
		return false;
	}
	#endregion

	#endregion

	#region Expedition
	/// <summary>
	/// Enemy rows are keyed by string IDs. This getter and the ones below log and return 0 or an
	/// empty string on a miss.
	/// </summary>
	public static int GetEnemyLevel(string idEnemy)
	{
		if (Datatable.Inst.dtEnemy.ContainsKey(idEnemy))
		{
			return Datatable.Inst.dtEnemy[idEnemy].Level;
		}

		return (int)ErrorInt(idEnemy);
	}

	public static int GetEnemyType(string idEnemy)
	{
		if (Datatable.Inst.dtEnemy.ContainsKey(idEnemy))
		{
			return Datatable.Inst.dtEnemy[idEnemy].EnemyType;
		}

		return (int)ErrorInt(idEnemy);
	}

	public static int GetEnemyHP(string idEnemy)
	{
		if (Datatable.Inst.dtEnemy.ContainsKey(idEnemy))
		{
			return Datatable.Inst.dtEnemy[idEnemy].HP;
		}

		return (int)ErrorInt(idEnemy);
	}

	public static int GetEnemyATK(string idEnemy)
	{
		if (Datatable.Inst.dtEnemy.ContainsKey(idEnemy))
		{
			return Datatable.Inst.dtEnemy[idEnemy].ATK;
		}

		return (int)ErrorInt(idEnemy);
	}

	public static int GetEnemyCost(string idEnemy)
	{
		if (Datatable.Inst.dtEnemy.ContainsKey(idEnemy))
		{
			return Datatable.Inst.dtEnemy[idEnemy].MPCost;
		}

		return (int)ErrorInt(idEnemy);
	}

	/// <summary>
	/// The name comes from the servant row the enemy points to, so both the enemy and its ServantID
	/// must exist.
	/// </summary>
	public static string GetEnemyName(string idEnemy)
	{
		if (Datatable.Inst.dtEnemy.ContainsKey(idEnemy))
		{
			if (Datatable.Inst.dtServant.ContainsKey(Datatable.Inst.dtEnemy[idEnemy].ServantID))
			{
				return Datatable.Inst.dtServant[Datatable.Inst.dtEnemy[idEnemy].ServantID].Name;
			}
		}

		return (string)ErrorString(idEnemy);
	}

	public static int GetEnemyServantID(string idEnemy)
	{
		if (Datatable.Inst.dtEnemy.ContainsKey(idEnemy))
		{
			return Datatable.Inst.dtEnemy[idEnemy].ServantID;
		}

		return (int)ErrorInt(idEnemy);
	}

	#region Exceptional
	public static int GetExceptionalType(string idEnemy)
	{
		if (Datatable.Inst.dtEnemy.ContainsKey(idEnemy))
		{
			return Datatable.Inst.dtEnemy[idEnemy].BossType;
		}
		return (int)ErrorInt(idEnemy);
	}

	/// <summary>
	/// dtBossStatus is a two-level map, first by boss type and then by level. Only the level is
	/// passed to the log on a miss. GetRaidBossIncreaseRatioHP reads the same table and column.
	/// </summary>
	public static double GetExceptionalIncreaseRatioHP(int type, int level)
	{
		if (Datatable.Inst.dtBossStatus.ContainsKey(type))
		{
			if (Datatable.Inst.dtBossStatus[type].ContainsKey(level))
			{
				return Datatable.Inst.dtBossStatus[type][level].IncRatio_HP;
			}
		}

		return (double)ErrorDouble(level);
	}

	public static double GetRaidBossIncreaseRatioHP(int type, int level)
	{
		if (Datatable.Inst.dtBossStatus.ContainsKey(type))
		{
			if (Datatable.Inst.dtBossStatus[type].ContainsKey(level))
			{
				return Datatable.Inst.dtBossStatus[type][level].IncRatio_HP;
			}
		}

		return (double)ErrorDouble(level);
	}

	public static double GetExceptionalIncreaseRatioATK(int type, int level)
	{
		if (Datatable.Inst.dtBossStatus.ContainsKey(type))
		{
			if (Datatable.Inst.dtBossStatus[type].ContainsKey(level))
			{
				return Datatable.Inst.dtBossStatus[type][level].IncRatio_ATK;
			}
		}

		return (double)ErrorDouble(level);
	}

	/// <summary>
	/// The same two-level lookup for MPCost; GetRaidBossMPCost below reads the same field.
	/// </summary>
	public static int GetExceptionalMPCost(int type, int level)
	{
		if (Datatable.Inst.dtBossStatus.ContainsKey(type))
		{
			if (Datatable.Inst.dtBossStatus[type].ContainsKey(level))
			{
				return Datatable.Inst.dtBossStatus[type][level].MPCost;
			}
		}

		return (int)ErrorInt(level);
	}

	public static int GetRaidBossMPCost(int type, int level)
	{
		if (Datatable.Inst.dtBossStatus.ContainsKey(type))
		{
			if (Datatable.Inst.dtBossStatus[type].ContainsKey(level))
			{
				return Datatable.Inst.dtBossStatus[type][level].MPCost;
			}
		}

		return (int)ErrorInt(level);
	}
	#endregion

	#endregion

	#region Item

	public static string GetItemImageName(int idItem)
	{
		if (Datatable.Inst.dtItem.ContainsKey(idItem))
		{
			return Datatable.Inst.dtItem[idItem].ThumbImage;
		}

		return (string)ErrorString(idItem);
	}

	public static string GetItemName(int idItem)
	{
		if (Datatable.Inst.dtItem.ContainsKey(idItem))
		{
			return Datatable.Inst.dtItem[idItem].Name;
		}

		return (string)ErrorString(idItem);
	}

	public static string GetItemDesc(int idItem)
	{
		if (Datatable.Inst.dtItem.ContainsKey(idItem))
		{
			return Datatable.Inst.dtItem[idItem].Desc;
		}

		return (string)ErrorString(idItem);
	}

	public static string GetItemDescEffect(int idItem)
	{
		if (Datatable.Inst.dtItem.ContainsKey(idItem))
		{
			return Datatable.Inst.dtItem[idItem].DescEffect;
		}

		return (string)ErrorString(idItem);
	}

	public static int GetItemAttribute(int idItem)
	{
		if (Datatable.Inst.dtItem.ContainsKey(idItem))
		{
			return Datatable.Inst.dtItem[idItem].Attribute;
		}

		return (int)ErrorInt(idItem);
	}

	public static int GetItemType(int idItem)
	{
		if (Datatable.Inst.dtItem.ContainsKey(idItem))
		{
			return Datatable.Inst.dtItem[idItem].Type;
		}

		return (int)ErrorInt(idItem);
	}

	public static int GetItemEffect(int idItem)
	{
		if (Datatable.Inst.dtItem.ContainsKey(idItem))
		{
			return Datatable.Inst.dtItem[idItem].Effect;
		}

		return (int)ErrorInt(idItem);	
	}

    public static bool GetItemPurify(int idItem)
    {
        if (Datatable.Inst.dtItem.ContainsKey(idItem))
        {
            // bPurify is numeric, and any nonzero value counts as true.
            return Datatable.Inst.dtItem[idItem].bPurify != 0;
        }
        return (bool)ErrorBool(idItem);
    }

    public static int GetItemPurifyPrice(int idItem)
    {
        if (Datatable.Inst.dtItem.ContainsKey(idItem))
        {
            return Datatable.Inst.dtItem[idItem].PurifyGoldPrice;
        }
        return (int)ErrorInt(idItem);
    }

    public static int GetItemPurifyValue(int idItem)
    {
        if (Datatable.Inst.dtItem.ContainsKey(idItem))
        {
            return Datatable.Inst.dtItem[idItem].PurifyValue;
        }
        return (int)ErrorInt(idItem);
    }


    /// <summary>
    /// Matches items by Type in dictionary enumeration order and returns their IDs; GetItemByType
    /// returns the rows themselves.
    /// </summary>
    public static List<int> GetItemIDByType(ItemType itemType)
	{
		var result = new List<int>();
        foreach (var item in Datatable.Inst.dtItem.Values)
        {
            if (item.Type == (int)itemType)
                result.Add(item.ID);
        }
        return result;
    }

	public static List<Item> GetItemByType(ItemType itemType)
	{
		var result = new List<Item>();
		foreach (var item in Datatable.Inst.dtItem.Values)
		{
			if (item.Type == (int)itemType)
				result.Add(item);
		}
		return result;
	}

	/// <summary>
	/// Returns the first item, in enumeration order, whose Effect equals effect. When several items
	/// share an effect, which one is returned depends on dictionary order.
	/// </summary>
	public static int		GetItemIDByEffect(int effect)
	{
		foreach (var item in Datatable.Inst.dtItem.Values)
		{
			if (item.Effect == effect)
				return item.ID;
		}

		return (int)ErrorInt(effect);
	}

	public static bool GetIsPeriodItem(int idItem)
	{
		if (Datatable.Inst.dtItem.ContainsKey(idItem))
		{
			return Datatable.Inst.dtItem[idItem].bPeriod != 0;
		}

		return ErrorBool(idItem);
	}


	// 사용하는 아이템네 유형이 다르기 때문에 
	public static bool GetIsUsableItem(int idItem)
	{
		if (Datatable.Inst.dtItem.ContainsKey(idItem))
		{
			// The effects listed first return false. The effects listed second, and every effect
			// value not named here, return true. An unknown item logs and returns false.
			switch ((ItemEffect)Datatable.Inst.dtItem[idItem].Effect)
			{
			case ItemEffect.None:
			case ItemEffect.ServantGift:
			case ItemEffect.SummonStone:
			case ItemEffect.FondForestLetter:
			case ItemEffect.FondForestBomb:
			case ItemEffect.RaidBossItem:
				return false;

			case ItemEffect.RegainAPRatio:
			case ItemEffect.RegainMPRatio:
			case ItemEffect.RegainAPAmount:
			case ItemEffect.RegainMPAmount:
			case ItemEffect.ServantSlot:
			case ItemEffect.FriendSlot:
			case ItemEffect.ServantEXP:
			case ItemEffect.LessonSpeed:
			case ItemEffect.ExploreSlot:
				return true;

			default:
				return true;
			}
		}

		return ErrorBool(idItem);
	}

	public static bool GetIsRecipeOutcomeItemID(int idItem)
	{
		return Datatable.Inst.dtRecipeItemIDSet.Contains(idItem);
	}

	/// <summary>
	/// A required energy of 1, 2 or 3 selects the matching altar-full flag on the user. Anything
	/// else, including the 0 returned for a non-summon-stone or unknown item, returns false.
	/// </summary>
	public static bool GetIsAbleSummon(int idItem)
	{
		int requiredEnergy = GetRequiredSummonEnergy(idItem);
		switch(requiredEnergy)
		{
		case 1:
			return LSHandler.Inst.user.isAltarEnergyFull1;
		case 2:
			return LSHandler.Inst.user.isAltarEnergyFull2;
		case 3:
			return LSHandler.Inst.user.isAltarEnergyFull3;
		}

		return false;
	}

	/// <summary>
	/// Only SummonStone items return a requirement, their Value truncated to int. Any other item,
	/// or an unknown one, logs and returns 0.
	/// </summary>
	public static int GetRequiredSummonEnergy(int idItem)
	{
		if (Datatable.Inst.dtItem.ContainsKey(idItem))
		{
			Item data = Datatable.Inst.dtItem[idItem];

			if (data.Effect == (int)ItemEffect.SummonStone)
				return (int)data.Value;
		}

		return (int)ErrorInt(4);
	}

	public static int GetItemGrade(int idItem)
	{
		if (Datatable.Inst.dtItem.ContainsKey(idItem))
		{
			return Datatable.Inst.dtItem[idItem].ItemGrade;
		}

		return (int)ErrorInt(idItem);
	}

	public static int GetItemAltarRarity(int idItem)
	{
		if (Datatable.Inst.dtItem.ContainsKey(idItem))
		{
			return Datatable.Inst.dtItem[idItem].AltarRarity;
		}

		return (int)ErrorInt(idItem);
	}


	/// <summary>
	/// A grade of zero or less returns every recipe. Otherwise it concatenates the recipes of
	/// grades 1 through grade, each block in table enumeration order, so grade 3 scans the recipe
	/// table three times.
	/// </summary>
	public static List<Recipe> GetUseableRecipe(int grade)
	{
		List<Recipe> result = new List<Recipe>();
		
		if(grade <= 0)
		{
			//ALL
			return Datatable.Inst.dtRecipe.Values.ToList();
		}

		for (int i = 1; i <= grade; ++i)
		{
			result.AddRange(GetRecipeByGrade(i));
		}

		return result;
	}

	/// <summary>
	/// Exact match on LessonGrade; non-positive grades return an empty list.
	/// </summary>
	public static List<Recipe> GetRecipeByGrade(int grade)
	{
		List<Recipe> result = new List<Recipe>();

		if(grade <= 0)
			return result;

		foreach (var data in Datatable.Inst.dtRecipe.Values)
		{
			if (data.LessonGrade == grade)
			{
				result.Add(data);
			}
		}
		return result;
	}

	public static int GetRecipeOutcomeItemID(int idRecipe)
	{
		if (Datatable.Inst.dtRecipe.ContainsKey(idRecipe))
		{
			return Datatable.Inst.dtRecipe[idRecipe].Item_ID;
		}

		return (int)ErrorInt(idRecipe);
	}

	public static int GetRecipeOutcomeItemCount(int idRecipe)
	{
		if (Datatable.Inst.dtRecipe.ContainsKey(idRecipe))
		{
			return Datatable.Inst.dtRecipe[idRecipe].Item_Count;
		}

		return (int)ErrorInt(idRecipe);
	}

	/// <summary>
	/// Each recipe has three material slots held in separate columns; the _0, _1 and _2 ID and
	/// count getters below each read one of them.
	/// </summary>
	public static int GetRecipeMaterialItem_0_ID(int idRecipe)
	{
		if (Datatable.Inst.dtRecipe.ContainsKey(idRecipe))
		{
			return Datatable.Inst.dtRecipe[idRecipe].Material_0_ID;
		}

		return (int)ErrorInt(idRecipe);
	}

	public static int GetRecipeMaterialItem_1_ID(int idRecipe)
	{
		if (Datatable.Inst.dtRecipe.ContainsKey(idRecipe))
		{
			return Datatable.Inst.dtRecipe[idRecipe].Material_1_ID;
		}

		return (int)ErrorInt(idRecipe);
	}

	public static int GetRecipeMaterialItem_2_ID(int idRecipe)
	{
		if (Datatable.Inst.dtRecipe.ContainsKey(idRecipe))
		{
			return Datatable.Inst.dtRecipe[idRecipe].Material_2_ID;
		}

		return (int)ErrorInt(idRecipe);
	}

	public static int GetRecipeMaterialItem_0_Count(int idRecipe)
	{
		if (Datatable.Inst.dtRecipe.ContainsKey(idRecipe))
		{
			return Datatable.Inst.dtRecipe[idRecipe].Material_0_Count;
		}

		return (int)ErrorInt(idRecipe);
	}

	public static int GetRecipeMaterialItem_1_Count(int idRecipe)
	{
		if (Datatable.Inst.dtRecipe.ContainsKey(idRecipe))
		{
			return Datatable.Inst.dtRecipe[idRecipe].Material_1_Count;
		}

		return (int)ErrorInt(idRecipe);
	}

	public static int GetRecipeMaterialItem_2_Count(int idRecipe)
	{
		if (Datatable.Inst.dtRecipe.ContainsKey(idRecipe))
		{
			return Datatable.Inst.dtRecipe[idRecipe].Material_2_Count;
		}

		return (int)ErrorInt(idRecipe);
	}

	public static int GetRecipeInstantCraft(int idRecipe)
	{
		if (Datatable.Inst.dtRecipe.ContainsKey(idRecipe))
		{
			return Datatable.Inst.dtRecipe[idRecipe].InstantCraft;
		}

		return (int)ErrorInt(idRecipe);
	}
    
	#endregion

    #region Shop

    public static int GetItemPriceCrystal(int idItem)
	{
		if (Datatable.Inst.dtItem.ContainsKey(idItem))
		{
			return Datatable.Inst.dtItem[idItem].Price_Crystal;
		}

		return ErrorInt(idItem);
	}

	public static int GetItemPriceGold(int idItem)
	{
		if (Datatable.Inst.dtItem.ContainsKey(idItem))
		{
			return Datatable.Inst.dtItem[idItem].Price_Gold;
		}

		return ErrorInt(idItem);
	}

	#endregion

	#region Mileage
	public static string GetMileageImageName(int idMileage)
	{
		if (Datatable.Inst.dtMileage.ContainsKey(idMileage))
		{
			return Datatable.Inst.dtMileage[idMileage].ThumbImage;
		}

		return (string)ErrorString(idMileage);
	}

	public static string GetMileagePointName(int idMileage)
	{
		if (Datatable.Inst.dtMileage.ContainsKey(idMileage))
		{
			return Datatable.Inst.dtMileage[idMileage].PointName;
		}

		return (string)ErrorString(idMileage);
	}

	public static string GetMileageEventName(int idMileage)
	{
		if (Datatable.Inst.dtMileage.ContainsKey(idMileage))
		{
			return Datatable.Inst.dtMileage[idMileage].EventName;
		}

		return (string)ErrorString(idMileage);
	}
	#endregion

	
	#region Quest

	#region Spot
	public static string GetSpotName(int idSpot)
	{
		if (Datatable.Inst.dtSpot.ContainsKey(idSpot))
		{
			return Datatable.Inst.dtSpot[idSpot].Name;
		}

		return (string)ErrorString(idSpot);
	}

	public static int GetAreaIDByStoryTextID(int storyTextID)
	{
		if (Datatable.Inst.dtStoryText.ContainsKey(storyTextID))
		{
			foreach (var spot in Datatable.Inst.dtSpot)
				if (spot.Value.ClearDialog == storyTextID)
					return Datatable.Inst.dtZone[spot.Value.ZoneID].AreaID;
		}

		return (int)ErrorInt(storyTextID);
	}

	public static int GetZoneIDBySpot(int idSpot)
	{
		if (Datatable.Inst.dtSpot.ContainsKey(idSpot))
		{
			return Datatable.Inst.dtSpot[idSpot].ZoneID;
		}

		return (int)ErrorInt(idSpot);
	}

	public static string GetBattleImageNameBySpotID(int idSpot)
	{
		if (Datatable.Inst.dtSpot.ContainsKey(idSpot))
		{
			return Datatable.Inst.dtSpot[idSpot].BattleAreaImage;
		}

		return (string)ErrorString(idSpot);
	}

	public static string GetBossID(int idSpot)
	{
		if (Datatable.Inst.dtSpot.ContainsKey(idSpot))
		{
			return Datatable.Inst.dtSpot[idSpot].Boss;
		}

		return (string)ErrorString(idSpot);
	}

	public static int GetClearDialog(int idSpot)
	{
		if (Datatable.Inst.dtSpot.ContainsKey(idSpot))
		{
			return Datatable.Inst.dtSpot[idSpot].ClearDialog;
		}

		return (int)ErrorInt(idSpot);
	}
	#endregion
	#endregion


	#region ItemShop
	/// <summary>
	/// Listings whose OnService is not 1 are treated like missing ones: they are logged and
	/// returned as null.
	/// </summary>
	public static ItemShop GetItemShop(int idShop)
	{
		if (Datatable.Inst.dtItemShop.ContainsKey(idShop))
		{
			if (Datatable.Inst.dtItemShop[idShop].OnService == 1)
				return Datatable.Inst.dtItemShop[idShop];
		}

		return (ItemShop)ErrorObject(idShop);
	}

	/// <summary>
	/// Finds the same Item_ID and Item_Quantity listed in the other currency. For a TYPE_CASH
	/// listing it takes the first match with Price_Gold above 0; otherwise the first match with
	/// Price_Crystal above 0. The scan does not check OnService and includes the source listing
	/// itself. Returns null when the source listing is unavailable or nothing matches.
	/// </summary>
	public static ItemShop	GetPairItemShop(int idShop)
	{
		var itemShop = GetItemShop(idShop);
		if (itemShop != null)
		{
			bool isCrystalShop = itemShop.CurrencyType == CURRENCY_TYPE.TYPE_CASH;

			foreach (var kvp in Datatable.Inst.dtItemShop)
			{
				if (kvp.Value.Item_ID == itemShop.Item_ID && kvp.Value.Item_Quantity == itemShop.Item_Quantity)
				{
					if (isCrystalShop)
					{
						if (kvp.Value.Price_Gold > 0)
							return kvp.Value;
					}
					else
					{
						if (kvp.Value.Price_Crystal > 0)
							return kvp.Value;
					}
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Returns the first listing for the item in enumeration order, whatever its OnService value.
	/// </summary>
	public static ItemShop GetItemShopByIDItem(int idItem)
	{
		foreach(var data in Datatable.Inst.dtItemShop)
		{
			if(data.Value.Item_ID == idItem)
			{
				return data.Value;
			}
		}

		return (ItemShop)ErrorObject(idItem);
	}
	#endregion

	#region IAP
	/// <summary>
	/// Finds the first charge row whose GoogleProductID equals the string, using ordinal
	/// comparison, and returns the price column chosen by type. Only Won, Dollar and Yen are
	/// handled; other types, or no matching row, log and return 0.
	/// </summary>
	public static double GetPriceByGoogleProductID(string prodouctID, PriceType type)
	{
		var targetCrystalCharge = Datatable.Inst.dtCrystalCharge.Values.FirstOrDefault(data => 
			data.GoogleProductID == prodouctID);

		if(targetCrystalCharge != null)
		{
			switch(type)
			{
			case PriceType.Won:
				return targetCrystalCharge.PriceWon;
			case PriceType.Dollar:
				return targetCrystalCharge.PriceDollar;
			case PriceType.Yen:
				return targetCrystalCharge.PriceYen;
			}
		}	

		return (double)ErrorDouble(prodouctID, type);	
	}

	/// <summary>
	/// Same lookup, matching on the AppleProductID field instead.
	/// </summary>
	public static double GetPriceByAppleProductID(string prodouctID, PriceType type)
	{
		var targetCrystalCharge = Datatable.Inst.dtCrystalCharge.Values.FirstOrDefault(data => 
			data.AppleProductID == prodouctID);

		if(targetCrystalCharge != null)
		{
			switch(type)
			{
			case PriceType.Won:
				return targetCrystalCharge.PriceWon;
			case PriceType.Dollar:
				return targetCrystalCharge.PriceDollar;
			case PriceType.Yen:
				return targetCrystalCharge.PriceYen;
			}
		}	

		return (double)ErrorDouble(prodouctID, type);
	}
	#endregion

	#region FondForest
	/// <summary>
	/// Clamps level to the highest minigame key so levels past the table reuse the top row: with
	/// keys 1 to 10, level 14 reads row 10. Levels below the smallest key, or levels that fall in a
	/// gap between keys, log and return 0.
	/// </summary>
	public static int GetRewardFond(int level)
	{
		// Starts from 0, so an empty table, or one with only negative keys, clamps every level to
		// at most 0.
		int max = 0;
		foreach (var forest in Datatable.Inst.dtFondForestMiniGame)
			if (max < forest.Key)
				max = forest.Key;
		
        level = Mathf.Min(level, max);

		if (Datatable.Inst.dtFondForestMiniGame.ContainsKey(level))
		{
			return Datatable.Inst.dtFondForestMiniGame[level].RWD_Fond;
		}

		return (int)ErrorInt(level);
	}

	/// <summary>
	/// Clamps with Keys.Max(), which throws InvalidOperationException on an empty table. A level
	/// with no row logs and returns speed 1.
	/// </summary>
	public static float GetFondForestGameSpeed(int level)
	{
        level = Mathf.Min(level, Datatable.Inst.dtFondForestMiniGame.Keys.Max());

		if (Datatable.Inst.dtFondForestMiniGame.ContainsKey(level))
		{
			return (float)Datatable.Inst.dtFondForestMiniGame[level].GameSpeed;
		}

		ErrorInt(level);
		return 1f;
	}

	/// <summary>
	/// Same clamping; a miss logs and falls back to 20. GetFondForestGameMaxGauge uses the same
	/// fallback.
	/// </summary>
	public static float GetFondForestGameMinGauge(int level)
	{
        level = Mathf.Min(level, Datatable.Inst.dtFondForestMiniGame.Keys.Max());
        
		if (Datatable.Inst.dtFondForestMiniGame.ContainsKey(level))
		{
			return (float)Datatable.Inst.dtFondForestMiniGame[level].GameRangeMin;
		}

		ErrorInt(level);
		return 20f;
	}

	public static float GetFondForestGameMaxGauge(int level)
	{
        level = Mathf.Min(level, Datatable.Inst.dtFondForestMiniGame.Keys.Max());

		if (Datatable.Inst.dtFondForestMiniGame.ContainsKey(level))
		{
			return (float)Datatable.Inst.dtFondForestMiniGame[level].GameRangeMax;
		}

		ErrorInt(level);
		return 20f;
	}

	public static FondForestPrice GetFondForestPrice(FondForestType fondForestType)
	{
		if (Datatable.Inst.dtFondForestPrice.ContainsKey((int)fondForestType))
		{
			return Datatable.Inst.dtFondForestPrice[(int)fondForestType];
		}

		return (FondForestPrice)ErrorObject(fondForestType);	
	}

	/// <summary>
	/// Converts Renew_sec to milliseconds, so 3600 gives 3,600,000.
	/// </summary>
	public static long GetFondForestRefreshMilli(FondForestType fondForestType)
	{
		if (Datatable.Inst.dtFondForestPrice.ContainsKey((int)fondForestType))
		{
			return Datatable.Inst.dtFondForestPrice[(int)fondForestType].Renew_sec * 1000;
		}

		return (long)ErrorInt(fondForestType);	
	}

	public static int GetFondForestServantID(int idFondForest)
	{
		if (Datatable.Inst.dtFondReward.ContainsKey(idFondForest))
		{
			return Datatable.Inst.dtFondReward[idFondForest].Servant_ID;
		}
		return (int)ErrorInt(idFondForest);	
	}

	public static int GetFondMax(int idFondForest)
	{
		if (Datatable.Inst.dtFondReward.ContainsKey(idFondForest))
		{
			return Datatable.Inst.dtFondReward[idFondForest].Fond_Max;
		}
		return (int)ErrorInt(idFondForest);	
	}

	/// <summary>
	/// Returns the first forest row that shares the reward row's NumGroup. No match, like an
	/// unknown reward ID, logs and returns null.
	/// </summary>
	public static FondForest GetFondForest(int idFondReward)
	{
		if (!Datatable.Inst.dtFondReward.ContainsKey(idFondReward))
		{
			ErrorObject(idFondReward);
			return null;
		}

		foreach (var data in Datatable.Inst.dtFondForest)
		{
			if (data.Value.NumGroup == Datatable.Inst.dtFondReward[idFondReward].NumGroup)
			{
				return data.Value;
			}
		}

		ErrorObject(idFondReward);
		return null;
	}

	// return 0~4
	public static int GetFondLevel(int currentFond, int maxFond)
	{
		// ratio is the filled fraction, and the level steps up at each of the four GameSetting
		// ratios, with each bound exclusive. With thresholds 0.25, 0.5, 0.75 and 1.0, a value of
		// 60 out of 100 gives 0.6, which is below Ratio3, so level 2. With maxFond 0, a positive
		// currentFond gives Infinity and 0/0 gives NaN; both fail every comparison and land on 4.
		double ratio = (double)currentFond / (double)maxFond;

		if (ratio < GameSetting.Inst.FondForestLevelRatio1)
			return 0;

		if (ratio < GameSetting.Inst.FondForestLevelRatio2)
			return 1;

		if (ratio < GameSetting.Inst.FondForestLevelRatio3)
			return 2;

		if (ratio < GameSetting.Inst.FondForestLevelRatio4)
			return 3;

		return 4;
	}

	// 폰드포레스트에서 얻을 수 있는 서번트들
	public static List<int> GetFondForestRewardServants()
	{
		// First gathers the groups that have at least one forest row with nonzero Prob. It then
		// collects the servant IDs of reward rows in those groups whose servant exists. The
		// HashSet drops duplicates, and the order of the returned list is unspecified.
		HashSet<int> retVal = new HashSet<int>();

		HashSet<int> groupNum = new HashSet<int>();
		foreach(var data in Datatable.Inst.dtFondForest)
		{
			if(data.Value.Prob != 0)
				groupNum.Add(data.Value.NumGroup);
		}

		foreach(var data in Datatable.Inst.dtFondReward)
		{
			if (groupNum.Contains(data.Value.NumGroup) && Datatable.Inst.dtServant.ContainsKey(data.Value.Servant_ID))
				retVal.Add(data.Value.Servant_ID);
		}

		return retVal.ToList();
	}
	#endregion

	#region Language

	/// <summary>
	/// 입력한 언어 타입에 대한 CI 정보 리스트를 반환한다.
	/// </summary>
	/// <param name="languageType">언어 타입</param>
	/// <returns>전체 CI 정보</returns>
	public static List<CI> GetCIData(string languageType)
	{
		// Matches LanguageType by exact string, then orders the results by ascending ID.
		List<CI> retVal = Datatable.Inst.dtCI.Values.ToList().FindAll((CI oneCIData) => {
			return oneCIData.LanguageType == languageType;
		});

		retVal.Sort(sortByCISortNum);

		return retVal;
	}

	/// <summary>
	/// 현재 언어 데이터를 반환한다.
	/// </summary>
	/// <returns>현재 언어 데이터</returns>
	public static Language GetCurrentLanguage()
	{
		// Matches the UI's current language type against the ID-sorted language list, so the
		// lowest ID wins when types repeat. Null means no row matches.
		string languageType = LSUIHandler.Inst.language.GetLanguageType();

		List<Language> language = GetLanguageDataList();
		for (int index = 0; index < language.Count; ++index)
		{
			if(language[index].LanguageType == languageType)
			{
				return language[index]; 
			}
		}

		return null;
	}

	/// <summary>
	/// A missing language logs and returns an empty string; GetCurrentLanguageOfficialHomePage
	/// below behaves the same way.
	/// </summary>
	public static string GetCurrentLanguageGameInquiryAddress()
	{
		Language language = GetCurrentLanguage();
		if (language == null)
			return ErrorString( "Not Found Language" );
		return language.GameInquiryAddress;
	}

	public static string GetCurrentLanguageOfficialHomePage()
	{
		Language language = GetCurrentLanguage();
		if (language == null)
			return ErrorString( "Not Found Language" );
		return language.OfficialHomePage;
	}

	/// <summary>
	/// 언어 정보 ID 리스트를 반환한다.
	/// </summary>
	/// <returns>ID 리스트</returns>
	public static List<int> GetLanguageIDList()
	{
		List<int> retVal = Datatable.Inst.dtLanguage.Keys.ToList();
		if(retVal == null)
		{
			return new List<int>();
		}

		// Ascending order here gives GetLanguageDataList, and through it GetCurrentLanguage, the
		// languages in ID order.
		retVal.Sort();

		return retVal;
	}

	/// <summary>
	/// ID 순으로 정렬된 language 정보 리스트를 반환한다.
	/// </summary>
	/// <returns>ID에 따라 정렬된 리스트</returns>
	public static List<Language> GetLanguageDataList()
	{
		List<int> indexList = GetLanguageIDList();
		List<Language> retVal = new List<Language>();
		for (int index = 0; index < indexList.Count; ++index )
		{
			// ID가 들어있는지 확인
			if( ! Datatable.Inst.dtLanguage.ContainsKey(indexList[index]) )
			{
				continue;
			}

			retVal.Add( Datatable.Inst.dtLanguage[indexList[index]] );
		}

		return retVal;
	}

	#endregion

	#region Country

	public static List<Country> GetCountryDataList()
	{
		// Copies every country into a new list before sorting by name, so sorting leaves the table
		// untouched.
		List<Country> retVal = new List<Country>(Datatable.Inst.dtCountry.Values);
		retVal.Sort(sortByCountryName);

		return retVal;
	}

	public static bool GetCurrentCountUseVideoAD()
	{
		// The user's locale is uppercased with ToUpper before lookup, so it matches only country
		// keys stored in upper case.
		return GetCountryUseVideoAD(LSHandler.Inst.user.sLocaleNotNull.ToUpper());
	}

	/// <summary>
	/// Unknown country codes default to true. A known country allows video ads only when UseVideoAD
	/// is nonzero.
	/// </summary>
	static bool GetCountryUseVideoAD(string countryCode)
	{
		if (Datatable.Inst.dtCountry.ContainsKey(countryCode))
		{
			return Datatable.Inst.dtCountry[countryCode].UseVideoAD != 0;
		}
		
		return true;
	}
	#endregion


	#region StoryAction

	/// <summary>
	/// Splits the story text's Action field on ';'. An unknown ID yields an empty array, while an
	/// empty Action yields one empty string.
	/// </summary>
	public static string[] GetStoryActionDatas(int idStoryText)
	{
		var actions = new List<string>();
		if (Datatable.Inst.dtStoryText.ContainsKey(idStoryText))
		{
			actions.AddRange(Datatable.Inst.dtStoryText[idStoryText].Action.Split(';'));
		}

		return actions.ToArray();
	}

	#endregion

	#region Voice

	////////-------- Voice -----------//////

	//Voice의 ID는 servantID 혹은 npcID
	static Voice	GetVoice(int idServant)
	{
		// Tries idServant as a voice key first. If that fails and it is a servant ID, it retries
		// with the servant's typeID, so servants of the same type share one voice row. Returns
		// null when neither key exists.
		if (!Datatable.Inst.dtVoice.ContainsKey(idServant))
		{
			if (Datatable.Inst.dtServant.ContainsKey(idServant))
				idServant = Datatable.Inst.dtServant[idServant].typeID;
		}

		if (Datatable.Inst.dtVoice.ContainsKey(idServant))
		{
			return Datatable.Inst.dtVoice[idServant];
		}

		return null;
	}

	public static bool GetIsServantVoiceByUID(long uidServant, VoiceType voiceType, params VoiceType[] voiceTypes)
	{
		if (!LSHandler.Inst.servants.ContainsKey(uidServant))
		{
			return (bool)ErrorBool(false);
		}

		return GetIsServantVoiceByID(LSHandler.Inst.servants[uidServant].idServant, voiceType, voiceTypes);
	}


	/// <summary>
	/// True if the primary voice type or any of the extra types has a voice, stopping at the first
	/// hit. With no voice row, returns false without logging.
	/// </summary>
	public static bool GetIsServantVoiceByID(int idServant, VoiceType voiceType, params VoiceType[] voiceTypes)
	{
		var data = GetVoice(idServant);

		if (data == null)
			return false;

		if (data.IsExistServantVoice(voiceType))
			return true;

		for (int i = 0; i < voiceTypes.Length; ++i)
		{
			if (data.IsExistServantVoice(voiceTypes[i]))
				return true;
		}

		return false;
	}

	/// <summary>
	/// Returns a new array, which is empty when there is no voice row or no voice of that type.
	/// </summary>
	public static ServantVoice[] GetAllServantVoiceByType(int idServant, VoiceType voiceType)
	{
		var voice = GetVoice(idServant);

		if (voice != null)
		{
			if (voice.IsExistServantVoice(voiceType))
			{
				return voice.GetServantVoice(voiceType).ToArray();
			}
		}

		return new ServantVoice[0];
	}

	/// <summary>
	/// Random.Range with int arguments excludes the upper bound, so every voice can be picked. A
	/// single voice is returned directly, and none gives null.
	/// </summary>
	public static ServantVoice GetRandomServantVoiceByType(int idServant, VoiceType voiceType)
	{
		var servantVoices = GetAllServantVoiceByType(idServant, voiceType);

		ServantVoice servantVoice = null;
		if (servantVoices.Length > 0)
		{
			if (servantVoices.Length > 1)
			{
				servantVoice = servantVoices[UnityEngine.Random.Range(0, servantVoices.Length)];
			}
			else if (servantVoices.Length > 0)
			{
				servantVoice = servantVoices[0];
			}
		}

		return servantVoice;
	}

	/// <summary>
	/// Concatenates voices in ascending order of VoiceType's underlying values, the order
	/// Enum.GetValues returns.
	/// </summary>
	public static ServantVoice[] GetAllServantVoice(int idServant)
	{
		var result = new List<ServantVoice>();
		
		foreach (VoiceType voiceType in Enum.GetValues(typeof(VoiceType)))
		{
			var targetVoices = GetAllServantVoiceByType(idServant, voiceType);

			result.AddRange(targetVoices);
		}

		return result.ToArray();
	}

	/// <summary>
	/// Builds PlatformServantVoicePath + ServantID + ".asb": path "voice/" and ServantID 120 give
	/// "voice/120.asb". A null voice gives an empty string.
	/// </summary>
	public static string	GetServantVoicePath(ServantVoice servantVoice)
	{
		if(servantVoice == null)
			return String.Empty;

		return LSUIHandler.Inst.StringBuilderAppendFormat("{0}{1}.asb",
			GameSetting.Inst.PlatformServantVoicePath, servantVoice.ServantID);
	}

	/// <summary>
	/// A story line counts as voiced when ResourceManager's resfiles contains rawVoicePath followed
	/// by the path from GetStoryVoicePath.
	/// </summary>
	public static bool	IsUseStoryVoice(int idStoryText)
	{
		if (ResourceManager.Inst.resfiles.ContainsKey(AL.ResourceManager.rawVoicePath + GetStoryVoicePath(idStoryText)))
			return true;
		else
			return false;
	}

	public static string GetStoryVoicePath(int idStoryText)
	{
		return LSUIHandler.Inst.StringBuilderAppendFormat("{0}{1}.asb", GameSetting.Inst.PlatformStoryVoicePath, idStoryText);
	}



	public static string GetServantVoiceCaptionByUID(long uidServant, VoiceType voiceType)
	{
		if (!LSHandler.Inst.servants.ContainsKey(uidServant))
		{
			return (string)ErrorString(uidServant);
		}

		return GetServantVoiceCaptionByID(LSHandler.Inst.servants[uidServant].idServant, voiceType);
	}

	/// <summary>
	/// Picks a random voice of the type on each call, so repeated calls can return different
	/// captions. No voice gives an empty string without logging.
	/// </summary>
	public static string GetServantVoiceCaptionByID(int idServant, VoiceType voiceType)
	{
		ServantVoice servantVoice = GetRandomServantVoiceByType(idServant, voiceType); 
		if (servantVoice != null)
		{
			return servantVoice.Caption;
		}

		return string.Empty;
	}
	#endregion

	#region HomePopup

	/// <summary>
	/// Keeps popups whose Level is at most the given level and whose Days is either 0 or less or
	/// exactly equal to days. For days 3 and level 10, it keeps Level 5/Days 0 and Level 5/Days 3
	/// but drops Level 5/Days 2 and Level 12/Days 0.
	/// </summary>
	public static List<_Datatable.HomePopup> GetAvailableHomePopup(int days, int level)
	{
		return Datatable.Inst.dtHomePopup.Values.ToList()
		.FindAll((_Datatable.HomePopup oneHomePopup) => {
			if(oneHomePopup.Level <= level)
			{
				if(oneHomePopup.Days <= 0 || oneHomePopup.Days == days)
					return true;
			}
			return false;
		});
	}
	#endregion

	#region Lottery

	/// <summary>
	/// Builds one reward per ether-summon row of the given type, in table enumeration order,
	/// through MakeReward's type-specific value handling.
	/// </summary>
	public static List<LSHandler.Reward> GetEtheSummonRewList(int SummonType)
	{
		List<LSHandler.Reward> result = new List<LSHandler.Reward>();

		foreach(var item in Datatable.Inst.dtEtherSummonRwdList)
		{
			if (item.Value.EtherSummonType == SummonType)
				result.Add(MakeReward(item.Value.RwdType, item.Value.RwdValue));
		}

		return result;
	}

	#endregion

	#region Mission

	/// <summary>
	/// Level boards compare the user's iLV with ActiveCond_Value parsed as an int. HasItem boards
	/// parse the value as "id,count" and require the player to hold at least count of that item.
	/// int.Parse throws on malformed values. Other condition types return false, and an unknown
	/// board logs and returns false.
	/// </summary>
	public static bool	GetAbleMissionBoard(int idMissionBoard)
	{
		if (!Datatable.Inst.dtMissionBoard.ContainsKey(idMissionBoard))
			return (bool)ErrorBool(idMissionBoard);

		switch ((MissionConditionType)Datatable.Inst.dtMissionBoard[idMissionBoard].ActiveCond_Type)
		{
		case MissionConditionType.Level:
			return LSHandler.Inst.user.iLV >= int.Parse(Datatable.Inst.dtMissionBoard[idMissionBoard].ActiveCond_Value);
		case MissionConditionType.HasItem:
			var nameAndCount = Datatable.Inst.dtMissionBoard[idMissionBoard].ActiveCond_Value.Split(',');
			int idItem = int.Parse(nameAndCount[0]);
			int count = int.Parse(nameAndCount[1]);
			return LSHandler.Inst.items.ContainsKey(idItem) && LSHandler.Inst.items[idItem].iCount >= count;
		}
		return false;
	}

	public static int	GetMissionBoardType(int idMissionBoard)
	{
		if (Datatable.Inst.dtMissionBoard.ContainsKey(idMissionBoard))
			return Datatable.Inst.dtMissionBoard[idMissionBoard].Board_Type;
		return (int)ErrorInt(idMissionBoard);
	}

	public static int	GetNextMissionBoard(int idMissionBoard)
	{
		if (Datatable.Inst.dtMissionBoard.ContainsKey(idMissionBoard))
			return Datatable.Inst.dtMissionBoard[idMissionBoard].NextBoard;
		return (int)ErrorInt(idMissionBoard);
	}

	/// <summary>
	/// BoardComment is passed to GetUIText, so a missing text comes back as that method's
	/// placeholder string.
	/// </summary>
	public static string GetMissionBoardComment(int idMissionBoard)
	{
		if (Datatable.Inst.dtMissionBoard.ContainsKey(idMissionBoard))
			return GetUIText(Datatable.Inst.dtMissionBoard[idMissionBoard].BoardComment);
		return (string)ErrorString(idMissionBoard);
	}

	/// <summary>
	/// Level boards format their message with the raw value string. HasItem boards use the
	/// multiple-item template when count is above 1 and the single-item template otherwise, filling
	/// in the item's name and the count.
	/// </summary>
	public static string GetMissionBoardConditionComment(int idMissionBoard)
	{
		if (!Datatable.Inst.dtMissionBoard.ContainsKey(idMissionBoard))
			return (string)ErrorString(idMissionBoard);

		switch ((MissionConditionType)Datatable.Inst.dtMissionBoard[idMissionBoard].ActiveCond_Type)
		{
		case MissionConditionType.Level:
			return LSUIHandler.Inst.StringBuilderAppendFormat(UIText.MISSION_CONDITION_LEVEL_MESSAGE,
				Datatable.Inst.dtMissionBoard[idMissionBoard].ActiveCond_Value);
		case MissionConditionType.HasItem:
			var nameAndCount = Datatable.Inst.dtMissionBoard[idMissionBoard].ActiveCond_Value.Split(',');
			int idItem = int.Parse(nameAndCount[0]);
			int count = int.Parse(nameAndCount[1]);
			if (count > 1)
				return LSUIHandler.Inst.StringBuilderAppendFormat(UIText.MISSION_CONDITION_ITEM_MULTY_MESSAGE,
					DatatableManager.GetItemName(idItem), count);
			return LSUIHandler.Inst.StringBuilderAppendFormat(UIText.MISSION_CONDITION_ITEM_SINGLE_MESSAGE,
				DatatableManager.GetItemName(idItem), count);
		}

		return (string)ErrorString(idMissionBoard);
	}

	/// <summary>
	/// Adds up to three rewards, one for each CompleteRWD slot whose type string is not empty by
	/// IsEmpty, in slot order 0, 1, 2.
	/// </summary>
	public static List<LSHandler.Reward> GetMissionBoardReward(int idMissionBoard)
	{
		List<LSHandler.Reward> result = new List<LSHandler.Reward>();

		if (Datatable.Inst.dtMissionBoard.ContainsKey(idMissionBoard))
		{
			var boardData = Datatable.Inst.dtMissionBoard[idMissionBoard];
			if (!boardData.CompleteRWD_Type_0.IsEmpty())
				result.Add(MakeReward(boardData.CompleteRWD_Type_0, boardData.CompleteRWD_Value_0));
			if (!boardData.CompleteRWD_Type_1.IsEmpty())
				result.Add(MakeReward(boardData.CompleteRWD_Type_1, boardData.CompleteRWD_Value_1));
			if (!boardData.CompleteRWD_Type_2.IsEmpty())
				result.Add(MakeReward(boardData.CompleteRWD_Type_2, boardData.CompleteRWD_Value_2));
		}

		return result;
	}

	public static string GetMissionTitle(int idMission)
	{
		if (Datatable.Inst.dtMissionData.ContainsKey(idMission))
			return Datatable.Inst.dtMissionData[idMission].MissionTitle;

		return (string)ErrorString(idMission);
	}

	public static int GetMissionMaxCount(int idMission)
	{
		if (Datatable.Inst.dtMissionData.ContainsKey(idMission))
			return Datatable.Inst.dtMissionData[idMission].Clear_Value_0;

		return (int)ErrorInt(idMission);
	}

	/// <summary>
	/// The Clamp comparison rejects any index outside 0..7; for example, index 8 clamps to 7,
	/// differs from 8, and logs. Each valid index maps to one MissionData column.
	/// </summary>
	public static int GetIDMissionFormMissionBoard(int idMissionBoard, int index)
	{
		if (!Datatable.Inst.dtMissionBoard.ContainsKey(idMissionBoard) || Mathf.Clamp(index, 0, 7) != index)
			return (int)ErrorInt(idMissionBoard, index);

		switch (index)
		{
		case 0:
			return Datatable.Inst.dtMissionBoard[idMissionBoard].MissionData_0;
		case 1:
			return Datatable.Inst.dtMissionBoard[idMissionBoard].MissionData_1;
		case 2:
			return Datatable.Inst.dtMissionBoard[idMissionBoard].MissionData_2;
		case 3:
			return Datatable.Inst.dtMissionBoard[idMissionBoard].MissionData_3;
		case 4:
			return Datatable.Inst.dtMissionBoard[idMissionBoard].MissionData_4;
		case 5:
			return Datatable.Inst.dtMissionBoard[idMissionBoard].MissionData_5;
		case 6:
			return Datatable.Inst.dtMissionBoard[idMissionBoard].MissionData_6;
		case 7:
			return Datatable.Inst.dtMissionBoard[idMissionBoard].MissionData_7;
		}


		return (int)ErrorInt(idMissionBoard, index);
	}

	public static int	GetMissionLinkType(int idMission)
	{
		if (Datatable.Inst.dtMissionData.ContainsKey(idMission))
		{
			return Datatable.Inst.dtMissionData[idMission].Link_Type;
		}

		return (int)ErrorInt(idMission);
	}

	/// <summary>
	/// The link value is the Clear_Value_1 column; GetMissionMaxCount reads Clear_Value_0.
	/// </summary>
	public static int	GetMissionLinkValue(int idMission)
	{
		if (Datatable.Inst.dtMissionData.ContainsKey(idMission))
		{
			return Datatable.Inst.dtMissionData[idMission].Clear_Value_1;
		}

		return (int)ErrorInt(idMission);
	}

	/// <summary>
	/// Item rewards split ClearRwd_Value on commas into an array, and other types pass the string.
	/// Unlike MakeReward, a "Servant" type is forwarded under its own name. An unknown mission
	/// returns MakeReward(null, null) without logging.
	/// </summary>
	public static LSHandler.Reward GetMissionReward(int idMission)
	{
		if (Datatable.Inst.dtMissionData.ContainsKey(idMission))
		{
			var dataStruct = Datatable.Inst.dtMissionData[idMission];
			switch(dataStruct.ClearRwd_Type)
			{
			case "Item":
				return LSHandler.MakeReward(null, dataStruct.ClearRwd_Type, dataStruct.ClearRwd_Value.Split(','));
			default:
				return LSHandler.MakeReward(null, dataStruct.ClearRwd_Type, dataStruct.ClearRwd_Value);
			}
		}

		return LSHandler.MakeReward(null, null);
	}

	public static string	GetMissionRewardThumbnailImage(int idMission)
	{
		if (Datatable.Inst.dtMissionData.ContainsKey(idMission))
		{
			return Datatable.Inst.dtMissionData[idMission].ThumbImage;
		}

		return (string)ErrorString(idMission);
	}

	public static string	GetRewardThumbnailImageName(string rewardType)
	{
		if (Datatable.Inst.dtRewardType.ContainsKey(rewardType))
		{
			return Datatable.Inst.dtRewardType[rewardType].ThumbImage;
		}

		return (string)ErrorString(rewardType);
	}

	#endregion

	#region Filter

	/// <summary>
	/// Returns the first filter word, in list order, that appears anywhere in text as an ordinal
	/// substring, or null when none do. Each call tests every filter entry until one matches.
	/// </summary>
	public static string GetTextFilter(string text)
	{
		for(int n=0; n<Datatable.Inst.dtTextFiltering.Count; n++)
		{
			string sFilter = Datatable.Inst.dtTextFiltering[n].Text;
			if(text.Contains(sFilter) == true)
			{
				return sFilter;
			}
		}

		return null;
	}

	#endregion

	#region ElectionPopup

	/// <summary>
	/// Start, Middle, ImminentDeadline and Result return the first popup key, in enumeration order,
	/// with that type and the current GameSetting election. Meet picks at random among matching
	/// popups whose ID is not already a value in the client's electionData. Any other type, or no
	/// match, returns -1.
	/// </summary>
	public static int GetElectionPopupID(HomeElectionPopup.PopUpType popupType)
	{
		switch (popupType)
		{
		case HomeElectionPopup.PopUpType.Start:
		case HomeElectionPopup.PopUpType.Middle:
		case HomeElectionPopup.PopUpType.ImminentDeadline:
		case HomeElectionPopup.PopUpType.Result:
		{
			foreach (var key in Datatable.Inst.dtElectionPopup.Keys)
			{
				if (Datatable.Inst.dtElectionPopup[key].PopupType == (int)popupType &&
				    Datatable.Inst.dtElectionPopup[key].ElectionID == GameSetting.Inst.Election)
					return key;
			}
			break;
		}
		case HomeElectionPopup.PopUpType.Meet:
		{
			List<int> popupList = new List<int>();
			foreach (var id in Datatable.Inst.dtElectionPopup.Keys)
			{
				if (Datatable.Inst.dtElectionPopup[id].PopupType == (int)HomeElectionPopup.PopUpType.Meet &&
				    Datatable.Inst.dtElectionPopup[id].ElectionID == GameSetting.Inst.Election &&
				    !LSHandler.Inst.clientData.electionData.ContainsValue(id))
					popupList.Add(id);
			}
			if (popupList.Count != 0)
			{
				int idx = UnityEngine.Random.Range(0, popupList.Count);
				return popupList[idx];
			}
			break;
		}
		}

		return -1;
	}

	#endregion

	#region ServerError
	/// <summary>
	/// 서버에서 온 에러 문구를 Data Table에 추가해놓은 것으로 교체해준다.
	/// </summary>
	public static string GetServerErrorText(string error)
	{
		// A known error code is mapped to its UIText template, formatted with the code as argument
		// {0}. Unknown or null codes are returned unchanged.
		if (error != null && Datatable.Inst.dtServerErrorText.ContainsKey(error))
		{
			string retVal = LSUIHandler.Inst.StringBuilderAppendFormat(GetUIText(Datatable.Inst.dtServerErrorText[error].UITextID), error);
						
			return retVal;
		}
		
		return error;
	}
	#endregion

	#region UIText
	public static string GetUIText(UIText idText)
	{
		return GetUIText((int)idText);
	}

	/// <summary>
	/// A missing ID yields the placeholder "UIText.&lt;language&gt;.&lt;id&gt;" built from the
	/// current language type, instead of an empty string. ID 0 skips the warning but still gets the
	/// placeholder.
	/// </summary>
	public static string GetUIText(int idText)
	{
		if (Datatable.Inst.dtUIText.ContainsKey(idText))
			return Datatable.Inst.dtUIText[idText].Text;

		if (idText != 0)
			ErrorString(idText);

		return LSUIHandler.Inst.StringBuilderAppendFormat("UIText.{0}.{1}", LSUIHandler.Inst.language.GetLanguageType(), idText);
	}

	/// <summary>
	/// Resolves idText and then each extra ID in order, so (A, B, C) returns a three-element array
	/// holding the texts for A, B and C.
	/// </summary>
	public static string[] GetUIText(UIText idText, params UIText[] other)
	{
		var texts = new string[1 + other.Length];

		texts[0] = GetUIText(idText);

		for (int i = 1; i < texts.Length; ++i)
			texts[i] = GetUIText(other[i - 1]);

		return texts;
	}
	#endregion

	#region UIImage

	/// <summary>
	/// Returns the node name for the image ID; the UIImageEnum overload below casts and forwards
	/// here.
	/// </summary>
	public static string GetUIImage(int idImage)
	{
		if (Datatable.Inst.dtUIImage.ContainsKey(idImage))
			return Datatable.Inst.dtUIImage[idImage].Nodename;

		return (string)ErrorString(idImage);
	}

	public static string GetUIImage(UIImageEnum idImage)
	{
		return GetUIImage((int)idImage);
	}
	#endregion

	#region PackageShop

	/// <summary>
	/// Collects the IDs of detail rows whose PackageShop_ID matches and sorts them in ascending
	/// order.
	/// </summary>
	public static List<int> GetPackageDetailList(int packageId)
	{
		var list = new List<int>();
		foreach(var kvp in Datatable.Inst.dtPackageDetailInfo)
		{
			if(kvp.Value.PackageShop_ID == packageId)
			{
				list.Add(kvp.Value.ID);
			}
		}

		list.Sort(delegate(int n , int n2) {
			if(n < n2)
			{
				return -1;
			}
			return 1;
		} );

		return list;
	}

	#endregion

	#region Error

	/// <summary>
	/// Each Error helper logs a Unity warning built by AL.Logger.Write from the tag
	/// "DatatableManagerError", the given arguments and the current stack trace, then returns its
	/// type's default. Reading Environment.StackTrace on every miss adds cost when misses happen in
	/// loops.
	/// </summary>
	static object ErrorObject(params object[] obj)
	{
		Debug.LogWarning(AL.Logger.Write("DatatableManagerError", obj, Environment.StackTrace));
		return null;
	}

	/// <summary>
	/// Returns string.Empty rather than null, so a string getter that misses through this helper
	/// still hands back a usable string.
	/// </summary>
	static string ErrorString(params object[] obj)
	{
		Debug.LogWarning(AL.Logger.Write("DatatableManagerError", obj, Environment.StackTrace));
		return string.Empty;
	}

	/// <summary>
	/// Returns 0d; some int-returning callers cast it back to int.
	/// </summary>
	static double ErrorDouble(params object[] obj)
	{
		Debug.LogWarning(AL.Logger.Write("DatatableManagerError", obj, Environment.StackTrace));
		return 0d;
	}

	/// <summary>
	/// Returns 0, which getters pass on as if it were a table value, so callers cannot tell a miss
	/// from a real zero.
	/// </summary>
	static int ErrorInt(params object[] obj)
	{
		Debug.LogWarning(AL.Logger.Write("DatatableManagerError", obj, Environment.StackTrace));
		return 0;
	}

	/// <summary>
	/// Returns false, which callers cannot tell apart from a genuine false.
	/// </summary>
	static bool ErrorBool(params object[] obj)
	{
		Debug.LogWarning(AL.Logger.Write("DatatableManagerError", obj, Environment.StackTrace));
		return false;	
	}

	#endregion
}
