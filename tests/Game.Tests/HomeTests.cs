// Home and hub jobs, from Home through the screens' own handlers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Joining the "Game" collection gives every test here the one started program the collection
/// fixture builds, already at Home with the tutorial over. The tests share that process-wide state
/// and the shown code fixes no order among them. So helpers such as TakeTeaTime and SpinRoulette
/// first check whether their step is already done, and each test works whether or not another one
/// ran before it.
/// </summary>
[Collection("Game")]
public class HomeTests : IDisposable
{
	/// <summary>
	/// The server that the tests publish or gift data through; its reply strings go to Deliver so
	/// the client applies them as it would a push.
	/// </summary>
	readonly GameServer.Server _server;
	/// <summary>
	/// The field initializer runs each time xUnit builds an instance for a test, so this is the
	/// exception count just before that test's body.
	/// </summary>
	readonly int _exceptions = Engine.ExceptionCount;

	/// <summary>
	/// xUnit passes in the shared collection fixture; only its server is kept.
	/// </summary>
	public HomeTests(GameFixture fixture)
	{
		_server = fixture.Server;
	}

	/// <summary>
	/// Runs after each test body and fails the test if any script logged an exception during it,
	/// naming the last one.
	/// </summary>
	public void Dispose() { GameFixture.NoExceptionSince(_exceptions); }

	// ---- the server's pushes -----------------------------------------------------------------


	static void Deliver(string pushed) { GameFixture.Deliver(pushed); }

	/// <summary>
	/// The client's copy of the server clock. The time windows below are built around it in
	/// milliseconds.
	/// </summary>
	static long Now { get { return LSHandler.Inst.serverTime; } }

	/// <summary>
	/// One day in milliseconds: 24 × 3600 × 1000 = 86,400,000. The 24L makes the product long, so
	/// multiples such as 3 * Day stay in long arithmetic.
	/// </summary>
	const long Day = 24L * 3600 * 1000;

	// ---- walking the screens ---------------------------------------------------------------

	static HomeSceneLogic AtHome()
	{
		// WaitFor also waits until the user is no longer busy and taps away any tip, so callers
		// get a settled Home.
		GameFixture.WaitFor("Home");
		// Assert.IsType fails the test if the shown screen's logic is not Home's.
		return GameFixture.Screen<HomeSceneLogic>();
	}

	// Back to Home through the scene stack, once the alerts shown are confirmed.
	static void BackHome()
	{
		// The condition never holds, so this simply runs 30 frames. Alerts raised by the last
		// action get time to appear before they are counted and confirmed.
		Engine.RunUntil(() => false, 30);
		while (Alerts().Length > 0) Answer();
		// Each frame away from Home asks the scene manager to load Home alone, and this repeats
		// until Home is current, within 900 frames.
		GameFixture.Until(() => { if (Player.CurrentSceneName() != "Home") SceneManager.Inst.LoadSceneAsync_Single("Home"); return Player.CurrentSceneName() == "Home"; }, 900);
		// Asserts the arrival and reads any tip Home opens with.
		AtHome();
	}

	/// <summary>
	/// The marker picks which of Home's main menu buttons is passed to the tap handler.
	/// </summary>
	static void Menu(int marker, string scene)
	{
		// AtHome first makes sure Home is shown and settled before its button is pressed.
		User.Press(AtHome(), "TouchHomeMenuButton", User.Button(marker));
		GameFixture.WaitFor(scene);
	}

	/// <summary>
	/// Sub-menu buttons are Home's smaller row; a null scene is for a button that opens a popup on
	/// Home instead of a new screen, as marker 6 does for the calendar.
	/// </summary>
	static void SubMenu(int marker, string scene)
	{
		User.Press(AtHome(), "TouchHomeSubMenuButton", User.Button(marker));
		// With no scene given, nothing is awaited and the caller watches for its popup itself.
		if (scene != null) GameFixture.WaitFor(scene);
	}

	// Home again, from a screen that asks nothing of it.
	static HomeSceneLogic HomeAgain()
	{
		// Notice is visited because it needs nothing, and coming back loads Home anew. The popup
		// tests rely on that to see Home's arrival popups again.
		SubMenu(5, "Notice");
		BackHome();
		return AtHome();
	}

	/// <summary>
	/// Passing true also finds the bar when its object is inactive.
	/// </summary>
	static MissionMenuBar MenuBar(Component home) { return home.GetComponentInChildren<MissionMenuBar>(true); }

	// The day's attendance popups and the help popup of the player's level, confirmed if Home
	// shows them on its way to the popups after them.
	static void PassDailyReward(HomeSceneLogic home)
	{
		// The help popup belongs to the bottom bar, not to Home, so it is read from there.
		HomePopup help = BottomBar.Inst.homePopup;
		// User.Field reads a private field by its name.
		UIView view = User.Field<UIView>(help, "_thisView");
		// This is called inside Until on every frame, so a popup still animating is skipped now
		// and pressed on a later frame once it has settled.
		if (view.gameObject.activeSelf && !view.isAnimationPlaying)
			User.Press(help, "TouchCenterButton", User.Button(0));
		// Checks the calendar first, then the days-in-a-row popup, matching the order in which
		// Home shows them.
		foreach (string field in new[] { "dailyRewardDaysPopupView", "dailyRewardSeqPopupView" })
		{
			Component popup = User.Field<Component>(home, field);
			// Only a popup that is open and settled is confirmed; a closed one is left alone.
			if (popup.gameObject.activeSelf && !popup.GetComponent<UIView>().isAnimationPlaying)
				User.Press(popup, "TouchConfirmButton", (UIButton)null);
		}
	}

	// ---- alerts ------------------------------------------------------------------------------

	static UIAlertView[] Alerts() { return UnityEngine.Object.FindObjectsOfType<UIAlertView>(); }

	// The alert shown, once its show animation has ended.
	static UIAlertView Alert()
	{
		// Waits up to 300 frames for any alert to exist.
		GameFixture.Until(() => Alerts().Length > 0);
		// When several alerts are open, the last one the search returns is the one answered.
		UIAlertView alert = Alerts().Last();
		// Fifteen frames let the alert's show animation end before its button is pressed.
		Engine.RunUntil(() => false, 15);
		return alert;
	}

	// Presses a button of the alert shown (0 confirm, 1 cancel) and returns its text.
	static string Answer(int button = 0)
	{
		// Waits for the alert itself, so callers may call Answer right after the action that
		// raises it.
		UIAlertView alert = Alert();
		// The title is read before the press, because the alert object is gone afterwards.
		string text = alert.titleLabel.text;
		// Button 0 confirms and button 1 cancels, as the list is laid out.
		User.Press(alert, "TouchAlertButton", alert.buttonList[button]);
		// A Unity object tests false once it is destroyed, so this waits until the alert has been
		// torn down.
		GameFixture.Until(() => !alert);
		return text;
	}

	/// <summary>
	/// Looks up the text the data table holds for a UI text id, for comparison with what the
	/// screens show.
	/// </summary>
	static string Text(UIText id) { return DatatableManager.GetUIText(id); }

	// ---- Home: menus and sub-menus -----------------------------------------------------------

	[Fact]
	public void EachHomeMenuOpensItsScreenAndBackReturnsHome()
	{
		// Index 0 is null because marker 0 is the altar button, which a new user is refused (see
		// the next test). Markers 1 to 8 each open the screen named at their index.
		string[] scenes = { null, "Atelier", "Dorm", "Lesson", "MapSpots", "ClubMenu", "Library", "ShopMain", "FondForest" };
		for (int marker = 1; marker < scenes.Length; marker++)
		{
			// Each menu is entered from Home and checked against its scene name.
			Menu(marker, scenes[marker]);
			// Returns to Home before the next marker, so every press starts from Home.
			BackHome();
		}
	}

	[Fact]
	public void TheAltarMenuIsRefusedBelowItsLevel()
	{
		// Precondition: the fresh user's level is below the altar's opening level; otherwise no
		// refusal would be shown.
		Assert.True(LSHandler.Inst.user.iLV < GameSetting.Inst.AltarOpenLV);
		// Marker 0 is the altar button.
		User.Press(AtHome(), "TouchHomeMenuButton", User.Button(0));
		// The refusal comes as an alert whose title is the altar's level-limit text; confirming it
		// closes the alert.
		Assert.Equal(Text(UIText.ALTAR_LEVEL_LIMITE_MESSAGE), Answer());
		// The refusal leaves the user on Home.
		Assert.Equal("Home", Player.CurrentSceneName());
	}

	[Fact]
	public void EachHomeSubMenuOpensItsScreenAndBackReturnsHome()
	{
		// Marker 6 has no screen; it opens the attendance calendar on Home, which the daily reward
		// tests check instead.
		string[] scenes = { "UserInformation", "ListTeam", "ServantShop", "FriendMain", "SettingMain", "Notice", null, "MateSetting" };
		for (int marker = 0; marker < scenes.Length; marker++)
		{
			// Skips the marker with no screen of its own.
			if (scenes[marker] == null) continue;
			// The servant shop opens on the shop menu until the shop's tip has been read there.
			if (marker == 2 && (LSHandler.Inst.clientData.tutorialSubValue & 1 << (int)TutorialManager.Sub_Type.Shop) == 0)
			{
				// While the Shop bit of the sub-tutorial flags is clear, marker 2 lands on
				// ShopMain. WaitFor taps that screen's tip, so the second press below is checked
				// against ServantShop.
				SubMenu(marker, "ShopMain");
				BackHome();
			}
			// Each remaining sub-menu is opened and checked by name.
			SubMenu(marker, scenes[marker]);
			// Back to Home before the next marker.
			BackHome();
		}
	}

	// ---- Home: banners -----------------------------------------------------------------------

