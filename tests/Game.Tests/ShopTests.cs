// Shop and charge jobs, from Home through the screens' own handlers. Store purchases go through the
// billing stand-in, which answers unpaid; a test that buys sets it paid (a switch only the tests
// reach) for that purchase alone. The operator's schedules (bonus windows, event packages) are set
// on the server stand-in, and Tester gets them by coming back to the game (joining again).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

/// <summary>
/// xUnit tests in the shared "Game" collection that play the shop as a user would. They press
/// screen handlers by name, read private fields through User.Field and wait on frames through
/// GameFixture. Helpers open each screen from Home, answer alerts by their title text, make table
/// rows and wrap paid store purchases, and most tests end back at Home. Account state such as
/// crystals, flags, owned packages and the pass carries from test to test, so several tests check
/// their own preconditions first. Dispose leaves every test at Home with no alerts and no new
/// engine exceptions.
/// </summary>
[Collection("Game")]
[TestCaseOrderer("ShopTests+InOrder", "Game.Tests")]
public class ShopTests : IDisposable
{
	// The tests of this class run in the order they are written: a purchase that lasts (the
	// level-up package, the monthly pass) is made after the tests that show the shop without it.
	public class InOrder : ITestCaseOrderer
	{
		public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase
		{
			// Orders the cases by the metadata token of their method, which the C# compiler hands
			// out in declaration order. GetMethod looks each method up by name alone, so this
			// relies on no test name being overloaded.
			return testCases.OrderBy(t => typeof(ShopTests).GetMethod(t.TestMethod.Method.Name).MetadataToken);
		}
	}

	readonly GameFixture _game;
	/// <summary>
	/// Read when the instance is built; xUnit builds a new instance for each test, so Dispose
	/// counts only the exceptions raised since this test began.
	/// </summary>
	readonly int _exceptions = Engine.ExceptionCount;

	public ShopTests(GameFixture game)
	{
		_game = game;
	}

	public void Dispose()
	{
		// Runs after every test, whether it passed or not. It clears the paid switch, destroys
		// leftover alerts so the next test's Alert cannot match a stale one, and returns to Home,
		// because OpenShopMain presses the Home screen's own button.
		NativeInAppBilling.paid = false;
		foreach (UIAlertView alert in UnityEngine.Object.FindObjectsOfType<UIAlertView>())
			UnityEngine.Object.Destroy(alert.gameObject);
		if (Player.CurrentSceneName() != "Home")
			BackHome();
		GameFixture.NoExceptionSince(_exceptions);
	}

	static LSHandler.User Me { get { return LSHandler.Inst.user; } }

	static string Text(UIText id) { return DatatableManager.GetUIText(id); }

	// The shop menu: Home's menu button "Shop" (HomeMenu.Shop).
	static ShopMainLogic OpenShopMain()
	{
		// Goes through the HomeSceneLogic screen, so Home must be the current scene.
		User.Press(GameFixture.Screen<HomeSceneLogic>(), "TouchHomeMenuButton", User.Button(7));
		GameFixture.WaitFor("ShopMain");
		return GameFixture.Screen<ShopMainLogic>();
	}

	// A shop from the shop menu (1 ServantShop, 2 ItemShop, 3 CrystalCharge, 4 GoldCharge,
	// 5 PackageShop, 6 MonthlyPay).
	static T OpenShop<T>(int marker, string scene) where T : SceneLogic
	{
		// Each call first opens the shop menu again from Home, so Home must be the current scene
		// here too.
		User.Press(OpenShopMain(), "TouchShopButton", User.Button(marker));
		GameFixture.WaitFor(scene);
		return GameFixture.Screen<T>();
	}

	static void BackHome()
	{
		SceneManager.Inst.LoadSceneAsync_Single("Home");
		GameFixture.WaitFor("Home");
	}

	// The alert showing that text, once its show animation has ended.
	static UIAlertView Alert(string text)
	{
		UIAlertView alert = null;
		// The lambda assigns the match as it tests it, so the alert found on the last poll is the
		// one returned. An alert that is still playing its show animation is passed over.
		GameFixture.Until(() => (alert = UnityEngine.Object.FindObjectsOfType<UIAlertView>().FirstOrDefault(a => a.titleLabel.text == text && !User.Field<bool>(a, "_isAnimation"))) != null);
		return alert;
	}

	// Presses an alert's button (0 confirm, 1 cancel) and waits until the alert has gone.
	static void Answer(UIAlertView alert, int button = 0)
	{
		User.Press(alert, "TouchAlertButton", alert.buttonList[button]);
		// Unity's == on a destroyed object is true, so this waits until the alert's object is
		// destroyed, not until the reference is cleared.
		GameFixture.Until(() => alert == null);
	}

	static void Answer(UIText text, int button = 0)
	{
		Answer(Alert(Text(text)), button);
	}

	// The cell of a table's row, as the table makes it when the row comes into view (the
	// placeholder table has no size to show rows by).
	static T Row<T>(UITableView table, int index) where T : Component
	{
		// Waits up to 300 steps for the table to list positions for more than index rows, then has
		// the table build that row's cell directly, since the placeholder table has no size to
		// bring rows into view.
		Assert.True(Engine.RunUntil(() => User.Field<List<float>>(table, "_cellPositionsOfIndex") is List<float> rows && rows.Count > index, 300), "no row " + index);
		return ((GameObject)User.Press(table, "MakeCellObject", index, UITableView.UITableAnimationDirection.None)).GetComponent<T>();
	}

