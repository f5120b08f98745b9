// Friends, messages, mate and election jobs, from Home through the screens' own handlers. Other
// players are further accounts on the server stand-in, made and played by Peer: a small client
// session of the test that speaks the server's HTTP protocol (signup, login, join, commands).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>
/// The xUnit "Game" collection runs these tests one after another against the same GameFixture.
/// They all drive one client (LSHandler.Inst, SceneManager.Inst, Mate.Inst), so friends, messages,
/// crystals, quests and schedules one test leaves can be seen by the next, and each test cleans up
/// what it made.
/// </summary>
[Collection("Game")]
public class SocialTests : IDisposable
{
	/// <summary>
	/// Static because the static helpers (SetCrystals, PeerVotes, ElectionOn, MileageOn) reach the
	/// server without an instance; each constructor sets it again from the fixture before the test
	/// body runs.
	/// </summary>
	static GameServer.Server _server;
	/// <summary>
	/// Read when xUnit constructs the class for a test, so Dispose counts only exceptions the
	/// engine logged during that test, not those of earlier ones.
	/// </summary>
	readonly int _exceptions = Engine.ExceptionCount;

	// Each test starts at Home, even when one before it stopped half-way.
	public SocialTests(GameFixture fixture)
	{
		_server = fixture.Server;
		if (Player.CurrentSceneName() != "Home")
		{
			// Loading Home as a single scene drops whatever screen stack an interrupted test left,
			// and the wait holds the test until Home is current so the first Open finds
			// HomeSceneLogic.
			SceneManager.Inst.LoadSceneAsync_Single("Home");
			GameFixture.WaitFor("Home");
		}
	}

	/// <summary>
	/// xUnit calls Dispose after each test, passed or failed; the test fails if
	/// Engine.ExceptionCount has moved past the value captured at construction.
	/// </summary>
	public void Dispose() { GameFixture.NoExceptionSince(_exceptions); }

	/// <summary>
	/// Read from LSHandler on each use, so it is the uid of whatever account the client is logged
	/// in with.
	/// </summary>
	static long TesterUid { get { return LSHandler.Inst.user.uidUser; } }

	// Tester comes back to the game: its client joins its session again, as at start (LSHandler.doJoin
	// after login), and so gets what other players sent it meanwhile.
	static void Rejoin()
	{
		// Request blocks until the join's callback answers and fails the test unless that answer
		// is null.
		Request((cb) => LSHandler.Inst.doJoin(cb));
		// The load state is set to OK right after the join, so the screens that follow see the
		// client as loaded.
		Global.Inst.loadState = Global.LoadState.OK;
	}

	static void Back()
	{
		// Pops one screen, so callers use it only from screens one step above Home; otherwise the
		// wait for Home would not be met.
		SceneManager.Inst.BackSceneAsync();
		GameFixture.WaitFor("Home");
	}

	static T Open<T>(int homeSubMenu, string scene) where T : SceneLogic
	{
		// The sub menu button is picked by its marker (FriendMenu 3, MateMenu 7); waiting for the
		// scene name before fetching the screen makes sure T belongs to the new scene and not to
		// Home.
		User.Press(GameFixture.Screen<HomeSceneLogic>(), "TouchHomeSubMenuButton", User.Button(homeSubMenu));
		GameFixture.WaitFor(scene);
		return GameFixture.Screen<T>();
	}

	// An alert with that text, once it is up.
	static UIAlertView Alert(string text)
	{
		UIAlertView alert = null;
		// Scans every alert in the scene for one titled with that text whose show animation has
		// ended, so a later press never lands on an alert still animating in; the predicate stores
		// the match in alert so it can be returned.
		GameFixture.Until(() => (alert = UnityEngine.Object.FindObjectsOfType<UIAlertView>().FirstOrDefault(a => a.titleLabel.text == text && !User.Field<bool>(a, "_isAnimation"))) != null);
		return alert;
	}

	/// <summary>
	/// Looks up the displayed text of a UIText key, so the alert is matched by what the player
	/// sees.
	/// </summary>
	static UIAlertView Alert(UIText text) { return Alert(DatatableManager.GetUIText(text)); }

	// Presses an alert's button (0: confirm) and waits until it has gone.
	static void Answer(UIAlertView alert, int index = 0)
	{
		// Index 0 is the confirm button by default; another index presses another entry of
		// buttonList.
		User.Press(alert, "TouchAlertButton", alert.buttonList[index]);
		// Unity's overloaded equality makes a destroyed UIAlertView compare equal to null, so the
		// wait ends once the alert object is destroyed.
		GameFixture.Until(() => alert == null);
	}

	// Presses the profile popup's menu button that shows that request.
	static void PressProfileButton(UserInformation info, UserInformation.ButtonType type)
	{
		// The profile popup opens after the cell press, so its game object must be active before
		// its menu buttons are read.
		GameFixture.Until(() => info.gameObject.activeSelf);
		// Only visible buttons count, and each button's marker holds a ButtonType as int; First
		// throws when the popup offers no such action, which fails the test when the profile is in
		// an unexpected state.
		UIButton button = User.Field<List<UIButton>>(info, "menuButtons").First(b => b.gameObject.activeSelf && b.marker == (int)type);
		User.Press(info, "TouchMenuButton", button);
	}

	// Friends made through the friend requests of both players (Tester asks, the peer accepts).
	static Peer NewFriend()
	{
		var peer = new Peer();
		// Tester asks through its own client first, so the server holds a pending request from
		// Tester when the peer answers.
		Request((cb) => LSHandler.Inst.doFriendRequest(peer.uid, cb));
		// Peer.Send returns null when the server accepted the command, which is why every Send
		// here is wrapped in Assert.Null.
		Assert.Null(peer.Send("friendAccept", TesterUid));
		return peer;
	}

	// Tester ends a friendship (or a request) through its client, so no test leaves friends behind.
	static void Unfriend(Peer peer)
	{
		// The friends map holds both friends and open requests (iTrust 1 and 0 in the tests
		// below); a peer not in it sends nothing, so cleanup can run for peers already dismissed.
		if (LSHandler.Inst.friends.ContainsKey(peer.uid))
			Request((cb) => LSHandler.Inst.doFriendDismiss(peer.uid, cb));
	}

	// Tester deletes the messages from that peer through its client.
	static void DeleteMessages(Peer peer)
	{
		// Message ids come from the client's cached messages; with none, no delete request is
		// sent.
		long[] uids = LSHandler.Inst.messages.Values.Where(m => m.uidSender == peer.uid).Select(m => m.uidMsg).ToArray();
		if (uids.Length > 0)
			Request((cb) => LSHandler.Inst.doDelMsg(uids, cb));
	}

