// Servant and item jobs, from Home through the screens' own handlers.
// The account: the new user's first servant comes from the prologue (initServant); the others a
// test needs are granted on the server stand-in (Grant, what a reward would give) and the same
// push is applied to the client, as the server's reply to the next request would carry it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The tests share one GameFixture through the "Game" collection, so xUnit runs them one at a time
/// against the same running game and account. Servants, items and gold left by one test are still
/// there in the next. That is why most assertions compare against values read at the start of the
/// test, not against fixed totals.
/// </summary>
[Collection("Game")]
public class ServantTests : IDisposable
{
	/// <summary>
	/// The fixture shared by every test. Its Server is where the Grant helpers write, and
	/// ServerUser reads back from it.
	/// </summary>
	readonly GameFixture _game;
	/// <summary>
	/// A field initializer runs before the constructor body. The count is therefore taken before
	/// this test's own set-up, which may load Home, and any exception raised during that set-up
	/// counts against this test.
	/// </summary>
	readonly int _exceptions = Engine.ExceptionCount;

	public ServantTests(GameFixture game)
	{
		// xUnit builds a new instance for each test, so the constructor and Dispose bracket a
		// single test.
		_game = game;
		// A test that failed half way left its screen: the next starts at Home all the same.
		while (UIAlertView.showAlertViewCount > 0) AnswerAlert(0);
		// Alerts are answered first, each with its first button, until none is counted. Home is
		// then loaded only when the scene is something else, so a test that already starts at Home
		// skips the load and its second of frames.
		if (Player.CurrentSceneName() != "Home") Home();
	}

	/// <summary>
	/// Dispose runs after each test. It hands the fixture the exception count taken when the test
	/// was built, so exceptions the engine counted since then are judged against this test even
	/// when all its asserts passed.
	/// </summary>
	public void Dispose() { GameFixture.NoExceptionSince(_exceptions); }

	// ---- helpers ----------------------------------------------------------------------------

	static long Uid { get { return LSHandler.Inst.user.uidUser; } }

	// A servant granted to the account, pushed to the client as the server pushes a new record.
	long GrantServant(int idServant, int level = 1)
	{
		// Besides uidUser, the record holds the fields of a fresh servant: fusion 1, the given
		// level, no experience and skill level 1. Tests that grant a servant rely on these
		// defaults; for example, the fusion test expects iFusion to go from 1 to 2.
		var record = new Dictionary<string, object> { { "uidUser", Uid }, { "idServant", idServant }, { "iFusion", 1 }, { "iLV", level }, { "iEXP", 0 }, { "iSkillLV", 1 } };
		// The key the server returns is the new servant's uid. Tests index LSHandler.Inst.servants
		// by it and match list rows to it through cardID.
		long key = _game.Server.GrantServant(Uid, record);
		// The client push uses the same dictionary and the server's key. Until this call the
		// client's servants hold no entry for the key, so every lookup by the returned uid depends
		// on it.
		LSHandler.Inst.evtServant(key, record);
		return key;
	}

	// Items of that id granted, pushed as the server pushes an item record.
	void GrantItem(int idItem, int count)
	{
		// The server's return value is what gets pushed as the item record. A negative count is
		// passed by the altar and atelier tests, minus the held amount, to empty an item.
		LSHandler.Inst.evtItem(idItem, _game.Server.GrantItem(Uid, idItem, count));
	}

	// A user value (gold, ether, level) granted, pushed as the server pushes the user record.
	void GrantUser(string field, long value)
	{
		// The value is the new total, not an increment. Callers add to the current figure
		// themselves: GrantUser("iGold", iGold + 100) leaves 100 more gold than before.
		_game.Server.GrantUser(Uid, field, value);
		// The push carries a one-field dictionary, holding just the field that was granted, with 0
		// as evtUser's first argument.
		LSHandler.Inst.evtUser(0, new Dictionary<string, object> { { field, value } });
	}

	// Walks from Home through the dorm menu to one of its screens.
	static T OpenFromDorm<T>(int marker, string scene) where T : SceneLogic
	{
		// The marker picks the dorm's button. The dorm test maps markers 0 to 4, in order, to the
		// Servants, FusionServantsSelect, SkillUPSelect, SellServants and ServantChange scenes.
		User.Press(GameFixture.Screen<HomeSceneLogic>(), "TouchHomeMenuButton", User.Button(2 /* HomeMenu.Dormitory */));
		GameFixture.WaitFor("Dorm");
		User.Press(GameFixture.Screen<DormLogic>(), "TouchDromButton", User.Button(marker));
		// WaitFor only sees the scene change. Settle then lets the screen finish showing and
		// filling its list, so that fields such as _showDataList are complete when they are read.
		GameFixture.WaitFor(scene);
		Settle();
		// IsAssignableFrom fails the test when the screen is not a T, and otherwise returns it
		// typed as T.
		return Assert.IsAssignableFrom<T>(User.Screen);
	}

	// Runs a second of frames: show animations and list reloads end.
	static void Settle() { Engine.RunUntil(() => false, 30); }

	// Ends a test: back at Home.
	static void Home()
	{
		// The scene is loaded directly, not through back buttons, so this works from whatever
		// screen a test ended on.
		SceneManager.Inst.LoadSceneAsync_Single("Home");
		GameFixture.WaitFor("Home");
		Settle();
	}

	/// <summary>
	/// Reading with null gives the user record as the server holds it. Tests index it by field name
	/// (sClientData, uidLeader, idTrophyItem) to check that a save reached the server.
	/// </summary>
	IDictionary ServerUser { get { return _game.Server.Read(Uid, null); } }

	// Taps a row of a list, as the table view does on a touch.
	static void TapCell(UITableView table, int index)
	{
		// The table's selection delegate is called directly with the row's cell, the same entry a
		// touch reaches. The cell comes from Cell, so a row outside the shown ones still gets one.
		table.selectCellDelegate(table, index, Cell<UITableViewCell>(table, index));
	}

	/// <summary>
	/// A tap recognizer carrying the marker. PickForSlot passes the slot number as the marker, and
	/// that is how the squad row is told which slot was tapped.
	/// </summary>
	static UITapGestureRecognizer Tap(int marker) { return User.Gesture<UITapGestureRecognizer>(marker); }

	// The cell a list shows for a row (a row out of the placeholder view's small sight gets its
	// cell made, as scrolling to it would).
	static T Cell<T>(UITableView table, int index) where T : Component
	{
		// FirstOrDefault yields null when no shown cell has that index, which sends the call to
		// the make-cell delegate instead.
		UITableView.CellInformation info = table.showCells.FirstOrDefault(c => c.index == index);
		return (info != null ? info.cellObject : table.makeCellDelegate(table, index)).GetComponent<T>();
	}

	static UIAlertView Alert()
	{
		// The active alert only: alert objects in the scene but inactive are skipped. The result
		// is null when none is up, which tests use to check that a press raised no alert.
		return UnityEngine.Object.FindObjectsOfType<UIAlertView>().FirstOrDefault(a => a.gameObject.activeInHierarchy);
	}

	// Presses a button of the alert shown now.
	static void AnswerAlert(int button)
	{
		// Settle comes first so the alert has finished appearing before its button is pressed.
		Settle();
		UIAlertView alert = Alert();
		// Fails the test here when the expected alert never appeared, rather than with a null
		// reference on the press.
		Assert.NotNull(alert);
		// Button 0 accepts and 1 declines in these tests. Leaving the teams screen with 0 saves
		// them; with 1, the saved squads stay as they were.
		User.Press(alert, "TouchAlertButton", User.Button(button));
		// The wait ends only once every alert is gone, so the next step sees the result of the
		// answer.
		GameFixture.Until(() => UIAlertView.showAlertViewCount == 0);
	}

	// ---- Dorm ---------------------------------------------------------------------------------

	[Fact]
	public void DormMenuLeadsToEachServantScreen()
	{
		// Index i is both the dorm button's marker and the scene expected for it.
		string[] scenes = { "Servants", "FusionServantsSelect", "SkillUPSelect", "SellServants", "ServantChange" };
		for (int i = 0; i < scenes.Length; i++)
		{
			// OpenFromDorm starts by pressing a Home screen button, so each pass must end back at
			// Home.
			OpenFromDorm<SceneLogic>(i, scenes[i]);
			// Back returns to Dorm, and Dorm's own back button returns to Home, which the next
			// pass needs.
			SceneManager.Inst.BackSceneAsync();
			GameFixture.WaitFor("Dorm");
			User.Press(GameFixture.Screen<DormLogic>(), "TouchBackButton", User.Button(0));
			GameFixture.WaitFor("Home");
		}
	}

	// ---- Servants -----------------------------------------------------------------------------

