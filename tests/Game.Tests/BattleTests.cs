// Map, battle, story, lesson and library jobs, from Home through the screens' own handlers.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit runs the tests of one collection one at a time and hands them the same fixture, so every
/// test here drives one game and one server whose records carry over from test to test; hence each
/// test ends back at Home and several first earn or top up the crystals, letters or spots they
/// need.
/// </summary>
[Collection("Game")]
public class BattleTests : System.IDisposable
{
	/// <summary>
	/// The fixture's server, used to change the user's record directly and to read records back
	/// without going through any screen.
	/// </summary>
	readonly GameServer.Server _server;
	/// <summary>
	/// A field initializer, so the count is taken before the constructor's body runs: exceptions
	/// raised while the constructor returns to Home or cancels a leftover exploration also fail the
	/// test in Dispose.
	/// </summary>
	readonly int _exceptions = Engine.ExceptionCount;

	// Each test starts at Home (a failed one may have left another screen).
	public BattleTests(GameFixture fixture)
	{
		_server = fixture.Server;
		if (Player.CurrentSceneName() != "Home")
			BackHome();
		// An exploration left running by an earlier test makes a later choice of a spot end in an
		// alert (see ASecondSpotIsRefusedWhileExploring), so it is cancelled from the map's
		// exploring state with its alert's first button, and the constructor waits until the user
		// record holds no spot under exploration.
		if (LSHandler.Inst.user.idExploreSpot != 0)
		{
			User.Press(User.Field<MapSpotsExploringState>(OpenMap(), "mapSpotsExploreState"), "TouchCompleteAndCancelButton", (UIButton)null);
			AnswerAlert(0);
			GameFixture.Until(() => LSHandler.Inst.user.idExploreSpot == 0);
			BackHome();
		}
	}

	/// <summary>
	/// Called by xUnit after each test, pass or fail; it fails the test when the engine's exception
	/// count has grown since the field was set.
	/// </summary>
	public void Dispose() { GameFixture.NoExceptionSince(_exceptions); }

	// A row of a table pressed, as a touch on its cell does.
	static void Select(UITableView table, int index)
	{
		// The wait on the scene manager's private loading flag keeps a row chosen right after a
		// scene change from being sent while the new screen is still loading.
		GameFixture.Until(() => !User.Field<bool>(SceneManager.Inst, "_isLoadingScene"));
		User.Select(table, index);
	}

	// The alert shown last; its button of that index pressed.
	static UIAlertView Alert()
	{
		// With no alert shown this gives null, which AnswerAlert and several tests use to wait for
		// an alert to appear or to go.
		UIAlertView[] alerts = Object.FindObjectsOfType<UIAlertView>();
		return alerts.Length == 0 ? null : alerts[alerts.Length - 1];
	}

	static void AnswerAlert(int button)
	{
		// The press is made only once the alert exists and its _isAnimation flag is false, and the
		// method returns only when no alert is left, so the next step sees the screen the answer
		// led to; AnswerAlert(0) presses the first button, AnswerAlert(1) the second.
		GameFixture.Until(() => Alert() != null && !User.Field<bool>(Alert(), "_isAnimation"));
		User.Press(Alert(), "TouchAlertButton", User.Button(button));
		GameFixture.Until(() => Alert() == null);
	}

	static void BackHome()
	{
		// Every alert is hidden and the shown-alert count must reach 0 before Home is loaded, so
		// an alert left open by a failed step is not carried over; WaitFor then blocks until Home
		// is the current scene.
		foreach (UIAlertView alert in Object.FindObjectsOfType<UIAlertView>())
			alert.HideView();
		GameFixture.Until(() => UIAlertView.showAlertViewCount == 0);
		SceneManager.Inst.LoadSceneAsync_Single("Home");
		GameFixture.WaitFor("Home");
	}

	static MapSpotsLogic OpenMap()
	{
		// The home menu's button of index 4 opens the map; its screen is returned once MapSpots is
		// current.
		User.Press(GameFixture.Screen<HomeSceneLogic>(), "TouchHomeMenuButton", User.Button(4) /* HomeMenu.Gate */);
		GameFixture.WaitFor("MapSpots");
		return GameFixture.Screen<MapSpotsLogic>();
	}

	[Fact]
	public void MapShowsTheZonesOfTheAreaAndItsChapters()
	{
		MapSpotsLogic map = OpenMap();
		List<GameObject> zones = User.Field<List<GameObject>>(map, "_zoneObjectList");
		Assert.Single(zones);
		Assert.Equal(101, zones[0].GetComponent<UIView>().marker);
		Assert.Equal("Old road", User.Field<UILabel>(zones[0].GetComponent<MapSpotsZoneObject>(), "ZoneNameLabel").text);

		User.Press(map, "TouchRightButton", (UIButton)null);
		MapSpotsChapterLogic chapters = User.Field<MapSpotsChapterLogic>(map, "chapterLogic");
		UITableView table = User.Field<UITableView>(chapters, "ChapterTableView");
		// The chapter list fills after the right button is pressed, so the test waits for its
		// cell-count delegate to report the single chapter before selecting row 0.
		GameFixture.Until(() => table.countOfCellDelegate(table) == 1);
		Select(table, 0);
		// Choosing chapter 0 stores 1 as the MapSpots entry of the scene data and changes the
		// map's title; both are read back here.
		Assert.Equal(1, LSUIHandler.Inst.dicSceneData["MapSpots"]);
		Assert.Equal("First area", User.Field<UILabel>(map, "MapTitleLabel").text);

		User.Press(map, "TouchBackButton", (UIButton)null);
		GameFixture.WaitFor("Home");
	}

	static ListSpotsLogic OpenZone(MapSpotsLogic map)
	{
		// Always the first zone of the map's list; the spots these tests use, 10101 to 10104, are
		// looked up in it.
		GameObject zone = User.Field<List<GameObject>>(map, "_zoneObjectList")[0];
		User.Press(zone.GetComponent<MapSpotsZoneObject>(), "TouchZoneObject", (UITapGestureRecognizer)null);
		GameFixture.WaitFor("ListSpots");
		return GameFixture.Screen<ListSpotsLogic>();
	}

	// Row of the spot in the zone's list.
	static int SpotRow(ListSpotsLogic spots, int idSpot)
	{
		// FindIndex gives -1 when the spot is not in the zone's data list, so callers count on the
		// spot being listed.
		return User.Field<List<_Datatable.Spot>>(spots, "dataList").FindIndex(s => s.ID == idSpot);
	}

	// From Home: the map, the zone, the spot, the servants to send (by row) and the explore
	// button of their popup; back at the map, the start of the exploration is confirmed.
	static MapSpotsExploringState Explore(int idSpot, params int[] servantRows)
	{
		ListSpotsLogic spots = OpenZone(OpenMap());
		Select(User.Field<UITableView>(spots, "listSpotsTableView"), SpotRow(spots, idSpot));
		GameFixture.WaitFor("Servants");
		ServantsLogic servants = GameFixture.Screen<ServantsLogic>();
		UITableView table = User.Field<UITableView>(servants, "servantsTableView");
		foreach (int row in servantRows)
			Select(table, row);
		// Fewer servants than the exploration slots: the right button goes on.
		if (servantRows.Length < LSHandler.Inst.user.iExploreSlot)
			User.Press(servants, "TouchRightButton", (UIButton)null);
		// When the rows fill every slot the right button is not pressed, yet the popup is awaited
		// all the same: with iExploreSlot of 2, Explore(10101, 0) presses it and Explore(10101, 0,
		// 1) does not.
		ServantsPopupLogic popup = User.Field<ServantsPopupLogic>(servants, "servantPopup");
		GameFixture.Until(() => User.Field<UIView>(popup, "PopUpView").gameObject.activeInHierarchy);
		// The popup's first button starts the exploration; the game returns to MapSpots, where an
		// alert is answered with its first button before the user record is checked for the spot.
		User.Press(popup, "TouchPopUpButton", User.Button(0));
		GameFixture.WaitFor("MapSpots");
		AnswerAlert(0);
		Assert.Equal(idSpot, LSHandler.Inst.user.idExploreSpot);
		// The map's exploring state is returned so that a caller can wait for its rewards popup,
		// pay to finish or cancel.
		return User.Field<MapSpotsExploringState>(GameFixture.Screen<MapSpotsLogic>(), "mapSpotsExploreState");
	}