	[Fact]
	public void ABannerInItsTimeWindowShowsAtHomeAndItsTapOpensItsScreen()
	{
		// This banner's window runs from a day before now to a day after, so it is live. It is
		// ordered 2 and its action leads to Lesson.
		Deliver(_server.PublishBanner(new Dictionary<string, object> { { "sAction", "GoLesson" }, { "sBannerImage", "banner_lesson" }, { "iOrder", 2 }, { "activeStart", Now - Day }, { "activeFinish", Now + Day } }));
		// This window ended a day ago, so the banner is kept in the data but must not show.
		Deliver(_server.PublishBanner(new Dictionary<string, object> { { "sAction", "GoItemShop" }, { "sBannerImage", "banner_shop" }, { "iOrder", 1 }, { "activeStart", Now - 2 * Day }, { "activeFinish", Now - Day } }));
		// The client stores both published banners; the time window is applied only when Home
		// builds its banner list.
		Assert.Equal(2, LSHandler.Inst.serverMessageInfo.banner.Count);
		// Leaving Home and coming back makes Home build its banner list again with the new data.
		SubMenu(5, "Notice");
		BackHome();
		HomeBanner banner = AtHome().homeBanner;
		// Only the banner inside its window is listed.
		Assert.Single(User.Field<IList>(banner, "_bannerDatas"));
		Assert.True(User.Field<UIView>(banner, "_thisView").gameObject.activeSelf);
		// The tap handler ignores its recognizer here; the live banner's GoLesson action opens
		// Lesson.
		User.Press(banner, "TapBanner", (UITapGestureRecognizer)null);
		GameFixture.WaitFor("Lesson");
		BackHome();
	}

	// ---- Home: daily reward ------------------------------------------------------------------

	// The fixture's login was the day's first: Home, once the tutorial is over, shows the
	// attendance rewards (the calendar, then the days in a row) the first time it is reached.
	static void DailyRewardShown()
	{
		// Returns at once when no attendance reward is pending, so any test may call this whether
		// or not it already ran.
		if (!LSUIHandler.Inst.isExistDailyReward) return;
		// A fresh Home visit makes Home show the pending attendance popups.
		HomeSceneLogic home = HomeAgain();
		DailyRewardDaysPopupView days = User.Field<DailyRewardDaysPopupView>(home, "dailyRewardDaysPopupView");
		// The calendar comes first.
		GameFixture.Until(() => days.gameObject.activeSelf);
		// Thirty frames let the calendar's show animation end before its confirm is pressed.
		Engine.RunUntil(() => false, 30);
		User.Press(days, "TouchConfirmButton", (UIButton)null);
		// The days-in-a-row popup follows the calendar's confirm.
		DailyRewardSeqPopupView seq = User.Field<DailyRewardSeqPopupView>(home, "dailyRewardSeqPopupView");
		GameFixture.Until(() => seq.gameObject.activeSelf);
		Engine.RunUntil(() => false, 30);
		User.Press(seq, "TouchConfirmButton", (UIButton)null);
		// Done once the client no longer flags a pending reward and the second popup has closed.
		GameFixture.Until(() => !LSUIHandler.Inst.isExistDailyReward && !seq.gameObject.activeSelf);
	}

	[Fact]
	public void TheDaysFirstLoginGivesTheAttendanceRewardsThatHomeShows()
	{
		// A new user's first login counts one day in total and one in a row.
		Assert.Equal(1, LSHandler.Inst.user.iLoginDays);
		Assert.Equal(1, LSHandler.Inst.user.iLoginSeq);
		// The login key holds the server's day number of that login.
		Assert.Equal(LSHandler.Inst.GetServerTimeDay(), LSHandler.Inst.user.iLoginKey);
		// The data table row for the first day of the Days kind.
		_Datatable.DailyReward day1 = Datatable.Inst.dtDailyReward.First(r => r.Type == "Days" && r.Value == 1);
		// The reward the client holds has the row's type, compared by name.
		Assert.Equal(day1.RWD_Type, LSUIHandler.Inst.daysReward.type.ToString());
		// The row's RWD_ID column, parsed as an int, is compared with the reward count.
		Assert.Equal(int.Parse(day1.RWD_ID), LSUIHandler.Inst.daysReward.count);
		// The days-in-a-row reward is also set on this first login.
		Assert.NotEqual(LSUIHandler.DailyReward.DailyRewardType.None, LSUIHandler.Inst.seqReward.type);
		DailyRewardShown();
		// Confirming both popups clears the pending flag.
		Assert.False(LSUIHandler.Inst.isExistDailyReward);
	}

	[Fact]
	public void ASecondDailyRewardTheSameDayGivesNothingAndTheCalendarShowsTheDayStamped()
	{
		// Gold before the request, to show that nothing is added.
		long gold = LSHandler.Inst.user.iGold;
		bool done = false;
		// The callback sets the flag whatever the error, so the wait below ends on success or
		// failure.
		LSHandler.Inst.doDailyReward((err) => { done = true; });
		GameFixture.Until(() => done);
		// The same day's second request yields no rewards at all.
		Assert.Empty(LSHandler.Inst.rewards);
		Assert.Equal(gold, LSHandler.Inst.user.iGold);
		// The login day count stays at one.
		Assert.Equal(1, LSHandler.Inst.user.iLoginDays);

		HomeSceneLogic home = AtHome();
		DailyRewardDaysPopupView days = User.Field<DailyRewardDaysPopupView>(home, "dailyRewardDaysPopupView");
		// Sub-menu marker 6 opens the calendar on Home rather than a screen.
		SubMenu(6, null);
		GameFixture.Until(() => days.gameObject.activeSelf);
		// The calendar stamps the day received, and no day after it.
		DailyRewardDaysSlot[] slots = User.Field<DailyRewardDaysSlot[]>(days, "slots");
		// Slot 0, the first day, carries the stamp.
		Assert.True(User.Field<GameObject>(slots[0], "stampImage").activeSelf);
		// Slot 1 does not, since no second day has been received.
		Assert.False(User.Field<GameObject>(slots[1], "stampImage").activeSelf);
		// Lets the show animation end before the confirm is pressed.
		Engine.RunUntil(() => false, 30);
		User.Press(days, "TouchConfirmButton", (UIButton)null);
		GameFixture.Until(() => !days.gameObject.activeSelf);
	}

	// ---- Home: tea time ----------------------------------------------------------------------

	// Tea time group 1 (its rewards in VeronicaTeatimeReward), on from yesterday to tomorrow.
	void TeaTimeSchedule()
	{
		// Publishes only when no tea time is current, so repeated calls do not add a second
		// schedule.
		if (LSHandler.Inst.GetCurrentTeatimeSchedule() == null)
			Deliver(_server.PublishSchedule("VeronicaTeatime", new Dictionary<string, object>
			{
				{ "uidVeronicaTeatimeSchedule", 1 }, { "iGroup", 1 }, { "iPeriod", 7 }, { "bActive", 1 }, { "bGoogle", 1 }, { "start", Now - Day }, { "finish", Now + Day },
			}));
	}

	// A reward's item view, shown in the popup's stead, tapped away.
	static void TapReward(BattleRewardItem item)
	{
		// The item view is read from the reward item, which shows it in place of the popup that
		// gave the reward.
		UIView view = User.Field<UIView>(item, "rewardItemView");
		GameFixture.UntilShown(view);
		// Hide is the view's tap handler; its recognizer is not needed here.
		User.Press(item, "Hide", (UITapGestureRecognizer)null);
		GameFixture.Until(() => !view.gameObject.activeSelf);
	}

	// Home, after the tutorial, shows the tea time of the day: its button takes day 1's reward,
	// and the reward tapped, Home goes on with its popups: the roulette follows in the same visit.
	// True when taken now.
	bool TakeTeaTime()
	{
		// A record for group 1 means today's tea time was already taken, and false tells callers
		// Home will not show the popup.
		if (LSHandler.Inst.teatimes.ContainsKey(1)) return false;
		// Clears the attendance popups, which Home shows before tea time.
		DailyRewardShown();
		TeaTimeSchedule();
		// A new Home visit is needed for Home to show the tea time popup.
		HomeSceneLogic home = HomeAgain();
		TeaTimePopupView tea = User.Field<TeaTimePopupView>(home, "teaTimePopupView");
		// On each frame any attendance or help popup in the way is confirmed, until tea time
		// shows.
		GameFixture.Until(() => { PassDailyReward(home); return tea.gameObject.activeSelf; });
		// Thirty frames for the show animation before the button is pressed.
		Engine.RunUntil(() => false, 30);
		// Gold is read before the press, because the reward is added while the popup closes.
		long gold = LSHandler.Inst.user.iGold;
		// Read before the press; the popup closes and this item view takes its place.
		BattleRewardItem item = User.Field<BattleRewardItem>(tea, "itemPopup");
		User.Press(tea, "TouchButton", User.Field<UIButton>(tea, "popupButton"));
		// The popup gives way to the reward's item view.
		GameFixture.Until(() => LSHandler.Inst.teatimes.ContainsKey(1) && !tea.gameObject.activeSelf);
		// Day 1 of group 1 is expected to add exactly 500 gold.
		Assert.Equal(gold + 500, LSHandler.Inst.user.iGold);
		// Tapping the reward away lets Home go on with its popups.
		TapReward(item);
		// The roulette follows in the same Home visit, which SpinRoulette relies on when this
		// returns true.
		GameFixture.Until(() => User.Field<JJRoulettePopup>(home, "jjRoulettePopup").gameObject.activeSelf);
		return true;
	}

	[Fact]
	public void HomesTeaTimeGivesTheFirstDaysReward()
	{
		// Takes the reward if no earlier test has taken it today.
		TakeTeaTime();
		LSHandler.Teatime teatime = LSHandler.Inst.teatimes[1];
		// The first reward taken is day 1 of the schedule.
		Assert.Equal(1, teatime.iRewardDay);
		// The reward key records the server day it was taken.
		Assert.Equal(LSHandler.Inst.GetServerTimeDay(), teatime.iRewardKey);
	}