	[Fact]
	public void ServantListFiltersSortsAndSearchesByName()
	{
		// Two servants at levels 1 and 5 make sure the list holds more than one level when the
		// sort is checked.
		GrantServant(10002000);
		GrantServant(10003000, 5);
		ServantsLogic list = OpenFromDorm<ServantsLogic>(0, "Servants");
		// A function, not a list, so each call reads the screen's field afresh after the latest
		// press.
		Func<List<ServantsInfo>> shown = () => User.Field<List<ServantsInfo>>(list, "_showDataList");
		// Unfiltered, the list shows every servant the client holds.
		Assert.Equal(LSHandler.Inst.servants.Count, shown().Count);

		// Filter: attribute 2 only.
		User.Press(list, "TouchFilterButton", User.Button(0));
		// The popup is read after the filter press has opened it; the same popup object is pressed
		// again later in the test.
		FilterAndSorterPopup popup = User.Field<FilterAndSorterPopup>(list, "sortPopup");
		Assert.True(popup.view.gameObject.activeInHierarchy);
		// The enum value is passed as the button's marker, the way the popup tells its filter
		// buttons apart.
		User.Press(popup, "TouchFilterButton", User.Button((int)PopupFilter.Attribute_Flame));
		User.Press(popup, "TouchConfirmButton", User.Button(0));
		Assert.NotEmpty(shown());
		// The flame filter is expected to leave only rows whose Attribute is 2.
		Assert.All(shown(), s => Assert.Equal(2, s.Attribute));

		// Clear the filter and sort by level, descending.
		User.Press(list, "TouchFilterButton", User.Button(0));
		// Clearing comes before the sort choice so the count check after confirming can expect
		// every servant again.
		User.Press(popup, "TouchClearButton", User.Button(0));
		User.Press(popup, "TouchSorterButton", User.Button((int)PopupSorter.SERVANT_LV));
		User.Press(popup, "TouchConfirmButton", User.Button(0));
		Assert.Equal(LSHandler.Inst.servants.Count, shown().Count);
		// The shown levels are compared with the same levels sorted high to low, so this passes
		// only when the list is already in non-increasing order. Levels 5, 1, 1 pass; 1, 5 fail.
		// The order among equal levels is not checked.
		Assert.Equal(shown().Select(s => s.LV).OrderByDescending(lv => lv), shown().Select(s => s.LV));

		// Name search.
		string name = Datatable.Inst.dtServant[10003000].Name;
		User.Press(list, "TouchSearchFilterButton", User.Button(0));
		// Typing goes through the input label's TapInputLabel handler; the confirm press then runs
		// the search.
		GameFixture.Type(User.Field<ScrollableLabelView>(list, "inputLabelView"), "TapInputLabel", name);
		User.Press(list, "TouchInputViewButton", User.Button(0));
		Assert.NotEmpty(shown());
		// Every remaining row must carry exactly that name, not merely contain it.
		Assert.All(shown(), s => Assert.Equal(name, s.servantName));
		Home();
	}

	[Fact]
	public void ServantListShowsTheKindOfAServantsSkill()
	{
		// The tutorial's summon gave the user a servant with a skill.
		long uid = LSHandler.Inst.servants.Values.First(s => s.idServant == 10004000).uidServant;
		ServantsLogic list = OpenFromDorm<ServantsLogic>(0, "Servants");
		// The row of that servant in the shown list. Cell makes its cell when the row is outside
		// the shown ones.
		int index = User.Field<List<ServantsInfo>>(list, "_showDataList").FindIndex(s => s.cardID == uid);
		ServantsInformation info = User.Field<ServantsInformation>(Cell<UITableViewServantsCell>(User.Field<UITableView>(list, "servantsTableView"), index), "servantsInformation");
		UIImageView kind = User.Field<UIImageView>(info, "SkillTypeImage");
		Assert.True(kind.gameObject.activeSelf);
		// The kind is told through the image's sprite name, read from its private field.
		Assert.Equal("icon_attack", User.Field<string>(kind, "_spriteName"));
		Home();
	}

	[Fact]
	public void ServantListLocksServantsAndSavesOnLeave()
	{
		ServantsLogic list = OpenFromDorm<ServantsLogic>(0, "Servants");
		UIButton lockButton = User.Field<UIButton>(list, "lockButton");
		UITableView table = User.Field<UITableView>(list, "servantsTableView");
		// The first row's servant is used whichever way it started: its lock state is read first
		// and the test expects the opposite.
		long uid = User.Field<List<ServantsInfo>>(list, "_showDataList")[0].cardID;
		bool locked = LSHandler.Inst.isLockingServant(uid);

		// The first press enters lock mode, in which tapping a row toggles its lock instead of
		// opening it.
		User.Press(list, "TouchLockButton", lockButton);
		TapCell(table, 0);
		Assert.Equal(!locked, LSHandler.Inst.isLockingServant(uid));
		User.Press(list, "TouchLockButton", lockButton);
		// The second press leaves lock mode. The wait for the button to lose its selected look
		// lets the saving finish before the server record is read.
		GameFixture.Until(() => !lockButton.isSelected);
		// A substring check on the client data the server saved: the uid appears there exactly
		// when the servant is now locked.
		Assert.Equal(!locked, ((string)ServerUser["sClientData"]).Contains(uid.ToString()));
		Home();
	}

	[Fact]
	public void ServantListSetsTheLeaderFromTheProfile()
	{
		// A fresh servant, so it is surely not the current leader before the test.
		long uid = GrantServant(10002000);
		User.Press(GameFixture.Screen<HomeSceneLogic>(), "TouchHomeSubMenuButton", User.Button(0 /* MyInfo */));
		GameFixture.WaitFor("UserInformation");
		Settle();
		// The profile's leader button opens the servant list, the same screen the dorm reaches,
		// here for choosing a leader.
		User.Press(User.Field<UserInformation>(User.Screen, "userInformation"), "TouchLeaderButton", User.Button(0));
		GameFixture.WaitFor("Servants");
		Settle();
		ServantsLogic list = GameFixture.Screen<ServantsLogic>();
		int index = User.Field<List<ServantsInfo>>(list, "_showDataList").FindIndex(s => s.cardID == uid);
		TapCell(User.Field<UITableView>(list, "servantsTableView"), index);
		// Tapping the row opened the leader popup; its first thumbnail is the image chosen.
		var thumbnails = User.Field<List<ServantThumbnail>>(User.Field<SelectLeaderPopupLogic>(list, "selectLeaderPopup"), "servantThumbnailList");
		User.Press(thumbnails[0], "TouchServantThumbnail", (UITapGestureRecognizer)null);
		GameFixture.WaitFor("UserInformation");
		Assert.Equal(uid, LSHandler.Inst.user.uidLeader);
		// The server field is read as object and converted, so whichever integer type it holds
		// compares with the long uid.
		Assert.Equal(uid, Convert.ToInt64(ServerUser["uidLeader"]));
		Home();
	}

	[Fact]
	public void ServantSearchWithNoMatchAlertsAndKeepsTheList()
	{
		ServantsLogic list = OpenFromDorm<ServantsLogic>(0, "Servants");
		int count = User.Field<List<ServantsInfo>>(list, "_showDataList").Count;
		User.Press(list, "TouchSearchFilterButton", User.Button(0));
		GameFixture.Type(User.Field<ScrollableLabelView>(list, "inputLabelView"), "TapInputLabel", "no such name");
		User.Press(list, "TouchInputViewButton", User.Button(0));
		// The alert is read right after the confirm press with no frames run, so the empty-search
		// alert comes up within the press.
		Assert.Equal(DatatableManager.GetUIText(UIText.SERVANTS_SEARCH_EMPTY), Alert().titleLabel.text);
		AnswerAlert(0);
		// A search with no match leaves the shown list at the size it had before.
		Assert.Equal(count, User.Field<List<ServantsInfo>>(list, "_showDataList").Count);
		Home();
	}

	// ---- ListTeam -----------------------------------------------------------------------------

	static ListTeamLogic OpenTeams()
	{
		// Home's second sub menu button opens the teams.
		User.Press(GameFixture.Screen<HomeSceneLogic>(), "TouchHomeSubMenuButton", User.Button(1 /* ServantEdit */));
		GameFixture.WaitFor("ListTeam");
		Settle();
		return GameFixture.Screen<ListTeamLogic>();
	}

	static ListTeamServantGroup SquadRow(ListTeamLogic teams, int index)
	{
		// showCells.First throws unless the row is already shown. Squad 0 is the top row on
		// opening, the only one these tests use.
		UITableView table = User.Field<UITableView>(teams, "listTeamTableView");
		GameObject cell = table.showCells.First(c => c.index == index).cellObject;
		return User.Field<ListTeamServantGroup>(cell.GetComponent<UITableViewListTeamCell>(), "servantGroup");
	}

	// Taps a squad's slot, then the servant in the list it opens; back at the teams.
	static ListTeamLogic PickForSlot(ListTeamLogic teams, int squad, int slot, long uid)
	{
		// The slot is told through the tap's marker.
		User.Press(SquadRow(teams, squad), "TouchServantImage", Tap(slot));
		GameFixture.WaitFor("Servants");
		Settle();
		ServantsLogic list = GameFixture.Screen<ServantsLogic>();
		// The row of the wanted servant is found by its uid, and tapping it both fills the slot
		// and returns to the teams.
		TapCell(User.Field<UITableView>(list, "servantsTableView"), User.Field<List<ServantsInfo>>(list, "_showDataList").FindIndex(s => s.cardID == uid));
		GameFixture.WaitFor("ListTeam");
		Settle();
		// The teams screen is fetched again after the return. Callers use this returned screen
		// rather than the one they passed in.
		return GameFixture.Screen<ListTeamLogic>();
	}

