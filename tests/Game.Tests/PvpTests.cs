// PVP jobs (the dark-bravatia / alter-sidian screens), from Home through the screens' own handlers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Every test ends by going back to Home, and the GameFixture xUnit hands in carries the game from
/// test to test: flags, decks, classes and currencies one test leaves are what the next sees. So
/// helpers check before acting: whether the first-visit reward is taken, whether there is a leader,
/// whether a free class exists.
/// </summary>
[Collection("Game")]
public class PvpTests : IDisposable
{
	/// <summary>
	/// Gives the tests the server's records (Server.UserRecord, Server.Records), so a state can be
	/// written on the server and in the client's copy without a request.
	/// </summary>
	readonly GameFixture _game;
	/// <summary>
	/// Error and exception lines logged while this test runs. xUnit makes a new instance for each
	/// test, so each list holds one test's lines.
	/// </summary>
	readonly List<string> _log = new List<string>();

	public PvpTests(GameFixture game)
	{
		_game = game;
		Debug.Logged += Logged;
	}

	/// <summary>
	/// Each kept line starts with its LogType name, for example "Exception: …". Dispose relies on
	/// that prefix to pick out the exceptions.
	/// </summary>
	void Logged(LogType type, string text)
	{
		if (type == LogType.Exception || type == LogType.Error) _log.Add(type + ": " + text);
	}

	// A job ends with no script having thrown.
	public void Dispose()
	{
		// Debug.Logged is a static event. Without removing the handler, this finished instance
		// would keep collecting the log lines of later tests.
		Debug.Logged -= Logged;
		// Only exceptions fail the test. Error lines are not checked on their own, but they appear
		// in the failure message with everything else recorded.
		Assert.False(_log.Any(l => l.StartsWith("Exception")), string.Join("\n", _log));
	}

