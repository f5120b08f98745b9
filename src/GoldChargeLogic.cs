/*
 * Lists gold shop rows whose OnService is nonzero in a table view, building each cell from the
 * gold row and, when it has an IAPID, the matching crystal charge row. The list is rebuilt and the
 * table reloaded after the player confirms a refresh requested by a cell.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoldChargeLogic : LSSceneLogic
{
	[SerializeField]
	private UITableView goldChargeTableView;
	[SerializeField]
	private GameObject goldChargeCellPrefab;

	private List<_Datatable.GoldShop> goldShopDataList = new List<_Datatable.GoldShop>();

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
		goldChargeTableView.makeCellDelegate = MakeCell;
		goldChargeTableView.countOfCellDelegate = CountOfCell;
	}

	private void UpdateData()
	{
		goldShopDataList.Clear();
		foreach (var data in Datatable.Inst.dtGoldShop.Values)
		{
			if (data.OnService != 0)
			{
				goldShopDataList.Add(data);
			}
		}
	}

	protected override void ShowAnimation(Action endOfShowAnimation, Action endedShowAnimationEvent)
	{
		// The table reloads only in the callback that the base show animation runs when it ends.
		base.ShowAnimation(endOfShowAnimation, () =>
		{
			goldChargeTableView.Reload(true, false);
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

	#region TableViewCell
	private GameObject MakeCell(UITableView tableView, int index)
	{
		GameObject cell = tableView.GetCellObjectInReusedPool("GoldChargeCell");
		if (cell == null)
		{
			cell = Instantiate(goldChargeCellPrefab);
		}

		var cellScript = cell.GetComponent<UITableViewGoldChargeCell>();
		cellScript.reloadDelegate = Reload;

		// A nonzero IAPID must exist as a key of dtCrystalCharge or the lookup throws; zero gives
		// the cell a null charge row.
		if (goldShopDataList[index].IAPID != 0)
		{
			cellScript.setData(Datatable.Inst.dtCrystalCharge[goldShopDataList[index].IAPID], goldShopDataList[index]);
		}
		else
		{
			cellScript.setData(null, goldShopDataList[index]);
		}

		return cell;
	}

	private int CountOfCell(UITableView tableView)
	{
		return goldShopDataList.Count;
	}
	#endregion

	private void Reload()
	{
		// Data is rebuilt only inside the confirm callback, so the list stays unchanged while the
		// alert is open.
		SSAlertView.ShowConfirmAlertView(UIText.SHOP_ALERT_REFRESHLIST, delegate (UIAlertView alertView) {
			UpdateData();
			goldChargeTableView.Reload(true, true);
		});
	}
}
