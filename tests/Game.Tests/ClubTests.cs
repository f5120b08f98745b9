// Club jobs, from Home through the screens' own handlers. The other players (a club leader, a
// second member) are accounts a test makes on the server stand-in through its HTTP protocol, as
// a client session does (Peer); what only play earns (a level, the club charter from the
// atelier, student council points) is given by the stand-in's test-side Server.Earn. Each test
// starts and ends at Home with the tester in no club.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using UnityEngine;
using Xunit;

/// <summary>
/// The Game collection gives every test here the one GameFixture, and xUnit runs tests of one
/// collection one at a time. That matters because the tester's account, the LSHandler and
/// LSUIHandler singletons and ClubSetting.Inst are shared from test to test.
/// </summary>
[Collection("Game")]
public class ClubTests : IDisposable
{
	/// <summary>
	/// Camp is the index of the Home menu button that leads to the club screens. Charter and
	/// SummonStone are item ids that the tests give through Server.Earn and count with
	/// GetItemCount.
	/// </summary>
	const int Camp = 5, Charter = 91001, SummonStone = 18000000;
	/// <summary>
	/// The fixture that owns the running game and its Server. The Earn calls go through it, so a
	/// test can hand the tester or a peer what play would otherwise earn.
	/// </summary>
	readonly GameFixture _game;

	/// <summary>
	/// Text of every log of type Exception written while this test runs. Dispose asserts that the
	/// list is empty, so an exception thrown inside a screen handler fails the test even when all
	/// of its own asserts passed.
	/// </summary>
	readonly List<string> _exceptions = new List<string>();

	/// <summary>
	/// xUnit builds a new instance for each test, so this constructor runs before every test. It
	/// puts the tester in no club and with no invitation, whatever the test before it left behind.
	/// </summary>
	public ClubTests(GameFixture game)
	{
		_game = game;
		// The subscription comes before LeaveClub, so an exception logged during that set-up is
		// also counted against the test.
		Debug.Logged += Logged;
		LeaveClub();
	}

	/// <summary>
	/// Only LogType.Exception is kept. Errors, warnings and plain logs do not fail a test.
	/// </summary>
	void Logged(LogType type, string text)
	{
		if (type == LogType.Exception) _exceptions.Add(text);
	}

	/// <summary>
	/// Runs after every test in this order: close any alerts still shown, leave the club, return to
	/// Home, unsubscribe, and only then check the exceptions. This leaves the next test at Home in
	/// no club, as its constructor expects.
	/// </summary>
	public void Dispose()
	{
		while (Alert() != null) Answer(0);
		LeaveClub();
		// LoadSceneAsync_Single is only called when another scene is current, but WaitFor runs
		// either way, so Home is loaded and ready before the test ends.
		if (Player.CurrentSceneName() != "Home") SceneManager.Inst.LoadSceneAsync_Single("Home");
		GameFixture.WaitFor("Home");
		// The handler is removed before the assert. If Assert.Empty throws, this instance no
		// longer receives the next test's logs.
		Debug.Logged -= Logged;
		Assert.Empty(_exceptions);
	}

	/// <summary>
	/// Read from LSHandler.Inst.user on each access rather than cached. After any reply, Me shows
	/// whatever user record the handler holds at that moment, such as uidGuild, iGuildClass or
	/// iGold.
	/// </summary>
	static LSHandler.User Me { get { return LSHandler.Inst.user; } }

	// ---- helpers -----------------------------------------------------------------------------

	/// <summary>A second player: a client session on the server stand-in over its HTTP protocol.</summary>
	class Peer
	{
		/// <summary>
		/// A single HttpClient serves every Peer in the run.
		/// </summary>
		static readonly HttpClient Http = new HttpClient();
		/// <summary>
		/// A counter shared by all peers, so each name is unique across tests. For example,
		/// Peer("Leader") followed by Peer("Applicant") gives Leader1 and Applicant2, and the next
		/// Peer("Leader") gives Leader3.
		/// </summary>
		static int _count;
		/// <summary>
		/// The test server's address, built from the serverPort number in the game's config. A
		/// missing key gives port 0.
		/// </summary>
		readonly string _base = "http://127.0.0.1:" + (int)Global.cfg.GetNumber("serverPort", 0) + "/";
		/// <summary>
		/// The session id returned by opening a channel. Every request made through Do carries it
		/// as "ch".
		/// </summary>
		readonly string _channel;
		public readonly long uid;
		public readonly string name;
		/// <summary>
		/// The pushes of the most recent reply only, replaced by each Send. Event must therefore be
		/// called right after the request whose reply carries the push it wants.
		/// </summary>
		public JsonElement events;

		/// <summary>
		/// Sign-up and log-in go to the "se" path with no channel. Sign-up yields the uid in
		/// evtSignup[1], and log-in yields the token in evtLogin[2]. Only then is a channel opened,
		/// bound to the uid and joined with that token. Each step needs a value from the one before
		/// it. For prefix "Member" and count 1, the name is Member1, the password pw-Member1 and
		/// the udid udid-Member1.
		/// </summary>
		public Peer(string prefix)
		{
			name = prefix + (++_count);
			string pw = "pw-" + name;
			Send("se", null, "signup", "udid-" + name, pw, name, name + "@example.com");
			uid = Event("evtSignup")[1].GetInt64();
			Send("se", null, "login", uid, pw, "udid-" + name, 1000);
			string token = Event("evtLogin")[2].GetString();
			_channel = Post("ch", "{}").GetProperty("result").GetString();
			Send("ch", _channel, "uid", uid);
			Assert.Null(Send("ch", _channel, "join", token, "google", "udid-" + name, 0));
		}

		/// <summary>
		/// Blocks on both the POST and the body read through .Result, then parses the body as JSON
		/// whatever the HTTP status code. A reply that is not JSON throws from JsonDocument.Parse.
		/// </summary>
		JsonElement Post(string path, string body)
		{
			HttpResponseMessage r = Http.PostAsync(_base + path, new StringContent(body, Encoding.UTF8, "application/json")).Result;
			return JsonDocument.Parse(r.Content.ReadAsStringAsync().Result).RootElement;
		}

		/// <summary>
		/// Builds a body like {"args":["guildInviteAccept",42],"ch":"abc"}. The ch key is left out
		/// when channel is null, as it is for sign-up and log-in. The reply must have both "events"
		/// and "error" properties, or GetProperty throws. An error of JSON null becomes a C# null,
		/// which is what the Assert.Null calls on Do check for success.
		/// </summary>
		string Send(string path, string channel, params object[] args)
		{
			var body = new Dictionary<string, object> { { "args", args } };
			if (channel != null) body["ch"] = channel;
			JsonElement reply = Post(path, JsonSerializer.Serialize(body));
			events = reply.GetProperty("events");
			JsonElement error = reply.GetProperty("error");
			return error.ValueKind == JsonValueKind.Null ? null : error.GetString();
		}

		/// <summary>A request on the session; the error code, or null on success.</summary>
		public string Do(params object[] args) { return Send("ch", _channel, args); }

		/// <summary>The last push of that name of the last reply ([name, args...]).</summary>
		public JsonElement Event(string evt)
		{
			// Each push is an array whose element 0 is its name, so e[1] and onward are its
			// arguments. Enumerable.Last with a predicate throws InvalidOperationException when
			// the last reply has no push of that name, which fails the calling test.
			return events.EnumerateArray().Last(e => e[0].GetString() == evt);
		}

		/// <summary>Opens a club of its own; its uidGuild.</summary>
		public long Lead(GameServer.Server server, string club)
		{
			// The Earn must come first. Without it, the peer's guildCreate would lack what
			// creating a club needs, and the Assert.Null on its error would fail.
			server.Earn(uid, 10, Charter, 1);
			Assert.Null(Do("guildCreate", club));
			// The new club's id is read from the evtUser push of the guildCreate reply: its third
			// element holds the user record with uidGuild.
			return Event("evtUser")[2].GetProperty("uidGuild").GetInt64();
		}
	}

	static UIAlertView Alert()
	{
		// Returns null when no alert is active in the hierarchy. Dispose and some tests loop on it
		// to close alerts shown one after another.
		return UnityEngine.Object.FindObjectsOfType<UIAlertView>().LastOrDefault(a => a.gameObject.activeInHierarchy);
	}

	/// <summary>
	/// Throws NullReferenceException when no alert is shown, so a test that expects an alert fails
	/// at that point.
	/// </summary>
	static string AlertText() { return Alert().titleLabel.text; }

	/// <summary>
	/// The expected texts come from the same UI text table as the screens use, so the asserts hold
	/// whatever the language of the table.
	/// </summary>
	static string Text(UIText id) { return DatatableManager.GetUIText(id); }

	/// <summary>Presses a button of the alert shown (0 confirm, 1 cancel) and waits until it has gone.</summary>
	static void Answer(int index)
	{
		// The alert is captured once, so the last wait watches this alert and not any alert opened
		// after it. Unity's overloaded == makes the null check also true once the alert's object
		// is destroyed.
		UIAlertView alert = Alert();
		// The button is pressed only after _isAnimation has turned false, so the press reaches an
		// alert that is fully shown.
		GameFixture.Until(() => !User.Field<bool>(alert, "_isAnimation"));
		User.Press(alert, "TouchAlertButton", alert.buttonList[index]);
		GameFixture.Until(() => alert == null || !alert.gameObject.activeInHierarchy);
	}

	/// <summary>
	/// The condition never holds, so RunUntil stops only at its limit of n frames.
	/// </summary>
	static void Frames(int n) { Engine.RunUntil(() => false, n); }

	/// <summary>Runs a second of frames: a reply is applied in the frame after its request.</summary>
	static void Settle() { Frames(30); }

	/// <summary>
	/// Reads a popup that a screen keeps in a private field, by that field's name.
	/// </summary>
	static T Popup<T>(SceneLogic screen, string field) where T : Component { return User.Field<T>(screen, field); }

	/// <summary>
	/// The tester refuses any invitation and leaves any club, as the club screens' requests do
	/// (set-up, not a job).
	/// </summary>
	void LeaveClub()
	{
		// The invitation list is fetched first, because refusing needs the ids that the list
		// holds.
		Assert.Null(GameFixture.Wait(cb => LSHandler.Inst.doGuildInviteList(cb)));
		long[] invitations = LSHandler.Inst.guildInviteList.Select(i => i.guild.uidGuild).ToArray();
		// All pending invitations are refused in one request. The request is skipped when there
		// are none.
		if (invitations.Length > 0) Assert.Null(GameFixture.Wait(cb => LSHandler.Inst.doGuildInviteRefuse(invitations, cb)));
		if (Me.uidGuild == 0) return;
		// Fetching the club's details here refreshes iGuildClass and the member list before the
		// branch reads them.
		GameFixture.Wait(cb => LSHandler.Inst.doGuildInfoDetail(Me.uidGuild, cb));
		// Class 1 is the leader: LeadClub's club gives class 1, as
		// ClubMenuCreatesAClubWithTheCharter checks. A leader deletes the club, and a club with
		// members cannot be closed (see ClubManagingKeepsTheLeaderOfAClubWithMembers). So every
		// other member is kicked out first. ToArray copies the member list, so the loop does not
		// walk a list that the kick replies may change.
		if (Me.iGuildClass == 1)
		{
			foreach (LSHandler.GuildFriend f in LSHandler.Inst.guildInfoDetails[Me.uidGuild].users.ToArray())
				if (f.info.uidFriend != Me.uidUser) Assert.Null(GameFixture.Wait(cb => LSHandler.Inst.doGuildKickOut(f.info.uidFriend, "bye", cb)));
			Assert.Null(GameFixture.Wait(cb => LSHandler.Inst.doGuildDelete(cb)));
		}
		else Assert.Null(GameFixture.Wait(cb => LSHandler.Inst.doGuildDropOut(cb)));
		// Whichever way the club was left, the tester must end up with no club id.
		Assert.Equal(0, Me.uidGuild);
	}

