/*
 * Drives the album scene. It lists the servant types whose album number is zero or more, sorts
 * them with the sort choice kept in shared settings, and groups them into table rows: title rows,
 * each followed by rows of up to four servant IDs. Unlocked and total counts for each title row
 * are cached by row index, and the table view's delegates read those lists to size and fill cells.
 * Confirming a different sort in the popup rebuilds the rows and reloads the table. The scroll
 * position is saved when leaving forward and restored when the scene is shown again.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using System;
using static _Datatable;
using static __Datatable;


public class AlbumLogic : LSSceneLogic
{
	[SerializeField] private UITableView albumTableView;
	[SerializeField] private GameObject albumTableViewCellPrefab;
	[SerializeField] private GameObject titleTableViewCellPrefab;

	[SerializeField] private FilterAndSorterPopup filterAndSorterPopup;
	[SerializeField] private GuageController gauge;

	/// <summary>
	/// Filtered servant types in the current sort order; the key delegates in MakeDataList receive
	/// positions in this list.
	/// </summary>
	private List<_Datatable.ServantType> servantDataList = new List<_Datatable.ServantType>();
	private List<AlbumData> albumDataList = new List<AlbumData>();
	/// <summary>
	/// Keyed by row index in albumDataList and filled only for title rows. MakeCell looks entries
	/// up by the same index, so this must be rebuilt after every change to the rows, as
	/// MakeDataList does.
	/// </summary>
	private Dictionary<int, TitleData> dtTitleData = new Dictionary<int, TitleData>();

	/// <summary>
	/// One table row: a Title row carries only its text; an Album row carries a list of up to
	/// MAX_ID_SERVANT IDs, and for every other type that list is null.
	/// </summary>
	private struct AlbumData
	{
		private const int MAX_ID_SERVANT = 4;

		public enum Type
		{
			None,
			Title,
			Album,
		}

		public Type type;
		public string title;
		public List<int> idServantList;

		public AlbumData(Type type) : this(type, null)
		{

		}

		public AlbumData(Type type, string title)
		{
            this.type = type;
			this.title = title;

			if (this.type == Type.Album)
			{
				this.idServantList = new List<int>();
			}
			else
			{
				this.idServantList = null;
			}
		}

		public int servantCount
		{
			get {
				return (this.idServantList == null) ? 0 : this.idServantList.Count;
			}
		}

		/// <summary>
		/// Returns false either when the row was already full, in which case the ID is not added,
		/// or when this add fills it. Example: a row holding 3 IDs stores the 4th and returns
		/// false, telling the caller to save the row. Only valid on Album rows, since other rows
		/// have no list.
		/// </summary>
		public bool AddServant(int idServant)
		{
			if (this.idServantList.Count >= MAX_ID_SERVANT)
			{
				return false;
			}

			this.idServantList.Add(idServant);

			return (this.idServantList.Count < MAX_ID_SERVANT);
		}
	}

	public class TitleData
	{
		public string data;
		public int effectiveValue;
		public int maxValue;
	}

	/// <summary>
	/// The album sort choice and its direction live in LSUIHandler's shared sort data, not in this
	/// component.
	/// </summary>
	private int currentSorter
	{
		get {
			return LSUIHandler.Inst.sceneSortData.album;
		}
		set {
			LSUIHandler.Inst.sceneSortData.album = value;
		}
	}

	private FilterRightCheckButton.CheckBoxState currentSorterState
	{
		get {
			return LSUIHandler.Inst.sceneSortData.albumState;
		}
		set {
			LSUIHandler.Inst.sceneSortData.albumState = value;
		}
	}

	protected override void SceneInit ()
	{
		base.SceneInit();

        SceneManager.Inst.SetDefaultBackbuttonDelegate();

        Mate.Inst.LoadMate(33, 0);

        CustomInit();
	}

    protected override void ShowAnimation(Action endOfShowAnimation = null, Action endedShowAnimationEvent = null)
    {
        // When a position was saved, the table is reloaded once and scrolled to that offset before
        // the final reload.
        base.ShowAnimation(endOfShowAnimation, ()=>
                           {
                               if (LSUIHandler.Inst.dicTableViewPositionY.ContainsKey("Album"))
                               {
                                   albumTableView.Reload(false, true);
                                   albumTableView.SetContentOffset(albumTableView.contentView.transform.localPosition.x, LSUIHandler.Inst.dicTableViewPositionY["Album"], false);
                               }
                               albumTableView.Reload(true, false);
                           });
    }

	protected override void HideAnimationBeforeLoadNewScene(Action endOfHideAnimation)
	{
		// The entry is dropped on every exit and written back only when moving forward, so any
		// other kind of exit leaves no saved position. The Remove also keeps Add from throwing on
		// a duplicate key.
		LSUIHandler.Inst.dicTableViewPositionY.Remove("Album");
		if (SceneManager.Inst.nextLoadDirection == SceneManager.LoadDirection.Next)
		{
			LSUIHandler.Inst.dicTableViewPositionY.Add("Album", this.albumTableView.GetContentOffset().y);
		}

		endOfHideAnimation();
	}

	private void CustomInit()
	{
		this.filterAndSorterPopup.SetConfirmButtonAction(TouchConfirmButton);

		// The gauge reads servantDataList, so MakeServantDataList must run before InintGauge.
		MakeServantDataList();
		MakeDataList();
		InintGauge();

		this.albumTableView.makeCellDelegate = MakeCell;
		this.albumTableView.countOfCellDelegate = CountOfCell;
		this.albumTableView.heightOfCellDelegate = HeightOfCell;
		this.albumTableView.selectCellDelegate = SelectCellDelegate;
	}

	private void MakeServantDataList()
	{
		this.servantDataList.Clear();

		foreach (KeyValuePair<int, _Datatable.ServantType> pair in Datatable.Inst.dtServantType)
		{
			// Only negative album numbers are excluded, so a type with album number 0 is listed.
			if (pair.Value.AlbumNum < 0)
			{
				continue;
			}

			this.servantDataList.Add(pair.Value);
		}
	}

	private void MakeDataList()
	{
		// Grouping merges only consecutive equal keys, so it relies on the sort placing equal keys
		// together. Example: rarities sorted as 5, 5, 3 give title "5", row [a, b], title "3", row
		// [c].
		SortServantDataList();
		this.albumDataList.Clear();

		switch ((PopupSorter)this.currentSorter)
		{
		case PopupSorter.ALBUM_ATTRIBUTE:
			MakeAlbumDataList(true, (int index) => {
				return this.servantDataList[index].Attribute.ToString();
			});
			break;
		case PopupSorter.ALBUM_RARITY:
			MakeAlbumDataList(true, (int index) => {
				return this.servantDataList[index].Card_Rarity.ToString();
			});
			break;
		case PopupSorter.ALBUM_ILLUSTRATOR:
			MakeAlbumDataList(true, (int index) => {
				return this.servantDataList[index].Illustrator;
			});
			break;
		case PopupSorter.ALBUM_SERVANT_VOICE:
			MakeAlbumDataList(true, (int index) => {
				return this.servantDataList[index].ServantVoice;
			});
			break;
		default:
			// Any other sorter has no key, producing one run of rows of four with no titles.
			MakeAlbumDataList(false, null);
			break;
		}

		MakeTitleDT();
	}

	private void MakeTitleDT()
	{
		this.dtTitleData.Clear();
		int maxValue = 0;
		int effectiveValue = 0;

		for (int i = 0; i < this.albumDataList.Count; i++)
		{
			maxValue = 0;
			effectiveValue = 0;

			TitleData tempData = new TitleData();
			if (this.albumDataList[i].type == AlbumData.Type.Title)
			{
				// Group sizes come from the album rows that follow this title row in the list.
				CountAlbumServant(i, ref effectiveValue, ref maxValue);
				tempData.data = this.albumDataList[i].title;
				tempData.effectiveValue = effectiveValue;
				tempData.maxValue = maxValue;
				
				this.dtTitleData[i] = tempData;
			}
		}
	}

	private void InintGauge()
	{
		int maxValue = 0;
		int currentValue = 0;

		foreach (_Datatable.ServantType servantType in this.servantDataList)
		{
			// The maximum counts only positive album numbers, while the current value counts every
			// listed servant the user has unlocked.
			if (servantType.AlbumNum > 0)
			{
				maxValue++;
			}

			if (Datatable.Inst.dtServant.ContainsKey( servantType.ID ) == false)
			{
				continue;
			}

			__Datatable.Servant servant = Datatable.Inst.dtServant[servantType.ID];
			ServantBookType openState = LSHandler.Inst.user.GetCurrentServantStep(servant.ID);
			if (openState != ServantBookType.None)
			{
				currentValue ++;
			}
		}
		gauge.RedrawGauge(currentValue, maxValue);
	}

	private void SortServantDataList()
	{
		string[] sortKeys = SSSortMagician.SortString(this.currentSorter, this.currentSorterState);
		SSSortMagician.SortMagic(ref servantDataList, sortKeys);
	}

	/// <summary>
	/// The first key emits a title. After that, a servant whose key differs from the previous one
	/// closes the current row and emits a new title, and a row closes when it reaches four IDs.
	/// Example: six servants sharing one key give a title, a row of 4 and a row of 2. An empty
	/// servant list adds nothing.
	/// </summary>
	private void MakeAlbumDataList(bool isUseTitle, Func<int, string> getServantDataDelegate)
	{
		if (this.servantDataList.Count <= 0)
		{
			return;
		}

		string lastTitle = null;
		if (getServantDataDelegate != null)
		{
			lastTitle = getServantDataDelegate(0);
			if (isUseTitle)
			{
				SaveTitleAlbumData(lastTitle);
			}
		}		
		
		AlbumData albumData = new AlbumData(AlbumData.Type.Album);
		for (int i = 0; i < this.servantDataList.Count; i++)
		{
			// The static string.Equals treats two nulls as equal, so servants with no illustrator
			// or voice share one group.
			if ((getServantDataDelegate != null) && (string.Equals(getServantDataDelegate(i), lastTitle) == false))
			{
				lastTitle = getServantDataDelegate(i);
				albumData = SaveAndNewAlbumData(albumData);
				if (isUseTitle)
				{
					SaveTitleAlbumData(lastTitle);
				}
			}

			if (albumData.AddServant(this.servantDataList[i].ID) == false)
			{
				albumData = SaveAndNewAlbumData(albumData);
			}
		}

		// Flushes the last partial row; a row that is still empty is discarded.
		SaveAndNewAlbumData(albumData);
	}

	private void SaveTitleAlbumData(string title)
	{
		this.albumDataList.Add(new AlbumData(AlbumData.Type.Title, title));
	}

	private AlbumData SaveAndNewAlbumData(AlbumData data)
	{
		// An empty row is handed back unchanged rather than stored. This lets callers save at each
		// key change without adding blank rows, for example when a key change comes right after a
		// row of four.
		if (data.servantCount <= 0)
		{
			return data;
		}

		this.albumDataList.Add( data );
		return new AlbumData(AlbumData.Type.Album);
	}

	private int CountOfCell(UITableView tableView)
	{
		return this.albumDataList.Count;
	}

	/// <summary>
	/// Heights must match the row types: 60 for titles, 180 for rows of slots.
	/// </summary>
	private float HeightOfCell(UITableView tableView, int index)
	{
		switch (this.albumDataList[index].type)
		{
		case AlbumData.Type.Title:
			return 60f;
		case AlbumData.Type.Album:
			return 180f;
		default:
			Debug.LogError("AlbumData Type Error");
			return 0f;
		}
	}

	private GameObject MakeCell(UITableView tableView, int index)
	{
        GameObject cell = null;
        TitleData data = null;
        switch (this.albumDataList[index].type)
		{

            case AlbumData.Type.Title:
                // Cells are taken from the table's reuse pool by identifier, and a prefab is
                // instantiated only when the pool has none.
                cell = tableView.GetCellObjectInReusedPool("UITableViewTitleCell");
                if (cell == null)
                {
                    cell = Instantiate(titleTableViewCellPrefab) as GameObject;
                }

                if (this.dtTitleData.ContainsKey(index))
                {
                    data = this.dtTitleData[index];
                }
                else
                {
                    // A title row with no cached counts is returned without being filled.
                    return cell;
                }

                switch ((PopupSorter)this.currentSorter)
                {
                    case PopupSorter.ALBUM_ATTRIBUTE:
                        int attribute = -1;
                        // Attribute and rarity groups keep their key as text, so it is parsed back
                        // to a number for the icon.
                        int.TryParse(data.data, out attribute);
                        if (attribute == -1)
                        {
                            Debug.LogError("Attribute Value Error");
                            return cell;
                        }
                        cell.GetComponent<UITableViewTitleCell>().SetAttribute(attribute, data.effectiveValue, data.maxValue);
                        break;

                    case PopupSorter.ALBUM_RARITY:
                        int rarity = -1;
                        int.TryParse(data.data, out rarity);
                        if (rarity == -1)
                        {
                            Debug.LogError("Rarity Value Error");
                            return cell;
                        }
                        cell.GetComponent<UITableViewTitleCell>().SetRarity(rarity, data.effectiveValue, data.maxValue);
                        break;

                    case PopupSorter.ALBUM_ILLUSTRATOR:

                    // Illustrator and voice groups share the plain-text title form.
                    case PopupSorter.ALBUM_SERVANT_VOICE:
                        if (data.data == null)
                        {
                            Debug.LogError("String Value Error");
                            return cell;
                        }
                        cell.GetComponent<UITableViewTitleCell>().SetTitle(data.data, data.effectiveValue, data.maxValue);

                        break;
                    default:
                        break;
                }
                break;
            case AlbumData.Type.Album:
                cell = tableView.GetCellObjectInReusedPool("UITableViewAlbumCell");
                if (cell == null)
                {
                    cell = Instantiate(albumTableViewCellPrefab) as GameObject;
                }
                cell.gameObject.GetComponent<UITableViewAlbumCell>().setData(this.albumDataList[index].idServantList);
                break;
        }
		return cell;
	}

	private void SelectCellDelegate(UITableView tableView , int index , UITableViewCell cell)
	{

	}

	private void TouchBackButton(UIButton button)
	{
		SceneManager.Inst.BackSceneAsync(1, true);
	}

	/// <summary>
	/// Walks forward from the title row, stopping at the first row with zero servants; title rows
	/// report zero, so the walk ends at the next group. Each album row adds its ID count to the
	/// total, and each ID that is in the servant table and passes CheckServantBook adds one to the
	/// effective count. Example: rows of 4 and 2 with 3 unlocked give 3 of 6.
	/// </summary>
	private void CountAlbumServant(int index, ref int effectiveValue, ref int totalValue)
	{
		for (int i = (index + 1); i < this.albumDataList.Count; i++)
		{
			if (this.albumDataList[i].servantCount == 0)
			{
				break;
			}

			totalValue = totalValue + this.albumDataList[i].servantCount;
			
			for (int j = 0; j < this.albumDataList[i].idServantList.Count; j++)
			{
				if (Datatable.Inst.dtServant.ContainsKey(this.albumDataList[i].idServantList[j]) == false)
				{
					continue;
				}

				__Datatable.Servant servant = Datatable.Inst.dtServant[this.albumDataList[i].idServantList[j]];
				if (LSHandler.Inst.user.CheckServantBook(servant.ID))
				{
					effectiveValue = effectiveValue + 1;
				}
			}
		}
	}

	private void TouchFilterButton(UIButton button)
	{
		this.filterAndSorterPopup.ShowPopUp(0, this.currentSorter, this.currentSorterState);
	}

	private void TouchConfirmButton(int filterBitMask, int sortType, FilterRightCheckButton.CheckBoxState sorterButtonState)
	{
		// Confirming the same sorter and direction skips the rebuild and reload.
		if ((this.currentSorter == sortType) && (this.currentSorterState == sorterButtonState))
		{
			return;
		}

		this.currentSorter = sortType;
		this.currentSorterState = sorterButtonState;

		MakeDataList();
		this.albumTableView.Reload(true, true);
	}
}
