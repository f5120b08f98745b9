/*
 * Shows a modal list popup of servant entries whose rows differ by cellType: servant, blank,
 * buy-explore-slot or sell-servant. ShowPopUp takes the caller's list, sorts it when asked, wires
 * the table delegates and sizes the popup to at most four rows. Sell rows report taps through the
 * card-ID callback. Popup buttons report their marker through the button callback and then close
 * the popup. A bought explore slot turns its row into a blank one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ServantsPopupLogic : MonoBehaviour
{
	[SerializeField]
	UITableView ServantsPopUpTableView;
	[SerializeField]
	GameObject ServantPopUpCellPrefab;
	[SerializeField]
	GameObject ServantPopupBlankCellPrefab;
	[SerializeField]
	GameObject BuyExploreSlotCellPrefab;
	[SerializeField]
	GameObject SellServantPopupCellPrefab;

	[SerializeField]
	UIView PopUpView;
	[SerializeField]
	UISlicedImageView PopupBackgroundImageView;
	[SerializeField]
	UISlicedImageView TableBackgroundImageView;
	[SerializeField]
	UISlicedImageView TableViewScrollbarBackgroundView;
	[SerializeField]
	UIMaskView TopTableMaskVIew;
	[SerializeField]
	UIMaskView BottomTableMaskVIew;

	[SerializeField]
	List<UIButton> buttonList;
	[SerializeField]
	UILabel PopUpTitleLabel;

	List<ServantsInfo> dataList = new List<ServantsInfo>();
	Action<long> touchSellServantPopupListDelegate;
	TouchButtonDelegateMethod touchButtonDelegate;
	public delegate void TouchButtonDelegateMethod(int buttonIndex);

	public void ShowPopUp(string title, ref List<ServantsInfo> list, bool isSort, TouchButtonDelegateMethod touchDelegate = null, Action<long> popupListTouchDelegate = null)
	{
		// 팝업 타입에 따른 타이틀 선택
		PopUpTitleLabel.text = title;
		// The title is set even for an empty list, but nothing else is updated then.
		if (list.Count < 1) return;

		// 테이블 뷰 셋팅
		dataList = list;
		// 영입시 정렬목록
		if (isSort)
		{
			dataList.Sort((ServantsInfo x, ServantsInfo y) =>
			{
				// Higher rarity first, then higher ServantID; equal entries compare as 0.
				if (x.Card_Rarity > y.Card_Rarity) return -1;
				else if (x.Card_Rarity < y.Card_Rarity) return 1;
				else if (x.ServantID > y.ServantID) return -1;
				else if (x.ServantID < y.ServantID) return 1;
				else return 0;
			});
		}
		// The reload happens only after the show animation, while the layout below runs at once.
		setData();
		ServantsPopUpTableView.makeCellDelegate = MakeCell;
		ServantsPopUpTableView.selectCellDelegate = SelectCellDelegate;
		ServantsPopUpTableView.countOfCellDelegate = CountOfCell;
		touchButtonDelegate = touchDelegate;
		touchSellServantPopupListDelegate = popupListTouchDelegate;

		// 테이블뷰 셀높이에 따른 사이즈 조정
		int maxCount = 4;
		// Height fits up to four rows; more rows scroll and show the scrollbar background. With
		// six rows and a cell height of 100, the table is 400 high at y -200, the background is
		// 430, and the scrollbar shows.
		if (maxCount > list.Count) maxCount = list.Count;
		TableViewScrollbarBackgroundView.gameObject.SetActive(list.Count > maxCount);

		float poppopuptBackgroundHeight = maxCount * ServantsPopUpTableView.heightOfCell;
		ServantsPopUpTableView.transform.localPosition = new Vector3(ServantsPopUpTableView.transform.localPosition.x, -poppopuptBackgroundHeight / 2f, ServantsPopUpTableView.transform.localPosition.z);
		ServantsPopUpTableView.height = poppopuptBackgroundHeight;
		TableBackgroundImageView.height = poppopuptBackgroundHeight + 30;
		PopupBackgroundImageView.height = TableBackgroundImageView.height + PopupBackgroundImageView.fixedRegionTop + PopupBackgroundImageView.fixedRegionBottom;

		// The masks are centred on the top and bottom edges of the table background, nudged by 4
		// and 6 units.
		TopTableMaskVIew.transform.localPosition = new Vector3(TopTableMaskVIew.transform.localPosition.x, (TopTableMaskVIew.height + TableBackgroundImageView.height) / 2f - 4, TopTableMaskVIew.transform.localPosition.z);
		BottomTableMaskVIew.transform.localPosition = new Vector3(BottomTableMaskVIew.transform.localPosition.x, -(BottomTableMaskVIew.height + TableBackgroundImageView.height) / 2f + 6, BottomTableMaskVIew.transform.localPosition.z);

		//버튼 위치 조정.
		foreach (UIButton button in buttonList)
		{
			// Buttons sit below the background: with a background of 430 and a button height of
			// 60, y = -(60 + 215 + 8) = -283.
			button.transform.localPosition = new Vector3(button.transform.localPosition.x, -(button.height + TableBackgroundImageView.height / 2f + 8), button.transform.localPosition.z);
		}

		//타이틀 위치 조정
		PopUpTitleLabel.transform.localPosition = new Vector3(PopUpTitleLabel.transform.localPosition.x, PopUpTitleLabel.height + TableBackgroundImageView.height / 2f + 4, PopUpTitleLabel.transform.localPosition.z);
	}

	void setData()
	{
		AnimationEffect.PopupShowAnimation(PopUpView, delegate
		{
			ServantsPopUpTableView.Reload(false, true);
		});
	}

	void SelectCellDelegate(UITableView tableView, int index, UITableViewCell cell)
	{
		// Only sell rows react to a tap: the highlight toggles and the card ID is reported.
		var cellType = dataList[index].cellType;
		switch (cellType)
		{
			case ServantsInfo.CellType.SellServant:
				UITableViewSellServantsPopupCell sellServantsPopupCell = cell as UITableViewSellServantsPopupCell;
				sellServantsPopupCell.ChangeSellectState();
				TouchCancleServant(index);
				break;
		}
	}

	GameObject MakeCell(UITableView tableView, int index)
	{
		GameObject obj = null;
		GameObject prefab = null;
		string cellName = string.Empty;
		var cellType = dataList[index].cellType;

		// cellName is both the reuse-pool key and the prefab choice. Unknown types fall back to
		// the servant prefab, and blank rows get no data.
		switch (cellType)
		{
			case ServantsInfo.CellType.Servant:
				cellName = "ServantPopUpCellPrefab";
				prefab = ServantPopUpCellPrefab;
				break;
			case ServantsInfo.CellType.Blank:
				cellName = "ServantPopupBlankCellPrefab";
				prefab = ServantPopupBlankCellPrefab;
				break;
			case ServantsInfo.CellType.BuyExploreSlot:
				cellName = "BuyExploreSlotCellPrefab";
				prefab = BuyExploreSlotCellPrefab;
				break;
			case ServantsInfo.CellType.SellServant:
				cellName = "SellServantPopupCellPrefab";
				prefab = SellServantPopupCellPrefab;
				break;
			default:
				cellName = "ServantPopUpCellPrefab";
				prefab = ServantPopUpCellPrefab;
				break;
		}

		obj = tableView.GetCellObjectInReusedPool(cellName);
		if (obj == null)
		{
			obj = Instantiate(prefab) as GameObject;
		}

		switch (cellType)
		{
			case ServantsInfo.CellType.Servant:
				obj.GetComponent<UITableViewServantsPopupCell>().setData(dataList[index]);
				break;
			case ServantsInfo.CellType.BuyExploreSlot:
				obj.GetComponent<UITableViewBuyExploreSlotCell>().SetTouchBuyButtonDelegate(TouchBuyButton);
				break;
			case ServantsInfo.CellType.SellServant:
				obj.GetComponent<UITableViewSellServantsPopupCell>().setData(dataList[index]);
				obj.GetComponent<UITableViewSellServantsPopupCell>().SetAndShowSellCancleButton(index, TouchCancleServant);
				break;
		}
		return obj;
	}

	int CountOfCell(UITableView tableView)
	{
		return dataList.Count;
	}

	void HideServantPopUp()
	{
		// Clearing and reloading empties the table before the hide animation plays.
		dataList.Clear();
		ServantsPopUpTableView.Reload(false, true);
		AnimationEffect.PopupHideAnimation(PopUpView);
	}

	void TouchPopUpButton(UIButton button)
	{
		if (touchButtonDelegate != null)
			touchButtonDelegate(button.marker);
		HideServantPopUp();
	}

	void TouchBuyButton(UIButton button)
	{
		// Only the first ExploreSlot item and its shop entry are offered; with none, the tap does
		// nothing.
		List<int> itemIDList = DatatableManager.GetItemIDByType(ItemType.ExploreSlot);
		if (itemIDList.Count == 0)
		{
			return;
		}
		else
		{
			_Datatable.ItemShop itemShop = DatatableManager.GetItemShopByIDItem(itemIDList[0]);
			if (itemShop == null)
			{
				return;
			}
			else
			{
				BottomBar.Inst.ShowDirectShopPopup(itemShop.ID, (bool isBuy) =>
				{
					if (isBuy)
					{
						// After a purchase, the first buy row becomes a blank slot and the table
						// redraws without resetting its position.
						ServantsInfo buySlotInfo = dataList.Find(servantInfo => servantInfo.cellType == ServantsInfo.CellType.BuyExploreSlot);
						if (buySlotInfo != null)
						{
							buySlotInfo.cellType = ServantsInfo.CellType.Blank;
							ServantsPopUpTableView.Reload(false, false);
						}
					}
				});
			}
		}
	}

	void TouchCancleServant(int index)
	{
		// Reports the card ID of that row through the popupListTouchDelegate given to ShowPopUp,
		// which must be set.
		touchSellServantPopupListDelegate(dataList[index].cardID);
	}
}