	[Fact]
	public void SpotsOfAZoneListWithTheirRewards()
	{
		ListSpotsLogic spots = OpenZone(OpenMap());
		UITableView table = User.Field<UITableView>(spots, "listSpotsTableView");
		int row = SpotRow(spots, 10101);
		// Spot 10101 is first in the zone, so its cell is built straight from the table's
		// makeCellDelegate for row 0, without scrolling.
		Assert.Equal(0, row);
		UITableViewListSpotsCell cell = table.makeCellDelegate(table, row).GetComponent<UITableViewListSpotsCell>();
		Assert.Equal("Road gate", User.Field<UILabel>(cell, "SpotNameLabel").text);
		User.Press(cell, "TouchInformationButton", (UIButton)null);
		ItemPopupView rewards = User.Field<ItemPopupView>(spots, "itemPopupView");
		// The popup's reward list stays null until the information button's request has filled it,
		// hence the wait before the ten crystals are looked for.
		GameFixture.Until(() => User.Field<List<LSHandler.Reward>>(rewards, "_rewardList") != null);
		Assert.Contains(User.Field<List<LSHandler.Reward>>(rewards, "_rewardList"), r => r.type == "Crystal" && r.values[0] == "10");

		User.Press(spots, "TouchBackButton", (UIButton)null);
		GameFixture.WaitFor("MapSpots");
		BackHome();
	}

	[Fact]
	public void ExplorationEndsWithTheSpotsRewards()
	{
		// Each servant's experience is copied before the exploration, keyed by uid, so the gain of
		// the one sent can be compared afterwards.
		Dictionary<long, int> exps = LSHandler.Inst.servants.ToDictionary(s => s.Key, s => s.Value.iEXP);
		MapSpotsExploringState exploring = Explore(10101, 0);
		// Single throws unless the explores table holds exactly one entry at this point; its
		// servant's uid is the one whose experience must rise.
		long uidServant = LSHandler.Inst.explores.Values.Single().uidServant;
		// The wait gets a limit of 2000 instead of the default, as the exploration has to run to
		// its end first.
		GameFixture.Until(() => LSHandler.Inst.user.idExploreSpot == 0, 2000);
		MapSpotsRewordPopUp popup = User.Field<UIView>(exploring, "RewordPopUp").GetComponent<MapSpotsRewordPopUp>();
		GameFixture.Until(() => popup.gameObject.activeInHierarchy);
		// Item 71001 must be both among the rewards shown and in the user's items, and the
		// explores table empty once the exploration is over.
		Assert.Contains(LSUIHandler.Inst.rewards, r => r.type == "Item" && r.values[0] == "71001");
		Assert.Contains(LSHandler.Inst.items.Values, i => i.idItem == 71001);
		Assert.True(LSHandler.Inst.servants[uidServant].iEXP > exps[uidServant]);
		Assert.Empty(LSHandler.Inst.explores);
		User.Press(popup, "TouchCloseButton", (UITapGestureRecognizer)null);
		BackHome();
	}

	// An exploration run to its end at the map, its rewards popup closed.
	static void FinishExploration(int idSpot)
	{
		// Used to earn what other tests need: the crystals and item 71001 a run of 10101 gives, or
		// the clearing of a spot without a boss in ReachSpot.
		MapSpotsExploringState exploring = Explore(idSpot, 0);
		GameFixture.Until(() => LSHandler.Inst.user.idExploreSpot == 0, 2000);
		MapSpotsRewordPopUp popup = User.Field<UIView>(exploring, "RewordPopUp").GetComponent<MapSpotsRewordPopUp>();
		GameFixture.Until(() => popup.gameObject.activeInHierarchy);
		User.Press(popup, "TouchCloseButton", (UITapGestureRecognizer)null);
	}

	[Fact]
	public void ExplorationPaidToFinish()
	{
		// Paying to finish costs one crystal, as the pay label shows below; a user without any
		// first earns some from a finished exploration of 10101.
		if (LSHandler.Inst.user.iCrystal < 1)
		{
			FinishExploration(10101);
			BackHome();
		}
		int crystals = LSHandler.Inst.user.iCrystal;
		MapSpotsExploringState exploring = Explore(10101, 0);
		// The label is read until it shows 1, the price at this point of the exploration.
		GameFixture.Until(() => User.Field<UIImageLabel>(exploring, "PayCountLabel").text == "1");
		User.Press(exploring, "TouchPayButton", (UIButton)null);
		AnswerAlert(0);
		GameFixture.Until(() => LSHandler.Inst.user.idExploreSpot == 0 && LSUIHandler.Inst.rewards.Count > 0);
		// Crystals among the rewards of the paid exploration are summed, so the balance must be
		// the start less the one paid plus them: 5 at the start and 10 won give 14.
		int gained = LSUIHandler.Inst.rewards.Where(r => r.type == "Crystal").Sum(r => int.Parse(r.values[0]));
		Assert.Equal(crystals - 1 + gained, LSHandler.Inst.user.iCrystal);
		Assert.Contains(LSUIHandler.Inst.rewards, r => r.type == "Item" && r.values[0] == "71001");
		BackHome();
	}

	[Fact]
	public void ASecondSpotIsRefusedWhileExploring()
	{
		// Explore leaves the exploration running; choosing the same spot again from the zone then
		// brings an alert instead of the servants screen, and its first button returns to the map
		// with the spot unchanged.
		Explore(10101, 0);
		BackHome();
		ListSpotsLogic spots = OpenZone(OpenMap());
		Select(User.Field<UITableView>(spots, "listSpotsTableView"), SpotRow(spots, 10101));
		AnswerAlert(0);
		GameFixture.WaitFor("MapSpots");
		Assert.Equal(10101, LSHandler.Inst.user.idExploreSpot);

		// The exploration is cancelled so the next test does not start with one running.
		User.Press(User.Field<MapSpotsExploringState>(GameFixture.Screen<MapSpotsLogic>(), "mapSpotsExploreState"), "TouchCompleteAndCancelButton", (UIButton)null);
		AnswerAlert(0);
		GameFixture.Until(() => LSHandler.Inst.user.idExploreSpot == 0);
		BackHome();
	}

	// A spot's servants, as many as its exploration slots, picked: the servants popup offers
	// another slot, whose buy button opens the bottom bar's direct shop popup for its key.
	DirectShopPopup ExploreSlotOffered(int crystals)
	{
		// GiveUser sets the user's iCrystal_google field on the server to the given count, and
		// Deliver brings the change into the game before any screen is opened.
		GameFixture.Deliver(_server.GiveUser(LSHandler.Inst.user.uidUser, new Dictionary<string, object> { { "iCrystal_google", crystals } }));
		ListSpotsLogic spots = OpenZone(OpenMap());
		Select(User.Field<UITableView>(spots, "listSpotsTableView"), SpotRow(spots, 10101));
		GameFixture.WaitFor("Servants");
		ServantsLogic servants = GameFixture.Screen<ServantsLogic>();
		// Every slot is filled, so the servants popup opens without the right button, as in
		// Explore; its buy-slot cell is then found by cell type, not at a fixed row.
		for (int row = 0; row < LSHandler.Inst.user.iExploreSlot; row++)
			Select(User.Field<UITableView>(servants, "servantsTableView"), row);
		ServantsPopupLogic popup = User.Field<ServantsPopupLogic>(servants, "servantPopup");
		GameFixture.Until(() => User.Field<UIView>(popup, "PopUpView").gameObject.activeInHierarchy);
		UITableView table = User.Field<UITableView>(popup, "ServantsPopUpTableView");
		int buy = User.Field<List<ServantsInfo>>(popup, "dataList").FindIndex(i => i.cellType == ServantsInfo.CellType.BuyExploreSlot);
		User.Press(table.makeCellDelegate(table, buy).GetComponent<UITableViewBuyExploreSlotCell>(), "TouchBuySlotButton", User.Button(0));
		// The shop popup belongs to the bottom bar rather than the servants screen and is awaited
		// until its view shows.
		DirectShopPopup shop = BottomBar.Inst.directShopPopup;
		GameFixture.UntilShown(User.Field<UIView>(shop, "_thisView"));
		return shop;
	}

	[Fact]
	public void TheDirectShopPopupBuysAnotherExploreSlot()
	{
		// 30 crystals must cover the key; shop entry 13001 gives its price, so with a price of 10,
		// 20 crystals must remain once the slot count has grown by one.
		DirectShopPopup shop = ExploreSlotOffered(30);
		int slots = LSHandler.Inst.user.iExploreSlot;
		User.Press(shop, "TouchBuyCrystalButton", (UIButton)null);
		// The purchase confirmed, the key is used at once; its success told.
		GameFixture.Until(() => Alert() != null && !User.Field<bool>(Alert(), "_isAnimation"));
		User.Press(Alert(), "TouchAlertButton", User.Button(0));
		GameFixture.Until(() => LSHandler.Inst.user.iExploreSlot == slots + 1);
		Assert.Equal(30 - Datatable.Inst.dtItemShop[13001].Price_Crystal, LSHandler.Inst.user.iCrystal);
		// The last alert is answered before the test goes home.
		AnswerAlert(0);
		BackHome();
	}