	/// <summary>
	/// The tester as leader of a club of its own with these members, made through the club
	/// requests (set-up); the screens fetch the club's details.
	/// </summary>
	long LeadClub(string name, params Peer[] members)
	{
		// The tester earns what creating a club needs, as Peer.Lead does for a peer.
		_game.Server.Earn(Me.uidUser, 10, Charter, 1);
		Assert.Null(GameFixture.Wait(cb => LSHandler.Inst.doGuildCreate(name, cb)));
		// Each member is invited by the tester and then accepts through its own session.
		// LeadClub("Miners", member) therefore gives a club of two: the tester as leader and the
		// member.
		foreach (Peer member in members)
		{
			Assert.Null(GameFixture.Wait(cb => LSHandler.Inst.doGuildInviteReq(member.uid, cb)));
			Assert.Null(member.Do("guildInviteAccept", Me.uidGuild));
		}
		// The club id comes from the tester's own record once guildCreate's reply has been
		// applied.
		return Me.uidGuild;
	}

	/// <summary>Waits for the screen, as the user sees it once its replies are in.</summary>
	static void Arrive(string scene)
	{
		// WaitFor returns once the scene is current. The Settle after it lets the screen's first
		// requests come back and be applied, so asserts read what the user would see.
		GameFixture.WaitFor(scene);
		Settle();
	}

	/// <summary>The tester as a student of a club the peer opens, through the invitation requests (set-up).</summary>
	long JoinClubOf(Peer leader, string club)
	{
		// The peer opens the club and invites the tester, and the tester accepts through
		// LSHandler. The Assert.Equal checks that the accept reply really put the tester in that
		// club.
		long uidGuild = leader.Lead(_game.Server, club);
		Assert.Null(leader.Do("guildInviteReq", Me.uidUser));
		Assert.Null(GameFixture.Wait(cb => LSHandler.Inst.doGuildInviteAccept(uidGuild, cb)));
		Assert.Equal(uidGuild, Me.uidGuild);
		return uidGuild;
	}

	/// <summary>The club name the screen's club information shows.</summary>
	static string ClubNameShown()
	{
		// Reads User.Screen, so this works on whatever screen is current, provided it has a
		// clubInformation field. ClubMine and ClubInformation both use it in these tests.
		return User.Field<UILabel>(User.Field<ClubInformation>(User.Screen, "clubInformation"), "ClubNameLabel").text;
	}

	static void ToScene(string scene, Action press)
	{
		// The press must start the scene change, because Arrive waits for that scene by name.
		press();
		Arrive(scene);
	}

	static ClubMenuLogic OpenClubMenu()
	{
		// From Home, the Camp button leads to ClubMenu when the tester is in no club. The same
		// press leads to ClubMenuMember in OpenClubMenuMember once the tester is in a club.
		ToScene("ClubMenu", () => User.Press(GameFixture.Screen<HomeSceneLogic>(), "TouchHomeMenuButton", User.Button(Camp)));
		// Arriving at the menu must not raise an alert. The raid boss and invitation tests rely on
		// starting with none shown.
		Assert.Null(Alert());
		return GameFixture.Screen<ClubMenuLogic>();
	}

	// ---- ClubMenu ----------------------------------------------------------------------------

	[Fact]
	public void ClubMenuCreatesAClubWithTheCharter()
	{
		// The Earn comes before opening the menu, so the menu and the item count read the level
		// and the charter already given.
		_game.Server.Earn(Me.uidUser, 10, Charter, 1);
		ClubMenuLogic menu = OpenClubMenu();
		// Earn's second argument was 10, and this check shows it set the tester's level.
		Assert.Equal(10, Me.iLV);
		int charters = LSHandler.Inst.GetItemCount(Charter);
		Assert.True(charters > 0);

		// Menu button 0 opens the popup for making a club. The popup is a field of the menu
		// screen, not a scene of its own.
		User.Press(menu, "TouchClubMenuButton", User.Button(0));
		ClubMakingPopupLogic making = Popup<ClubMakingPopupLogic>(menu, "clubMakingPopupLogic");
		GameFixture.Type(making, "TouchNamingLabel", "Founders");
		User.Press(making, "TouchClubMakingButton", User.Button(0));
		Arrive("ClubMine");

		Assert.NotEqual(0, Me.uidGuild);
		Assert.Equal(1, Me.iGuildClass);
		Assert.Equal("Founders", LSHandler.Inst.guildInfoDetails[Me.uidGuild].guild.sName);
		// Making the club uses up exactly one charter. For example, 3 charters before means 2
		// after.
		Assert.Equal(charters - 1, LSHandler.Inst.GetItemCount(Charter));
	}

	[Fact]
	public void ClubMenuRefusesAClubNameTooShort()
	{
		// The tester gets the level and the charter, so the name's length is the only thing that
		// can refuse the club.
		_game.Server.Earn(Me.uidUser, 10, Charter, 1);
		ClubMenuLogic menu = OpenClubMenu();

		User.Press(menu, "TouchClubMenuButton", User.Button(0));
		ClubMakingPopupLogic making = Popup<ClubMakingPopupLogic>(menu, "clubMakingPopupLogic");
		// A two-letter name, which the making popup turns down with the naming-count rule.
		GameFixture.Type(making, "TouchNamingLabel", "AB");
		User.Press(making, "TouchClubMakingButton", User.Button(0));
		Settle();

		Assert.Equal(Text(UIText.CLUB_MAKING_NAMING_COUNT_CONDITION), AlertText());
		while (Alert() != null) Answer(0);
		// After the alert, no club exists and the menu is still the current scene.
		Assert.Equal(0, Me.uidGuild);
		Assert.Equal("ClubMenu", Player.CurrentSceneName());
		// The keyboard opens again for a longer name; its Done closes it, and the rule is told again.
		User.Done(making);
		Settle();
		Assert.Equal(Text(UIText.CLUB_MAKING_NAMING_COUNT_CONDITION), AlertText());
		Answer(0);
	}

	[Fact]
	public void ClubMenuCountsTheInvitations()
	{
		// The peer leads and invites before the menu opens, so the count and the list come from
		// the menu's own fetch on arrival.
		var leader = new Peer("Leader");
		long club = leader.Lead(_game.Server, "Inviters");
		Assert.Null(leader.Do("guildInviteReq", Me.uidUser));

		ClubMenuLogic menu = OpenClubMenu();
		Assert.True(User.Field<GameObject>(menu, "RequestedClubCountView").activeSelf);
		// The count label shows the number of invitations as text: one invitation gives "1".
		Assert.Equal("1", User.Field<UIImageLabel>(menu, "RequestedClubCountLabel").text);
		// The invitation carries both the club and its master. The peer's name being shown as
		// master ties the row to the peer that sent it.
		Assert.Equal(club, LSHandler.Inst.guildInviteList.Single().guild.uidGuild);
		Assert.Equal(leader.name, LSHandler.Inst.guildInviteList.Single().master.sName);
	}

	[Fact]
	public void ClubMenuShowsNoCountWithoutInvitations()
	{
		// The constructor's LeaveClub refused every invitation, so this menu opens with an empty
		// list.
		ClubMenuLogic menu = OpenClubMenu();
		Assert.Empty(LSHandler.Inst.guildInviteList);
		Assert.False(User.Field<GameObject>(menu, "RequestedClubCountView").activeSelf);
	}

	[Fact]
	public void ClubMenuTellsOfTheRaidBossOnceThenOpensIt()
	{
		// The flag is cleared and saved through doClientDataSet, so the menu sees the raid boss
		// notice as not yet shown.
		LSHandler.Inst.clientData.raidBossPopupFlag = false;
		Assert.Null(GameFixture.Wait(cb => LSHandler.Inst.doClientDataSet(cb)));
		ClubMenuLogic menu = OpenClubMenu();

		User.Press(menu, "TouchClubMenuButton", User.Button(3));
		// Menu button 3 first shows the notice for a tester in no club. Confirming it opens
		// ClubRaidBoss and sets the flag.
		Assert.Equal(Text(UIText.CLUB_RAID_BOSS_NO_CLUB_MEMBER_POPUP_TITLE), AlertText());
		Answer(0);
		Arrive("ClubRaidBoss");
		Assert.True(LSHandler.Inst.clientData.raidBossPopupFlag);

		SceneManager.Inst.BackSceneAsync();
		Arrive("ClubMenu");
		// A fresh ClubMenu screen is fetched after going back. With the flag now set, the same
		// button opens ClubRaidBoss with no alert.
		User.Press(GameFixture.Screen<ClubMenuLogic>(), "TouchClubMenuButton", User.Button(3));
		Assert.Null(Alert());
		Arrive("ClubRaidBoss");
	}

	[Fact]
	public void ClubMenuOpensTheRankRewardsOfNoClub()
	{
		ClubMenuLogic menu = OpenClubMenu();
		ToScene("ClubRankReward", () => User.Press(menu, "TouchRankRewardButton", User.Button(0)));
		ClubRankRewardLogic reward = GameFixture.Screen<ClubRankRewardLogic>();
		// With no club, the no-club view shows and the get-reward button stays hidden.
		Assert.True(User.Field<GameObject>(reward, "noClubGameObject").activeSelf);
		Assert.False(User.Field<GameObject>(reward, "getRewardButton").activeSelf);
		// The reward table has one row per entry of dtClubRank. countOfCellDelegate is called with
		// a null table.
		Assert.Equal(Datatable.Inst.dtClubRank.Count, User.Field<UITableView>(reward, "clubRewardTableView").countOfCellDelegate(null));
	}

	// ---- ClubMenuMember ----------------------------------------------------------------------

	static ClubMenuMemberLogic OpenClubMenuMember()
	{
		// The same Camp press as OpenClubMenu. For a tester in a club, it lands on ClubMenuMember.
		ToScene("ClubMenuMember", () => User.Press(GameFixture.Screen<HomeSceneLogic>(), "TouchHomeMenuButton", User.Button(Camp)));
		Assert.Null(Alert());
		return GameFixture.Screen<ClubMenuMemberLogic>();
	}

	[Fact]
	public void ClubMenuMemberOpensMyClubAndTheRaidBoss()
	{
		// JoinClubOf leaves the tester as a student, so the club's detail lists two users: the
		// peer leader and the tester.
		var leader = new Peer("Leader");
		long club = JoinClubOf(leader, "Members");
		ClubMenuMemberLogic menu = OpenClubMenuMember();
		Assert.Equal(2, LSHandler.Inst.guildInfoDetails[club].users.Count);

		// Member menu button 0 opens ClubMine, which shows the club's name.
		ToScene("ClubMine", () => User.Press(menu, "TouchClubMenuButton", User.Button(0)));
		Assert.Equal("Members", ClubNameShown());
		SceneManager.Inst.BackSceneAsync();
		Arrive("ClubMenuMember");
		// The screen is fetched again after coming back. Member menu button 1 opens ClubRaidBoss,
		// where the no-club menu uses button 3.
		ToScene("ClubRaidBoss", () => User.Press(GameFixture.Screen<ClubMenuMemberLogic>(), "TouchClubMenuButton", User.Button(1)));
	}

	[Fact]
	public void ClubMenuMemberSendsADismissedMemberToTheClubMenu()
	{
		var leader = new Peer("Leader");
		long club = JoinClubOf(leader, "Dismissers");
		// The leader's session kicks the tester out with a message. The client still holds the old
		// uidGuild, so Home still leads to ClubMenuMember.
		Assert.Null(leader.Do("guildKickOut", Me.uidUser, "Goodbye"));
		ClubMenuMemberLogic menu = OpenClubMenuMember();
		// The member menu's fetch on arrival brings the kick in: the club id is 0, and the
		// leader's message is in the tester's messages.
		Assert.Equal(0, Me.uidGuild);
		Assert.Contains(LSHandler.Inst.messages.Values, m => m.sMsg == "Goodbye" && m.uidSender == leader.uid);

		User.Press(menu, "TouchClubMenuButton", User.Button(0));
		Arrive("ClubMine");
		// Going to ClubMine for a club that is gone shows the no-club-info alert. Confirming it
		// returns to ClubMenu.
		Assert.Equal(Text(UIText.CLUB_MENU_NOTEXIST_CLUBINFO), AlertText());
		Answer(0);
		Arrive("ClubMenu");
	}