	[Fact]
	public void TeamSlotPicksAServantFromTheListAndSaves()
	{
		long uid = GrantServant(10002000, 3);
		ListTeamLogic teams = OpenTeams();
		// Clearing every squad first makes the expected slots exact, whatever earlier tests left.
		User.Press(teams, "TouchDeleteAllButton", User.Button(0));
		PickForSlot(teams, 0, 1, uid);
		// Squads have three slots and 0 marks an empty one. Filling slot 1 gives { 0, uid, 0 }.
		// currentSquads holds the squads being edited.
		Assert.Equal(new long[] { 0, uid, 0 }, LSUIHandler.Inst.clientData.currentSquads[0]);

		// The right button leaves for Home and saves: squads is the saved copy, and sClientData on
		// the server then holds the uid.
		User.Press(GameFixture.Screen<ListTeamLogic>(), "TouchRightButton", User.Button(0));
		GameFixture.WaitFor("Home");
		Assert.Equal(new long[] { 0, uid, 0 }, LSUIHandler.Inst.clientData.squads[0]);
		Assert.Contains(uid.ToString(), (string)ServerUser["sClientData"]);
		Home();
	}

	[Fact]
	public void TeamsAutoFillClearAndSaveOnLeave()
	{
		ListTeamLogic teams = OpenTeams();
		User.Press(teams, "TouchDeleteAllButton", User.Button(0));
		// After delete all, each slot of each squad being edited is 0.
		Assert.All(LSUIHandler.Inst.clientData.currentSquads, s => Assert.All(s, u => Assert.Equal(0, u)));
		User.Press(teams, "TouchAutoButton", User.Button(0));
		long[] squad = LSUIHandler.Inst.clientData.currentSquads[0];
		// Auto fill puts only servants the client holds into squad 0, so 0 no longer appears among
		// its slots.
		Assert.All(squad, u => Assert.True(LSHandler.Inst.servants.ContainsKey(u)));
		// The distinct type count equals the slot count, so no two servants of a type share the
		// squad. Types A, B, C give 3 for 3 slots; A, A, B give 2 and fail.
		Assert.Equal(squad.Length, squad.Select(u => LSHandler.Inst.servants[u].servantTypeID).Distinct().Count());
		// Deleting a squad clears squad 0 only.
		User.Press(teams, "TouchDeleteSquadButton", User.Button(0));
		Assert.All(LSUIHandler.Inst.clientData.currentSquads[0], u => Assert.Equal(0, u));
		// Button 1 of the auto button fills squad 1, which the check after saving reads from
		// squads[1].
		User.Press(teams, "TouchAutoButton", User.Button(1));

		// The alliance: its first team filled too.
		User.Press(teams, "TouchSwitchButton", User.Button((int)KindOfTeam.ALLIANCE));
		Settle();
		User.Press(teams, "TouchAutoButton", User.Button(0));
		// The alliance's first team holds only servants the client has.
		Assert.All(LSUIHandler.Inst.clientData.currentAlliance[0][0], u => Assert.True(LSHandler.Inst.servants.ContainsKey(u)));

		// Leaving asks to save; the answer saves both.
		User.Press(teams, "TouchBackButton", User.Button(0));
		// Leaving with unsaved changes asks first, and answering 0 saves both the squads and the
		// alliance.
		Assert.Equal(DatatableManager.GetUIText(UIText.TEAM_ALERT_BACK), Alert().titleLabel.text);
		AnswerAlert(0);
		GameFixture.WaitFor("Home");
		// The saved copies now hold what was filled in both kinds of team.
		Assert.All(LSUIHandler.Inst.clientData.squads[1], u => Assert.True(LSHandler.Inst.servants.ContainsKey(u)));
		Assert.All(LSUIHandler.Inst.clientData.alliance[0][0], u => Assert.True(LSHandler.Inst.servants.ContainsKey(u)));
		// The first servant of squad 1 appears in the client data the server saved.
		Assert.Contains(LSUIHandler.Inst.clientData.squads[1][0].ToString(), (string)ServerUser["sClientData"]);
		Home();
	}

	[Fact]
	public void TeamSlotListLeavesOutServantsOfATypeTheSquadHolds()
	{
		// Two servants of one type: the second is held back from a squad already holding the
		// first.
		long first = GrantServant(10003000);
		long twin = GrantServant(10003000);
		ListTeamLogic teams = OpenTeams();
		User.Press(teams, "TouchDeleteAllButton", User.Button(0));
		// The first servant fills slot 0 of squad 0.
		teams = PickForSlot(teams, 0, 0, first);
		// Tapping slot 1 opens the list offered for that slot.
		User.Press(SquadRow(teams, 0), "TouchServantImage", Tap(1));
		GameFixture.WaitFor("Servants");
		Settle();
		var offered = User.Field<List<ServantsInfo>>(GameFixture.Screen<ServantsLogic>(), "_showDataList").Select(s => s.cardID).ToList();
		// The servant already in the squad is still listed, but its twin of the same type is not.
		Assert.Contains(first, offered);
		Assert.DoesNotContain(twin, offered);
		// Back leaves the list without picking, returning to the teams with nothing changed.
		SceneManager.Inst.BackSceneAsync();
		GameFixture.WaitFor("ListTeam");
		Settle();

		// Leaving without saving keeps the saved teams.
		User.Press(GameFixture.Screen<ListTeamLogic>(), "TouchBackButton", User.Button(0));
		// Declining the save prompt leaves for Home with the edit dropped.
		AnswerAlert(1);
		GameFixture.WaitFor("Home");
		// The saved squad 0 does not hold the servant placed only in the edit.
		Assert.DoesNotContain(first, LSUIHandler.Inst.clientData.squads[0]);
		Home();
	}

	// ---- ServantDetail ------------------------------------------------------------------------

	static ServantDetailLogic OpenDetail(long uid)
	{
		// The detail opens by tapping the servant's row in the dorm's servant list.
		ServantsLogic list = OpenFromDorm<ServantsLogic>(0, "Servants");
		TapCell(User.Field<UITableView>(list, "servantsTableView"), User.Field<List<ServantsInfo>>(list, "_showDataList").FindIndex(s => s.cardID == uid));
		GameFixture.WaitFor("ServantDetail");
		Settle();
		return GameFixture.Screen<ServantDetailLogic>();
	}

	[Fact]
	public void ServantDetailShowsItsInfoTabsAndBragsThroughTwitter()
	{
		// Level 7 makes the level label's expected text "7" differ from the default level.
		long uid = GrantServant(10004000, 7);
		ServantDetailLogic detail = OpenDetail(uid);
		// The level label sits in the detail info part of the screen.
		Assert.Equal("7", User.Field<UIImageLabel>(User.Field<ServantDetailDetailInfo>(detail, "servantDetailInfo"), "LVLabel").text);

		// Info tabs: the information panel slides in and out.
		UIView info = User.Field<UIView>(detail, "InformationView");
		// A left swipe slides the information panel out to x = -640; the More button slides it
		// back to 0.
		User.Press(detail, "SwipeLeft", (UISwipeGestureRecognizer)null);
		Settle();
		// Exact float equality holds only once the slide has finished within Settle's frames.
		Assert.Equal(-640f, info.transform.localPosition.x);
		User.Press(detail, "TouchMoreButton", User.Button(0));
		Settle();
		Assert.Equal(0f, info.transform.localPosition.x);

		// A rare servant can be bragged about: the SNS popup offers Twitter, whose sheet the user closes.
		UIButton brag = User.Field<UIButton>(detail, "BragFacebookButton");
		Assert.True(brag.gameObject.activeSelf);
		User.Press(detail, "TouchBragFacebookButton", brag);
		Settle();
		SNSPopupLogic sns = UnityEngine.Object.FindObjectOfType<SNSPopupLogic>();
		Assert.True(sns.gameObject.activeInHierarchy);
		// The popup's first button carries marker 1, the Twitter one.
		UIButton twitter = User.Field<List<UIButton>>(sns, "SNSButtonList")[0];
		Assert.Equal(1 /* SNS.TWITTER */, twitter.marker);
		// After this press the popup closes and no alert is left up.
		User.Press(sns, "TouchBragButton", twitter);
		Settle();
		Assert.False(sns.gameObject.activeInHierarchy);
		Assert.Equal(0, UIAlertView.showAlertViewCount);

		// The detail's back button, pressed without a button argument, returns to the servant
		// list.
		User.Press(detail, "TouchBackButton");
		GameFixture.WaitFor("Servants");
		Home();
	}

	[Fact]
	public void ServantDetailFromTheTeamPicksTheLeaderImage()
	{
		// The leader image map is keyed by the servant's id, not its uid, so id 10002001 is both
		// the key and the starting image.
		long uid = GrantServant(10002001);
		ListTeamLogic teams = OpenTeams();
		User.Press(teams, "TouchDeleteAllButton", User.Button(0));
		teams = PickForSlot(teams, 0, 0, uid);
		// A long press on the slot's image, gesture marker 0, opens the detail with its leader
		// popup showing.
		User.Press(SquadRow(teams, 0), "PressServantImage", User.Gesture<UILongPressGestureRecognizer>(0));
		GameFixture.WaitFor("ServantDetail");
		Settle();
		ServantDetailLogic detail = GameFixture.Screen<ServantDetailLogic>();
		SelectLeaderPopupLogic leader = User.Field<SelectLeaderPopupLogic>(detail, "selectLeaderPopup");
		Assert.True(User.Field<UIView>(leader, "PopUpView").gameObject.activeInHierarchy);
		var thumbnails = User.Field<List<ServantThumbnail>>(leader, "servantThumbnailList");

		// The second image is this servant's own; the first, its type's base image.
		Assert.Equal(10002001, LSUIHandler.Inst.clientData.currentSquadsImage[10002001]);
		// The first thumbnail sets the image to 10002000, the base image per the comment above.
		User.Press(thumbnails[0], "TouchServantThumbnail", (UITapGestureRecognizer)null);
		Assert.Equal(10002000, LSUIHandler.Inst.clientData.currentSquadsImage[10002001]);

		User.Press(detail, "TouchBackButton");
		GameFixture.WaitFor("ListTeam");
		Settle();
		User.Press(GameFixture.Screen<ListTeamLogic>(), "TouchRightButton", User.Button(0));
		GameFixture.WaitFor("Home");
		// After the teams are saved, the choice is in LSHandler's saved image map, not only in the
		// edit copy.
		Assert.Equal(10002000, LSHandler.Inst.clientData.dtSquadsImage[10002001]);
		Home();
	}