	[Fact]
	public void TheDirectShopPopupRefusesAPurchaseWithoutTheCrystals()
	{
		// The crystals held at the start are kept, since ExploreSlotOffered(0) sets them to 0; the
		// last line gives them back for the tests that follow.
		int crystals = LSHandler.Inst.user.iCrystal;
		DirectShopPopup shop = ExploreSlotOffered(0);
		int slots = LSHandler.Inst.user.iExploreSlot;
		User.Press(shop, "TouchBuyCrystalButton", (UIButton)null);
		// With 0 crystals the buy press shows the not-enough-crystal alert at once, recognized by
		// its title from the UI text table; its second button is then pressed and the slot count
		// must be unchanged.
		Assert.Equal(DatatableManager.GetUIText(UIText.SHOP_ALERT_NOTENOUGHCRYSTAL), Alert().titleLabel.text);
		AnswerAlert(1);
		Assert.Equal(slots, LSHandler.Inst.user.iExploreSlot);
		User.Press(shop, "TouchCloseButton", (UIButton)null);
		GameFixture.Until(() => !User.Field<UIView>(shop, "_thisView").gameObject.activeSelf);
		BackHome();
		GameFixture.Deliver(_server.GiveUser(LSHandler.Inst.user.uidUser, new Dictionary<string, object> { { "iCrystal_google", crystals } }));
	}

	[Fact]
	public void ExplorationCancels()
	{
		MapSpotsExploringState exploring = Explore(10101, 0);
		// The cancel is confirmed with the alert's first button; the spot under exploration
		// returns to 0 and no exploration record may be left.
		User.Press(exploring, "TouchCompleteAndCancelButton", (UIButton)null);
		AnswerAlert(0);
		GameFixture.Until(() => LSHandler.Inst.user.idExploreSpot == 0);
		Assert.Empty(LSHandler.Inst.explores);
		BackHome();
	}

	[Fact]
	public void ExplorationWithNoServantIsNotSent()
	{
		ListSpotsLogic spots = OpenZone(OpenMap());
		Select(User.Field<UITableView>(spots, "listSpotsTableView"), SpotRow(spots, 10101));
		GameFixture.WaitFor("Servants");
		// The right button is pressed with no servant chosen; RunUntil with a condition that never
		// holds simply runs the engine to its limit of 60, after which nothing may have been sent
		// and Servants must still be current.
		User.Press(GameFixture.Screen<ServantsLogic>(), "TouchRightButton", (UIButton)null);
		Engine.RunUntil(() => false, 60);
		Assert.Equal(0, LSHandler.Inst.user.idExploreSpot);
		Assert.Equal("Servants", Player.CurrentSceneName());
		BackHome();
	}

	// The user's spot moved on to the given one of the first zone, clearing the spots before it.
	static void ReachSpot(int idSpot)
	{
		// The loop ends only when the user's spot reaches idSpot, so each pass must clear the
		// current spot and move it on: a spot whose Boss entry is "0" by an exploration, any other
		// by meeting its boss and winning. When the spot is already reached or passed nothing
		// runs.
		while (LSHandler.Inst.user.idSpot < idSpot)
		{
			if (Datatable.Inst.dtSpot[LSHandler.Inst.user.idSpot].Boss == "0")
				FinishExploration(LSHandler.Inst.user.idSpot);
			else
			{
				// MeetBoss calls ReachSpot again with the current spot, which returns at once
				// because the loop's condition is already false for it.
				FightWithSquad(MeetBoss(LSHandler.Inst.user.idSpot));
				WinThrough();
			}
			BackHome();
		}
	}

	// An exploration of a spot with a boss, to the end: the boss's feed opens for battle.
	static ReadyForBattleLogic MeetBoss(int idSpot)
	{
		// ReachSpot first makes the spot the user's current one; closing the rewards popup at the
		// end of the exploration then leads to ReadyForBattle, the boss's feed.
		ReachSpot(idSpot);
		MapSpotsExploringState exploring = Explore(idSpot, 0);
		GameFixture.Until(() => LSHandler.Inst.user.idExploreSpot == 0, 2000);
		MapSpotsRewordPopUp popup = User.Field<UIView>(exploring, "RewordPopUp").GetComponent<MapSpotsRewordPopUp>();
		GameFixture.Until(() => popup.gameObject.activeInHierarchy);
		User.Press(popup, "TouchCloseButton", (UITapGestureRecognizer)null);
		// ReadyForBattle gets a longer limit (900) than WaitFor's default.
		GameFixture.WaitFor("ReadyForBattle", 900);
		return GameFixture.Screen<ReadyForBattleLogic>();
	}

	// The first squad sent to the fight; when it is empty the user's first servant is put in it,
	// as the team screen ([servants]) saves a team.
	static void FightWithSquad(ReadyForBattleLogic ready, bool fought = true)
	{
		// The squad counts as empty when none of its uids is a servant the user holds, whether
		// they are 0 or belong to servants no longer held; then its first place gets the first
		// servant key of the dictionary.
		if (!LSUIHandler.Inst.clientData.squads[0].Any(uid => LSHandler.Inst.servants.ContainsKey(uid)))
			LSUIHandler.Inst.clientData.squads[0][0] = LSHandler.Inst.servants.Keys.First();
		// The team-select button lists the squads in the main table; row 0 is the first squad,
		// whose selection starts the fight.
		User.Press(ready, "TouchTeamSelectButton", (UIButton)null);
		Select(User.Field<UITableView>(ready, "mainTableView"), 0);
		// fought is false when the fight is expected not to start, as when the magic points run
		// short and their regain popup opens instead.
		if (fought)
			GameFixture.WaitFor("Battle");
	}

	// The battle played out and its result screens skipped, as far as the screen it leads to.
	static void WinThrough()
	{
		BattleLogic battle = GameFixture.Screen<BattleLogic>();
		// The battle plays by itself; the test only waits, with a limit of 3000, for it to stop,
		// and requires a win.
		GameFixture.Until(() => !battle.battleManager.isPlay, 3000);
		Assert.True(battle.battleManager.isWin);
		// At most 20 rounds: each skips a won card if one is shown, else presses whatever handler
		// the skip button's touch-up action names at that moment, then lets time pass; the named
		// handler changes as the result screens go on, and an empty name means nothing to press
		// yet.
		for (int i = 0; i < 20 && Player.CurrentSceneName() == "Battle"; i++)
		{
			// A card won is shown by its player: a tap goes past it.
			ServantCardGetPlayer card = battle.GetComponentInChildren<ServantCardGetPlayer>();
			UIControlAction action = battle.skipButton.GetComponents<UIControlAction>().First(a => a.eventType == UIControl.UIControlEvent.TouchUpInside);
			if (card != null)
				card.Skip();
			else if (!string.IsNullOrEmpty(action.methodName))
				User.Press(battle, action.methodName, battle.skipButton);
			Engine.RunUntil(() => false, 60);
		}
		// If the battle led to a story, it is read through as well, so the caller lands on the
		// screen after it.
		Assert.NotEqual("Battle", Player.CurrentSceneName());
		if (Player.CurrentSceneName() == "StoryPlayer")
			ReadStory();
	}

	// The story shown read to its end, a tap a line.
	static void ReadStory()
	{
		ScenarioManager story = User.Field<ScenarioManager>(GameFixture.Screen<StoryPlayerLogic>(), "_scenarioManager");
		// At most 50 taps, each followed by time for the next line; a story still open after them
		// fails the assertion.
		for (int i = 0; i < 50 && Player.CurrentSceneName() == "StoryPlayer"; i++)
		{
			User.Press(story, "TapNextView", (UITapGestureRecognizer)null);
			Engine.RunUntil(() => false, 30);
		}
		Assert.NotEqual("StoryPlayer", Player.CurrentSceneName());
	}

	static string StoryLine(ScenarioManager story)
	{
		// The line shown is read from the scenario manager's private current story text.
		return User.Field<_Datatable.StoryText>(story, "_currentStoryText").Text;
	}

	static LibraryLogic OpenLibrary()
	{
		// The home menu's button of index 6 opens the library.
		User.Press(GameFixture.Screen<HomeSceneLogic>(), "TouchHomeMenuButton", User.Button(6) /* HomeMenu.Library */);
		GameFixture.WaitFor("Library");
		return GameFixture.Screen<LibraryLogic>();
	}