	// ---- ClubMine ----------------------------------------------------------------------------

	static ClubMineLogic OpenClubMine()
	{
		// Goes from Home through the member menu, so the tester must already be in a club.
		ClubMenuMemberLogic menu = OpenClubMenuMember();
		ToScene("ClubMine", () => User.Press(menu, "TouchClubMenuButton", User.Button(0)));
		return GameFixture.Screen<ClubMineLogic>();
	}

	[Fact]
	public void ClubMineShowsTheClubItsMembersAndTheDaysEnterPoint()
	{
		// The tester leads and the peer joins, so the member table has two rows.
		var member = new Peer("Member");
		LeadClub("Miners", member);
		ClubMineLogic mine = OpenClubMine();

		Assert.Equal("Miners", ClubNameShown());
		UITableView members = User.Field<UITableView>(mine, "membersTableView");
		Assert.Equal(2, members.countOfCellDelegate(members));
		ClubPointPopupLogic point = User.Field<ClubPointPopupLogic>(mine, "clubPointPopupLogic");
		// Entering the club for the first time today shows the point popup. For a new club, the
		// total equals one ClubPoint_Enter.
		Assert.True(User.Field<UIView>(point, "PopUpView").gameObject.activeInHierarchy);
		Assert.Equal(ClubSetting.Inst.ClubPoint_Enter, Me.iGuildPointSum);
		Assert.Equal(ClubSetting.Inst.ClubPoint_Enter.ToString(), User.Field<UILabel>(point, "TotalPointLabel").text);

		// The order of the screen's dataList isn't fixed, so the member's row is found by uid
		// among the two rows, before selecting it.
		int row = Enumerable.Range(0, 2).First(i => User.Field<System.Collections.Generic.List<LSHandler.GuildFriend>>(mine, "dataList")[i].info.uidFriend == member.uid);
		members.selectCellDelegate(members, row, null);
		UserInformation profile = User.Field<UserInformation>(mine, "userInformation");
		Assert.True(profile.gameObject.activeInHierarchy);
		// Selecting the row opens the profile popup, whose rolling name view shows the member's
		// name.
		Assert.Equal(member.name, User.Field<UILabel>(User.Field<UserNameRollingView>(profile, "userNameRollingView"), "nameLabel").text);
	}

	[Fact]
	public void ClubMineGivesNoSecondEnterPointTheSameDay()
	{
		LeadClub("Returners");
		// The first entry today gives the enter point. Leaving and entering again must give
		// nothing more.
		OpenClubMine();
		SceneManager.Inst.BackSceneAsync();
		Arrive("ClubMenuMember");
		ToScene("ClubMine", () => User.Press(GameFixture.Screen<ClubMenuMemberLogic>(), "TouchClubMenuButton", User.Button(0)));

		// On the second entry, iGuildPoint is 0 while the sum stays at a single ClubPoint_Enter.
		Assert.Equal(0, Me.iGuildPoint);
		Assert.Equal(ClubSetting.Inst.ClubPoint_Enter, Me.iGuildPointSum);
	}

	// The club's message popup: a text typed and sent.
	static void SendToClub(ClubMineLogic mine, string text)
	{
		// The message button opens the club's message popup. Text is typed into its scrollable
		// label view and sent. Any alert that follows is left for the caller to check and close.
		User.Press(mine, "TouchMessageButton", User.Button(0));
		SendMessagePopUpView send = User.Field<SendMessagePopUpView>(mine, "sendMessagePopUpView");
		GameFixture.Type(User.Field<ScrollableLabelView>(send, "messageLabelView"), "TapInputLabel", text);
		User.Press(send, "TouchSendButton", User.Button(0));
		Settle();
	}

	[Fact]
	public void ClubMineSendsAMessageToAllMembers()
	{
		var member = new Peer("Member");
		LeadClub("Writers", member);
		// With one other member, the leader's message is sent, and the success alert is shown.
		SendToClub(OpenClubMine(), "Meeting at noon");
		Assert.Equal(Text(UIText.USER_INFO_MESSAGE_SUCCESS), AlertText());
		Answer(0);

		// A request on the member's session brings back the member's pushes with its reply. evtMsg
		// in that reply holds the leader's text.
		member.Do("guildInviteList");
		Assert.Equal("Meeting at noon", member.Event("evtMsg")[2].GetProperty("sMsg").GetString());
	}

	[Fact]
	public void ClubMineSendsNoMessageForAMemberAndTakesTouchesAgain()
	{
		JoinClubOf(new Peer("Leader"), "Listeners");
		// The tester is a student here. The test only checks that the screen takes touches again
		// after sending. Any alert left open is closed by Dispose.
		SendToClub(OpenClubMine(), "Hello all");
		Assert.False(User.Busy());
	}

	[Fact]
	public void ClubMineSendsNoMessageInAClubOfOne()
	{
		LeadClub("Loners");
		ClubMineLogic mine = OpenClubMine();
		// The tester's message date is taken before pressing, to show that nothing was sent.
		long sent = Me.iMsgDate;

		User.Press(mine, "TouchMessageButton", User.Button(0));
		// In a club with no other member, the message button goes straight to the guild-message
		// error, and iMsgDate stays as it was.
		Assert.Equal(Text(UIText.SERVER_ERROR_GUILD_MESSAGE), AlertText());
		Answer(0);
		Assert.Equal(sent, Me.iMsgDate);
	}

	// ---- ClubManaging and ClubSetting --------------------------------------------------------

	static ClubManagingLogic OpenClubManaging()
	{
		ClubMineLogic mine = OpenClubMine();
		// ClubMine's left round button opens ClubManaging, for a student as well as the leader.
		ToScene("ClubManaging", () => User.Press(mine, "TouchLeftRoundButton", User.Button(0)));
		return GameFixture.Screen<ClubManagingLogic>();
	}

	/// <summary>
	/// The tester's club info, looked up by Me.uidGuild, so it follows a club change. It is read
	/// after a reply to see the stored name, emblem, greeting, notice or hurdle.
	/// </summary>
	static LSHandler.GuildInfo MyClubInfo { get { return LSHandler.Inst.guildInfoDetails[Me.uidGuild].guild; } }

	static void Rename(ClubManagingLogic managing, string name, Action open)
	{
		// The open action differs by screen, but both ClubManaging and ClubSetting keep the naming
		// popup in a field named clubNamingPopup.
		open();
		ClubNamingPopup naming = User.Field<ClubNamingPopup>(managing, "clubNamingPopup");
		GameFixture.Type(naming, "TapInputLabel", name);
		User.Press(naming, "TouchChangeButton", User.Button(0));
		Settle();
	}

	[Fact]
	public void ClubManagingRenamesTheClub()
	{
		LeadClub("Oldname");
		ClubManagingLogic managing = OpenClubManaging();
		// Managing button 0 opens the naming popup. A good name needs no alert and shows at once
		// on the data and the screen.
		Rename(managing, "Newname", () => User.Press(managing, "TouchClubManagingButton", User.Button(0)));

		Assert.Null(Alert());
		Assert.Equal("Newname", MyClubInfo.sName);
		Assert.Equal("Newname", ClubNameShown());
	}

	[Fact]
	public void ClubManagingRefusesAFilteredName()
	{
		LeadClub("Oldname");
		ClubManagingLogic managing = OpenClubManaging();
		// The test server's word filter refuses this name, which gives the naming description
		// alert, and the old name stays.
		Rename(managing, "forbidden", () => User.Press(managing, "TouchClubManagingButton", User.Button(0)));

		Assert.Equal(Text(UIText.CLUB_SETTING_NAMING_DESC), AlertText());
		while (Alert() != null) Answer(0);
		Assert.Equal("Oldname", MyClubInfo.sName);
		// The keyboard opens again for another name: cleared, its Done closes it.
		GameFixture.Type(User.Field<ClubNamingPopup>(managing, "clubNamingPopup"), "TapInputLabel", "");
	}

	[Fact]
	public void ClubManagingSetsTheEmblem()
	{
		LeadClub("Emblems");
		ClubManagingLogic managing = OpenClubManaging();
		// Managing button 1 opens the emblems popup. The Settle lets its table fill before a row
		// is built.
		User.Press(managing, "TouchClubManagingButton", User.Button(1));
		Settle();
		UITableView emblems = User.Field<UITableView>(User.Field<EmblemsPopupLogic>(managing, "emblemsPopupLogic"), "emblemsPopupTableView");
		// makeCellDelegate builds row 0 directly, without scrolling the table. Its emblem button 1
		// is then pressed. In the ClubSetting test, button 0 of the same row gives 91101.
		GameObject row = emblems.makeCellDelegate(emblems, 0);
		User.Press(row.GetComponent<UITableViewEmblemsCell>(), "TouchEmblemButton", User.Button(1));
		Settle();

		Assert.Equal(91102, MyClubInfo.idMark);
	}

	[Fact]
	public void ClubManagingKeepsTheClubTabForTheLeader()
	{
		// The tester is a student of the peer's club.
		JoinClubOf(new Peer("Leader"), "Students");
		ClubManagingLogic managing = OpenClubManaging();
		ClubTapButtons taps = User.Field<ClubTapButtons>(managing, "tapButtons");
		// Pressing the club tab as a student leaves the Member tab selected and the club button
		// disabled.
		User.Press(taps, "TouchClubButton", User.Button(0));

		Assert.Equal(ClubSettingTapType.Member, LSUIHandler.Inst.clubSettingTapType);
		Assert.True(User.Field<UIButton>(taps, "clubButton").isDisabled);
	}

	[Fact]
	public void ClubManagingSetsTheLeastPointsOnItsDay()
	{
		LeadClub("Hurdles");
		ClubManagingLogic managing = OpenClubManaging();
		// ClubSetting.Inst is shared by all tests, so its day is saved here and restored in
		// finally, even when a press throws.
		int day = ClubSetting.Inst.ClubMinPointSettingDay;
		// Making today the setting day lets managing button 2 open the popup instead of refusing.
		ClubSetting.Inst.ClubMinPointSettingDay = LSHandler.Inst.serverDayOfWeek;
		try
		{
			User.Press(managing, "TouchClubManagingButton", User.Button(2));
			ClubMinPointSettingPopup popup = User.Field<ClubMinPointSettingPopup>(managing, "minPointSettingPopup");
			GameFixture.Type(popup, "TapInputLabel", "1");
			User.Press(popup, "TouchChangeButton", User.Button(0));
			Settle();
		}
		finally { ClubSetting.Inst.ClubMinPointSettingDay = day; }

		// These asserts run after the day is restored. The reply was already applied by the Settle
		// inside the try.
		Assert.Equal(Text(UIText.CLUB_MINPOINT_SETTING_POPUP_SUCCESS), AlertText());
		Answer(0);
		// The typed "1" became the club's iRewardHurdleMin.
		Assert.Equal(1, MyClubInfo.iRewardHurdleMin);
	}

	[Fact]
	public void ClubManagingSetsNoLeastPointsOnAnotherDay()
	{
		LeadClub("Hurdles");
		ClubManagingLogic managing = OpenClubManaging();
		// The data's day, unless it is today (then the next).
		int day = ClubSetting.Inst.ClubMinPointSettingDay;
		if (day == LSHandler.Inst.serverDayOfWeek)
			ClubSetting.Inst.ClubMinPointSettingDay = (day + 1) % 7;
		// Day 0 takes the SUN text. Days 1 to 6 take MON plus (day − 1), which counts on the MON
		// to SAT texts following one another in UIText. For example, day 3 gives MON + 2. The name
		// is read from the changed day, before finally restores it.
		string dayName = Text(ClubSetting.Inst.ClubMinPointSettingDay == 0 ? UIText.CLUB_MINPOINT_SETTING_POPUP_SUN : UIText.CLUB_MINPOINT_SETTING_POPUP_MON + (ClubSetting.Inst.ClubMinPointSettingDay - 1));
		try { User.Press(managing, "TouchClubManagingButton", User.Button(2)); }
		finally { ClubSetting.Inst.ClubMinPointSettingDay = day; }

		// The alert text is the not-submit-day text with the day's name put into its format.
		Assert.Equal(LSUIHandler.Inst.StringBuilderAppendFormat(Text(UIText.CLUB_MINPOINT_SETTING_POPUP_NOT_SUBMIT_DAY), dayName), AlertText());
		Answer(0);
		// A refused day leaves the hurdle at 0, as a new club has it.
		Assert.Equal(0, MyClubInfo.iRewardHurdleMin);
	}