	[Fact]
	public void ServantDetailLeaderPopupIgnoresAnImageNotYetReached()
	{
		// A servant whose id is the base one, with a second thumbnail not yet reached.
		long uid = GrantServant(10002000);
		ListTeamLogic teams = OpenTeams();
		User.Press(teams, "TouchDeleteAllButton", User.Button(0));
		teams = PickForSlot(teams, 0, 0, uid);
		User.Press(SquadRow(teams, 0), "PressServantImage", User.Gesture<UILongPressGestureRecognizer>(0));
		GameFixture.WaitFor("ServantDetail");
		Settle();
		ServantDetailLogic detail = GameFixture.Screen<ServantDetailLogic>();
		var thumbnails = User.Field<List<ServantThumbnail>>(User.Field<SelectLeaderPopupLogic>(detail, "selectLeaderPopup"), "servantThumbnailList");
		// Tapping the second thumbnail changes nothing: the image stays the servant's own id.
		User.Press(thumbnails[1], "TouchServantThumbnail", (UITapGestureRecognizer)null);
		// The key is again the id, 10002000, which here is both the servant and its image.
		Assert.Equal(10002000, LSUIHandler.Inst.clientData.currentSquadsImage[10002000]);
		User.Press(detail, "TouchBackButton");
		GameFixture.WaitFor("ListTeam");
		Settle();
		User.Press(GameFixture.Screen<ListTeamLogic>(), "TouchBackButton", User.Button(0));
		// Declining the save prompt drops the squad change made for this test.
		AnswerAlert(1);
		GameFixture.WaitFor("Home");
		Home();
	}

	// ---- Fusion -------------------------------------------------------------------------------

	static int IndexOf(SceneLogic screen, long uid)
	{
		// FindIndex gives -1 when the servant is not in the shown list. Several tests assert -1 to
		// show a servant is not offered.
		return User.Field<List<ServantsInfo>>(screen, "_showDataList").FindIndex(s => s.cardID == uid);
	}

	static FusionServantsFusionLogic OpenFusion(long baseUid)
	{
		// The fusion base is chosen from the dorm's second screen. Tapping its row opens the
		// material pick for that base.
		FusionServantsSelectLogic select = OpenFromDorm<FusionServantsSelectLogic>(1, "FusionServantsSelect");
		TapCell(User.Field<UITableView>(select, "selectTableView"), IndexOf(select, baseUid));
		GameFixture.WaitFor("FusionServantsFusion");
		Settle();
		return GameFixture.Screen<FusionServantsFusionLogic>();
	}

	[Fact]
	public void FusionEntryOfTheHomeDormMenuOpensTheBasePick()
	{
		// The home dorm menu is looked up in the loaded scene rather than reached through Dorm.
		// Its fusion entry leads to "FusionServants", whose screen is a FusionServantsSelectLogic.
		HomeDormMenu menu = UnityEngine.Object.FindObjectOfType<HomeDormMenu>();
		User.Press(menu, "TouchFusionServantsButton", User.Button(0));
		// WaitFor here names "FusionServants", while OpenFromDorm waits for
		// "FusionServantsSelect".
		GameFixture.WaitFor("FusionServants");
		Settle();
		FusionServantsSelectLogic select = GameFixture.Screen<FusionServantsSelectLogic>();
		Assert.NotEmpty(User.Field<List<ServantsInfo>>(select, "_showDataList"));
		// Back from this entry returns straight to Home, not to Dorm.
		SceneManager.Inst.BackSceneAsync();
		GameFixture.WaitFor("Home");
		Home();
	}

	[Fact]
	public void FusionPicksABaseThenAMaterialAndFuses()
	{
		// The base gets level 4 and the material stays at 1; both share a type, which the material
		// list requires.
		long baseUid = GrantServant(10001000, 4);
		long material = GrantServant(10001000);
		FusionServantsFusionLogic fusion = OpenFusion(baseUid);
		// The material list holds only servants of the base's type.
		var materials = User.Field<List<LSHandler.Servant>>(fusion, "dataList");
		Assert.All(materials, m => Assert.Equal(10001000, m.servantTypeID));
		// Tapping the material's row selects it, which enables the fusion button.
		TapCell(User.Field<UITableView>(fusion, "materialTableView"), materials.FindIndex(m => m.uidServant == material));
		// The button is checked before pressing, so a refused selection fails here and not later.
		Assert.False(User.Field<UIButton>(fusion, "fusionButton").isDisabled);
		User.Press(fusion, "TouchFusionButton", User.Button(0));

		// The fusion plays; a tap once it has played closes it, and the base list is back with the
		// base fused once more.
		GameFixture.Until(() => User.Field<ServantFusionPlayer>(fusion, "servantFusionPlayer") != null);
		ServantFusionPlayer player = User.Field<ServantFusionPlayer>(fusion, "servantFusionPlayer");
		// The player's play state is private and compared as text. "None" marks that it has ended,
		// waited on for up to 900 frames.
		GameFixture.Until(() => User.Field<object>(player, "_isPlaying").ToString() == "None", 900);
		// Its clip shows the result: the fusions the base has left, one fewer than before.
		ServantFusionResultView result = User.Field<ServantFusionResultView>(player, "_servantFusionResultView");
		GameFixture.UntilShown(User.Field<UIView>(result, "_thisView"));
		// Remaining fusions are maxFusion minus iFusion, and the base is now at fusion 2, so this
		// is what is left after. With a maxFusion of 5: 3 left, and the labels must read "4"
		// before and "3" after.
		int left = LSHandler.Inst.servants[baseUid].maxFusion - 2;
		// The two labels are read in order, previous then current, and compared as one pair.
		Assert.Equal(new[] { (left + 1).ToString(), left.ToString() }, new[] { "_prevRemainFusionLabel", "_currentRemainFusionLabel" }.Select(l => User.Field<UIImageLabel>(result, l).text));
		User.Press(player, "TapBlockUpView", (UITapGestureRecognizer)null);
		GameFixture.WaitFor("FusionServantsSelect");
		// The base's fusion count went from 1 to 2.
		Assert.Equal(2, LSHandler.Inst.servants[baseUid].iFusion);
		Assert.False(LSHandler.Inst.servants.ContainsKey(material));
		// The server's Servant data, read as text, no longer holds the material's uid.
		Assert.False(_game.Server.Read(Uid, "Servant").Contains(material.ToString()));
		Home();
	}

	[Fact]
	public void FusionSelectFusesEachTypeAutomatically()
	{
		// Two more servants of that type give the auto fusion at least two it may merge.
		GrantServant(10003000);
		GrantServant(10003000);
		// A function so each call recounts. Locked and leader servants are left out, as auto
		// fusion is expected not to use them.
		Func<IEnumerable<LSHandler.Servant>> type3 = () => LSHandler.Inst.servants.Values.Where(v => v.servantTypeID == 10003000 && !v.isLock && !v.isLeader);
		// Sum and count are taken before the fusion. Auto fusion must lower the count but keep the
		// sum: three servants at fusion 1 (sum 3) merged into one at fusion 3 still sum 3.
		int fusions = type3().Sum(v => v.iFusion), count = type3().Count();
		FusionServantsSelectLogic select = OpenFromDorm<FusionServantsSelectLogic>(1, "FusionServantsSelect");

		// Only the third type's servants shown, then auto fusion.
		User.Press(select, "TouchFilterButton", User.Button(0));
		FilterAndSorterPopup popup = User.Field<FilterAndSorterPopup>(select, "sortPopup");
		User.Press(popup, "TouchClearButton", User.Button(0));
		// The electric filter leaves only rows whose Attribute is 3, the ones of type 10003000.
		User.Press(popup, "TouchFilterButton", User.Button((int)PopupFilter.Attribute_Electric));
		User.Press(popup, "TouchConfirmButton", User.Button(0));
		Assert.All(User.Field<List<ServantsInfo>>(select, "_showDataList"), s => Assert.Equal(3, s.Attribute));
		// The first press shows the auto fusion button and the second starts it.
		User.Press(select, "ShowAutoFusionButton", User.Button(0));
		User.Press(select, "TouchAutoFusion", User.Button(0));
		// autoFusionFlag stays set while the fusions run; the wait allows up to 900 frames.
		GameFixture.Until(() => !User.Field<bool>(select, "autoFusionFlag"), 900);
		Assert.Equal(0, UIAlertView.showAlertViewCount);
		Assert.True(type3().Count() < count);
		// The fusions held by the fewer servants add up to what they all held before.
		Assert.Equal(fusions, type3().Sum(v => v.iFusion));

		// The filter is cleared before leaving, so the popup is back to no filter.
		User.Press(select, "TouchFilterButton", User.Button(0));
		User.Press(popup, "TouchClearButton", User.Button(0));
		User.Press(popup, "TouchConfirmButton", User.Button(0));
		Home();
	}

