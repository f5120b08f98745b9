using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Collection missions: a mission asks for servants (each at its top level) and gives its reward
/// once they are all held (UITableViewCollectMissionCell, collectClear). The tab shows normal or
/// event missions (LSUIHandler.collectMissionType), an event mission within its time. A mission
/// waits inactive until its conditions are met; one already claimed is clear.
/// </summary>
public class CollectMissionLogic : LSSceneLogic
{
	[SerializeField]
	private UITableView collectMissionTableView;

	[SerializeField]
	private GameObject collectMissionCellPrefab;

	[SerializeField]
	private CollectMissionEmpty collectMissionEmpty;

	private List<CollectMissionData> dataList = new List<CollectMissionData>();

	protected override void SceneInit()
	{
		base.SceneInit();

		SceneManager.Inst.SetDefaultBackbuttonDelegate();
		CustomInit();
	}

	private void CustomInit()
	{
		MakeDataList();
		collectMissionEmpty.gameObject.SetActive(dataList.Count == 0);

		collectMissionTableView.makeCellDelegate = MakeCell;
		collectMissionTableView.countOfCellDelegate = CountOfCell;
		collectMissionTableView.Reload();
	}

	private void MakeDataList()
	{
		dataList.Clear();

		foreach (_Datatable.CollectMission mission in Datatable.Inst.dtCollectMission.Values)
		{
			if (mission.MissionType != (int)LSUIHandler.Inst.collectMissionType)
				continue;

			CollectMissionData data = new CollectMissionData();
			data.collectMission = mission;
			if (Datatable.Inst.dtCollectMissionEvent.ContainsKey(mission.ID))
			{
				data.collectMissionEvent = Datatable.Inst.dtCollectMissionEvent[mission.ID];
				if (LSHandler.Inst.serverOffsetTime < data.collectMissionEvent.startTime || LSHandler.Inst.serverOffsetTime > data.collectMissionEvent.endTime)
					continue;
			}

			if (LSHandler.Inst.collects.ContainsKey(mission.ID))
				data.collectMissionState = CollectMissionState.CLEAR;
			else if (IsActive(mission))
				data.collectMissionState = CollectMissionState.ACTIVE;
			else
				data.collectMissionState = CollectMissionState.INACTIVE;

			foreach (int idServant in mission.ServantIDList())
			{
				if (Datatable.Inst.dtServant.ContainsKey(idServant))
					data.dicMaxLevel[idServant] = Datatable.Inst.dtServant[idServant].Card_MaxLV;
			}
			dataList.Add(data);
		}

		dataList.Sort((CollectMissionData x, CollectMissionData y) => x.collectMission.Sort.CompareTo(y.collectMission.Sort));
	}

	// Each condition of the mission: the user's level, a spot reached, a lesson grade reached.
	private bool IsActive(_Datatable.CollectMission mission)
	{
		string[] types = mission.ActiveCond_Type.ToLower().Split(',');
		string[] values = mission.ActiveCond_Value.Split(',');

		for (int i = 0; i < types.Length; i++)
		{
			int value;
			if (i >= values.Length || !int.TryParse(values[i], out value))
				continue;

			switch (types[i].Trim())
			{
			case "lv":
				if (LSHandler.Inst.user.iLV < value)
					return false;
				break;
			case "spot":
				if (LSHandler.Inst.user.idSpot < value)
					return false;
				break;
			case "lesson":
				if (!Datatable.Inst.dtLessonSubList.ContainsKey(value))
					return false;
				LSHandler.Lesson lesson = LSHandler.Inst.GetLesson(Datatable.Inst.dtLessonSubList[value].LessonType);
				if (lesson == null || lesson.iGrade < Datatable.Inst.dtLessonSubList[value].Grade)
					return false;
				break;
			}
		}
		return true;
	}

	private GameObject MakeCell(UITableView tableView, int index)
	{
		GameObject cellObject = tableView.GetCellObjectInReusedPool("UITableViewCollectMissionCell");
		if (cellObject == null)
		{
			cellObject = Instantiate(collectMissionCellPrefab);
		}
		cellObject.GetComponent<UITableViewCollectMissionCell>().setData(dataList[index], TouchCellButton);
		return cellObject;
	}

	private int CountOfCell(UITableView tableView)
	{
		return dataList.Count;
	}

	// A mission's reward taken: the list shows it clear.
	private void TouchCellButton(int buttonIndex)
	{
		CustomInit();
	}

	private void TouchTabButton(UIButton button)
	{
		LSUIHandler.Inst.collectMissionType = (CollectMissionType)button.marker;
		CustomInit();
	}

	private void TouchBackButton(UIButton button)
	{
		SceneManager.Inst.BackSceneAsync();
	}
}