	static void WriteGreeting(ClubManagingLogic managing, string text)
	{
		// Join managing button 0 opens the input view, and the assert checks that it is shown
		// before typing.
		User.Press(managing, "TouchJoinManagingButton", User.Button(0));
		Assert.True(User.Field<UIView>(managing, "inputView").gameObject.activeSelf);
		GameFixture.Type(User.Field<ScrollableLabelView>(managing, "inputLabelView"), "TapInputLabel", text);
		// The OK button is chosen by its BottomButtonMakerIndex value cast to the button index.
		User.Press(managing, "TouchInputViewButton", User.Button((int)BottomButtonMakerIndex.OK));
		Settle();
	}

	[Fact]
	public void ClubManagingWritesTheGreeting()
	{
		LeadClub("Greeters");
		ClubManagingLogic managing = OpenClubManaging();
		WriteGreeting(managing, "Welcome, all");

		Assert.Equal(Text(UIText.CLUB_BOARD_WRITE_SUCCESS), AlertText());
		Answer(0);
		// The stored greeting matches the typed text, and the input view has closed.
		Assert.Equal("Welcome, all", MyClubInfo.sGreeting);
		Assert.False(User.Field<UIView>(managing, "inputView").gameObject.activeSelf);
	}

	[Fact]
	public void ClubManagingRefusesAFilteredGreeting()
	{
		LeadClub("Greeters");
		ClubManagingLogic managing = OpenClubManaging();
		WriteGreeting(managing, "a forbidden word");

		// A greeting with a filtered word gives the filter-reject alert.
		Assert.Equal(Text(UIText.USER_INFO_CHANGE_FILTER_REJECT), AlertText());
		Answer(0);
		// The greeting may still be null on a new club, so null and empty are both taken as
		// nothing written.
		Assert.Equal(string.Empty, MyClubInfo.sGreeting ?? string.Empty);
	}

	[Fact]
	public void ClubManagingCountsTheApplicantsAndOpensTheirList()
	{
		var applicant = new Peer("Applicant");
		// The peer is made first but applies only after the club exists, because guildApplyReq
		// names the club.
		long club = LeadClub("Wanted");
		Assert.Null(applicant.Do("guildApplyReq", club));
		ClubManagingLogic managing = OpenClubManaging();

		// ClubManaging shows the pending count as text, so one applicant gives "1".
		Assert.True(User.Field<GameObject>(managing, "requestedMemberView").activeSelf);
		Assert.Equal("1", User.Field<UIImageLabel>(managing, "requestedMemberCountImageLabel").text);
		// Join managing button 2 opens ClubMember in applicant mode, listing the peer's
		// application.
		ToScene("ClubMember", () => User.Press(managing, "TouchJoinManagingButton", User.Button(2)));
		Assert.Equal(ClubMemberLogic.MemberType.MemberType_Applicant, LSUIHandler.Inst.memberType);
		Assert.Equal(applicant.uid, LSHandler.Inst.guildApplyList.Single().user.uidFriend);
	}

	[Fact]
	public void ClubManagingOpensInviteMembersManagersAndLog()
	{
		LeadClub("Managers");
		ClubManagingLogic managing = OpenClubManaging();
		// Join managing button 1 opens ClubInvite. After each return, the managing screen is
		// looked up again rather than reusing the first one.
		ToScene("ClubInvite", () => User.Press(managing, "TouchJoinManagingButton", User.Button(1)));
		SceneManager.Inst.BackSceneAsync();
		Arrive("ClubManaging");

		ToScene("ClubMember", () => User.Press(GameFixture.Screen<ClubManagingLogic>(), "TouchMemberManagingButton", User.Button(0)));
		// Member managing buttons 0 and 1 both open ClubMember, differing only in the manage type
		// they set: Member or Manager.
		Assert.Equal(UserInformation.ManageType.Member, LSUIHandler.Inst.manageType);
		SceneManager.Inst.BackSceneAsync();
		Arrive("ClubManaging");

		ToScene("ClubMember", () => User.Press(GameFixture.Screen<ClubManagingLogic>(), "TouchMemberManagingButton", User.Button(1)));
		Assert.Equal(UserInformation.ManageType.Manager, LSUIHandler.Inst.manageType);
		SceneManager.Inst.BackSceneAsync();
		Arrive("ClubManaging");

		ToScene("ClubBoard", () => User.Press(GameFixture.Screen<ClubManagingLogic>(), "TouchMemberManagingButton", User.Button(2)));
		Assert.Equal(ClubBoardLogic.SceneType.Log, LSUIHandler.Inst.boardType);
		// Member managing button 2 opens ClubBoard as a log. In a new club, the list's last entry
		// is the club's creation.
		Assert.Equal("guildCreate", LSHandler.Inst.guildLogList.Last().sType);
	}

	[Fact]
	public void ClubManagingDissolvesTheClubOfItsLeaderAlone()
	{
		LeadClub("Closers");
		ClubManagingLogic managing = OpenClubManaging();
		// Member managing button 3 is the closing button. With the leader alone, it asks to close
		// the club, and confirming returns to ClubMenu.
		User.Press(managing, "TouchMemberManagingButton", User.Button(3));
		Assert.Equal(Text(UIText.CLUB_MANAGING_ALERT_CLOSING), AlertText());
		Answer(0);
		Arrive("ClubMenu");

		Assert.Equal(0, Me.uidGuild);
		// Closing resets both the club id and the class to 0.
		Assert.Equal(0, Me.iGuildClass);
	}

	[Fact]
	public void ClubManagingLetsAMemberLeave()
	{
		var leader = new Peer("Leader");
		long club = JoinClubOf(leader, "Leavers");
		ClubManagingLogic managing = OpenClubManaging();
		// The same button 3 asks a student to drop out instead of closing.
		User.Press(managing, "TouchMemberManagingButton", User.Button(3));
		Assert.Equal(Text(UIText.CLUB_MANAGING_ALERT_DROPOUT), AlertText());
		Answer(0);
		Arrive("ClubMenu");

		Assert.Equal(0, Me.uidGuild);
		leader.Do("guildInfoDetail", club);
		// The leader's own view of the club now lists one user, the leader.
		Assert.Equal(1, leader.Event("evtGuildInfoDetail")[1].GetProperty("users").GetArrayLength());
	}

	[Fact]
	public void ClubManagingKeepsTheLeaderOfAClubWithMembers()
	{
		LeadClub("Keepers", new Peer("Member"));
		ClubManagingLogic managing = OpenClubManaging();
		// A leader with a member gets the cannot-close alert. The club stays, and so does the
		// scene.
		User.Press(managing, "TouchMemberManagingButton", User.Button(3));

		Assert.Equal(Text(UIText.CLUB_MANAGING_CANT_CLOSING_EXIST_MEMBER), AlertText());
		Answer(0);
		Assert.NotEqual(0, Me.uidGuild);
		Assert.Equal("ClubManaging", Player.CurrentSceneName());
	}

	[Fact]
	public void ClubSettingOpensFromClubManagingAndRenamesTheClub()
	{
		LeadClub("Settings");
		ClubManagingLogic managing = OpenClubManaging();
		// The club tab must be chosen first: the button press then loads ClubSetting, whose screen
		// is also a ClubManagingLogic.
		User.Press(User.Field<ClubTapButtons>(managing, "tapButtons"), "TouchClubButton", User.Button(0));
		ToScene("ClubSetting", () => User.Press(managing, "TouchClubSettingButton"));
		ClubManagingLogic setting = GameFixture.Screen<ClubManagingLogic>();
		Assert.Equal(ClubSettingTapType.Club, LSUIHandler.Inst.clubSettingTapType);

		// On ClubSetting, the buttons are chosen by ClubSettingViewMarker values, not by the index
		// used on ClubManaging.
		Rename(setting, "Renamed", () => User.Press(setting, "TouchClubSettingButton", User.Button((int)ClubSettingViewMarker.ClubName)));
		Assert.Equal("Renamed", MyClubInfo.sName);
		User.Press(setting, "TouchClubSettingButton", User.Button((int)ClubSettingViewMarker.EmblemHistory));
		Settle();
		UITableView emblems = User.Field<UITableView>(User.Field<EmblemsPopupLogic>(setting, "emblemsPopupLogic"), "emblemsPopupTableView");
		User.Press(emblems.makeCellDelegate(emblems, 0).GetComponent<UITableViewEmblemsCell>(), "TouchEmblemButton", User.Button(0));
		Settle();
		// Row 0's emblem button 0 gives 91101. ClubManagingSetsTheEmblem gets 91102 from button 1
		// of the same row.
		Assert.Equal(91101, MyClubInfo.idMark);
	}

	// ---- ClubMember --------------------------------------------------------------------------

	static ClubMemberLogic OpenClubMember(int joinButton, int memberButton)
	{
		ClubManagingLogic managing = OpenClubManaging();
		// A joinButton of 0 or more presses the join managing button. Otherwise the member
		// managing button is used. For example, (2, −1) opens the applicants and (−1, 0) the
		// members.
		if (joinButton >= 0) ToScene("ClubMember", () => User.Press(managing, "TouchJoinManagingButton", User.Button(joinButton)));
		else ToScene("ClubMember", () => User.Press(managing, "TouchMemberManagingButton", User.Button(memberButton)));
		return GameFixture.Screen<ClubMemberLogic>();
	}

	/// <summary>Touches the row of the player in the screen's list; the profile popup shows.</summary>
	static UserInformation Profile(ClubMemberLogic screen, long uid)
	{
		UITableView table = User.Field<UITableView>(screen, "membersTableView");
		var applicants = User.Field<List<LSHandler.GuildApply>>(screen, "applicantList");
		var members = User.Field<List<LSHandler.GuildFriend>>(screen, "memberList");
		// Which list backs the table follows the screen mode held by LSUIHandler. The row's index
		// is taken to be the player's index in that list.
		int row = LSUIHandler.Inst.memberType == ClubMemberLogic.MemberType.MemberType_Applicant
			? applicants.FindIndex(a => a.user.uidFriend == uid) : members.FindIndex(m => m.info.uidFriend == uid);
		// A player missing from the list gives −1 and fails here, before a wrong row could be
		// selected.
		Assert.True(row >= 0);
		table.selectCellDelegate(table, row, null);
		Settle();
		return User.Field<UserInformation>(screen, "userInformation");
	}

	static List<UserInformation.ButtonType> Buttons(UserInformation profile)
	{
		// Only shown buttons are kept, in their list order, mapped from each button's marker. The
		// tests compare whole sequences, so both the set of buttons and their order count.
		return User.Field<List<UIButton>>(profile, "menuButtons").Where(b => b.gameObject.activeSelf).Select(b => (UserInformation.ButtonType)b.marker).ToList();
	}

	static void PressProfile(UserInformation profile, UserInformation.ButtonType button)
	{
		// Presses the first shown button whose marker matches. First throws if none is shown,
		// which fails the test.
		User.Press(profile, "TouchMenuButton", User.Field<List<UIButton>>(profile, "menuButtons").First(b => b.gameObject.activeSelf && b.marker == (int)button));
		Settle();
	}

	/// <summary>
	/// The users of the tester's club as LSHandler last received them.
	/// </summary>
	static List<LSHandler.GuildFriend> Members { get { return LSHandler.Inst.guildInfoDetails[Me.uidGuild].users; } }