	static FriendListLogic OpenFriendList(int marker)
	{
		// Marker 0 opens the list of friends and 1 the list of received requests, as the tests
		// below use them.
		FriendMainLogic main = Open<FriendMainLogic>(FriendMenu, "FriendMain");
		User.Press(main, "TouchFriendButton", User.Button(marker));
		GameFixture.WaitFor("FriendList");
		return GameFixture.Screen<FriendListLogic>();
	}

	static void SelectFriend(FriendListLogic list, long uid)
	{
		// The screen's own list gives the row index; asserting it is found gives a clear failure
		// instead of a press on row -1.
		int index = User.Field<List<LSHandler.Friend>>(list, "_friendList").FindIndex(f => f.uidFriend == uid);
		Assert.True(index >= 0);
		// The cell argument is null; the handler gets the table and the row index.
		User.Press(list, "SelectCell", list.friendListTableView, index, (UITableViewCell)null);
	}

	// From a screen that many steps from Home (two by default), back to Home.
	static void BackHome(int steps = 2)
	{
		// steps counts screens popped: 2 for Home, FriendMain, FriendList; 3 for Home, Library,
		// Election, ElectionRanking.
		SceneManager.Inst.BackSceneAsync(steps);
		GameFixture.WaitFor("Home");
	}

	/// <summary>
	/// Markers of the Home sub menu buttons that open the friend and mate screens.
	/// </summary>
	const int FriendMenu = 3, MateMenu = 7;

	[Fact]
	public void FriendMainCountsRequestsAndNewMessages()
	{
		// The peer sends its request and message while Tester's client is not listening; Rejoin is
		// what brings them to the client.
		var peer = new Peer();
		Assert.Null(peer.Send("friendRequest", TesterUid));
		Assert.Null(peer.Send("sendMsg", TesterUid, "hello from " + peer.name));
		Rejoin();

		FriendMainLogic main = Open<FriendMainLogic>(FriendMenu, "FriendMain");
		// The request badge fills once the screen has the counts, so its view must be up before
		// its label is read.
		GameFixture.Until(() => User.Field<UIView>(main, "requestedFriendCountView").gameObject.activeSelf);
		// The label is compared with the client's own count rather than 1, since requests left by
		// other tests can add to it.
		Assert.Equal(LSHandler.Inst.CountOfRequestedFriend().ToString(), User.Field<UIImageLabel>(main, "requestedFriendCountImageLabel").text);
		Assert.True(User.Field<UIView>(main, "receiveMessageCountView").gameObject.activeSelf);
		Assert.Equal(LSUIHandler.Inst.messageData.countOfNewMessage.ToString(), User.Field<UIImageLabel>(main, "receiveMessageCountImageLabel").text);
		// iTrust 0 marks a request Tester has received and not yet answered.
		Assert.Contains(LSHandler.Inst.friends.Values, f => f.uidFriend == peer.uid && f.iTrust == 0);
		Assert.Contains(LSHandler.Inst.messages.Values, m => m.uidSender == peer.uid);

		User.Press(main, "TouchBackButton", (UIButton)null);
		GameFixture.WaitFor("Home");
		// Cleanup after the return to Home: the request and the message are removed so later
		// counts start from what those tests make.
		Unfriend(peer);
		DeleteMessages(peer);
	}

	[Fact]
	public void FriendListAcceptsAReceivedRequestFromTheProfile()
	{
		var peer = new Peer();
		Assert.Null(peer.Send("friendRequest", TesterUid));
		Rejoin();

		FriendListLogic list = OpenFriendList(1);
		SelectFriend(list, peer.uid);
		UserInformation info = User.Field<UserInformation>(list, "userInformation");
		// A freshly made peer has level 1 on the profile.
		Assert.Equal("1", User.Field<UILabel>(info, "levelLabel").text);
		PressProfileButton(info, UserInformation.ButtonType.FriendAccept);

		// An accepted request leaves the request list; the next assertion checks it became a
		// friendship with iTrust 1.
		GameFixture.Until(() => !User.Field<List<LSHandler.Friend>>(list, "_friendList").Any(f => f.uidFriend == peer.uid));
		Assert.Equal(1, LSHandler.Inst.friends[peer.uid].iTrust);
		Unfriend(peer);
		BackHome();
	}

	[Fact]
	public void FriendListDismissesAFriend()
	{
		Peer peer = NewFriend();
		// The peer's accept reached the server, not the client, so Tester rejoins to see the
		// friend in its list.
		Rejoin();

		FriendListLogic list = OpenFriendList(0);
		SelectFriend(list, peer.uid);
		PressProfileButton(User.Field<UserInformation>(list, "userInformation"), UserInformation.ButtonType.FriendDismiss);
		// Dismissing asks first; pressing confirm lets the dismiss go to the server.
		Answer(Alert(UIText.USER_INFO_FRIEND_CONFIRM_REMOVE));

		GameFixture.Until(() => !User.Field<List<LSHandler.Friend>>(list, "_friendList").Any(f => f.uidFriend == peer.uid));
		Assert.False(LSHandler.Inst.friends.ContainsKey(peer.uid));
		BackHome();
	}

	[Fact]
	public void FriendListSortsFriendsByLastLogin()
	{
		Peer[] peers = { NewFriend(), NewFriend() };
		Rejoin();

		FriendListLogic list = OpenFriendList(0);
		User.Press(list, "TouchFilterButton", list.filterButton);
		// The sorter button is found by its marker, the PopupSorter value.
		User.Press(list.filterAndSorterPopup, "TouchSorterButton", User.Button((int)PopupSorter.FRIEND_LASTLOGIN));
		User.Press(list.filterAndSorterPopup, "TouchConfirmButton", list.filterAndSorterPopup.confirmButton);

		Assert.Equal((int)PopupSorter.FRIEND_LASTLOGIN, LSUIHandler.Inst.sceneSortData.friendList);
		// After choosing last login, the stored sort state is descending.
		Assert.Equal(FilterRightCheckButton.CheckBoxState.Des, LSUIHandler.Inst.sceneSortData.friendListState);
		List<long> logins = User.Field<List<LSHandler.Friend>>(list, "_friendList").Select(f => f.iLastLogin).ToList();
		Assert.Equal(logins.OrderByDescending(t => t), logins);
		// The second peer was made later, and the test expects it listed before the first.
		Assert.True(logins.IndexOf(LSHandler.Inst.friends[peers[1].uid].iLastLogin) < logins.IndexOf(LSHandler.Inst.friends[peers[0].uid].iLastLogin));
		foreach (Peer peer in peers) Unfriend(peer);
		BackHome();
	}

