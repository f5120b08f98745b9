/*
 * Builds the item shop list from items on service whose servant slot range covers the user's slot,
 * sorts it by SortNum and shows it in a table view. Setup may also show one not yet seen new item
 * popup for the user's slot, keeping the shown popup IDs in PlayerPrefs as a comma-separated list.
 * The static m_This holds the instance set in Awake, and each cell receives this logic through
 * setData. CheckAllServerntSlotCheckOK rebuilds the shop when a listed item no longer fits the
 * user's slot, with the popup suppressed.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class ItemShopLogic : LSSceneLogic
{
	[HideInInspector]
	public static ItemShopLogic m_This = null;
	void Awake() { m_This = this; }

	[SerializeField]
	private UITableView itemShopTableView;
	[SerializeField]
	private GameObject itemShopCellPrefab;
	[SerializeField]
	private ItemShopNewItemPopupView m_NewItemPopup;

	private List<_Datatable.ItemShop> m_ItemShopList = new List<_Datatable.ItemShop>();

	[HideInInspector]
	public bool m_DontShowItemShopPopup = false;

	#region Init
	protected override void SceneInit()
	{
		base.SceneInit();
		SceneManager.Inst.SetDefaultBackbuttonDelegate();

		CustomInit();
	}

	private void CustomInit()
	{
		MakeShopList();
		CheckItemShopPopupShow();

		// 테이블 뷰
		itemShopTableView.makeCellDelegate = MakeCell;
		itemShopTableView.countOfCellDelegate = CountOfCell;
	}

	public void CheckItemShopPopupShow()
	{
		// Set by CheckAllServerntSlotCheckOK so that a forced rebuild does not show popups again.
		if (m_DontShowItemShopPopup)
			return;

		// 이미 보여줬던 팝업 리스트 가져오기
		List<int> alreadyShowPopups = new List<int>();
		List<_Datatable.ItemShopPopup> showPopups = new List<_Datatable.ItemShopPopup>();
		string tmp = PlayerPrefs.GetString("ItemShopNewItemPopupView", string.Empty);
		if (string.IsNullOrEmpty(tmp) == false)
		{
			string[] splitArr = tmp.Split(new char[] { ',' });
			if (splitArr != null && splitArr.Length > 0)
			{
				// Each stored entry must be an integer, since int.Parse throws otherwise.
				for (int i = 0; i < splitArr.Length; i++)
					alreadyShowPopups.Add(int.Parse(splitArr[i]));
			}
		}

		// 현재 보여줄 대상이 있는지 체크
		foreach (_Datatable.ItemShopPopup data in Datatable.Inst.dtItemShopPopup.Values)
		{
			if(data.ServantSlot > 0 && data.ServantSlot == LSHandler.Inst.user.iServantSlot)
			{
				// 타겟 슬롯이 같을 경우
				if(showPopups.Count == 0 && alreadyShowPopups.Contains(data.ID) == false)
				{
					// 팝업 보여줬던 ID 리스트에 없으면 등록 & 보여줄 대상으로 추가
					showPopups.Add(data);
					alreadyShowPopups.Add(data.ID);
				}
			}
		}

		// 보여줬던 팝업 데이터 저장
		Debug.Log("alreadyShowPopups Count : " + alreadyShowPopups.Count);
		// The earlier IDs are written back together with new ones, so the saved list only grows.
		if (alreadyShowPopups.Count > 0)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < alreadyShowPopups.Count; i++)
			{
				sb.AppendFormat("{0}", alreadyShowPopups[i]);
				if (i + 1 < alreadyShowPopups.Count)
					sb.Append(",");
			}
			PlayerPrefs.SetString("ItemShopNewItemPopupView", sb.ToString());
			PlayerPrefs.Save();
		}

		// 팝업 보여주기
		Debug.Log("showPopup Count : " + showPopups.Count);
		for (int i = 0; i < showPopups.Count; i++)
			m_NewItemPopup.Show(showPopups[i]);
	}

	private void MakeShopList()
	{
		var list = Datatable.Inst.dtItemShop.Values.ToList();

		// Sorts ascending by SortNum before filtering, so the filtered list keeps that order.
		list.Sort(new System.Comparison<_Datatable.ItemShop>(SortNumCompare));

		m_ItemShopList.Clear();
        for (int i = 0; i < list.Count; ++i)
		{
			if (list[i].OnService != 1)
			{
				continue;
			}

			if (ServerntSlotCheckOK(list[i]) == false)
			{
				continue;
			}

			m_ItemShopList.Add(list[i]);
		}
	}

	public bool ServerntSlotCheckOK(_Datatable.ItemShop _item)
	{
		// Both bounds are inclusive: with over 2 and under 5, slots 2 to 5 pass and slot 6 fails.
		if(_item.SaleCond_OverServantSlot <= LSHandler.Inst.user.iServantSlot && _item.SaleCond_UnderServantSlot >= LSHandler.Inst.user.iServantSlot)
		{
			return true;
		}

		return false;
	}

	public void CheckAllServerntSlotCheckOK()
	{
		bool _change = false;
		for (int i = 0; i < m_ItemShopList.Count; ++i)
		{
			if (ServerntSlotCheckOK(m_ItemShopList[i]) == false)
			{
				// 개별 판매 대상이었다면 전체 슬롯 상점 리로딩 필요
				_change = true;
				break;
			}
		}

		if(_change)
		{
			m_DontShowItemShopPopup = true;
			Reload();
		}
	}

	public void Reload()
	{
		// Rebuilds the list and reassigns the table delegates; the popup check runs again unless
		// m_DontShowItemShopPopup is set.
		CustomInit();
		itemShopTableView.Reload(false, false);
	}

	private int SortNumCompare(_Datatable.ItemShop data1, _Datatable.ItemShop data2)
	{
		return (data1.SortNum - data2.SortNum);
	}

	protected override void ShowAnimation(
		Action endOfShowAnimation,
		Action endedShowAnimationEvent)
	{
		base.ShowAnimation(endOfShowAnimation, () =>
		{
			itemShopTableView.Reload(true, false);
		});
	}
	#endregion

	#region UI Event
	private void TouchBackButton(UIButton button)
	{
		SceneManager.Inst.BackSceneAsync(1, true);
	}

	private void TouchMyItemButton(UIButton button)
	{
		// The item view type is set on the shared handler before the MyItem scene loads.
		LSUIHandler.Inst.itemData.myItemType = LSUIHandler.ItemData.MyItemType.Normal;
		SceneManager.Inst.LoadSceneAsync("MyItem");
	}
	#endregion

	#region TableViewCell
	private GameObject MakeCell(UITableView tableView, int index)
	{
		GameObject cell = tableView.GetCellObjectInReusedPool("ItemShopCell");
		if (cell == null)
		{
			cell = Instantiate(itemShopCellPrefab);
		}

		var cellScript = cell.GetComponent<UITableViewItemShopCell>();
		cellScript.setData(m_ItemShopList[index], this);

		return cell;
	}

	private int CountOfCell(UITableView tableView)
	{
		return m_ItemShopList.Count;
	}
	#endregion
}