	[Fact]
	public void TheTeaTimeButtonTakesNoSecondRewardTheSameDay()
	{
		// Makes sure today's reward is already taken before checking that a second one is refused.
		TakeTeaTime();
		// Gold before the second try.
		long gold = LSHandler.Inst.user.iGold;
		MissionMenuBar bar = MenuBar(AtHome());
		TeaTimePopupView tea = User.Field<TeaTimePopupView>(bar, "_teatimePopupView");
		// The mission menu bar's third sub-menu opens the tea time popup again outside Home's
		// popup sequence.
		User.Press(bar, "TouchSubMenu3Button", User.Button(0));
		GameFixture.Until(() => tea.gameObject.activeSelf && !tea.GetComponent<UIView>().isAnimationPlaying);
		UIButton button = User.Field<UIButton>(tea, "popupButton");
		// With today's reward taken, the button reads as a plain confirm rather than a take.
		Assert.Equal(Text(UIText.TEATIME_POPUP_CONFIRM), button.GetTitle(UIControl.UIControlState.Normal));
		User.Press(tea, "TouchButton", button);
		GameFixture.Until(() => !tea.gameObject.activeSelf);
		// The reward day stays 1 and no gold is added.
		Assert.Equal(1, LSHandler.Inst.teatimes[1].iRewardDay);
		Assert.Equal(gold, LSHandler.Inst.user.iGold);
	}

	// ---- Home: roulette ----------------------------------------------------------------------

	// After the tea time of the day, Home shows the roulette: its wheel stops at the prize, and the
	// prize tapped, Home goes on with its popups in the same visit. True when spun now.
	bool SpinRoulette()
	{
		// The flag is set once a spin is made; while it exists, this returns false and does not
		// expect the wheel.
		if (LSHandler.Inst.flags.ContainsKey("JJRouletteReward")) return false;
		// If tea time was just taken, Home is already on its way to the roulette in that visit;
		// otherwise a new visit is needed.
		HomeSceneLogic home = TakeTeaTime() ? AtHome() : HomeAgain();
		JJRoulettePopup roulette = User.Field<JJRoulettePopup>(home, "jjRoulettePopup");
		// Passes any attendance or help popup on each frame until the roulette shows.
		GameFixture.Until(() => { PassDailyReward(home); return roulette.gameObject.activeSelf; });
		// Lets the roulette's show animation end.
		Engine.RunUntil(() => false, 30);
		RouletteBoard board = User.Field<RouletteBoard>(roulette, "rouletteBoard");
		// The prize's item view sits on the board; it is read before the spin.
		BattleRewardItem item = User.Field<BattleRewardItem>(board, "itemPopup");
		// Gold before the spin, for the prize check.
		long gold = LSHandler.Inst.user.iGold;
		User.Press(board, "TouchStartRoulette", User.Button(0));
		// The wheel stops at the prize: the popup gives way to the prize's item view.
		GameFixture.Until(() => !roulette.gameObject.activeSelf, 900);
		Assert.True(LSHandler.Inst.flags.ContainsKey("JJRouletteReward"));
		// The prize expected is row 1 of the roulette reward table, added as gold.
		Assert.Equal(gold + Datatable.Inst.dtJJRouletteReward[1].RwdQt, LSHandler.Inst.user.iGold);
		// Taps the prize away so Home goes on with its popups.
		TapReward(item);
		return true;
	}

	[Fact]
	public void HomesRouletteSpinsToItsPrize()
	{
		// Spins now if no earlier test did.
		SpinRoulette();
		// The flag holds a time value no later than the client's server time.
		Assert.True(LSHandler.Inst.flags["JJRouletteReward"].iValue <= LSHandler.Inst.serverTime);
	}

	[Fact]
	public void TheRouletteIsNotOfferedAgainBeforeItsRefreshTime()
	{
		// Makes sure a spin has been made.
		SpinRoulette();
		HomeSceneLogic home = HomeAgain();
		JJRoulettePopup roulette = User.Field<JJRoulettePopup>(home, "jjRoulettePopup");
		// Not asserted: the loop gives the roulette 300 frames to appear, and the assert below
		// expects it stayed closed.
		Engine.RunUntil(() => { PassDailyReward(home); return roulette.gameObject.activeSelf; }, 300);
		Assert.False(roulette.gameObject.activeSelf);
	}

	// ---- Home: event package -----------------------------------------------------------------

	// The event package popup shows itself at Home once a day while its schedule is on.
	PackagePopup EventPackageAtHome()
	{
		// Publishes a current event package schedule only when none is on.
		if (LSHandler.Inst.GetCurrentEventPackageSchedules().Count == 0)
			Deliver(_server.PublishSchedule("EventPackage", new Dictionary<string, object>
			{
				{ "uidEventPackageSchedule", 1 }, { "idEventPackage", 1 }, { "bActive", 1 }, { "start", Now - Day }, { "finish", Now + Day },
			}));
		// Spinning first clears the day's earlier popups from the Home visit; if already spun, a
		// new visit is made.
		HomeSceneLogic home = SpinRoulette() ? AtHome() : HomeAgain();
		// The event package button shows while its schedule is on.
		Assert.True(User.Field<EventPackageButtonSetter>(home, "eventPackageButtonSetter").gameObject.activeSelf);
		PackagePopup popup = User.Field<PackagePopup>(home, "eventPackagePopup");
		// Not asserted: returns the popup after 300 frames whether or not it appeared, so callers
		// can check either case.
		Engine.RunUntil(() => { PassDailyReward(home); return popup.gameObject.activeSelf; }, 300);
		return popup;
	}

	[Fact]
	public void HomesEventPackagePopupOffersItsPackageAndThePurchaseEndsUnpaid()
	{
		// Once the popup was shown today it will not show again, so the test ends without checks.
		if (LSHandler.Inst.clientData.checkEventPackageDay == LSHandler.Inst.serverOffsetTimeDay) return;
		PackagePopup popup = EventPackageAtHome();
		Assert.True(popup.gameObject.activeSelf);
		EventPackage lite = User.Field<EventPackage>(popup, "litePackage");
		// The lite package shows row 1's title from the event package table.
		Assert.Equal(Datatable.Inst.dtEventPackage[1].PackageTitle, User.Field<UILabel>(lite, "packageTitle").text);
		// Showing the popup records today's day in the client data.
		GameFixture.Until(() => LSHandler.Inst.clientData.checkEventPackageDay == LSHandler.Inst.serverOffsetTimeDay);

		// The handler is called without a button argument.
		User.Press(lite, "TouchPurChaseButton");
		// Confirms the buy alert, whose title is the in-app purchase prompt.
		Assert.Equal(Text(UIText.HOME_POPUP_IAP_BUY_POPUP), Answer(0));
		// Sixty frames let the purchase attempt end.
		Engine.RunUntil(() => false, 60);
		// No alert is left open afterwards.
		Assert.Empty(Alerts());
		// No purchase flag for package 1 is set, so nothing was bought.
		Assert.False(LSHandler.Inst.flags.ContainsKey("eventPackage_1"));
		User.Press(popup, "TouchCloseButton", (UIButton)null);
		GameFixture.Until(() => !popup.gameObject.activeSelf);
	}

	[Fact]
	public void TheEventPackagePopupShowsItselfOnlyOnceADay()
	{
		// Runs the purchase test first, so the popup has been shown today, whether just now or
		// before.
		HomesEventPackagePopupOffersItsPackageAndThePurchaseEndsUnpaid();
		PackagePopup popup = EventPackageAtHome();
		// A second visit the same day leaves the popup closed.
		Assert.False(popup.gameObject.activeSelf);
	}

	// ---- Home: election popup ---------------------------------------------------------------

	// An election that ended yesterday: Home shows its result, once, after the day's other popups.
	HomeElectionPopup ElectionAtHome()
	{
		// Publishes an election that ran from three days ago to one day ago, so it has ended, when
		// none has.
		if (LSHandler.Inst.GetFinalElectionSchedule() == null)
			Deliver(_server.PublishSchedule("Election", new Dictionary<string, object>
			{
				{ "uidElectionSchedule", 1 }, { "idElection", 1 }, { "start", Now - 3 * Day }, { "finish", Now - Day },
			}));
		// As in EventPackageAtHome, the day's earlier popups are cleared, then Home is visited.
		HomeSceneLogic home = SpinRoulette() ? AtHome() : HomeAgain();
		HomeElectionPopup popup = User.Field<HomeElectionPopup>(home, "electionPopup");
		// Not asserted: after 300 frames the popup is returned shown or not, for the caller to
		// check.
		Engine.RunUntil(() => { PassDailyReward(home); return popup.gameObject.activeSelf; }, 300);
		return popup;
	}

	/// <summary>
	/// The id of the result kind of election popup, looked up in the data table.
	/// </summary>
	static int ResultPopup { get { return DatatableManager.GetElectionPopupID(HomeElectionPopup.PopUpType.Result); } }