	[Fact]
	public void FriendListRefusesToAcceptBeyondTheFriendLimit()
	{
		var peers = new List<Peer>();
		// Adds friends from the current count up to FriendMaxCount, e.g. 3 of 20 gives 17 new
		// friends; at the limit already, none are added.
		for (int i = LSHandler.Inst.CountOfFriend(); i < LSHandler.Inst.user.FriendMaxCount; i++) peers.Add(NewFriend());
		var asking = new Peer();
		Assert.Null(asking.Send("friendRequest", TesterUid));
		// The asking peer joins the list so cleanup also ends its request.
		peers.Add(asking);
		Rejoin();

		FriendListLogic list = OpenFriendList(1);
		SelectFriend(list, asking.uid);
		PressProfileButton(User.Field<UserInformation>(list, "userInformation"), UserInformation.ButtonType.FriendAccept);
		// The accept is refused with the friend-limit alert; the request then stays at iTrust 0.
		Answer(Alert(UIText.FRIEND_MAX_ACCEPT_FRIEND_MESSAGE));

		Assert.Equal(0, LSHandler.Inst.friends[asking.uid].iTrust);
		foreach (Peer peer in peers) Unfriend(peer);
		BackHome();
	}

	// FriendSearch: the user types a UID on the number pad's input view and searches.
	static FriendSearchLogic Search(long clientUid)
	{
		FriendMainLogic main = Open<FriendMainLogic>(FriendMenu, "FriendMain");
		User.Press(main, "TouchFriendButton", User.Button(2));
		GameFixture.WaitFor("FriendSearch");
		FriendSearchLogic search = GameFixture.Screen<FriendSearchLogic>();
		// The number typed is the peer's clientUid, the form a player sees; the unknown-uid test
		// converts a server uid to that form with ConvertUIDUser.
		GameFixture.Type(search, "TouchTextInputButton", clientUid.ToString());
		User.Press(search, "TouchInputViewButton", User.Button(0));
		User.Press(search, "TouchSearchButton", (UIButton)null);
		return search;
	}

	[Fact]
	public void FriendSearchFindsAPlayerByUidAndSendsARequest()
	{
		var peer = new Peer();
		FriendSearchLogic search = Search(peer.clientUid);
		// The search list is null until the server's answer arrives.
		GameFixture.Until(() => User.Field<List<LSHandler.Friend>>(search, "_friendList") != null);
		LSHandler.Friend found = Assert.Single(User.Field<List<LSHandler.Friend>>(search, "_friendList"));
		Assert.Equal(peer.name, found.sName);

		// Row 0 is the single result found above.
		User.Press(search, "SelectCell", (UITableView)null, 0, (UITableViewCell)null);
		UserInformation info = User.Field<UserInformation>(search, "userInformation");
		PressProfileButton(info, UserInformation.ButtonType.FriendRequest);
		// The profile closes once the request has been sent.
		GameFixture.Until(() => !info.gameObject.activeSelf);

		// The request has reached the peer: it can accept it.
		Assert.Null(peer.Send("friendAccept", TesterUid));
		// Dismissing the new friendship keeps Tester's friend list as it was before the test.
		Assert.Null(peer.Send("friendDismiss", TesterUid));
		BackHome();
	}

	[Fact]
	public void FriendSearchTellsOfAnUnknownUid()
	{
		var peer = new Peer();
		// peer.uid + 1000000 is a uid far past the newest peer, converted to the player form, so
		// the search is expected to find nobody.
		FriendSearchLogic search = Search(LSHandler.ConvertUIDUser(peer.uid + 1000000));
		Answer(Alert(UIText.FRIEND_SEARCH_NOT_FOUND));
		// A failed search leaves friendInfos empty.
		Assert.Empty(LSHandler.Inst.friendInfos);
		BackHome();
	}

	static MessageSceneLogic OpenMessages()
	{
		FriendMainLogic main = Open<FriendMainLogic>(FriendMenu, "FriendMain");
		// Marker 3 on FriendMain opens the Message screen.
		User.Press(main, "TouchFriendButton", User.Button(3));
		GameFixture.WaitFor("Message");
		return GameFixture.Screen<MessageSceneLogic>();
	}

	// The cell that shows the message from that peer, once the list shows it.
	static MessageTableViewCell MessageCell(MessageSceneLogic screen, Peer peer, out int index)
	{
		int i = -1;
		// Waits for the screen's list to hold the peer's message and keeps its index; the list
		// fills after the screen opens.
		GameFixture.Until(() => (i = User.Field<List<LSHandler.Message>>(screen, "_messageList").FindIndex(m => m.uidSender == peer.uid)) >= 0);
		UITableView table = User.Field<UITableView>(screen, "messageTableView");
		UITableView.CellInformation cell = null;
		// showCells holds only rows currently on screen, so this waits until the row at that index
		// has a cell object.
		GameFixture.Until(() => (cell = table.showCells.FirstOrDefault(c => c.index == i)) != null);
		index = i;
		return cell.cellObject.GetComponent<MessageTableViewCell>();
	}

	static ShowMessagePopUpView ReadMessage(MessageSceneLogic screen, Peer peer)
	{
		int index;
		MessageTableViewCell cell = MessageCell(screen, peer, out index);
		// The select handler is given the table, the row index and the cell found above.
		User.Press(screen, "SelectOfCell", User.Field<UITableView>(screen, "messageTableView"), index, (UITableViewCell)cell);
		return User.Field<ShowMessagePopUpView>(screen, "showMessagePopupView");
	}

	// Types the reply in the send popup the reply button opens, and presses send.
	static void Reply(ShowMessagePopUpView shown, string text)
	{
		UIButton reply = User.Field<UIButton>(shown, "replyButton");
		// The reply button must be enabled here; the tests that reply use a friend as sender.
		Assert.False(reply.isDisabled);
		User.Press(shown, "TouchReplyButton", reply);
		SendMessagePopUpView send = User.Field<SendMessagePopUpView>(shown, "sendMessagePopupView");
		GameFixture.Type(User.Field<ScrollableLabelView>(send, "messageLabelView"), "TapInputLabel", text);
		// The send button stays disabled until the typed text has reached the popup, so the press
		// waits for it.
		GameFixture.Until(() => !User.Field<UIButton>(send, "sendingButton").isDisabled);
		User.Press(send, "TouchSendButton", User.Field<UIButton>(send, "sendingButton"));
	}