	/// <summary>
	/// Looks at every object and returns the first component of type T whose GameObject is active
	/// in the hierarchy, or null. Inactive copies of a popup are skipped.
	/// </summary>
	static T Find<T>() where T : Component
	{
		return Engine.AllObjects().Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null && c.gameObject.activeInHierarchy);
	}

	// The alert shown last: its button of that index (0 confirm, 1 cancel) is pressed.
	static void Alert(int button)
	{
		// Waits until at least one active alert exists before looking for the last one.
		GameFixture.Until(() => Find<UIAlertView>() != null);
		// The same filter as Find, but Last instead of First. When two alerts are active, the
		// press goes to the one later in AllObjects' order.
		UIAlertView alert = Engine.AllObjects().Select(o => o.GetComponent<UIAlertView>()).Last(c => c != null && c.gameObject.activeInHierarchy);
		// Waits for the alert's private _isAnimation flag to be false, so the press lands on an
		// alert that has finished opening.
		GameFixture.Until(() => !User.Field<bool>(alert, "_isAnimation"));
		User.Press(alert, "TouchAlertButton", User.Button(button));
		// Uses UnityEngine.Object's bool conversion, which is false once the object is destroyed.
		// Alert returns only when this alert is gone, so a following Alert call cannot find it
		// again.
		GameFixture.Until(() => !alert);
	}

	static void Home()
	{
		// Loads Home as a single scene from whatever screen is current, then waits for it.
		SceneManager.Inst.LoadSceneAsync_Single("Home");
		GameFixture.WaitFor("Home");
	}

	// Home -> the bottom bar's PVP button -> PVPMain, taking the first-visit reward once.
	static PVPMainSceneLogic PvpMain()
	{
		// Presses only once the bottom bar's _isShowComplete field is true. Button(0) is the
		// argument the handler is called with.
		GameFixture.Until(() => User.Field<bool>(BottomBar.Inst, "_isShowComplete"));
		User.Press(BottomBar.Inst, "TouchDarkBravatiaMain", User.Button(0));
		GameFixture.WaitFor("PVPMain");
		PVPMainSceneLogic main = GameFixture.Screen<PVPMainSceneLogic>();
		// With no alterSidian_reward_0 flag, the PVPMain screen offers the first-visit reward. The
		// alert is confirmed, then the reward screen is touched away once it is active. With the
		// flag present, nothing is asked; PvpMainGivesTheFirstVisitRewardOnce checks that case.
		if (!LSHandler.Inst.flags.ContainsKey("alterSidian_reward_0"))
		{
			Alert(0);
			GameFixture.Until(() => DarkBravatiaRewardScreen.mThis.gameObject.activeSelf);
			User.Press(DarkBravatiaRewardScreen.mThis, "On_Touch");
		}
		return main;
	}

	// The user as the tutorial leaves one: the first servant leads (the lobby shows the leader).
	// The start's account has none yet (its initServant sets no leader): it is set here.
	void Leader()
	{
		// A leader already set, by the tutorial or an earlier test, is left as it is.
		if (LSHandler.Inst.user.idLeaderServant != 0) return;
		// The lowest servant uid is taken as the first servant. Min throws on an empty key set, so
		// the account must hold at least one servant.
		long uid = LSHandler.Inst.servants.Keys.Min();
		// Written to the server's user record and to the client's user alike, so both agree
		// without a request.
		_game.Server.UserRecord(LSHandler.Inst.user.uidUser)["uidLeader"] = uid;
		LSHandler.Inst.user.uidLeader = uid;
	}

	// PVPMain -> the battle lobby (the season, and the first opponents on the first entry).
	BattleLobbyLogic Lobby()
	{
		Leader();
		User.Press(PvpMain(), "Click_BattleLobby");
		GameFixture.WaitFor("BattleLobby");
		BattleLobbyLogic lobby = GameFixture.Screen<BattleLobbyLogic>();
		// Waits until the lobby's m_EnemyList holds at least one entry, meaning the opponents have
		// arrived and been drawn.
		GameFixture.Until(() => User.Field<List<EnemyTeamUI>>(lobby, "m_EnemyList").Count > 0);
		return lobby;
	}

	/// <summary>
	/// Deck slot 0's list of servant ids, where 0 is an empty place. Reading it throws when
	/// m_DecInfos has no key 0, so ClearDeck and AutoDeck check ContainsKey(0) in their waits
	/// before calling it.
	/// </summary>
	static List<int> Deck { get { return LSHandler.m_MyPVPData.m_DecInfos[0].Deck; } }

	// The lobby's back button: PVPMain again (with the season asked again), then Home.
	static void LobbyBack(BattleLobbyLogic lobby)
	{
		// Back goes to PVPMain, and from there the test jumps to Home by loading the scene.
		User.Press(lobby, "Click_BackButton");
		GameFixture.WaitFor("PVPMain");
		Home();
	}

	[Fact]
	public void BattleLobbyOpensWithTheSeasonAndTheOpponents()
	{
		BattleLobbyLogic lobby = Lobby();
		// The first entry sets the alterSidian_refresh_first flag. The opponents number 3, both in
		// LSHandler.m_PVPEnemys and in the lobby's list.
		Assert.True(LSHandler.Inst.m_PVPSeasonID > 0);
		Assert.True(LSHandler.Inst.flags.ContainsKey("alterSidian_refresh_first"));
		Assert.Equal(3, LSHandler.m_PVPEnemys.Count);
		Assert.Equal(3, User.Field<List<EnemyTeamUI>>(lobby, "m_EnemyList").Count);
		LobbyBack(lobby);
	}

	[Fact]
	public void BattleLobbyAutoFillsAndClearsTheDeck()
	{
		BattleLobbyLogic lobby = Lobby();
		AutoDeck(lobby);
		// The auto fill puts exactly 3 units in the deck, and the deck's iBP becomes positive.
		// ClearDeck then checks that every place goes back to 0.
		Assert.Equal(3, Deck.Count(id => id != 0));
		Assert.True(LSHandler.m_MyPVPData.m_DecInfos[0].iBP > 0);
		ClearDeck(lobby);
		LobbyBack(lobby);
	}

	[Fact]
	public void BattleLobbyPlacesAUnitChosenInTheSelectList()
	{
		BattleLobbyLogic lobby = Lobby();
		// Starting from an empty deck means the placed unit is the only nonzero id afterwards,
		// which the count of 1 checks.
		ClearDeck(lobby);
		// The team's second place, then the unit the select list offers, placed there.
		PvpLobbyTeamUI team = User.Field<PvpLobbyTeamUI>(lobby, "m_MyTeamUI");
		// Touching the second member place opens the select list. Its SelectActor is the unit it
		// offers before anything else is touched.
		User.Press(team.m_PvpCharacterInfos[1], "On_Click_TeamMember");
		PvpActorSelectUI select = PvpActorSelectUI.mThis;
		Pvp_LobbyCharacterInfo chosen = select.SelectActor;
		Assert.NotNull(chosen);
		User.Press(select, "OnClick_Batch");
		// The placement is seen when deck place 1 holds the chosen unit's idServant, and the team
		// UI's second place shows that same actor.
		GameFixture.Until(() => Deck[1] == chosen.Actor.idServant);
		Assert.Equal(1, Deck.Count(id => id != 0));
		Assert.Equal(chosen.Actor, team.m_PvpCharacterInfos[1].Actor);
		LobbyBack(lobby);
	}

	/// <summary>
	/// The text of the confirm window's description, read from its private m_DescText.
	/// </summary>
	static string ConfirmText { get { return User.Field<STText>(PVPConfirmWindow.mThis, "m_DescText").text; } }

	/// <summary>
	/// True while the confirm window's animator is shown. Tests use it to learn whether a price or
	/// confirm prompt came up after a press.
	/// </summary>
	static bool ConfirmShown { get { return User.Field<TweenUIAnimator>(PVPConfirmWindow.mThis, "m_Ani").IsShow; } }

	// A unit that has fought its AP out today, on the server and in the client's copy.
	void SpendAp(PVPActor actor)
	{
		// The server keeps each unit under the key idServant.ToString() in the user's AlterSidian
		// records. Numbers there are stored as long, hence 0L.
		var unit = (Dictionary<string, object>)_game.Server.Records(LSHandler.Inst.user.uidUser, "AlterSidian")[actor.idServant.ToString()];
		unit["iAP"] = 0L;
		// iAPSync is set to the server's current day, so the zero AP counts as today's.
		unit["iAPSync"] = LSHandler.Inst.serverOffsetTimeDay;
		// The client's PVPActor gets the same two values, so the lobby sees the spent AP without a
		// reload.
		actor.iAP = 0;
		actor.iAPSync = LSHandler.Inst.serverOffsetTimeDay;
	}

	static void ClearDeck(BattleLobbyLogic lobby)
	{
		User.Press(lobby, "OnClick_ClearMyTeam");
		// Waits for slot 0 to exist and for every id in it to be 0.
		GameFixture.Until(() => LSHandler.m_MyPVPData.m_DecInfos.ContainsKey(0) && Deck.All(id => id == 0));
	}

	static void AutoDeck(BattleLobbyLogic lobby)
	{
		// Clearing first means the wait's condition, more than zero units, can only be met by the
		// auto fill and not by units left from before.
		ClearDeck(lobby);
		User.Press(lobby, "OnClick_AutoBatch");
		GameFixture.Until(() => LSHandler.m_MyPVPData.m_DecInfos.ContainsKey(0) && Deck.Count(id => id != 0) > 0);
	}

	[Fact]
	public void BattleLobbyRefreshesTheOpponentList()
	{
		BattleLobbyLogic lobby = Lobby();
		// The opponent keys before the refresh. The wait below needs a list with none of them.
		var before = LSHandler.m_PVPEnemys.Keys.ToList();
		int darkCrystal = LSHandler.Inst.user.iDarkCrystal;
		// No alterSidian_refresh_free flag means this refresh costs nothing. With the flag, the
		// price prompt comes up first.
		bool free = !LSHandler.Inst.flags.ContainsKey("alterSidian_refresh_free");
		User.Press(lobby, "OnClick_EnemyListRefresh");
		if (!free)
		{
			// Not free again within the hour: the dark-crystal price is asked first.
			Assert.True(ConfirmShown);
			User.Press(PVPConfirmWindow.mThis, "OnClck_OK");
		}
		// Waits until no old key is left, that is, until a wholly new list has arrived.
		GameFixture.Until(() => !LSHandler.m_PVPEnemys.Keys.Intersect(before).Any());
		Assert.Equal(3, User.Field<List<EnemyTeamUI>>(lobby, "m_EnemyList").Count);
		// The expected dark crystals: unchanged when free, otherwise the refresh price is taken
		// off. For example, 500 held and a price of 50 leave 450.
		Assert.Equal(darkCrystal - (free ? 0 : PvPSetting.Inst.PvPBattleList_Reset_DarkCrystalPrice), LSHandler.Inst.user.iDarkCrystal);
		// Whether the refresh was free or paid, the flag is set afterwards, so the next refresh is
		// not free.
		Assert.True(LSHandler.Inst.flags.ContainsKey("alterSidian_refresh_free"));
		LobbyBack(lobby);
	}

	[Fact]
	public void BattleLobbyChargesTheApOfAPlacedUnit()
	{
		BattleLobbyLogic lobby = Lobby();
		AutoDeck(lobby);
		PvpLobbyTeamUI team = User.Field<PvpLobbyTeamUI>(lobby, "m_MyTeamUI");
		// The first place of the auto-filled team.
		Pvp_LobbyCharacterInfo placed = team.m_PvpCharacterInfos[0];
		SpendAp(placed.Actor);
		// A full charge costs the per-AP price times AP_MAX. For example, a price of 10 and an
		// AP_MAX of 5 make 50 dark crystals.
		int cost = PvPSetting.Inst.PvPServant_Ap_Cost * placed.Actor.AP_MAX;
		int darkCrystal = LSHandler.Inst.user.iDarkCrystal;
		// A placed unit with no AP: charge it (or take it off the team).
		User.Press(placed, "On_Click_TeamMember");
		Assert.True(ConfirmShown);
		User.Press(PVPConfirmWindow.mThis, "OnClck_OK");
		GameFixture.Until(() => placed.Actor.AP == placed.Actor.AP_MAX);
		Assert.Equal(darkCrystal - cost, LSHandler.Inst.user.iDarkCrystal);
		LobbyBack(lobby);
	}

	[Fact]
	public void BattleLobbyWillNotStartWithAnEmptyDeck()
	{
		BattleLobbyLogic lobby = Lobby();
		ClearDeck(lobby);
		// An opponent that can still be fought. First throws if the lobby shows none.
		EnemyTeamUI enemy = User.Field<List<EnemyTeamUI>>(lobby, "m_EnemyList").First(e => e.PVPData.IsBattleEnable());
		User.Press(enemy, "OnClickBattle");
		Assert.True(ConfirmShown);
		// With the deck cleared, the confirm window shows the no-AP text instead of starting a
		// battle.
		Assert.Equal(DatatableManager.GetUIText(UIText.PVP_INCLUDE_NO_AP_SIDIAN_TEXT), ConfirmText);
		User.Press(PVPConfirmWindow.mThis, "OnClck_OK");
		// 30 frames after OK the scene is still BattleLobby, and the opponent is still fightable,
		// so no battle began.
		for (int i = 0; i < 30; i++) Engine.Step();
		Assert.Equal("BattleLobby", Player.CurrentSceneName());
		Assert.True(enemy.PVPData.IsBattleEnable());
		LobbyBack(lobby);
	}

	// An opponent not yet fought (the list refreshed when all are).
	static EnemyTeamUI Opponent(BattleLobbyLogic lobby)
	{
		// Refreshes only when every opponent has been fought. A paid refresh's prompt is accepted,
		// and the wait asks for a list with none of the old keys.
		if (!LSHandler.m_PVPEnemys.Values.Any(e => e.IsBattleEnable()))
		{
			var before = LSHandler.m_PVPEnemys.Keys.ToList();
			User.Press(lobby, "OnClick_EnemyListRefresh");
			if (ConfirmShown) User.Press(PVPConfirmWindow.mThis, "OnClck_OK");
			GameFixture.Until(() => !LSHandler.m_PVPEnemys.Keys.Intersect(before).Any());
		}
		// First throws if no fightable opponent is left even after the refresh.
		return User.Field<List<EnemyTeamUI>>(lobby, "m_EnemyList").First(e => e.PVPData.IsBattleEnable());
	}

	// The lobby, a full deck, and the battle against an opponent started.
	BattlePVPLogic Battle()
	{
		BattleLobbyLogic lobby = Lobby();
		// AutoDeck gives the deck its units before the battle, since an empty deck gets the no-AP
		// prompt instead of a battle.
		AutoDeck(lobby);
		EnemyTeamUI enemy = Opponent(lobby);
		User.Press(enemy, "OnClickBattle");
		// Past the day's rewarded battles, the lobby asks whether to fight on.
		if (ConfirmShown) User.Press(PVPConfirmWindow.mThis, "OnClck_OK");
		GameFixture.WaitFor("BattlePVP");
		return GameFixture.Screen<BattlePVPLogic>();
	}

	/// <summary>
	/// The user's result for the current season, or null when the user has none yet.
	/// </summary>
	static LSHandler.AlterSidianRP SeasonResult
	{
		get
		{
			LSHandler.AlterSidianRP rp;
			// TryGetValue keeps a season with no result from throwing; the tests read null as zero
			// battles.
			return LSHandler.Inst.m_AlterSidianRP.TryGetValue(LSHandler.Inst.m_PVPSeasonID, out rp) ? rp : null;
		}
	}

	/// <summary>
	/// True while the given popup's private m_Ani animator is shown.
	/// </summary>
	static bool Shown(Component popup) { return User.Field<TweenUIAnimator>(popup, "m_Ani").IsShow; }

	// The result popup, then each reward pack's screen, then the lobby again.
	static void BattleResult()
	{
		// After OK, frames are stepped one by one while the scene is BattlePVP. Each reward screen
		// is touched once it is active and its isPlay field is false, until the scene changes and
		// the lobby is up again.
		User.Press(PVPBattleResultPopup.mThis, "OnClick_OK");
		while (Player.CurrentSceneName() == "BattlePVP")
		{
			Engine.Step();
			if (DarkBravatiaRewardScreen.mThis != null && DarkBravatiaRewardScreen.mThis.gameObject.activeSelf && !User.Field<bool>(DarkBravatiaRewardScreen.mThis, "isPlay"))
				User.Press(DarkBravatiaRewardScreen.mThis, "On_Touch");
		}
		GameFixture.WaitFor("BattleLobby");
	}

	[Fact]
	public void BattlePvpPlaysAWholeBattleAndSendsItsResult()
	{
		LSHandler.AlterSidianRP before = SeasonResult;
		// With no result yet, the expected counts start at 0 and the score starts at
		// PvP_Score_Basic.
		int battles = before == null ? 0 : before.iBattleCount, wins = before == null ? 0 : before.iWin;
		int score = before == null ? PvPSetting.Inst.PvP_Score_Basic : before.iScore;
		LSHandler.Flag date, count;
		// The battle is expected to open the win pack when there is no battle-date flag, or the
		// date is not today, or there is no daily count flag, or the count is under
		// PvPWinRwd_DailyMax. For example, a max of 5 with 3 battles today is rewarded; with 5 it
		// is not.
		bool rewarded = !LSHandler.Inst.flags.TryGetValue("alterSidian_battle_date", out date) || date.iValue != LSHandler.Inst.serverOffsetTimeDay
			|| !LSHandler.Inst.flags.TryGetValue("alterSidian_battle_max", out count) || count.iValue < PvPSetting.Inst.PvPWinRwd_DailyMax;
		BattlePVPLogic battle = Battle();
		// The deck's nonzero ids mapped to the user's units. The three of them are checked for
		// spent AP after the battle.
		List<PVPActor> team = Deck.Where(id => id != 0).Select(id => LSHandler.m_MyPVPData.m_AlterSidians[id]).ToList();
		Assert.Equal(3, team.Count);
		// The client simulates the battle itself, to the end and the result popup: three units
		// against the bot's one win it.
		GameFixture.Until(() => PVPBattleResultPopup.mThis != null && Shown(PVPBattleResultPopup.mThis), 9000);
		Assert.True(User.Field<GameObject>(battle, "m_WinObject").activeSelf);
		Assert.False(User.Field<GameObject>(battle, "m_LoseObject").activeSelf);
		// One more battle and one more win in the season's result. The new score is the old one
		// plus the battle's m_ScoreDelta, which must be positive.
		Assert.Equal(battles + 1, SeasonResult.iBattleCount);
		Assert.Equal(wins + 1, SeasonResult.iWin);
		Assert.True(battle.m_ScoreDelta > 0);
		Assert.Equal(score + battle.m_ScoreDelta, SeasonResult.iScore);
		// Each of the three units ends with AP below AP_MAX, as fighting spends it.
		Assert.All(team, a => Assert.True(a.AP < a.AP_MAX));
		// The day's first win opens the win pack (PvPWinRwd), shown after the result.
		if (rewarded)
			Assert.NotEmpty(BattlePVPLogic.m_PackRewards);
		// Clears the result and reward screens before leaving through the lobby.
		BattleResult();
		LobbyBack(GameFixture.Screen<BattleLobbyLogic>());
	}

	// The battle under way: the cards are out and their clocks run.
	static void Fighting(BattlePVPLogic battle)
	{
		// Waits up to 600 frames until the battle has started and its m_IsEnableUpdateBattleTime
		// flag is on, so pause and the speed buttons act on a running battle.
		GameFixture.Until(() => battle.BattleStarted && User.Field<bool>(battle, "m_IsEnableUpdateBattleTime"), 600);
	}

	[Fact]
	public void BattlePvpPausesResumesAndGivesUp()
	{
		LSHandler.AlterSidianRP before = SeasonResult;
		int losses = before == null ? 0 : before.iLose;
		BattlePVPLogic battle = Battle();
		Fighting(battle);
		// Find returns the option buttons that are active in the hierarchy.
		PVPBattleOptionButtonGroup options = Find<PVPBattleOptionButtonGroup>();
		User.Press(options, "OnClick_PauseButton");
		Assert.True(battle.IsPause);
		Assert.True(PvpPauseWindow.mThis.gameObject.activeSelf);
		// After one frame while paused, BattleDelataTime is 0: no battle time passes in a pause.
		Engine.Step();
		Assert.Equal(0f, battle.BattleDelataTime);
		User.Press(PvpPauseWindow.mThis, "OnClick_Resume");
		Assert.False(battle.IsPause);
		Assert.False(PvpPauseWindow.mThis.gameObject.activeSelf);
		// Paused again, the user gives the battle up: it ends lost.
		User.Press(options, "OnClick_PauseButton");
		// Giving up goes through the confirm window, whose text must be the give-up question,
		// before the battle ends.
		User.Press(PvpPauseWindow.mThis, "OnClick_Giveup");
		Assert.Equal(DatatableManager.GetUIText(UIText.PVP_GIVE_UP_CONFIRM), ConfirmText);
		User.Press(PVPConfirmWindow.mThis, "OnClck_OK");
		GameFixture.Until(() => Shown(PVPBattleResultPopup.mThis), 3000);
		Assert.True(User.Field<GameObject>(battle, "m_LoseObject").activeSelf);
		// A battle given up counts as one more loss in the season's result.
		Assert.Equal(losses + 1, SeasonResult.iLose);
		BattleResult();
		LobbyBack(GameFixture.Screen<BattleLobbyLogic>());
	}

	[Fact]
	public void BattlePvpOptionsSetTheSpeedAndTheAutoSkill()
	{
		BattlePVPLogic battle = Battle();
		Fighting(battle);
		PVPBattleOptionButtonGroup options = Find<PVPBattleOptionButtonGroup>();
		// Pressing OnClick_NormalButton turns PVP_Fast_Mode on and sets the time scale to the
		// quick-mode speed. OnClick_FastButton turns it off and sets the scale to 1.
		User.Press(options, "OnClick_NormalButton");
		Assert.True(LSHandler.Inst.clientData.PVP_Fast_Mode);
		Assert.Equal(PvPSetting.Inst.PvPBattle_Quick_Mode_Double_Speed, battle.BattleTimeScale);
		User.Press(options, "OnClick_FastButton");
		Assert.False(LSHandler.Inst.clientData.PVP_Fast_Mode);
		Assert.Equal(1f, battle.BattleTimeScale);
		ImageCheckButton autoSkill = User.Field<ImageCheckButton>(battle, "m_AutoSkillCheck");
		bool auto = LSHandler.Inst.clientData.AutoSkill;
		// Pressing it twice flips AutoSkill and then restores it, so later tests find the setting
		// as it was.
		User.Press(autoSkill, "OnClick");
		Assert.Equal(!auto, LSHandler.Inst.clientData.AutoSkill);
		User.Press(autoSkill, "OnClick");
		Assert.Equal(auto, LSHandler.Inst.clientData.AutoSkill);
		// Once the options are checked, the battle runs to its result so the test can leave
		// through the result screens.
		GameFixture.Until(() => Shown(PVPBattleResultPopup.mThis), 9000);
		BattleResult();
		LobbyBack(GameFixture.Screen<BattleLobbyLogic>());
	}

	// Other players, through the game server's own protocol: each signs up, takes the first
	// servant and the first-visit units, fights a bot and so holds a place in the season's ranking.
	static int _rivals;

	/// <summary>
	/// The static _rivals counts the rivals made so far, so a later call adds only the missing
	/// ones. Rivals(7) after Rivals(7) sends nothing.
	/// </summary>
	static void Rivals(int count)
	{
		// Posts straight to the server on loopback at the configured serverPort, with no client
		// between.
		using (var http = new System.Net.Http.HttpClient { BaseAddress = new Uri("http://127.0.0.1:" + (int)Global.cfg.GetNumber("serverPort", 0) + "/") })
		{
			// Sends the body as JSON and asserts that the reply's error is null, so any step that
			// fails fails the test at once.
			System.Text.Json.JsonElement Send(string path, object body)
			{
				var content = new System.Net.Http.StringContent(System.Text.Json.JsonSerializer.Serialize(body));
				string text = http.PostAsync(path, content).Result.Content.ReadAsStringAsync().Result;
				System.Text.Json.JsonElement reply = System.Text.Json.JsonDocument.Parse(text).RootElement;
				Assert.Equal(System.Text.Json.JsonValueKind.Null, reply.GetProperty("error").ValueKind);
				return reply;
			}
			// The first event with that name. First throws when the reply has none.
			System.Text.Json.JsonElement Event(System.Text.Json.JsonElement reply, string name)
			{
				return reply.GetProperty("events").EnumerateArray().First(e => e[0].GetString() == name);
			}
			for (; _rivals < count; _rivals++)
			{
				// Each rival signs up with its own device name and display name, rival-N and Rival
				// N. The uid is the second element of evtSignup.
				var signup = Event(Send("se", new { args = new object[] { "signup", "rival-" + _rivals, "pw", "Rival " + _rivals, "" } }), "evtSignup");
				long uid = signup[1].GetInt64();
				// The session token is the third element of evtLogin.
				string token = Event(Send("se", new { args = new object[] { "login", uid, "pw", "rival-" + _rivals, 1000 } }), "evtLogin")[2].GetString();
				// A channel is asked for with an empty body; its id comes back as result and is
				// then bound to the uid and joined with the token.
				string ch = Send("ch", new { }).GetProperty("result").GetString();
				Send("ch", new { ch, args = new object[] { "uid", uid } });
				Send("ch", new { ch, args = new object[] { "join", token, "google", "rival-" + _rivals, 0 } });
				// The rival gets the first servant and the first-visit units, then a deck with one
				// unit in the first place.
				Send("ch", new { ch, args = new object[] { "initServant", 0 } });
				Send("ch", new { ch, args = new object[] { "alterSidianReward", 0 } });
				Send("ch", new { ch, args = new object[] { "alterSidianSetDeck", 0, new[] { 10001000, 0, 0, 0, 0, 0 } } });
				// Element 1 of evtAlterSidianEnemys is an object keyed by enemy id. The first key,
				// parsed, is the opponent fought.
				var enemies = Event(Send("ch", new { ch, args = new object[] { "alterSidianPvPEnemyRefresh", 4 } }), "evtAlterSidianEnemys")[1];
				long enemy = long.Parse(enemies.EnumerateObject().First().Name);
				Send("ch", new { ch, args = new object[] { "alterSidianBattleStart", enemy } });
				// The third argument alternates between 0 and 1 from one rival to the next.
				Send("ch", new { ch, args = new object[] { "alterSidianBattle", enemy, _rivals % 2, "log" } });
			}
		}
	}

	// PVPMain -> the ranking, by way of the lobby, whose back button tells the season.
	PVPRankingSceneLogic Ranking()
	{
		User.Press(Lobby(), "Click_BackButton");
		GameFixture.WaitFor("PVPMain");
		// From PVPMain the ranking button opens the PVPRanking screen.
		User.Press(GameFixture.Screen<PVPMainSceneLogic>(), "Click_Ranking");
		GameFixture.WaitFor("PVPRanking");
		return GameFixture.Screen<PVPRankingSceneLogic>();
	}

	static List<RankListItem> Rows(PVPRankingSceneLogic ranking)
	{
		// The ranking's rows are the children of m_ListRoot that carry an active RankListItem.
		// Inactive rows are left out of the count.
		return User.Field<Transform>(ranking, "m_ListRoot").Cast<Transform>().Select(t => t.GetComponent<RankListItem>()).Where(r => r != null && r.gameObject.activeSelf).ToList();
	}

	static void RankingBack(PVPRankingSceneLogic ranking)
	{
		User.Press(ranking, "OnClick_Back");
		GameFixture.WaitFor("PVPMain");
		Home();
	}

	[Fact]
	public void PvpRankingPagesThroughTheSeason()
	{
		// Seven rivals join the season's ranking, so the ranking has entries past its first page.
		Rivals(7);
		PVPRankingSceneLogic ranking = Ranking();
		// The first page starts at index 0, is full, and shows rank 1, and the next button is
		// shown.
		Assert.Equal(0, PVPRankingSceneLogic.CurrentStartIndex);
		Assert.Equal(PVPRankingSceneLogic.ListViewItemCount, Rows(ranking).Count);
		Assert.Equal(1, PVPRankingSceneLogic.m_RankListData.rankInfo.ranks[0].rank);
		Assert.True(User.Field<STButton>(ranking, "m_NextBtn").gameObject.activeSelf);
		User.Press(ranking, "OnClick_NextRank");
		// The next page starts at ListViewItemCount, and its first rank is one past it. For
		// example, 5 rows a page gives start 5 and rank 6. Its rows equal the ranks received,
		// which may be fewer than a full page.
		GameFixture.Until(() => PVPRankingSceneLogic.CurrentStartIndex == PVPRankingSceneLogic.ListViewItemCount);
		Assert.Equal(PVPRankingSceneLogic.ListViewItemCount + 1, PVPRankingSceneLogic.m_RankListData.rankInfo.ranks[0].rank);
		Assert.Equal(PVPRankingSceneLogic.m_RankListData.rankInfo.ranks.Count, Rows(ranking).Count);
		Assert.True(User.Field<STButton>(ranking, "m_PrevBtn").gameObject.activeSelf);
		User.Press(ranking, "OnClick_PrevRank");
		// The previous button brings the start back to 0 and rank 1 to the top again.
		GameFixture.Until(() => PVPRankingSceneLogic.CurrentStartIndex == 0);
		Assert.Equal(1, PVPRankingSceneLogic.m_RankListData.rankInfo.ranks[0].rank);
		RankingBack(ranking);
	}

	// The user's result of the season before, as a user who fought then has one.
	void LastSeasonResult()
	{
		// The season before is the current season id minus one.
		long season = LSHandler.Inst.m_PVPSeasonID - 1;
		var results = _game.Server.Records(LSHandler.Inst.user.uidUser, "AlterSidianRP");
		// The record is added only if absent, so one an earlier test left, perhaps with its reward
		// taken, stays as it is.
		if (!results.ContainsKey(season.ToString()))
			results[season.ToString()] = new Dictionary<string, object>
			{
				{ "uidAlterSidianRP", 1L }, { "uidUser", LSHandler.Inst.user.uidUser }, { "iDate", season }, { "iScore", 1100L }, { "iWin", 3L }, { "iLose", 1L }, { "iBattleCount", 4L }, { "iReward", 0L },
			};
	}

	// The rank reward popup's get button, and the reward screens it brings.
	static void GetRankReward()
	{
		// After the press, it waits until the get button is interactable again or a reward screen
		// is up. Then it steps and touches each finished reward screen until the button is
		// interactable.
		User.Press(PVPRankRewardPopup.mThis, "OnClick_GetReward");
		GameFixture.Until(() => User.Field<STButton>(PVPRankRewardPopup.mThis, "m_MyRewardGetButton").interactable || DarkBravatiaRewardScreen.mThis.gameObject.activeSelf);
		while (!User.Field<STButton>(PVPRankRewardPopup.mThis, "m_MyRewardGetButton").interactable)
		{
			Engine.Step();
			if (DarkBravatiaRewardScreen.mThis.gameObject.activeSelf && !User.Field<bool>(DarkBravatiaRewardScreen.mThis, "isPlay"))
				User.Press(DarkBravatiaRewardScreen.mThis, "On_Touch");
		}
	}

	[Fact]
	public void PvpRankingGivesTheLastSeasonsRankRewardOnce()
	{
		PVPRankingSceneLogic ranking = Ranking();
		// The record is written after the ranking is open but before the reward popup is opened,
		// so the popup's request finds it.
		LastSeasonResult();
		long season = LSHandler.Inst.m_PVPSeasonID - 1;
		User.Press(ranking, "OnClick_RankRwd");
		Assert.True(Shown(PVPRankRewardPopup.mThis));
		int gold = (int)LSHandler.Inst.user.iGold;
		// The reward counts as taken when the client holds last season's result with a nonzero
		// iReward. Then only the second, empty ask is made.
		bool taken = LSHandler.Inst.m_AlterSidianRP.ContainsKey(season) && LSHandler.Inst.m_AlterSidianRP[season].iReward != 0;
		if (!taken)
		{
			GetRankReward();
			Assert.Equal(1, LSHandler.Inst.m_AlterSidianRP[season].iReward);
			// The first get sets iReward to 1 and adds that pack row's GoldMin to the user's gold.
			Assert.Equal(gold + Datatable.Inst.dtPvPPack[3].GoldMin, (int)LSHandler.Inst.user.iGold);
			gold = (int)LSHandler.Inst.user.iGold;
		}
		// Asked again, the server gives nothing more.
		GetRankReward();
		// The second ask leaves the gold unchanged and gives no pack rewards.
		Assert.Equal(gold, (int)LSHandler.Inst.user.iGold);
		Assert.Empty(BattlePVPLogic.m_PackRewards);
		User.Press(PVPRankRewardPopup.mThis, "OnClick_Close");
		RankingBack(ranking);
	}

	static DarkBravatiaSummonLogic Summon()
	{
		// PvpMain passes through the first-visit reward when it is still owed, then the summon
		// button opens DarkBravatiaSummon.
		User.Press(PvpMain(), "Click_BattleSummon");
		GameFixture.WaitFor("DarkBravatiaSummon");
		return GameFixture.Screen<DarkBravatiaSummonLogic>();
	}

	static void SummonBack(DarkBravatiaSummonLogic summon)
	{
		User.Press(summon, "TouchBackButton");
		GameFixture.WaitFor("PVPMain");
		Home();
	}

	static PackSlot Pack(DarkBravatiaSummonLogic summon, int shop)
	{
		// The pack slot whose private _pvppackShop row has the given ID. The ?. skips slots with
		// no row, and First throws when no slot matches.
		return summon.packScrollView.panelObj.GetComponentsInChildren<PackSlot>().First(p => User.Field<_Datatable.PvPPackShop>(p, "_pvppackShop")?.ID == shop);
	}

	// The reward screen of what was given, touched away once its slots are in.
	static List<LSHandler.Reward> Rewards()
	{
		// Waits until the reward screen is active and its isPlay field is false, meaning its slots
		// are in.
		GameFixture.Until(() => DarkBravatiaRewardScreen.mThis.gameObject.activeSelf && !User.Field<bool>(DarkBravatiaRewardScreen.mThis, "isPlay"));
		// A copy of the shown rewards is taken before the touch that closes the screen.
		var shown = new List<LSHandler.Reward>(User.Field<List<LSHandler.Reward>>(DarkBravatiaRewardScreen.mThis, "_rewards"));
		// Each reward has its slot, with its icon.
		RewardThumbnail_U[] icons = DarkBravatiaRewardScreen.mThis.GetComponentsInChildren<RewardThumbnail_U>();
		Assert.Equal(shown.Count, icons.Length);
		// Each thumbnail's icon must have a sprite.
		Assert.All(icons, icon => Assert.NotNull(User.Field<UnityEngine.UI.Image>(icon, "thumbnailIcon").sprite));
		User.Press(DarkBravatiaRewardScreen.mThis, "On_Touch");
		return shown;
	}

	[Fact]
	public void DarkBravatiaSummonBuysAPackAndShowsWhatItGave()
	{
		DarkBravatiaSummonLogic summon = Summon();
		// Shop row 1 names the pack, and the pack row gives the dark crystals that come back with
		// it.
		_Datatable.PvPPackShop shop = Datatable.Inst.dtPvPPackShop[1];
		_Datatable.PvPPack pack = Datatable.Inst.dtPvPPack[shop.PackID];
		int darkCrystal = LSHandler.Inst.user.iDarkCrystal;
		var cards = LSHandler.m_MyPVPData.m_AlterSidians.Values.ToDictionary(a => a.idServant, a => a.iCount);
		User.Press(Pack(summon, 1), "TouchSummon");
		Alert(0);
		List<LSHandler.Reward> shown = Rewards();
		Assert.Equal(3, shown.Count(r => r.type == "AlterSidian"));
		// The expected dark crystals: before, minus the shop price, plus the pack's
		// DarkCrystalMin. For example, 500 − 100 + 20 gives 420.
		Assert.Equal(darkCrystal - shop.PriceValue + pack.DarkCrystalMin, LSHandler.Inst.user.iDarkCrystal);
		// Each unit reward's values[0] is a servant id, and that unit's card count is one more
		// than before the purchase.
		foreach (LSHandler.Reward r in shown.Where(r => r.type == "AlterSidian"))
			Assert.Equal(cards[int.Parse(r.values[0])] + 1, LSHandler.m_MyPVPData.m_AlterSidians[int.Parse(r.values[0])].iCount);
		SummonBack(summon);
	}

	[Fact]
	public void DarkBravatiaSummonBuysAClassPack()
	{
		DarkBravatiaSummonLogic summon = Summon();
		int classes = LSHandler.m_MyPVPData.m_AlterSidianClasses.Count;
		User.Press(Pack(summon, 2), "TouchSummon");
		Alert(0);
		List<LSHandler.Reward> shown = Rewards();
		// The class pack gives exactly one reward, of type AlterSidianClass, and one more class,
		// with idClass 1001 and no servant.
		Assert.Equal("AlterSidianClass", Assert.Single(shown).type);
		Assert.Equal(classes + 1, LSHandler.m_MyPVPData.m_AlterSidianClasses.Count);
		Assert.Contains(LSHandler.m_MyPVPData.m_AlterSidianClasses.Values, c => c.idClass == 1001 && c.idServant == 0);
		SummonBack(summon);
	}

	[Fact]
	public void DarkBravatiaSummonListsAPacksContents()
	{
		DarkBravatiaSummonLogic summon = Summon();
		User.Press(Pack(summon, 1), "ShowSummonListPopup");
		Assert.True(PackListPopup.mThis.gameObject.activeSelf);
		// The contents popup for shop 1 lists 3 items. ClickPopup closes it.
		Assert.Equal(3, PackListPopup.mThis.scrollView.panelObj.GetComponentsInChildren<PackListItem>().Length);
		User.Press(PackListPopup.mThis, "ClickPopup");
		SummonBack(summon);
	}

	// A servant of the user's at its full level, as one who raised it has (the servants screens' work).
	void FullLevel(LSHandler.Servant servant)
	{
		// The client's level and the server's Servant record, keyed by uidServant, are both set to
		// fullMaxLevel; the server stores it as long.
		servant.iLV = servant.fullMaxLevel;
		((Dictionary<string, object>)_game.Server.Records(LSHandler.Inst.user.uidUser, "Servant")[servant.uidServant.ToString()])["iLV"] = (long)servant.iLV;
	}

	static PvpSummonListItem AlterSummon(DarkBravatiaSummonLogic summon, Func<int, bool> servant)
	{
		// The first unit-summon item whose shop row's ServantID passes the given test. First
		// throws if none does.
		return summon.alterScrollView.panelObj.GetComponentsInChildren<PvpSummonListItem>().First(i => servant(i.GetPvpPackShop().ServantID));
	}

	[Fact]
	public void DarkBravatiaSummonMakesAnAlterSidianOfAFullLevelServant()
	{
		LSHandler.Servant servant = LSHandler.Inst.servants.Values.First();
		FullLevel(servant);
		DarkBravatiaSummonLogic summon = Summon();
		// The item for the servant just raised to full level.
		PvpSummonListItem item = AlterSummon(summon, id => id == servant.idServant);
		long gold = LSHandler.Inst.user.iGold;
		User.Press(item, "TouchShowInfoPopup");
		User.Press(AlterManageUI.m_this_manage, "TouchSummonButton");
		// The first alert confirms the summon. The second is closed after the unit's iAlter turns
		// nonzero.
		Alert(0);
		GameFixture.Until(() => LSHandler.m_MyPVPData.m_AlterSidians[servant.idServant].iAlter != 0);
		Alert(0);
		// The summon costs the item's PriceValue in gold, and the item leaves the list.
		Assert.Equal(gold - item.GetPvpPackShop().PriceValue, LSHandler.Inst.user.iGold);
		Assert.DoesNotContain(summon.alterScrollView.panelObj.GetComponentsInChildren<PvpSummonListItem>(), i => i.GetPvpPackShop().ServantID == servant.idServant);
		SummonBack(summon);
	}

	[Fact]
	public void DarkBravatiaSummonRefusesAUnitWithNoServantAtFullLevel()
	{
		DarkBravatiaSummonLogic summon = Summon();
		// An item that is not summoned yet and has no servant of that id at full level.
		PvpSummonListItem item = AlterSummon(summon, id => !DarkBravatiaHelper.CheckAlreadySummon(id) && !LSHandler.Inst.servants.Values.Any(s => s.idServant == id && s.iLV == s.fullMaxLevel));
		long gold = LSHandler.Inst.user.iGold;
		User.Press(item, "TouchShowInfoPopup");
		User.Press(AlterManageUI.m_this_manage, "TouchSummonButton");
		GameFixture.Until(() => Find<UIAlertView>() != null);
		// The refusal alert's title is checked while it is still up, before Alert closes it.
		Assert.Equal(DatatableManager.GetUIText(UIText.ALTERSUMMON_NOT_ENOUGHT_SIDIAN_CONDITION), Find<UIAlertView>().titleLabel.text);
		Alert(0);
		// The unit's iAlter stays 0 and the gold is unchanged, so nothing was bought.
		Assert.Equal(0, LSHandler.m_MyPVPData.m_AlterSidians[item.GetPvpPackShop().ServantID].iAlter);
		Assert.Equal(gold, LSHandler.Inst.user.iGold);
		SummonBack(summon);
	}

	static AlterSidianListLogic AlterList()
	{
		User.Press(PvpMain(), "Click_BattleAlterSidianList");
		GameFixture.WaitFor("AlterSidianList");
		return GameFixture.Screen<AlterSidianListLogic>();
	}

	// A unit's slot in the list, touched: the manage popup for it.
	static AlterManageUI Manage(AlterSidianListLogic list, PVPActor actor)
	{
		// The list slot whose private _pvpActor has the unit's idServant.
		AlterSidianInfoSlot slot = list.alterSidianScrollView.panelObj.GetComponentsInChildren<AlterSidianInfoSlot>().First(s => User.Field<PVPActor>(s, "_pvpActor").idServant == actor.idServant);
		User.Press(slot, "TouchSlot");
		// Opening the manage popup turns the touch block on. AlterListBack checks that HidePopup
		// turns it off again.
		Assert.True(TouchBlockForPopUp.mThis.Block);
		return AlterManageUI.m_this_manage;
	}

	static void AlterListBack(AlterSidianListLogic list)
	{
		User.Press(AlterManageUI.m_this_manage, "HidePopup");
		Assert.False(TouchBlockForPopUp.mThis.Block);
		User.Press(list, "TouchBackButton");
		GameFixture.WaitFor("PVPMain");
		Home();
	}

	/// <summary>
	/// The title of the first active alert. Tests read it before Alert(0) closes that alert.
	/// </summary>
	static string AlertText { get { return Find<UIAlertView>().titleLabel.text; } }

	// A class no unit has taken, bought in the summon screen when there is none.
	static PVPClass FreeClass()
	{
		// A class pack is bought only when no class is free; shop 2 gives one class.
		if (!LSHandler.m_MyPVPData.m_AlterSidianClasses.Values.Any(c => c.idServant == 0))
		{
			DarkBravatiaSummonLogic summon = Summon();
			User.Press(Pack(summon, 2), "TouchSummon");
			Alert(0);
			Rewards();
			SummonBack(summon);
		}
		// First throws if no free class exists even after the purchase.
		return LSHandler.m_MyPVPData.m_AlterSidianClasses.Values.First(c => c.idServant == 0);
	}

	// The manage popup's class tab, its change tab, a free class picked and the change confirmed.
	static void SetClass(AlterManageUI manage, PVPClass pvpClass)
	{
		User.Press(manage, "TouchClassManageTap");
		// On the class tab the change-job view opens. The picked slot must report IsPick before
		// the change is sent.
		User.Press(manage, "TouchShowChangeJobButton");
		AlterSidianClassSlot slot = manage.ChangeClassScrollView.panelObj.GetComponentsInChildren<AlterSidianClassSlot>().First(s => s.PvpClass == pvpClass);
		User.Press(slot, "TouchSlot");
		Assert.True(slot.IsPick);
		User.Press(manage, "TouchChangeClassButton");
		// The first alert confirms the change. The second is closed after the class's idServant is
		// set.
		Alert(0);
		GameFixture.Until(() => pvpClass.idServant != 0);
		Alert(0);
	}

	// A unit with a class of its own (one given a class through the manage popup when none has).
	static PVPActor EquippedUnit()
	{
		// An equipped unit is reused when there is one. Otherwise the first unit is given a free
		// class through the list screen.
		PVPActor actor = LSHandler.m_MyPVPData.m_AlterSidians.Values.FirstOrDefault(a => a.uidAlterSidianClass != 0);
		if (actor != null) return actor;
		PVPClass pvpClass = FreeClass();
		AlterSidianListLogic list = AlterList();
		actor = LSHandler.m_MyPVPData.m_AlterSidians.Values.First();
		SetClass(Manage(list, actor), pvpClass);
		AlterListBack(list);
		return actor;
	}

	[Fact]
	public void AlterSidianListLevelsAUnitUp()
	{
		AlterSidianListLogic list = AlterList();
		// A unit below max level that holds at least CARD_MAX cards. First throws if none
		// qualifies.
		PVPActor actor = LSHandler.m_MyPVPData.m_AlterSidians.Values.First(a => !a.isMaxLevel && a.iCount >= a.CARD_MAX);
		int level = actor.iLV, cards = actor.iCount, etherBefore = LSHandler.Inst.user.iDarkEther;
		// The level table row of the current level gives the cards and the dark ether the level-up
		// takes.
		_Datatable.PvPServantLV row = Datatable.Inst.dtPvPServantLV[level];
		AlterManageUI manage = Manage(list, actor);
		User.Press(manage, "TouchCharactorLevelUp");
		GameFixture.Until(() => actor.iLV == level + 1);
		Assert.Equal(DatatableManager.GetUIText(UIText.ALTERSIDIAN_LEVEL_UP_SUCCESS), AlertText);
		Alert(0);
		// For example, 10 cards and a ReqCardCount of 5 leave 5 cards.
		Assert.Equal(cards - row.ReqCardCount, actor.iCount);
		Assert.Equal(etherBefore - row.PriceDarkEther, LSHandler.Inst.user.iDarkEther);
		AlterListBack(list);
	}

	[Fact]
	public void AlterSidianListWillNotLevelUpWithoutTheCards()
	{
		AlterSidianListLogic list = AlterList();
		PVPActor actor = LSHandler.m_MyPVPData.m_AlterSidians.Values.First();
		AlterManageUI manage = Manage(list, actor);
		// Levelled while its cards last; then the check refuses, and nothing is asked of the server.
		for (int i = 0; i < 10 && actor.iCount >= actor.CARD_MAX && !actor.isMaxLevel; i++)
		{
			int level = actor.iLV;
			User.Press(manage, "TouchCharactorLevelUp");
			GameFixture.Until(() => actor.iLV == level + 1);
			Alert(0);
		}
		int before = actor.iLV, ether = LSHandler.Inst.user.iDarkEther;
		// The refused press shows its alert at once, and the level and the dark ether stay as they
		// were.
		User.Press(manage, "TouchCharactorLevelUp");
		Assert.Equal(DatatableManager.GetUIText(UIText.DARKLUSSID_EXP_NOT_ENOUGH), AlertText);
		Alert(0);
		Assert.Equal(before, actor.iLV);
		Assert.Equal(ether, LSHandler.Inst.user.iDarkEther);
		AlterListBack(list);
	}

	[Fact]
	public void AlterManageUISetsAUnitsClass()
	{
		PVPClass pvpClass = FreeClass();
		AlterSidianListLogic list = AlterList();
		// A unit with no class is preferred; if every unit has one, the first unit is used.
		PVPActor actor = LSHandler.m_MyPVPData.m_AlterSidians.Values.FirstOrDefault(a => a.uidAlterSidianClass == 0) ?? LSHandler.m_MyPVPData.m_AlterSidians.Values.First();
		SetClass(Manage(list, actor), pvpClass);
		// The unit holds the class's uid and the class holds the unit's servant id, and
		// actor.Class is that same object.
		Assert.Equal(pvpClass.uidAlterSidianClass, actor.uidAlterSidianClass);
		Assert.Equal(actor.idServant, pvpClass.idServant);
		Assert.Same(pvpClass, actor.Class);
		AlterListBack(list);
	}

	[Fact]
	public void AlterManageUIRaisesAClassLevel()
	{
		PVPActor actor = EquippedUnit();
		PVPClass pvpClass = actor.Class;
		int level = pvpClass.iLV, ether = LSHandler.Inst.user.iDarkEther;
		// The charge is the level's PriceDarkEther less the class's EXP. For example, 300 needed
		// with 120 EXP held charges 180.
		int price = Datatable.Inst.dtPvPServantClassLV[DarkBravatiaHelper.GetClassLvKey(pvpClass)].PriceDarkEther - pvpClass.iEXP;
		AlterSidianListLogic list = AlterList();
		AlterManageUI manage = Manage(list, actor);
		User.Press(manage, "TouchClassManageTap");
		User.Press(manage, "TouchClassLevelUp");
		GameFixture.Until(() => pvpClass.iLV == level + 1);
		Assert.Equal(DatatableManager.GetUIText(UIText.ALTERSIDIAN_CLASS_LV_UP_SUCCESS), AlertText);
		Alert(0);
		Assert.Equal(ether - price, LSHandler.Inst.user.iDarkEther);
		AlterListBack(list);
	}

	[Fact]
	public void AlterManageUIWillNotRaiseTheBasicClass()
	{
		AlterSidianListLogic list = AlterList();
		// The check runs only when some unit has no class. Otherwise the test just leaves the
		// screen.
		PVPActor actor = LSHandler.m_MyPVPData.m_AlterSidians.Values.FirstOrDefault(a => a.uidAlterSidianClass == 0);
		if (actor != null)
		{
			AlterManageUI manage = Manage(list, actor);
			User.Press(manage, "TouchClassManageTap");
			User.Press(manage, "TouchClassLevelUp");
			Assert.Equal(DatatableManager.GetUIText(UIText.ALTERSIDIAN_CLASS_STUDENT_NOT_CLASS_LEVELUP), AlertText);
			Alert(0);
			// After the refusal the unit still has no class.
			Assert.Equal(0, actor.uidAlterSidianClass);
		}
		AlterListBack(list);
	}

	[Fact]
	public void AlterManageUIEnchantsAClassWithAnother()
	{
		PVPActor actor = EquippedUnit();
		PVPClass material = FreeClass();
		PVPClass pvpClass = actor.Class;
		int enchant = pvpClass.iEnchantLV;
		long gold = LSHandler.Inst.user.iGold;
		// The enchant price in gold comes from the enchant table row of the class's current
		// enchant key, read before the enchant.
		int price = Datatable.Inst.dtPvPServantClassEnchantLV[DarkBravatiaHelper.GetEnchantClassKeyId(pvpClass)].PriceGold;
		AlterSidianListLogic list = AlterList();
		AlterManageUI manage = Manage(list, actor);
		User.Press(manage, "TouchClassManageTap");
		User.Press(manage, "TouchEnchantShowButton");
		// Nothing picked: the popup asks for a class first.
		User.Press(manage, "TouchEnchantButton");
		Assert.Equal(DatatableManager.GetUIText(UIText.ENCHANT_CLASS_NO_SELECT), AlertText);
		Alert(0);
		// The free class is picked as material. It is removed once the enchant level rises.
		AlterSidianClassSlot slot = manage.EnchantScrollView.panelObj.GetComponentsInChildren<AlterSidianClassSlot>().First(s => s.PvpClass == material);
		User.Press(slot, "TouchSlot");
		User.Press(manage, "TouchEnchantButton");
		GameFixture.Until(() => pvpClass.iEnchantLV == enchant + 1);
		Assert.False(LSHandler.m_MyPVPData.m_AlterSidianClasses.ContainsKey(material.uidAlterSidianClass));
		Assert.Equal(gold - price, LSHandler.Inst.user.iGold);
		// The enchant result popup is shown.
		Assert.True(manage.alterSidianEnchantResultPopup.gameObject.activeSelf);
		AlterListBack(list);
	}

	[Fact]
	public void AlterManageUIRaisesAClassSkill()
	{
		PVPActor actor = EquippedUnit();
		PVPClass pvpClass = actor.Class;
		// The class's current special skill row gives the next skill id and the gold it costs.
		_Datatable.PvPServantSkill skill = Datatable.Inst.dtPvPServantSkill[pvpClass.idSpecialSkill];
		long gold = LSHandler.Inst.user.iGold;
		AlterSidianListLogic list = AlterList();
		AlterManageUI manage = Manage(list, actor);
		User.Press(manage, "TouchClassManageTap");
		User.Press(manage, "TouchClassSkillLevelUp");
		// Raising the skill swaps idSpecialSkill for the row's NextLevelID.
		GameFixture.Until(() => pvpClass.idSpecialSkill == skill.NextLevelID);
		Assert.Equal(DatatableManager.GetUIText(UIText.ALTERSIDIAN_CLASS_SKILL_LEVEL_LV), AlertText);
		Alert(0);
		Assert.Equal(gold - skill.NextLevelUpGoldCost, LSHandler.Inst.user.iGold);
		AlterListBack(list);
	}

	static AlterSidianClassLogic ClassList()
	{
		User.Press(PvpMain(), "Click_AlterSidianClassList");
		GameFixture.WaitFor("AlterSidianClassList");
		return GameFixture.Screen<AlterSidianClassLogic>();
	}

	static void ClassListBack(AlterSidianClassLogic list)
	{
		User.Press(list, "TouchBackButton");
		GameFixture.WaitFor("PVPMain");
		Home();
	}

	[Fact]
	public void AlterSidianClassListListsTheClassesAndEnchantsOne()
	{
		PVPClass material = FreeClass();
		AlterSidianClassLogic list = ClassList();
		// The list shows one slot per class owned, and the count text shows owned /
		// AlterClassMaxCount.
		Assert.Equal(LSHandler.m_MyPVPData.m_AlterSidianClasses.Count, list.alterSidianListScrollView.panelObj.GetComponentsInChildren<AlterSidianClassSlot>().Length);
		Assert.Equal(SUtil.Format("{0} / {1}", LSHandler.m_MyPVPData.m_AlterSidianClasses.Count, LSHandler.Inst.user.AlterClassMaxCount), list.slotCountText.text);
		// A class of the list, enchanted there with a free class of its group.
		PVPClass target = LSHandler.m_MyPVPData.m_AlterSidianClasses.Values.FirstOrDefault(c => c != material && c.idServant == 0);
		// With no other free class to enchant, the test leaves the list, buys a class pack and
		// comes back.
		if (target == null)
		{
			ClassListBack(list);
			// Summon's return value is not kept. The screen is fetched again with
			// GameFixture.Screen.
			Summon();
			DarkBravatiaSummonLogic summon = GameFixture.Screen<DarkBravatiaSummonLogic>();
			User.Press(Pack(summon, 2), "TouchSummon");
			Alert(0);
			Rewards();
			SummonBack(summon);
			target = LSHandler.m_MyPVPData.m_AlterSidianClasses.Values.First(c => c != material && c.idServant == 0);
			list = ClassList();
		}
		int enchant = target.iEnchantLV;
		User.Press(list.alterSidianListScrollView.panelObj.GetComponentsInChildren<AlterSidianClassSlot>().First(s => s.PvpClass == target), "TouchSlot");
		AlterManageUI manage = AlterManageUI.m_this_manage;
		// Touching a list slot opens the manage popup, and the free material class is picked in
		// its enchant list.
		User.Press(manage.EnchantScrollView.panelObj.GetComponentsInChildren<AlterSidianClassSlot>().First(s => s.PvpClass == material), "TouchSlot");
		User.Press(manage, "TouchEnchantButton");
		GameFixture.Until(() => target.iEnchantLV == enchant + 1);
		Assert.False(LSHandler.m_MyPVPData.m_AlterSidianClasses.ContainsKey(material.uidAlterSidianClass));
		User.Press(manage, "HidePopup");
		ClassListBack(list);
	}

	[Fact]
	public void AlterSidianClassListBuysAClassSlot()
	{
		AlterSidianClassLogic list = ClassList();
		int slots = LSHandler.Inst.user.AlterClassMaxCount, darkCrystal = LSHandler.Inst.user.iDarkCrystal;
		User.Press(list, "TouchChargeSlot");
		Alert(0);
		// Each purchase adds PvPServantClass_Add_Unit slots for PvPServantClass_Add_DarkCrystal
		// dark crystals. The count text ends with the new maximum.
		GameFixture.Until(() => LSHandler.Inst.user.AlterClassMaxCount == slots + PvPSetting.Inst.PvPServantClass_Add_Unit);
		Assert.Equal(DatatableManager.GetUIText(UIText.ALTERSIDIAN_CLASS_SLOT_ADD_SUCCES), AlertText);
		Alert(0);
		Assert.Equal(darkCrystal - PvPSetting.Inst.PvPServantClass_Add_DarkCrystal, LSHandler.Inst.user.iDarkCrystal);
		Assert.EndsWith("/ " + LSHandler.Inst.user.AlterClassMaxCount, list.slotCountText.text);
		ClassListBack(list);
	}

	[Fact]
	public void AlterSidianClassListStopsAtTheMostSlots()
	{
		AlterSidianClassLogic list = ClassList();
		// Buys slots until the maximum is reached. Each round confirms, waits for the count to
		// grow, and closes the success alert.
		while (LSHandler.Inst.user.AlterClassMaxCount < PvPSetting.Inst.PvPServantClass_AddMax)
		{
			int slots = LSHandler.Inst.user.AlterClassMaxCount;
			User.Press(list, "TouchChargeSlot");
			Alert(0);
			GameFixture.Until(() => LSHandler.Inst.user.AlterClassMaxCount > slots);
			Alert(0);
		}
		int darkCrystal = LSHandler.Inst.user.iDarkCrystal;
		// At the maximum, the press shows the slot-max alert, and the slots and dark crystals stay
		// unchanged.
		User.Press(list, "TouchChargeSlot");
		Assert.Equal(DatatableManager.GetUIText(UIText.ALTERSIDIAN_CLASS_SLOT_ADD_MAX), AlertText);
		Alert(0);
		Assert.Equal(PvPSetting.Inst.PvPServantClass_AddMax, LSHandler.Inst.user.AlterClassMaxCount);
		Assert.Equal(darkCrystal, LSHandler.Inst.user.iDarkCrystal);
		ClassListBack(list);
	}

	// The user's crystals (bought in the shop, which answers unpaid here), on the server and in the client.
	void Crystals(int count)
	{
		// The server's record and the client's user get the same count, stored as long on the
		// server.
		_game.Server.UserRecord(LSHandler.Inst.user.uidUser)["iCrystal_google"] = (long)count;
		LSHandler.Inst.user.iCrystal_google = count;
	}

	[Fact]
	public void TopBarBuysNoDarkCrystalsWithoutCrystals()
	{
		PvpMain();
		Crystals(0);
		int darkCrystal = LSHandler.Inst.user.iDarkCrystal;
		User.Press(TopBar.Inst, "TouchChargeDarkCrystal", User.Button(0));
		// With no crystals, the purchase popup's count shows "0".
		Assert.Equal("0", TopBar.Inst.darkCrystalPurchasePopup.itemCountLabel.text);
		User.Press(TopBar.Inst.darkCrystalPurchasePopup, "TouchPruchaseButton", User.Button(0));
		// The purchase press shows no alert, and after 30 frames the dark crystals are unchanged.
		Assert.Null(Find<UIAlertView>());
		for (int i = 0; i < 30; i++) Engine.Step();
		Assert.Equal(darkCrystal, LSHandler.Inst.user.iDarkCrystal);
		Home();
	}

	[Fact]
	public void PvpMainGivesTheFirstVisitRewardOnce()
	{
		PvpMain();
		// The first visit sets alterSidian_reward_0 to 1 and gives 3 units and some dark crystals.
		// On later runs these hold from the visit an earlier test made.
		Assert.Equal(1, LSHandler.Inst.flags["alterSidian_reward_0"].iValue);
		Assert.Equal(3, LSHandler.m_MyPVPData.m_AlterSidians.Count);
		Assert.True(LSHandler.Inst.user.iDarkCrystal > 0);
		Home();
		// A second visit asks nothing.
		PvpMain();
		// With the flag set, the second visit brings up no alert.
		Assert.Null(Find<UIAlertView>());
		Home();
	}
}