	// The row of a crystal pack in CrystalCharge's list.
	static UITableViewCrystalChargeCell Pack(CrystalChargeLogic charge, int id)
	{
		// The table index is the pack id's place in the screen's own crystalChargeList.
		return Row<UITableViewCrystalChargeCell>(User.Field<UITableView>(charge, "crystalChargeTableView"), User.Field<List<int>>(charge, "crystalChargeList").IndexOf(id));
	}

	// The store takes the payment of what the confirm button buys; paid ends when done holds.
	static void PayFor(UIText confirm, Func<bool> done)
	{
		// The switch stays set only while the confirm is answered and done is awaited. The finally
		// block clears it even when Until throws, so no other purchase is paid by accident.
		NativeInAppBilling.paid = true;
		try
		{
			Answer(confirm);
			GameFixture.Until(done);
		}
		finally
		{
			NativeInAppBilling.paid = false;
		}
	}

	// The store's success alert for a paid product, shown when its in-app product feed arrives.
	static void PurchaseSucceeded()
	{
		Answer(UIText.FHL_INAPPPURCHASE_SUCCESS);
		// After the success alert is answered, the billing manager's purchase state must read
		// false.
		Assert.False(ALInAppBillingManager.GetPurchaseState());
	}

	// Buys the 100-crystal pack at CrystalCharge (paid) and comes back to Home.
	static void BuyCrystals()
	{
		CrystalChargeLogic charge = OpenShop<CrystalChargeLogic>(3, "CrystalCharge");
		// Read before the purchase, so done waits for the balance to rise by exactly 100, for
		// example from 40 to 140.
		int crystals = Me.iCrystal;
		UITableViewCrystalChargeCell pack = Pack(charge, 101);
		User.Press(pack, "TouchChargeButton", User.Button(0));
		PayFor(UIText.SHOP_ALERT_CRYSTALCHARGE, () => Me.iCrystal == crystals + 100);
		PurchaseSucceeded();
		BackHome();
	}

	// Tester comes back to the game: its client joins its session again, as after a login, and so
	// gets the operator's schedules of now.
	static void Rejoin()
	{
		// The sentinel string marks "no callback yet". A callback that passes null ends the wait
		// and passes the assertion, and any other reply fails the assertion below.
		object result = "no reply";
		LSHandler.Inst.doJoin((r) => { result = r; });
		GameFixture.Until(() => result as string != "no reply");
		Assert.Null(result);
		// Set after the join succeeds, before the test goes on.
		Global.Inst.loadState = Global.LoadState.OK;
	}