	[Fact]
	public void TheLibraryMenuOpensItsScreens()
	{
		LibraryLogic library = OpenLibrary();
		// Library buttons 0 to 3 and the scene each must open; each time the scene manager's
		// BackSceneAsync, not a screen button, returns to Library.
		foreach (var menu in new[] { (0, "Album"), (1, "CollectMission"), (2, "StoryList"), (3, "SubStoryList") })
		{
			User.Press(library, "TouchLibraryButton", User.Button(menu.Item1));
			GameFixture.WaitFor(menu.Item2);
			SceneManager.Inst.BackSceneAsync();
			GameFixture.WaitFor("Library");
		}
		User.Press(library, "TouchBackButton", (UIButton)null);
		GameFixture.WaitFor("Home");
	}

	[Fact]
	public void TheLibraryRankingWithNoMileageIsRefused()
	{
		LibraryLogic library = OpenLibrary();
		// Button 5 of the library gives an alert instead of a scene.
		User.Press(library, "TouchLibraryButton", User.Button(5));
		GameFixture.Until(() => Alert() != null);
		// No one has points in the mileage event yet.
		Assert.Equal(DatatableManager.GetUIText(UIText.RANKING_ALERT_EMPTY_RANK), Alert().titleLabel.text);
		AnswerAlert(0);
		Assert.Equal("Library", Player.CurrentSceneName());
		BackHome();
	}

	[Fact]
	public void AStoryOfTheListIsPlayedLineByLineAndSkipped()
	{
		// Reaching spot 10104 must leave the client's storyID at 200000, so the story list holds a
		// story to play; the row chosen is the first whose cell is a story cell, passing over rows
		// of another cell type.
		ReachSpot(10104);
		Assert.Equal(200000, LSHandler.Inst.clientData.storyID);
		OpenLibrary();
		User.Press(GameFixture.Screen<LibraryLogic>(), "TouchLibraryButton", User.Button(2));
		GameFixture.WaitFor("StoryList");
		StoryListLogic list = GameFixture.Screen<StoryListLogic>();
		UITableView table = User.Field<UITableView>(list, "_storyListTableView");
		int row = Enumerable.Range(0, table.countOfCellDelegate(table)).First(i => table.makeCellDelegate(table, i).GetComponent<UITableViewStoryListCell>() != null);
		Select(table, row);
		GameFixture.WaitFor("StoryPlayer");
		ScenarioManager story = User.Field<ScenarioManager>(GameFixture.Screen<StoryPlayerLogic>(), "_scenarioManager");
		// The first line and, after one tap, the second are read back; the skip button then
		// returns to the list.
		Assert.Equal("The crossing", StoryLine(story));
		User.Press(story, "TapNextView", (UITapGestureRecognizer)null);
		Assert.Equal("The road is open again.", StoryLine(story));
		User.Press(story, "TouchSkipButton", (UIButton)null);
		GameFixture.WaitFor("StoryList");
		BackHome();
	}

	// The side stories, the first one opened (unlocked once) and played.
	static ScenarioManager PlaySideStory()
	{
		OpenLibrary();
		User.Press(GameFixture.Screen<LibraryLogic>(), "TouchLibraryButton", User.Button(3));
		GameFixture.WaitFor("SubStoryList");
		SubStoryListLogic list = GameFixture.Screen<SubStoryListLogic>();
		UITableView table = User.Field<UITableView>(list, "_subStoryListTableView");
		// Side story 1 is unlocked by a first selection: the test waits for its record and for the
		// first shown cell to be OPEN, or for no cells at all, and a second selection plays it;
		// once unlocked, one selection is enough.
		if (!LSHandler.Inst.substorys.ContainsKey(1))
		{
			Select(table, 0);
			GameFixture.Until(() => LSHandler.Inst.substorys.ContainsKey(1));
			GameFixture.Until(() => table.showCells.Count == 0 || table.showCells[0].cellObject.GetComponent<UITableViewSubStoryListCell>().getCellState == UITableViewSubStoryListCell.CellState.OPEN);
		}
		Select(table, 0);
		GameFixture.WaitFor("StoryPlayer");
		return User.Field<ScenarioManager>(GameFixture.Screen<StoryPlayerLogic>(), "_scenarioManager");
	}

	[Fact]
	public void ASideStoryIsUnlockedPlayedAndGoesToItsScene()
	{
		ScenarioManager story = PlaySideStory();
		Assert.True(LSHandler.Inst.substorys.ContainsKey(1));
		Assert.Equal("A quiet afternoon in the library.", StoryLine(story));
		// Two taps end this story, after which the game goes to Library rather than back to the
		// list.
		User.Press(story, "TapNextView", (UITapGestureRecognizer)null);
		User.Press(story, "TapNextView", (UITapGestureRecognizer)null);
		GameFixture.WaitFor("Library");
		BackHome();
	}

	[Fact]
	public void AStoryIsLeftByTheBackButton()
	{
		PlaySideStory();
		// The scene manager's private back-button delegate is read and called directly; it must
		// lead back to SubStoryList.
		User.Field<SceneManager.BackButtonDelegateMethod>(SceneManager.Inst, "_backButtonDelegate")();
		GameFixture.WaitFor("SubStoryList");
		BackHome();
	}

	[Fact]
	public void ASideStoryWhoseServantsAreMissingStaysClosed()
	{
		OpenLibrary();
		User.Press(GameFixture.Screen<LibraryLogic>(), "TouchLibraryButton", User.Button(3));
		GameFixture.WaitFor("SubStoryList");
		SubStoryListLogic list = GameFixture.Screen<SubStoryListLogic>();
		// Row 1 is side story 2, whose servants the user lacks: no unlock follows, and the list
		// screen records the missing servant, here only 10003000.
		Select(User.Field<UITableView>(list, "_subStoryListTableView"), 1);
		Engine.RunUntil(() => false, 30);
		Assert.False(LSHandler.Inst.substorys.ContainsKey(2));
		Assert.Equal(new System.Collections.Generic.List<int> { 10003000 }, User.Field<List<int>>(list, "_collectionList"));
		Assert.Equal("SubStoryList", Player.CurrentSceneName());
		BackHome();
	}

	[Fact]
	public void ABattleFeedIsFoughtWithASquad()
	{
		ReadyForBattleLogic ready = MeetBoss(10103);
		LSHandler.FeedBattle feed = User.Field<LSHandler.FeedBattle>(ready, "_feedBattle");
		// The boss of 10103 is met as feed enemy 71001; the counts of servants and magic points
		// are kept to be compared after the fight.
		Assert.Equal("71001", feed.idEnemy);
		int servants = LSHandler.Inst.servants.Count;
		long mp = LSHandler.Inst.user.iMPCur;
		FightWithSquad(ready);
		Assert.Equal("rst", LSUIHandler.Inst.battleData.turns[0].type);
		// Starting the fight costs one magic point, and the first turn of the battle data has type
		// rst.
		Assert.Equal(mp - 1, LSHandler.Inst.user.iMPCur);
		WinThrough();
		// After the win the feed is gone and one more servant is held, the card skipped in
		// WinThrough.
		Assert.False(LSHandler.Inst.feeds.ContainsKey(feed.uidFeed));
		Assert.Equal(servants + 1, LSHandler.Inst.servants.Count);
		BackHome();
	}

	[Fact]
	public void AFightShortOfMagicPointsOpensTheirRegainAndThenGoesOn()
	{
		ReadyForBattleLogic ready = MeetBoss(10103);
		_Datatable.ItemShop shop = Datatable.Inst.dtItemShop[GameSetting.Inst.RegainMPItemShopID];
		// The server sets the magic points to 0 as of the server time and adds exactly the regain
		// price in crystals, so paying for the instant regain must leave the balance as it was: 7
		// crystals and a price of 5 give 12 before paying and 7 after.
		int crystals = LSHandler.Inst.user.iCrystal;
		// The points spent elsewhere and crystals earned, as the server sets them.
		GameFixture.Deliver(_server.GiveUser(LSHandler.Inst.user.uidUser, new Dictionary<string, object>
		{
			{ "iMP", 0 }, { "iMPSync", LSHandler.Inst.serverTime }, { "iCrystal_google", LSHandler.Inst.user.iCrystal + shop.Price_Crystal },
		}));
		// The fight does not start: the regain popup for magic points shows over ReadyForBattle.
		FightWithSquad(ready, false);
		RegainPopupView regain = BottomBar.Inst.regainPopView;
		Assert.True(User.Field<UIView>(regain, "regainPopupView").gameObject.activeSelf);
		Assert.Equal(DatatableManager.GetUIText(UIText.REGAIN_POPUPVIEW_TITLE_MP), User.Field<UILabel>(regain, "titleLabel").text);
		Assert.Equal("ReadyForBattle", Player.CurrentSceneName());
		User.Press(regain, "TouchInstantRegainButton", (UIButton)null);
		AnswerAlert(0);
		// The wait ends when the points are back to at least 10 and the popup has closed; the
		// second FightWithSquad then starts the fight.
		GameFixture.Until(() => LSHandler.Inst.user.iMPCur >= 10 && !User.Field<UIView>(regain, "regainPopupView").gameObject.activeSelf);
		Assert.Equal(crystals, LSHandler.Inst.user.iCrystal);
		FightWithSquad(ready);
		WinThrough();
		BackHome();
	}

