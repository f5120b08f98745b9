/*
 * Builds the crystal charge shop list: it keeps the charge table rows of Type 1, pairs each with
 * at most one bonus active at the current server time, and feeds both to a table view through the
 * MakeCell and CountOfCell delegates. UpdateData fills both collections before the table first
 * reloads, which happens when the show animation ends. It runs again when a cell asks for a
 * refresh and the player confirms the alert.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CrystalChargeLogic : LSSceneLogic
{
	[SerializeField]
	private UITableView crystalChargeTableView;
	[SerializeField]
	private GameObject crystalChargeCellPrefab;
	[SerializeField]
	private GameObject freeChargeButtonObject;

	private List<int> crystalChargeList = new List<int>();
	/// <summary>
	/// Keyed like crystalChargeList, but holds only keys whose current bonus also applies to the
	/// running market, so a missing key means no bonus for that row.
	/// </summary>
	private Dictionary<int, LSHandler.CrystalBonus> crystalBonus = new Dictionary<int, LSHandler.CrystalBonus>();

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
		
		crystalChargeTableView.makeCellDelegate = MakeCell;
		crystalChargeTableView.countOfCellDelegate = CountOfCell;

		freeChargeButtonObject.SetActive(false);	// 무료 충전 이벤트 완료 전까진 hide
	}

	private void UpdateData()
	{
		crystalChargeList.Clear();
		foreach (var key in Datatable.Inst.dtCrystalCharge.Keys)
		{
			if (Datatable.Inst.dtCrystalCharge[key].Type == 1)
			{
				crystalChargeList.Add(key);
			}
		}

		crystalBonus.Clear();
		var allBonus = LSHandler.Inst.crystalBonus;
		long time = LSHandler.Inst.serverTime;
		foreach (var key in allBonus.Keys)
		{
			var bonusList = allBonus[key];
			for (int i = 0; i < bonusList.Count; i++)
			{
				// The window includes start and excludes finish: with start 100 and finish 200,
				// times 100 to 199 match and 200 is skipped.
				if (time < bonusList[i].start || time >= bonusList[i].finish)
				{
					continue;
				}

				if (bonusList[i].IsEanbleBounsByMarket(LSHandler.Market))
                    crystalBonus.Add(key, bonusList[i]);
				// Stops at the first bonus inside its time window even when the market check
				// fails, so later entries for the same key are never tried, and Add never sees a
				// key twice.
				break;
			}
		}
	}
   
	protected override void ShowAnimation(
		Action endOfShowAnimation,
		Action endedShowAnimationEvent)
	{
		base.ShowAnimation(endOfShowAnimation, () => {
			crystalChargeTableView.Reload(true, false);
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
		GameObject cell = tableView.GetCellObjectInReusedPool("CrystalChargeCell");
		if (cell == null)
		{
			cell = Instantiate(crystalChargeCellPrefab);
		}

		var key = crystalChargeList[index];
		var cellScript = cell.GetComponent<UITableViewCrystalChargeCell>();
		cellScript.reloadDelegate = Reload;
		// Rows without an active bonus pass null to the cell.
		cellScript.setData(Datatable.Inst.dtCrystalCharge[key], crystalBonus.ContainsKey(key) ? crystalBonus[key] : null);

		return cell;

	}

	private int CountOfCell(UITableView tableView)
	{
		return crystalChargeList.Count;
	}
	#endregion

	private void Reload()
	{
		// Data is rebuilt only inside the confirm callback, so the list stays unchanged while the
		// alert is open.
		SSAlertView.ShowConfirmAlertView(UIText.SHOP_ALERT_REFRESHLIST, delegate (UIAlertView alertView) {
			UpdateData();
			crystalChargeTableView.Reload(true, true);
		});
	}
}
