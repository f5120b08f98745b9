/*
 * Shows one monthly-pay package and its purchase state. setData stores the logic and table rows,
 * loads the background and shows one of three views. These are a buy button when the current
 * monthly pay has ended, the remaining time when this package is the active one, or a price view
 * when another package is active. TouchShopButton stops at the crystal cap, then charges directly
 * on dev and stage configs or goes through in-app billing after confirmation.
 * SuccessPurchaseProduct shows the rewards and asks the logic to reload. The remaining-time label
 * refreshes itself each second until the end passes.
 */
using UnityEngine;
using System;

public class UITableViewMonthlyPayCell : UITableViewCell
{
	[SerializeField]
	UIImageView backImage;
	
	[SerializeField]
	UILabel MonthlyPayDesc;

	[SerializeField]
	UILabel FirstPurchaseItemName;

	[SerializeField]
	UILabel FirstDayItemName_0;

	[SerializeField]
	UILabel FirstDayItemName_1;

	[SerializeField]
	UILabel EverydayItemName;

	[SerializeField]
	UIButton CanBuyButton;

	[SerializeField]
	UnityEngine.GameObject UsingViews;

	[SerializeField]
	UnityEngine.GameObject CantBuyView;

	[SerializeField]
	UILabel UsingViews_RemainDayLabel;

	[SerializeField]
	UILabel CantBuyView_PriceLabel;

	[SerializeField]
	UIImageView middleImage;

	MonthlyPayLogic monthlyPayLogic = null;
	
	_Datatable.MonthlyPay MonthlyPayData = null;

	_Datatable.CrystalCharge CrystalChargeData = null;

	protected new void Awake()
	{
		base.Awake();
		// The middle image is not sized from its texture.
		middleImage.isUsingOriginalImageSize = false;
	}

	public void setData(MonthlyPayLogic logic_, _Datatable.MonthlyPay monthlyPayData_, _Datatable.CrystalCharge crystalChargeData_)
	{
		monthlyPayLogic = logic_;

		MonthlyPayData = monthlyPayData_;
		CrystalChargeData = crystalChargeData_;

		string backImgName = monthlyPayData_.GoodsImage;
		ResourceManager.Inst.LoadTexture(backImgName, (texture) => {
			backImage.image = texture;
		});

//고블린 축제상품 구입가능(기간x)
		if(LSHandler.Inst.user.iMonthlyPayEnd <= LSHandler.Inst.serverOffsetTimeDay)
		{
			// An end value at or before the server's current value counts as ended, so any package
			// can be bought.
			ShowCanBuyButton(crystalChargeData_);
		}
		else
		{
			//이미 구입했음
			if(LSHandler.Inst.user.iMonthlyPayID == MonthlyPayData.ID)
			{
				// The active package is matched by the user's stored monthly-pay ID.
				ShowUsingViews();
			}
			else
			{
				//구입 불가능
				ShowCantBuyView(crystalChargeData_);
			}
		}
		
		MonthlyPayDesc.text = crystalChargeData_.Desc;
		FirstPurchaseItemName.text = monthlyPayData_.FirstPurchaseItemName;
		FirstDayItemName_0.text = monthlyPayData_.FirstDayItemName_0;
		FirstDayItemName_1.text = monthlyPayData_.FirstDayItemName_1;
		EverydayItemName.text = monthlyPayData_.EverydayItemName;
	}

	void SetServant(UIImageView imageView, int id)
	{
		_Datatable.ServantArousal servant = DatatableManager.GetServantArousal(id);
		// A missing arousal row clears the image; otherwise the texture is set later in the loader
		// callback.
		if (servant == null)
			imageView.image = null;
		else
		{
			ResourceManager.Inst.LoadTexture(servant.ThumbImage, (texture) =>
			{
				imageView.image = texture;
			});
		}
	}