	[Fact]
	public void ABossFeedIsFoughtWithAnAllianceAndItsRewardTaken()
	{
		ReadyForBattleLogic ready = MeetBoss(10102);
		LSHandler.FeedBattle feed = User.Field<LSHandler.FeedBattle>(ready, "_feedBattle");
		// The boss feed of 10102 is at level 5; when no alliance line has a member, the first
		// servant is put in the first place of the first line.
		Assert.Equal(5, feed.enemyLevel);
		List<long[]> alliance = LSUIHandler.Inst.clientData.alliance[0];
		if (LSUIHandler.Inst.CountAllianceLine() == 0)
			alliance[0][0] = LSHandler.Inst.servants.Keys.First();
		User.Press(ready, "TouchAllianceSelectButton", (UIButton)null);
		Select(User.Field<UITableView>(ready, "mainTableView"), 0);
		GameFixture.WaitFor("Battle");
		// The boss fell in this fight: its reward was taken with it (the boss's card).
		Assert.Contains(LSUIHandler.Inst.battleData.rewards, r => r.category == "feed" && r.type == "Servant");
		WinThrough();
		Assert.False(LSHandler.Inst.feeds.ContainsKey(feed.uidFeed));
		BackHome();
	}

	[Fact]
	public void TheBattleReportListsWhoFought()
	{
		ReadyForBattleLogic ready = MeetBoss(10104);
		LSHandler.FeedBattle feed = User.Field<LSHandler.FeedBattle>(ready, "_feedBattle");
		FightWithSquad(ready);
		BattleLogic battle = GameFixture.Screen<BattleLogic>();
		GameFixture.Until(() => !battle.battleManager.isPlay, 3000);
		// This fight is expected to be lost, so no card shows and only the skip button's handlers
		// are pressed; the game then returns to ReadyForBattle with the feed still open.
		Assert.False(battle.battleManager.isWin);
		for (int i = 0; i < 20 && Player.CurrentSceneName() == "Battle"; i++)
		{
			UIControlAction action = battle.skipButton.GetComponents<UIControlAction>().First(a => a.eventType == UIControl.UIControlEvent.TouchUpInside);
			if (!string.IsNullOrEmpty(action.methodName))
				User.Press(battle, action.methodName, battle.skipButton);
			Engine.RunUntil(() => false, 60);
		}
		GameFixture.WaitFor("ReadyForBattle");
		ready = GameFixture.Screen<ReadyForBattleLogic>();
		User.Press(ready, "TouchBattleReportButton", (UIButton)null);
		// The report list is filled after the button press, hence the wait for a first entry.
		GameFixture.Until(() => User.Field<System.Collections.IList>(ready, "_battleReportList").Count > 0);
		var report = (ReadyForBattleLogic.BattleReport)User.Field<System.Collections.IList>(ready, "_battleReportList")[0];
		Assert.Equal(LSHandler.Inst.user.uidUser, report.uidFriend);
		Assert.True(report.totalDamage > 0);
		// The first report is the user's own, and the boss's HP left is its maximum less that
		// damage: a maximum of 100 and 30 dealt leave 70.
		Assert.Equal(feed.enemyMaxHP - report.totalDamage, feed.enemyCurrentHP);
		BackHome();
	}

	[Fact]
	public void TheBossLevelIsLoweredForCrystals()
	{
		ReachSpot(10104);
		// The crystal check comes after ReachSpot, so crystals spent or earned on the way are
		// counted before MeetBoss.
		if (LSHandler.Inst.user.iCrystal < 1)
		{
			FinishExploration(10101);
			BackHome();
		}
		ReadyForBattleLogic ready = MeetBoss(10104);
		LSHandler.FeedBattle feed = User.Field<LSHandler.FeedBattle>(ready, "_feedBattle");
		int crystals = LSHandler.Inst.user.iCrystal;
		// The first button shows the level-down choice, the second asks for it; the alert's first
		// button confirms.
		User.Press(ready, "TouchShowLvDownButton", (UIButton)null);
		User.Press(ready, "TouchDownLvButton", (UIButton)null);
		AnswerAlert(0);
		GameFixture.Until(() => feed.enemyLevel == GameSetting.Inst.BossChangedLv);
		// The boss's level becomes BossChangedLv and its cost is taken: 20 crystals and a cost of
		// 5 leave 15; the level label shows the new level.
		Assert.Equal(crystals - GameSetting.Inst.BossChangedLvCostCrystal, LSHandler.Inst.user.iCrystal);
		Assert.Equal(GameSetting.Inst.BossChangedLv.ToString(), User.Field<UIImageLabel>(ready, "currentLvImageLabel").text);
		BackHome();
	}

	[Fact]
	public void ABattleFeedIsGivenUp()
	{
		ReadyForBattleLogic ready = MeetBoss(10103);
		LSHandler.FeedBattle feed = User.Field<LSHandler.FeedBattle>(ready, "_feedBattle");
		// Giving up removes the feed from the user's records and leaves ReadyForBattle.
		User.Press(ready, "TouchRemoveButton", (UIButton)null);
		GameFixture.Until(() => !LSHandler.Inst.feeds.ContainsKey(feed.uidFeed));
		GameFixture.Until(() => Player.CurrentSceneName() != "ReadyForBattle");
		BackHome();
	}

	[Fact]
	public void ABattleWithNoSquadIsNotFought()
	{
		ReadyForBattleLogic ready = MeetBoss(10103);
		long[] squad = LSUIHandler.Inst.clientData.squads[0];
		// The squad is changed in place, as squads[0] is the array the client data holds, so a
		// copy is kept and written back before the feed is given up; without it later tests would
		// find squad 0 empty.
		long[] kept = (long[])squad.Clone();
		for (int i = 0; i < squad.Length; i++)
			squad[i] = 0;
		User.Press(ready, "TouchTeamSelectButton", (UIButton)null);
		Select(User.Field<UITableView>(ready, "mainTableView"), 0);
		Engine.RunUntil(() => false, 60);
		Assert.Equal("ReadyForBattle", Player.CurrentSceneName());
		kept.CopyTo(squad, 0);
		User.Press(ready, "TouchRemoveButton", (UIButton)null);
		BackHome();
	}

	[Fact]
	public void ABattleIsSkippedToItsResultWithTheExperienceGained()
	{
		FightWithSquad(MeetBoss(10103));
		BattleLogic battle = GameFixture.Screen<BattleLogic>();
		// The battle manager's private state is read by name until the user's turn comes; at that
		// point the skip button's touch-up action must be TouchBattleSkip.
		GameFixture.Until(() => User.Field<object>(battle.battleManager, "_currentState").ToString() == "UserAttack", 600);
		UIControlAction action = battle.skipButton.GetComponents<UIControlAction>().First(a => a.eventType == UIControl.UIControlEvent.TouchUpInside);
		Assert.Equal("TouchBattleSkip", action.methodName);
		User.Press(battle, action.methodName, battle.skipButton);
		// The press switches the state to Skip at once, before any time passes.
		Assert.Equal("Skip", User.Field<object>(battle.battleManager, "_currentState").ToString());
		GameFixture.Until(() => !battle.battleManager.isPlay, 600);
		Assert.True(battle.battleManager.isWin);
		// The skipped battle still ends in a win, with some experience gained.
		Assert.Contains(User.Field<List<int>>(battle, "gainExpList"), exp => exp > 0);
		WinThrough();
		BackHome();
	}

	static UITableViewCollectMissionCell MissionCell(CollectMissionLogic missions, int idMission)
	{
		UITableView table = User.Field<UITableView>(missions, "collectMissionTableView");
		// The row is found by mission ID in the screen's data list and its cell built straight
		// from the table's delegate; a missing ID would give row -1.
		int row = User.Field<List<CollectMissionData>>(missions, "dataList").FindIndex(d => d.collectMission.ID == idMission);
		return table.makeCellDelegate(table, row).GetComponent<UITableViewCollectMissionCell>();
	}

	static CollectMissionLogic OpenCollectMissions()
	{
		OpenLibrary();
		User.Press(GameFixture.Screen<LibraryLogic>(), "TouchLibraryButton", User.Button(1));
		GameFixture.WaitFor("CollectMission");
		return GameFixture.Screen<CollectMissionLogic>();
	}