	[Fact]
	public void FusionWithNoMaterialDoesNothingAndTheLeaderIsRefused()
	{
		long baseUid = GrantServant(10002000);
		long leaderUid = GrantServant(10002000);
		// The leader is set directly through LSHandler, waiting on its callback; Wait must give
		// back null.
		Assert.Null(GameFixture.Wait(cb => LSHandler.Inst.doLeaderSet(leaderUid, 0, cb)));
		FusionServantsFusionLogic fusion = OpenFusion(baseUid);
		// No material is selected on opening.
		Assert.Empty(User.Field<HashSet<long>>(fusion, "selectedServantSet"));
		// With no material, the fusion press stays on this screen and leaves the base at fusion 1.
		User.Press(fusion, "TouchFusionButton", User.Button(0));
		Settle();
		Assert.Equal("FusionServantsFusion", Player.CurrentSceneName());
		Assert.Equal(1, LSHandler.Inst.servants[baseUid].iFusion);

		// The leader (of the same type) is no material: the screen says so.
		TapCell(User.Field<UITableView>(fusion, "materialTableView"), User.Field<List<LSHandler.Servant>>(fusion, "dataList").FindIndex(m => m.uidServant == leaderUid));
		// Tapping the leader's row raises an alert saying the leader cannot be material, read
		// straight after the tap.
		Assert.Equal(DatatableManager.GetUIText(UIText.FUSION_SERVANTS_SELECT_LEADER), Alert().titleLabel.text);
		// Declining leaves the leader out of the selection, which stays empty.
		AnswerAlert(1);
		Assert.Empty(User.Field<HashSet<long>>(fusion, "selectedServantSet"));
		User.Press(fusion, "TouchBackButton", User.Button(0));
		GameFixture.WaitFor("FusionServantsSelect");
		Home();
	}

	// ---- Skill up -----------------------------------------------------------------------------

	static SkillUPLogic OpenSkillUp(long uid)
	{
		// The skill base is chosen from the dorm's third screen. Tapping its row opens the skill
		// up for that servant.
		SkillUPSelectLogic select = OpenFromDorm<SkillUPSelectLogic>(2, "SkillUPSelect");
		TapCell(User.Field<UITableView>(select, "selectTableView"), IndexOf(select, uid));
		GameFixture.WaitFor("SkillUP");
		Settle();
		return GameFixture.Screen<SkillUPLogic>();
	}

	[Fact]
	public void SkillUpRaisesTheSkillWithABookAndGold()
	{
		// One book (item 2001) and 100 more gold are what the skill up spends, as the asserts
		// below show.
		long uid = GrantServant(10004000);
		GrantItem(2001, 1);
		GrantUser("iGold", LSHandler.Inst.user.iGold + 100);
		long gold = LSHandler.Inst.user.iGold;
		SkillUPLogic skill = OpenSkillUp(uid);
		// The label reads the skill level over its top, 1 of 3 for a new servant.
		Assert.Equal("1 / 3", User.Field<UIImageLabel>(skill, "ServantSkillLabel").text);
		User.Press(User.Field<SkillUPCondition>(skill, "SkillUPCondition"), "TouchSkillUPButton", User.Button(0));
		// The client's record changes first. The label is then awaited on its own, for up to 600
		// frames, as the screen updates after its animation.
		GameFixture.Until(() => LSHandler.Inst.servants[uid].iSkillLV == 2);
		GameFixture.Until(() => User.Field<UIImageLabel>(skill, "ServantSkillLabel").text == "2 / 3", 600);
		Assert.Equal(gold - 100, LSHandler.Inst.user.iGold);
		// The book count ends at zero once the skill has gone up.
		Assert.Equal(0, LSHandler.Inst.GetItemCount(2001));
		Home();
	}

	[Fact]
	public void SkillUpIsRefusedWithoutTheBookAndTopSkillsAreNotOffered()
	{
		// Two servants of one type: one is raised to its top skill level, and the other stays at 1
		// for comparison.
		long top = GrantServant(10004000);
		long uid = GrantServant(10004000);
		SkillUPLogic skill = OpenSkillUp(uid);
		User.Press(User.Field<SkillUPCondition>(skill, "SkillUPCondition"), "TouchSkillUPButton", User.Button(0));
		Settle();
		// No book (and no gold, if short of it): the screen says which, and offers to make one.
		Assert.Equal(DatatableManager.GetUIText(LSHandler.Inst.user.iGold >= 100 ? UIText.SKILLUP_CONDITION_INCORRECT_2 : UIText.SKILLUP_CONDITION_INCORRECT_3), Alert().titleLabel.text);
		AnswerAlert(1);
		// Declining the offer leaves the skill at level 1.
		Assert.Equal(1, LSHandler.Inst.servants[uid].iSkillLV);

		// A servant at its top skill level is not offered.
		GrantItem(2001, 2);
		GrantUser("iGold", LSHandler.Inst.user.iGold + 300);
		// Two passes, i = 1 and 2, raise the skill from 1 to 3 through LSHandler without the
		// screen.
		for (int i = 1; i < 3; i++)
			Assert.Null(GameFixture.Wait(cb => LSHandler.Inst.doSkillUp(top, false, cb)));
		// Back and Home, then opening the select screen again, makes its list be built anew from
		// the raised servant.
		SceneManager.Inst.BackSceneAsync();
		GameFixture.WaitFor("SkillUPSelect");
		Home();
		SkillUPSelectLogic select = OpenFromDorm<SkillUPSelectLogic>(2, "SkillUPSelect");
		Assert.Equal(3, LSHandler.Inst.servants[top].iSkillLV);
		// At level 3 the servant is absent from the list, while the other, at 1, is still offered.
		Assert.Equal(-1, IndexOf(select, top));
		Assert.NotEqual(-1, IndexOf(select, uid));
		Home();
	}

	// ---- Sell ---------------------------------------------------------------------------------

	static void SelectToSell(SellServantsLogic sell, long uid)
	{
		// A tap on the row in normal mode adds the servant to the sale.
		TapCell(User.Field<UITableView>(sell, "sellTableView"), IndexOf(sell, uid));
	}

	[Fact]
	public void SellServantsGoForGoldAndTheirRewardItems()
	{
		// Two servants of different types.
		long a = GrantServant(10001000), b = GrantServant(10003000);
		long gold = LSHandler.Inst.user.iGold;
		int powder = LSHandler.Inst.GetItemCount(1001), crystal = LSHandler.Inst.GetItemCount(1002);
		SellServantsLogic sell = OpenFromDorm<SellServantsLogic>(3, "SellServants");
		SelectToSell(sell, a);
		SelectToSell(sell, b);
		// The total label shows the gold the account would hold after selling: the current gold
		// plus 200 for these two.
		Assert.Equal((gold + 200).ToString(), User.Field<UIImageLabel>(sell, "selectingServantTotalLabel").text);
		// The sand powder label likewise shows the count after the sale, one more than now.
		Assert.Equal((powder + 1).ToString(), User.Field<UIImageLabel>(sell, "selectingTotalSandPowderLabel").text);

		// Rare servants among them: a list to confirm, then the rewards shown. (An account near the
		// item limit is warned first; it sells all the same.)
		User.Press(sell, "TouchSellButton", User.Field<UIButton>(sell, "sellButton"));
		// The item-limit warning appears only for an account near that limit. Accepting it goes on
		// to the same confirm list.
		if (Alert() != null)
			AnswerAlert(0);
		ServantsPopupLogic confirm = User.Field<ServantsPopupLogic>(sell, "servantsPopupLogic");
		// The confirm list names both servants being sold.
		Assert.Equal(2, User.Field<List<ServantsInfo>>(confirm, "dataList").Count);
		User.Press(confirm, "TouchPopUpButton", User.Button(0));
		ItemPopupView rewards = User.Field<ItemPopupView>(sell, "itemPopupView");
		GameFixture.Until(() => rewards.gameObject.activeInHierarchy);
		// The gold, the sand powder and an item 1002 arrive with the sale, and both servants are
		// gone from the client.
		Assert.Equal(gold + 200, LSHandler.Inst.user.iGold);
		Assert.Equal(powder + 1, LSHandler.Inst.GetItemCount(1001));
		Assert.Equal(crystal + 1, LSHandler.Inst.GetItemCount(1002));
		Assert.False(LSHandler.Inst.servants.ContainsKey(a) || LSHandler.Inst.servants.ContainsKey(b));
		Settle();
		User.Press(rewards, "TouchConfirmButton", User.Button(0));
		Settle();
		// After the rewards popup is closed, the sell list no longer shows the sold servant.
		Assert.Equal(-1, IndexOf(sell, a));
		Home();
	}