	public void ShowCanBuyButton(_Datatable.CrystalCharge data_)
	{
		CanBuyButton.gameObject.SetActive(true);
		UsingViews.SetActive(false);
		CantBuyView.SetActive(false);

		// The same formatted price string is used on the buy button and on the price view.
		string priceString = ShopUtil.GetPriceString(data_);
		CanBuyButton.label.text = LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.HOME_POPUP_IAP_BUY_BUTTON), new System.Object[]
		{
			priceString,
		});
	}
	
	public void ShowUsingViews()
	{
		UsingViews.SetActive(true);
		CanBuyButton.gameObject.SetActive(false);
		CantBuyView.SetActive(false);
		SetMonthlyPayLeftTime();
	}
	
	public void ShowCantBuyView(_Datatable.CrystalCharge data_)
	{
		CantBuyView.SetActive(true);
		CanBuyButton.gameObject.SetActive(false);
		UsingViews.SetActive(false);

		string priceString = ShopUtil.GetPriceString(data_);
		CantBuyView_PriceLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.HOME_POPUP_IAP_BUY_BUTTON), new System.Object[]
		{
			priceString,
		});
	}

	//크리스탈 최대소지량 체크
	private bool CrystalOverFlow()
	{
		// Holding at or above the cap blocks the purchase whatever the package's amount.
		if (LSHandler.Inst.user.iCrystal >= GameSetting.Inst.CrystalMaxOverflow)
		{
			SSAlertView.ShowConfirmAlertView(UIText.SHOP_PAYMENTWALL_BUY_CRYSTALOVERFLOW);
			return true;
		}
		else
		{
			return false;
		}
	}
	//선결제
	public void TouchShopButton(UIButton button)
	{
		if (CrystalOverFlow()) {
			return;
		}

		int CrystalChargeID = CrystalChargeData.ID;

		// A missing "game" key yields an empty string, which takes the billing branch.
		String game = Global.cfg.GetString("game", String.Empty);
		if (game == "ss_dev" || game == "ss_stage") {
			LSHandler.Inst.doCrystalCharge(CrystalChargeID, delegate(object result) {
				if (result != null) {
					SSAlertView.ShowConfirmAlertView( result + "error" );
				} else {
					SuccessPurchaseProduct();
				}
			});
		} else {
			String buyConfirmString = LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.SHOP_MONTHLYPAY_BUY_CONFIRM), new System.Object[]
			{
				CrystalChargeData.Desc,
			});
			SSAlertView.ShowConfirmCancelAlertView(buyConfirmString, (alertView) => {
				// SuccessPurchaseProduct is handed to the billing manager as its completion
				// callback.
				ALInAppBillingManager.PurchaseProduct(CrystalChargeID, SuccessPurchaseProduct);
			});
		}

	}

	private void SuccessPurchaseProduct() {
		
		// Rewards are copied from the handler into the UI handler before the popup shows them; the
		// empty delegate replaces any earlier end-of-hide callback.
		LSUIHandler.Inst.rewards = LSHandler.Inst.rewards;

		BottomBar.Inst._ItemPopUpView.endOfHideItemPopupViewAnimationDelegate = delegate() {
		};

		BottomBar.Inst._ItemPopUpView.Show(LSUIHandler.Inst.rewards, false, true);

//고블린 페스티벌 상태갱신
		monthlyPayLogic.Reload();
	}

//고블린축제 종료까지 남은 시간표시
	void SetMonthlyPayLeftTime()
	{
		if(LSHandler.Inst.user.iMonthlyPayEnd <= LSHandler.Inst.serverOffsetTimeDay)
		{
			// Once the period has ended, the logic reloads instead of scheduling another refresh,
			// which ends the one-second loop.
			monthlyPayLogic.Reload();
		}
		else
		{
			// The difference is passed to the format text as-is, e.g. an end of 1000 and a current
			// value of 940 show 60.
			int terminateSec = (int)(LSHandler.Inst.user.iMonthlyPayEnd - LSHandler.Inst.serverOffsetTimeDay);

			UsingViews_RemainDayLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.SHOP_MONTHLYPAY_LEFTTIME_FORMAT), new System.Object[]
			{
				terminateSec,
			});
			
			//1초 후 갱신
			Invoke("SetMonthlyPayLeftTime", 1.0f);
		}
	}

}