	[Fact]
	public void ACollectionMissionOfServantsHeldIsClaimed()
	{
		ReachSpot(10104);
		// After reaching spot 10104 the user must hold servant 71001000, and mission 1 must be
		// ACTIVE; claiming it adds 5 crystals and turns it CLEAR.
		Assert.Contains(LSHandler.Inst.servants.Values, s => s.idServant == 71001000);
		int crystals = LSHandler.Inst.user.iCrystal;
		CollectMissionLogic missions = OpenCollectMissions();
		Assert.Equal(CollectMissionState.ACTIVE, User.Field<List<CollectMissionData>>(missions, "dataList").First(d => d.collectMission.ID == 1).collectMissionState);
		User.Press(MissionCell(missions, 1), "TouchGetRewardButton", User.Button(0));
		GameFixture.Until(() => LSHandler.Inst.collects.ContainsKey(1));
		Assert.Equal(crystals + 5, LSHandler.Inst.user.iCrystal);
		GameFixture.Until(() => User.Field<List<CollectMissionData>>(missions, "dataList").First(d => d.collectMission.ID == 1).collectMissionState == CollectMissionState.CLEAR);
		BackHome();
	}

	[Fact]
	public void ACollectionMissionOfServantsMissingIsNotClaimed()
	{
		CollectMissionLogic missions = OpenCollectMissions();
		// Not all of mission 2's servants are held: its claim brings an alert and no collect
		// record.
		User.Press(MissionCell(missions, 2), "TouchGetRewardButton", User.Button(0));
		AnswerAlert(0);
		Assert.False(LSHandler.Inst.collects.ContainsKey(2));
		BackHome();
	}

	// The album's entry of a servant (the cell of its row).
	static AlbumCell AlbumEntry(AlbumLogic album, int idServant)
	{
		UITableView table = User.Field<UITableView>(album, "albumTableView");
		System.Collections.IList rows = User.Field<System.Collections.IList>(album, "albumDataList");
		// Rows whose cell is not an album cell are passed over; within a row only active entries
		// count, and an entry with no servant fails the ID test through the null check. Gives null
		// when no entry shows the servant.
		for (int i = 0; i < rows.Count; i++)
		{
			UITableViewAlbumCell cell = table.makeCellDelegate(table, i).GetComponent<UITableViewAlbumCell>();
			if (cell == null)
				continue;
			foreach (AlbumCell entry in User.Field<List<AlbumCell>>(cell, "albumCellList"))
				if (entry.gameObject.activeSelf && User.Field<__Datatable.Servant>(entry, "servant")?.ID == idServant)
					return entry;
		}
		return null;
	}

	static AlbumLogic OpenAlbum()
	{
		OpenLibrary();
		User.Press(GameFixture.Screen<LibraryLogic>(), "TouchLibraryButton", User.Button(0));
		GameFixture.WaitFor("Album");
		return GameFixture.Screen<AlbumLogic>();
	}

	[Fact]
	public void TheAlbumShowsAServantMetWithItsCardsInfoAndVoice()
	{
		AlbumLogic album = OpenAlbum();
		// The sort popup's confirm handler is called directly with rarity, ascending; the data
		// list must then hold at least one row of type Title.
		User.Press(album, "TouchConfirmButton", 0, (int)PopupSorter.ALBUM_RARITY, FilterRightCheckButton.CheckBoxState.Asc);
		Assert.Contains(User.Field<System.Collections.IList>(album, "albumDataList").Cast<object>(), d => d.GetType().GetField("type").GetValue(d).ToString() == "Title");
		AlbumCell entry = AlbumEntry(album, 10001000);
		// Servant 10001000 has been met, so its entry is open, and a tap opens AlbumDetail, where
		// its first bookmark is enabled.
		Assert.True(User.Field<bool>(entry, "isOpen"));
		User.Press(entry, "TouchAlbumCell", (UITapGestureRecognizer)null);
		GameFixture.WaitFor("AlbumDetail");
		AlbumDetailLogic detail = GameFixture.Screen<AlbumDetailLogic>();
		Assert.False(User.Field<List<UIButton>>(detail, "bookmarkButtonList")[0].isDisabled);
		User.Press(detail, "TouchBookMark", User.Button(0));
		UIView info = User.Field<UIView>(detail, "InformationView");
		float x = info.transform.localPosition.x;
		User.Press(detail, "TouchMoreButton", (UIButton)null);
		// The more button moves the information view sideways; the test waits until its x differs
		// from the value kept before.
		GameFixture.Until(() => info.transform.localPosition.x != x);
		User.Press(detail, "TouchVoiceButton", (UIButton)null);
		Assert.Equal("Pleased to meet you.", User.Field<UILabel>(detail, "subTitleLabel").text);
		User.Press(detail, "TouchBackButton");
		GameFixture.WaitFor("Album");
		BackHome();
	}

	[Fact]
	public void AServantNotMetStaysClosedInTheAlbum()
	{
		AlbumLogic album = OpenAlbum();
		// Servant 10005000 has not been met: its entry is closed and a tap leaves Album current.
		AlbumCell entry = AlbumEntry(album, 10005000);
		Assert.False(User.Field<bool>(entry, "isOpen"));
		User.Press(entry, "TouchAlbumCell", (UITapGestureRecognizer)null);
		Engine.RunUntil(() => false, 30);
		Assert.Equal("Album", Player.CurrentSceneName());
		BackHome();
	}

	static LessonSceneSubLogic OpenLessonGrades()
	{
		User.Press(GameFixture.Screen<HomeSceneLogic>(), "TouchHomeMenuButton", User.Button(3) /* HomeMenu.Class */);
		GameFixture.WaitFor("Lesson");
		// The lesson button of index 71 is lesson kind 71, the one every lesson test here uses.
		User.Press(GameFixture.Screen<LessonSceneLogic>(), "TouchLessonButton", User.Button(71));
		GameFixture.WaitFor("SelectLesson");
		return GameFixture.Screen<LessonSceneSubLogic>();
	}

	static List<int> LessonRows(LessonSceneSubLogic grades)
	{
		return User.Field<List<LessonListDataType>>(grades, "dataList").Select(d => d.idLesson).ToList();
	}

	// The lesson of the user's grade, open and ready to play.
	internal static PlayLessonLogic OpenCurrentLesson()
	{
		LessonSceneSubLogic grades = OpenLessonGrades();
		int grade = LSHandler.Inst.GetLesson(71).iGrade;
		// The sub-lesson played is the highest ID of kind 71 whose grade is not above the user's:
		// with grade 2 and rows 7101 and 7102 of grades 1 and 2, 7102. Max throws when no row
		// qualifies.
		int idLessonSub = Datatable.Inst.dtLessonSubList.Values.Where(l => l.LessonType == 71 && l.Grade <= grade).Max(l => l.ID);
		Select(User.Field<UITableView>(grades, "lessonTableView"), LessonRows(grades).IndexOf(idLessonSub));
		GameFixture.WaitFor("PlayLesson");
		PlayLessonLogic play = GameFixture.Screen<PlayLessonLogic>();
		// Play is not pressed before the screen's private enable flag turns true.
		GameFixture.Until(() => User.Field<bool>(play, "_isEnablePlayLesson"));
		return play;
	}

	[Fact]
	public void LessonsListTheirKindsAndTheGradesReached()
	{
		User.Press(GameFixture.Screen<HomeSceneLogic>(), "TouchHomeMenuButton", User.Button(3) /* HomeMenu.Class */);
		GameFixture.WaitFor("Lesson");
		UIViewContainer kinds = User.Field<UIViewContainer>(GameFixture.Screen<LessonSceneLogic>(), "viewContainer");
		// The first lesson kind's button must be titled Magic basics.
		Assert.Equal("Magic basics", User.Field<UIButton>(kinds.GetShowView(0), "_menuButton").GetTitle(UIControl.UIControlState.Normal));
		BackHome();

		LessonSceneSubLogic grades = OpenLessonGrades();
		List<int> rows = LessonRows(grades);
		Assert.Contains(7101, rows);
		// A grade above the user's is not listed.
		Assert.Equal(LSHandler.Inst.GetLesson(71).iGrade >= 2, rows.Contains(7102));
		BackHome();
	}

