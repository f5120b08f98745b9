/*
 * Shows the side story list. Init keeps the in-service rows from the sub story table, sorts them
 * by Sort, plugs count, make and select delegates into the table view, and clears the voice file
 * cache shared by the cells. Selecting a cell acts on its state: a locked cell shows the required
 * servants popup, an unlockable one sends a clear request and plays the open animation, and an
 * open one stores its story ID and loads StoryPlayer. Each popup has its own count and make pair,
 * which read list fields filled just before Show.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class SubStoryListLogic : LSSceneLogic
{
    /// <summary>
    /// Set only when SceneInit runs while it is still null, so a later instance does not replace
    /// the first.
    /// </summary>
    private static SubStoryListLogic _inst = null;

    [SerializeField]
    private UITableView _subStoryListTableView;
    [SerializeField]
    private GameObject _subStoryListCellPrefab;

    [SerializeField]
    private ListPopup _collectionListPopup;

    [SerializeField]
    private ListPopup _servantVoiceListPopup;

    [SerializeField]
    private GameObject _collectionListCellPrefab;

    [SerializeField]
    private GameObject _voiceEntryListCellPrefab;

    /// <summary>
    /// _collectionList is refilled by TouchInformationButton. _storyServantList and _selectSubStory
    /// are set together in TouchVoiceInformationButton and read by the voice popup delegates.
    /// </summary>
    List<_Datatable.SubStory> _subStoryDatas = new List<_Datatable.SubStory>();
    List<int> _collectionList = new List<int>();

    List<int> _storyServantList;
    _Datatable.SubStory _selectSubStory;

    public static SubStoryListLogic Inst
    {
        get
        {
            return _inst;
        }
    }

    protected override void SceneInit()
    {
        base.SceneInit();
        SceneManager.Inst.SetDefaultBackbuttonDelegate();

        if (SubStoryListLogic.Inst == null)
        {
            _inst = this;
        }

        CustomInit();
    }

    void CustomInit()
    {
        _subStoryDatas = Datatable.Inst.dtSubStory.Values.ToList();
        // Rows with OnService 0 are dropped before the ascending sort, so Sort values 3, 1, 2 give
        // the order 1, 2, 3. List.Sort is not stable, so rows with equal Sort values may come in
        // any order.
        _subStoryDatas.RemoveAll(delegate (_Datatable.SubStory oneSubStroyData)
        {
            return oneSubStroyData.OnService == 0;
        });
        _subStoryDatas.Sort(delegate (_Datatable.SubStory subStoryData1, _Datatable.SubStory subStoryData2)
        {
            return subStoryData1.Sort.CompareTo(subStoryData2.Sort);
        });

        _subStoryListTableView.makeCellDelegate = MakeCell;
        _subStoryListTableView.countOfCellDelegate = CountOfCell;
        _subStoryListTableView.selectCellDelegate = SelectCell;

        // Clearing the shared cache makes the cells check voice files on disk again each time this
        // scene opens.
        UITableViewSubStoryListCell.ResetVoiceDownloadState();
    }

    protected override void ShowAnimation(System.Action endOfShowAnimation, System.Action endedShowAnimationEvent)
    {
        // The table is filled only once the base show animation reports its end through the second
        // callback.
        base.ShowAnimation(endOfShowAnimation, delegate () {
            _subStoryListTableView.Reload(true, false);
        });
    }

    protected override void HideAnimationAfterLodeNewScene(System.Action endOfHideAnimation)
    {
        base.HideAnimationAfterLodeNewScene(endOfHideAnimation);

        // The bars are hidden only when heading to StoryPlayer, whose own hide step shows the same
        // bars again.
        if (SceneManager.Inst.nextSceneName == "StoryPlayer")
        {
            TopBar.Inst.HideAnimation(false, 0.3f);
            BottomBar.Inst.HideAnimation(false, 0.3f);
        }
    }

    public override bool WillHideScene()
    {
        _collectionListPopup.Hide();

        return base.WillHideScene();
    }
    
    void TouchBackButton(UIButton button)
    {
        SceneManager.Inst.BackSceneAsync(1, true);
    }

    int CountOfCell(UITableView tableView)
    {
        return _subStoryDatas.Count;
    }

    GameObject MakeCell(UITableView tableView, int index)
    {
        // A cell is taken from the reuse pool under its type name, and a new prefab instance is
        // made only when the pool has none.
        GameObject listCell = tableView.GetCellObjectInReusedPool("UITableViewSubStoryListCell");
        if (listCell == null)
        {
            listCell = Instantiate(_subStoryListCellPrefab);
        }

        UITableViewSubStoryListCell companionListCell = listCell.GetComponent<UITableViewSubStoryListCell>();
        // Hands the cell three callbacks: the info button, the voice download with a story text
        // ID, and the voice actor list.
        companionListCell.SetData(_subStoryDatas[index], TouchInformationButton, TouchVoiceDownButton, TouchVoiceInformationButton);

        return listCell;
    }

    int CountOfListCell(UITableView tableView)
    {
        return _collectionList.Count;
    }

    GameObject MakeListCell(UITableView tableView, int index)
    {
        GameObject listCell = tableView.GetCellObjectInReusedPool("UITableViewServantPopupCollectionCell");
        if (listCell == null)
        {
            listCell = Instantiate(_collectionListCellPrefab);
        }

        UITableViewServantPopupCollectionCell companionListCell = listCell.GetComponent<UITableViewServantPopupCollectionCell>();
        companionListCell.SetData(_collectionList[index]);

        return listCell;
    }

    GameObject MakeVoiceListCell(UITableView tableView, int index)
    {
        GameObject listCell = tableView.GetCellObjectInReusedPool("UITableViewServantVoiceEntryPopupCell");
        if (listCell == null)
        {
            listCell = Instantiate(_voiceEntryListCellPrefab);
        }

        UITableViewServantVoiceEntryPopupCell companionListCell = listCell.GetComponent<UITableViewServantVoiceEntryPopupCell>();
        // Uses the text ID of _selectSubStory, so actor names belong to the story whose button
        // opened the popup.
        companionListCell.SetData(_storyServantList[index], _selectSubStory.StoryTextID);

        return listCell;
    }

    int CountOfVoiceServantListCell(UITableView tableView)
    {
        return _storyServantList.Count;
    }

    void SelectCell(UITableView tableView, int index, UITableViewCell cell)
    {
        UITableViewSubStoryListCell subStoryCell = cell as UITableViewSubStoryListCell;
        switch (subStoryCell.getCellState)
        {
            case UITableViewSubStoryListCell.CellState.ABLE:
                {
                    SceneManager.Inst.ShowLoadingView(0.3f);
                    // A null result means success, and the same cell plays its open animation,
                    // which switches the cell to OPEN when it ends. Any other result is cast to
                    // string and shown as an alert.
                    LSHandler.Inst.doSubStoryClear(_subStoryDatas[index].ID, delegate (object subStoryClearResult) {
                        SceneManager.Inst.HideLoadingView();

                        if (subStoryClearResult == null)
                        {
                            subStoryCell.PlayOpenAnimation(null);
                        }
                        else
                        {
                            SSAlertView.ShowConfirmAlertView((string)subStoryClearResult);
                        }
                    });
                }
                break;
            case UITableViewSubStoryListCell.CellState.OPEN:
                {
                    // StoryPlayerLogic reads this value in its SceneInit.
                    LSUIHandler.Inst.storyTextID = _subStoryDatas[index].StoryTextID;
                    SceneManager.Inst.LoadSceneAsync("StoryPlayer");
                }
                break;
            case UITableViewSubStoryListCell.CellState.CLOSE:
                {
                    // A locked cell opens the same condition popup as its info button.
                    TouchInformationButton(_subStoryDatas[index]);
                }
                break;
        }
    }

    void TouchInformationButton(_Datatable.SubStory subStory)
    {
        // Only nonzero servant slots are kept. For example, IDs 12, 0, 7, 0, 0 give the list [12,
        // 7].
        _collectionList.Clear();
        if (subStory.ServantID_0 != 0)
            _collectionList.Add(subStory.ServantID_0);

        if (subStory.ServantID_1 != 0)
            _collectionList.Add(subStory.ServantID_1);

        if (subStory.ServantID_2 != 0)
            _collectionList.Add(subStory.ServantID_2);

        if (subStory.ServantID_3 != 0)
            _collectionList.Add(subStory.ServantID_3);

        if (subStory.ServantID_4 != 0)
            _collectionList.Add(subStory.ServantID_4);

        _collectionListPopup.Show(LSHandler.Inst.user.idLeaderServant, DatatableManager.GetUIText(UIText.SUBSTORY_CONDITION_POPUP_TITLE),
                                    CountOfListCell, MakeListCell, delegate (UIButton button) {
                                        _collectionListPopup.Hide();
                                    });
    }

    void RemoveNoVoiceServant(int storyTextId)
    {
        // Drops every servant with a null or empty voice actor name for this story.
        _storyServantList.RemoveAll(delegate (int servantId)
        {
            if (string.IsNullOrEmpty(DatatableManager.GetServantStoryVoiceActorByServantIDAndTextID(servantId, storyTextId)))
            {
                return true;
            }

            return false;
        });
    }

    void TouchVoiceInformationButton(_Datatable.SubStory subStory)
    {
        _storyServantList = DatatableManager.GetStoryServantList(subStory.StoryTextID);
        RemoveNoVoiceServant(subStory.StoryTextID);

        // Stored even when the list turns out empty and no popup is shown.
        _selectSubStory = subStory;

        if (_storyServantList.Count == 0)
        {
            SSAlertView.ShowConfirmAlertView(UIText.STORY_NOT_READY_VOICE_ACTOR);

            return;
        }

        _servantVoiceListPopup.Show(LSHandler.Inst.user.idLeaderServant, DatatableManager.GetUIText(UIText.STORY_VOICE_ENTRY),
                                    CountOfVoiceServantListCell, MakeVoiceListCell, delegate (UIButton button) {
                                        _servantVoiceListPopup.Hide();
                                    });
    }

    void TouchVoiceDownButton(int storyTextID)
    {
        // The result comes back through CompletVoiceDown.
        DownloadManager.Inst.CheckStoryVoiceResourceAndDownload(storyTextID, CompletVoiceDown);
    }

    public void CompletVoiceDown(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return;
        }
        // Marks the path as present in the shared cache, so reloaded cells hide their download
        // button without checking the file again.
        UITableViewSubStoryListCell.SetVoiceDownloadState(path, true);
        _subStoryListTableView.Reload(false, false);
    }
}