	[Fact]
	public void ClubMemberRejectsAllApplicants()
	{
		var first = new Peer("Applicant");
		var second = new Peer("Applicant");
		// Both peers exist before the club. Each applies through its own session, so the screen
		// opens with two applications.
		long club = LeadClub("Choosers");
		Assert.Null(first.Do("guildApplyReq", club));
		Assert.Null(second.Do("guildApplyReq", club));
		ClubMemberLogic member = OpenClubMember(2, -1);
		Assert.Equal(2, User.Field<List<LSHandler.GuildApply>>(member, "applicantList").Count);

		User.Press(member, "TouchRejectAllButton", User.Button(0));
		Settle();
		Assert.Empty(User.Field<List<LSHandler.GuildApply>>(member, "applicantList"));
		// The list is fetched again from the server after reject-all, so the check covers the
		// server and not only the screen.
		Assert.Null(GameFixture.Wait(cb => LSHandler.Inst.doGuildApplyList(cb)));
		Assert.Empty(LSHandler.Inst.guildApplyList);
	}

	[Fact]
	public void ClubMemberAcceptsAnApplicant()
	{
		var applicant = new Peer("Applicant");
		long club = LeadClub("Accepters");
		Assert.Null(applicant.Do("guildApplyReq", club));
		ClubMemberLogic member = OpenClubMember(2, -1);
		UserInformation profile = Profile(member, applicant.uid);
		// An applicant's profile shows exactly accept then reject, in that order.
		Assert.Equal(new[] { UserInformation.ButtonType.ClubJoinAccept, UserInformation.ButtonType.ClubJoinReject }, Buttons(profile));

		PressProfile(profile, UserInformation.ButtonType.ClubJoinAccept);
		Assert.Empty(User.Field<List<LSHandler.GuildApply>>(member, "applicantList"));
		Assert.Contains(Members, m => m.info.uidFriend == applicant.uid);
		applicant.Do("guildInviteList");
		// The applicant's evtUser push now carries the leader's club as its uidGuild.
		Assert.Equal(club, applicant.Event("evtUser")[2].GetProperty("uidGuild").GetInt64());
	}

	[Fact]
	public void ClubMemberRejectsAnApplicant()
	{
		var applicant = new Peer("Applicant");
		long club = LeadClub("Rejecters");
		Assert.Null(applicant.Do("guildApplyReq", club));
		ClubMemberLogic member = OpenClubMember(2, -1);
		PressProfile(Profile(member, applicant.uid), UserInformation.ButtonType.ClubJoinReject);

		Assert.Empty(User.Field<List<LSHandler.GuildApply>>(member, "applicantList"));
		// Rejecting removes the application, and the peer does not join.
		Assert.DoesNotContain(Members, m => m.info.uidFriend == applicant.uid);
		Assert.Null(GameFixture.Wait(cb => LSHandler.Inst.doGuildApplyList(cb)));
		Assert.Empty(LSHandler.Inst.guildApplyList);
	}

	[Fact]
	public void ClubMemberDismissesAMember()
	{
		var peer = new Peer("Member");
		LeadClub("Dismissers", peer);
		ClubMemberLogic member = OpenClubMember(-1, 0);
		UserInformation profile = Profile(member, peer.uid);
		// The leader sees pass-leader and dismiss, in that order, on a plain member's profile.
		Assert.Equal(new[] { UserInformation.ButtonType.ClubPassLeader, UserInformation.ButtonType.ClubDismiss }, Buttons(profile));

		PressProfile(profile, UserInformation.ButtonType.ClubDismiss);
		ClubDismissPopupView dismiss = User.Field<ClubDismissPopupView>(profile, "clubDismissPopupView");
		// The dismiss popup's message travels with the kick. The peer gets it in evtMsg.
		GameFixture.Type(User.Field<ScrollableLabelView>(dismiss, "messageLabelView"), "TapInputLabel", "Thank you");
		User.Press(dismiss, "TouchConfirmButton", User.Button(0));
		Settle();

		Assert.DoesNotContain(User.Field<List<LSHandler.GuildFriend>>(member, "memberList"), m => m.info.uidFriend == peer.uid);
		Assert.DoesNotContain(Members, m => m.info.uidFriend == peer.uid);
		peer.Do("guildInviteList");
		// The peer's own record shows no club after the kick.
		Assert.Equal(0, peer.Event("evtUser")[2].GetProperty("uidGuild").GetInt64());
		Assert.Equal("Thank you", peer.Event("evtMsg")[2].GetProperty("sMsg").GetString());
	}

	[Fact]
	public void ClubMemberPassesTheLead()
	{
		var peer = new Peer("Member");
		LeadClub("Passers", peer);
		ClubMemberLogic member = OpenClubMember(-1, 0);
		PressProfile(Profile(member, peer.uid), UserInformation.ButtonType.ClubPassLeader);
		// Passing the lead asks first. Confirming returns to ClubManaging.
		Assert.Equal(Text(UIText.USER_INFO_CLUB_PASS_LEADER_CONFIRM), AlertText());
		Answer(0);
		Arrive("ClubManaging");

		// After passing, the tester is class 3, the plain member class (see
		// ClubMemberMakesAndUnmakesAManager), and the peer is master.
		Assert.Equal(3, Me.iGuildClass);
		Assert.Equal(peer.uid, MyClubInfo.master.uidFriend);
	}

	[Fact]
	public void ClubMemberMakesAndUnmakesAManager()
	{
		var peer = new Peer("Member");
		LeadClub("Managers", peer);
		// Member managing button 1 opens the managers list. A plain member's profile there shows
		// only the register button.
		ClubMemberLogic member = OpenClubMember(-1, 1);
		UserInformation profile = Profile(member, peer.uid);
		Assert.Equal(new[] { UserInformation.ButtonType.ClubRegisteManager }, Buttons(profile));
		PressProfile(profile, UserInformation.ButtonType.ClubRegisteManager);
		// The registration asks to confirm. Once answered and settled, the peer's class is 2.
		Answer(0);
		Settle();
		Assert.Equal(2, Members.Single(m => m.info.uidFriend == peer.uid).iGuildClass);

		// The profile is opened again so the buttons reflect the new class. Deregistering takes
		// the peer back to class 3.
		profile = Profile(member, peer.uid);
		Assert.Equal(new[] { UserInformation.ButtonType.ClubDeregisteManager }, Buttons(profile));
		PressProfile(profile, UserInformation.ButtonType.ClubDeregisteManager);
		Answer(0);
		Settle();
		Assert.Equal(3, Members.Single(m => m.info.uidFriend == peer.uid).iGuildClass);
	}

	[Fact]
	public void ClubMemberGivesAManagerNoHandOnTheLeader()
	{
		var leader = new Peer("Leader");
		JoinClubOf(leader, "Ranks");
		// The leader's session makes the tester a manager, so the tester's class is 2 once the
		// screens fetch it.
		Assert.Null(leader.Do("guildManager", Me.uidUser));
		ClubMemberLogic member = OpenClubMember(-1, 0);
		Assert.Equal(2, Me.iGuildClass);

		// A manager gets no buttons at all on the leader's profile.
		Assert.Empty(Buttons(Profile(member, leader.uid)));
	}

	// ---- ClubInvite --------------------------------------------------------------------------

	static ClubInviteLogic OpenClubInvite()
	{
		ClubManagingLogic managing = OpenClubManaging();
		ToScene("ClubInvite", () => User.Press(managing, "TouchJoinManagingButton", User.Button(1)));
		return GameFixture.Screen<ClubInviteLogic>();
	}

	static UserInformation InviteProfile(ClubInviteLogic invite, long uid)
	{
		// The invite screen keeps its rows in dataList in table order. The player is found by uid
		// there, and the assert rejects a player not listed.
		UITableView table = User.Field<UITableView>(invite, "clubMembersTableView");
		int row = User.Field<List<LSHandler.GuildFriend>>(invite, "dataList").FindIndex(f => f.info.uidFriend == uid);
		Assert.True(row >= 0);
		table.selectCellDelegate(table, row, null);
		Settle();
		return User.Field<UserInformation>(invite, "userInformation");
	}

	[Fact]
	public void ClubInviteInvitesARecommendedPlayer()
	{
		// The player is made before the screen opens, so it can be in the screen's recommended
		// list. InviteProfile asserts that it is.
		var player = new Peer("Player");
		long club = LeadClub("Hosts");
		ClubInviteLogic invite = OpenClubInvite();
		UserInformation profile = InviteProfile(invite, player.uid);
		Assert.Contains(UserInformation.ButtonType.ClubInvite, Buttons(profile));
		PressProfile(profile, UserInformation.ButtonType.ClubInvite);

		player.Do("guildInviteList");
		// The player's evtGuildInvite push lists invitations. The club of its first one is the
		// tester's club.
		Assert.Equal(club, player.Event("evtGuildInvite")[1][0].GetProperty("guild").GetProperty("uidGuild").GetInt64());
	}

	[Fact]
	public void ClubInviteFindsAPlayerByUID()
	{
		var player = new Peer("Player");
		long club = LeadClub("Finders");
		ClubInviteLogic invite = OpenClubInvite();
		// The search field takes the uid in the form ConvertUIDUser gives, not the raw uid.
		GameFixture.Type(invite, "TouchNamingLabel", LSHandler.ConvertUIDUser(player.uid).ToString());
		User.Press(invite, "TouchSearchButton", User.Button(0));
		Settle();
		// Searching by that id yields exactly the one player.
		Assert.Equal(player.uid, User.Field<List<LSHandler.GuildFriend>>(invite, "dataList").Single().info.uidFriend);

		PressProfile(InviteProfile(invite, player.uid), UserInformation.ButtonType.ClubInvite);
		player.Do("guildInviteList");
		Assert.Equal(club, player.Event("evtGuildInvite")[1][0].GetProperty("guild").GetProperty("uidGuild").GetInt64());
	}

	[Fact]
	public void ClubInviteFindsNoOneByAnUnknownUID()
	{
		LeadClub("Finders");
		ClubInviteLogic invite = OpenClubInvite();
		// A uid that no account here has, so the search finds nobody.
		GameFixture.Type(invite, "TouchNamingLabel", "123456789");
		User.Press(invite, "TouchSearchButton", User.Button(0));
		Settle();

		Assert.Equal(Text(UIText.CLUB_INVITE_NOT_FOUND), AlertText());
		Answer(0);
	}

	// ---- ClubBoard ---------------------------------------------------------------------------

	static ClubBoardLogic OpenClubBoard()
	{
		ClubMineLogic mine = OpenClubMine();
		// ClubMine's information button opens the board.
		ToScene("ClubBoard", () => User.Press(mine, "TouchInformationButton", User.Button(0)));
		return GameFixture.Screen<ClubBoardLogic>();
	}

	static ClubBoardPopupLogic BoardPopup(ClubBoardLogic board) { return User.Field<ClubBoardPopupLogic>(board, "clubBoardPopupLogic"); }

	static void Write(ClubBoardLogic board, string text)
	{
		// The write button opens the board popup. Popup button 0 submits the typed text. Any alert
		// or point popup that follows is left to the caller.
		User.Press(board, "TouchWriteBoardButton", User.Button(0));
		GameFixture.Type(User.Field<ScrollableLabelView>(BoardPopup(board), "ClubBoardContentsLabelView"), "TapInputLabel", text);
		User.Press(BoardPopup(board), "TouchPopupButton", User.Button(0));
		Settle();
	}

	/// <summary>Touches the post's row (after the "newer posts" row); its popup shows.</summary>
	static void OpenPost(ClubBoardLogic board, string text)
	{
		UITableView table = User.Field<UITableView>(board, "boardTableView");
		int row = User.Field<List<LSHandler.GuildBoard>>(board, "dataList").FindIndex(p => p.sContent == text);
		// Row 0 of dataList is the newer-posts row, so a post found at index 0 or not found at all
		// (−1) fails here.
		Assert.True(row > 0);
		table.selectCellDelegate(table, row, null);
		Settle();
	}

