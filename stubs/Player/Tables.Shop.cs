// The start's scene table for the shop screens (see Player.Table).
public static partial class Player
{
	static Table ShopTable()
	{
		var t = new Table();
		t.objects["ShopMain"] = new[] { "MenuButtonLeftTime" };
		t.objects["CrystalCharge"] = new[] { "ShopIncentive" };
		t.prefabs["ServantShopLogic.servantShopCellPrefab"] = new[] { "UITableViewServantShopCell" };
		// The summon's animated cards: their clips refresh the altar, show the stars, the voice's
		// caption and the brag button (and end a tutorial's wait).
		t.prefabs["ServantCardShopPlayer._cardShopAnimation"] = new[] { "SSAnimationEventer" };
		foreach (string clip in new[] { "Gacha01", "Gacha02", "Gacha03" })
			t.prefabs["AnimationClip/" + clip] = new[] { "FireEvent", "Shop_CardShop_WhiteOut", "FireEvent", "CardGet_Show_StarClass", "FireEvent", "CardGet_Show_Caption", "FireEvent", "SNS_Show_Brag_Button" };
		// The mileage's ticket clip shows the tickets gained.
		t.prefabs["ServantShopTicketPlayer._servantShopTicketAnimation"] = new[] { "SSAnimationEventer" };
		t.prefabs["AnimationClip/Ticket01"] = new[] { "FireEvent", "Shop_Ticket_Update" };
		t.prefabs["ItemShopLogic.itemShopCellPrefab"] = new[] { "UITableViewItemShopCell" };
		t.prefabs["CrystalChargeLogic.crystalChargeCellPrefab"] = new[] { "UITableViewCrystalChargeCell" };
		t.prefabs["GoldChargeLogic.goldChargeCellPrefab"] = new[] { "UITableViewGoldChargeCell" };
		t.prefabs["MonthlyPayLogic.MonthlyPayCellPrefab"] = new[] { "UITableViewMonthlyPayCell" };
		// The pass's buy button shows its price on its title label.
		t.prefabs["UITableViewMonthlyPayCell.CanBuyButton"] = new[] { "!isUsingLabel" };
		t.prefabs["PackageShopLogic.LevelUpPakageVIewCellPrefab"] = new[] { "UITableViewLevelPackageCell" };
		t.prefabs["PackageShopLogic.PackageCellPrefab"] = new[] { "UITableViewPackageShopCell" };
		t.prefabs["DisplayRewardListPopup.itemTableViewCellPrefab"] = new[] { "UITableViewItemPopupCell" };
		t.prefabs["IncentiveRewardListPopup.itemTableViewCellPrefab"] = new[] { "UITableViewItemPopupCell" };
		t.prefabs["ServantShopItemInfoPopup.itemTableViewCellPrefab"] = new[] { "UITableViewItemPopupCell" };
		t.prefabs["ItemPopupView.itemTableViewCellPrefab"] = new[] { "UITableViewItemPopupCell" };
		return t;
	}
}