	[Fact]
	public void MessageIsReadAndAnsweredByAReply()
	{
		Peer peer = NewFriend();
		Assert.Null(peer.Send("sendMsg", TesterUid, "how are you"));
		Rejoin();

		MessageSceneLogic screen = OpenMessages();
		ShowMessagePopUpView shown = ReadMessage(screen, peer);
		LSHandler.Message message = LSHandler.Inst.messages.Values.Single(m => m.uidSender == peer.uid);
		Assert.Equal("how are you", User.Field<ScrollableLabelView>(shown, "messageLabelView").text);
		// Opening a message adds its id to the client's list of read messages.
		Assert.Contains(message.uidMsg, LSHandler.Inst.clientData.readMessageList);

		Reply(shown, "fine, thanks");
		Answer(Alert(UIText.USER_INFO_MESSAGE_SUCCESS));
		// Sending a message sets the user's iMsgDate.
		Assert.NotEqual(0, LSHandler.Inst.user.iMsgDate);
		// Peer.Join returns the peer's pending events; evtMsgs is an object of messages, each with
		// sMsg and uidSender, so this proves the server delivered the reply to the peer.
		Assert.Contains(peer.Join()["evtMsgs"].EnumerateObject(), m => m.Value.GetProperty("sMsg").GetString() == "fine, thanks" && m.Value.GetProperty("uidSender").GetInt64() == TesterUid);

		BackHome();
		Unfriend(peer);
		DeleteMessages(peer);
	}

	[Fact]
	public void TheNewestOfThreeMessagesIsOpened()
	{
		Peer[] peers = { NewFriend(), NewFriend(), NewFriend() };
		for (int i = 0; i < peers.Length; i++)
			Assert.Null(peers[i].Send("sendMsg", TesterUid, "message " + i));
		Rejoin();

		// The third peer sent last; its cell must open its own text, "message 2".
		ShowMessagePopUpView shown = ReadMessage(OpenMessages(), peers[2]);
		Assert.Equal("message 2", User.Field<ScrollableLabelView>(shown, "messageLabelView").text);
		BackHome();
		foreach (Peer peer in peers)
		{
			Unfriend(peer);
			DeleteMessages(peer);
		}
	}

	[Fact]
	public void MessageIsDeleted()
	{
		var peer = new Peer();
		Assert.Null(peer.Send("sendMsg", TesterUid, "to be deleted"));
		Rejoin();

		MessageSceneLogic screen = OpenMessages();
		ShowMessagePopUpView shown = ReadMessage(screen, peer);
		// Deleting asks first; confirm goes ahead.
		User.Press(shown, "TouchDeleteButton", (UIButton)null);
		Answer(Alert(UIText.USER_INFO_MESSAGE_DELETE_CONFIRM));

		GameFixture.Until(() => !User.Field<List<LSHandler.Message>>(screen, "_messageList").Any(m => m.uidSender == peer.uid));
		Assert.DoesNotContain(LSHandler.Inst.messages.Values, m => m.uidSender == peer.uid);
		BackHome();
	}

	[Fact]
	public void MessageShowsTheSendersProfile()
	{
		var peer = new Peer();
		Assert.Null(peer.Send("sendMsg", TesterUid, "hello"));
		Rejoin();

		MessageSceneLogic screen = OpenMessages();
		int index;
		// Tapping the sender's thumbnail asks the server for the sender's profile, which lands in
		// friendInfos.
		User.Press(MessageCell(screen, peer, out index), "TapServantThumbnail", (UITapGestureRecognizer)null);
		UserInformation info = User.Field<UserInformation>(screen, "userInformation");
		GameFixture.Until(() => LSHandler.Inst.friendInfos.ContainsKey(peer.uid));
		Assert.Equal(peer.name, LSHandler.Inst.friendInfos[peer.uid].sName);
		// The sender is not Tester's friend, so the profile offers a friend request.
		GameFixture.Until(() => User.Field<List<UIButton>>(info, "menuButtons").Any(b => b.gameObject.activeSelf && b.marker == (int)UserInformation.ButtonType.FriendRequest));

		BackHome();
		DeleteMessages(peer);
	}

	[Fact]
	public void MessageReloadsWhenANewMessageArrives()
	{
		var peer = new Peer();
		// The screen opens before the message exists; the reload button should appear only once
		// the rejoin brings a new one.
		MessageSceneLogic screen = OpenMessages();
		UIButton reload = User.Field<UIButton>(screen, "reloadButton");
		Assert.Null(peer.Send("sendMsg", TesterUid, "just now"));
		Rejoin();

		GameFixture.Until(() => reload.gameObject.activeSelf);
		// The screen's list does not change by itself; the new message shows only after reload is
		// pressed.
		Assert.DoesNotContain(User.Field<List<LSHandler.Message>>(screen, "_messageList"), m => m.uidSender == peer.uid);
		User.Press(screen, "TouchReloadButton", reload);
		Assert.Contains(User.Field<List<LSHandler.Message>>(screen, "_messageList"), m => m.uidSender == peer.uid);

		BackHome();
		DeleteMessages(peer);
	}

	[Fact]
	public void MessageRefusesABlankReply()
	{
		Peer peer = NewFriend();
		Assert.Null(peer.Send("sendMsg", TesterUid, "say something"));
		Rejoin();

		MessageSceneLogic screen = OpenMessages();
		// Blanks alone pass the send button's wait, and the popup then refuses them with the
		// empty-input alert.
		Reply(ReadMessage(screen, peer), "   ");
		Answer(Alert(UIText.USER_INFO_MESSAGE_NULL_INPUT));
		// The peer has no message events, so nothing was sent to the server.
		Assert.False(peer.Join()["evtMsgs"].EnumerateObject().Any());

		BackHome();
		Unfriend(peer);
		DeleteMessages(peer);
	}

	// Sends one of the client's own requests and waits for its answer.
	static void Request(Action<Action<object>> send)
	{
		// A string no callback is expected to return marks "not answered yet"; the wait ends on
		// any other value, null included.
		object result = "no reply";
		send((r) => { result = r; });
		GameFixture.Until(() => result as string != "no reply");
		// A null answer means the request succeeded; anything else fails the test and shows that
		// answer.
		Assert.Null(result);
	}

	// Crystals on Tester's account, as a purchase would leave them (the billing stand-in answers
	// unpaid): set on the server stand-in, and the client joins again to hold them.
	static void SetCrystals(int crystals)
	{
		// The server field is set directly, and the rejoin is what makes the client's iCrystal
		// match it, as the assertion checks.
		_server.SetUserField(TesterUid, "iCrystal_google", (long)crystals);
		Rejoin();
		Assert.Equal(crystals, LSHandler.Inst.user.iCrystal);
	}

