/*
 * Lets the player refill AP or MP in a popup: it lists restore items, counts down to a full refill
 * and offers an instant refill bought with crystals. Show stores the chosen type, builds the item
 * id list that the table's count and cell delegates read, and then plays the show animation. Every
 * per-frame Update advances a timer that redraws the countdown. Item taps and instant-refill taps
 * each pass a full-resource check and a confirm alert before a server call. On success the popup
 * hides; on an error string an alert shows it. When items or crystals run short, the player is
 * sent to a shop scene.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class RegainPopupView : MonoBehaviour {
	/// <summary>
	/// Selects the resource for every switch in the class. No switch has a default branch, so any
	/// other value leaves the title, item list and shop id at their defaults.
	/// </summary>
	public enum RegainPopupViewType {
		APType = 0,
		MPType
	}



	[SerializeField] private UIView regainPopupView;
	[SerializeField] private UISlicedImageView backgroundImageView;

	[SerializeField] private ServantThumbnail sertvantThumbnail;

	[SerializeField] private UILabel titleLabel;
	[SerializeField] private UILabel fullRegenTimeLabel;
	
	[SerializeField] private UITableView tableView;
	[SerializeField] private GameObject regainPopupItemPrefab;

	[SerializeField] private UIImageLabel instantRegainCrystalLabel;

	/// <summary>
	/// Passed to the hide animation as its completion callback.
	/// </summary>
	public Action endOfHideRegainPopupViewAnimationDelegate;

	private RegainPopupViewType _regainPopupViewType;
	private STUpdateTimer _fullRegenTimer;
	/// <summary>
	/// Row ids for the table. Each Show replaces it through SetType.
	/// </summary>
	private List<int> _idItemList = new List<int>();
	/// <summary>
	/// The alert currently open. Callbacks reset it to null, so HideAlertView only closes an alert
	/// that is still open.
	/// </summary>
	private UIAlertView _regainAlertView = null;

	public bool isShow {
		get {
			return regainPopupView.gameObject.activeInHierarchy;
		}
	}

	/// <summary>
	/// The table delegates must be wired here, before any Show calls Reload.
	/// </summary>
	void Awake() {
		_fullRegenTimer = new STUpdateTimer(UpdateFullRegenTimeText, 1);

		tableView.countOfCellDelegate = CountOfCell;
		tableView.makeCellDelegate = MakeCell;
	}

	void Update() {
		// Feeds frame time to the timer, which calls UpdateFullRegenTimeText.
		_fullRegenTimer.CheckTimeData(Time.deltaTime);
	}

	/// <summary>
	/// Does nothing while the popup is already visible.
	/// </summary>
	public void Show(RegainPopupViewType type) {
		if (regainPopupView.gameObject.activeInHierarchy) {
			return;
		}

		// SetType must come first because Reload reads _idItemList through CountOfCell and
		// MakeCell.
		SetType(type);

		gameObject.SetActive(true);
		regainPopupView.gameObject.SetActive(true);
		tableView.Reload(false, true);
		regainPopupView.gameObject.SetActive(false);

		AnimationEffect.PopupShowAnimation(regainPopupView, null);
	}

	public void HideAlertView() {
		if (_regainAlertView != null) {
			_regainAlertView.HideView();
		}
	}

	public void Hide() {
		if (!regainPopupView.gameObject.activeInHierarchy) {
			return;
		}

		AnimationEffect.PopupHideAnimation(regainPopupView, endOfHideRegainPopupViewAnimationDelegate);
	}

	private int CountOfCell(UITableView tableView) {
		return _idItemList.Count;
	}

	/// <summary>
	/// The touch delegate is attached only to newly created cells; pooled cells keep the delegate
	/// they already have. Every returned cell gets SetData.
	/// </summary>
	private GameObject MakeCell(UITableView tableView, int index) {
		GameObject instance = null;

		instance = tableView.GetCellObjectInReusedPool("RegainPopupItemCell");

		if (instance == null) {
			instance = Instantiate(regainPopupItemPrefab) as GameObject;
			instance.GetComponent<RegainPopupItemCell>().SetTouchItemButtonDelegate(TouchItemButton);
		}

		instance.GetComponent<RegainPopupItemCell>().SetData(_idItemList[index]);

		return instance;
	}

	private void SetType(RegainPopupViewType type) {
		sertvantThumbnail.setData(LSHandler.Inst.user.idLeaderServant, false, false);

		int itemShopID = 0;
		// The type is stored before GetItemList runs, because GetItemList filters on
		// _regainPopupViewType.
		_regainPopupViewType = type;
		switch (_regainPopupViewType) {
		case RegainPopupViewType.APType:
			titleLabel.text = DatatableManager.GetUIText(UIText.REGAIN_POPUPVIEW_TITLE_AP);
			_idItemList = GetItemList(GameSetting.Inst.RegainAPItemList);
			itemShopID = GameSetting.Inst.RegainAPItemShopID;
			break;
		case RegainPopupViewType.MPType:
			titleLabel.text = DatatableManager.GetUIText(UIText.REGAIN_POPUPVIEW_TITLE_MP);
			_idItemList = GetItemList(GameSetting.Inst.RegainMPItemList);
			itemShopID = GameSetting.Inst.RegainMPItemShopID;
			break;
		}

		// If no case matched, itemShopID stays 0 and that key is looked up.
		instantRegainCrystalLabel.text = Datatable.Inst.dtItemShop[itemShopID].Price_Crystal.ToString();
	}

	/// <summary>
	/// Returns the configured ids found in dtItem, owned or not, in their configured order, and
	/// then appends owned items of the matching effect. For example, with config [10, 99] where
	/// only 10 is in dtItem, and owned items 7 (effect 2), 10 and 5 (effect 4), the AP list is [10,
	/// 5, 7].
	/// </summary>
	private List<int> GetItemList(List<int> idItemList) {
		List<int> regainPopupItemList = new List<int>();

		foreach (int idItem in idItemList) {
			if (Datatable.Inst.dtItem.ContainsKey(idItem)) {
				regainPopupItemList.Add(idItem);
			}
		}

		List<int> usableItemList = new List<int>();
		int itemEffect = 0;
		foreach (KeyValuePair<int, LSHandler.Item> iter in LSHandler.Inst.items) {
			// Skips unowned items and items already listed from the configuration, so no id
			// appears twice.
			if (iter.Value.iCount <= 0) continue;
			if (regainPopupItemList.Contains(iter.Value.idItem)) continue;

			itemEffect = DatatableManager.GetItemEffect(iter.Value.idItem);
			switch (_regainPopupViewType) {
			case RegainPopupViewType.APType:
				// Only effect codes 2 and 4 count for AP, and only 3 and 5 for MP.
				if (itemEffect == 2 || itemEffect == 4) {
					usableItemList.Add(iter.Value.idItem);
				}
				break;
			case RegainPopupViewType.MPType:
				if (itemEffect == 3 || itemEffect == 5) {
					usableItemList.Add(iter.Value.idItem);
				}
				break;
			}
		}

		usableItemList.Sort();

		regainPopupItemList.AddRange(usableItemList);

		return regainPopupItemList;
	}

	/// <summary>
	/// Milliseconds are truncated to whole seconds. For example, 3725000 ms gives 3725 s, which is
	/// 1 h 2 m 5 s and uses the TIME1 format. 125 s gives 0 h, so TIME2 is used with minutes 2 and
	/// seconds 5.
	/// </summary>
	public void UpdateFullRegenTimeText() {
		long totalSeconds = 0;
		switch (_regainPopupViewType) {
		case RegainPopupViewType.APType:
			totalSeconds = LSHandler.Inst.user.iAPFullRegenMilli / 1000;
			break;
		case RegainPopupViewType.MPType:
			totalSeconds = LSHandler.Inst.user.iMPFullRegenMilli / 1000;
			break;
		}

		long hour = (totalSeconds / 3600);
		long minute = (totalSeconds / 60) % 60;
		long second = (totalSeconds % 60);

		string text = string.Empty;
		if (hour > 0) {
			text = LSUIHandler.Inst.StringBuilderAppendFormat(
				DatatableManager.GetUIText(UIText.REGAIN_POPUPVIEW_LEFT_TIME1),
				hour, minute, second
			);
		} else {
			text = LSUIHandler.Inst.StringBuilderAppendFormat(
				DatatableManager.GetUIText(UIText.REGAIN_POPUPVIEW_LEFT_TIME2),
				minute, second
			);
		}
		fullRegenTimeLabel.text = text;

		if (totalSeconds == 0) {
			CancelInvoke("UpdateFullRegenTimeText");
		}
	}

	/// <summary>
	/// Buys the shop item. A null result means success, and the bought item is then used without
	/// asking again. Any other result is shown as an error text.
	/// </summary>
	private void DoInstantRegain(int regainItemShopID, int idItem) {
		SceneManager.Inst.ShowLoadingView(0.3f);
		LSHandler.Inst.doShopItem(regainItemShopID, (object doShopItemResult) => {
			SceneManager.Inst.HideLoadingView();
			if (doShopItemResult == null) {
				DoItemUse(idItem, false);
			} else {
				_regainAlertView = SSAlertView.ShowConfirmAlertView((string)doShopItemResult, (UIAlertView alerview) => {
					_regainAlertView = null;
				});
			}
		});
	}

	/// <summary>
	/// Returns silently when the resource is already at its maximum. When isShowAlert is set, the
	/// use call runs only after the player confirms.
	/// </summary>
	private void DoItemUse(int idItem, bool isShowAlert) {
		switch (_regainPopupViewType) {
		case RegainPopupViewType.APType:
			if (LSHandler.Inst.user.iAPCur >= LSHandler.Inst.user.iAPMax) {
				return;
			}

			if (isShowAlert) {
				_regainAlertView = SSAlertView.ShowConfirmCancelAlertView(
					LSUIHandler.Inst.StringBuilderAppendFormat(UIText.REGAIN_ALERT_USEITEM_AP, DatatableManager.GetItemName(idItem)), 
					(UIAlertView alertView) => {
						_regainAlertView = null;
						_DoItemUse(idItem);
					}
					, null
				);
			} else {
				_DoItemUse(idItem);
			}
			break;
		case RegainPopupViewType.MPType:
			if (LSHandler.Inst.user.iMPCur >= LSHandler.Inst.user.iMPMax) {
				return;
			}

			if (isShowAlert) {
				_regainAlertView = SSAlertView.ShowConfirmCancelAlertView(
					LSUIHandler.Inst.StringBuilderAppendFormat(UIText.REGAIN_ALERT_USEITEM_MP, DatatableManager.GetItemName(idItem)),
					(UIAlertView alertView) => {
						_regainAlertView = null;
						_DoItemUse(idItem);
					}
					, null
				);
			} else {
				_DoItemUse(idItem);
			}
			break;
		}
	}

	/// <summary>
	/// On success, plays the matching bottom bar animation and hides the popup. On failure, shows
	/// the returned string.
	/// </summary>
	private void _DoItemUse(int idItem) {
		SceneManager.Inst.ShowLoadingView(0.3f);
		LSHandler.Inst.doItemUse(idItem, (object doItemUseResult) => {
			SceneManager.Inst.HideLoadingView();
			if (doItemUseResult == null) {
				switch (_regainPopupViewType) {
				case RegainPopupViewType.APType:
					BottomBar.Inst.PlayRegainApAnimation();
					break;
				case RegainPopupViewType.MPType:
					BottomBar.Inst.PlayRegainMpAnimation();
					break;
				}

				Hide();
			} else {
				_regainAlertView = SSAlertView.ShowConfirmAlertView((string)doItemUseResult, (UIAlertView alertView) => {
					_regainAlertView = null;
				});
			}
		});
	}

	/// <summary>
	/// An item with no stock offers to hide the popup and open the ItemShop scene instead of using
	/// it.
	/// </summary>
	private void TouchItemButton(int idItem) {
		if (LSHandler.Inst.GetItemCount(idItem) <= 0) {
			_regainAlertView = SSAlertView.ShowConfirmCancelAlertView(UIText.REGAIN_POPUPVIEW_RECHARGE, (UIAlertView alertView) => {
				Hide();
				_regainAlertView = null;
				SceneManager.Inst.LoadSceneAsync("ItemShop");
			}, null);
		} else {
			DoItemUse(idItem, true);
		}
	}

	/// <summary>
	/// Does nothing when the resource is full or the shop id is not in dtItemShop.
	/// </summary>
	private void TouchInstantRegainButton(UIButton button) {
		int regainItemShopID = 0;
		UIText textType = UIText.INIT;
		switch (_regainPopupViewType) {
		case RegainPopupViewType.APType:
			if (LSHandler.Inst.user.iAPCur >= LSHandler.Inst.user.iAPMax) {
				return;
			}
			regainItemShopID = GameSetting.Inst.RegainAPItemShopID;
			textType = UIText.REGAIN_ALERT_INSTANT_AP;
			break;
		case RegainPopupViewType.MPType:
			if (LSHandler.Inst.user.iMPCur >= LSHandler.Inst.user.iMPMax) {
				return;
			}
			regainItemShopID = GameSetting.Inst.RegainMPItemShopID;
			textType = UIText.REGAIN_ALERT_INSTANT_MP;
			break;
		}

		if (!Datatable.Inst.dtItemShop.ContainsKey(regainItemShopID)) {
			return;
		}

		_Datatable.ItemShop item = Datatable.Inst.dtItemShop[regainItemShopID];
		// Too few crystals leads to a confirm that hides the popup and opens CrystalCharge.
		if (LSHandler.Inst.user.iCrystal < item.Price_Crystal) {
			_regainAlertView = SSAlertView.ShowConfirmCancelAlertView(UIText.SHOP_ALERT_NOTENOUGHCRYSTAL, (UIAlertView alertView) => {
				Hide();
				SceneManager.Inst.LoadSceneAsync("CrystalCharge");
			}, null);
		} else {
			_regainAlertView = SSAlertView.ShowConfirmCancelAlertView(
				LSUIHandler.Inst.StringBuilderAppendFormat(textType, item.Price_Crystal),
				(UIAlertView alertView) => {
					// Passes the shop entry's Item_ID, which DoInstantRegain uses after a
					// successful purchase.
					DoInstantRegain(regainItemShopID, item.Item_ID);
					_regainAlertView = null;
				}, null
			);
		}
	}

	private void TouchCloseButton(UIButton button) {
		Hide();
	}
}