	static long Now { get { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); } }

	// The bar's home popup (product and package offers), which shows its view (_thisView) itself.
	static HomePopup ShowingHomePopup()
	{
		return BottomBar.Inst.homePopup;
	}

	[Fact]
	public void ShopMenuOpensEachShop()
	{
		// The shop names are in marker order, so marker n opens shops[n - 1]; for example marker 3
		// opens "CrystalCharge".
		string[] shops = { "ServantShop", "ItemShop", "CrystalCharge", "GoldCharge", "PackageShop", "MonthlyPay" };
		ShopMainLogic main = OpenShopMain();
		for (int marker = 1; marker <= shops.Length; marker++)
		{
			User.Press(main, "TouchShopButton", User.Button(marker));
			GameFixture.WaitFor(shops[marker - 1]);
			SceneManager.Inst.BackSceneAsync();
			GameFixture.WaitFor("ShopMain");
			// The menu screen is looked up again after each return and the earlier reference is
			// not reused.
			main = GameFixture.Screen<ShopMainLogic>();
		}
		User.Press(main, "TouchBackButton", User.Button(0));
		GameFixture.WaitFor("Home");
	}

	[Fact]
	public void ShopMenuRemindsOfTheMonthlyPass()
	{
		ShopMainLogic main = OpenShopMain();
		MenuButtonLeftTime passButton = main.GetComponentInChildren<MenuButtonLeftTime>();
		User.Press(main, "SetMonthlyPayLeftTime", passButton);
		// No pass is owned yet, so its remaining-time label stays hidden. This test comes before
		// MonthlyPaySellsThePassAndTheShopMenuCountsItsDays, which buys the pass.
		Assert.False(User.Field<UILabel>(passButton, "_leftTimeLabel").gameObject.activeSelf);

		HomePopup popup = ShowingHomePopup();
		User.Press(main, "ShowMonthlyPayPopup");
		UIView view = User.Field<UIView>(popup, "_thisView");
		GameFixture.UntilShown(view);
		Assert.Equal("IAP", User.Field<_Datatable.HomePopup>(popup, "_data").LeftButton_Type);
		Assert.Equal("103", User.Field<_Datatable.HomePopup>(popup, "_data").LeftButton_Value);
		Assert.Equal(Text(UIText.HOME_POPUP_IAP_BUY_BUTTON, ShopUtil.GetPriceString(103)), User.Field<UIButton>(popup, "_leftTextButton").GetTitle(UIControl.UIControlState.Normal));
		long passEnd = Me.iMonthlyPayEnd;
		User.Press(popup, "TouchLeftButton", User.Field<UIButton>(popup, "_leftTextButton"));
		// Confirms the purchase while billing is unpaid.
		Answer(UIText.HOME_POPUP_IAP_BUY_POPUP);
		// The condition is never true, so this simply lets 30 steps pass before checking that
		// nothing changed.
		Engine.RunUntil(() => false, 30);
		Assert.Equal(passEnd, Me.iMonthlyPayEnd);
		// Refused, the purchase leaves the popup open, and its right button closes it.
		Assert.True(view.gameObject.activeSelf);
		User.Press(popup, "TouchRightButton", User.Field<UIButton>(popup, "_rightButton"));
		GameFixture.Until(() => !view.gameObject.activeSelf);
		BackHome();
	}

	/// <summary>
	/// Formats the UI text with its placeholders; for example SHOP_ALERT_BUYSERVANT_CRYSTAL with 50
	/// fills in the crystal cost.
	/// </summary>
	static string Text(UIText id, params object[] args) { return string.Format(Text(id), args); }

	static void CloseItemPopup()
	{
		// Closes the reward popup that follows some grants: it waits until the view is shown,
		// confirms, then waits until it is hidden.
		ItemPopupView items = BottomBar.Inst._ItemPopUpView;
		UIView view = User.Field<UIView>(items, "mainView");
		GameFixture.UntilShown(view);
		User.Press(items, "TouchConfirmButton", User.Button(0));
		GameFixture.Until(() => !view.gameObject.activeSelf);
	}

	// The level-up package (PackageShop's first tab), bought once per account.
	static void OwnLevelUpPackage()
	{
		// The flag marks the package as owned, so this returns early once it is held. That lets
		// several tests call it in any order.
		if (LSHandler.Inst.flags.ContainsKey("levelupPack_1"))
			return;
		PackageShopLogic packages = OpenShop<PackageShopLogic>(5, "PackageShop");
		User.Press(packages, "TouchSwitchButton", User.Button((int)PackageType.LevelUp));
		Assert.True(User.Field<GameObject>(packages, "LevelUpPakageBuyView").activeSelf);
		User.Press(packages, "TouchBuyLevelUpPackage");
		PayFor(UIText.HOME_POPUP_IAP_BUY_POPUP, () => LSHandler.Inst.flags.ContainsKey("levelupPack_1"));
		PurchaseSucceeded();
		// Once owned, the buy view of the level-up tab is hidden.
		Assert.False(User.Field<GameObject>(packages, "LevelUpPakageBuyView").activeSelf);
		BackHome();
	}

	// A package of the limited or special tab: its detail popup, then its purchase (paid).
	static void BuyPackage(int packageId, Func<bool> done)
	{
		PackageShopLogic packages = OpenShop<PackageShopLogic>(5, "PackageShop");
		// The tab comes from the package's Type in the datatable, so the same helper serves both
		// the limited and the special tab.
		PackageType tab = (PackageType)Datatable.Inst.dtPackageShop[packageId].Type;
		User.Press(packages, "TouchSwitchButton", User.Button((int)tab));
		UITableViewPackageShopCell cell = PackageRow(packages, packageId);
		DisplayRewardListPopup detail = User.Field<DisplayRewardListPopup>(packages, "displayRewardListPopup");
		User.Press(cell, "TouchDetailButton");
		GameFixture.UntilShown(User.Field<UIView>(detail, "mainView"));
		// The detail popup must list one entry for each row of the package's detail list.
		Assert.Equal(DatatableManager.GetPackageDetailList(packageId).Count, User.Field<List<int>>(detail, "_idList").Count);
		UIButton purchase = User.Field<UIButton>(detail, "purchaseButton");
		// The purchase button carries the package's IAP id as its marker, and that marker is what
		// the screen's purchase handler is pressed with.
		Assert.Equal(Datatable.Inst.dtPackageShop[packageId].IAPID, purchase.marker);
		User.Press(packages, "TouchPurchaseButton", purchase);
		PayFor(UIText.HOME_POPUP_IAP_BUY_POPUP, done);
		PurchaseSucceeded();
		GameFixture.Until(() => !User.Field<UIView>(detail, "mainView").gameObject.activeSelf);
		BackHome();
	}

	// The row of a package in the package shop's limited or special tab.
	static UITableViewPackageShopCell PackageRow(PackageShopLogic packages, int packageId)
	{
		// A package whose Type is Limited is looked up in limitedPackList; every other Type is
		// looked up in specialPackList.
		List<int> list = User.Field<List<int>>(packages, Datatable.Inst.dtPackageShop[packageId].Type == (int)PackageType.Limited ? "limitedPackList" : "specialPackList");
		return Row<UITableViewPackageShopCell>(User.Field<UITableView>(packages, "TableView"), list.IndexOf(packageId));
	}

	static ServantShopLogic OpenServantShop() { return OpenShop<ServantShopLogic>(1, "ServantShop"); }

	// Taps the row of that ServantShop id in the shop's list.
	static void SelectShop(ServantShopLogic shop, int id)
	{
		UITableView table = User.Field<UITableView>(shop, "servantShopTableView");
		int index = User.Field<List<int>>(shop, "servantShopList").IndexOf(id);
		Assert.True(index >= 0, "no row for shop " + id);
		// Calls the table's select callback directly, as a tap would, with no cell object.
		table.selectCellDelegate(table, index, null);
	}

	// The summon's card animation (a placeholder: it plays, then each tap goes on) to its end.
	static void WatchTheCards(ServantShopLogic shop)
	{
		ServantCardShopPlayer player = null;
		// Waits until the screen has a card player and its object is active.
		GameFixture.Until(() => (player = User.Field<ServantCardShopPlayer>(shop, "_servantCardShopPlayer")) != null && player.gameObject.activeSelf);
		GameFixture.Until(() =>
		{
			// Taps only while no animation is playing, so each tap moves the sequence on rather
			// than cutting it short. Up to 900 steps are allowed for the player to hide itself.
			if (!player.isPlaying) User.Press(player, "TapBlockUpView", (UITapGestureRecognizer)null);
			return !player.gameObject.activeSelf;
		}, 900);
	}

	// The servant the last summon gave.
	static LSHandler.Servant Summoned(string category = "shopServant")
	{
		// Single requires exactly one reward of that category and type; the first value of that
		// reward is parsed as the key of the new servant.
		LSHandler.Reward reward = LSUIHandler.Inst.rewards.Single(r => LSHandler.isCorrectReward(r, category, "Servant"));
		return LSHandler.Inst.servants[long.Parse(reward.values[0])];
	}

	[Fact]
	public void ShopMenuBadgesAClaimableLevelUpPack()
	{
		ShopMainLogic main = OpenShopMain();
		GameObject badge = User.Field<GameObject>(main, "_PackageRewardAlertIcon");
		// The badge must be off before the level-up package is owned. Tests run in order, so this
		// test comes before PackageShopGivesALevelUpPackReward, which claims the reward and turns
		// the badge off again.
		Assert.False(badge.activeSelf);
		BackHome();

		OwnLevelUpPackage();
		main = OpenShopMain();
		Assert.True(User.Field<GameObject>(main, "_PackageRewardAlertIcon").activeSelf);
		BackHome();
	}

	[Fact]
	public void ServantShopSummonsWithCrystals()
	{
		// Crystals are bought first so that the 50-crystal summon can always be paid.
		BuyCrystals();
		int crystals = Me.iCrystal;
		int servants = LSHandler.Inst.servants.Count;
		ServantShopLogic shop = OpenServantShop();
		SelectShop(shop, 1);
		// The confirm alert names the cost of 50, and the balance must drop by exactly that
		// amount.
		Answer(Alert(Text(UIText.SHOP_ALERT_BUYSERVANT_CRYSTAL, 50)));
		WatchTheCards(shop);
		Assert.Equal(crystals - 50, Me.iCrystal);
		Assert.Equal(servants + 1, LSHandler.Inst.servants.Count);
		Assert.Equal(10001000, Summoned().idServant);
		BackHome();
	}

	[Fact]
	public void ServantShopSummonsWithATicket()
	{
		int tickets = Me.iTicket;
		// Package 3 grants one ticket and summon row 2 spends one, so the count ends where it
		// began.
		BuyPackage(3, () => Me.iTicket == tickets + 1);
		ServantShopLogic shop = OpenServantShop();
		SelectShop(shop, 2);
		Answer(Alert(Text(UIText.SHOP_ALERT_BUYSERVANT_TICKET, 1)));
		WatchTheCards(shop);
		Assert.Equal(tickets, Me.iTicket);
		Assert.Equal(10002000, Summoned().idServant);
		// The mileage view's ticket label has to show the count after spending.
		Assert.Equal(tickets.ToString(), User.Field<UILabel>(User.Field<GatchaMileageView>(shop, "gatchaMileageView"), "ticketLabel").text);
		BackHome();
	}

	[Fact]
	public void ServantShopSummonsFreeOnceADay()
	{
		_Datatable.ServantShop free = Datatable.Inst.dtServantShop[3];
		// The free summon must be available before the tap and used up after it. No confirm alert
		// comes before it, and gold does not change.
		Assert.True(GameExtend.IsEnableBuyFree(free));
		long gold = Me.iGold;
		ServantShopLogic shop = OpenServantShop();
		SelectShop(shop, 3);
		WatchTheCards(shop);
		Assert.Equal(10003000, Summoned().idServant);
		Assert.Equal(gold, Me.iGold);
		Assert.False(GameExtend.IsEnableBuyFree(free));
		BackHome();
	}

	[Fact]
	public void ServantShopShowsWhatASummonCanGive()
	{
		ServantShopLogic shop = OpenServantShop();
		// Builds the information row for shop 1 directly, without SelectShop, so the row's own
		// information button can be pressed.
		UITableViewServantShopCell cell = Row<UITableViewServantShopCell>(User.Field<UITableView>(shop, "servantShopTableView"), User.Field<List<int>>(shop, "servantShopList").IndexOf(1));
		ServantShopItemInfoPopup info = User.Field<ServantShopItemInfoPopup>(shop, "m_ServantShipItemInfoPopup");
		User.Press(cell, "OnClickInformation", User.Button(0));
		GameFixture.UntilShown(User.Field<UIView>(info, "mainView"));
		Assert.Equal(new[] { DatatableManager.GetServantNameByID(10001000), DatatableManager.GetServantNameByID(10002000) },
			new[] { 0, 1 }.Select(i => User.Field<UILabel>(Row<UITableViewItemPopupCell>(User.Field<UITableView>(info, "itemTableView"), i), "itemNameLabel").text));
		User.Press(info, "TouchConfirmButton", User.Button(0));
		GameFixture.Until(() => !User.Field<UIView>(info, "mainView").gameObject.activeSelf);
		BackHome();
	}

	[Fact]
	public void ServantShopSendsToCrystalChargeWhenCrystalsAreTooFew()
	{
		int crystals = Me.iCrystal;
		int servants = LSHandler.Inst.servants.Count;
		// Precondition: other tests add crystals, so the balance must still be under 3000 for row
		// 5 to be refused.
		Assert.True(crystals < 3000);
		ServantShopLogic shop = OpenServantShop();
		SelectShop(shop, 5);
		// Confirming the not-enough alert sends the user to CrystalCharge, with nothing spent and
		// no servant added.
		Answer(UIText.SHOP_ALERT_NOTENOUGHCRYSTAL);
		GameFixture.WaitFor("CrystalCharge");
		Assert.Equal(crystals, Me.iCrystal);
		Assert.Equal(servants, LSHandler.Inst.servants.Count);
		BackHome();
	}

	// A servant of that id granted to Tester, pushed as the server pushes a servant record.
	long GrantServant(int idServant)
	{
		var record = new Dictionary<string, object> { { "uidUser", Me.uidUser }, { "idServant", idServant }, { "iFusion", 1 }, { "iLV", 1 }, { "iEXP", 0 }, { "iSkillLV", 1 } };
		long key = _game.Server.GrantServant(Me.uidUser, record);
		LSHandler.Inst.evtServant(key, record);
		return key;
	}

	// The transform row (4) of ServantShop: its list of the servants of its material rarity.
	static ReplaceServantsLogic OpenTransform()
	{
		// Crystals are bought only when the balance is below the transform row's price.
		if (Me.iCrystal < Datatable.Inst.dtServantShop[4].Price_Value)
			BuyCrystals();
		SelectShop(OpenServantShop(), 4);
		GameFixture.WaitFor("ReplaceServants");
		return GameFixture.Screen<ReplaceServantsLogic>();
	}

	[Fact]
	public void ServantShopTransformsThePickedServant()
	{
		long material = GrantServant(10001000);
		ReplaceServantsLogic replace = OpenTransform();
		int crystals = Me.iCrystal;
		List<ServantsInfo> offered = User.Field<List<ServantsInfo>>(replace, "dataList");
		UITableView table = User.Field<UITableView>(replace, "servantsTableView");
		int index = offered.FindIndex(s => s.cardID == material);
		// Picks the granted servant's row in the offered list. Picking it brings back ServantShop
		// with the crystal confirm.
		table.selectCellDelegate(table, index, Row<UITableViewCell>(table, index));
		GameFixture.WaitFor("ServantShop");
		ServantShopLogic shop = GameFixture.Screen<ServantShopLogic>();
		Answer(Alert(Text(UIText.SHOP_ALERT_BUYSERVANT_CRYSTAL, 50)));
		WatchTheCards(shop);
		Assert.False(LSHandler.Inst.servants.ContainsKey(material));
		// The transform reward has category "servantChange", not the default "shopServant". The
		// material servant is gone afterwards.
		Assert.Equal(10003000, Summoned("servantChange").idServant);
		Assert.Equal(crystals - 50, Me.iCrystal);
		BackHome();
	}

	[Fact]
	public void ServantShopTransformOffersOnlyServantsOfItsMaterialRarity()
	{
		long rare = GrantServant(10004000);
		ReplaceServantsLogic replace = OpenTransform();
		int crystals = Me.iCrystal;
		List<ServantsInfo> offered = User.Field<List<ServantsInfo>>(replace, "dataList");
		// A servant outside the material rarity is not offered, and every offered servant has that
		// rarity.
		Assert.DoesNotContain(offered, s => s.cardID == rare);
		Assert.All(offered, s => Assert.Equal(Datatable.Inst.dtServantShop[4].MaterialRarity, DatatableManager.GetServantRarityByID(s.ServantID)));
		SceneManager.Inst.BackSceneAsync();
		GameFixture.WaitFor("ServantShop");
		// Leaving the list must raise no alert, spend no crystals and keep the servant.
		Engine.RunUntil(() => false, 30);
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<UIAlertView>());
		Assert.True(LSHandler.Inst.servants.ContainsKey(rare));
		Assert.Equal(crystals, Me.iCrystal);
		BackHome();
	}

	[Fact]
	public void ItemShopBuysABoostAndPlayLessonShowsItWhileItLasts()
	{
		BuyCrystals();
		int crystals = Me.iCrystal;
		ItemShopLogic shop = OpenShop<ItemShopLogic>(2, "ItemShop");
		UITableView table = User.Field<UITableView>(shop, "itemShopTableView");
		// Builds every row until it finds the item-shop entry whose Item_ID is 9001.
		UITableViewItemShopCell cell = Enumerable.Range(0, table.countOfCellDelegate(table)).Select(i => Row<UITableViewItemShopCell>(table, i)).First(c => User.Field<_Datatable.ItemShop>(c, "m_Data").Item_ID == 9001);
		User.Press(cell, "TouchShopButton", User.Button(0));
		string name = Text(UIText.SHOP_ITEMSHOP_ITEM_NAME_FORMAT, Datatable.Inst.dtItem[9001].Name, 1);
		// Three alerts follow in turn: the buy confirm, then the success for a timed item, then
		// the effect notice.
		Answer(Alert(Text(UIText.SHOP_ALERT_BUYITEM, name)));
		Answer(Alert(Text(UIText.SHOP_ALERT_ITEMBUYSUCCESS_PERIOD, name)));
		Answer(UIText.SHOP_ALERT_ITEMEFFECT_INVOKE);
		Assert.Equal(crystals - 10, Me.iCrystal);
		Assert.True(LSHandler.Inst.effects[(int)ItemEffect.LessonSpeed].isEnable);
		BackHome();

		// The lesson shows the boost in use by its name, with the day it lasts counting down.
		PeriodItemTitleState boost = User.Field<PeriodItemTitleState>(BattleTests.OpenCurrentLesson(), "periodItemTitleState");
		Assert.True(boost.gameObject.activeSelf);
		Assert.Equal(Datatable.Inst.dtItem[9001].Name, User.Field<UILabel>(boost, "_titleLabel").text);
		// A boost lasting one day that was bought just now shows between 23:50:00 and 23:59:59
		// left, so this fails once ten minutes or more pass after the purchase.
		Assert.Matches(@"^23:5\d:\d\d$", User.Field<UILabel>(boost, "_remainTimeLabel").text);
		BackHome();
	}

	[Fact]
	public void AStorePurchaseIsRefusedUnpaid()
	{
		int crystals = Me.iCrystal;
		int feeds = LSHandler.Inst.feeds.Count;
		CrystalChargeLogic charge = OpenShop<CrystalChargeLogic>(3, "CrystalCharge");
		UITableViewCrystalChargeCell pack = Pack(charge, 101);
		User.Press(pack, "TouchChargeButton", User.Button(0));
		Answer(UIText.SHOP_ALERT_CRYSTALCHARGE);
		// Waits 60 steps. With billing unpaid no success alert appears, the purchase state is
		// false, and neither crystals nor feeds change.
		Engine.RunUntil(() => false, 60);
		Assert.False(ALInAppBillingManager.GetPurchaseState());
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<UIAlertView>());
		Assert.Equal(crystals, Me.iCrystal);
		Assert.Equal(feeds, LSHandler.Inst.feeds.Count);
		BackHome();
	}

	[Fact]
	public void AReceiptTheStoreDidNotSignGrantsNothing()
	{
		int crystals = Me.iCrystal;
		int feeds = LSHandler.Inst.feeds.Count;
		// A receipt written by hand, unsigned or signed by no store, on each receipt command.
		foreach (string signature in new[] { "", Convert.ToBase64String(new byte[256]) })
		{
			// Each receipt gets a new order id from a fresh Guid.
			string receipt = "{\"orderId\":\"" + Guid.NewGuid().ToString("N") + "\",\"productId\":\"crystal_500\",\"purchaseTime\":1,\"purchaseState\":0}";
			Assert.Equal("The purchase could not be confirmed.", GameFixture.Wait(cb => LSHandler.Inst.doCrystalCharge_Google(receipt, signature, cb)));
			// The Freeze command gets the same receipt with the product id switched to its "_f"
			// form, and it must be refused with the same message.
			Assert.Equal("The purchase could not be confirmed.", GameFixture.Wait(cb => LSHandler.Inst.doCrystalCharge_Google_Freeze(receipt.Replace("crystal_500", "crystal_500_f"), signature, cb)));
		}
		Assert.Equal(crystals, Me.iCrystal);
		Assert.Equal(feeds, LSHandler.Inst.feeds.Count);
	}

	[Fact]
	public void CrystalChargeSellsAPackOfCrystals()
	{
		int crystals = Me.iCrystal;
		CrystalChargeLogic charge = OpenShop<CrystalChargeLogic>(3, "CrystalCharge");
		// Sorted, so the check does not depend on the order of the list.
		Assert.Equal(new[] { 101, 102 }, User.Field<List<int>>(charge, "crystalChargeList").OrderBy(i => i));
		UITableViewCrystalChargeCell pack = Pack(charge, 102);
		Assert.Equal(ShopUtil.GetPriceString(102), User.Field<UILabel>(pack, "moneyLabel").text);
		User.Press(pack, "TouchChargeButton", User.Button(0));
		PayFor(UIText.SHOP_ALERT_CRYSTALCHARGE, () => Me.iCrystal == crystals + 500);
		PurchaseSucceeded();
		// A paid pack leaves a custom in-app product feed carrying that product id.
		Assert.Contains(LSHandler.Inst.feeds.Values, f => f is LSHandler.FeedCustomInappProduct && ((LSHandler.FeedCustomInappProduct)f).productId == 102);
		BackHome();
	}

	[Fact]
	public void CrystalChargeAddsTheBonusOfAnOpenBonusWindow()
	{
		// The window opened an hour ago (3600000 ms) and closes a day from now (86400000 ms), so
		// it is open at every step of the test.
		_game.Server.Schedule("evtCrystalBonus", new Dictionary<string, object>
		{
			{ "idCrystalCharge", 102 }, { "iBonus", 50 }, { "sText", "Bonus week: 50 more crystals." }, { "start", Now - 3600000 }, { "finish", Now + 86400000 }, { "bAll", 1 }, { "sData", "" },
		});
		try
		{
			Rejoin();
			int crystals = Me.iCrystal;
			CrystalChargeLogic charge = OpenShop<CrystalChargeLogic>(3, "CrystalCharge");
			UITableViewCrystalChargeCell pack = Pack(charge, 102);
			Assert.Equal("(+50)", User.Field<UIImageLabel>(pack, "crystalBonusImageLabel").text);
			Assert.Equal("Bonus week: 50 more crystals.", User.Field<UILabel>(pack, "descLabel").text);
			User.Press(pack, "TouchChargeButton", User.Button(0));
			// The pack's 500 crystals plus the 50 bonus give 550; for example 140 becomes 690.
			PayFor(UIText.SHOP_ALERT_CRYSTALCHARGE, () => Me.iCrystal == crystals + 550);
			PurchaseSucceeded();
			BackHome();
		}
		finally
		{
			// Runs whether or not the test passed: the schedule is set again by name alone, and
			// Tester rejoins to pick up the result.
			_game.Server.Schedule("evtCrystalBonus");
			Rejoin();
		}
	}

	[Fact]
	public void CrystalChargeGivesTheIncentiveRewardThenStartsItOver()
	{
		_Datatable.CrystalIncentive first = Datatable.Inst.dtCrystalIncentive[1];
		LSHandler.CrystalIncentive incentive;
		// Buys the 500 pack only when Tester has no incentive record or has fewer points than the
		// first reward needs.
		if (!LSHandler.Inst.crystalIncentive.TryGetValue(Me.uidUser, out incentive) || incentive.iPoint < first.RwdPoint)
		{
			int crystals = Me.iCrystal;
			CrystalChargeLogic charge = OpenShop<CrystalChargeLogic>(3, "CrystalCharge");
			User.Press(Pack(charge, 102), "TouchChargeButton", User.Button(0));
			PayFor(UIText.SHOP_ALERT_CRYSTALCHARGE, () => Me.iCrystal == crystals + 500);
			PurchaseSucceeded();
			BackHome();
		}
		// The checks below read this record object, so they see only changes made to this object.
		incentive = LSHandler.Inst.crystalIncentive[Me.uidUser];
		Assert.Equal(0, incentive.idCrystalIncentive);
		// Points must reach the first reward without reaching the second, so exactly one reward
		// can be claimed.
		Assert.InRange(incentive.iPoint, first.RwdPoint, Datatable.Inst.dtCrystalIncentive[2].RwdPoint - 1);

		int tickets = Me.iTicket;
		ShopIncentive board = OpenShop<CrystalChargeLogic>(3, "CrystalCharge").GetComponentInChildren<ShopIncentive>();
		User.Press(board, "TouchGetReward");
		CloseItemPopup();
		Assert.Equal(tickets + 1, Me.iTicket);
		// Claiming grants one ticket through the item popup and moves the record to reward 1.
		Assert.Equal(1, incentive.idCrystalIncentive);

		User.Press(board, "ShowIncentiveRewardList", User.Button(0));
		IncentiveRewardListPopup list = User.Field<IncentiveRewardListPopup>(board, "incentiveRewardListPopup");
		GameFixture.UntilShown(User.Field<UIView>(list, "mainView"));
		// In the reward list, row 1 now shows the Get state.
		Assert.Equal(UITableViewItemPopupCell.IncentiveRewardState.Get, Row<UITableViewItemPopupCell>(User.Field<UITableView>(list, "itemTableView"), User.Field<List<int>>(list, "_idList").IndexOf(1)).getRewardState());
		User.Press(list, "TouchResetButton", User.Button(0));
		Answer(UIText.CRYSTALINCENTIVE_RESET_DESC);
		// Confirming the reset sets the points and the reward id back to zero.
		GameFixture.Until(() => incentive.iPoint == 0);
		Assert.Equal(0, incentive.idCrystalIncentive);
		GameFixture.Until(() => !User.Field<UIView>(list, "mainView").gameObject.activeSelf);
		BackHome();
	}

	[Fact]
	public void GoldChargeSellsGoldForCrystals()
	{
		BuyCrystals();
		int crystals = Me.iCrystal;
		long gold = Me.iGold;
		GoldChargeLogic shop = OpenShop<GoldChargeLogic>(4, "GoldCharge");
		// The row index is the position of gold-shop ID 1 in the screen's goldShopDataList.
		UITableViewGoldChargeCell pouch = Row<UITableViewGoldChargeCell>(User.Field<UITableView>(shop, "goldChargeTableView"), User.Field<List<_Datatable.GoldShop>>(shop, "goldShopDataList").FindIndex(g => g.ID == 1));
		User.Press(pouch, "TouchChargeButton", User.Button(0));
		Answer(Alert(Text(UIText.SHOP_ITEM_BUY_COMFIRM, Datatable.Inst.dtGoldShop[1].Name)));
		Answer(UIText.SHOP_ALERT_CRYSTALCHARGE_SUCCESS);
		Assert.Equal(crystals - 50, Me.iCrystal);
		// The pouch costs 50 crystals and gives 5000 gold.
		Assert.Equal(gold + 5000, Me.iGold);
		BackHome();
	}

	[Fact]
	public void MonthlyPaySellsThePassAndTheShopMenuCountsItsDays()
	{
		int crystals = Me.iCrystal;
		MonthlyPayLogic shop = OpenShop<MonthlyPayLogic>(6, "MonthlyPay");
		UITableViewMonthlyPayCell pass = Row<UITableViewMonthlyPayCell>(User.Field<UITableView>(shop, "MonthlyPayTableView"), 0);
		Assert.True(User.Field<UIButton>(pass, "CanBuyButton").gameObject.activeSelf);
		User.Press(pass, "TouchShopButton", User.Button(0));
		// Done once the pass's end day is past today's server day.
		PayFor(UIText.SHOP_MONTHLYPAY_BUY_CONFIRM, () => Me.iMonthlyPayEnd > LSHandler.Inst.serverOffsetTimeDay);
		PurchaseSucceeded();
		CloseItemPopup();
		Assert.Equal(1, Me.iMonthlyPayID);
		// The pass ends 30 days after today's server day and grants 300 crystals at once.
		Assert.Equal(30, Me.iMonthlyPayEnd - LSHandler.Inst.serverOffsetTimeDay);
		Assert.Equal(crystals + 300, Me.iCrystal);
		// The row is built again to read the pass state after the purchase.
		pass = Row<UITableViewMonthlyPayCell>(User.Field<UITableView>(shop, "MonthlyPayTableView"), 0);
		GameFixture.Until(() => User.Field<GameObject>(pass, "UsingViews").activeSelf);
		Assert.Equal(Text(UIText.SHOP_MONTHLYPAY_LEFTTIME_FORMAT, 30), User.Field<UILabel>(pass, "UsingViews_RemainDayLabel").text);
		BackHome();

		ShopMainLogic main = OpenShopMain();
		MenuButtonLeftTime passButton = main.GetComponentInChildren<MenuButtonLeftTime>();
		User.Press(main, "SetMonthlyPayLeftTime", passButton);
		Assert.Equal(Text(UIText.SHOP_MONTHLYPAY_LEFTTIME_FORMAT, 30), User.Field<UILabel>(passButton, "_leftTimeLabel").text);
		User.Press(main, "ShowMonthlyPayPopup");
		// With a pass held, the menu's pass popup becomes an alert carrying the extend-day setting
		// in place of an offer.
		Answer(Alert(Text(UIText.SHOP_MONTHLYPAY_ALREADY_MESSAGE, GameSetting.Inst.EnableExtendMonthlyPayDay)));
		BackHome();
	}

	[Fact]
	public void PackageShopGivesALevelUpPackReward()
	{
		OwnLevelUpPackage();
		int crystals = Me.iCrystal;
		PackageShopLogic packages = OpenShop<PackageShopLogic>(5, "PackageShop");
		User.Press(packages, "TouchSwitchButton", User.Button((int)PackageType.LevelUp));
		UITableView table = User.Field<UITableView>(packages, "TableView");
		List<_Datatable.LevelupPack> rows = User.Field<List<_Datatable.LevelupPack>>(packages, "LevelUpPackDataList");
		// Package 2 cannot be claimed yet, while package 1 can.
		Assert.True(User.Field<UIButton>(Row<UITableViewLevelPackageCell>(table, rows.FindIndex(p => p.ID == 2)), "GetButton").isDisabled);
		UITableViewLevelPackageCell first = Row<UITableViewLevelPackageCell>(table, rows.FindIndex(p => p.ID == 1));
		Assert.False(User.Field<UIButton>(first, "GetButton").isDisabled);
		User.Press(first, "TouchGetButton", User.Button(0));
		// Done once the client has recorded reward 1 as claimed; the claim gives 100 crystals and
		// shows the got mark.
		GameFixture.Until(() => LSHandler.Inst.levelupPackRewards.ContainsKey(1));
		Assert.Equal(crystals + 100, Me.iCrystal);
		Assert.True(User.Field<GameObject>(first, "getImage").activeSelf);
		BackHome();
		// With the only claimable reward taken, the shop menu's badge turns off again.
		Assert.False(User.Field<GameObject>(OpenShopMain(), "_PackageRewardAlertIcon").activeSelf);
		BackHome();
	}

	[Fact]
	public void PackageShopSellsALimitedPackageOnce()
	{
		int crystals = Me.iCrystal;
		int potions = LSHandler.Inst.GetItemCount(7101);
		BuyPackage(2, () => Me.iCrystal == crystals + 300);
		// Limited package 2 gives 300 crystals and two of item 7101.
		Assert.Equal(potions + 2, LSHandler.Inst.GetItemCount(7101));
		PackageShopLogic packages = OpenShop<PackageShopLogic>(5, "PackageShop");
		User.Press(packages, "TouchSwitchButton", User.Button((int)PackageType.Limited));
		UITableViewPackageShopCell cell = PackageRow(packages, 2);
		// Once bought, the row's price reads as complete and its detail button is disabled, so it
		// cannot be bought again.
		Assert.Equal(Text(UIText.PACKAGESHOP_PURCHASE_COMPLETE), User.Field<UILabel>(cell, "priceLabel").text);
		Assert.True(User.Field<UIButton>(cell, "showDetailButton").isDisabled);
		BackHome();
	}

	[Fact]
	public void HomeEventPackagePopupSellsTheEventPackage()
	{
		// The purchase flag is named after this schedule uid, giving "eventPackage_9001".
		long uid = 9001;
		_game.Server.Schedule("evtEventPackageSchedule", new Dictionary<string, object>
		{
			{ "uidEventPackageSchedule", uid }, { "idEventPackage", 1 }, { "bActive", 1 }, { "start", Now - 3600000 }, { "finish", Now + 86400000 },
		});
		try
		{
			// Rejoining fetches the new schedule before the popup is opened.
			Rejoin();
			HomeSceneLogic home = GameFixture.Screen<HomeSceneLogic>();
			PackagePopup popup = User.Field<PackagePopup>(home, "eventPackagePopup");
			// Home's popup chain ends with its event-package step (ElectionPopup is handed it).
			User.Press(home, "EventPackagePopup");
			GameFixture.UntilShown(popup.GetComponent<UIView>());
			EventPackage lite = User.Field<EventPackage>(popup, "litePackage");
			Assert.Equal(Datatable.Inst.dtEventPackage[1].PackageTitle, User.Field<UILabel>(lite, "packageTitle").text);
			UIButton buy = User.Field<UIButton>(lite, "purchaseButton");
			// The button shows the price of product 108.
			Assert.Equal(Text(UIText.HOME_POPUP_IAP_BUY_BUTTON, ShopUtil.GetPriceString(108)), buy.GetTitle(UIControl.UIControlState.Normal));

			int crystals = Me.iCrystal;
			User.Press(lite, "TouchPurChaseButton");
			PayFor(UIText.HOME_POPUP_IAP_BUY_POPUP, () => LSHandler.Inst.flags.ContainsKey("eventPackage_" + uid));
			PurchaseSucceeded();
			// After the store's success alert, the game shows its own crystal success alert.
			Answer(UIText.SHOP_ALERT_CRYSTALCHARGE_SUCCESS);
			Assert.Equal(crystals + 300, Me.iCrystal);
			Assert.True(buy.isDisabled);
			// Once bought, the button is disabled and shows the already-purchased text.
			Assert.Equal(Text(UIText.EVENTPACKAGE_PURCHASE_ALREADY), buy.GetTitle(UIControl.UIControlState.Disabled));
			User.Press(popup, "TouchCloseButton", User.Button(0));
			GameFixture.Until(() => !popup.gameObject.activeSelf);
		}
		finally
		{
			// Runs whether or not the test passed: the schedule is set again by name alone, and
			// Tester rejoins to pick up the result.
			_game.Server.Schedule("evtEventPackageSchedule");
			Rejoin();
		}
	}
}