	static LSHandler.MateServant LiveMate()
	{
		// Mates whose iExpire is not past the server time are skipped; null when no mate is live.
		return LSHandler.Inst.mateServants.Values.FirstOrDefault(m => m.iExpire > LSHandler.Inst.serverTime);
	}

	// A mate for Tester, by the requests the application popup sends (the free contract item, then
	// the contract), when it has none.
	static LSHandler.MateServant EnsureMate()
	{
		if (LiveMate() == null)
		{
			// The free contract item is bought first, then the contract request is sent.
			Request((cb) => LSHandler.Inst.doShopItem(MateSetting.Inst.FreeMateItemShopId, cb));
			Request((cb) => LSHandler.Inst.doMateServantContract(1, 1, cb));
		}
		return LiveMate();
	}

	/// <summary>
	/// Quest type 11, the key used both in mateQuests and as a quest's iType.
	/// </summary>
	const int HelloQuest = 11;

	// The mate's quest to say hello on the board (created by the request a mate's reaction sends).
	static void EnsureQuest()
	{
		LSHandler.MateServant mate = EnsureMate();
		// Creates the quest only when the key is absent, so calling it twice leaves one quest.
		if (!LSHandler.Inst.mateQuests.ContainsKey(HelloQuest))
			Request((cb) => LSHandler.Inst.doMateQuestCreate(HelloQuest, mate.idMate, 0, 0, cb));
	}

	// The mate's line on screen, closed by a tap once it has shown.
	static void CloseMateLine()
	{
		MateDialogueManager line = User.Field<MateDialogueManager>(Mate.Inst, "mateDialogueManager");
		// The line is tapped only once shown and its progress animation has reached Idle; the enum
		// is compared by name.
		GameFixture.Until(() => line.gameObject.activeSelf && User.Field<object>(line, "_progressAnimateType").ToString() == "Idle");
		User.Press(line, "TouchCloseMate", (UIButton)null);
		GameFixture.Until(() => !line.gameObject.activeSelf);
	}

	static MateSettingSceneLogic OpenMate()
	{
		return Open<MateSettingSceneLogic>(MateMenu, "MateSetting");
	}

	// The cell of the quest on the mate's board.
	static UITableViewMateQuestCell QuestCell(MateSettingSceneLogic screen, int type)
	{
		UITableView table = User.Field<UITableView>(screen, "mateQuestTableView");
		UITableViewMateQuestCell cell = null;
		// Looks through the cells on screen for the one whose quest has that type, waiting until
		// it is shown.
		GameFixture.Until(() => (cell = table.showCells.Select(c => c.cellObject.GetComponent<UITableViewMateQuestCell>()).FirstOrDefault(q => q.GetQuest().iType == type)) != null);
		return cell;
	}

	[Fact]
	public void MateApplicationBrowsesAndAppliesForAMate()
	{
		// Ten crystals, which the button 2 contract below spends to 0.
		SetCrystals(10);
		MateSettingSceneLogic setting = OpenMate();
		User.Press(setting, "TouchGoMateApplication", (UIButton)null);
		GameFixture.WaitFor("MateApplication");
		MateApplicationSceneLogic application = GameFixture.Screen<MateApplicationSceneLogic>();
		UILabel name = User.Field<UILabel>(application, "mateNameLabel");
		List<_Datatable.Mate> mates = User.Field<List<_Datatable.Mate>>(application, "_mateList");
		// The screen opens on mates[2]; one move left shows mates[1], the mate applied for below.
		Assert.Equal(DatatableManager.GetServant(mates[2].ServantID).Name, name.text);

		User.Press(application, "TouchMoveLeftMateList");
		_Datatable.Mate shown = mates[1];
		Assert.Equal(DatatableManager.GetServant(shown.ServantID).Name, name.text);
		// The slide must end before the apply button is pressed.
		GameFixture.Until(() => !User.Field<bool>(application, "_isAnimation"));

		MateApplicationButton apply = User.Field<MateApplicationButton>(application, "mateApplicationButton");
		User.Press(apply, "TouchUpMateApplication", (UIButton)null);
		MateApplicationPopup popup = User.Field<MateApplicationPopup>(apply, "mateApplicationPopup");
		User.Press(popup, "TouchApplication", User.Button(2));
		CloseMateLine();

		// The new mate has type 2, the contract of button 2, and is live.
		Assert.Contains(LSHandler.Inst.mateServants.Values, m => m.idMate == shown.ID && m.iType == 2 && m.iExpire > LSHandler.Inst.serverTime);
		Assert.Equal(0, LSHandler.Inst.user.iCrystal);
		GameFixture.Until(() => !popup.gameObject.activeSelf);
		BackHome();
	}

	[Fact]
	public void MateApplicationRefusesALongContractWithoutCrystals()
	{
		SetCrystals(0);
		MateSettingSceneLogic setting = OpenMate();
		User.Press(setting, "TouchGoMateApplication", (UIButton)null);
		GameFixture.WaitFor("MateApplication");
		MateApplicationButton apply = User.Field<MateApplicationButton>(GameFixture.Screen<MateApplicationSceneLogic>(), "mateApplicationButton");
		User.Press(apply, "TouchUpMateApplication", (UIButton)null);
		User.Press(User.Field<MateApplicationPopup>(apply, "mateApplicationPopup"), "TouchApplication", User.Button(2));
		// With no crystals the button 2 contract is refused with the not-enough alert.
		Answer(Alert(UIText.CRYSTAL_NOT_ENOUGH_ONLY));

		Assert.Equal(0, LSHandler.Inst.user.iCrystal);
		BackHome();
	}