	[Fact]
	public void HomeShowsAnEndedElectionsResultAndGivesItsReward()
	{
		// Once the result reward is recorded, the popup will not show again, so the test ends.
		if (LSHandler.Inst.electionRewards.ContainsKey(ResultPopup)) return;
		// Clears the popups that come before the election's.
		SpinRoulette();
		// Gold before Home shows the result, since the reward is given as it shows.
		long gold = LSHandler.Inst.user.iGold;
		HomeElectionPopup popup = ElectionAtHome();
		Assert.True(popup.gameObject.activeSelf);
		// The reward is recorded once the result popup is shown.
		GameFixture.Until(() => LSHandler.Inst.electionRewards.ContainsKey(ResultPopup));
		// The ranking of the candidates; the first is shown as the winner.
		Assert.Equal(3, User.Field<List<CandidateData>>(popup, "rankDataList").Count);
		// The name label shows the servant ranked first by the client's election data.
		Assert.Equal(DatatableManager.GetServant(LSHandler.Inst.electionRank.ranks[0].idServant).Name, User.Field<UILabel>(popup, "nameLabel").text);
		// The attendance reward quantity in column 0 of the result popup row is added as gold.
		Assert.Equal(gold + Datatable.Inst.dtElectionPopup[ResultPopup].AttentRwd_0_Qt, LSHandler.Inst.user.iGold);
		ItemPopupView items = User.Field<ItemPopupView>(popup, "itemPopupView");
		// The reward's item popup shows on top of the result; it is confirmed once its main view
		// has settled.
		GameFixture.Until(() => items.isShow && !User.Field<UIView>(items, "mainView").isAnimationPlaying);
		User.Press(items, "TouchConfirmButton", (UIButton)null);

		ElectionPopupButtonController buttons = User.Field<ElectionPopupButtonController>(popup, "electionPopupButtonController");
		// The confirm button closes the result popup.
		User.Press(buttons, "TouchElectionPopupButton", User.Field<UIButton>(buttons, "confirmButton"));
		GameFixture.Until(() => !popup.gameObject.activeSelf);
		// Client data keyed by the server date's day of the month records the result popup id
		// shown that day.
		Assert.Equal(ResultPopup, LSHandler.Inst.clientData.electionData[LSHandler.Inst.GetServerDateTime().Day]);
	}

	[Fact]
	public void TheElectionResultIsNotShownAgainNorItsRewardGivenTwice()
	{
		// Runs the previous test first so the result has been shown and its reward received.
		HomeShowsAnEndedElectionsResultAndGivesItsReward();
		long gold = LSHandler.Inst.user.iGold;
		// Home does not show the result again.
		Assert.False(ElectionAtHome().gameObject.activeSelf);
		string error = null;
		// Asks for the reward directly. A null error becomes "none" so the wait always ends and a
		// success shows up as a wrong message.
		LSHandler.Inst.doElectionReward(ResultPopup, LSHandler.Inst.electionRewards[ResultPopup].iReward, (e) => { error = (string)e ?? "none"; });
		GameFixture.Until(() => error != null);
		// The server's refusal text for a second claim.
		Assert.Equal("This election's reward has already been received.", error);
		// No gold is added.
		Assert.Equal(gold, LSHandler.Inst.user.iGold);
	}

	// ---- Home: mission board -----------------------------------------------------------------

	static MissionBoard Board(MissionMenuBar bar) { return User.Field<MissionBoard>(bar, "_missionBoard"); }

	/// <summary>
	/// Waits until the view is open and settled, then returns it so a call can be chained.
	/// </summary>
	static UIView Shown(UIView view)
	{
		GameFixture.Until(() => view.gameObject.activeSelf && !view.isAnimationPlaying);
		return view;
	}

	// Confirms the reward popup the board shows.
	static void TakeRewards(MissionBoard board)
	{
		// The reward popup belongs to the board.
		ItemPopupView items = User.Field<ItemPopupView>(board, "_itemPopupView");
		// Waits for its main view to show fully before confirming.
		UIView view = Shown(User.Field<UIView>(items, "mainView"));
		User.Press(items, "TouchConfirmButton", (UIButton)null);
		GameFixture.Until(() => !view.gameObject.activeSelf);
	}

	[Fact]
	public void TheNormalMissionBoardGivesEachDoneMissionsRewardThenTheBoards()
	{
		// An iMission of 0 means no board yet, so the initial board from the game settings
		// applies.
		int idBoard = LSHandler.Inst.user.iMission == 0 ? GameSetting.Inst.InitMissionBoard : LSHandler.Inst.user.iMission;
		_Datatable.MissionBoard row = Datatable.Inst.dtMissionBoard[idBoard];
		// Play elsewhere has done the board's eight missions.
		for (int i = 0; i < 8; i++)
			Deliver(_server.SetMissionValue(LSHandler.Inst.user.uidUser, DatatableManager.GetIDMissionFormMissionBoard(idBoard, i), 1));
		// Gold before claiming, for the totals below.
		long gold = LSHandler.Inst.user.iGold;
		MissionMenuBar bar = MenuBar(AtHome());
		// The mission bar's second sub-menu opens the normal board.
		User.Press(bar, "TouchSubMenu2Button", User.Button(0));
		MissionBoard board = Board(bar);
		Shown(User.Field<UIView>(board, "_thisView"));
		// Each slot's reward button is pressed, and its reward popup confirmed before the next.
		foreach (MissionBoardSlot slot in User.Field<List<MissionBoardSlot>>(board, "_missionBoardSlot"))
		{
			User.Press(slot, "TouchRewardButton", User.Field<UIButton>(slot, "_rewardButton"));
			TakeRewards(board);
		}
		// Every mission of this board ends in the after-reward state.
		Assert.All(LSHandler.Inst.missions.Values.Where(m => m.idMissionBoard == idBoard), m => Assert.Equal(MissionState.AfterReward, m.state));
		// Eight missions at 100 gold each: 8 × 100 = 800 more gold.
		Assert.Equal(gold + 8 * 100, LSHandler.Inst.user.iGold);

		UIButton get = User.Field<UIButton>(board, "_rewardGetButton");
		// The board's own reward button appears once all its missions are rewarded.
		GameFixture.Until(() => get.gameObject.activeSelf);
		User.Press(board, "TouchReward", get);
		TakeRewards(board);
		// The board is marked rewarded.
		Assert.True(LSHandler.Inst.missionBoards[idBoard].isReward);
		// The board's reward is the row's first completion value parsed as gold, added on top of
		// the 800.
		Assert.Equal(gold + 8 * 100 + int.Parse(row.CompleteRWD_Value_0), LSHandler.Inst.user.iGold);
		// The user moves on to the board the row names as next.
		Assert.Equal(row.NextBoard, LSHandler.Inst.user.iMission);
		User.Press(board, "TouchCloseButton", (UIButton)null);
		GameFixture.Until(() => !User.Field<UIView>(board, "_thisView").gameObject.activeSelf);
	}

	[Fact]
	public void TheEventMissionBoardWithNoEventMissionAlerts()
	{
		// Precondition: no event mission has been given to the new user.
		Assert.Equal(0, LSHandler.Inst.user.iLastEventMission);
		MissionMenuBar bar = MenuBar(AtHome());
		// The first sub-menu opens the event board.
		User.Press(bar, "TouchSubMenu1Button", User.Button(0));
		Assert.Equal(Text(UIText.MISSION_NOT_FOUND_EVENT), Answer());
		// With none, the alert comes instead and the board stays closed.
		Assert.False(User.Field<UIView>(Board(bar), "_thisView").gameObject.activeSelf);
	}

	// ---- Feed --------------------------------------------------------------------------------

	// A feed the operators send the user (a notice with gold, an item ...): the new feed's key.
	long Gift(int idFeed, Dictionary<string, object> data, long expire = 0)
	{
		// The reply is delivered as a push so the client adds the feed.
		Deliver(_server.GiveFeed(LSHandler.Inst.user.uidUser, idFeed, data, expire));
		// The new feed is taken to be the one with the greatest key.
		return LSHandler.Inst.feeds.Keys.Max();
	}

	// The feed screen through the bottom bar's feed button.
	static FeedSceneLogic FeedScreen()
	{
		AtHome();
		// Waits until the bottom bar has finished showing before its feed button is pressed.
		GameFixture.Until(() => User.Field<bool>(BottomBar.Inst, "_isShowComplete"));
		User.Press(BottomBar.Inst, "TouchFeedButton", BottomBar.Inst.feedButton);
		GameFixture.WaitFor("Feed");
		return GameFixture.Screen<FeedSceneLogic>();
	}

	/// <summary>
	/// The feeds the screen lists after its filter, not all the feeds the client holds.
	/// </summary>
	static List<LSHandler.Feed> Shown(FeedSceneLogic feed) { return User.Field<List<LSHandler.Feed>>(feed, "_showFeedList"); }

	static void Tap(FeedSceneLogic feed, long uidFeed)
	{
		// Looks the feed up by its key in the shown list, so filtered-out feeds are not found.
		int index = Shown(feed).FindIndex(f => f.uidFeed == uidFeed);
		Assert.True(index >= 0, "feed " + uidFeed + " not listed");
		// SelectCell gets the feed's row index and no cell.
		User.Press(feed, "SelectCell", User.Field<UITableView>(feed, "feedTableView"), index, (UITableViewCell)null);
	}

	[Fact]
	public void AFeedsRewardIsClaimedByTappingIt()
	{
		// Kind 6 is a notice feed carrying 300 gold.
		long uid = Gift(6, new Dictionary<string, object> { { "sender", "Operator" }, { "message", "A gift for you." }, { "type", "Gold" }, { "iCount", 300 } });
		FeedSceneLogic feed = FeedScreen();
		// Gold read once the screen is open, before the tap.
		long gold = LSHandler.Inst.user.iGold;
		Tap(feed, uid);
		// Claiming removes the feed from the client.
		GameFixture.Until(() => !LSHandler.Inst.feeds.ContainsKey(uid));
		Assert.Equal(gold + 300, LSHandler.Inst.user.iGold);
		// The first reward recorded comes from a feed and is gold.
		Assert.True(LSHandler.isCorrectReward(LSHandler.Inst.rewards[0], "feed", "Gold"));
		// The shown list also drops it.
		GameFixture.Until(() => !Shown(feed).Any(f => f.uidFeed == uid));
		BackHome();
	}