	[Fact]
	public void SellServantsKeepsLockedOnesAndAlertsPastTheItemLimit()
	{
		// Two servants of one type, one of which gets locked.
		long locked = GrantServant(10001000), free = GrantServant(10001000);
		SellServantsLogic sell = OpenFromDorm<SellServantsLogic>(3, "SellServants");
		UIButton lockButton = User.Field<UIButton>(sell, "lockButton");
		// Lock mode: the tap between the presses toggles the lock. Leaving lock mode is awaited
		// until the button is no longer selected.
		User.Press(sell, "TouchLockButton", lockButton);
		SelectToSell(sell, locked);
		User.Press(sell, "TouchLockButton", lockButton);
		GameFixture.Until(() => !lockButton.isSelected);

		// A locked servant cannot be selected.
		SelectToSell(sell, locked);
		// Tapping a locked servant in normal mode selects nothing, so the sell button stays
		// disabled.
		Assert.True(User.Field<UIButton>(sell, "sellButton").isDisabled);

		// Holding the most sand powder there may be, a sale that would give more is warned of.
		GrantItem(1001, GameSetting.Inst.ItemMaxCount - LSHandler.Inst.GetItemCount(1001));
		// The sell screen is left and opened again from Dorm before selling, and the new screen is
		// used.
		SceneManager.Inst.BackSceneAsync();
		GameFixture.WaitFor("Dorm");
		User.Press(GameFixture.Screen<DormLogic>(), "TouchDromButton", User.Button(3));
		GameFixture.WaitFor("SellServants");
		Settle();
		sell = GameFixture.Screen<SellServantsLogic>();
		SelectToSell(sell, free);
		User.Press(sell, "TouchSellButton", User.Field<UIButton>(sell, "sellButton"));
		// Selling a servant whose reward would pass the limit raises this alert at once.
		Assert.Equal(DatatableManager.GetUIText(UIText.SELL_SERVANTS_AMOUNT_LIMIT), Alert().titleLabel.text);
		// Declining keeps both servants.
		AnswerAlert(1);
		Assert.True(LSHandler.Inst.servants.ContainsKey(free) && LSHandler.Inst.servants.ContainsKey(locked));
		Home();
	}

	// ---- Servant change -----------------------------------------------------------------------

	// The change list's cell of a ServantChange row.
	static UITableViewServantChangeCell ChangeCell(ServantChangeLogic change, int id)
	{
		// The rows are ServantChange data table rows, matched by their ID.
		var rows = User.Field<List<_Datatable.ServantChange>>(change, "_showDataList");
		// The cell is the one shown for that row's index, made if the row is off screen.
		return Cell<UITableViewServantChangeCell>(User.Field<UITableView>(change, "servantChangeTableView"), rows.FindIndex(r => r.ID == id));
	}

	// From a change row's material slot to the list of servants that fit it.
	static ReplaceServantsLogic OpenReplace(ServantChangeLogic change, int id)
	{
		// The row's select button opens the list of servants that may serve as its material.
		User.Press(ChangeCell(change, id), "TouchServantSelectButton", User.Button(0));
		GameFixture.WaitFor("ReplaceServants");
		Settle();
		return GameFixture.Screen<ReplaceServantsLogic>();
	}

	[Fact]
	public void ServantChangeTurnsThePickedMaterialIntoItsReward()
	{
		// Row 1's material type, plus one item 1001 and 100 gold, are what the change spends, as
		// the asserts below show.
		long material = GrantServant(10001000);
		GrantItem(1001, 1);
		GrantUser("iGold", LSHandler.Inst.user.iGold + 100);
		long gold = LSHandler.Inst.user.iGold;
		int items = LSHandler.Inst.GetItemCount(1001);
		int fours = LSHandler.Inst.servants.Values.Count(v => v.idServant == 10004000);
		ServantChangeLogic change = OpenFromDorm<ServantChangeLogic>(4, "ServantChange");
		// The change button stays disabled until a material is picked.
		Assert.True(User.Field<UIButton>(ChangeCell(change, 1), "servantChangeButton").isDisabled);

		ReplaceServantsLogic replace = OpenReplace(change, 1);
		var offered = User.Field<List<ServantsInfo>>(replace, "dataList");
		// The replace list offers only servants of that row's material id.
		Assert.All(offered, s => Assert.Equal(10001000, s.ServantID));
		TapCell(User.Field<UITableView>(replace, "servantsTableView"), offered.FindIndex(s => s.cardID == material));
		GameFixture.WaitFor("ServantChange");
		Settle();
		change = GameFixture.Screen<ServantChangeLogic>();
		// The pick is kept per row id in LSUIHandler and read back by the change screen.
		Assert.Equal(material, LSUIHandler.Inst.dicSeletedServantChange[1]);
		UITableViewServantChangeCell cell = ChangeCell(change, 1);
		Assert.False(User.Field<UIButton>(cell, "servantChangeButton").isDisabled);

		// The change press asks to confirm, and answering 0 runs it.
		User.Press(cell, "TouchServantChangeButton", User.Button(0));
		Assert.Equal(DatatableManager.GetUIText(UIText.SERVANT_CHANGE_SELECT), Alert().titleLabel.text);
		AnswerAlert(0);
		GameFixture.Until(() => User.Field<ServantChangePlayer>(change, "servantChangePlayer") != null);
		// Once the change player is up, the material is gone and one more servant of id 10004000
		// is held.
		Assert.False(LSHandler.Inst.servants.ContainsKey(material));
		Assert.Equal(fours + 1, LSHandler.Inst.servants.Values.Count(v => v.idServant == 10004000));
		Assert.Equal(gold - 100, LSHandler.Inst.user.iGold);
		Assert.Equal(items - 1, LSHandler.Inst.GetItemCount(1001));
		Home();
	}

	[Fact]
	public void ServantChangeRefusesAMaterialShortOfItsCondition()
	{
		// A new level 1 servant, short of row 2's condition.
		long low = GrantServant(10002000);
		ServantChangeLogic change = OpenFromDorm<ServantChangeLogic>(4, "ServantChange");
		ReplaceServantsLogic replace = OpenReplace(change, 2);
		var offered = User.Field<List<ServantsInfo>>(replace, "dataList");
		int index = offered.FindIndex(s => s.cardID == low);
		UITableView table = User.Field<UITableView>(replace, "servantsTableView");
		// Its cell shows the inactive view that marks it as not usable for this row.
		Assert.True(User.Field<UIView>(Cell<UITableViewReplaceServantsCell>(table, index), "inactiveView").gameObject.activeSelf);
		// Tapping it neither returns to the change screen nor records a pick.
		TapCell(table, index);
		Settle();
		Assert.Equal("ReplaceServants", Player.CurrentSceneName());
		// No material for row 2 is recorded.
		Assert.False(LSUIHandler.Inst.dicSeletedServantChange.ContainsKey(2));

		SceneManager.Inst.BackSceneAsync();
		GameFixture.WaitFor("ServantChange");
		Settle();
		// Without a material, the change press raises no alert and keeps the servant.
		User.Press(ChangeCell(GameFixture.Screen<ServantChangeLogic>(), 2), "TouchServantChangeButton", User.Button(0));
		// Alert() is read straight after the press, so an alert raised within it would be seen.
		Assert.Null(Alert());
		Assert.True(LSHandler.Inst.servants.ContainsKey(low));
		Home();
	}

	// ---- Altar and charge ---------------------------------------------------------------------

	// Home's altar, open from AltarOpenLV on.
	AltarSceneLogic OpenAltar()
	{
		// When the altar is closed, the user's level is raised to AltarOpenLV. This method uses
		// GrantUser, so it is not static.
		if (!LSHandler.Inst.user.isAltarOpen)
			GrantUser("iLV", GameSetting.Inst.AltarOpenLV);
		// Home menu button 0 opens the altar.
		User.Press(GameFixture.Screen<HomeSceneLogic>(), "TouchHomeMenuButton", User.Button(0 /* HomeMenu.Altar */));
		GameFixture.WaitFor("Altar");
		Settle();
		return GameFixture.Screen<AltarSceneLogic>();
	}

	[Fact]
	public void AltarSummonsAServantWithAChosenStone()
	{
		// One stone 4001 and altar energy at AltarFull1 are what the summon spends: both are zero
		// after.
		GrantItem(4001, 1);
		GrantUser("iAltarEnergy", GameSetting.Inst.AltarFull1);
		int fours = LSHandler.Inst.servants.Values.Count(v => v.idServant == 10004000);
		AltarSceneLogic altar = OpenAltar();

		// The stone: chosen among the held ones.
		User.Press(altar, "TouchSummonStoneButton", User.Button(0));
		GameFixture.WaitFor("MyItem");
		Settle();
		MyItemLogic stones = GameFixture.Screen<MyItemLogic>();
		// The stone list shows only item 4001, so the account is expected to hold no other summon
		// stone.
		Assert.Equal(new[] { 4001 }, User.Field<List<LSHandler.Item>>(stones, "_showItemList").Select(i => i.idItem));
		// The item id is what the stone list's touch handler takes. Picking returns to the altar
		// with that stone chosen.
		User.Press(stones, "TouchItem", 4001);
		GameFixture.WaitFor("Altar");
		Settle();
		altar = GameFixture.Screen<AltarSceneLogic>();
		Assert.Equal(4001, LSUIHandler.Inst.altar.idSummonStoneItem);

		// The summon: asked once more, then the card plays; a tap when it has played closes it.
		User.Press(altar, "TouchSummonButton", User.Button(0));
		// The summon asks once more; answering 0 goes ahead.
		AnswerAlert(0);
		// Once the card player exists, the new servant, the spent stone and the emptied energy are
		// all in place.
		GameFixture.Until(() => User.Field<ServantCardShopPlayer>(altar, "_servantCardShopPlayer") != null);
		Assert.Equal(fours + 1, LSHandler.Inst.servants.Values.Count(v => v.idServant == 10004000));
		Assert.Equal(0, LSHandler.Inst.GetItemCount(4001));
		Assert.Equal(0, LSHandler.Inst.user.iAltarEnergy);
		ServantCardShopPlayer card = User.Field<ServantCardShopPlayer>(altar, "_servantCardShopPlayer");
		// The card is tapped only once it has played, up to 900 frames. The tap then hides it.
		GameFixture.Until(() => !card.isPlaying, 900);
		User.Press(card, "TapBlockUpView", (UITapGestureRecognizer)null);
		Settle();
		Assert.False(card.gameObject.activeSelf);
		User.Press(altar, "TouchBackButton", User.Button(0));
		GameFixture.WaitFor("Home");
		Home();
	}