	[Fact]
	public void MateSettingShowsTheMateWhoseReactionToACallIsAQuest()
	{
		LSHandler.MateServant mate = EnsureMate();
		if (LSHandler.Inst.mateQuests.ContainsKey(HelloQuest))
			Request((cb) => LSHandler.Inst.doMateQuestClear(HelloQuest, cb));
		// An hour on: the call's cool time, kept in the client's data, has run out.
		LSHandler.Inst.clientData.mateUserActionIdTimeDic.Remove(1);

		MateSettingSceneLogic screen = OpenMate();
		// The main view names the first mate of the screen's list, found through dtMate's
		// ServantID.
		Assert.Equal(DatatableManager.GetServant(Datatable.Inst.dtMate[User.Field<List<LSHandler.MateServant>>(screen, "_mateList")[0].idMate].ServantID).Name, User.Field<UILabel>(screen, "mainViewNameLabel").text);
		User.Press(screen, "TouchMateCall", (UIButton)null);
		CloseMateLine();

		Assert.True(LSHandler.Inst.mateQuests.ContainsKey(HelloQuest));
		MateQuestGenPopup told = User.Field<MateQuestGenPopup>(Mate.Inst, "mateQuestGenPopup");
		// The quest popup's description starts with the quest's MissionTitle formatted with 0 and
		// an empty string.
		GameFixture.Until(() => User.Field<UILabel>(told, "questDescLabel").text.StartsWith(string.Format(Datatable.Inst.dtMateQuest[HelloQuest].MissionTitle, 0, "")));
		Assert.Equal(HelloQuest, QuestCell(screen, HelloQuest).GetQuest().iType);
		// After the call its cool time for action 1 lies ahead of the server time again.
		Assert.True(LSHandler.Inst.clientData.mateUserActionIdTimeDic[1] > LSHandler.Inst.serverTime);
		Back();
	}

	[Fact]
	public void MateSettingClearsADoneQuestForCookies()
	{
		EnsureQuest();
		// Cookie count before the reward, for the difference checked below.
		int cookies = LSHandler.Inst.GetItemCount(MateSetting.Inst.MateRewardItemId);
		MateSettingSceneLogic screen = OpenMate();
		UITableViewMateQuestCell cell = QuestCell(screen, HelloQuest);
		UIButton reward = User.Field<UIButton>(cell, "questGetRewardButton");
		// A visible reward button marks the hello quest as done and ready to clear.
		Assert.True(reward.gameObject.activeSelf);
		User.Press(cell, "TouchGetQuestReward", reward);
		CloseMateLine();

		Assert.False(LSHandler.Inst.mateQuests.ContainsKey(HelloQuest));
		// Clearing adds exactly QuestRewardCount cookies.
		Assert.Equal(cookies + MateSetting.Inst.QuestRewardCount, LSHandler.Inst.GetItemCount(MateSetting.Inst.MateRewardItemId));
		Assert.DoesNotContain(User.Field<List<LSHandler.MateQuest>>(screen, "_questList"), q => q.iType == HelloQuest);
		Back();
	}

	[Fact]
	public void MateSettingRemovesAQuestForACrystal()
	{
		EnsureQuest();
		// Exactly the delete price, so a successful delete leaves 0.
		SetCrystals(MateSetting.Inst.QuestDeletePrice);
		MateSettingSceneLogic screen = OpenMate();
		UITableViewMateQuestCell cell = QuestCell(screen, HelloQuest);
		User.Press(cell, "TouchDeleteQuest", User.Field<UIButton>(cell, "questDeleteButton"));
		// The confirm alert's text carries the price.
		Answer(Alert(string.Format(DatatableManager.GetUIText(UIText.MATE_REMOVE_QUEST_NEED_GOLD), MateSetting.Inst.QuestDeletePrice)));

		GameFixture.Until(() => !LSHandler.Inst.mateQuests.ContainsKey(HelloQuest));
		Assert.Equal(0, LSHandler.Inst.user.iCrystal);
		Assert.DoesNotContain(User.Field<List<LSHandler.MateQuest>>(screen, "_questList"), q => q.iType == HelloQuest);
		Back();
	}

	[Fact]
	public void MateSettingRefusesToRemoveAQuestWithoutCrystals()
	{
		EnsureQuest();
		SetCrystals(0);
		MateSettingSceneLogic screen = OpenMate();
		UITableViewMateQuestCell cell = QuestCell(screen, HelloQuest);
		User.Press(cell, "TouchDeleteQuest", User.Field<UIButton>(cell, "questDeleteButton"));
		Answer(Alert(string.Format(DatatableManager.GetUIText(UIText.MATE_REMOVE_QUEST_NEED_GOLD), MateSetting.Inst.QuestDeletePrice)));
		// With 0 crystals the confirm is followed by the not-enough alert and the quest stays.
		Answer(Alert(UIText.FOND_FOREST_NOT_ENOUGH_GOLD));

		Assert.True(LSHandler.Inst.mateQuests.ContainsKey(HelloQuest));
		Back();
	}

	[Fact]
	public void MateSettingBuysABuffWithCookies()
	{
		// Reward 61 is both the dtMateReward key and the marker of its slot thumbnail.
		const int boost = 61;
		EnsureQuest();
		// Clearing the quest first gives Tester cookies to buy with.
		Request((cb) => LSHandler.Inst.doMateQuestClear(HelloQuest, cb));
		int cookies = LSHandler.Inst.GetItemCount(MateSetting.Inst.MateRewardItemId);
		MateSettingSceneLogic screen = OpenMate();
		BuffBoxManager buffs = User.Field<BuffBoxManager>(screen, "buffboxManager");
		// The buff's slot in the box, tapped, opens its detail.
		UIImageView thumbnail = User.Field<List<UIView>>(buffs, "_periodIteSlot").Select(s => User.Field<UIImageView>(s.GetComponent<MatePeriodItemSlot>(), "buffThumbnail")).Single(t => t.marker == boost);
		// The press hands over the thumbnail's own tap recognizer.
		User.Press(thumbnail.GetComponentInParent<MatePeriodItemSlot>(), "TouchBuffThumbnailButton", thumbnail.GetComponent<UITapGestureRecognizer>());
		MateBuffDetailpopup detail = User.Field<MateBuffDetailpopup>(buffs, "mateBuffDetailPopup");
		Assert.Equal(Datatable.Inst.dtMateReward[boost].Name, User.Field<UILabel>(detail, "buffNameLabel").text);
		User.Press(detail, "TouchBuyCookieButton", User.Field<UIButton>(detail, "buyCookieButton"));
		CloseMateLine();

		MateActionBuffPopup active = Mate.Inst.mateActionBuffPopup;
		GameFixture.Until(() => User.Field<UILabel>(active, "buffTitle").text == Datatable.Inst.dtMateReward[boost].Name);
		// The bought effect runs past the current server time.
		Assert.True(LSHandler.Inst.effects[Datatable.Inst.dtMateReward[boost].Effect_ID].iFinish > LSHandler.Inst.serverTime);
		// Cookies drop by the reward's Price_Certain.
		Assert.Equal(cookies - Datatable.Inst.dtMateReward[boost].Price_Certain, LSHandler.Inst.GetItemCount(MateSetting.Inst.MateRewardItemId));
		User.Press(active, "TouchCloseButton", (UIButton)null);
		GameFixture.Until(() => !active.gameObject.activeSelf);
		Back();
	}