	[Fact]
	public void AllItemFeedsAreClaimedAtOnce()
	{
		// Two item feeds of the same item, 2 and 3 of it.
		long first = Gift(2, new Dictionary<string, object> { { "idItem", 81001 }, { "iCount", 2 } });
		long second = Gift(2, new Dictionary<string, object> { { "idItem", 81001 }, { "iCount", 3 } });
		// A notice feed, which the get-all button must leave for its own tap.
		long notice = Gift(6, new Dictionary<string, object> { { "sender", "Operator" }, { "message", "Kept for a tap." }, { "type", "Crystal" }, { "iCount", 1 } });
		// Item count before claiming.
		int before = Count(81001);
		FeedSceneLogic feed = FeedScreen();
		User.Press(feed, "TouchGetAllItemButton", (UIButton)null);
		// Both item feeds are removed by the one press.
		GameFixture.Until(() => !LSHandler.Inst.feeds.ContainsKey(first) && !LSHandler.Inst.feeds.ContainsKey(second));
		// The count grows by 2 + 3 = 5.
		Assert.Equal(before + 5, Count(81001));
		// The notice feed remains.
		Assert.True(LSHandler.Inst.feeds.ContainsKey(notice));
		BackHome();
	}

	[Fact]
	public void AFeedThatExpiredWhileShownIsDeletedNotClaimed()
	{
		// Expires 1500 ms after the client's server time.
		long uid = Gift(6, new Dictionary<string, object> { { "sender", "Operator" }, { "message", "Soon gone." }, { "type", "Gold" }, { "iCount", 700 } }, Now + 1500);
		FeedSceneLogic feed = FeedScreen();
		long gold = LSHandler.Inst.user.iGold;
		// Up to 900 frames for the feed to be marked expired while the screen shows it.
		GameFixture.Until(() => LSHandler.Inst.feeds[uid].isExpired, 900);
		Tap(feed, uid);
		// Tapping an expired feed removes it.
		GameFixture.Until(() => !LSHandler.Inst.feeds.ContainsKey(uid));
		// It gives no gold.
		Assert.Equal(gold, LSHandler.Inst.user.iGold);
		BackHome();
	}

	[Fact]
	public void TheFeedFilterShowsOnlyTheKindsChosen()
	{
		long uid = Gift(6, new Dictionary<string, object> { { "sender", "Operator" }, { "message", "Filtered." }, { "type", "Gold" }, { "iCount", 1 } });
		FeedSceneLogic feed = FeedScreen();
		FilterAndSorterPopup filter = User.Field<FilterAndSorterPopup>(feed, "filterAndSorterPopup");
		// Boss filter, then the other filter, then 0 for no filter.
		foreach (int kind in new[] { (int)PopupFilter.EnemyType_Boss, (int)PopupFilter.EnemyType_Etc, 0 })
		{
			User.Press(feed, "TouchFilterButton", (UIButton)null);
			// Clearing first means only the kind pressed below is chosen.
			User.Press(filter, "TouchClearButton", (UIButton)null);
			// With 0 no kind is pressed, so the filter is left empty.
			if (kind != 0) User.Press(filter, "TouchFilterButton", User.Button(kind));
			User.Press(filter, "TouchConfirmButton", (UIButton)null);
			// The notice is hidden only under the boss filter: boss gives false, the other filter
			// gives true, and no filter gives true.
			Assert.Equal(kind != (int)PopupFilter.EnemyType_Boss, Shown(feed).Any(f => f.uidFeed == uid));
			// The filter button is selected only while a kind is chosen.
			Assert.Equal(kind != 0, User.Field<UIButton>(feed, "filterButton").isSelected);
		}
		BackHome();
	}

	[Fact]
	public void TheVideoAdFeedEndsInTheAdServicesNoAd()
	{
		// The client makes the video ad's feed (feedCustom); it shows once its interval has passed.
		AtHome();
		// Set inside the condition below, so the feed found is kept.
		LSHandler.FeedCustomVideoAD video = null;
		// Up to 2400 frames for the client to create the ad's feed and for its interval to pass.
		GameFixture.Until(() => (video = LSHandler.Inst.IsExistFeedCustomVideoAD()) != null && video.isStarted, 2400);
		FeedSceneLogic feed = FeedScreen();
		// Found in the shown list by reference.
		int index = Shown(feed).IndexOf(video);
		UITableView table = User.Field<UITableView>(feed, "feedTableView");
		// The list makes the cell as it scrolls into view.
		GameObject cell = (GameObject)User.Press(feed, "MakeCell", table, index);
		User.Press(feed, "SelectCell", table, index, cell.GetComponent<UITableViewCell>());
		// Ends in the ad failure alert.
		Assert.Equal(Text(UIText.FEED_VIDEOAD_FAIL_TITLE), Answer());
		// The failed ad's feed is removed.
		Assert.False(LSHandler.Inst.feeds.ContainsKey(video.uidFeed));
		// The cell was made outside the table, so it is destroyed here.
		UnityEngine.Object.Destroy(cell);
		BackHome();
	}

	// ---- Notice ------------------------------------------------------------------------------

	[Fact]
	public void TheNoticesInTheirTimeWindowAreListedAndOneOpensItsLink()
	{
		// A notice whose window holds now, with a link.
		_server.PublishNotice(new Dictionary<string, object> { { "sTitle", "Maintenance done" }, { "sContent", "Thank you for waiting." }, { "sUrl", "https://example.com/notice/1" }, { "start", Now - Day }, { "finish", Now + Day } });
		// A notice whose window ended a day ago.
		_server.PublishNotice(new Dictionary<string, object> { { "sTitle", "Old event" }, { "sContent", "Over." }, { "sUrl", "" }, { "start", Now - 3 * Day }, { "finish", Now - Day } });
		// A notice whose window starts tomorrow.
		_server.PublishNotice(new Dictionary<string, object> { { "sTitle", "Next event" }, { "sContent", "Soon." }, { "sUrl", "" }, { "start", Now + Day }, { "finish", Now + 2 * Day } });
		SubMenu(5, "Notice");
		NoticeLogic logic = GameFixture.Screen<NoticeLogic>();
		var list = User.Field<List<NoticeLogic.NoticeData>>(logic, "dataList");
		// The list fills after the screen opens, so the wait comes first.
		GameFixture.Until(() => list.Count > 0);
		// Only the notice whose window holds now is listed.
		Assert.Equal(new[] { "Maintenance done" }, list.Select(n => n.title));

		// Selects row 0, the only one listed.
		User.Press(logic, "SelectCellDelegate", User.Field<UITableView>(logic, "noticeTableView"), 0, (UITableViewCell)null);
		NoticePopupLogic popup = User.Field<NoticePopupLogic>(logic, "noticePopupLogic");
		UIView view = User.Field<UIView>(popup, "PopUpView");
		// Waits for the popup to show fully.
		GameFixture.Until(() => view.gameObject.activeSelf && !view.isAnimationPlaying);
		Assert.Equal("Maintenance done", User.Field<UILabel>(popup, "PopUpTitleLabel").text);
		// Its button opens the notice's link.
		User.Press(popup, "TouchPopUpButton", User.Field<UIButton>(popup, "PopupButton"));
		// The link opened is the notice's sUrl.
		GameFixture.Until(() => Application.lastOpenedURL == "https://example.com/notice/1");
		User.Press(logic, "TouchBackButton", (UIButton)null);
		// The back handler returns straight to Home.
		GameFixture.WaitFor("Home");
	}

	// ---- UserInformation ---------------------------------------------------------------------

	// Types into the profile's input view and presses OK.
	static void EditProfile(UserInformation info, string button, string text)
	{
		// The button opens the input view.
		User.Press(info, button, (UIButton)null);
		// Typing goes through the input label's own tap handler and keyboard.
		GameFixture.Type(User.Field<ScrollableLabelView>(info, "inputLabelView"), "TapInputLabel", text);
		// Marker 0 is the input view's OK.
		User.Press(info, "TouchInputViewButton", User.Button(0));
	}

	[Fact]
	public void TheOwnProfileSetsItsNameAndGreeting()
	{
		SubMenu(0, "UserInformation");
		UserInformation info = User.Field<UserInformation>(GameFixture.Screen<UserInformationLogic>(), "userInformation");
		EditProfile(info, "TouchChangeGreetingButton", "Hello from the tests.");
		// The greeting reaches the client's user data once the server accepts it.
		GameFixture.Until(() => LSHandler.Inst.user.sGreeting == "Hello from the tests.");
		Assert.Equal("Hello from the tests.", User.Field<UILabel>(info, "greetingLabel").text);
		// The name is changed, then set back to "Tester", which other tests such as
		// AOneLetterNameIsRefused check for.
		foreach (string name in new[] { "Testing", "Tester" })
		{
			EditProfile(info, "TouchChangeNameButton", name);
			// Each change is done once the name is set and the input view has closed.
			GameFixture.Until(() => LSHandler.Inst.user.sName == name && !User.Field<UIView>(info, "inputView").gameObject.activeSelf);
		}
		BackHome();
	}

	[Fact]
	public void AOneLetterNameIsRefused()
	{
		SubMenu(0, "UserInformation");
		UserInformation info = User.Field<UserInformation>(GameFixture.Screen<UserInformationLogic>(), "userInformation");
		// A one-letter name.
		EditProfile(info, "TouchChangeNameButton", "T");
		// The refusal alert carries the invalid nickname text.
		Assert.Equal(Text(UIText.STARTMENU_INVALIDNICKNAME), Answer());
		// The name stays as it was.
		Assert.Equal("Tester", LSHandler.Inst.user.sName);
		// Marker 1 cancels the input view.
		User.Press(info, "TouchInputViewButton", User.Button(1));
		BackHome();
	}

	// ---- SettingMain -------------------------------------------------------------------------

	static SettingMainLogic Settings()
	{
		// Sub-menu marker 4 opens the settings menu.
		SubMenu(4, "SettingMain");
		return GameFixture.Screen<SettingMainLogic>();
	}

