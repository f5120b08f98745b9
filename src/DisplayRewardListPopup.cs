/*
 * Shows a detail popup for one package-shop entry, with a thumbnail, name, description, a table of
 * the package's reward ids and a purchase button. PackageShopDetailPopupShow loads the row,
 * attaches the table's data delegates, lays out the frame in Init and then reloads the table, so
 * the delegates are set before the first reload. The button shows the localized price and is
 * disabled when a purchase flag exists or the player's level is below the row's Level. Hiding
 * plays the hide animation and then calls endOfItemPopupViewAnimationDelegate.
 */
using UnityEngine;
using System.Collections.Generic;

public class DisplayRewardListPopup : MonoBehaviour {
	public delegate void EndOfItemPopupViewAnimationDelegateMethod();
	
	[SerializeField]
	private UIView mainView;
	
	[SerializeField]
	private UIImageView popupThumbnailImage;
	
	[SerializeField]
	private UILabel titleLabel;
	
	/// <summary>
	/// Base height of the popup background, which Init adds to when it sizes the frame.
	/// </summary>
	[SerializeField]
	private float originalBackgroundHeight = 720;
	
	[SerializeField]
	private UISlicedImageView backgroundImageView;
	
	[SerializeField]
	private UISlicedImageView tableViewBackgroundImageView;
	
	[SerializeField]
	private UISlicedImageView tableViewScrollBarBackgroundImageView;
	
	[SerializeField]
	private UITableView itemTableView;
	/// <summary>
	/// Number of rows visible without scrolling; longer lists show the scroll-bar background.
	/// </summary>
	[SerializeField]
	private int maxCellCount = 4;
	
	[SerializeField]
	private UIButton cancelButton;

	[SerializeField]
	private UIButton purchaseButton;
	
	[SerializeField]
	private UIMaskView bottomMaskView;
	
	[SerializeField]
	private GameObject itemTableViewCellPrefab;

	[SerializeField]
	private UILabel descLabel;

	public EndOfItemPopupViewAnimationDelegateMethod endOfItemPopupViewAnimationDelegate;
	
	/// <summary>
	/// True only while the popup object is active; Init activates it.
	/// </summary>
	public bool isShow {
		get {
			return gameObject.activeInHierarchy;
		}
	}
	
	private List<int> _idList;
	private int _packageId;
	
	/// <summary>
	/// If the id is missing from the table, this returns before any UI changes and before the popup
	/// is registered, but _packageId is already replaced.
	/// </summary>
	public void PackageShopDetailPopupShow(int packageId)
	{
		_packageId = packageId;
		if(Datatable.Inst.dtPackageShop.ContainsKey(_packageId) == false)
		{
			return;
		}

		ResourceManager.Inst.LoadTexture(Datatable.Inst.dtPackageShop[_packageId].GoodsThumb, delegate(Texture obj) {
			popupThumbnailImage.image = obj;
		});

		_idList = DatatableManager.GetPackageDetailList(_packageId);
		// These delegates must be assigned before Init, because Init ends with the table reload
		// that calls them.
		itemTableView.countOfCellDelegate = CountOfCell;
		itemTableView.makeCellDelegate = MakeCell;
		titleLabel.text = Datatable.Inst.dtPackageShop[_packageId].Name;
		descLabel.text = Datatable.Inst.dtPackageShop[_packageId].Desc_1;
		Init();
		
		LSUIHandler.Inst.SetDisplayRewardListPopup(this);
		SetPurChaseButton();
		AnimationEffect.PopupShowAnimation(mainView, delegate() {

		});
	}

