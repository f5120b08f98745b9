/*
 * Runs the shop hub scene: it sets up the views and the package alert icon, routes shop buttons to
 * their scenes and handles the monthly pass. SceneInit prepares the screen and starts the shop
 * sub-tutorial when a TutorialManager instance is present. TouchShopButton maps a button's marker
 * to a scene. SetMonthlyPayLeftTime and ShowMonthlyPayPopup both compare the pass's end day with
 * the server day.
 */
using System;
using System.Linq;
using UnityEngine;

public class ShopMainLogic : LSSceneLogic
{
	[SerializeField]
	private UIViewContainer _container;

	[SerializeField]
	private GameObject _PackageRewardAlertIcon;

	protected override void SceneInit()
	{
		base.SceneInit();
		SceneManager.Inst.SetDefaultBackbuttonDelegate();
		this._PackageRewardAlertIcon.SetActive(LSHandler.Inst.CanRecivePakageReword());
		this._container.SetViews(new int[]
		{
			0,
			1,
			2,
			3,
			4,
			5
		});
		if (TutorialManager.Inst)
		{
			TopBar.Inst.ShowAnimation(true, 0.3f);
			BottomBar.Inst.ShowAnimation(true, 0.3f);
			TutorialManager.Inst.CheckAndStartSubTutorial(TutorialManager.Sub_Type.Shop);
		}
	}

	private void TouchBackButton(UIButton button)
	{
		SceneManager.Inst.BackSceneAsync(1, true);
	}

	private void TouchShopButton(UIButton button)
	{
		// Markers 1 to 6 select a scene; the item shop and crystal charge are blocked while a
		// tutorial runs, and other markers do nothing.
		switch (button.marker)
		{
		case 1:
			SceneManager.Inst.LoadSceneAsync("ServantShop");
			break;
		case 2:
			if (TutorialManager.isProgress)
			{
				return;
			}
			SceneManager.Inst.LoadSceneAsync("ItemShop");
			break;
		case 3:
			if (TutorialManager.isProgress)
			{
				return;
			}
			SceneManager.Inst.LoadSceneAsync("CrystalCharge");
			break;
		case 4:
			SceneManager.Inst.LoadSceneAsync("GoldCharge");
			break;
		case 5:
			SceneManager.Inst.LoadSceneAsync("PackageShop");
			break;
		case 6:
			SceneManager.Inst.LoadSceneAsync("MonthlyPay");
			break;
		}
	}

	private void SetMonthlyPayLeftTime(MenuButtonLeftTime menuButtonLeftTime)
	{
		// Days left is the end day minus the server day: an end of 130 with today at 100 shows 30,
		// while an end on or before today hides the label.
		if (LSHandler.Inst.user.iMonthlyPayEnd <= LSHandler.Inst.serverOffsetTimeDay)
		{
			menuButtonLeftTime.HideLeftTimeLabel();
		}
		else
		{
			int leftDays = (int)(LSHandler.Inst.user.iMonthlyPayEnd - LSHandler.Inst.serverOffsetTimeDay);
			menuButtonLeftTime.SetLeftTime(LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.SHOP_MONTHLYPAY_LEFTTIME_FORMAT), new object[]
			{
				leftDays
			}));
		}
	}

	private void ShowMonthlyPayPopup()
	{
		// With more days remaining than EnableExtendMonthlyPayDay, only a notice is shown. For
		// example, with a limit of 7, ten days left shows the notice and five days left opens the
		// purchase popup.
		if (LSHandler.Inst.user.iMonthlyPayEnd > LSHandler.Inst.serverOffsetTimeDay && LSHandler.Inst.user.iMonthlyPayEnd - LSHandler.Inst.serverOffsetTimeDay > GameSetting.Inst.EnableExtendMonthlyPayDay)
		{
			string text = LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.SHOP_MONTHLYPAY_ALREADY_MESSAGE), new object[]
			{
				GameSetting.Inst.EnableExtendMonthlyPayDay
			});
			SSAlertView.ShowConfirmAlertView(text, null);
			return;
		}
		// The purchase popup is found through the first crystal-charge row of type 3, then a home
		// popup whose left button is "IAP" with that row's ID as its value; if either is missing,
		// nothing is shown.
		_Datatable.CrystalCharge crystalCharge = (from oneCrystalCharge in Datatable.Inst.dtCrystalCharge.Values
		where oneCrystalCharge.Type == 3
		select oneCrystalCharge).FirstOrDefault<_Datatable.CrystalCharge>();
		if (crystalCharge == null)
		{
			return;
		}
		string key = crystalCharge.ID.ToString();
		_Datatable.HomePopup homePopup = (from oneHomePopup in Datatable.Inst.dtHomePopup.Values
		where oneHomePopup.LeftButton_Type == "IAP" && oneHomePopup.LeftButton_Value == key
		select oneHomePopup).FirstOrDefault<_Datatable.HomePopup>();
		if (homePopup == null)
		{
			return;
		}
		BottomBar.Inst.ShowHomePopup(homePopup.ID, delegate
		{
		});
	}
}
