/*
 * Notice board scene. On init it requests the main notices from the server. On success it wires
 * the table-view delegates, builds dataList from the notices active at server time, and reloads
 * the table. Selecting a row opens NoticePopupLogic with that notice, and the popup's button opens
 * the notice URL. When leaving in the forward direction, the table's scroll offset is saved under
 * "Notice" in LSUIHandler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NoticeLogic : LSSceneLogic
{
	[SerializeField]
	UITableView noticeTableView = null;
	
	[SerializeField]
	GameObject noticeTableVIewCellPrefab = null;
	
	[SerializeField]
	NoticePopupLogic noticePopupLogic = null;


	List<NoticeData> dataList = new List<NoticeData>();
	
	
	protected override void SceneInit()
	{
		base.SceneInit();
		
		SceneManager.Inst.SetDefaultBackbuttonDelegate();
		if(  LSHandler.Inst != null)
		{
			LSHandler.Inst.doMainNotice(new System.Action<System.Object>((obj) => {
				// Only a null result builds the list; on any other result the table is never wired
				// or filled.
				if( obj == null)
				{
					CustomInit();
				}
			}));
		}
	}
	
	public override void DestroyScene()
	{
		base.DestroyScene();
		if( SceneManager.Inst.nextLoadDirection == SceneManager.LoadDirection.Next)
		{
			// The key is removed first because Dictionary.Add throws when the key already exists.
			LSUIHandler.Inst.dicTableViewPositionY.Remove( "Notice" );
			LSUIHandler.Inst.dicTableViewPositionY.Add( "Notice", noticeTableView.GetContentOffset().y );
		}
	}
	
	private void makeDataList()
	{
		dataList.Clear();
		long serverTime = LSHandler.Inst.serverTime;
		foreach( LSHandler.MainNotice notice in LSHandler.Inst.mainNotices)
		{
			// The window is half-open: a notice shows from start inclusive until just before
			// finish, so a server time equal to finish hides it.
			if( serverTime >= notice.start && serverTime < notice.finish)
			{
				NoticeData data = new NoticeData();
				data.title = notice.sTitle;
				data.contents = notice.sContent;
				data.rightImage = notice.sRightImage;
				data.backgroundImage = notice.sBackgroundImage;
				data.URL = notice.sUrl;
				data.URLButtonTitle = notice.sUrlButtonTitle;
				dataList.Add( data);
			}
		}
	}
	
	public class NoticeData
	{
		public string title = null;
		public string contents = null;
		public string rightImage = null;
		public string backgroundImage = null;
		public string URL = null;
		public string URLButtonTitle = null;
	}
	
	private void CustomInit()
	{
		noticeTableView.makeCellDelegate = MakeCell;
		noticeTableView.countOfCellDelegate = CountOfCell;
		noticeTableView.selectCellDelegate = SelectCellDelegate;
		makeDataList();
		noticeTableView.Reload(true, true);
	}

	GameObject MakeCell( UITableView tableView, int index)
	{
		GameObject cell = null;
		// A pooled cell stored under "NoticeCell" is reused when one is available, and the prefab
		// is instantiated only when the pool has none.
		cell = tableView.GetCellObjectInReusedPool("NoticeCell" );
		if( cell == null)
		{
			cell = GameObject.Instantiate( noticeTableVIewCellPrefab) as GameObject;
		}
		cell.gameObject.GetComponent<UITableViewNoticeCell>().setData( dataList[index]);
		return cell;
	}
	int CountOfCell( UITableView tableView)
	{
		return (int)dataList.Count;
	}
	
	void SelectCellDelegate( UITableView tableView, int index, UITableViewCell cell)
	{
		noticePopupLogic.ShowPopUp( dataList[index], (int buttonIndex) => {
			
			// The lambda captures index, so it opens the URL of the row that was selected,
			// whatever buttonIndex it receives.
			Application.OpenURL( dataList[index].URL);
		});
	}


	void TouchBackButton( UIButton button)
	{
		SceneManager.Inst.BackSceneAsync( 1, true);
	}



	

}