	private void SetPurChaseButton()
	{
		// The flag key is built from the "eventPackage_" prefix and the row's IAPID.
		if(LSHandler.Inst.flags.ContainsKey("eventPackage_" + Datatable.Inst.dtPackageShop[_packageId].IAPID) == true)
		{
			purchaseButton.isDisabled = true;
			purchaseButton.SetTitle(UIControl.UIControlState.Disabled, DatatableManager.GetUIText(UIText.EVENTPACKAGE_PURCHASE_ALREADY));
		}
		else
		{
			purchaseButton.SetTitle(UIControl.UIControlState.Normal, string.Empty);
			int id = Datatable.Inst.dtPackageShop[_packageId].IAPID;
			if(Datatable.Inst.dtCrystalCharge.ContainsKey(id) == false)
			{
				return;
			}
			string priceString = ShopUtil.GetPriceString(id);
			priceString = LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.HOME_POPUP_IAP_BUY_BUTTON), priceString);
			purchaseButton.SetTitle(UIControl.UIControlState.Normal, priceString);
			// Under-level players see the price on a disabled button; otherwise the button is
			// re-enabled, which undoes a disabled state left by an earlier package.
			if(LSHandler.Inst.user.iLV < Datatable.Inst.dtPackageShop[_packageId].Level)
			{
				purchaseButton.SetTitle(UIControl.UIControlState.Disabled, priceString);
				purchaseButton.isDisabled = true;
			}
			else
			{
				purchaseButton.isDisabled = false;
			}
			// The button's marker carries the IAPID for whoever handles the tap.
			purchaseButton.marker = Datatable.Inst.dtPackageShop[_packageId].IAPID;

		}
	}

	private int CountOfCell(UITableView tableView)
	{
		return _idList.Count;
	}
	
	private GameObject MakeCell(UITableView tableView, int index)
	{
		// Pooled cells are reused under the "UITableViewItemPopupCell" identifier, and only a
		// missing one is instantiated from the prefab.
		GameObject cell = tableView.GetCellObjectInReusedPool("UITableViewItemPopupCell");
		if(cell == null)
		{
			cell = (GameObject)Instantiate(itemTableViewCellPrefab);
		}
		cell.GetComponent<UITableViewItemPopupCell>().SetPackageReward(_idList[index]);
		
		return cell;
	}

	private void Init()
	{
		gameObject.SetActive(true);
		
		// end always equals maxCellCount, so the frame is sized for the full visible row count
		// however few rewards there are.
		int end = maxCellCount;
		if(_idList.Count <= maxCellCount)
		{
			tableViewScrollBarBackgroundImageView.gameObject.SetActive(false);
			
		}
		else
		{
			tableViewScrollBarBackgroundImageView.gameObject.SetActive(true);
		}
		
		//베이스 이미지의 크기를 수정합니다.
		int space = 10;
		// With heightOfCell 100 and four rows, the background is 720 + 10 = 730, the table 4*100 +
		// 2 + 10 = 412, its backing 422 and the scroll-bar backing 394.
		backgroundImageView.height = originalBackgroundHeight + space - (maxCellCount - end) * itemTableView.heightOfCell;
		itemTableView.height = itemTableView.heightOfCell * end + 2 + space;
		tableViewBackgroundImageView.height = itemTableView.height + space;
		tableViewScrollBarBackgroundImageView.height = (itemTableView.height - 28) + space;
		
		//그에 따른 위치를 설정합니다.
		itemTableView.transform.localPosition = new Vector3(itemTableView.transform.localPosition.x, tableViewBackgroundImageView.transform.localPosition.y - tableViewBackgroundImageView.height + space, itemTableView.transform.localPosition.z);
		// Both buttons are placed below the table by the cancel button's height plus 15, so they
		// share one row.
		cancelButton.transform.localPosition = new Vector3(cancelButton.transform.localPosition.x, itemTableView.transform.localPosition.y - cancelButton.height - 10 - (space/2), cancelButton.transform.localPosition.z);
		purchaseButton.transform.localPosition = new Vector3(purchaseButton.transform.localPosition.x, itemTableView.transform.localPosition.y - cancelButton.height - 10 - (space/2), purchaseButton.transform.localPosition.z);
		// The bottom mask follows the table's new y position; the table reloads only after every
		// size is set.
		bottomMaskView.height = itemTableView.transform.localPosition.y + 6 - space;
		itemTableView.Reload(false, true);
	}

	public void Hide()
	{
		// A second tap during an animation is ignored, so the hide animation and the end callback
		// never run twice at once.
		if(mainView.isAnimationPlaying) return;
		AnimationEffect.PopupHideAnimation(mainView, delegate() {
			if(endOfItemPopupViewAnimationDelegate != null)
			{
				endOfItemPopupViewAnimationDelegate();
			}
		});
	}

	void TouchCancelButton(UIButton button)
	{
		Hide();
	}

	void TouchPurchaseButton(UIButton button)
	{
		SSAlertView.ShowConfirmAlertView(string.Empty, null);
	}

	public void SetAleradyPruchaseButton(int iapId)
	{
		
	}
} 