	// Types a coupon code (the screen shows it in four labels) and confirms it.
	static void Coupon(SettingMainLogic settings, string code)
	{
		// The coupon button opens the keyboard and the typed code shows on the screen.
		GameFixture.Type(settings, "TouchCouponButton", code);
		User.Press(settings, "TouchCouponConfirmButton", (UIButton)null);
	}

	[Fact]
	public void ACouponCodeGivesItsFeed()
	{
		// The coupon, as published, gives a notice feed with 30 crystals.
		_server.PublishCoupon("GIFTGIFTGIFT2026", new Dictionary<string, object> { { "sender", "Operator" }, { "message", "Coupon gift." }, { "type", "Crystal" }, { "iCount", 30 } });
		SettingMainLogic settings = Settings();
		UIViewContainer menu = User.Field<UIViewContainer>(settings, "_viewContainer");
		// The third view of the settings menu, the coupon entry, is among the views shown.
		Assert.Contains(User.Field<System.Collections.Generic.List<UIView>>(menu, "_viewList")[2], User.Field<System.Collections.Generic.List<UIView>>(menu, "_showViewList"));
		// Feed count before the coupon.
		int feeds = LSHandler.Inst.feeds.Count;
		Coupon(settings, "GIFTGIFTGIFT2026");
		Assert.Equal(Text(UIText.GAMESETTING_COUPON_SUCCESS), Answer());
		// The newest notice feed is the coupon's gift.
		LSHandler.FeedNotice gift = LSHandler.Inst.feeds.Values.OfType<LSHandler.FeedNotice>().Last();
		// Exactly one feed is added.
		Assert.Equal(feeds + 1, LSHandler.Inst.feeds.Count);
		Assert.Equal("Coupon gift.", gift.message);
		Assert.Equal(30, gift.iCount);
		BackHome();
	}

	[Fact]
	public void AnUnknownOrShortCouponCodeIsRefused()
	{
		SettingMainLogic settings = Settings();
		// A code the server does not know.
		Coupon(settings, "NOSUCHCOUPON0000");
		Assert.Equal(Text(UIText.GAMESETTING_COUPON_INVALID), Answer());
		// A five-letter code gets the same invalid text.
		Coupon(settings, "SHORT");
		Assert.Equal(Text(UIText.GAMESETTING_COUPON_INVALID), Answer());
		// Closes the coupon view before leaving.
		User.Press(settings, "TouchCouponCloseButton", (UIButton)null);
		BackHome();
	}

	[Fact]
	public void APresentCodeGivesItsServantCard()
	{
		// The code gives one servant card of the id shown.
		_server.PublishPresentCode("friend-present-1", 10002000);
		SettingMainLogic settings = Settings();
		// No present has been received before.
		Assert.Equal(0, LSHandler.Inst.user.uidFbPresent);
		GameFixture.Type(settings, "TouchCodeButton", "friend-present-1");
		User.Press(settings, "TouchCodeConfirmButton", (UIButton)null);
		// The new servant's key is recorded on the user.
		GameFixture.Until(() => LSHandler.Inst.user.uidFbPresent != 0);
		// The servant under that key has the published id.
		Assert.Equal(10002000, LSHandler.Inst.servants[LSHandler.Inst.user.uidFbPresent].idServant);
		// The screen creates the card player to show the new card.
		GameFixture.Until(() => User.Field<ServantCardGetPlayer>(settings, "_servantCardGetPlayer") != null);
		BackHome();
	}

	[Fact]
	public void AnEmptyOrUnknownPresentCodeIsRefused()
	{
		SettingMainLogic settings = Settings();
		// Opens the code input without typing, so the code is empty.
		User.Press(settings, "TouchCodeButton", (UIButton)null);
		User.Press(settings, "TouchCodeConfirmButton", (UIButton)null);
		// An empty code is refused.
		Assert.Equal(Text(UIText.STARTMENU_ALERT_INVALIDCODE), Answer());
		// TapCodeLabel types a code the server does not know.
		GameFixture.Type(settings, "TapCodeLabel", "no-such-code");
		User.Press(settings, "TouchCodeConfirmButton", (UIButton)null);
		Assert.Equal(Text(UIText.STARTMENU_ALERT_INVALIDCODE), Answer());
		// Closes the code view before leaving.
		User.Press(settings, "TouchCodeCloseButton", (UIButton)null);
		BackHome();
	}

	// ---- GameSetting -------------------------------------------------------------------------

	// The settings screen from the settings menu.
	static GameSettingSceneLogic GameSettings()
	{
		SettingMainLogic settings = Settings();
		// The game settings button of the settings menu.
		User.Press(settings, "TouchGameSettingButton", (UIButton)null);
		GameFixture.WaitFor("GameSetting");
		return GameFixture.Screen<GameSettingSceneLogic>();
	}

	static void BackToHome(GameSettingSceneLogic logic)
	{
		// The back handler leads to the settings menu, and BackHome goes on from there.
		User.Press(logic, "TouchBackButton");
		GameFixture.WaitFor("SettingMain");
		BackHome();
	}

	[Fact]
	public void TheSoundSwitchesAndVolumesAreKeptOnTheDevice()
	{
		GameSettingSceneLogic logic = GameSettings();
		// The setting data object is held once and checked after each change.
		LSUIHandler.GameSettingData data = LSUIHandler.Inst.gameSettingData;
		// Marker 1 switches music off, as the asserts below show.
		User.Press(logic, "TouchToggleBGMButton", User.Button(1));
		User.Press(logic, "TouchToggleSEButton", User.Button(1));
		// The voice volume handler takes the slider value.
		User.Press(logic, "ChangeVoiceVolume", 0.4f);
		Assert.False(data.enablePlayBgm);
		Assert.False(data.enablePlaySe);
		// Compared to 3 decimal places, since the float is widened to a double.
		Assert.Equal(0.4, data.voiceVolume, 3);
		BackToHome(logic);

		// The same data object after leaving and reopening holds what was set.
		logic = GameSettings();
		// Marker 0 switches both on again, leaving the device as it was.
		User.Press(logic, "TouchToggleBGMButton", User.Button(0));
		User.Press(logic, "TouchToggleSEButton", User.Button(0));
		Assert.True(data.enablePlayBgm && data.enablePlaySe);
		BackToHome(logic);
	}

	[Fact]
	public void APushSwitchIsSetOnTheServer()
	{
		GameSettingSceneLogic logic = GameSettings();
		// Off with marker 1, then on with marker 0, so the switch ends on.
		foreach (int marker in new[] { 1, 0 })
		{
			User.Press(logic, "TouchToggleEventPushButton", User.Button(marker));
			// The device setting follows once the server replies.
			GameFixture.Until(() => LSUIHandler.Inst.gameSettingData.enableEventAlramPush == (marker == 0));
			// The user's push value is 1 when on and 0 when off.
			Assert.Equal(marker == 0 ? 1 : 0, LSHandler.Inst.user.iAlarmPush);
		}
		BackToHome(logic);
	}

	[Fact]
	public void APushDetailListOpensAndSetsASwitchOnTheServer()
	{
		GameSettingSceneLogic logic = GameSettings();
		// Opens the game alarm detail list.
		User.Press(logic, "TouchDetail_GameAlram", (UIButton)null);
		ListPopup list = User.Field<ListPopup>(logic, "GameAlram_ListPopup");
		UIView view = User.Field<UIView>(list, "_thisView");
		// Waits for the list popup to show fully.
		GameFixture.UntilShown(view);
		Assert.Equal(Text(UIText.GAMESETTING_GAMEALRAM), User.Field<UILabel>(list, "_titleLabel").text);
		// The list has four rows.
		Assert.Equal(4, list.tableView.countOfCellDelegate(list.tableView));

		// The last row, messages received, is switched on the server.
		bool before = LSUIHandler.Inst.gameSettingData.enable_Sub_MessageRecived;
		// Row 3 is made directly from the table's delegate, as the table builds rows only when
		// they are shown.
		UITableViewSubAlramCell row = list.tableView.makeCellDelegate(list.tableView, 3).GetComponent<UITableViewSubAlramCell>();
		// Presses the marker for the opposite state: 1 to switch off when on, 0 to switch on when
		// off.
		User.Press(row, "TouchToggleButton", User.Button(before ? 1 : 0));
		GameFixture.Until(() => LSUIHandler.Inst.gameSettingData.enable_Sub_MessageRecived != before);
		// The user's message alarm value follows: 0 when switched off, 1 when switched on.
		Assert.Equal(before ? 0 : 1, LSHandler.Inst.user.iAlarmMsg);
		// The popup's button closes the list.
		User.Press(list, "TouchPopupButton", (UIButton)null);
		GameFixture.Until(() => !view.gameObject.activeSelf);
		BackToHome(logic);
	}

	[Fact]
	public void TheLanguageIsChangedAndBack()
	{
		GameSettingSceneLogic logic = GameSettings();
		LanguageCountryPopup popup = User.Field<LanguageCountryPopup>(logic, "languageCountryPopup");
		// German then English, so the test leaves the language as it found it.
		foreach (string language in new[] { "de", "en" })
		{
			User.Press(logic, "TouchLanguageButton", (UIButton)null);
			// The popup's row index for that language in the language list.
			int index = DatatableManager.GetLanguageDataList().FindIndex(l => l.LanguageType == language);
			User.Press(popup, "SelectCellDelegate", User.Field<UITableView>(popup, "_mainTableView"), index, (UITableViewCell)null);
			User.Press(popup, "TouchConfirm", (UIButton)null);
			// Confirms the alert the change raises.
			Answer();
			// The change is done once the client's language reports the new type.
			GameFixture.Until(() => LSUIHandler.Inst.language.GetLanguageType() == language);
			// The user's language on the server side is updated too.
			Assert.Equal(language, LSHandler.Inst.user.sLanguage);
		}
		// With English back, the table returns this English text.
		Assert.Equal("Gamesetting language change title", Text(UIText.GAMESETTING_LANGUAGE_CHANGE_TITLE));
		BackToHome(logic);
	}