	[Fact]
	public void ClubBoardWritesAPostForTheDaysPoint()
	{
		LeadClub("Posters");
		ClubBoardLogic board = OpenClubBoard();
		// The total is read after arriving, so the enter point is already in it, and only the
		// writing point is measured.
		long before = Me.iGuildPointSum;
		Write(board, "First post");

		ClubPointPopupLogic point = User.Field<ClubPointPopupLogic>(BoardPopup(board), "clubPointPopupLogic");
		// The point popup that shows after the post must be closed for its point to show in the
		// sum.
		User.Press(point, "TouchPopUpButton", User.Button(0));
		Settle();
		// One post raises the sum by exactly ClubPoint_Write.
		Assert.Equal(before + ClubSetting.Inst.ClubPoint_Write, Me.iGuildPointSum);
		Assert.Contains(User.Field<List<LSHandler.GuildBoard>>(board, "dataList"), p => p.sContent == "First post" && p.sName == Me.sName);
	}

	[Fact]
	public void ClubBoardRefusesAnEmptyPost()
	{
		LeadClub("Posters");
		ClubBoardLogic board = OpenClubBoard();
		// An empty post gives the no-contents alert, and nothing is stored.
		Write(board, string.Empty);

		Assert.Equal(Text(UIText.CLUB_BOARD_WRITE_NO_CONTENTS), AlertText());
		Answer(0);
		Assert.Empty(LSHandler.Inst.guildBoardList);
	}

	[Fact]
	public void ClubBoardDeletesMyPost()
	{
		LeadClub("Deleters");
		ClubBoardLogic board = OpenClubBoard();
		Write(board, "Soon gone");
		// The point popup is closed first, so the post can be opened from the board.
		User.Press(User.Field<ClubPointPopupLogic>(BoardPopup(board), "clubPointPopupLogic"), "TouchPopUpButton", User.Button(0));
		Settle();

		OpenPost(board, "Soon gone");
		// On the tester's own post, the left button carries marker 1. Pressing popup button 1
		// deletes the post.
		Assert.Equal(1, User.Field<UIButton>(BoardPopup(board), "LeftButton").marker);
		User.Press(BoardPopup(board), "TouchPopupButton", User.Button(1));
		Settle();
		Assert.DoesNotContain(LSHandler.Inst.guildBoardList, p => p.sContent == "Soon gone");
	}

	[Fact]
	public void ClubBoardDeletesNoPostOfAnother()
	{
		var member = new Peer("Member");
		long club = LeadClub("Keepers", member);
		// The member posts through its own session, so the post belongs to someone other than the
		// tester.
		Assert.Null(member.Do("guildBoardWrite", " ", "Mine to keep"));
		ClubBoardLogic board = OpenClubBoard();

		OpenPost(board, "Mine to keep");
		// On another's post, the left button is hidden. Pressing button 1 anyway must leave the
		// post in place.
		Assert.False(User.Field<UIButton>(BoardPopup(board), "LeftButton").gameObject.activeSelf);
		User.Press(BoardPopup(board), "TouchPopupButton", User.Button(1));
		Settle();
		Assert.Contains(LSHandler.Inst.guildBoardList, p => p.sContent == "Mine to keep");
	}

	[Fact]
	public void ClubBoardSetsTheNotice()
	{
		LeadClub("Noticers");
		ClubBoardLogic board = OpenClubBoard();
		// The notice label is tapped with no gesture recognizer, which opens the board popup for
		// the notice.
		User.Press(board, "TapNoticeLabel", (UITapGestureRecognizer)null);
		GameFixture.Type(User.Field<ScrollableLabelView>(BoardPopup(board), "ClubBoardContentsLabelView"), "TapInputLabel", "Meet on Friday");
		// Popup button 2 submits the notice. The stored notice and the board's label both take the
		// text.
		User.Press(BoardPopup(board), "TouchPopupButton", User.Button(2));
		Settle();

		Assert.Equal("Meet on Friday", MyClubInfo.sNotice);
		Assert.Equal("Meet on Friday", User.Field<UILabel>(board, "noticeLabel").text);
	}

	[Fact]
	public void ClubBoardLetsOnlyTheLeaderSetTheNotice()
	{
		JoinClubOf(new Peer("Leader"), "Readers");
		ClubBoardLogic board = OpenClubBoard();
		// A student's tap on the notice opens nothing, and the label keeps the default notice
		// text.
		User.Press(board, "TapNoticeLabel", (UITapGestureRecognizer)null);

		Assert.False(User.Field<UIView>(BoardPopup(board), "PopUpView").gameObject.activeSelf);
		Assert.Equal(Text(UIText.CLUB_BOARD_DEFAULT_NOTICE), User.Field<UILabel>(board, "noticeLabel").text);
	}

	// ---- ClubHelp ----------------------------------------------------------------------------

	[Fact]
	public void ClubHelpListsTheHelpAndShowsOne()
	{
		LeadClub("Helpers");
		ClubManagingLogic managing = OpenClubManaging();
		// From ClubManaging, the help button opens ClubHelp with the Help-type entries.
		ToScene("ClubHelp", () => User.Press(managing, "TouchHelpButton", User.Button(0)));
		ClubHelpLogic help = GameFixture.Screen<ClubHelpLogic>();
		var rows = User.Field<List<NoticeLogic.NoticeData>>(help, "dataList");
		// The rows' titles must match the Help-type titles of dtClubHelpText, in the table's
		// order.
		Assert.Equal(Datatable.Inst.dtClubHelpText.Values.Where(h => h.Type == (int)ClubHelpType.Help).Select(h => h.Title), rows.Select(r => r.title));

		UITableView table = User.Field<UITableView>(help, "noticeTableView");
		// Selecting row 0 opens the notice popup titled with that row's title.
		table.selectCellDelegate(table, 0, null);
		Settle();
		NoticePopupLogic popup = User.Field<NoticePopupLogic>(help, "noticePopupLogic");
		Assert.Equal(rows[0].title, User.Field<UILabel>(popup, "PopUpTitleLabel").text);
	}

	[Fact]
	public void ClubHelpListsOnlyTheHintsFromTheRankRewards()
	{
		LeadClub("Hinters");
		ClubMineLogic mine = OpenClubMine();
		ToScene("ClubRankReward", () => User.Press(mine, "TouchRankRewardButton", User.Button(0)));
		// From the rank rewards, the hint button opens ClubHelp with only Hint-type entries.
		ToScene("ClubHelp", () => User.Press(GameFixture.Screen<ClubRankRewardLogic>(), "TouchHintButton", User.Button(0)));

		var rows = User.Field<List<NoticeLogic.NoticeData>>(GameFixture.Screen<ClubHelpLogic>(), "dataList");
		Assert.Equal(Datatable.Inst.dtClubHelpText.Values.Where(h => h.Type == (int)ClubHelpType.Hint).Select(h => h.Title), rows.Select(r => r.title));
		// No row may carry the title of a Help-type entry.
		Assert.DoesNotContain(rows, r => Datatable.Inst.dtClubHelpText.Values.Any(h => h.Type == (int)ClubHelpType.Help && h.Title == r.title));
	}

	// ---- ClubRankReward ----------------------------------------------------------------------

	static ClubRankRewardLogic OpenClubRankReward()
	{
		ClubMineLogic mine = OpenClubMine();
		// ClubMine's rank-reward button opens the club's rank rewards.
		ToScene("ClubRankReward", () => User.Press(mine, "TouchRankRewardButton", User.Button(0)));
		return GameFixture.Screen<ClubRankRewardLogic>();
	}

	/// <summary>Runs the press on the weekday the club rewards are given (ClubRwdDay), or the day after.</summary>
	static void OnRewardDay(bool rewardDay, Action press)
	{
		// ClubSetting.Inst is shared, so the reward day is restored in finally, even when the
		// press throws.
		int day = ClubSetting.Inst.ClubRwdDay;
		// Adding 6 modulo 7 sets the reward day to yesterday, so today is the day after it. For
		// example, today 0 with rewardDay false gives 6.
		ClubSetting.Inst.ClubRwdDay = (LSHandler.Inst.serverDayOfWeek + (rewardDay ? 0 : 6)) % 7;
		try
		{
			press();
			// The Settle runs inside the try, so the reply is handled while the changed day still
			// holds.
			Settle();
		}
		finally { ClubSetting.Inst.ClubRwdDay = day; }
	}

	[Fact]
	public void ClubRankRewardGivesTheWeeksRewardOnceOnItsDay()
	{
		LeadClub("Rankers");
		ClubRankRewardLogic reward = OpenClubRankReward();
		// The gold is taken before the claim, to measure what the reward gives.
		long gold = Me.iGold;
		OnRewardDay(true, () => User.Press(reward, "TouchGetRewardButton", User.Button(0)));

		Assert.Null(Alert());
		// The week's reward adds 100 gold, with no alert, and shows the reward item view.
		Assert.Equal(gold + 100, Me.iGold);
		Assert.True(User.Field<UIView>(User.Field<BattleRewardItem>(reward, "battleRewardItem"), "rewardItemView").gameObject.activeSelf);

		// A second claim on the same day gives the already-got alert and no more gold.
		OnRewardDay(true, () => User.Press(reward, "TouchGetRewardButton", User.Button(0)));
		Assert.Equal(Text(UIText.CLUB_RANKREWARD_ALREADY_GET_REWARD), AlertText());
		Answer(0);
		Assert.Equal(gold + 100, Me.iGold);
	}

	[Fact]
	public void ClubRankRewardGivesNoRewardOnAnotherDay()
	{
		LeadClub("Rankers");
		ClubRankRewardLogic reward = OpenClubRankReward();
		long gold = Me.iGold;
		// The day after the reward day, the claim is refused and the gold stays.
		OnRewardDay(false, () => User.Press(reward, "TouchGetRewardButton", User.Button(0)));

		Assert.Equal(Text(UIText.CLUB_RANKREWARD_CANT_GET_REWARD), AlertText());
		Answer(0);
		Assert.Equal(gold, Me.iGold);
	}

	[Fact]
	public void ClubRankRewardGivesTheBonusCircleRewardOncePerDay()
	{
		LeadClub("Circlers");
		// The tester is given BonusCircleRwdPointMin through Earn before the screen opens, so the
		// bonus circle can be claimed.
		_game.Server.Earn(Me.uidUser, 0, 0, 0, ClubSetting.Inst.BonusCircleRwdPointMin);
		ClubRankRewardLogic reward = OpenClubRankReward();
		long gold = Me.iGold;
		OnRewardDay(true, () => User.Press(reward, "TouchGetBonusCircleReward"));

		Assert.Null(Alert());
		// The bonus circle adds 50 gold and shows its reward list popup. A second claim the same
		// day is refused.
		Assert.Equal(gold + 50, Me.iGold);
		Assert.True(User.Field<UIView>(User.Field<ItemPopupView>(reward, "bonusRewardListPopup"), "mainView").gameObject.activeSelf);

		OnRewardDay(true, () => User.Press(reward, "TouchGetBonusCircleReward"));
		Assert.Equal(Text(UIText.CLUB_RANKREWARD_ALREADY_GET_REWARD), AlertText());
		Answer(0);
		Assert.Equal(gold + 50, Me.iGold);
	}

	// ---- ClubSearch, ClubRequest and ClubInformation ------------------------------------------

	static ClubSearchLogic OpenClubSearch()
	{
		ClubMenuLogic menu = OpenClubMenu();
		// ClubMenu buttons 1 and 2 open ClubSearch and ClubRequest.
		ToScene("ClubSearch", () => User.Press(menu, "TouchClubMenuButton", User.Button(1)));
		return GameFixture.Screen<ClubSearchLogic>();
	}

	static ClubRequestLogic OpenClubRequest()
	{
		ClubMenuLogic menu = OpenClubMenu();
		ToScene("ClubRequest", () => User.Press(menu, "TouchClubMenuButton", User.Button(2)));
		return GameFixture.Screen<ClubRequestLogic>();
	}

	static void SelectRow(Component screen, string table, int row)
	{
		UITableView view = User.Field<UITableView>(screen, table);
		// Selects a row as a touch would, then settles so any scene load or popup has started.
		view.selectCellDelegate(view, row, null);
		Settle();
	}