	[Fact]
	public void ALessonGradeIsPlayed()
	{
		PlayLessonLogic play = OpenCurrentLesson();
		LSHandler.Lesson lesson = LSHandler.Inst.GetLesson(71);
		// Grade, level and repeat are packed into one number only to notice a change: grade 1,
		// level 2, repeat 3 give 123; any step of a play changes it as long as level and repeat
		// stay below 10.
		int progress = lesson.iGrade * 100 + lesson.iLV * 10 + lesson.iRepeat;
		long ap = LSHandler.Inst.user.iAPCur;
		long exp = LSHandler.Inst.user.iEXP;
		User.Press(play, "TouchPlayButton", (UIButton)null);
		GameFixture.Until(() => lesson.iGrade * 100 + lesson.iLV * 10 + lesson.iRepeat != progress);
		// One play costs one action point and gives one experience; the last wait lets the play
		// finish or the screen change before going home.
		Assert.Equal(ap - 1, LSHandler.Inst.user.iAPCur);
		Assert.Equal(exp + 1, LSHandler.Inst.user.iEXP);
		GameFixture.Until(() => Player.CurrentSceneName() != "PlayLesson" || User.Field<bool>(play, "_isEnablePlayLesson"), 900);
		BackHome();
	}

	[Fact]
	public void AutoPlayPlaysTheGradeToItsEnd()
	{
		PlayLessonLogic play = OpenCurrentLesson();
		int grade = LSHandler.Inst.GetLesson(71).iGrade;
		int crystals = LSHandler.Inst.user.iCrystal;
		User.Press(play, "TouchAutoPlayButton", (UIButton)null);
		// The grade's lines are played until it is complete: its reward shows, then the grades again.
		for (int i = 0; i < 20 && LSHandler.Inst.GetLesson(71).iGrade == grade; i++)
		{
			// Each round runs until the grade changes or the item popup shows, then hides the
			// popup; after at most 20 rounds the grade must be one higher.
			Engine.RunUntil(() => LSHandler.Inst.GetLesson(71).iGrade != grade || User.Field<ItemPopupView>(User.Field<LessonPlayer>(play, "lessonPlayer"), "_itemPopupView").isShow, 300);
			ItemPopupView shown = User.Field<ItemPopupView>(User.Field<LessonPlayer>(play, "lessonPlayer"), "_itemPopupView");
			if (shown.isShow)
				shown.Hide();
		}
		Assert.Equal(grade + 1, LSHandler.Inst.GetLesson(71).iGrade);
		// Completing grade 1 must pay 3 crystals.
		if (grade == 1)
			Assert.Equal(crystals + 3, LSHandler.Inst.user.iCrystal);
		// Up to 10 more rounds hide any popup still shown until the game leaves PlayLesson for
		// SelectLesson.
		for (int i = 0; i < 10 && Player.CurrentSceneName() == "PlayLesson"; i++)
		{
			ItemPopupView shown = User.Field<ItemPopupView>(User.Field<LessonPlayer>(play, "lessonPlayer"), "_itemPopupView");
			if (shown.isShow)
				shown.Hide();
			Engine.RunUntil(() => false, 60);
		}
		GameFixture.WaitFor("SelectLesson");
		BackHome();
	}

	[Fact]
	public void AClassmateMetInALessonIsAskedToBeAFriend()
	{
		var classmate = new Peer();
		// A second user made through Peer gets a servant, a greeting and a play of lesson kind 71
		// (with 1); each message must return null.
		Assert.Null(classmate.Send("initServant", 0));
		Assert.Null(classmate.Send("greetingSet", "Hello from the back row"));
		Assert.Null(classmate.Send("lesson", 71, 1));

		PlayLessonLogic play = OpenCurrentLesson();
		LessonPlayer player = User.Field<LessonPlayer>(play, "lessonPlayer");
		PlayLessonFriendView view = User.Field<PlayLessonFriendView>(player, "_friendView");
		User.Press(play, "TouchPlayButton", (UIButton)null);
		// The play's other rewards show first; then the player met in it.
		GameFixture.Until(() =>
		{
			ItemPopupView shown = User.Field<ItemPopupView>(player, "_itemPopupView");
			if (shown.isShow)
				shown.Hide();
			return User.Field<bool>(view, "_isEnableTouch");
		}, 900);
		// The classmate's friend info must carry leader servant 10001000, and the view its name,
		// greeting and the level its server record holds.
		LSHandler.Friend info = LSHandler.Inst.friendInfos[classmate.uid];
		Assert.Equal(10001000, info.leader.idServant);
		Assert.Equal(classmate.name, User.Field<UILabel>(view.userNameRollingView, "nameLabel").text);
		Assert.Equal("Hello from the back row", view.friendCommentLabel.text);
		Assert.Equal("Lv. " + _server.UserRecord(classmate.uid)["iLV"], view.friendLvLabel.text);

		User.Press(view, "TouchRequestFriendButton", (UIButton)null);
		GameFixture.Until(() => !view.isShow);
		// The request is kept on the server among the classmate's Friend records, keyed by the
		// user's uid as text.
		Assert.True(_server.Records(classmate.uid, "Friend").ContainsKey(LSHandler.Inst.user.uidUser.ToString()));
		GameFixture.Until(() => Player.CurrentSceneName() != "PlayLesson" || User.Field<bool>(play, "_isEnablePlayLesson"), 900);
		BackHome();
	}

	static FondForestLogic OpenForest()
	{
		User.Press(GameFixture.Screen<HomeSceneLogic>(), "TouchHomeMenuButton", User.Button(8) /* HomeMenu.FondForest */);
		GameFixture.WaitFor("FondForest");
		FondForestLogic forest = GameFixture.Screen<FondForestLogic>();
		// The forest takes touches only once its touch-block view is inactive, so tests wait for
		// that before any press.
		GameFixture.Until(() => User.Field<UIView>(forest, "_touchBlockView").gameObject.activeSelf == false);
		return forest;
	}

	static List<LSHandler.FondForest> ForestLine()
	{
		// Only crystal-type forest servants, ordered by uid; element 0 is treated as the one in
		// front.
		return LSHandler.Inst.fondForests.Values.Where(f => f.iType == (int)FondForestType.Crystal).OrderBy(f => f.uidFondForest).ToList();
	}

	// The forest open with a line of servants, the new line made when there is none.
	static FondForestLogic OpenForestWithALine()
	{
		FondForestLogic forest = OpenForest();
		// Fewer than two means no full line: a refresh is pressed, and the test waits for two
		// servants and for touches again.
		if (ForestLine().Count < 2)
		{
			User.Press(forest, "TouchRefreshButton", (UIButton)null);
			GameFixture.Until(() => ForestLine().Count == 2);
			GameFixture.Until(() => User.Field<UIView>(forest, "_touchBlockView").gameObject.activeSelf == false);
		}
		return forest;
	}

	[Fact]
	public void TheForestLineIsRefreshed()
	{
		FondForestLogic forest = OpenForest();
		int crystals = LSHandler.Inst.user.iCrystal;
		bool free = LSHandler.Inst.user.isFreeCrystalFondForestRefresh;
		// A refresh costs one crystal unless a free one is left; with neither, the test leaves the
		// forest, earns crystals from an exploration and comes back.
		if (!free && crystals < 1)
		{
			BackHome();
			FinishExploration(10101);
			BackHome();
			forest = OpenForest();
			crystals = LSHandler.Inst.user.iCrystal;
		}
		// The largest forest uid before the refresh, or 0 with none; the new line's front must be
		// above it, which tells the new line from the old one.
		long before = LSHandler.Inst.fondForests.Count == 0 ? 0 : LSHandler.Inst.fondForests.Keys.Max();
		User.Press(forest, "TouchRefreshButton", (UIButton)null);
		GameFixture.Until(() => ForestLine().Count == 2 && ForestLine()[0].uidFondForest > before);
		// The refreshed line holds servants 10002000 and 10003000 in that order, and the free
		// refresh is used up either way.
		Assert.Equal(new[] { 10002000, 10003000 }, ForestLine().Select(f => f.idServant));
		Assert.Equal(free ? crystals : crystals - 1, LSHandler.Inst.user.iCrystal);
		Assert.False(LSHandler.Inst.user.isFreeCrystalFondForestRefresh);
		GameFixture.Until(() => User.Field<UIView>(forest, "_touchBlockView").gameObject.activeSelf == false);
		BackHome();
	}

	// Whether the letter game's bar runs within a gauge (within that part of its width from its middle).
	static bool InGauge(FondForestGame game, float part)
	{
		float bar = User.Field<Transform>(game, "_barTransform").localPosition.x;
		// Only active gauges count. Example: a gauge centred at x 40 and 50 wide takes bars
		// strictly between 20 and 60 with part 0.4, between 10 and 70 with 0.6; hits are aimed at
		// 0.4 and misses outside 0.6, leaving a margin either way.
		return User.Field<UISlicedImageView[]>(game, "_gaugeImageViews").Any(g => g.gameObject.activeSelf && System.Math.Abs(bar - g.transform.localPosition.x) < g.width * part);
	}