	// Types the passcode twice into the popup and presses change.
	static void Passcode(GameSettingSceneLogic logic, string first, string second)
	{
		// Opens the change passcode popup from the settings screen.
		User.Press(logic, "TouchChangeButton", (UIButton)null);
		ChangePasscode popup = User.Field<UIView>(logic, "changePasscodePopup").GetComponent<ChangePasscode>();
		GameFixture.Until(() => popup.gameObject.activeSelf);
		// First entry, typed through its background's tap handler.
		GameFixture.Type(popup, "TappedPasscode1Background", first);
		// Second entry, which must match the first.
		GameFixture.Type(popup, "TappedPasscode2Background", second);
		// The popup's own change button submits both entries.
		User.Press(popup, "TouchChangeButton", (UIButton)null);
	}

	[Fact]
	public void ThePasscodeIsChanged()
	{
		GameSettingSceneLogic logic = GameSettings();
		// Two matching entries.
		Passcode(logic, "newpass2026", "newpass2026");
		Assert.Equal(Text(UIText.GAMESETTING_PASSCODECHANGED), Answer());
		object account = User.Field<object>(LSHandler.Inst, "privateData");
		// The account's private data holds the SHA-1 of the new passcode as Util.ToSHA1 computes
		// it.
		Assert.Equal(Util.ToSHA1("newpass2026"), User.Field<string>(account, "pw1"));
		BackToHome(logic);
	}

	[Fact]
	public void ADifferentOrShortPasscodeIsRefused()
	{
		GameSettingSceneLogic logic = GameSettings();
		// Two entries that differ.
		Passcode(logic, "newpass2026", "newpass2027");
		Assert.Equal(Text(UIText.GAMESETTING_NOTSAMEPASSCODE), Answer());
		// Six letters, matching but refused as invalid.
		Passcode(logic, "short1", "short1");
		Assert.Equal(Text(UIText.GAMESETTING_INVALIDPASSCODE), Answer());
		// Closes the popup before leaving.
		User.Press(User.Field<UIView>(logic, "changePasscodePopup").GetComponent<ChangePasscode>(), "TouchCloseButton", (UIButton)null);
		BackToHome(logic);
	}

	[Fact]
	public void TheSignInLinksEndCancelled()
	{
		GameSettingSceneLogic logic = GameSettings();
		// The Facebook sign-in ends in the cancel alert.
		User.Press(logic, "TouchFacebookButton", (UIButton)null);
		Assert.Equal(Text(UIText.FACEBOOK_ALERT_LOGIN_FAIL_CANCEL), Answer());
		Assert.False(Facebook.Unity.FB.IsLoggedIn);
		// The button stays enabled, so the user may try again.
		Assert.False(User.Field<UIButton>(logic, "facebookButton").isDisabled);
		User.Press(logic, "TouchGoogleButton", (UIButton)null);
		// Google sign-in raises two alerts whose order is not fixed, so both sides are sorted
		// before comparing.
		Assert.Equal(new[] { Text(UIText.GOOGLE_LOGIN_FAIL), Text(UIText.GOOGLE_NOT_UNIQUE) }.OrderBy(t => t), new[] { Answer(), Answer() }.OrderBy(t => t));
		// The Google button stays enabled too.
		Assert.False(User.Field<UIButton>(logic, "googleButton").isDisabled);
		BackToHome(logic);
	}

	// ---- GameInformation ---------------------------------------------------------------------

	// The device's back key, as the scene manager hears it.
	static void BackKey()
	{
		// Calls the delegate the scene manager keeps for the device's back key, as a key press
		// would.
		User.Field<SceneManager.BackButtonDelegateMethod>(SceneManager.Inst, "_backButtonDelegate")();
	}

	[Fact]
	public void GameInformationShowsItsPopupAndLinksAndTheBackKeyClosesThePopupFirst()
	{
		SettingMainLogic settings = Settings();
		User.Press(settings, "TouchGameInformationButton", (UIButton)null);
		GameFixture.WaitFor("GameInformation");
		GameInformationSceneLogic logic = GameFixture.Screen<GameInformationSceneLogic>();
		GameInformationPopup popup = User.Field<GameInformationPopup>(logic, "gameInformationPopup");
		// The screen's handler is called directly.
		logic.TouchGameInformationButton();
		GameFixture.Until(() => popup.gameObject.activeSelf);
		// Fifteen frames for the popup's show animation.
		Engine.RunUntil(() => false, 15);
		// The popup's version text includes the app version string.
		Assert.Contains(LSUIHandler.GetAppVersionString(), User.Field<UnityEngine.UI.Text>(popup, "versionText").text);
		// With the popup open, the back key closes the popup only.
		BackKey();
		GameFixture.Until(() => !popup.gameObject.activeSelf);
		// The screen is still current.
		Assert.Equal("GameInformation", Player.CurrentSceneName());
		logic.TouchCreditButton();
		// The credit button opens the credit link from the game settings.
		Assert.Equal(GameSetting.Inst.CreditURLText, Application.lastOpenedURL);
		logic.TouchPrivacyButton();
		// The privacy button opens the privacy link.
		Assert.Equal(GameSetting.Inst.PrivacyURLText, Application.lastOpenedURL);
		// With no popup open, the back key leaves the screen for the settings menu.
		BackKey();
		GameFixture.WaitFor("SettingMain");
		BackHome();
	}

	// ---- GameInquiry -------------------------------------------------------------------------

	// The inquiry screen from the settings menu.
	static GameInquirySceneLogic Inquiry()
	{
		SettingMainLogic settings = Settings();
		// The inquiry button of the settings menu.
		User.Press(settings, "TouchGameInquiryButton", (UIButton)null);
		GameFixture.WaitFor("GameInquiry");
		return GameFixture.Screen<GameInquirySceneLogic>();
	}

	// Types an address into the input view, as its field reports it, and confirms.
	static void Email(GameInquirySceneLogic logic, string email)
	{
		// Opens the input view for the address.
		logic.TouchEmailChangeButton();
		InputView input = User.Field<InputView>(logic, "inputView");
		UnityEngine.UI.InputField field = User.Field<UnityEngine.UI.InputField>(input, "_inputField");
		// The text is set on the field directly instead of typed.
		field.text = email;
		// The view is told of the new text as its value-changed handler would be.
		input.OnInputFieldValueChange(field);
		// Confirms the address.
		input.TouchConfirmButton();
	}

	[Fact]
	public void TheInquiryEmailIsSet()
	{
		GameInquirySceneLogic logic = Inquiry();
		Email(logic, "tester@example.com");
		// The address reaches the user data once the server accepts it.
		GameFixture.Until(() => LSHandler.Inst.user.sEmail == "tester@example.com");
		// The input view closes after success.
		GameFixture.Until(() => !User.Field<InputView>(logic, "inputView").gameObject.activeSelf);
		// The screen shows the new address.
		Assert.Equal("tester@example.com", User.Field<UnityEngine.UI.Text>(logic, "emailText").text);
		logic.TouchEmailSendButton();
		// The send button opens the inquiry mail link from the game settings.
		Assert.Equal(GameSetting.Inst.GameInquiryMailtoText, Application.lastOpenedURL);
		logic.TouchBackButton();
		GameFixture.WaitFor("SettingMain");
		BackHome();
	}

	[Fact]
	public void AnEmailThatIsNoAddressIsRefused()
	{
		GameInquirySceneLogic logic = Inquiry();
		// Address before the attempt.
		string before = LSHandler.Inst.user.sEmail;
		// A string without an @ sign.
		Email(logic, "tester.example.com");
		// The server's INVALID_EMAIL error text is shown.
		Assert.Equal(DatatableManager.GetServerErrorText("INVALID_EMAIL"), Answer());
		// The address is unchanged.
		Assert.Equal(before, LSHandler.Inst.user.sEmail);
		// The input view is cancelled before leaving.
		User.Field<InputView>(logic, "inputView").TouchCancelButton();
		logic.TouchBackButton();
		GameFixture.WaitFor("SettingMain");
		BackHome();
	}

	// ---- Help --------------------------------------------------------------------------------

	[Fact]
	public void AHelpPopupSeenAtHomeIsListedInHelpAndOpensAgain()
	{
		HomePopup popup = BottomBar.Inst.homePopup;
		UIView view = User.Field<UIView>(popup, "_thisView");
		// The client keeps the ids of the help popups the user has seen; id 2 is shown here only
		// if not yet seen.
		if (!LSHandler.Inst.clientData.homePopupList.Contains(2))
		{
			// Home shows the day's popups, then the help popup of the player's level.
			SpinRoulette();
			// A fresh Home visit after the roulette reaches the help popup.
			HomeSceneLogic home = HomeAgain();
			// Passes the day's popups on each frame until the help popup is open and settled.
			GameFixture.Until(() => { PassDailyReward(home); return view.gameObject.activeSelf && !view.isAnimationPlaying; }, 600);
			// It shows row 2's comment from the home popup table.
			Assert.Equal(Datatable.Inst.dtHomePopup[2].Comment, User.Field<UILabel>(popup, "_commentLabel").text);
			User.Press(popup, "TouchCenterButton", User.Button(0));
			// Confirming records id 2 as seen and closes the popup.
			GameFixture.Until(() => LSHandler.Inst.clientData.homePopupList.Contains(2) && !view.gameObject.activeSelf);
		}

		SettingMainLogic settings = Settings();
		User.Press(settings, "TouchHelpButton", (UIButton)null);
		GameFixture.WaitFor("Help");
		HelpSceneLogic help = GameFixture.Screen<HelpSceneLogic>();
		// The help topics as listed.
		var topics = User.Field<List<LSHandler.FeedCustomPopup>>(help, "_showFeedList");
		// Only the one-button help popups seen are listed, not the purchase popups.
		Assert.Equal(LSHandler.Inst.clientData.homePopupList.Where(id => Datatable.Inst.dtHomePopup.ContainsKey(id) && Datatable.Inst.dtHomePopup[id].PopupType == 2), topics.Select(t => t.idPopup));
		// Selects the row for popup 2.
		User.Press(help, "SelectCell", User.Field<UITableView>(help, "feedTableView"), topics.FindIndex(t => t.idPopup == 2), (UITableViewCell)null);
		// The same home popup opens again from Help.
		GameFixture.Until(() => view.gameObject.activeSelf && !view.isAnimationPlaying);
		User.Press(popup, "TouchCenterButton", User.Button(0));
		GameFixture.Until(() => !view.gameObject.activeSelf);
		// Help's back leads to the settings menu.
		User.Press(help, "TouchBackButton", (UIButton)null);
		GameFixture.WaitFor("SettingMain");
		BackHome();
	}