	// ---- elections and the mileage event -----------------------------------------------------


	static void Deliver(string pushed) { GameFixture.Deliver(pushed); }

	/// <summary>
	/// One day in milliseconds: 24 · 3600 · 1000 = 86,400,000, the unit serverTime is offset by
	/// below.
	/// </summary>
	const long Day = 24L * 3600 * 1000;
	/// <summary>
	/// Item id of the vote ticket in the shop.
	/// </summary>
	const int VoteTicket = 96004;

	// The operators open an election (the Election sheet's first) a day either side of now.
	static void ElectionOn()
	{
		// Publishes only when no election is current, and hands the pushed data to the client;
		// either way one election must then run, as the assertion checks.
		if (LSHandler.Inst.GetCurrentElectionSchedule() == null)
			Deliver(_server.PublishSchedule("Election", new Dictionary<string, object>
			{
				{ "uidElectionSchedule", 1 }, { "idElection", 1 }, { "start", LSHandler.Inst.serverTime - Day }, { "finish", LSHandler.Inst.serverTime + Day },
			}));
		Assert.NotNull(LSHandler.Inst.GetCurrentElectionSchedule());
	}

	// Vote tickets bought at the item shop (with crystals a purchase left).
	static void BuyTickets(int count)
	{
		// One crystal per ticket: count 2 sets 2 crystals and makes two purchases.
		SetCrystals(count);
		for (int i = 0; i < count; i++)
			Request((cb) => LSHandler.Inst.doShopItem(VoteTicket, cb));
	}

	// A peer buys tickets at the item shop and votes them for the servant.
	static void PeerVotes(Peer peer, int idServant, int tickets)
	{
		// Each peer gets crystals for its tickets on the server, buys them, then votes with a
		// single command.
		_server.SetUserField(peer.uid, "iCrystal_google", (long)tickets);
		for (int i = 0; i < tickets; i++)
			Assert.Null(peer.Send("shopItem", VoteTicket));
		Assert.Null(peer.Send("electionVote", idServant));
	}

	const int LibraryMenu = 6;

	static LibraryLogic OpenLibrary()
	{
		// Marker 6 on Home opens the Library; its buttons 4 and 5 open Election and MileageReward.
		User.Press(GameFixture.Screen<HomeSceneLogic>(), "TouchHomeMenuButton", User.Button(LibraryMenu));
		GameFixture.WaitFor("Library");
		return GameFixture.Screen<LibraryLogic>();
	}

	static ElectionLogic OpenElection()
	{
		User.Press(OpenLibrary(), "TouchLibraryButton", User.Button(4));
		GameFixture.WaitFor("Election");
		return GameFixture.Screen<ElectionLogic>();
	}

	// The candidate's slot on the election screen, once the candidates show.
	static CandidateSlot Candidate(ElectionLogic election, int idServant)
	{
		CandidateSlot slot = null;
		// A slot's _data is null until the candidates arrive, so both the null check and the
		// servant id are needed.
		GameFixture.Until(() => (slot = User.Field<List<CandidateSlot>>(election, "candidateSlotList").FirstOrDefault(s => User.Field<CandidateData>(s, "_data") != null && User.Field<CandidateData>(s, "_data").idServant == idServant)) != null);
		return slot;
	}

