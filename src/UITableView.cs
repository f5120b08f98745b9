/*
 * Shows a vertically scrolling list whose rows are built on demand by caller-supplied delegates,
 * keeping only rows near the visible window alive and recycling the rest through per-identifier
 * pools. A reload asks countOfCellDelegate for the row count, lays out each row's top offset and
 * height, sizes the content view, and creates the visible rows with makeCellDelegate. Scrolling
 * then runs UpdateCell to trim and refill that window. Inserts and removals animate a shared
 * height ratio and relay out on every step, with removed rows kept in their old slots until
 * EndUpdate discards them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UITableView : UIScrollView
{
	/// <summary>
	/// The height and make delegates receive the data index, in which rows still being removed are
	/// not counted.
	/// </summary>
	public delegate int CountOfCellDelegateMethod(UITableView tableView);
	public delegate float HeightOfCellDelegateMethod(UITableView tableView, int index);
	public delegate GameObject MakeCellDelegateMethod(UITableView tableView, int index);
	public delegate void SelectCellDelegateMethod(UITableView tableView, int index, UITableViewCell cell);

	/// <summary>
	/// Entry directions for load, insert and remove animations; None means no movement.
	/// </summary>
	public enum UITableAnimationDirection
	{
		None = 0,
		Bottom,
		Left,
		Right,
		Cross
	};

	/// <summary>
	/// Pairs a live row object with its layout index; during a removal animation that index still
	/// counts the rows being removed, so it can differ from the caller's data index.
	/// </summary>
	public class CellInformation
	{
		public GameObject cellObject;
		public int index;
		public CellInformation(GameObject _cellObject, int _index)
		{
			cellObject = _cellObject;
			index = _index;
		}
	};

	/// <summary>
	/// Most pooled objects kept per reuse identifier; rows beyond this go to RemoveObject instead.
	/// </summary>
	private int _poolMaxiumCount = 100;
	[SerializeField]
	private UITableAnimationDirection _loadAnimationType = UITableAnimationDirection.None;
	[SerializeField]
	private bool _isMultipleSelection = false;
	/// <summary>
	/// Row height used for every row when heightOfCellDelegate is not set.
	/// </summary>
	public float heightOfCell;
	/// <summary>
	/// Extra rows kept alive above and below the visible window, so they exist before they scroll
	/// in.
	/// </summary>
	public int preReloadCellCount_Top = 1;
	public int preReloadCellCount_Bottom = 1;

	/// <summary>
	/// Row under the current touch, or -1; set on mouse down and read on mouse up.
	/// </summary>
	private int _currentSelectCellIndex = -1;
	private HashSet<int> _selectedCellIndexes = new HashSet<int>();

	private int _countOfCell = 0;
	/// <summary>
	/// Live rows in ascending index order; RemoveCell, DeselectCell and UpdateCell rely on this
	/// order when walking it alongside sorted index lists.
	/// </summary>
	private List<CellInformation> _showCells = null;
	/// <summary>
	/// Top offset and height of every layout row, rebuilt by MakeCellPositionList on each reload.
	/// </summary>
	private List<float> _cellPositionsOfIndex = null;
	private List<float> _cellHeightsOfIndex = null;
	private Dictionary<string, List<GameObject>> _cellObjectPool = null;
	/// <summary>
	/// A value outside the declared enum members, used only to mark a reload started by Clear,
	/// which forces the row count to zero.
	/// </summary>
	private UITableAnimationDirection UITableAnimationDirectionClear
	{
		get
		{
			int a = -1;
			return (UITableAnimationDirection)a;
		}
	}

	private UITableViewCell _currentSelectCell = null;

	private int _showFirstCellindex = 0;
	private int _showLastCellindex = 0;
	private float _topOffset = 0.0f;
	private float _bottomOffset = 0.0f;

	public bool isMultipleSelection { get { return _isMultipleSelection; } }
	public int[] selectedCellIndexes { get { return _selectedCellIndexes.ToArray(); } }

	public MakeCellDelegateMethod makeCellDelegate = null;
	public CountOfCellDelegateMethod countOfCellDelegate = null;
	public HeightOfCellDelegateMethod heightOfCellDelegate = null;
	public SelectCellDelegateMethod selectCellDelegate = null;

	/// <summary>
	/// A new list on each call, so callers can change it without touching the table's own list; the
	/// entries themselves are shared.
	/// </summary>
	public List<CellInformation> showCells { get { return new List<CellInformation>(_showCells); } }

	private float _loadAnimationTime = 0.3f;
	private UITableAnimationDirection _insertAnimationType = UITableAnimationDirection.None;
	private UITableAnimationDirection _removeAnimationType = UITableAnimationDirection.None;
	private int[] _insertIndexes = null;
	private int[] _removeIndexes = null;
	/// <summary>
	/// Live rows taken out by RemoveCell, keyed by layout index, kept on screen while they shrink
	/// and recycled in EndRemoveCell.
	/// </summary>
	private Dictionary<int, CellInformation> _removedCells = null;
	private Dictionary<int, float> _removeCellHeights = null;
	/// <summary>
	/// _isUpdating blocks Reload, InsertCell and RemoveCell during an insert or remove animation;
	/// _isReloading blocks content dragging while a reload runs.
	/// </summary>
	protected bool _isUpdating = false;
	protected bool _isReloading = false;
	protected bool _isInit = false;

	/// <summary>
	/// Animated between 0 and 1 during inserts and removes; scales the height, vertical scale and
	/// sideways offset of the affected rows.
	/// </summary>
	private float _animationHeightRatio = 0.0f;

	void CustomInit()
	{
		_cellObjectPool = new Dictionary<string, List<GameObject>>(5);
		_showCells = new List<CellInformation>(20);
		_cellPositionsOfIndex = new List<float>();
		_cellHeightsOfIndex = new List<float>();
		_removedCells = new Dictionary<int, CellInformation>();
		_removeCellHeights = new Dictionary<int, float>();

		this.isHorizontalBounce = false;
		_isUpdating = false;
		// Starts as reloading, so MoveContentView ignores drags until the first reload finishes.
		_isReloading = true;
	}

	protected new void Awake()
	{
		base.Awake();
		CustomInit();
	}

	public override void RedrawObjectForKitMaker()
	{
		base.RedrawObjectForKitMaker();
		this.isHorizontalBounce = false;
	}

	/// <summary>
	/// Takes the oldest pooled object for the identifier, reactivates it and removes it from the
	/// pool; returns null for an unknown identifier or an empty pool.
	/// </summary>
	public GameObject GetCellObjectInReusedPool(string reuseidentifier)
	{
		if (_cellObjectPool.ContainsKey(reuseidentifier))
		{
			List<GameObject> poolList = _cellObjectPool[reuseidentifier];
			if (poolList.Count == 0)
			{
				return null;
			}

			GameObject pooledCell = poolList[0];
			pooledCell.SetActive(true);
			poolList.RemoveAt(0);
			return pooledCell;
		}
		return null;
	}

	public void Clear()
	{
		StopAllCoroutines();
		// The Clear marker sets the row count to zero, so every live row is recycled and none is
		// rebuilt; countOfCellDelegate must still be set.
		StartCoroutine(ReloadCoroutine(UITableAnimationDirectionClear, true));
	}

	public void Reload(bool isAnimation = true, bool isInitPosition = false)
	{
		if (_isUpdating == true)
		{
			return;
		}

		// The first reload always positions the content at its start, whatever the caller passed.
		if (_isInit == false)
		{
			isInitPosition = true;
			_isInit = true;
		}

		StopScoll();
		StopAllCoroutines();

		if (isAnimation == true)
		{
			StartCoroutine(ReloadCoroutine(_loadAnimationType, isInitPosition));
		}

		else
		{
			StartCoroutine(ReloadCoroutine(UITableAnimationDirection.None, isInitPosition));
		}
	}

	protected virtual void ReloadToUpdate()
	{
		StopAllCoroutines();
		StartCoroutine(ReloadCoroutine(UITableAnimationDirection.None, false));
	}

	/// <summary>
	/// With direction None or the Clear marker nothing is yielded, so the whole reload finishes
	/// inside StartCoroutine; other directions wait one frame after each row, so rows enter one
	/// after another.
	/// </summary>
	IEnumerator ReloadCoroutine(UITableAnimationDirection animationDirection, bool isInitPosition)
	{
		_isReloading = true;

		if (countOfCellDelegate == null)
		{
			_isReloading = false;
			Debug.LogError("UITableView : countOfCellDelegate is null");
			yield break;
		}
		_countOfCell = countOfCellDelegate.Invoke(this);
		// During a removal the delegate already reports the smaller count, so the live rows being
		// removed are added back to keep their slots. Example: removing visible rows 1 and 4 from
		// 6, the delegate says 4 and the layout uses 6.
		if (_removeIndexes != null)
		{
			_countOfCell += _removeIndexes.Length;
		}
		if (animationDirection == UITableAnimationDirectionClear)
		{
			_countOfCell = 0;
		}

		// Every live row is pooled or removed before the rows are rebuilt from scratch.
		foreach (CellInformation cellInfo in _showCells)
		{
			RemoveCellObject (cellInfo.cellObject);
		}
		_showCells.Clear();

		float contentViewHeight = MakeCellPositionList ();

		contentView.width = this.width;
		// The content is never shorter than the view.
		contentView.height = Mathf.Max(this.height, contentViewHeight);

		if (isInitPosition == true)
		{
			// With a view height of 500 and content of 1200, the content's local y becomes -700.
			contentView.transform.localPosition = new Vector3(contentView.transform.localPosition.x, this.height - contentView.height, contentView.transform.localPosition.z);
		}

		// Calls the base version, so this class's override, which runs UpdateCell and stops cell
		// animations, does not run here.
		base.UpdateContentOffset();
		_topOffset = contentViewOffsetFromLeftTop.y;
		_bottomOffset = _topOffset + height;
		_showFirstCellindex = -1;
		_showLastCellindex = -1;

		MakeCellIndex(ref _showFirstCellindex, ref _showLastCellindex, _topOffset, _bottomOffset);

		int startIndex = _showFirstCellindex;
		int lastIndex = _showLastCellindex;

		for (int index = startIndex; index < lastIndex; index++)
		{
			if (makeCellDelegate != null)
			{
				GameObject cellObject = MakeCellObject (index, animationDirection);
				// Rows being removed still get their old object placed by MakeCellObject but stay
				// out of _showCells, since _removedCells owns them.
				if (FindIndexInIndexes(index, ref _removeIndexes) == false)
				{
					_showCells.Add (new CellInformation (cellObject, index));
				}
			}
			else
			{
				PrintError("makeCellDelegate is null");
				_isReloading = false;
				yield break;
			}

			if (animationDirection != UITableAnimationDirectionClear && animationDirection != UITableAnimationDirection.None)
			{
				yield return 0;
			}
		}

		CheckBounceDirection();
		UpdateScrollBar();

		_isReloading = false;
	}

	public void ScrollsToTop(bool isAnimation = true)
	{
		SetContentOffset(0, isAnimation);
	}

	public void ScrollsToBottom(bool isAnimation = true)
	{
		SetContentOffset(_cellPositionsOfIndex.Count - 1, isAnimation);
	}

	/// <summary>
	/// Clamps index into range, then sets offsetY to the view height minus the content below that
	/// row's top. With ten 100-high rows and a height of 500, index 3 gives 500 - (1000 - 300) =
	/// -200; index 8 gives 300, which is clamped to 0.
	/// </summary>
	public void SetContentOffset(int index, bool isAnimation = true)
	{
		if (_cellPositionsOfIndex.Count == 0)
		{
			return;
		}

		StopScoll();

		if (index >= _cellPositionsOfIndex.Count)
		{
			index = _cellPositionsOfIndex.Count - 1;
		}
		if (index < 0)
		{
			index = 0;
		}
		int lastIndex = _cellPositionsOfIndex.Count - 1;

		float offsetY = _height - (_cellPositionsOfIndex[lastIndex] + _cellHeightsOfIndex[lastIndex] - _cellPositionsOfIndex[index]);
		if (offsetY > 0.0f)
		{
			offsetY = 0;
		}

		SetContentOffset(new Vector2(_contentViewTransform.localPosition.x, offsetY), isAnimation);
	}

	/// <summary>
	/// Indexes are positions in the new data, which countOfCellDelegate must already include.
	/// Ignored while another update runs or when empty; None reloads at once without animation. The
	/// caller's array is sorted in place and kept until EndUpdate.
	/// </summary>
	public void InsertCell(int[] indexes, UITableAnimationDirection animationType = UITableAnimationDirection.Bottom)
	{
		if (_isUpdating == true)
		{
			return;
		}

		if (indexes.Length == 0)
		{
			return;
		}

		if (animationType == UITableAnimationDirection.None)
		{
			Reload(false);
			return;
		}

		BeginUpdate();

		_insertIndexes = indexes;
		Array.Sort(_insertIndexes);
		_insertAnimationType = animationType;

		// ApplyChangeHeightRatio is fed values going from 0 toward 1, so inserted rows grow from
		// nothing; EndUpdate is passed as the step that runs at the end.
		AddAnimationInfo
		(
			new UIViewAnimationInfo_Float
			(
				0.3f,
				0.0f,
				1.0f,
				ApplyChangeHeightRatio,
				UIView.AnimationCurveOption.EaseOut,
				EndUpdate
			)
		);
	}

	/// <summary>
	/// Indexes refer to rows before removal, and countOfCellDelegate must already report the
	/// reduced count. Only removed rows that are currently live are animated and recorded in
	/// _removeIndexes; the rest vanish at the next layout.
	/// </summary>
	public void RemoveCell(int[] indexes, UITableAnimationDirection animationType = UITableAnimationDirection.Bottom)
	{
		if (_isUpdating == true)
		{
			return;
		}

		if (indexes.Length == 0)
		{
			return;
		}

		if (animationType == UITableAnimationDirection.None)
		{
			Reload(false);
			return;
		}

		BeginUpdate();

		List<int> removeIndexList = new List<int>();
		Array.Sort(indexes);
		_removeAnimationType = animationType;

		int indexOfShowCells = 0;
		int indexOfRemoveIndexes = 0;
		_removedCells.Clear();
		_removeCellHeights.Clear();
		// Merge walk over two sorted sequences; on a match the position is not advanced, because
		// RemoveAt shifts the next row into it. With live rows 0 to 4 and indexes {1, 3, 7}, rows
		// 1 and 3 are taken and the walk ends when the live rows run out.
		while (indexOfShowCells < _showCells.Count && indexOfRemoveIndexes < indexes.Length)
		{
			if (_showCells[indexOfShowCells].index > indexes[indexOfRemoveIndexes])
			{
				indexOfRemoveIndexes ++;
			}
			else if (_showCells[indexOfShowCells].index < indexes[indexOfRemoveIndexes])
			{
				indexOfShowCells ++;
			}
			else
			{
				_removedCells.Add(_showCells[indexOfShowCells].index, _showCells[indexOfShowCells]);
				removeIndexList.Add(_showCells[indexOfShowCells].index);
				_showCells.RemoveAt(indexOfShowCells);
			}
		}

		_removeIndexes = removeIndexList.ToArray();
		// Heights are read from the current layout before it is rebuilt, so removed rows shrink
		// from their real size.
		foreach (int removeCellIndex in _removeIndexes)
		{
			_removeCellHeights.Add(removeCellIndex, _cellHeightsOfIndex[removeCellIndex]);
		}

		AddAnimationInfo
		(
			new UIViewAnimationInfo_Float
			(
				0.3f,
				1.0f,
				0.0f,
				ApplyChangeHeightRatio,
				UIView.AnimationCurveOption.EaseOut,
				EndUpdate
			)
		);
	}

	/// <summary>
	/// With null or no indexes, every selected row is deselected. The set drops every given index,
	/// while the merge walk over both sorted lists clears the flag only on live rows.
	/// </summary>
	public void DeselectCell(params int[] indexes)
	{
		if (indexes == null || indexes.Length <= 0)
		{
			indexes = _selectedCellIndexes.ToArray();
		}

		Array.Sort(indexes);

		foreach (int index in indexes)
		{
			_selectedCellIndexes.Remove(index);
		}

		int indexOfShowCells = 0;
		int indexOfIndexes = 0;
		while (indexOfShowCells < _showCells.Count && indexOfIndexes < indexes.Length)
		{
			if (_showCells[indexOfShowCells].index > indexes[indexOfIndexes])
			{
				indexOfIndexes ++;
			}
			else if (_showCells[indexOfShowCells].index < indexes[indexOfIndexes])
			{
				indexOfShowCells ++;
			}
			else
			{
				UITableViewCell cellObject = _showCells[indexOfShowCells].cellObject.GetComponent<UITableViewCell>();
				cellObject.isSelected = false;

				indexOfShowCells ++;
				indexOfIndexes ++;
			}
		}
	}

	public void SetMultipleSelecttion(bool isMultipleSelection)
	{
		if (_isMultipleSelection == isMultipleSelection)
		{
			return;
		}

		// Switching mode drops every selection, on live rows and in the set.
		DeselectCell();
		_isMultipleSelection = isMultipleSelection;
		_selectedCellIndexes.Clear();
	}

	/// <summary>
	/// Each step stores the ratio and relays out at once; ReloadToUpdate uses no animation, so the
	/// rebuild completes within this step.
	/// </summary>
	private void ApplyChangeHeightRatio(UIViewAnimationInfo animationInfo)
	{
		_animationHeightRatio = (animationInfo as UIViewAnimationInfo_Float).currentValue;
		ReloadToUpdate();
	}

	protected virtual void BeginUpdate()
	{
		_isUpdating = true;
	}

	/// <summary>
	/// Clears the flag so Reload, InsertCell and RemoveCell are accepted again, recycles the
	/// removed rows, then reloads with no insert or remove indexes for the settled layout.
	/// </summary>
	protected virtual void EndUpdate()
	{
		_isUpdating = false;

		EndInsertCell();
		EndRemoveCell();
		ReloadToUpdate();
	}

	private void EndInsertCell()
	{
		_insertIndexes = null;
		_insertAnimationType = UITableAnimationDirection.None;
	}

	private void EndRemoveCell()
	{
		_removeIndexes = null;
		foreach (KeyValuePair<int, CellInformation> removedCell in _removedCells)
		{
			RemoveCellObject(removedCell.Value.cellObject);
		}
		_removedCells.Clear();
		_removeCellHeights.Clear();

		_removeAnimationType = UITableAnimationDirection.None;
	}

	/// <summary>
	/// Lays rows out top to bottom and returns the total height. Removed rows use their captured
	/// height times the ratio; others use the fixed or delegate height, with inserted rows then
	/// scaled by the ratio. Example: heights 50, 80 and 60 with the middle row inserted at ratio
	/// 0.5 give positions 0, 50 and 90 and a total of 150.
	/// </summary>
	float MakeCellPositionList()
	{
		float currentPosition = 0.0f;

		float cellHeight = 0;
		_cellPositionsOfIndex.Clear();
		_cellHeightsOfIndex.Clear();

		for (int index = 0; index < _countOfCell; index ++)
		{
			if (FindIndexInIndexes(index, ref _removeIndexes) == true)
			{
				cellHeight = _removeCellHeights[index] * _animationHeightRatio;
			}
			else if(heightOfCellDelegate == null)
			{
				cellHeight = heightOfCell;
			}
			else
			{
				cellHeight = heightOfCellDelegate.Invoke(this, index - CountOfPreviouslyIndex(index, ref _removeIndexes));
			}

			if (FindIndexInIndexes(index, ref _insertIndexes) == true)
			{
				cellHeight *= _animationHeightRatio;
			}

			_cellPositionsOfIndex.Add(currentPosition);
			_cellHeightsOfIndex.Add(cellHeight);

			currentPosition += cellHeight;
		}

		return currentPosition;
	}

	GameObject MakeCellObject(int index, UITableAnimationDirection animationDirection)
	{
		if (makeCellDelegate != null)
		{
			GameObject cellObject = null;

			float scaleY = 1;
			float movedX = 0;
			// Converts the top-down layout offset into a local y from the content's bottom:
			// content 1000 high, row at 200 with height 100, gives 700.
			float movedY = contentView.height - _cellPositionsOfIndex[index] - _cellHeightsOfIndex[index];

			// Inserted rows slide in sideways by up to 640 and grow as the ratio rises; Cross
			// alternates sides by even and odd index, and Bottom only scales.
			if (FindIndexInIndexes(index, ref _insertIndexes) == true)
			{
				switch (_insertAnimationType)
				{
				case UITableAnimationDirection.Left:
					movedX = -640.0f * (1.0f - _animationHeightRatio);
					break;

				case UITableAnimationDirection.Right:
					movedX = 640.0f * (1.0f - _animationHeightRatio);
					break;

				case UITableAnimationDirection.Bottom:
					movedX = 0.0f;
					break;

				case UITableAnimationDirection.Cross:
					movedX = (index % 2 == 0 ? 640.0f : -640.0f) * (1.0f - _animationHeightRatio);
					break;
				}
				scaleY = _animationHeightRatio;
			}

			// A removed row reuses its existing object instead of calling the delegate, shrinking
			// and sliding out as the ratio falls to 0.
			if (FindIndexInIndexes(index, ref _removeIndexes) == true && _removedCells.ContainsKey(index) == true)
			{
				switch (_removeAnimationType)
				{
				case UITableAnimationDirection.Left:
					movedX = -640.0f * (1.0f - _animationHeightRatio);
					break;

				case UITableAnimationDirection.Right:
					movedX = 640.0f * (1.0f - _animationHeightRatio);
					break;

				case UITableAnimationDirection.Bottom:
					movedX = 0.0f;
					break;

				case UITableAnimationDirection.Cross:
					movedX = (index % 2 == 0 ? 640.0f : -640.0f) * (1.0f - _animationHeightRatio);
					break;
				}

				scaleY = _animationHeightRatio;
				cellObject = _removedCells[index].cellObject;
			}
			else
			{
				// The delegate gets the data index: with rows 2 and 4 being removed, layout index
				// 5 is passed as 3.
				cellObject = makeCellDelegate.Invoke(this, index - CountOfPreviouslyIndex(index, ref _removeIndexes));
			}

			UITableViewCell cell = cellObject.GetComponent<UITableViewCell>();
			Vector3 originalScale = cell.originalLocalScale;

			cellObject.transform.parent = this._contentViewTransform;
			// Depth steps by 0.001 per row, so every row gets a distinct z.
			cellObject.transform.localPosition = new Vector3(movedX, movedY, (float)(index + 1) * -0.001f);
			cellObject.transform.localScale = new Vector3(originalScale.x, originalScale.y * scaleY, originalScale.z);

			// Only multiple selection keeps a selected look across rebuilds; in single selection
			// the row starts unselected.
			if(_isMultipleSelection == true && _selectedCellIndexes.Contains(index) == true)
			{
				cell.isSelected = true;
			}
			else
			{
				cell.isSelected = false;
			}

			// Load animations first shift the row by a fixed distance, then animate it back to x 0
			// and its y over _loadAnimationTime, unless it is already animating.
			switch (animationDirection)
			{
			case UITableAnimationDirection.Left:
				cell.MovePosition(-640, 0, 0);
				break;
			case UITableAnimationDirection.Right:
				cell.MovePosition(640, 0, 0);
				break;
			case UITableAnimationDirection.Bottom:
				cell.MovePosition(0, -1136, 0);
				break;
			case UITableAnimationDirection.Cross:
				cell.MovePosition(index % 2 == 0 ? 640 : -640, 0, 0);
				break;

			case UITableAnimationDirection.None:
				break;
			}

			if (animationDirection != UITableAnimationDirection.None && cell.isAnimationPlaying == false)
			{
				cell.ChangePositionAnimation(_loadAnimationTime, 0, movedY, UIView.AnimationCurveOption.EaseOut);
			}

			cellObject.SetActive(true);
			return cellObject;
		}
		PrintError("makeCellDelegate is null");
		return null;
	}

	/// <summary>
	/// Stops the row's animations, deactivates it, then pools it under its reuse identifier up to
	/// _poolMaxiumCount; rows with an empty or null identifier, or beyond the cap, go to
	/// RemoveObject.
	/// </summary>
	void RemoveCellObject(GameObject cellObject)
	{
		cellObject.GetComponent<UITableViewCell>().StopAllAnimation(true);
		cellObject.gameObject.SetActive(false);

		UITableViewCell cell = cellObject.GetComponent<UITableViewCell>();
		if(cell.reuseidentifier == string.Empty || cell.reuseidentifier == null)
		{
			RemoveObject(cellObject);
			return;
		}

		if (_cellObjectPool.ContainsKey(cell.reuseidentifier))
		{
			List<GameObject> poolList = _cellObjectPool[cell.reuseidentifier];

			if(poolList.Count < _poolMaxiumCount)
			{
				poolList.Add(cellObject);
			}
			else
			{
				RemoveObject(cellObject);
			}
		}
		else
		{
			List<GameObject> poolList = new List<GameObject>();
			poolList.Add(cellObject);
			_cellObjectPool.Add(cell.reuseidentifier, poolList);
		}
	}

	/// <summary>
	/// Finds the live window as a first index and an exclusive last index, widened by the
	/// pre-reload counts and clamped to 0 through the row count. Example: ten 100-high rows, top
	/// 250, bottom 750: the first row starting below 250 is 3, minus 1 gives 2; the last row
	/// starting above 750 is 7, plus 1 gives 8, so rows 2 to 7 are live.
	/// </summary>
	private void MakeCellIndex(ref int firstCellIndex, ref int lastCellIndex, float topOffset, float bottomOffset)
	{
		firstCellIndex = _countOfCell - 2;
		for (int index = 0; index < _countOfCell; index ++)
		{
			if (topOffset < _cellPositionsOfIndex[index])
			{
				firstCellIndex = index - this.preReloadCellCount_Top;
				break;
			}
		}

		lastCellIndex = 2;
		for (int index = _countOfCell - 1; index > 0; index --)
		{
			if (bottomOffset > _cellPositionsOfIndex[index])
			{
				lastCellIndex = index + this.preReloadCellCount_Bottom;
				break;
			}
		}

		firstCellIndex = Mathf.Max(firstCellIndex, 0);
		firstCellIndex = Mathf.Min(firstCellIndex, _countOfCell);
		lastCellIndex = Mathf.Max(lastCellIndex, 0);
		lastCellIndex = Mathf.Min(lastCellIndex, _countOfCell);
	}

	/// <summary>
	/// Linear search; a null array, meaning no update is active, yields false.
	/// </summary>
	bool FindIndexInIndexes(int index, ref int[] indexes)
	{
		if (indexes == null)
		{
			return false;
		}

		for (int i = 0; i < indexes.Length; i ++)
		{
			if(indexes[i] == index)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Counts entries below index, stopping at an equal one; with the sorted _removeIndexes this is
	/// how many removed rows precede it, turning a layout index into a data index.
	/// </summary>
	int CountOfPreviouslyIndex(int index, ref int[] indexes)
	{
		if (indexes == null)
		{
			return 0;
		}

		int countOfPrevIndex = 0;

		for (int i = 0; i < indexes.Length; i ++)
		{
			if(indexes[i] < index)
			{
				countOfPrevIndex ++;
			}
			else if (indexes[i] == index)
			{
				break;
			}
		}

		return countOfPrevIndex;
	}

	/// <summary>
	/// Drags are ignored while a reload runs.
	/// </summary>
	protected override void MoveContentView(float distanceX, float distanceY)
	{
		if (_isReloading == true)
		{
			return;
		}

		base.MoveContentView(distanceX, distanceY);
	}

	/// <summary>
	/// A reload still staggering in is replaced by an immediate one before the scroll step.
	/// </summary>
	protected override void ScrollAnimation()
	{
		if (_isReloading)
		{
			ReloadToUpdate();
		}

		base.ScrollAnimation();
	}

	protected override void BounceAnimation()
	{
		if (_isReloading == true)
		{
			ReloadToUpdate();
		}

		base.BounceAnimation();
	}

	/// <summary>
	/// Resets every checked row's highlight and selection look, then highlights the first row
	/// containing the touch and records it for mouse up. Rows are checked only when the base passed
	/// the touch to no subview or the touched subview is a cell.
	/// </summary>
	protected override bool PassMouseDownToSubViews(Vector2 touchPosition)
	{
		_currentSelectCellIndex = -1;
		_currentSelectCell = null;

		if (base.PassMouseDownToSubViews(touchPosition) == false || _touchedSubView is UITableViewCell)
		{
			foreach (CellInformation cellInfo in _showCells)
			{
				UITableViewCell cell = cellInfo.cellObject.GetComponent<UITableViewCell>();

				if (cell == null)
				{
					continue;
				}

				cell.HideCellBackgroundView();
				if(_isMultipleSelection == true && _selectedCellIndexes.Contains(cellInfo.index) == true)
				{
					cell.isSelected = true;
				}
				else
				{
					cell.isSelected = false;
				}

				if (cell.isContainWithPosition(touchPosition))
				{
					cell.ShowCellBackgroundView();
					_currentSelectCellIndex = cellInfo.index;
					_currentSelectCell = cell;

					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// In multiple selection a tap toggles the row in the set; in single selection its flag is
	/// cleared and nothing is stored. selectCellDelegate runs only when UIEventHandler.WillEvent
	/// allows it, and DidEvent follows either way.
	/// </summary>
	protected override void PassMouseUpToSubViews(Vector2 touchPosition)
	{
		base.PassMouseUpToSubViews(touchPosition);

		if(_currentSelectCellIndex != -1 && selectCellDelegate != null)
		{
			if(_isMultipleSelection == true)
			{
				if(_selectedCellIndexes.Contains(_currentSelectCellIndex) == true)
				{
					_currentSelectCell.isSelected = false;
					_selectedCellIndexes.Remove(_currentSelectCellIndex);
				}
				else
				{
					_currentSelectCell.isSelected = true;
					_selectedCellIndexes.Add(_currentSelectCellIndex);
				}
			}
			else
			{
				_currentSelectCell.isSelected = false;
			}

			if (UIEventHandler.WillEvent(this, null, null) == true)
			{
				selectCellDelegate.Invoke(this, _currentSelectCellIndex, _currentSelectCell);
			}

			UIEventHandler.DidEvent(this, null, null);
		}
	}

	/// <summary>
	/// Restores every live row's highlight and selection look and forgets the pressed row.
	/// </summary>
	protected override void PassMouseCancelToSubViews()
	{
		base.PassMouseCancelToSubViews();

		foreach (CellInformation cellInfo in _showCells)
		{
			UITableViewCell cell = cellInfo.cellObject.GetComponent<UITableViewCell>();

			if (cell == null)
			{
				continue;
			}

			cell.HideCellBackgroundView();
			if(_isMultipleSelection == true && _selectedCellIndexes.Contains(cellInfo.index) == true)
			{
				cell.isSelected = true;
			}
			else
			{
				cell.isSelected = false;
			}
		}

		_currentSelectCellIndex = -1;
		_currentSelectCell = null;
	}

	/// <summary>
	/// After the base moves the offset, the live window is trimmed and refilled, then all live
	/// rows' animations are stopped.
	/// </summary>
	protected override void UpdateContentOffset()
	{
		base.UpdateContentOffset();

		UpdateCell();

		foreach (CellInformation cellInfo in _showCells)
		{
			cellInfo.cellObject.GetComponent<UITableViewCell>().StopAllAnimation(true);
		}
	}

	/// <summary>
	/// Recycles rows outside the window from both ends, then creates missing rows before the first
	/// live row and after the last, keeping ascending order. With no live rows, the front fill
	/// starts at the window's start and covers it entirely.
	/// </summary>
	private void UpdateCell()
	{
		float topOffset = contentViewOffsetFromLeftTop.y;
		float bottomOffset = topOffset + height;

		int removeFirstCellindex = -1;
		int removeLastCellindex = -1;
		MakeCellIndex(ref removeFirstCellindex, ref removeLastCellindex, topOffset, bottomOffset);

		while (_showCells.Count > 0 && _showCells[0].index < removeFirstCellindex)
		{
			GameObject cellObject = _showCells[0].cellObject;
			_showCells.RemoveAt(0);
			RemoveCellObject(cellObject);
		}

		while (_showCells.Count > 0 && _showCells[_showCells.Count - 1].index >= removeLastCellindex)
		{
			GameObject cellObject = _showCells[_showCells.Count - 1].cellObject;
			_showCells.RemoveAt(_showCells.Count - 1);
			RemoveCellObject(cellObject);
		}

		int minIndex = _showCells.Count == 0 ? removeLastCellindex : _showCells[0].index;
		if (minIndex < 0)
		{
			minIndex = 0;
		}

		if (removeFirstCellindex < minIndex)
		{
			int index = 0;
			for (int i = removeFirstCellindex; i < minIndex; i ++)
			{
				GameObject node = MakeCellObject(i, UITableAnimationDirection.None);
				if (FindIndexInIndexes(i, ref _removeIndexes) == false)
				{
					// Inserting at a running position keeps new rows in order ahead of the
					// existing ones.
					_showCells.Insert (index ++, new CellInformation (node, i));
				}
			}
		}

		int maxIndex = _showCells.Count == 0 ? removeFirstCellindex : _showCells[_showCells.Count - 1].index + 1;
		if (maxIndex > _countOfCell)
		{
			maxIndex = _countOfCell;
		}

		if(maxIndex < removeLastCellindex)
		{
			for(int i = maxIndex; i < removeLastCellindex; i++)
			{
				GameObject node = MakeCellObject(i, UITableAnimationDirection.None);

				if (FindIndexInIndexes(i, ref _removeIndexes) == false)
				{
					_showCells.Add(new CellInformation(node, i));
				}
			}
		}

		_topOffset = topOffset;
		_bottomOffset = bottomOffset;
		_showFirstCellindex = removeFirstCellindex;
		_showLastCellindex = removeLastCellindex;

	}

	public override void OnMouseDown()
	{
		base.OnMouseDown();
		// Touching the table stops its own running animations.
		StopAllAnimation(true);
	}
}