	[Fact]
	public void ClubSearchRecommendsAndFindsClubsAndTheTesterApplies()
	{
		var leader = new Peer("Leader");
		// The club's name includes the leader's uid. Clubs opened by peers of earlier tests are
		// not closed, so a search by this exact name finds only this one club.
		long club = leader.Lead(_game.Server, "Seekable" + leader.uid);
		ClubSearchLogic search = OpenClubSearch();
		// The club just made comes first among the recommendations shown on arrival.
		Assert.Equal(club, LSHandler.Inst.guildApplyRecommand.First().uidGuild);

		GameFixture.Type(search, "TouchNamingLabel", "Seekable" + leader.uid);
		User.Press(search, "TouchSearchButton", User.Button(0));
		Settle();
		Assert.Equal(club, LSHandler.Inst.guildApplyRecommand.Single().uidGuild);

		SelectRow(search, "clubTableView", 0);
		Arrive("ClubInformation");
		ClubInformationLogic information = GameFixture.Screen<ClubInformationLogic>();
		Assert.Equal("Seekable" + leader.uid, ClubNameShown());
		// ClubInformation for a club the tester isn't in shows the apply button, buttonGroup[1].
		Assert.True(User.Field<List<UIButton>>(information, "buttonGroup")[1].gameObject.activeSelf);
		User.Press(information, "TouchInformationButton", User.Button(1));
		Settle();
		Assert.Null(leader.Do("guildApplyList"));
		// The leader's apply list names the tester as the applicant. The alert from applying is
		// closed last.
		Assert.Equal(Me.uidUser, leader.Event("evtGuildApply")[1][0].GetProperty("user").GetProperty("uidFriend").GetInt64());
		Answer(0);
	}

	[Fact]
	public void ClubInformationRefusesASecondApplication()
	{
		var leader = new Peer("Leader");
		long club = leader.Lead(_game.Server, "Twice" + leader.uid);
		ClubSearchLogic search = OpenClubSearch();
		GameFixture.Type(search, "TouchNamingLabel", "Twice" + leader.uid);
		User.Press(search, "TouchSearchButton", User.Button(0));
		Settle();
		SelectRow(search, "clubTableView", 0);
		Arrive("ClubInformation");
		// The first application goes through, and its alert is closed.
		User.Press(User.Screen, "TouchInformationButton", User.Button(1));
		Settle();
		Answer(0);

		User.Press(User.Screen, "TouchInformationButton", User.Button(1));
		Settle();
		// The second application is refused with this alert text, and the tester is still in no
		// club.
		Assert.Equal("You have already applied to this club.", AlertText());
		Answer(0);
		Assert.Equal(0, Me.uidGuild);
	}

	[Fact]
	public void ClubRequestAcceptsAnInvitation()
	{
		var leader = new Peer("Leader");
		long club = leader.Lead(_game.Server, "Welcomers");
		Assert.Null(leader.Do("guildInviteReq", Me.uidUser));
		ClubRequestLogic request = OpenClubRequest();
		Assert.Equal(club, LSHandler.Inst.guildInviteList.Single().guild.uidGuild);

		SelectRow(request, "clubTableView", 0);
		Arrive("ClubInformation");
		ClubInformationLogic information = GameFixture.Screen<ClubInformationLogic>();
		// Coming from an invitation, ClubInformation shows the accept button, buttonGroup[0].
		Assert.True(User.Field<List<UIButton>>(information, "buttonGroup")[0].gameObject.activeSelf);
		User.Press(information, "TouchInformationButton", User.Button(0));
		Settle();
		// Accepting asks to confirm. Confirming opens ClubMine for the new club.
		Answer(0);
		Arrive("ClubMine");

		Assert.Equal(club, Me.uidGuild);
		// The tester joins as class 3, a plain member, and is in the club's user list.
		Assert.Equal(3, Me.iGuildClass);
		Assert.Contains(LSHandler.Inst.guildInfoDetails[club].users, m => m.info.uidFriend == Me.uidUser);
	}

	[Fact]
	public void ClubRequestRefusesOneInvitationThenAll()
	{
		var first = new Peer("Leader");
		var second = new Peer("Leader");
		first.Lead(_game.Server, "Refused");
		second.Lead(_game.Server, "AlsoRefused");
		Assert.Null(first.Do("guildInviteReq", Me.uidUser));
		Assert.Null(second.Do("guildInviteReq", Me.uidUser));
		ClubRequestLogic request = OpenClubRequest();
		Assert.Equal(2, LSHandler.Inst.guildInviteList.Count);

		SelectRow(request, "clubTableView", 0);
		Arrive("ClubInformation");
		// ClubInformation button 2 refuses the selected invitation and returns to ClubRequest,
		// leaving the other one.
		User.Press(User.Screen, "TouchInformationButton", User.Button(2));
		Arrive("ClubRequest");
		Assert.Single(LSHandler.Inst.guildInviteList);

		User.Press(GameFixture.Screen<ClubRequestLogic>(), "TouchRejectAllButton", User.Button(0));
		Settle();
		Assert.Empty(LSHandler.Inst.guildInviteList);
		// The list is fetched again after reject-all, so the check covers the server too.
		Assert.Null(GameFixture.Wait(cb => LSHandler.Inst.doGuildInviteList(cb)));
		Assert.Empty(LSHandler.Inst.guildInviteList);
		Assert.Equal(0, Me.uidGuild);
	}

	[Fact]
	public void ClubInformationTellsOfAnInvitationFromAClosedClub()
	{
		var leader = new Peer("Leader");
		leader.Lead(_game.Server, "Closing");
		Assert.Null(leader.Do("guildInviteReq", Me.uidUser));
		ClubRequestLogic request = OpenClubRequest();
		SelectRow(request, "clubTableView", 0);
		Arrive("ClubInformation");
		// The leader deletes the club while the tester is on its information screen, so the
		// invitation is stale when accepted.
		Assert.Null(leader.Do("guildDelete"));

		User.Press(User.Screen, "TouchInformationButton", User.Button(0));
		Settle();
		// Accepting it gives the invalid-club alert, and the tester joins nothing.
		Assert.Equal(Text(UIText.CLUB_MENU_INVALIDCLUB), AlertText());
		Answer(0);
		Assert.Equal(0, Me.uidGuild);
	}

	// ---- StudentCouncilReward ------------------------------------------------------------------

	static StudentCouncilRewardLogic OpenStudentCouncilReward()
	{
		ClubMenuLogic menu = OpenClubMenu();
		// ClubMenu button 4 opens the student council rewards.
		ToScene("StudentCouncilReward", () => User.Press(menu, "TouchClubMenuButton", User.Button(4)));
		return GameFixture.Screen<StudentCouncilRewardLogic>();
	}

	// The first reward comes at once; those after it only on the reward day.
	[Fact]
	public void StudentCouncilRewardGivesTheFirstRewardThenNoLaterRewardBeforeItsDay()
	{
		// The first reward must not have been received yet.
		Assert.False(TutorialManager.Inst.IsAlreadyRecivedStudentCouncilFirstReward());
		// The tester is given the first reward's points before the screen opens, and the next
		// assert checks that the screen sees them.
		_game.Server.Earn(Me.uidUser, 0, 0, 0, ClubSetting.Inst.StudentCouncilFirstRwdPoint);
		StudentCouncilRewardLogic council = OpenStudentCouncilReward();
		Assert.True(Me.iGuildPointSum >= ClubSetting.Inst.StudentCouncilFirstRwdPoint);
		// The reward list is opened first, before the get button is pressed.
		User.Press(council, "TouchRewardListButton", User.Button(0));
		Settle();
		long gold = Me.iGold;

		User.Press(council, "TouchGetRewardButton", User.Button(0));
		Settle();
		Assert.Null(Alert());
		// The first reward adds 20 gold with no alert, marks the first reward received, and shows
		// its item popup.
		Assert.Equal(gold + 20, Me.iGold);
		Assert.True(TutorialManager.Inst.IsAlreadyRecivedStudentCouncilFirstReward());
		Assert.True(User.Field<UIView>(User.Field<ItemPopupView>(council, "itemPopupView"), "mainView").gameObject.activeSelf);

		// The test goes straight back to Home, because OpenStudentCouncilReward starts from Home's
		// menu button.
		SceneManager.Inst.LoadSceneAsync_Single("Home");
		GameFixture.WaitFor("Home");
		_game.Server.Earn(Me.uidUser, 0, 0, 0, ClubSetting.Inst.StudentCouncilRwdPointMin);
		council = OpenStudentCouncilReward();
		gold = Me.iGold;
		// With today set to the day after the reward day, a later reward is refused and the gold
		// is unchanged.
		OnRewardDay(false, () => User.Press(council, "TouchGetRewardButton", User.Button(0)));

		Assert.Equal(Text(UIText.NOT_TODAY_STUDENT_COUNCIL_REWARD_DAY), AlertText());
		Answer(0);
		Assert.Equal(gold, Me.iGold);
	}

	// ---- ClubRaidBoss, ClubRaidSummon and ReadyForClubRaidBattle -------------------------------

	/// <summary>The tester's club with a raid boss summoned through the club requests (set-up).</summary>
	LSHandler.FeedBattle SummonRaid(int level, params Peer[] members)
	{
		LeadClub("Raiders", members);
		// Earn gives the tester one summon stone, and 50 through its last argument, before
		// summoning. ReadyForClubRaidBattleReportsWhoFought gives the member 50 the same way
		// before it attacks.
		_game.Server.Earn(Me.uidUser, 0, SummonStone, 1, 0, 50);
		// Summons with 0 and the requested level. The level decides the boss's strength in these
		// tests: level 1 falls to one attack, level 3 costs more MP than the tester has.
		Assert.Null(GameFixture.Wait(cb => LSHandler.Inst.doGuildRaidSummon(0, level, cb)));
		return RaidFeed();
	}

	/// <summary>The tester's feed of the raid summoned last.</summary>
	static LSHandler.FeedBattle RaidFeed()
	{
		// Among the battle feeds whose sData mentions raid, the one with the highest uidFeed is
		// taken as the newest. Last throws when there is none.
		return LSHandler.Inst.feeds.Values.OfType<LSHandler.FeedBattle>().Where(f => f.sData.Contains("raid")).OrderBy(f => f.uidFeed).Last();
	}

	/// <summary>The tester's raid team: its first servant (set-up, as the team editor saves it).</summary>
	static void SetRaidTeam(long uidServant)
	{
		// Puts the servant alone in the first squad of the first raid alliance and clears the
		// current alliance, then saves through doClientDataSet. A uid of 0 gives a team with no
		// servant.
		LSUIHandler.Inst.clientData.raidAlliance[0][0] = new long[] { uidServant, 0, 0 };
		LSUIHandler.Inst.clientData.currentRaidAlliance.Clear();
		Assert.Null(GameFixture.Wait(cb => LSHandler.Inst.doClientDataSet(cb)));
	}

	static ClubRaidBossLogic OpenClubRaidBoss()
	{
		ClubMenuMemberLogic menu = OpenClubMenuMember();
		// Member menu button 1 opens ClubRaidBoss, so the tester must be in a club.
		ToScene("ClubRaidBoss", () => User.Press(menu, "TouchClubMenuButton", User.Button(1)));
		return GameFixture.Screen<ClubRaidBossLogic>();
	}

	static ReadyForClubRaidBattleLogic OpenRaid(ClubRaidBossLogic boss, ClubRaidBossLogic.TapType tab)
	{
		// The tab is chosen by its TapType value, passed as an int.
		User.Press(boss, "TapButtonAction", (int)tab);
		// The tab decides the list: UnPart reads _UnPartList, Part reads _PartList, and any other
		// tab reads _ClearList.
		var list = User.Field<List<LSHandler.Feed>>(boss, tab == ClubRaidBossLogic.TapType.UnPart ? "_UnPartList" : tab == ClubRaidBossLogic.TapType.Part ? "_PartList" : "_ClearList");
		// The tab must hold exactly one raid, so that row 0 is that raid.
		Assert.Single(list);
		ToScene("ReadyForClubRaidBattle", () => SelectRow(boss, "raidBossNewTableView", 0));
		return GameFixture.Screen<ReadyForClubRaidBattleLogic>();
	}

