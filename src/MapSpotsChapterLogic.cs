/*
 * Shows a popup that lists map areas grouped under chapter headings and lets the player pick one.
 * ShowChapterPopUp builds the row list (dataList) from area IDs, points the table view at this
 * class's callbacks, starts the show animation and sizes the popup. The table then reads dataList
 * for row counts, heights and cells. Picking an area writes it to the shared scene data under
 * "MapSpots", runs the caller's callback and closes the popup; the close button closes it without
 * changing the pick.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapSpotsChapterLogic : MonoBehaviour 
{   
    [SerializeField]
    private UITableView ChapterTableView;
    [SerializeField]
    private GameObject ChapterCellPrefab;
    [SerializeField]
    private GameObject ChapterTitleCellPrefab;
    [SerializeField]
    private UIView ChapterPopUp;
    [SerializeField]
    private UISlicedImageView PopupBackgroundImageView;
    [SerializeField]
    private UISlicedImageView TableBackgroundImageView;
    [SerializeField]
    private UISlicedImageView TableViewScrollbarBackgroundView;
    [SerializeField]
    private UIMaskView TopTableMaskVIew;
    [SerializeField]
    private UIMaskView BottomTableMaskVIew;

    [SerializeField]
    private UILabel PopUpTitleLabel;

    public delegate void TouchCompletedDelegateMethod();
    /// <summary>
    /// Set on each ShowChapterPopUp call and invoked after a pick, before the hide animation
    /// starts.
    /// </summary>
    TouchCompletedDelegateMethod touchCompletedDelegate;

    /// <summary>
    /// One table row: for Title rows _data is the chapter number, for Chapter rows it is an area
    /// ID.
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

    List<ListData> dataList = new List<ListData>();
    public enum ListType
    {
        None,
        Title,
        Chapter
    }
    public void ShowChapterPopUp(ref List<int> list, TouchCompletedDelegateMethod touchDelegate = null)
    {
        // An empty list leaves the popup hidden and its previous rows and callbacks in place.
        if (list.Count < 1) return;
        
        MakeTitleData(ref list);
        // The callbacks are set before setData, whose animation callback reloads the table and
        // reads them.
        ChapterTableView.makeCellDelegate = MakeCell;
        ChapterTableView.countOfCellDelegate = CountOfCell;
        ChapterTableView.selectCellDelegate = SelectCellDelegate;
        ChapterTableView.heightOfCellDelegate = HeightOfCell;
        setData();

        touchCompletedDelegate = touchDelegate;

        // At most four rows set the visible height; the scrollbar background shows only when there
        // are more areas than that.
        int chapterShowCount = 4;

        if (chapterShowCount > list.Count)
        { 
            chapterShowCount = list.Count;   
        }

        TableViewScrollbarBackgroundView.gameObject.SetActive(list.Count > chapterShowCount); 

        // The sizing counts areas only, not chapter headings. With 3 areas the table is 3 ×
        // heightOfCell tall and centred by moving it down by half that height.
        float tableHeight = (float)chapterShowCount * ChapterTableView.heightOfCell;
        ChapterTableView.transform.localPosition = new Vector3(ChapterTableView.transform.localPosition.x, -tableHeight / 2f, ChapterTableView.transform.localPosition.z);
        ChapterTableView.height = tableHeight;
        TableBackgroundImageView.height = tableHeight + 30f;
        // The sliced popup background wraps the table background plus its fixed top and bottom
        // borders.
        PopupBackgroundImageView.height = TableBackgroundImageView.height + PopupBackgroundImageView.fixedRegionTop + PopupBackgroundImageView.fixedRegionBottom;

        // Both masks sit just outside the table background's edges, with small offsets of 4 and 6
        // units.
        TopTableMaskVIew.transform.localPosition = new Vector3 (TopTableMaskVIew.transform.localPosition.x, (TopTableMaskVIew.height + TableBackgroundImageView.height) / 2f - 4f , TopTableMaskVIew.transform.localPosition.z);
        BottomTableMaskVIew.transform.localPosition = new Vector3 (BottomTableMaskVIew.transform.localPosition.x, -(BottomTableMaskVIew.height + TableBackgroundImageView.height) / 2f + 6f, BottomTableMaskVIew.transform.localPosition.z);

        PopUpTitleLabel.transform.localPosition = new Vector3(PopUpTitleLabel.transform.localPosition.x, PopUpTitleLabel.height + TableBackgroundImageView.height / 2f + 4f, PopUpTitleLabel.transform.localPosition.z);
    }


    /// <summary>
    /// A heading is added only when an area's chapter equals the next expected number, starting at
    /// 1, so headings appear only for chapters 1, 2, 3… met in that order.
    /// </summary>
    private void MakeTitleData(ref List<int> areaIDList)
    {
        dataList.Clear();
        int chapterNum = 1;
        for (int i = 0; i < areaIDList.Count; i++)
        {
            if (chapterNum == Datatable.Inst.dtArea[areaIDList[i]].Chapter)
            {
                dataList.Add(new ListData(ListType.Title, Datatable.Inst.dtArea[areaIDList[i]].Chapter));
                chapterNum++;
            }
            dataList.Add(new ListData(ListType.Chapter, areaIDList[i]));
        }
        TitleRemover();
    }
    /// <summary>
    /// When there is exactly one heading, the row at index 0 is removed.
    /// </summary>
    private void TitleRemover()
    {
        int num = 0;
        for(int i = 0; i < dataList.Count; i++)
        {
            if(dataList[i]._listType == ListType.Title)
            {
                num++;
            }
        }
        if(num == 1)
        {
            dataList.RemoveAt(0);
        }
    }
    /// <summary>
    /// These heights must match the row types MakeCell builds; an unknown type logs an error and
    /// gets height 0.
    /// </summary>
    private float HeightOfCell(UITableView tableView, int index)
    {
        switch (dataList[index]._listType)
        {
            case ListType.Title: return 80f;
            case ListType.Chapter: return 88f;
            default: Debug.LogError("ChapterListType Type Error"); return 0;
        }
    }
    private void setData()
    {

        // Reload and scroll run only after the show animation completes.
        AnimationEffect.PopupShowAnimation(ChapterPopUp, delegate ()
        {
            ChapterTableView.Reload();
            // to tableview to show all step close to chapter end
            if ((int)LSUIHandler.Inst.dicSceneData["MapSpots"] - 3 > 0)
            {
                ChapterTableView.SetContentOffset((int)LSUIHandler.Inst.dicSceneData["MapSpots"] - 2, false);
                
            }
            else
            {
                ChapterTableView.SetContentOffset(0, false);
            }

        });

        
    }

    /// <summary>
    /// Reuses a pooled cell for the row type when one exists, otherwise instantiates the matching
    /// prefab. Any other type returns null.
    /// </summary>
    private GameObject MakeCell(UITableView tableView, int index)
    {
        GameObject cellObject = null;
        switch (dataList[index]._listType)
        {
            case ListType.Title:
                cellObject = tableView.GetCellObjectInReusedPool("UITableViewChapterTitleCell");
                if (cellObject == null) cellObject = GameObject.Instantiate(ChapterTitleCellPrefab);
                cellObject.GetComponent<UITableViewTitleCell>().SetTitle(LSUIHandler.Inst.StringBuilderAppendFormat(UIText.STORY_CHAPTER_TITLE, dataList[index]._data.ToString()));
                break;
            case ListType.Chapter:
                cellObject = tableView.GetCellObjectInReusedPool("ChapterCellPrefab");
                if (cellObject == null) cellObject = GameObject.Instantiate(ChapterCellPrefab);
                cellObject.GetComponent<MapSpotsChapterCell>().setData(dataList[index]._data);
                break;
        }

        return cellObject;
    }

    private int CountOfCell(UITableView tableView)
    {
        return dataList.Count;
    }

    private void SelectCellDelegate(UITableView tableView, int index, UITableViewCell cell)
    {
        // Heading rows cannot be picked.
        if (dataList[index]._listType == ListType.Title) return;
        // Stored as a long in the shared scene data, which setData and HideChapterPopUp later read
        // back.
        LSUIHandler.Inst.dicSceneData["MapSpots"] = (long)dataList[index]._data;
        ChapterTableView.Reload();
        
        if (touchCompletedDelegate != null) touchCompletedDelegate();
        HideChapterPopUp();
    }

    private void HideChapterPopUp()
    {

        // Uses the same scroll rule as setData, so the table is already positioned at the chosen
        // area before the hide animation.
        if ((int)LSUIHandler.Inst.dicSceneData["MapSpots"] - 3 > 0)
        {
            ChapterTableView.SetContentOffset((int)LSUIHandler.Inst.dicSceneData["MapSpots"] - 2, false);
        }
        else
        {
            ChapterTableView.SetContentOffset(0, false);
        }
        AnimationEffect.PopupHideAnimation(ChapterPopUp);
    }
    
    /// <summary>
    /// Closes the popup without changing "MapSpots" or invoking the callback.
    /// </summary>
    private void TouchCloseButton()
    {
        HideChapterPopUp();
    }
}
