/*
 * Popup for buying dark crystal in bundles paid with crystal. _itemcount is the number of bundles;
 * each change recomputes DarkCrystalCount as bundles times unit and CrystalPrice as bundles times
 * unit price, and refreshes both labels. Show runs SetData, which reads the settings, subtracts
 * today's recorded purchases from the daily max and works out Purchase_Avail_Max_Itemcount.
 * Tapping the count buttons steps by one; holding one for 0.8 seconds starts a coroutine stepping
 * by ten every 0.1 seconds while the button stays highlighted. The purchase button asks for
 * confirmation, then sends the bundle count to the server.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DarkCrystalPurchasePopup : UIView {

		public UILabel itemCountLabel;
        public UIView thisView;
		[SerializeField] private BattleRewardItem battleRewardItem;
		
		public UILabel crystalLabel;
        public UILabel crystalPriceLabel;
        public UILabel crystalPurchaseLabel;
        public UIButton itemcountDown;
        public UIButton itemcountUp;

		
        /// <summary>
        /// Number of bundles selected, not the dark crystal amount shown.
        /// </summary>
        private int _itemcount = default(int);
        /// <summary>
        /// The click flags are true while a count button is held; the long flags are set by the
        /// delayed PressDown and PressUp to start the repeat coroutines.
        /// </summary>
        private bool _countdownclick = default(bool);
        private bool _countdownlong = default(bool);
        private bool _countupclick = default(bool);
        private bool _countuplong = default(bool);
        private Coroutine _countupCoroutine;
        private Coroutine _countdownCoroutine;

	    private int DarkCrystal_Purchase_Unit;
		private int DarkCrystalCount;

		private int DarkCrystalUnitPrice;
		private int CrystalPrice;

		private int DarkCrystal_Purchase_Dailly_Max; // 일일 구매 가능 수량
		private int Purchase_Avail_Max_Itemcount; // 가능 구매 수량

		/// <summary>
		/// Flag keys for the server day of the last purchases and the amount bought on that day.
		/// </summary>
		private const string alterSidian_purchase_date_key = "alterSidian_purchase_date";
		private const string alterSidian_purchase_max_key = "alterSidian_purchase_max";

	void Start () {
	}
	
	void Update () {
		
	}

	/// <summary>
	/// 화면 나타나는 연출
	/// </summary>
	public void Show()
	{
		AnimationEffect.PopupShowAnimation(thisView);
		SetData();
	}

	/// <summary>
	/// 팝업 닫기
	/// </summary>
	public void Hide()
	{
		AnimationEffect.PopupHideAnimation(thisView);
	}

	private void SetData()
	{
		if(LSHandler.Inst.user.iCrystal > 0)
		{
			// One bundle is preselected only when the user has any crystal; otherwise 0, which
			// makes the purchase button just close.
			_itemcount = 1;
		}
		else
		{
			_itemcount = 0;
		}

		DarkCrystal_Purchase_Unit = PvPSetting.Inst.DarkCrystal_Purchase_Unit;
		DarkCrystalUnitPrice = (int)PvPSetting.Inst.DarkCrystal_Purchase_Unit_Price;

		DarkCrystalCount = _itemcount * DarkCrystal_Purchase_Unit;
		itemCountLabel.text = DarkCrystalCount.ToString();

		crystalLabel.text = LSHandler.Inst.user.iCrystal.ToString();

		CrystalPrice = _itemcount * DarkCrystalUnitPrice;
		crystalPriceLabel.text = CrystalPrice.ToString();

		DarkCrystal_Purchase_Dailly_Max = PvPSetting.Inst.DarkCrystal_Purchase_DailyMax;

		// Today's purchases are subtracted only when the stored day equals the current server day,
		// e.g. a max of 100 with 30 bought today leaves 70; a flag from an earlier day leaves the
		// full max.
		if (LSHandler.Inst.flags.ContainsKey(alterSidian_purchase_date_key) && LSHandler.Inst.flags[alterSidian_purchase_date_key].iValue == LSHandler.Inst.GetServerTimeDay()) {
			if (LSHandler.Inst.flags.ContainsKey(alterSidian_purchase_max_key)) {
				DarkCrystal_Purchase_Dailly_Max -= (int)LSHandler.Inst.flags[alterSidian_purchase_max_key].iValue;
			}
		}

		crystalPurchaseLabel.text = DarkCrystal_Purchase_Dailly_Max.ToString();

		CalculateAvailMaxAmount();
	}

	/// <summary>
	/// 최대 구매 가능 수량
	/// </summary>
	private void CalculateAvailMaxAmount()
	{
		// Both settings are divisors and must be non-zero. Example: 70 remaining with a unit of 10
		// gives 7; 500 crystal at a price of 100 gives 5; the smaller, 5, becomes the limit.
		int val1 = DarkCrystal_Purchase_Dailly_Max / DarkCrystal_Purchase_Unit; // 일일 가능 횟수
		int val2 = LSHandler.Inst.user.iCrystal / DarkCrystalUnitPrice; // 다이아 유닛 가격으로 구매 가능 한 횟수

		if(val2 > val1)
		{
			Purchase_Avail_Max_Itemcount = val1;
		}
		else
		{
			Purchase_Avail_Max_Itemcount = val2;
		}
	}
		
		private void TouchItemCountDown(UIButton button)
		{
			// A tap lowers the count by one but never below 1; it schedules PressDown for 0.8
			// seconds and stops any running count-up coroutine.
			if(_itemcount > 1)
			{
				_countdownclick = true;
				
				_itemcount = _itemcount - 1;
				DarkCrystalCount = _itemcount * DarkCrystal_Purchase_Unit;
				itemCountLabel.text = DarkCrystalCount.ToString();
				
				CrystalPrice = _itemcount * DarkCrystalUnitPrice;
				crystalPriceLabel.text = CrystalPrice.ToString();
				

				this.Invoke("PressDown", 0.8f);
				if (_countupCoroutine != null) StopCoroutine(_countupCoroutine);
			}
		}

		IEnumerator PressItemCountUp()
		{
			// Each step adds 10 and then clamps to the max, e.g. max 25 from 3 gives 13, 23, then
			// 33 clamped to 25, which ends the loop.
			while (_itemcount < Purchase_Avail_Max_Itemcount && itemcountUp.isHighlighted)
			{
				_itemcount = _itemcount + 10;
				DarkCrystalCount = _itemcount * DarkCrystal_Purchase_Unit;
				itemCountLabel.text = DarkCrystalCount.ToString();

				CrystalPrice = _itemcount * DarkCrystalUnitPrice;
			    crystalPriceLabel.text = CrystalPrice.ToString();

				if(_itemcount > Purchase_Avail_Max_Itemcount)
				{
					_itemcount = Purchase_Avail_Max_Itemcount;
					DarkCrystalCount = _itemcount * DarkCrystal_Purchase_Unit;
					itemCountLabel.text = DarkCrystalCount.ToString();
					CrystalPrice = _itemcount * DarkCrystalUnitPrice;
			   	 	crystalPriceLabel.text = CrystalPrice.ToString();
				}
					
				yield return new WaitForSeconds(0.1f);
			}

			StopCoroutine(PressItemCountUp());
			yield return 0;
		}

		/// <summary>
		/// Releasing the button stops the repeat coroutine and cancels a PressDown that has not
		/// fired yet, so a short tap never starts repeating.
		/// </summary>
		private void TouchItemCountDownStop(UIButton button)
		{
			_countdownclick = false;
			if (_countdownCoroutine != null) StopCoroutine(_countdownCoroutine);
			CancelInvoke("PressDown");
		}

		private void PressDown()
		{
			_countdownlong = true;
			// The coroutine starts only if the button is still held when the delay ends.
			if (_countdownclick == true && _countdownlong == true)
			{
				_countdownlong = false;
				_countdownCoroutine = StartCoroutine(PressItemCountDown());
			}
		}

		IEnumerator PressItemCountDown()
		{
			// Steps down by 10 while above 10; once at 10 or less the count becomes 1, e.g. 35,
			// 25, 15, 5, then 1. A release while still above 10 leaves the count where it stopped.
			while (_itemcount > 10 && itemcountDown.isHighlighted)
			{
				_itemcount = _itemcount - 10;
				DarkCrystalCount = _itemcount * DarkCrystal_Purchase_Unit;
				itemCountLabel.text = DarkCrystalCount.ToString();
				CrystalPrice = _itemcount * DarkCrystalUnitPrice;
			    crystalPriceLabel.text = CrystalPrice.ToString();
				
				yield return new WaitForSeconds(0.1f);
			}
			if (_itemcount <= 10)
			{
				_itemcount = 1;
				DarkCrystalCount = _itemcount * DarkCrystal_Purchase_Unit;
				itemCountLabel.text = DarkCrystalCount.ToString();
				CrystalPrice = _itemcount * DarkCrystalUnitPrice;
			    crystalPriceLabel.text = CrystalPrice.ToString();
			}
			StopCoroutine(PressItemCountDown());
			yield return 0;
		}

		private void TouchItemCountUp(UIButton button)
		{
			// A tap raises the count by one only while below the purchasable max, then arms the
			// hold the same way as the down button.
			if(_itemcount < Purchase_Avail_Max_Itemcount)
			{
				_countupclick = true;

				_itemcount = _itemcount + 1;
				DarkCrystalCount = _itemcount * DarkCrystal_Purchase_Unit;
				itemCountLabel.text = DarkCrystalCount.ToString();

				CrystalPrice = _itemcount * DarkCrystalUnitPrice;
			    crystalPriceLabel.text = CrystalPrice.ToString();

				this.Invoke("PressUp", 0.8f);
				if (_countdownCoroutine != null) StopCoroutine(_countdownCoroutine);
			}
		}

		private void TouchItemCountUpStop(UIButton button)
		{
			_countupclick = false;
			if (_countupCoroutine != null) StopCoroutine(_countupCoroutine);
			CancelInvoke("PressUp");
		}

		private void PressUp()
		{
			_countuplong = true;
			if (_countupclick == true && _countuplong == true)
			{
				_countuplong = false;
				_countupCoroutine = StartCoroutine(PressItemCountUp());
			}
		}

		/// <summary>
		/// 팝업 닫기
		/// </summary>
		/// <param name="button">Button.</param>
		private void TouchCloseButton(UIButton button)
		{
			Hide();
		}
	
		public void TouchAllButton(UIButton button)
		{
			// Jumps to the largest purchasable bundle count and also refreshes the shown crystal
			// balance.
			_itemcount = Purchase_Avail_Max_Itemcount;
			DarkCrystalCount = _itemcount * DarkCrystal_Purchase_Unit;
			itemCountLabel.text = DarkCrystalCount.ToString();
			
			crystalLabel.text = LSHandler.Inst.user.iCrystal.ToString();

			CrystalPrice = _itemcount * DarkCrystalUnitPrice;
			crystalPriceLabel.text = CrystalPrice.ToString();
		}

		/// <summary>
		/// 결제 버튼 터치
		/// </summary>
		/// <param name="button">Button.</param>
		private void TouchPruchaseButton(UIButton button)
		{
			// With zero bundles the popup closes without a request.
			if(_itemcount == 0)
			{
				Hide();
				return;
			}

			SSAlertView.ShowConfirmCancelAlertView(LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.DARKCRYSTAL_PURCHASE_MSG),SUtil.Text(CrystalPrice)), 
			new Action<UIAlertView>( (UIAlertView alertview) =>
			{
				SceneManager.Inst.ShowLoadingView();
				
				// A null callback object means success and anything else is shown as an error
				// string; the success message uses the DarkCrystalCount in effect when the reply
				// arrives.
				LSHandler.Inst.doAlterSidianPurchase(_itemcount, new Action<object>((object callback)=> 
				{
					SceneManager.Inst.HideLoadingView();

					if (callback == null) 
					{
                        Hide();
                        SSAlertView.ShowConfirmAlertView(LSUIHandler.Inst.StringBuilderAppendFormat(UIText.DARKCRYSTAL_PURCHASE_SUCCESS, SUtil.Text(DarkCrystalCount)), null);
					}
	                else
	                {
						SSAlertView.ShowConfirmAlertView((string)callback, null);
					}
				}));				
			}),
			null);
		}
}
