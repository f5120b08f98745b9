/*
 * Shows the monthly pay table in a table view, pairing each monthly pay entry with the Type 3
 * crystal charge row that names it through MonthlyPayID. The public Reload rebuilds both lists and
 * refreshes the table.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MonthlyPayLogic : LSSceneLogic
{
	[SerializeField]
	private UITableView MonthlyPayTableView;
	[SerializeField]
	private GameObject MonthlyPayCellPrefab;

	private List<int> monthlyPayList = new List<int>();
	/// <summary>
	/// Maps a monthly pay ID to the ID of the crystal charge row sold for it.
	/// </summary>
	private Dictionary<int, int> crystalChargeIDs = new Dictionary<int, int>();

	#region Init
	protected override void SceneInit()
	{
		base.SceneInit();
		SceneManager.Inst.SetDefaultBackbuttonDelegate();

		CustomInit();
	}

	private void CustomInit()
	{
		UpdateData();
		MonthlyPayTableView.makeCellDelegate = MakeCell;
		MonthlyPayTableView.countOfCellDelegate = CountOfCell;
    }

	private void UpdateData()
	{
		monthlyPayList.Clear();
		crystalChargeIDs.Clear();
		foreach (var key in Datatable.Inst.dtMonthlyPay.Keys)
		{
			// MakeCell indexes dtMonthlyPay by this ID, so the ID must equal the table key.
			monthlyPayList.Add(Datatable.Inst.dtMonthlyPay[key].ID);
        }

		foreach(var data in Datatable.Inst.dtCrystalCharge.Values)
        {
			if (data.Type == 3)
				crystalChargeIDs.Add(data.MonthlyPayID, data.ID);
        }
	}

	protected override void ShowAnimation(
		Action endOfShowAnimation,
		Action endedShowAnimationEvent)
	{
		base.ShowAnimation(endOfShowAnimation, () => {
			MonthlyPayTableView.Reload(true, false);
		});
	}
	#endregion

	#region UI Event
	private void TouchBackButton(UIButton button)
	{
		SceneManager.Inst.BackSceneAsync(1, true);
	}
	private void TouchFreeChargeButton(UIButton button)
	{
	}
	#endregion

	#region TableviewCell
	private GameObject MakeCell(UITableView tableView, int index)
	{
		GameObject cell = tableView.GetCellObjectInReusedPool("MonthlyPayCell");
		if (cell == null)
		{
			cell = Instantiate(MonthlyPayCellPrefab);
		}

		int key = monthlyPayList[index];
		var cellScript = cell.GetComponent<UITableViewMonthlyPayCell>();
		// Throws if this monthly pay entry has no Type 3 crystal charge row.
		cellScript.setData(this, Datatable.Inst.dtMonthlyPay[key], Datatable.Inst.dtCrystalCharge[crystalChargeIDs[key]]);
		
		return cell;

	}

	private int CountOfCell(UITableView tableView)
	{
		return monthlyPayList.Count;
	}
	#endregion

	public void Reload()
    {
		// Unlike the charge shops, this refresh runs at once, with no confirm alert.
		UpdateData();
		MonthlyPayTableView.Reload(true, true);
	}
}
