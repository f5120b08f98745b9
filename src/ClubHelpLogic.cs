/*
 * Scene that lists club help or club schedule notices in a table view, as chosen by LSUIHandler's
 * clubHelpType. On init it wires the table's cell, count and select delegates, fills dataList from
 * the help text table and reloads. Selecting a row opens the notice popup for that entry. When
 * leaving toward a next scene it saves the table's vertical scroll offset under "ClubHelp".
 */
using System.Collections.Generic;
using UnityEngine;

public class ClubHelpLogic : LSSceneLogic
{
	[SerializeField] private UILabel subTitleLabel;
	[SerializeField] private UITableView noticeTableView;
	[SerializeField] private GameObject noticeTableVIewCellPrefab;
	[SerializeField] private NoticePopupLogic noticePopupLogic;

	private List<NoticeLogic.NoticeData> dataList = new List<NoticeLogic.NoticeData>();

	protected override void SceneInit()
	{
		base.SceneInit();

		SceneManager.Inst.SetDefaultBackbuttonDelegate();

		CustomInit();
	}

	public override void DestroyScene()
	{
		base.DestroyScene();

		if (SceneManager.Inst.nextLoadDirection == SceneManager.LoadDirection.Next)
		{
			// Remove comes before Add because Dictionary.Add throws on an existing key; this keeps
			// one saved offset for the key.
			LSUIHandler.Inst.dicTableViewPositionY.Remove("ClubHelp");
			LSUIHandler.Inst.dicTableViewPositionY.Add("ClubHelp", noticeTableView.GetContentOffset().y);			
		}
	}

	private void CustomInit()
	{
		// The delegates must be set before Reload, which calls them to count and build cells.
		noticeTableView.makeCellDelegate = MakeCell;
        noticeTableView.countOfCellDelegate = CountOfCell;
        noticeTableView.selectCellDelegate = SelectCellDelegate;

		makeDataList();

		noticeTableView.Reload(true, true);
	}

	private void makeDataList()
	{
		dataList.Clear();

		// 일정 타입
		ClubHelpType type = LSUIHandler.Inst.clubHelpType;
		subTitleLabel.text = DatatableManager.GetUIText((type == ClubHelpType.Help) ? UIText.CLUB_HELP_TITLE : UIText.CLUB_SCHEDULE_TITLE);		
		// 서버 요일
		int serverDayOfWeek = LSHandler.Inst.serverDayOfWeek;
		
		// Rows of the other help type are dropped; WeekDay -1 shows every day, any other value
		// only when it equals serverDayOfWeek, e.g. a WeekDay 3 row appears only while the server
		// day is 3.
		foreach(_Datatable.ClubHelpText item in Datatable.Inst.dtClubHelpText.Values)
		{
			// 일정 타입이 다르면 skip
			if(item.Type != (int)type)
				continue;
			// 날짜 이벤트가 아닐시 skip (모두에게 표시되는 타입)
			if(item.WeekDay != -1 && item.WeekDay != serverDayOfWeek)
				continue;
			
			NoticeLogic.NoticeData data = new NoticeLogic.NoticeData();
			data.title = item.Title;
			data.contents = item.Content;
			data.rightImage = item.RightImage;
			data.backgroundImage =item.BackgroundImage;
			dataList.Add(data);			
		}

	}

	// 셀 만들기 델리게이트
	private GameObject MakeCell(UITableView tableView, int index)
	{
		GameObject cell = null;

		// A pooled "NoticeCell" is reused when available and the prefab is instantiated only when
		// the pool gives null; either way the cell is refilled from dataList at that index.
		cell = tableView.GetCellObjectInReusedPool("NoticeCell");
        if (cell == null)
        {
            cell = GameObject.Instantiate(noticeTableVIewCellPrefab) as GameObject;
        }

		cell.gameObject.GetComponent<UITableViewNoticeCell>().setData(dataList[index]);

		return cell;
	}

	// 셀 갯수
	private int CountOfCell (UITableView tableView)
	{
		return dataList.Count;
	}		

	// 셀 선택 
	private void SelectCellDelegate(UITableView tableView, int index, UITableViewCell cell)
	{			
        noticePopupLogic.ShowPopUp(dataList[index]);
	}

	private void TouchBackButton(UIButton button)
	{
		SceneManager.Inst.BackSceneAsync(1, true);
	}
}