	[Fact]
	public void AltarSaysWhenNoStoneIsHeldOrTheEnergyIsShort()
	{
		// ToList takes the matches before any grant, so the pushes in the loop do not run under
		// the query's enumeration.
		foreach (LSHandler.Item stone in LSHandler.Inst.items.Values.Where(i => i.itemType == (int)ItemType.SummonStone).ToList())
			GrantItem(stone.idItem, -stone.iCount);
		// Altar energy at zero, for the short-energy alert at the end.
		GrantUser("iAltarEnergy", 0);
		AltarSceneLogic altar = OpenAltar();
		// With no stone held, the stone button alerts instead of opening the list.
		User.Press(altar, "TouchSummonStoneButton", User.Button(0));
		Assert.Equal(DatatableManager.GetUIText(UIText.ALTAR_EMPTY_SUMMON_STONE_MESSAGE), Alert().titleLabel.text);
		AnswerAlert(0);
		// With no stone chosen, the summon button alerts.
		User.Press(altar, "TouchSummonButton", User.Button(0));
		Assert.Equal(DatatableManager.GetUIText(UIText.ALTAR_SELECT_SUMMON_STONE_MESSAGE), Alert().titleLabel.text);
		AnswerAlert(0);

		// One stone lets the list open and a stone be chosen; the energy stays at zero.
		GrantItem(4001, 1);
		User.Press(altar, "TouchSummonStoneButton", User.Button(0));
		GameFixture.WaitFor("MyItem");
		Settle();
		User.Press(GameFixture.Screen<MyItemLogic>(), "TouchItem", 4001);
		GameFixture.WaitFor("Altar");
		Settle();
		User.Press(GameFixture.Screen<AltarSceneLogic>(), "TouchSummonButton", User.Button(0));
		// The energy check comes after a stone is chosen, and the stone is kept when it fails.
		Assert.Equal(DatatableManager.GetUIText(UIText.ALTAR_SHORT_ENERGY), Alert().titleLabel.text);
		AnswerAlert(0);
		Assert.Equal(1, LSHandler.Inst.GetItemCount(4001));
		Home();
	}

	[Fact]
	public void ChargeDevotesServantsToTheAltarsEnergy()
	{
		// A servant given to the altar, with energy at zero so the gain can be read exactly.
		long devoted = GrantServant(10004000);
		GrantUser("iAltarEnergy", 0);
		AltarSceneLogic altar = OpenAltar();
		User.Press(altar, "TouchEnergyButton", User.Button(0));
		GameFixture.WaitFor("Charge");
		Settle();
		ChargeLogic charge = GameFixture.Screen<ChargeLogic>();
		TapCell(User.Field<UITableView>(charge, "selectTableView"), IndexOf(charge, devoted));
		Assert.False(User.Field<UIButton>(charge, "chargeButton").isDisabled);
		// The charge press opens a confirm list, and its button 0 runs the charge and returns to
		// the altar.
		User.Press(charge, "TouchChargeButton", User.Button(0));
		User.Press(User.Field<ServantsPopupLogic>(charge, "servantsPopupLogic"), "TouchPopUpButton", User.Button(0));
		GameFixture.WaitFor("Altar");
		// The one servant raised the energy from 0 to 100.
		Assert.Equal(100, LSHandler.Inst.user.iAltarEnergy);
		Assert.False(LSHandler.Inst.servants.ContainsKey(devoted));
		// The altar is set to charge, and its player shows the energy rising.
		Assert.Equal(LSUIHandler.Altar.Type.Charge, LSUIHandler.Inst.altar.type);
		// The altar plays the energy rising; it can be left once it has.
		AltarPlayer player = User.Field<AltarPlayer>(GameFixture.Screen<AltarSceneLogic>(), "_altarPlayer");
		GameFixture.Until(() => !player.isPlaying, 900);
		Home();
	}

	[Fact]
	public void ChargeOffersNoLeaderAndKeepsLockedServants()
	{
		// One servant of the pair becomes leader, the other gets locked.
		long leader = GrantServant(10003000), locked = GrantServant(10003000);
		Assert.Null(GameFixture.Wait(cb => LSHandler.Inst.doLeaderSet(leader, 0, cb)));
		AltarSceneLogic altar = OpenAltar();
		User.Press(altar, "TouchEnergyButton", User.Button(0));
		GameFixture.WaitFor("Charge");
		Settle();
		ChargeLogic charge = GameFixture.Screen<ChargeLogic>();
		// The leader is left out of the charge list entirely.
		Assert.Equal(-1, IndexOf(charge, leader));
		UIButton lockButton = User.Field<UIButton>(charge, "lockButton");
		UITableView table = User.Field<UITableView>(charge, "selectTableView");
		// Lock mode as on the sell screen: a tap between the two presses locks the servant.
		User.Press(charge, "TouchLockButton", lockButton);
		TapCell(table, IndexOf(charge, locked));
		User.Press(charge, "TouchLockButton", lockButton);
		GameFixture.Until(() => !lockButton.isSelected);
		// In normal mode, the locked servant's tap selects nothing, so the charge button stays
		// disabled.
		TapCell(table, IndexOf(charge, locked));
		// An empty selection keeps the charge button disabled.
		Assert.True(User.Field<UIButton>(charge, "chargeButton").isDisabled);
		Home();
	}

	// ---- Atelier, items, ether ----------------------------------------------------------------

	static AtelierSceneLogic OpenAtelier()
	{
		// Home menu button 1 opens the atelier.
		User.Press(GameFixture.Screen<HomeSceneLogic>(), "TouchHomeMenuButton", User.Button(1 /* HomeMenu.Atelier */));
		GameFixture.WaitFor("Atelier");
		Settle();
		return GameFixture.Screen<AtelierSceneLogic>();
	}

	static UITableViewRecipeCell RecipeCell(AtelierSceneLogic atelier, int idRecipe)
	{
		// Recipes are found by RecipeID in the list the screen holds, and their index is the table
		// row.
		var recipes = User.Field<List<_Datatable.Recipe>>(atelier, "_recipeList");
		return Cell<UITableViewRecipeCell>(atelier.recipeTableView, recipes.FindIndex(r => r.RecipeID == idRecipe));
	}

	// Taps an item's thumbnail, as its button does.
	static void TapThumbnail(ItemThumbnail thumbnail)
	{
		// The thumbnail's own delegate is called with its button, the way a press on it would be.
		thumbnail.touchButtonDelegate(thumbnail.itemButton);
	}

	[Fact]
	public void AtelierCraftsARecipeFromItsMaterialsAndGold()
	{
		// Recipe 1 spends two item 1001 and 50 gold and makes one item 2001, the book, per the
		// asserts below.
		GrantItem(1001, 2);
		GrantUser("iGold", LSHandler.Inst.user.iGold + 50);
		long gold = LSHandler.Inst.user.iGold;
		int powder = LSHandler.Inst.GetItemCount(1001), books = LSHandler.Inst.GetItemCount(2001);
		AtelierSceneLogic atelier = OpenAtelier();
		UITableViewRecipeCell cell = RecipeCell(atelier, 1);
		Assert.False(cell.recipeMakeButton.isDisabled);
		// The make button is pressed through its handler after checking that it is enabled.
		User.Press(cell, "touchedRecipeMakeButton", cell.recipeMakeButton);
		// The book count is awaited, as the making ends after a request.
		GameFixture.Until(() => LSHandler.Inst.GetItemCount(2001) == books + 1);
		Assert.Equal(powder - 2, LSHandler.Inst.GetItemCount(1001));
		Assert.Equal(gold - 50, LSHandler.Inst.user.iGold);
		Settle();
		Home();
	}

	[Fact]
	public void AtelierUsesAnItemAndDecomposesAMaterial()
	{
		// One key, one powder and one gold cover the use and the decomposition below.
		GrantItem(6001, 1);
		GrantItem(1001, 1);
		GrantUser("iGold", LSHandler.Inst.user.iGold + 1);
		int slots = LSHandler.Inst.user.iServantSlot, powder = LSHandler.Inst.GetItemCount(1001), keys = LSHandler.Inst.GetItemCount(6001);
		long ether = LSHandler.Inst.user.iEther;
		AtelierSceneLogic atelier = OpenAtelier();
		DetailPopupView detail = atelier.itemDetailPopupView;

		// Use: the dorm key a recipe makes.
		TapThumbnail(RecipeCell(atelier, 2).outcomeItem);
		// The outcome of recipe 2 is a usable item: the detail's use button shows.
		Assert.True(detail.useItemButton.gameObject.activeSelf);
		User.Press(detail, "TouchUseButton", detail.useItemButton);
		GameFixture.Until(() => LSHandler.Inst.user.iServantSlot == slots + 5);
		Assert.Equal(keys - 1, LSHandler.Inst.GetItemCount(6001));

		// Decompose: the sand powder a recipe takes, for its ether.
		Settle();
		// Recipe 1's first material is the sand powder. Its detail's use button opens the
		// decomposition instead.
		TapThumbnail(RecipeCell(atelier, 1).materialItem0);
		User.Press(detail, "TouchUseButton", detail.useItemButton);
		DecompositionpopupView decompose = User.Field<DecompositionpopupView>(detail, "itemDecompositionpopupView");
		// The decomposition starts at a count of 1.
		Assert.Equal("1", decompose.itemCountLabel.text);
		User.Press(decompose, "TouchUseButton", decompose.useItemButton);
		// One powder decomposed gives one ether.
		GameFixture.Until(() => LSHandler.Inst.user.iEther == ether + 1);
		Assert.Equal(powder - 1, LSHandler.Inst.GetItemCount(1001));
		Settle();
		Home();
	}

