/*
 * Reusable list popup. Show copies the list, stores the current index and a callback, wires the
 * table delegates and reloads. Tapping a row only moves the highlight. Confirm reports the index
 * and its text to the callback, then hides the popup. Show is ignored while the popup is already
 * active.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LanguageCountryPopup : MonoBehaviour 
{
	[SerializeField]
	private UIView 			_thisView;

	[SerializeField]
	private UILabel			_titleLabel;

	[SerializeField]
	private UITableView 	_mainTableView;

	[SerializeField]
	private GameObject		_languageCountryCellPrefab;


	private List<string>	_dataList = new List<string>();

	private int				_selectedIndex;
	private Action<int, string> _hideDelegate;


	public void Show(string title, List<string> dataList, int selectedIndex, Action<int, string> hideDelegate)
	{
		if(gameObject.activeInHierarchy == true)
			return;

		AnimationEffect.PopupShowAnimation(_thisView);

		// A null list becomes empty, so the table shows no rows.
		if(dataList == null)
			dataList = new List<string>();

		_titleLabel.text	= title;
		
		_dataList 			= new List<string>(dataList);
		_hideDelegate 		= hideDelegate;
		_selectedIndex 		= selectedIndex;
		
		_mainTableView.makeCellDelegate 	= MakeCell;
		_mainTableView.countOfCellDelegate 	= CountOfCell;
		_mainTableView.selectCellDelegate 	= SelectCellDelegate;
		
		_mainTableView.Reload(false, true);

		// Scrolls only for an index above 0. Index 0 is already at the top, and -1 has no row.
		if(_selectedIndex > 0)
			_mainTableView.SetContentOffset(_selectedIndex, false);
	}

	private void Hide()
	{
		if(gameObject.activeInHierarchy == false)
			return;

		// Hiding is skipped while an animation plays, even though TouchConfirm has already called
		// the callback by then.
		if(_thisView.isAnimationPlaying == true)
			return;

		AnimationEffect.PopupHideAnimation(_thisView);
	}

	private GameObject MakeCell(UITableView tableView, int index)
	{
		GameObject sendObject = null;
		// Takes a pooled cell under this key before instantiating a new one.
		sendObject = tableView.GetCellObjectInReusedPool("UILanguageCountryCell");
		if (sendObject == null)
		{
			sendObject = Instantiate(_languageCountryCellPrefab);
		}

		UILanguageCountryCell cell = sendObject.gameObject.GetComponent<UILanguageCountryCell>();
		cell.SetData(_dataList[index]);
		cell.SetSelected(index == _selectedIndex);

		return sendObject;
	}
	
	private int CountOfCell(UITableView tableView)
	{
		return _dataList.Count;
	}

	private void SelectCellDelegate(UITableView tableView, int index, UITableViewCell cell)
	{
		_selectedIndex = index;

		// Updates only the visible cells. Cells built later get their state from MakeCell.
		for(int i=0; i<tableView.showCells.Count; ++i)
		{
			tableView.showCells[i].cellObject.GetComponent<UILanguageCountryCell>().SetSelected(index == tableView.showCells[i].index);
		}
	}
	
	private void TouchConfirm(UIButton button)
	{
		if(_hideDelegate != null)
		{
			string selectedData = string.Empty;
			// An index out of range, such as -1, reports an empty string.
			if(0 <= _selectedIndex && _selectedIndex < _dataList.Count)
				selectedData = _dataList[_selectedIndex];

			_hideDelegate(_selectedIndex, selectedData);
		}

		Hide();
	}
}