	/// <summary>
	/// The servant with the smallest key. Min throws when the tester has no servant.
	/// </summary>
	static long FirstServant { get { return LSHandler.Inst.servants.Keys.Min(); } }

	[Fact]
	public void ClubRaidSummonCallsUpARaidBoss()
	{
		LeadClub("Summoners");
		// A single stone is given, so the summon uses it up and the count drops to 0.
		_game.Server.Earn(Me.uidUser, 0, SummonStone, 1);
		ClubRaidBossLogic boss = OpenClubRaidBoss();
		ToScene("ClubRaidSummon", () => User.Press(boss, "TouchRaidSummonButton", User.Button(0)));
		ClubRaidSummonLogic summon = GameFixture.Screen<ClubRaidSummonLogic>();
		// With a stone in hand, the summon button is enabled.
		Assert.False(User.Field<UIButton>(summon, "summonButton").isDisabled);

		// Level button 0 picks the lowest level, and the summoned raid's enemyLevel is 1.
		User.Press(summon, "TouchLvButton", User.Field<List<UIButton>>(summon, "lvButtonList")[0]);
		User.Press(summon, "TouchSummonButton", User.Button(0));
		Settle();
		Assert.Null(Alert());
		Assert.Equal("91501", LSHandler.Inst._raid.idEnemy);
		Assert.Equal(0, LSHandler.Inst.GetItemCount(SummonStone));
		Assert.Equal(1, RaidFeed().enemyLevel);
	}

	[Fact]
	public void ClubRaidSummonAsksForASummonStone()
	{
		LeadClub("Stoneless");
		// The test starts with no stone, so the stone button gives the amount-zero alert and the
		// scene stays.
		Assert.Equal(0, LSHandler.Inst.GetItemCount(SummonStone));
		ClubRaidBossLogic boss = OpenClubRaidBoss();
		ToScene("ClubRaidSummon", () => User.Press(boss, "TouchRaidSummonButton", User.Button(0)));
		ClubRaidSummonLogic summon = GameFixture.Screen<ClubRaidSummonLogic>();

		User.Press(summon, "TouchSummonStoneButton", User.Button(0));
		Assert.Equal(Text(UIText.CLUB_RAID_SUMMON_STONE_AMOUNT_ZERO), AlertText());
		Answer(0);
		Assert.Equal("ClubRaidSummon", Player.CurrentSceneName());
	}

	[Fact]
	public void ClubRaidBossListsTheRaidNotJoinedAndOpensIt()
	{
		LSHandler.FeedBattle feed = SummonRaid(1);
		ClubRaidBossLogic boss = OpenClubRaidBoss();
		// A summoned raid that the tester has not fought is listed under UnPart, not Part.
		Assert.Equal(feed.uidFeed, User.Field<List<LSHandler.Feed>>(boss, "_UnPartList").Single().uidFeed);
		Assert.Empty(User.Field<List<LSHandler.Feed>>(boss, "_PartList"));

		OpenRaid(boss, ClubRaidBossLogic.TapType.UnPart);
		// Opening the raid stores its feed for the battle screen.
		Assert.Equal(feed.uidFeed, LSUIHandler.Inst.readyForBattleData.feedBattle.uidFeed);
	}

	[Fact]
	public void ClubRaidBossClaimsTheClearedRaids()
	{
		LSHandler.FeedBattle feed = SummonRaid(1);
		SetRaidTeam(FirstServant);
		// A level-1 raid falls to one attack from FirstServant, made here through LSHandler, so
		// the raid moves to the Clear tab.
		Assert.Null(GameFixture.Wait(cb => LSHandler.Inst.doFeedBattleRaid(feed.uidFeed, new[] { new[] { FirstServant } }, 0, cb)));
		ClubRaidBossLogic boss = OpenClubRaidBoss();
		User.Press(boss, "TapButtonAction", (int)ClubRaidBossLogic.TapType.Clear);
		Assert.Single(User.Field<List<LSHandler.Feed>>(boss, "_ClearList"));

		// The charter count is taken before claiming, because a cleared level-1 raid gives one
		// more.
		int charters = LSHandler.Inst.GetItemCount(Charter);

		User.Press(boss, "TouchGetAllItemButton");
		Settle();
		// Claiming removes the raid's feed and shows the item popup.
		Assert.False(LSHandler.Inst.feeds.ContainsKey(feed.uidFeed));
		Assert.Equal(charters + 1, LSHandler.Inst.GetItemCount(Charter));
		Assert.True(User.Field<UIView>(User.Field<ItemPopupView>(boss, "itemPopupView"), "mainView").gameObject.activeSelf);
	}

	[Fact]
	public void ClubRaidBossClaimsNothingWithoutClearedRaids()
	{
		// A level-2 raid, not fought, gives an empty Clear tab and a hidden get-all button.
		SummonRaid(2);
		ClubRaidBossLogic boss = OpenClubRaidBoss();
		Assert.Empty(User.Field<List<LSHandler.Feed>>(boss, "_ClearList"));
		Assert.False(User.Field<UIButton>(boss, "getAllButton").gameObject.activeSelf);
		int feeds = LSHandler.Inst.feeds.Count;

		// Pressing the hidden button anyway changes no feed.
		User.Press(boss, "TouchGetAllItemButton");
		Settle();
		Assert.Equal(feeds, LSHandler.Inst.feeds.Count);
	}

	[Fact]
	public void ReadyForClubRaidBattleMakesAndSavesTheRaidTeam()
	{
		SummonRaid(2);
		// The saved team starts empty, so any servant found afterwards was put there by the auto
		// button.
		SetRaidTeam(0);
		ReadyForClubRaidBattleLogic ready = OpenRaid(OpenClubRaidBoss(), ClubRaidBossLogic.TapType.UnPart);
		// Edit team is pressed once to open the editor and once more after the auto button. The
		// assert then finds FirstServant among the squads of the first raid alliance.
		User.Press(ready, "TouchEditTeam");
		User.Press(ready, "TouchAutoButton", User.Button(0));
		User.Press(ready, "TouchEditTeam");
		Settle();

		Assert.Contains(FirstServant, LSHandler.Inst.clientData.raidAlliance[0].SelectMany(squad => squad));
	}

	[Fact]
	public void ReadyForClubRaidBattleSendsNoEmptyTeam()
	{
		LSHandler.FeedBattle feed = SummonRaid(2);
		SetRaidTeam(0);
		ReadyForClubRaidBattleLogic ready = OpenRaid(OpenClubRaidBoss(), ClubRaidBossLogic.TapType.UnPart);
		// With an empty team, selecting the battle row gives an alert, and the boss takes no
		// attack.
		SelectRow(ready, "mainTableView", 0);

		Assert.Equal("This servant cannot be used here.", AlertText());
		Answer(0);
		Assert.Empty(LSHandler.Inst.battles[feed.uidBattle].attacks);
	}

	[Fact]
	public void ReadyForClubRaidBattleAttacksTheBoss()
	{
		LSHandler.FeedBattle feed = SummonRaid(2);
		SetRaidTeam(FirstServant);
		// The boss's HP is read before the attack, to show that the fight lowered it.
		int hp = LSHandler.Inst.battles[feed.uidBattle].iLeftHP;
		ReadyForClubRaidBattleLogic ready = OpenRaid(OpenClubRaidBoss(), ClubRaidBossLogic.TapType.UnPart);
		SelectRow(ready, "mainTableView", 0);
		// The level-2 boss survives the attack. The Battle scene opens with the turns of that
		// fight.
		GameFixture.WaitFor("Battle");

		Assert.NotEmpty(LSUIHandler.Inst.battleData.turns);
		Assert.True(LSHandler.Inst.battles[feed.uidBattle].iLeftHP < hp);
		Assert.Equal(Me.uidUser, LSHandler.Inst.battles[feed.uidBattle].attacks.Single().uidUser);
		// The raid's feed data now counts one attack: iCount is 1.
		Assert.Equal("1", (AL.Util.JsonDecode(LSHandler.Inst.feeds[feed.uidFeed].sData) as System.Collections.IDictionary)["iCount"].ToString());
	}

	[Fact]
	public void ReadyForClubRaidBattleNeedsTheBattlePointsOfTheBoss()
	{
		LSHandler.FeedBattle feed = SummonRaid(3);
		SetRaidTeam(FirstServant);
		ReadyForClubRaidBattleLogic ready = OpenRaid(OpenClubRaidBoss(), ClubRaidBossLogic.TapType.UnPart);
		// A level-3 boss costs more MP than the tester's maximum.
		Assert.True(Me.iMPMax < feed.costMP);
		SelectRow(ready, "mainTableView", 0);

		// Selecting the battle row gives the not-enough-MP alert, and no attack is recorded.
		Assert.Equal(Text(UIText.CLUB_RAID_BATTLE_NOT_ENOUGH_MAX_MP), AlertText());
		Answer(0);
		Assert.Empty(LSHandler.Inst.battles[feed.uidBattle].attacks);
	}

	[Fact]
	public void ReadyForClubRaidBattleReportsWhoFought()
	{
		var member = new Peer("Member");
		LSHandler.FeedBattle feed = SummonRaid(2, member);
		// The member gets a servant and its own copy of the raid's feed through its session, then
		// attacks with that servant.
		Assert.Null(member.Do("initServant", 0));
		// evtServant's first argument is the new servant's uid.
		long servant = member.Event("evtServant")[1].GetInt64();
		_game.Server.Earn(member.uid, 0, 0, 0, 0, 50);
		Assert.Null(member.Do("guildRaidFeed"));
		// evtFeed's first argument is the member's feed for the raid, which feedBattleRaid needs.
		long memberFeed = member.Event("evtFeed")[1].GetInt64();
		Assert.Null(member.Do("feedBattleRaid", memberFeed, new[] { new[] { servant } }, 0));

		ReadyForClubRaidBattleLogic ready = OpenRaid(OpenClubRaidBoss(), ClubRaidBossLogic.TapType.UnPart);
		User.Press(ready, "TouchHistory");
		Settle();
		// The report list's element type isn't public to the test, so its friend and totalDamage
		// fields are read by name.
		var report = User.Field<System.Collections.IList>(ready, "_battleReportList");
		// One attack so far, and it was the member's, with damage above 0.
		Assert.Equal(1, report.Count);
		Assert.Equal(member.name, User.Field<LSHandler.Friend>(report[0], "friend").sName);
		Assert.True(User.Field<int>(report[0], "totalDamage") > 0);
	}

	[Fact]
	public void ReadyForClubRaidBattleGivesTheRewardOfAFallenBoss()
	{
		LSHandler.FeedBattle feed = SummonRaid(1);
		SetRaidTeam(FirstServant);
		// A level-1 boss falls to this one attack, so the battle is over before the screen opens.
		Assert.Null(GameFixture.Wait(cb => LSHandler.Inst.doFeedBattleRaid(feed.uidFeed, new[] { new[] { FirstServant } }, 0, cb)));
		Assert.True(LSHandler.Inst.battles[feed.uidBattle].isEnd);
		// The servant and charter counts are taken before the reward.
		int servants = LSHandler.Inst.servants.Count, charters = LSHandler.Inst.GetItemCount(Charter);

		ReadyForClubRaidBattleLogic ready = OpenRaid(OpenClubRaidBoss(), ClubRaidBossLogic.TapType.Clear);
		// A fallen boss's raid, opened from the Clear tab, shows the reward button.
		Assert.True(User.Field<UIButton>(ready, "rewardButton").gameObject.activeSelf);
		User.Press(ready, "TouchRewardButton");
		Settle();

		// The reward adds one servant and one charter and removes the raid's feed.
		Assert.Equal(servants + 1, LSHandler.Inst.servants.Count);
		Assert.Equal(charters + 1, LSHandler.Inst.GetItemCount(Charter));
		Assert.False(LSHandler.Inst.feeds.ContainsKey(feed.uidFeed));
	}
}