	[Fact]
	public void AtelierMakesNothingShortOfMaterialsAndUsesNoSlotPastTheLimit()
	{
		// Item 1002 is emptied, and recipe 2 is then shown as not makeable.
		foreach (int id in new[] { 1002 })
			GrantItem(id, -LSHandler.Inst.GetItemCount(id));
		AtelierSceneLogic atelier = OpenAtelier();
		// Recipe 2's make button is disabled.
		Assert.True(RecipeCell(atelier, 2).recipeMakeButton.isDisabled);

		// A dorm key past the most servant slots there may be is refused, and the screen says so.
		GrantUser("iServantSlot", GameSetting.Inst.ServantAddMax - GameSetting.Inst.ServantMax);
		GrantItem(6001, 1);
		int keys = LSHandler.Inst.GetItemCount(6001);
		TapThumbnail(RecipeCell(atelier, 2).outcomeItem);
		User.Press(atelier.itemDetailPopupView, "TouchUseButton", atelier.itemDetailPopupView.useItemButton);
		// The refusal arrives after a request, so the alert is awaited.
		GameFixture.Until(() => Alert() != null);
		Assert.Equal(DatatableManager.GetUIText(UIText.ATELIER_INVALID_SERVANTSLOT), Alert().titleLabel.text);
		AnswerAlert(0);
		Assert.Equal(keys, LSHandler.Inst.GetItemCount(6001));
		// The slot value is set back to 0 for the tests that follow.
		GrantUser("iServantSlot", 0);
		Home();
	}

	// The item list, from the atelier's menu.
	static MyItemLogic OpenMyItems()
	{
		// The atelier's sub menu button, pressed with no argument, opens the item list.
		User.Press(OpenAtelier(), "TouchHomeSubMenuButton");
		GameFixture.WaitFor("MyItem");
		Settle();
		return GameFixture.Screen<MyItemLogic>();
	}

	[Fact]
	public void MyItemsUseAnItemAndDecomposeOthers()
	{
		GrantItem(6001, 1);
		GrantItem(1001, 2);
		GrantUser("iGold", LSHandler.Inst.user.iGold + 2);
		int slots = LSHandler.Inst.user.iServantSlot, keys = LSHandler.Inst.GetItemCount(6001), powder = LSHandler.Inst.GetItemCount(1001);
		long ether = LSHandler.Inst.user.iEther;
		MyItemLogic items = OpenMyItems();
		// The held ids in the list, compared as a plain list.
		var held = User.Field<List<LSHandler.Item>>(items, "_showItemList").Select(i => i.idItem).ToList();
		Assert.Contains(6001, held);
		// The trophy item is not in this list; the trophy list opened from the profile shows it.
		Assert.DoesNotContain(12001, held);

		User.Press(items, "TouchItem", 6001);
		Assert.True(items.itemDetailPopupView.thisView.gameObject.activeInHierarchy);
		User.Press(items.itemDetailPopupView, "TouchUseButton", items.itemDetailPopupView.useItemButton);
		GameFixture.Until(() => LSHandler.Inst.user.iServantSlot == slots + 5);
		Assert.Equal(keys - 1, LSHandler.Inst.GetItemCount(6001));

		// Two of the sand powder decomposed at once.
		Settle();
		User.Press(items, "TouchItem", 1001);
		User.Press(items.itemDetailPopupView, "TouchUseButton", items.itemDetailPopupView.useItemButton);
		DecompositionpopupView decompose = User.Field<DecompositionpopupView>(items.itemDetailPopupView, "itemDecompositionpopupView");
		Assert.True(decompose.thisView.gameObject.activeInHierarchy);
		// A press and release of count up raises the count by one, from 1 to 2.
		User.Press(decompose, "TouchItemCountUp", decompose.itemcounUp);
		User.Press(decompose, "TouchItemCountUpStop", decompose.itemcounUp);
		// The count label reads "2" before the use.
		Assert.Equal("2", decompose.itemCountLabel.text);
		User.Press(decompose, "TouchUseButton", decompose.useItemButton);
		GameFixture.Until(() => LSHandler.Inst.user.iEther == ether + 2);
		Assert.Equal(powder - 2, LSHandler.Inst.GetItemCount(1001));
		Settle();
		Home();
	}

	[Fact]
	public void MyItemsSetAndRemoveTheProfilesTrophy()
	{
		// One trophy item, set as the profile's trophy and then removed.
		GrantItem(12001, 1);
		User.Press(GameFixture.Screen<HomeSceneLogic>(), "TouchHomeSubMenuButton", User.Button(0 /* MyInfo */));
		GameFixture.WaitFor("UserInformation");
		Settle();
		// The profile's trophy button opens the item list showing trophies.
		User.Press(User.Field<UserInformation>(User.Screen, "userInformation"), "TouchTrophyButton", User.Button(0));
		GameFixture.WaitFor("MyItem");
		Settle();
		MyItemLogic trophies = GameFixture.Screen<MyItemLogic>();
		// The trophy list shows only item 12001, so no other trophy is expected to be held.
		Assert.Equal(new[] { 12001 }, User.Field<List<LSHandler.Item>>(trophies, "_showItemList").Select(i => i.idItem));
		User.Press(trophies, "TouchItem", 12001);
		GameFixture.WaitFor("UserInformation");
		Assert.Equal(12001, LSHandler.Inst.user.idTrophyItem);
		// The server's user record holds the set trophy too, compared as a long.
		Assert.Equal(12001L, Convert.ToInt64(ServerUser["idTrophyItem"]));

		Settle();
		User.Press(User.Field<UserInformation>(User.Screen, "userInformation"), "TouchTrophyButton", User.Button(0));
		GameFixture.WaitFor("MyItem");
		Settle();
		// The list's delete handler, pressed with no argument, removes the trophy and returns to
		// the profile.
		User.Press(GameFixture.Screen<MyItemLogic>(), "TouchDeleteTrophy");
		GameFixture.WaitFor("UserInformation");
		// A removed trophy reads as id 0.
		Assert.Equal(0, LSHandler.Inst.user.idTrophyItem);
		Home();
	}

	[Fact]
	public void MyItemsDecomposeNothingWithoutTheGoldItCosts()
	{
		GrantItem(1002, 1);
		// With no gold, decomposing item 1002 is not allowed.
		GrantUser("iGold", 0);
		MyItemLogic items = OpenMyItems();
		User.Press(items, "TouchItem", 1002);
		User.Press(items.itemDetailPopupView, "TouchUseButton", items.itemDetailPopupView.useItemButton);
		DecompositionpopupView decompose = User.Field<DecompositionpopupView>(items.itemDetailPopupView, "itemDecompositionpopupView");
		// The use button is disabled.
		Assert.True(decompose.useItemButton.isDisabled);
		// The price label is shown in red.
		Assert.Equal(UnityEngine.Color.red, decompose.GoldPriceLabel.fontColor);
		Home();
	}

	[Fact]
	public void PurifySummonsWithEther()
	{
		// Ether at exactly the basic price, so one normal summon spends it all.
		GrantUser("iEther", GameSetting.Inst.EtherSummonBasicPrice);
		int powder = LSHandler.Inst.GetItemCount(1001);
		User.Press(OpenAtelier(), "TouchPurifyButton");
		GameFixture.WaitFor("Purify");
		Settle();
		PurifyLogic purify = GameFixture.Screen<PurifyLogic>();
		Assert.False(purify.NomalItemButton.isDisabled);
		// Button 1 is the normal summon.
		User.Press(purify, "TouchPurify", User.Button(1));
		// The powder count is awaited, as the summon ends after a request. It draws one item 1001.
		GameFixture.Until(() => LSHandler.Inst.GetItemCount(1001) == powder + 1);
		Assert.Equal(0, LSHandler.Inst.user.iEther);

		// The summon plays; at its clip's event the draw is shown.
		PurifyRwdItem shown = User.Field<PurifyRwdItem>(purify, "_PurifyRewardItem");
		// The reward item's name label is set at its clip's event, awaited until it shows the name
		// formatted for one item 1001.
		GameFixture.Until(() => User.Field<UILabel>(shown, "itemNameLabel").text == LSUIHandler.ItemNameFormat(1001, 1, false));
		Assert.Equal(LSUIHandler.ItemNameFormat(1001, 1, false), User.Field<UILabel>(shown, "itemNameLabel").text);
		// With its ether spent, the normal button is disabled.
		Assert.True(purify.NomalItemButton.isDisabled);
		Settle();
		Home();
	}

	[Fact]
	public void PurifyOffersNoSummonShortOfItsEther()
	{
		// Ether one short of the high price.
		GrantUser("iEther", GameSetting.Inst.EtherSummonHighPrice - 1);
		User.Press(OpenAtelier(), "TouchPurifyButton");
		GameFixture.WaitFor("Purify");
		Settle();
		PurifyLogic purify = GameFixture.Screen<PurifyLogic>();
		// The high summon is disabled, while the normal one stays enabled at this ether.
		Assert.True(purify.HighItemButton.isDisabled);
		Assert.False(purify.NomalItemButton.isDisabled);
		Home();
	}
}