	// ---- TopBar and BottomBar ----------------------------------------------------------------

	[Fact]
	public void TheBackKeyAtHomeAsksBeforeQuittingAndElsewhereGoesBack()
	{
		AtHome();
		BackKey();
		// At Home the back key asks before quitting; marker 1 cancels.
		Assert.Equal(Text(UIText.HOME_BACK_BUTTON_POPUP_MESSAGE), Answer(1));
		// Cancelling keeps the user on Home.
		Assert.Equal("Home", Player.CurrentSceneName());
		SubMenu(4, "SettingMain");
		// Away from Home the back key goes back.
		BackKey();
		GameFixture.WaitFor("Home");
	}

	// Buys the day's dark crystals (the top bar's button), once a day.
	void BuyDarkCrystals()
	{
		AtHome();
		// The server raises crystals by 5 over the current count, then the reply is applied.
		Deliver(_server.GiveUser(LSHandler.Inst.user.uidUser, new Dictionary<string, object> { { "iCrystal_google", LSHandler.Inst.user.iCrystal + 5 } }));
		// Both counts are read after the delivery.
		long crystals = LSHandler.Inst.user.iCrystal, dark = LSHandler.Inst.user.iDarkCrystal;
		DarkCrystalPurchasePopup popup = TopBar.Inst.darkCrystalPurchasePopup;
		// Bought today: the max flag's count when the date flag holds today's server day,
		// otherwise 0.
		long bought = LSHandler.Inst.flags.ContainsKey("alterSidian_purchase_date") && LSHandler.Inst.flags["alterSidian_purchase_date"].iValue == LSHandler.Inst.GetServerTimeDay() ? LSHandler.Inst.flags["alterSidian_purchase_max"].iValue : 0;
		// Buys only below the daily limit, so the helper can run again the same day without a
		// refusal.
		if (bought < PvPSetting.Inst.DarkCrystal_Purchase_DailyMax)
		{
			// The top bar's charge button opens the purchase popup.
			User.Press(TopBar.Inst, "TouchChargeDarkCrystal", (UIButton)null);
			GameFixture.Until(() => popup.thisView.gameObject.activeSelf);
			User.Press(popup, "TouchPruchaseButton", (UIButton)null);
			// Confirms the purchase.
			Answer(0);
			// Dark crystals grow by one purchase unit.
			GameFixture.Until(() => LSHandler.Inst.user.iDarkCrystal == dark + PvPSetting.Inst.DarkCrystal_Purchase_Unit);
			// Crystals drop by the unit price.
			Assert.Equal(crystals - (long)PvPSetting.Inst.DarkCrystal_Purchase_Unit_Price, LSHandler.Inst.user.iCrystal);
			// Confirms the alert shown after the purchase.
			Answer();
		}
	}

	[Fact]
	public void DarkCrystalsAreBoughtWithCrystals()
	{
		BuyDarkCrystals();
		// The purchase date flag holds today.
		Assert.Equal(LSHandler.Inst.GetServerTimeDay(), LSHandler.Inst.flags["alterSidian_purchase_date"].iValue);
		// At least one unit has been bought.
		Assert.True(LSHandler.Inst.user.iDarkCrystal >= PvPSetting.Inst.DarkCrystal_Purchase_Unit);
	}

	[Fact]
	public void NoMoreDarkCrystalsThanTheDaysMostAreBought()
	{
		// Buys if today's limit is not yet reached, so the check below starts from the limit.
		BuyDarkCrystals();
		DarkCrystalPurchasePopup popup = TopBar.Inst.darkCrystalPurchasePopup;
		long crystals = LSHandler.Inst.user.iCrystal;
		User.Press(TopBar.Inst, "TouchChargeDarkCrystal", (UIButton)null);
		// Waits for the popup to show fully.
		GameFixture.Until(() => popup.thisView.gameObject.activeSelf && !popup.thisView.isAnimationPlaying);
		// The label shows 0 purchases left.
		Assert.Equal("0", popup.crystalPurchaseLabel.text);
		User.Press(popup, "TouchPruchaseButton", (UIButton)null);
		// Confirms the purchase anyway.
		Answer(0);
		// The server refuses with the purchase-max error text.
		Assert.Equal(DatatableManager.GetServerErrorText("ALTERSIDIAN_PURCHASE_MAX"), Answer());
		// No crystals are taken.
		Assert.Equal(crystals, LSHandler.Inst.user.iCrystal);
		User.Press(popup, "TouchCloseButton", (UIButton)null);
		GameFixture.Until(() => !popup.thisView.gameObject.activeSelf);
	}

	// Action points spent in play (5 of 50) and crystals earned, as the server sets them.
	void SpendActionPoints(int crystals)
	{
		// The server sets 5 action points of 50, their sync time to now, and the given crystal
		// count.
		Deliver(_server.GiveUser(LSHandler.Inst.user.uidUser, new Dictionary<string, object>
		{
			{ "iAP", 5 }, { "iAPMax", 50 }, { "iAPSync", Now }, { "iCrystal_google", crystals },
		}));
	}

	/// <summary>
	/// Item count held by the client.
	/// </summary>
	static int Count(int idItem) { return LSHandler.Inst.GetItemCount(idItem); }

	[Fact]
	public void TheActionPointRegainBuysAndDrinksARegainItem()
	{
		// Twenty crystals to pay with.
		SpendActionPoints(20);
		// Count of the first regain item before the regain.
		int drinks = Count(GameSetting.Inst.RegainAPItemList[0]);
		// The shop row of the regain item, for its crystal price.
		_Datatable.ItemShop shop = Datatable.Inst.dtItemShop[GameSetting.Inst.RegainAPItemShopID];
		AtHome();
		RegainPopupView regain = BottomBar.Inst.regainPopView;
		// The bottom bar's action point button opens the regain popup.
		User.Press(BottomBar.Inst, "TouchAPButton", (UIButton)null);
		Assert.True(User.Field<UIView>(regain, "regainPopupView").gameObject.activeSelf);
		// The instant regain label shows the shop row's crystal price.
		Assert.Equal(shop.Price_Crystal.ToString(), User.Field<UIImageLabel>(regain, "instantRegainCrystalLabel").text);
		// Waits until the full regain time label has been filled in.
		GameFixture.Until(() => User.Field<UILabel>(regain, "fullRegenTimeLabel").text != "");
		User.Press(regain, "TouchInstantRegainButton", (UIButton)null);
		// The confirm alert's title is the instant regain text formatted with the price; marker 0
		// confirms.
		Assert.Equal(LSUIHandler.Inst.StringBuilderAppendFormat(UIText.REGAIN_ALERT_INSTANT_AP, shop.Price_Crystal), Answer(0));
		// Action points reach at least 15 and the popup closes.
		GameFixture.Until(() => LSHandler.Inst.user.iAPCur >= 15 && !User.Field<UIView>(regain, "regainPopupView").gameObject.activeSelf);
		// Crystals drop from 20 by the price.
		Assert.Equal(20 - shop.Price_Crystal, LSHandler.Inst.user.iCrystal);
		// The item count is as before, since the item bought was drunk at once.
		Assert.Equal(drinks, Count(GameSetting.Inst.RegainAPItemList[0]));
	}

	[Fact]
	public void ARegainItemNotOwnedOffersTheItemShopInstead()
	{
		// No crystals at all.
		SpendActionPoints(0);
		int drink = GameSetting.Inst.RegainAPItemList[0];
		AtHome();
		RegainPopupView regain = BottomBar.Inst.regainPopView;
		User.Press(BottomBar.Inst, "TouchAPButton", (UIButton)null);
		// The item button path is taken only when none of the item is owned.
		if (Count(drink) == 0)
		{
			User.Press(regain, "TouchItemButton", drink);
			// Not owning the item offers a recharge; marker 1 declines it.
			Assert.Equal(Text(UIText.REGAIN_POPUPVIEW_RECHARGE), Answer(1));
		}
		User.Press(regain, "TouchInstantRegainButton", (UIButton)null);
		// The instant regain is refused for lack of crystals; marker 1 closes the alert.
		Assert.Equal(Text(UIText.SHOP_ALERT_NOTENOUGHCRYSTAL), Answer(1));
		// Action points stay at 5.
		Assert.Equal(5, LSHandler.Inst.user.iAPCur);
		// The user stays on Home.
		Assert.Equal("Home", Player.CurrentSceneName());
		User.Press(regain, "TouchCloseButton", (UIButton)null);
		GameFixture.Until(() => !User.Field<UIView>(regain, "regainPopupView").gameObject.activeSelf);
		// The popup opens again after being closed.
		User.Press(BottomBar.Inst, "TouchAPButton", (UIButton)null);
		Assert.True(User.Field<UIView>(regain, "regainPopupView").gameObject.activeSelf);
		User.Press(regain, "TouchCloseButton", (UIButton)null);
	}
}
