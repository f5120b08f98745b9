/*
 * Extension methods on datatable rows. They resolve daily-reward thumbnail names and cache
 * OnService values from LSHandler. They also cache one servant id list per collect mission and
 * parse type/id pairs from LessonSubList RWD_Info.
 */
using System;
using System.Collections.Generic;

public static class _DatatableExtensions
{
	public static string RewardThumbImage(this _Datatable.DailyReward dailyReward)
	{
		// An explicit thumbnail wins. Gold, Crystal and Ticket look up dtRewardType, while Servant
		// and Item parse RWD_ID with int.Parse, which throws on non-numeric text. Any other case
		// falls through to RWD_ThumbImage.
		if (!string.IsNullOrEmpty(dailyReward.RWD_ThumbImage))
			return dailyReward.RWD_ThumbImage;
		
		switch (dailyReward.RWD_Type)
		{
		case "Gold":
		case "Crystal":
		case "Ticket":
			if(Datatable.Inst.dtRewardType.ContainsKey(dailyReward.RWD_Type))
				return Datatable.Inst.dtRewardType[dailyReward.RWD_Type].ThumbImage;
			break;
		case "Servant":
			return DatatableManager.GetServantImageNameByID(int.Parse(dailyReward.RWD_ID), ServantImageType.Thumb);
		case "Item":
			return DatatableManager.GetItemImageName(int.Parse(dailyReward.RWD_ID));
		}
		return dailyReward.RWD_ThumbImage;
	}
	public static int OpenService(this _Datatable.Area area)
	{
		// A value of 0 or less counts as unknown, so LSHandler is asked and the answer is written
		// back to the row. A result still at 0 or below is asked for again on the next call.
		if (area.OnService <= 0)
			area.OnService = LSHandler.Inst.OnServiceArea(area.ID);
		return area.OnService;
	}
	/// <summary>
	/// Shared static cache keyed by mission ID. Callers receive the cached list instance itself.
	/// </summary>
	public static Dictionary<int,List<int>> collectMissionServantIDLists = new Dictionary<int, List<int>>();
	public static List<int> ServantIDList(this _Datatable.CollectMission collectMission)
	{
		if (collectMissionServantIDLists.ContainsKey(collectMission.ID) == true)
		{
			// The cached list is reused only while its first three entries equal the row's three
			// servant ids. Otherwise it is replaced by a fresh list.
			if (collectMissionServantIDLists[collectMission.ID].Count >= 3 &&
				collectMissionServantIDLists[collectMission.ID][0] == (collectMission.ServantID_0) &&
				collectMissionServantIDLists[collectMission.ID][1] == (collectMission.ServantID_1) &&
				collectMissionServantIDLists[collectMission.ID][2] == (collectMission.ServantID_2))
			{
					return collectMissionServantIDLists[collectMission.ID];
			}
		}

		List<int> _list = new List<int>() { 
			collectMission.ServantID_0,
			collectMission.ServantID_1,
			collectMission.ServantID_2
		};

		collectMissionServantIDLists.Remove(collectMission.ID);
		collectMissionServantIDLists.Add(collectMission.ID, _list);
		return collectMissionServantIDLists[collectMission.ID];
	}
	public static int OpenService(this _Datatable.LessonSubList lessonSubList)
	{
		if (lessonSubList.OnService <= 0)
			lessonSubList.OnService = LSHandler.Inst.OnServiceLessonSubList(lessonSubList.ID);
		return lessonSubList.OnService;
	}
	public static List<int> RWD_Servant_Info(this _Datatable.LessonSubList lessonSubList)
	{
		List<int> _datas = new List<int>();

		// RWD_Info is a flat comma list of type,id pairs; for example, "ServantID,101,Item,5"
		// gives [101] here. The type must match "ServantID" exactly, without spaces.
		string[] split = lessonSubList.RWD_Info.Split(',');
		for (int i = 0; i < split.Length; i += 2)
		{
			if (split[i] == "ServantID")
			{
				_datas.Add(int.Parse(split[i + 1]));
			}
		}

		return _datas;
	}
	public static List<int> RWD_Item_Info(this _Datatable.LessonSubList lessonSubList)
	{
		List<int> _datas = new List<int>();

		// Same pair walk as above; "ServantID,101,Item,5" gives [5].
		string[] split = lessonSubList.RWD_Info.Split(',');
		for (int i = 0; i < split.Length; i += 2)
		{
			if (split[i] == "Item")
			{
				_datas.Add(int.Parse(split[i + 1]));
			}
		}

		return _datas;
	}
}
