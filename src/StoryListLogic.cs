/*
 * Builds the story list screen from the unlocked story texts and drives a table view and a voice
 * popup from that data. On scene start it may first record the last finished zone's clear dialog
 * into the client's story progress. It then collects the story text keys the player has reached
 * and flattens them into row entries: one opening movie row, chapter title rows and story rows.
 * The table view delegates read those rows by index. Story cells call back into this class to
 * download voice audio and to open a popup listing the characters with a recorded voice.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class StoryListLogic : LSSceneLogic
{
	private static StoryListLogic _inst = null;

	/// <summary>
	/// One table row: for Title, _data is the chapter number shown; for Story and OpennigMovie it
	/// is a key into dtStoryText.
	/// </summary>
	public class ListData
	{

		public ListType _listType;
		public int _data;

		public ListData(ListType listType, int data)
		{
			_listType = listType;
			_data = data;
		}

	}

	public enum ListType
	{
		None,
		OpennigMovie,
		Title,
		Story
	}
	


	/// <summary>
	/// Flat row list whose index is the table view row index; filled once in CustomInit and never
	/// cleared.
	/// </summary>
	private List<ListData> dataList = new List<ListData>();
	private List<int> idList = new List<int>();
	private List<int> storyServantsIdList = new List<int>();



	[SerializeField]
	private UITableView _storyListTableView;
	[SerializeField]
	private GameObject _OpennigCellPrefab;
	[SerializeField]
	private GameObject _storyListCellPrefab;
	[SerializeField]
	private GameObject _storyTitleCellPrefab;
	[SerializeField]
	private GameObject _voiceEntryListCellPrefab;
	[SerializeField]
	private GameObject _IntroMovieCellPrefab;
	[SerializeField]
	private ListPopup _servantVoiceListPopup;

	/// <summary>
	/// Filled by TouchVoiceInformation and read by the popup's count and cell delegates, so it is
	/// null until the first voice-info touch.
	/// </summary>
	private List<int> _storyServantList;
	
	private List<int> _servantIdList = new List<int>();
	/// <summary>
	/// dtStoryText key of the story whose voice popup is open; MakeVoiceListCell reads it.
	/// </summary>
	private int _storyId;

	public static StoryListLogic Inst
	{
		get
		{
			return _inst;
		}
	}

	protected override void SceneInit ()
	{
		base.SceneInit ();

		SceneManager.Inst.SetDefaultBackbuttonDelegate();

		// Only the first instance is kept, since _inst is never reset here.
		if (Inst == null)
		{
			_inst = this;
		}
		
		CustomInit();
	}

	private void CustomInit()
	{
		// update story - chapter
		CheckAndUpdateStoryChapter();

		int storyID = LSHandler.Inst.clientData.storyID;

		// Keeps only story texts whose TextType is 0, whose Chapter is not 1000, and whose ID is
		// at or below the player's storyID.
		foreach (int textID in Datatable.Inst.dtStoryText.Keys)
		{
			if (Datatable.Inst.dtStoryText[textID].TextType != 0)
			{
				continue;
			}
			
			if(Datatable.Inst.dtStoryText[textID].Chapter == 1000)
			{
				continue;
			}


			if (Datatable.Inst.dtStoryText[textID].ID <= storyID)
			{
				idList.Add(textID);
			}
		}
		
		// Ascending order matters: MakeCellDataList numbers chapter titles in the order it meets
		// them.
		idList.Sort();
		
		// Rows must exist before the delegates are set, because CountOfCell and MakeCell index
		// dataList.
		MakeCellDataList(idList, storyID);


		_storyListTableView.makeCellDelegate = MakeCell;
		_storyListTableView.countOfCellDelegate = CountOfCell;
		_storyListTableView.selectCellDelegate = SelectCell;
		_storyListTableView.heightOfCellDelegate = HeightOfCell;

        UITableViewStoryListCell.ResetVoiceDownloadState();
    }

	private void MakeCellDataList(List<int> keyList, int storyID)
	{
		// Next chapter number expected; it only ever goes up.
		int _titleIndex = 1;

		// The opening movie row always comes first; MakeCell looks up its key 99999999 in
		// dtStoryText.
		dataList.Add(new ListData(ListType.OpennigMovie, 99999999));
		foreach (int textID in keyList)
		{	
			if (Datatable.Inst.dtStoryText[textID].ID <= storyID)
			{	
				// Each ID below 100000 gets its own title with a running number, so three such IDs
				// give titles 1, 2 and 3.
				if (Datatable.Inst.dtStoryText[textID].ID < 100000)
				{
					dataList.Add(new ListData(ListType.Title, _titleIndex));
					_titleIndex++;

					dataList.Add(new ListData(ListType.Story, textID));

				}
				else if (Datatable.Inst.dtStoryText[textID].ID != 99999999)
				{
					// ex) 100001
                    int areaID = DatatableManager.GetAreaIDByStoryTextID(Datatable.Inst.dtStoryText[textID].ID);

                    // A title is added only when the area's chapter equals the next expected
                    // number, so later episodes of the same chapter share one header. For example,
                    // with _titleIndex 2 and area chapter 2, title 2 is added and the index
                    // becomes 3. A later episode in chapter 2 then gets no title.
                    if (areaID > 0 && _titleIndex == Datatable.Inst.dtArea[areaID].Chapter)
                    {
                        dataList.Add(new ListData(ListType.Title, Datatable.Inst.dtArea[areaID].Chapter));
                        _titleIndex++;
                    }

                    dataList.Add(new ListData(ListType.Story, textID));

				}
			}
		}

		TitleRemover();
	}

	/// <summary>
	/// When exactly one title row exists it is removed, so a list with a single chapter shows no
	/// header; zero or several titles are left as they are.
	/// </summary>
	private void TitleRemover()
	{
		int n = 0;
		int titleCount = 0;

		for(int i = 0; i < dataList.Count; i++)
		{
			if (dataList[i]._listType == ListType.Title)
			{
				titleCount++;
				n = i;
			}
		}

		if(titleCount == 1)
		{
			dataList.RemoveAt(n);
		}
	}

	protected override void ShowAnimation (System.Action endOfShowAnimation, System.Action endedShowAnimationEvent)
	{
		// The table is reloaded only once the show animation has ended.
		base.ShowAnimation (endOfShowAnimation, () => {
			_storyListTableView.Reload ();
		});
	}
	
	protected override void HideAnimationAfterLodeNewScene (System.Action endOfHideAnimation)
	{
		base.HideAnimationAfterLodeNewScene (endOfHideAnimation);
		// The top and bottom bars are hidden only when the next scene is StoryPlayer.
		if (SceneManager.Inst.nextSceneName == "StoryPlayer")
		{
			TopBar.Inst.HideAnimation (false);
			BottomBar.Inst.HideAnimation (false);
		}
	}

	private void TouchBackButton (UIButton button)
	{
		SceneManager.Inst.BackSceneAsync (1);
	}

	/// <summary>
	/// UITableView Delegate Method
	/// </summary>
	private GameObject MakeCell (UITableView tableView, int index)
	{
		GameObject cellObject = null;
		switch(dataList[index]._listType)
		{
			case(ListType.Title):
			{
				cellObject = tableView.GetCellObjectInReusedPool("UITableViewTitleCell");
				if (cellObject == null)
				{	
					cellObject = Instantiate(_storyTitleCellPrefab); 
				}
				
				cellObject.GetComponent<UITableViewTitleCell>().SetTitle(LSUIHandler.Inst.StringBuilderAppendFormat(UIText.STORY_CHAPTER_TITLE, 
                                                                                                                    dataList[index]._data.ToString()));                                                  
				break;
			}
			case(ListType.Story):
			{
				cellObject = tableView.GetCellObjectInReusedPool("StoryListCell");
				if (cellObject == null)
				{	
					cellObject = Instantiate(_storyListCellPrefab); 
				}
				UITableViewStoryListCell storyCell = cellObject.GetComponent<UITableViewStoryListCell>();
				storyCell.setData(Datatable.Inst.dtStoryText[dataList[index]._data], TouchVoiceDownButton, TouchVoiceInformation);
				
				break;
			}
			case(ListType.OpennigMovie):
			{
				// cellObject is still null here, so the intro movie cell is always a new instance
				// and never taken from the reuse pool.
				if (cellObject == null)
				{
					cellObject = Instantiate(_IntroMovieCellPrefab); 
				}
				cellObject.GetComponent<UITableViewIntroMovieCell>().setData(Datatable.Inst.dtStoryText[dataList[index]._data]);
				break;
			}
		}
		return cellObject;
	}
	private float HeightOfCell (UITableView tableView, int index)
	{
		// Heights must cover every row type that MakeCell builds; an unknown type logs an error
		// and gets height 0.
		switch(dataList[index]._listType)
		{
			case(ListType.Title):
			{
				return 85.0f;
			}
			case(ListType.Story):
			{
				return 160.0f;
			}
			case(ListType.OpennigMovie):
			{
				return 160.0f;
			}	
			default:
			{
				Debug.LogError("StoryListType Type Error");
				return 0.0f;
			}
		}
	}
	
	private int CountOfCell(UITableView tableView)
	{
		return dataList.Count;
	}
	
	private void SelectCell (UITableView tableView, int index, UITableViewCell cell)
	{
		if (dataList[index]._listType == ListType.Title)
		{
			return; // Title  is not selectable.
		}

		if(dataList[index]._listType == ListType.OpennigMovie)
		{
			StartMenuLogic.OpeningMovivePlay();
			return;
		}
		
		// The StoryPlayer scene is given its story through LSUIHandler.storyTextID, which must be
		// set before the scene load starts.
		LSUIHandler.Inst.storyTextID = dataList[index]._data;
		SceneManager.Inst.LoadSceneAsync("StoryPlayer");
	}

	private void CheckAndUpdateStoryChapter()
	{
		// Finds the largest zone key strictly below the user's current zone. For example, with
		// zones 1, 2 and 3 and the user in zone 3, it picks 2. It stays 0 when the user is in the
		// lowest zone, and then nothing is updated.
		int zoneID = Datatable.Inst.dtSpot[LSHandler.Inst.user.idSpot].ZoneID;

		// cur user zoneid bigger than { zone.zoneID} 
		int curChapterZoneID = 0;
		foreach (int zoneKey in Datatable.Inst.dtZone.Keys)
		{
			if (zoneKey < zoneID && curChapterZoneID < zoneKey)
			{
				curChapterZoneID = zoneKey;
			}
		}
		
		if (curChapterZoneID > 0)
		{
			int clearDialogID = 0;
			var spot = Datatable.Inst.dtSpot[Datatable.Inst.dtZone[curChapterZoneID].StartSpotID];
			// Walks the zone's spots from StartSpotID through NextID until the zone changes,
			// keeping the last nonzero ClearDialog.
			do
			{
				if (spot.ClearDialog > 0)
				{
					clearDialogID = spot.ClearDialog;
				}
				spot = Datatable.Inst.dtSpot[spot.NextID];
			}
			while (spot.ZoneID == curChapterZoneID);
			
			// This also stops when no spot had a clear dialog, since clearDialogID is then still
			// 0.
			if(! Datatable.Inst.dtStoryText.ContainsKey(clearDialogID))
			{
				return;
			}
			// update client.
            LSHandler.Inst.clientData.SetStoryData(Datatable.Inst.dtStoryText[clearDialogID]);
		
		}
	}
	int CountOfListCell(UITableView tableView)
    {
        return _storyServantList.Count;
    }

	GameObject MakeVoiceListCell(UITableView tableView, int index)
    {
        GameObject cellObject = tableView.GetCellObjectInReusedPool("UITableViewServantVoiceEntryPopupCell");
        if (cellObject == null)
        {
            cellObject = Instantiate(_voiceEntryListCellPrefab);
        }
        UITableViewServantVoiceEntryPopupCell cell = cellObject.GetComponent<UITableViewServantVoiceEntryPopupCell>();
        // The cell gets the story text's ID field, not the dtStoryText key held in _storyId.
        cell.SetData(_storyServantList[index], Datatable.Inst.dtStoryText[_storyId].ID);
        return cellObject;
    }

	void TouchVoiceDownButton(int storyTextID)
	{
		DownloadManager.Inst.CheckStoryVoiceResourceAndDownload(storyTextID, CompletVoiceDown);
	}
	
	public void CompletVoiceDown(string path)
	{
		// A null or empty path leaves every download state unchanged and skips the reload.
		if (string.IsNullOrEmpty(path))
		{	
			return;
		}
		UITableViewStoryListCell.SetVoiceDownloadState(path, true);
		_storyListTableView.Reload (false);
	}

	void RemoveNoVoiceServant(int storyID)
	{
		// Drops servants for whom no voice actor string is found for this story's ID.
		_storyServantList.RemoveAll(servantId => {
			if(string.IsNullOrEmpty(DatatableManager.GetServantStoryVoiceActorByServantIDAndTextID(servantId, Datatable.Inst.dtStoryText[storyID].ID)))
			{
				return true;
			}
			
			return false;

		} );
	}

	void TouchVoiceInformation(int storyId)
    {
        _storyServantList = DatatableManager.GetStoryServantList(storyId);
		
		//NOTE 음성파일 없으면 select servant목록에서 제거! string.isemty..
		RemoveNoVoiceServant(storyId);

		// ServantList가 없는경우에 대해 처리!
		if (_storyServantList.Count == 0)
		{
			// Alert-btn1
			SSAlertView.ShowConfirmAlertView(UIText.STORY_NOT_READY_VOICE_ACTOR, null);
			// On an empty list the popup is not shown and _storyId keeps its earlier value.
			return;
		}

        // Set before Show, because the popup's cell delegate reads _storyId to build its rows.
        _storyId = storyId;
        _servantVoiceListPopup.Show(LSHandler.Inst.user.idLeaderServant, DatatableManager.GetUIText(UIText.STORY_VOICE_ENTRY),
            CountOfListCell, MakeVoiceListCell, (button) =>
            {
                // The popup's button callback only hides it; the servant list stays until the next
                // touch.
                _servantVoiceListPopup.Hide();
			});
	}
}