	// The forest with its line, a letter held (an exploration's, when there is none).
	static FondForestLogic OpenForestWithALetter()
	{
		// A letter is item 71001, earned from exploring 10101 when none is held.
		if (LSHandler.Inst.GetItemCount(71001) < 1)
		{
			FinishExploration(10101);
			BackHome();
		}
		return OpenForestWithALine();
	}

	[Fact]
	public void ALetterIsSentInTheForestGame()
	{
		FondForestLogic forest = OpenForestWithALetter();
		int letters = LSHandler.Inst.GetItemCount(71001);
		FondForestGame game = User.Field<FondForestGame>(forest, "_game");
		User.Press(forest, "TouchStartGameButton", (UIButton)null);
		GameFixture.Until(() => game.isGaming);
		// The bar is stopped where no gauge is: the game ends and the letter goes.
		GameFixture.Until(() => !InGauge(game, 0.6f));
		User.Press(forest, "TouchHitGameButton", (UIButton)null);
		Assert.False(game.isGaming);
		// The miss ends the game at once, one letter is used, and the line still holds two
		// servants.
		GameFixture.Until(() => LSHandler.Inst.GetItemCount(71001) == letters - 1);
		GameFixture.Until(() => User.Field<UIView>(forest, "_touchBlockView").gameObject.activeSelf == false, 900);
		Assert.Equal(2, ForestLine().Count);
		BackHome();
	}

	[Fact]
	public void ALetterThatHitsWinsTheFrontServantsFavour()
	{
		FondForestLogic forest = OpenForestWithALetter();
		LSHandler.FondForest front = ForestLine()[0];
		int fond = front.iFond;
		FondForestGame game = User.Field<FondForestGame>(forest, "_game");
		User.Press(forest, "TouchStartGameButton", (UIButton)null);
		GameFixture.Until(() => game.isGaming);
		// Tapped while the bar runs through a gauge: a hit, and the game goes on a level up.
		GameFixture.Until(() => InGauge(game, 0.4f));
		User.Press(forest, "TouchHitGameButton", (UIButton)null);
		// A hit keeps the game running and raises its level to at least 1.
		Assert.True(game.isGaming);
		Assert.True(game.currentLevel >= 1);
		// Then tapped beside the gauges: the game ends, and the letter carries the favour won.
		GameFixture.Until(() => !InGauge(game, 0.6f) && !User.Field<UIView>(forest, "_touchBlockView").gameObject.activeSelf);
		User.Press(forest, "TouchHitGameButton", (UIButton)null);
		Assert.False(game.isGaming);
		// The front servant's favour must grow by at least the reward of the mini game's first
		// level.
		GameFixture.Until(() => LSHandler.Inst.fondForests[front.uidFondForest].iFond >= fond + Datatable.Inst.dtFondForestMiniGame[1].RWD_Fond, 900);
		GameFixture.Until(() => User.Field<UIView>(forest, "_touchBlockView").gameObject.activeSelf == false, 900);
		BackHome();
	}

	[Fact]
	public void ALetterThatWinsTheFrontServantShowsItsCardAndTheNextServantComesForward()
	{
		FondForestLogic forest = OpenForestWithALetter();
		LSHandler.FondForest front = ForestLine()[0], next = ForestLine()[1];
		int servants = LSHandler.Inst.servants.Count;
		FondForestGame game = User.Field<FondForestGame>(forest, "_game");
		User.Press(forest, "TouchStartGameButton", (UIButton)null);
		GameFixture.Until(() => game.isGaming);
		// Hit up to the level whose favour fills the servant's, then tapped beside the gauges.
		while (game.isGaming)
		{
			bool hit = game.currentLevel < 3;
			// Whether to hit is decided anew on each pass from the current level, and the wait
			// also ends when the game has stopped, so the loop cannot wait on a finished game.
			GameFixture.Until(() => !game.isGaming || (InGauge(game, hit ? 0.4f : 0.6f) == hit && !User.Field<UIView>(forest, "_touchBlockView").gameObject.activeSelf));
			User.Press(forest, "TouchHitGameButton", (UIButton)null);
		}
		GameFixture.Until(() => LSHandler.Inst.servants.Count == servants + 1, 900);
		ServantCardGetPlayer card = null;
		// The card found is kept in the captured variable by the assignment inside the condition.
		GameFixture.Until(() => (card = forest.GetComponentInChildren<ServantCardGetPlayer>()) != null, 900);
		// The card shown is for the servant that was in front, and the forest blocks touches while
		// it is shown.
		Assert.Equal(front.idServant, LSHandler.Inst.servants[User.Field<long>(card, "_uidServant")].idServant);
		Assert.True(User.Field<UIView>(forest, "_touchBlockView").gameObject.activeSelf);
		// The card is tapped on every check until it is no longer active; then touches come back
		// and the next servant must be first.
		GameFixture.Until(() => { User.Press(card, "TapBlockUpView", (UITapGestureRecognizer)null); return !card.gameObject.activeSelf; }, 900);
		GameFixture.Until(() => !User.Field<UIView>(forest, "_touchBlockView").gameObject.activeSelf, 900);
		GameFixture.Until(() => User.Field<List<LSHandler.FondForest>>(forest, "_fondForests")[0].uidFondForest == next.uidFondForest, 900);
		BackHome();
	}

	[Fact]
	public void TheForestsServantListShowsTheServantsToWin()
	{
		FondForestLogic forest = OpenForest();
		User.Press(forest, "TouchServantListButton", (UIButton)null);
		FondForestServantListPopupView list = User.Field<FondForestServantListPopupView>(forest, "_servantListPopupView");
		UIView view = User.Field<UIView>(list, "mainView");
		GameFixture.UntilShown(view);
		UITableView table = User.Field<UITableView>(list, "servantTableView");
		// The list must have at least one row, built as an item popup cell.
		Assert.True(table.countOfCellDelegate(table) > 0);
		Assert.NotNull(table.makeCellDelegate(table, 0).GetComponent<UITableViewItemPopupCell>());
		User.Press(list, "TouchConfirmButton", (UIButton)null);
		GameFixture.Until(() => !view.gameObject.activeSelf);
		BackHome();
	}

	[Fact]
	public void ABombSendsTheServantInFrontAway()
	{
		// A bomb is item 71004; with none held, meeting the boss of 10102 is expected to give one.
		if (LSHandler.Inst.GetItemCount(71004) < 1)
		{
			MeetBoss(10102);
			BackHome();
		}
		FondForestLogic forest = OpenForestWithALine();
		int bombs = LSHandler.Inst.GetItemCount(71004);
		long front = ForestLine()[0].uidFondForest;
		User.Press(forest, "TouchBombButton", (UIButton)null);
		FondForestBombPopup popup = User.Field<FondForestBombPopup>(forest, "_bombPopup");
		GameFixture.Until(() => !User.Field<UIView>(popup, "_thisView").isAnimationPlaying);
		// The popup is pressed only once its view has stopped animating; its first bomb item must
		// remove the front servant and use one bomb.
		User.Press(popup, "TouchBombItem", User.Button(0));
		GameFixture.Until(() => !LSHandler.Inst.fondForests.ContainsKey(front));
		Assert.Equal(bombs - 1, LSHandler.Inst.GetItemCount(71004));
		BackHome();
	}

	[Fact]
	public void TheGoldenLetterIsOfferedInTheDirectShopWhenNoneIsHeld()
	{
		FondForestLogic forest = OpenForestWithALine();
		// Button 0 of the letter change chooses a letter the user lacks; it is pressed once more
		// before leaving.
		User.Press(forest, "TouchLetterChange", User.Button(0));
		User.Press(forest, "TouchStartGameButton", (UIButton)null);
		// The game waits for a letter: "buy now" offers the golden one in the direct shop.
		AnswerAlert(1);
		Assert.False(User.Field<FondForestGame>(forest, "_game").isGaming);
		DirectShopPopup shop = BottomBar.Inst.directShopPopup;
		GameFixture.UntilShown(User.Field<UIView>(shop, "_thisView"));
		// The shop must show the price of shop entry 71003.
		Assert.Equal(Datatable.Inst.dtItemShop[71003].Price_Crystal.ToString(), User.Field<UIImageLabel>(shop, "_priceCrystalImageLabel").text);
		User.Press(shop, "TouchCloseButton", (UIButton)null);
		GameFixture.Until(() => !User.Field<UIView>(shop, "_thisView").gameObject.activeSelf);
		User.Press(forest, "TouchLetterChange", User.Button(0));
		BackHome();
	}
}