	[Fact]
	public void ElectionVotesWithTheTickets()
	{
		const int candidate = 10002000;
		ElectionOn();
		BuyTickets(2);
		ElectionLogic election = OpenElection();
		CandidateSlot slot = Candidate(election, candidate);
		User.Press(slot, "TouchVoteButton", User.Field<UIButton>(slot, "VoteButton"));
		string name = Datatable.Inst.dtServant[candidate].Name;
		// The first alert asks to vote 2 tickets for that servant; the second reports the vote.
		Answer(Alert(string.Format(DatatableManager.GetUIText(UIText.ELECTION_VOTE_READY_MESSAGE), name, 2)));
		Answer(Alert(LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.ELECTION_VOTE_RESULT_MESSAGE), name, 2)));

		Assert.Equal(0, LSHandler.Inst.GetItemCount(VoteTicket));
		// At least 2, as votes left by other runs can add to it.
		Assert.Contains(LSHandler.Inst.elections.Values, e => e.idElection == 1 && e.idServant == candidate && e.iVote >= 2);
		BackHome();
	}

	[Fact]
	public void ElectionRefusesAVoteWithoutTickets()
	{
		const int candidate = 10001000;
		ElectionOn();
		// Relies on no tickets left over; the voting test spends all it buys.
		Assert.Equal(0, LSHandler.Inst.GetItemCount(VoteTicket));
		ElectionLogic election = OpenElection();
		CandidateSlot slot = Candidate(election, candidate);
		User.Press(slot, "TouchVoteButton", User.Field<UIButton>(slot, "VoteButton"));
		Answer(Alert(LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.ELECTION_VOTE_NOT_ENOUGH_MESSAGE), DatatableManager.GetItemName(VoteTicket))));

		Assert.DoesNotContain(LSHandler.Inst.elections.Values, e => e.idServant == candidate);
		BackHome();
	}

	[Fact]
	public void ElectionRankingPagesTheVotersAndShowsMyRankAndAProfile()
	{
		const int candidate = 10003000;
		ElectionOn();
		var peers = new List<Peer>();
		// With cellCountPerPage 10, 11 peers vote 1 and Tester votes 2, making 12 voters with
		// Tester first.
		for (int i = 0; i < ElectionRankingLogic.cellCountPerPage + 1; i++)
		{
			peers.Add(new Peer());
			PeerVotes(peers[i], candidate, 1);
		}
		BuyTickets(2);
		Request((cb) => LSHandler.Inst.doElectionVote(candidate, cb));

		ElectionLogic election = OpenElection();
		CandidateSlot slot = Candidate(election, candidate);
		User.Press(slot, "TouchRankButton", User.Field<UIButton>(slot, "RankButton"));
		GameFixture.WaitFor("ElectionRanking");
		ElectionRankingLogic ranking = GameFixture.Screen<ElectionRankingLogic>();
		Assert.Equal("1", User.Field<UILabel>(ranking, "rankLabel").text);
		Assert.Equal("2", User.Field<UILabel>(ranking, "voteLabel").text);

		GameFixture.Until(() => User.Field<int>(ranking, "count") == ElectionRankingLogic.cellCountPerPage + 1);
		Assert.True(User.Field<bool>(ranking, "needNextRankingCell"));
		User.Press(ranking, "TouchNextRankingButton", (UIButton)null);
		GameFixture.Until(() => User.Field<bool>(ranking, "needPrevRankingCell"));
		// Traced with page size 10: page two starts at 10 and holds the last 2 of 12 voters.
		Assert.Equal(ElectionRankingLogic.cellCountPerPage, LSHandler.Inst.electionServantRank.first);
		Assert.Equal(2, LSHandler.Inst.electionServantRank.ranks.Count);

		// Row 1 of the page is expected to show ranks[0] of the loaded page, a peer.
		User.Press(ranking, "SelectCell", (UITableView)null, 1, (UITableViewCell)null);
		UserInformation info = User.Field<UserInformation>(ranking, "userInformation");
		LSHandler.Friend shown = User.Field<LSHandler.Friend>(info, "_friend");
		Assert.Equal(LSHandler.Inst.electionServantRank.ranks[0].user, shown.uidFriend);
		Assert.Contains(peers, p => p.uid == shown.uidFriend);
		// Three screens: Library, Election, ElectionRanking.
		BackHome(3);
	}

	const int Rally = 1;

	// The operators open a mileage event (the Mileage sheet's first) a day either side of now.
	static void MileageOn()
	{
		if (LSHandler.Inst.GetCurrentMileageSchedule() == null)
			Deliver(_server.PublishSchedule("Mileage", new Dictionary<string, object>
			{
				{ "uidMileageSchedule", 1 }, { "idMileage", Rally }, { "start", LSHandler.Inst.serverTime - Day }, { "finish", LSHandler.Inst.serverTime + Day },
			}));
		Assert.NotNull(LSHandler.Inst.GetCurrentMileageSchedule());
	}

	static MileageRewardLogic OpenMileage()
	{
		User.Press(OpenLibrary(), "TouchLibraryButton", User.Button(5));
		GameFixture.WaitFor("MileageReward");
		return GameFixture.Screen<MileageRewardLogic>();
	}

	[Fact]
	public void MileageRewardShowsMyPointsRankAndNextReward()
	{
		MileageOn();
		// SetMileage returns data to push; delivering it gives Tester 30 points.
		Deliver(_server.SetMileage(TesterUid, Rally, 30));
		MileageRewardLogic mileage = OpenMileage();
		MyMileageInformation mine = User.Field<MyMileageInformation>(mileage, "myMileageInformation");
		Assert.Equal("30", User.Field<UILabel>(mine, "pointLabel").text);
		UILabel rank = User.Field<UILabel>(mine, "rankLabel");
		GameFixture.Until(() => rank.text != string.Empty);
		Assert.Equal(LSHandler.Inst.mileageRank.ranks.Single(r => r.user == TesterUid).rank.ToString(), rank.text);
		// The next reward is the one with the smallest AccPoint above 30; with AccPoint 50 the
		// label would read 20.
		_Datatable.MileageRwd next = Datatable.Inst.dtMileageRwd.Values.Where(r => r.AccPoint > 30).OrderBy(r => r.AccPoint).First();
		Assert.Equal(next.RwdName, User.Field<UILabel>(mine, "nextRewardNameLabel").text);
		Assert.Equal((next.AccPoint - 30).ToString(), User.Field<UILabel>(mine, "remainPointLabel").text);

		User.Press(mileage, "TouchRankingButton", (UIButton)null);
		GameFixture.WaitFor("Ranking");
		BackHome(3);
	}

	[Fact]
	public void RankingPagesFromMyRankToTheHonorsAndShowsAProfile()
	{
		MileageOn();
		var peers = new List<Peer>();
		// Peers get 1000, 999, 998 and so on, all above Tester's 1, so Tester's page is not the
		// first and has a previous-page cell.
		for (int i = 0; i < RankingLogic.cellCountPerPage + 3; i++)
		{
			peers.Add(new Peer());
			// Only the server changes here; Tester's own delivery follows.
			_server.SetMileage(peers[i].uid, Rally, 1000 - i);
		}
		Deliver(_server.SetMileage(TesterUid, Rally, 1));
		User.Press(OpenMileage(), "TouchRankingButton", (UIButton)null);
		GameFixture.WaitFor("Ranking");
		RankingLogic ranking = GameFixture.Screen<RankingLogic>();

		// My rank: the page that holds me, after everyone with more points.
		LSHandler.MileageRank.Rank me = LSHandler.Inst.mileageRank.ranks.Single(r => r.user == TesterUid);
		Assert.True(me.rank > peers.Count);
		Assert.True(User.Field<bool>(ranking, "needPrevRankingCell"));

		User.Press(ranking, "TouchHonorRankingButton", (UIButton)null);
		// The honor button loads from the top: first 0, a full page, rank 1 first.
		GameFixture.Until(() => LSHandler.Inst.mileageRank.first == 0);
		Assert.Equal(RankingLogic.cellCountPerPage, LSHandler.Inst.mileageRank.ranks.Count);
		Assert.Equal(1, LSHandler.Inst.mileageRank.ranks[0].rank);
		Assert.True(User.Field<bool>(ranking, "needNextRankingCell"));

		User.Press(ranking, "TouchNextRankingButton", (UIButton)null);
		GameFixture.Until(() => LSHandler.Inst.mileageRank.first == RankingLogic.cellCountPerPage);

		// The my-rank button loads the page holding Tester again.
		User.Press(ranking, "TouchMyRankingButton", (UIButton)null);
		GameFixture.Until(() => LSHandler.Inst.mileageRank.ranks.Any(r => r.user == TesterUid));

		User.Press(ranking, "SelectCell", (UITableView)null, 1, (UITableViewCell)null);
		LSHandler.Friend shown = User.Field<LSHandler.Friend>(User.Field<UserInformation>(ranking, "userInformation"), "_friend");
		Assert.Equal(LSHandler.Inst.mileageRank.ranks[0].user, shown.uidFriend);
		BackHome(3);
	}

	[Fact]
	public void RankingTellsOfNoPointsOfMine()
	{
		MileageOn();
		var peer = new Peer();
		_server.SetMileage(peer.uid, Rally, 10);
		// With 0 points Tester has no rank; the ranking button shows the empty alert with Tester's
		// name and stays on MileageReward.
		Deliver(_server.SetMileage(TesterUid, Rally, 0));
		User.Press(OpenMileage(), "TouchRankingButton", (UIButton)null);
		Answer(Alert(string.Format(DatatableManager.GetUIText(UIText.RANKING_ALERT_EMPTY_MYRANK), LSHandler.Inst.user.sName)));
		Assert.Equal("MileageReward", Player.CurrentSceneName());
		BackHome();
	}
}
