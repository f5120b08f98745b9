/*
 * Lists the owned servants that can be used as material for one servant-change entry, and lets the
 * player either pick one for that slot or toggle servant locks. The entry ID comes from the scene
 * data under "ReplaceServants". CustomInit filters and sorts dataList and then wires the table
 * delegates, which read that list. Lock mode is kept in lockButton.isSelected. Leaving the scene
 * or turning lock mode off first saves the lock list to the client data. The table scroll offset
 * is stored on the way to ServantDetail and restored on the way back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ReplaceServantsLogic : LSSceneLogic
{
	[SerializeField]
	UITableView servantsTableView;
	[SerializeField]
	GameObject servantsTableVIewCellPrefab;

	[SerializeField]
	UIButton lockButton;
	[SerializeField]
	UIImageView lockImage;

	_Datatable.ServantChange servantChange;
	List<ServantsInfo> dataList = new List<ServantsInfo>();

	protected override void SceneInit()
	{
		base.SceneInit();
		SceneManager.Inst.SetDefaultBackbuttonDelegate();
		CustomInit(false);
	}

	/// <summary>
	/// Returns false while lock mode is still on, so the scene stays put while the lock list saves;
	/// the save callback then repeats the queued navigation, forward or back, that SceneManager
	/// recorded. A non-null callback result is shown as an alert text, and the player stays on this
	/// scene.
	/// </summary>
	public override bool WillHideScene()		// 씬이 Hide전에 호출 : 씬을 이탈하기 위한 조건 체크. 다른씬 열기직전 동시. 리턴 타입은 즉흥씬이탈 여부
	{
		bool result = true;
		if (lockButton.isSelected)
		{
			SceneManager.Inst.ShowLoadingView(0.3f);
			saveLockingServantList(delegate (object obj)
			{
				SceneManager.Inst.HideLoadingView();
				if (obj == null)
				{
					lockButton.isSelected = !lockButton.isSelected;
					lockImage.ChangeAlphaAnimation(0.3f, 0.0f, UIView.AnimationCurveOption.EaseOut);
					if (SceneManager.Inst.nextLoadDirection == SceneManager.LoadDirection.Next)
					{
						SceneManager.Inst.LoadSceneAsync(SceneManager.Inst.nextSceneName);
					}
					else
					{
						SceneManager.Inst.BackSceneAsync(1, true);
					}
				}
				else
				{
					#region client alert 일경우.
					SSAlertView.ShowConfirmAlertView((string)obj, null);
					#endregion
				}
			});
		}
		result = !lockButton.isSelected;
		return result;
	}

	protected override void ShowAnimation(Action endOfShowAnimation, Action endedShowAnimationEvent)
	{
		base.ShowAnimation(endOfShowAnimation, delegate ()
		{
			// The offset is restored only when returning from ServantDetail, because
			// HideAnimationBeforeLoadNewScene stores it only when going there.
			if (SceneManager.Inst.beforeLoadDirection == SceneManager.LoadDirection.Back && SceneManager.Inst.beforeSceneName == "ServantDetail")
			{
				if (LSUIHandler.Inst.dicTableViewPositionY.ContainsKey("ReplaceServants"))
				{
					servantsTableView.Reload(false, true);
					servantsTableView.SetContentOffset(servantsTableView.contentView.transform.localPosition.x, LSUIHandler.Inst.dicTableViewPositionY["ReplaceServants"], false);
				}
			}

			servantsTableView.Reload(true, false);
		});
	}

	protected override void HideAnimationBeforeLoadNewScene(Action endOfHideAnimation)
	{
		// Removing first keeps Dictionary.Add below from throwing on a key that is already stored.
		// It also drops any old offset when the scene is left for any other place.
		LSUIHandler.Inst.dicTableViewPositionY.Remove("ReplaceServants");
		if (SceneManager.Inst.nextLoadDirection == SceneManager.LoadDirection.Next && SceneManager.Inst.nextSceneName == "ServantDetail")
		{
			LSUIHandler.Inst.dicTableViewPositionY.Add("ReplaceServants", servantsTableView.GetContentOffset().y);
		}
		endOfHideAnimation();
	}

	void makeDataList()
	{
		dataList.Clear();

		foreach (LSHandler.Servant data in LSHandler.Inst.servants.Values)
		{
			// Material_Type 1 means Material_Value is a rarity that the servant must match. Any
			// other type treats Material_Value as a servant ID, and the candidate must share that
			// servant's typeID.
			if (servantChange.Material_Type == 1)
			{
				if (DatatableManager.GetServantRarityByID(data.idServant) != servantChange.Material_Value) continue;
			}
			else
			{
				if (!Datatable.Inst.dtServant.ContainsKey(data.idServant)) continue;
				if (!Datatable.Inst.dtServant.ContainsKey(servantChange.Material_Value)) continue;
				if (Datatable.Inst.dtServant[data.idServant].typeID != Datatable.Inst.dtServant[servantChange.Material_Value].typeID) continue;
			}
			if (!Datatable.Inst.dtServant.ContainsKey(data.idServant)) continue;
			// Leaders and servants out exploring are never offered as material.
			if (data.isLeader || data.isExploring) continue;
			ServantsInfo info = makeServantTypeData(data);
			dataList.Add(info);
		}
	}

	ServantsInfo makeServantTypeData(LSHandler.Servant card)
	{
		ServantsInfo info = new ServantsInfo(card);
		return info;
	}

	void CustomInit(bool isInitPosition = false)
	{
		string sceneName = "ReplaceServants";
		// If the scene data holds no known change ID, no delegates are set and the table has
		// nothing to draw.
		if (Datatable.Inst.dtServantChange.ContainsKey((int)LSUIHandler.Inst.dicSceneData[sceneName]))
		{
			servantChange = Datatable.Inst.dtServantChange[(int)LSUIHandler.Inst.dicSceneData[sceneName]];

			makeDataList();
			dataList.Sort(sortDataList);

			servantsTableView.makeCellDelegate = MakeCell;
			servantsTableView.countOfCellDelegate = CountOfCell;
			servantsTableView.selectCellDelegate = SelectCellDelegate;
		}
	}

	GameObject MakeCell(UITableView tableView, int index)
	{
		GameObject obj = null;
		obj = tableView.GetCellObjectInReusedPool("ServantsCell");
		if (obj == null)
		{
			obj = Instantiate(servantsTableVIewCellPrefab) as GameObject;
		}
		// The change ID is passed so the cell can judge eligibility itself.
		obj.gameObject.GetComponent<UITableViewReplaceServantsCell>().setData(dataList[index], servantChange.ID);
		return obj;
	}

	int CountOfCell(UITableView tableView)
	{
		return dataList.Count;
	}

	void SelectCellDelegate(UITableView tableView, int index, UITableViewCell cell)
	{
		// ServantDetail에서 넘어와서 Detail에서 Back했을 경우 생기는 예외처리
		if (LSUIHandler.Inst.dicSceneData.ContainsKey("ServantDetail"))
		{
			return;
		}
		// 선택불가능 서번트는 진화,강화가능 조건에 맞지않는 서번트. 잠금서번트는 잠금인 서번트 선택불가.
		if (!DatatableManager.GetCheckLevelCondition(dataList[index].cardID, servantChange.ID) || !DatatableManager.GetCheckFusionCondition(dataList[index].cardID, servantChange.ID))
			return;

		string sceneName = "ReplaceServants";
		// Selection mode: a locked servant cannot be picked. The slot's old choice is removed, and
		// so is any other slot that held this card, so each card fills at most one slot. Then the
		// new pairing is stored and the scene goes back.
		if (!lockButton.isSelected)
		{
			if (dataList[index].bLock)
				return;

			LSUIHandler.Inst.dicSeletedServantChange.Remove(LSUIHandler.Inst.dicSceneData[sceneName]);
			var ChangedServantChange = from element in LSUIHandler.Inst.dicSeletedServantChange where element.Value == dataList[index].cardID select element.Key;
			List<long> ChangedServantChangeList = ChangedServantChange.ToList();
			foreach (long tempChangeID in ChangedServantChangeList)
			{
				if (LSUIHandler.Inst.dicSeletedServantChange[tempChangeID] == dataList[index].cardID)
				{
					LSUIHandler.Inst.dicSeletedServantChange.Remove(tempChangeID);
				}
			}
			LSUIHandler.Inst.dicSeletedServantChange.Add(LSUIHandler.Inst.dicSceneData[sceneName], dataList[index].cardID);
			SceneManager.Inst.BackSceneAsync(1, true);
		}
		else
		{
			// Lock mode: the lock is toggled and the stored flag set from the result, and a
			// selection highlight is cleared so a locked card is not left selected.
			dataList[index].bLock = LSHandler.Inst.LockAndUnlockServant(dataList[index].cardID);
			if (dataList[index].isSelecting)
			{
				dataList[index].isSelecting = !dataList[index].isSelecting;
			}
		}
		cell.gameObject.GetComponent<UITableViewServantsCell>().setData(dataList[index]);
	}

	bool CheckChangeCondition(ServantsInfo data)
	{
		if (DatatableManager.GetCheckFusionCondition(data.cardID, servantChange.ID) && DatatableManager.GetCheckLevelCondition(data.cardID, servantChange.ID))
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Sort order: eligible servants first, then higher ServantID, then higher fusion, then higher
	/// level. For example, two eligible entries with the same ServantID and fusion 3 and 2 put the
	/// fusion-3 entry first.
	/// </summary>
	int sortDataList(ServantsInfo data1, ServantsInfo data2)
	{
		if (CheckChangeCondition(data1) && !CheckChangeCondition(data2))
			return -1;
		else if (!CheckChangeCondition(data1) && CheckChangeCondition(data2))
			return 1;
		else if (data1.ServantID > data2.ServantID)
			return -1;
		else if (data1.ServantID < data2.ServantID)
			return 1;
		else if (data1.currentFusion > data2.currentFusion)
			return -1;
		else if (data1.currentFusion < data2.currentFusion)
			return 1;
		else if (data1.LV > data2.LV)
			return -1;
		else if (data1.LV < data2.LV)
			return 1;
		else return data2.ServantID.CompareTo(data1.ServantID);
	}

	void TouchBackButton(UIButton button)
	{
		SceneManager.Inst.BackSceneAsync(1, true);
	}

	void TouchLockButton(UIButton button)
	{
		// With no servants the lock toggle does nothing.
		if (dataList.Count <= 0) return;

		// Turning lock mode off saves first. The toggle and the lock-image fade-out happen only
		// when the save returns null. Turning it on fades the image in to 0.9 alpha with no save.
		if (button.isSelected)
		{
			SceneManager.Inst.ShowLoadingView(0.3f);
			saveLockingServantList(delegate (object obj)
			{
				if (obj == null)
				{
					button.isSelected = !button.isSelected;
					lockImage.ChangeAlphaAnimation(0.3f, 0.0f, UIView.AnimationCurveOption.EaseOut);
				}
				else
				{
					#region client alert 일경우.
					SSAlertView.ShowConfirmAlertView((string)obj, null);
					#endregion
				}
				SceneManager.Inst.HideLoadingView();
			});
		}
		else
		{
			button.isSelected = !button.isSelected;
			lockImage.ChangeAlphaAnimation(0.3f, 0.9f, UIView.AnimationCurveOption.EaseOut);
		}
	}

	void saveLockingServantList(Action<object> afterEndAction = null)
	{
		// Iterates over a copy because removing from the list being enumerated would throw. Only
		// IDs that are no longer in the servant collection are pruned.
		var tempList = new List<long>(LSHandler.Inst.clientData.lockingServantList);
		foreach (var id in tempList)
		{
			if (!LSHandler.Inst.servants.ContainsKey(id))
				LSHandler.Inst.clientData.lockingServantList.Remove(id);
		}

		LSHandler.Inst.doClientDataSet(afterEndAction);
	}
}
