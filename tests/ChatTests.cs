/*
 * Plays chat and multiplayer between Alice (id 7, the game under test) and a scripted Bob (id 8, a
 * second ChatClient inside Peer). Both reach a GameServer started on its own port for each test,
 * and GAME_SERVER points every client at it. Messages use the form id:OPERATION:sender id:sender
 * name, then an optional data part whose fields are separated by '|'. Begin resets the static
 * GameState left by earlier tests and starts the scene, Do runs a UI command and then lets game
 * time pass, and Shown reads whichever dialog or notification is visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.Chat;
using UnityEngine;
using Xunit;

public class ChatTests : IDisposable
{
	/// <summary>
	/// No server is started for this port, so network calls fail and only local behaviour is
	/// exercised.
	/// </summary>
	const int NoServer = 9;
	const string Request = "$50|Truck|Slicks|Pro|1/8|None|HEADS_UP";
	GameServer server;

	/// <summary>The other player, Bob (id 8), on his own chat client; he has added Alice.</summary>
	class Peer : IChatClientListener
	{
		public readonly ChatClient Client;
		readonly List<string> got = new List<string>();
		int status = -1, sent;

		public Peer()
		{
			Client = new ChatClient(this, ConnectionProtocol.Udp);
			Client.Connect("app", "1", new AuthenticationValues("8"));
			Client.SetOnlineStatus(ChatUserStatus.Online);
			// Adding Alice makes the server queue her current status for Bob at once, then again
			// on every change, and OnStatusUpdate records it.
			Client.AddFriends(new[] { "7" });
		}

		public void Say(string operation, string data = null)
		{
			// The running counter gives each message its own id. For example, the first
			// Say("PRIVATE_CHAT", "Hi") sends 8-m0:PRIVATE_CHAT:8:Bob:Hi.
			Client.SendPrivateMessage("7", "8-m" + sent++ + ":" + operation + ":8:Bob" + (data == null ? "" : ":" + data));
		}

		/// <summary>
		/// Reading this runs Service first, which delivers queued events; the value stays -1 until
		/// some status for Alice arrives.
		/// </summary>
		public int AliceStatus { get { Client.Service(); return status; } }
		public string LastOp() { Client.Service(); return got.Last().Split(':')[1]; }
		/// <summary>
		/// The last message with that operation is split into at most five parts on ':', so the
		/// data part keeps its own colons, and is then split on '|'.
		/// </summary>
		public string[] Data(string operation) { Client.Service(); return got.Last(m => m.Split(':')[1] == operation).Split(new[] { ':' }, 5)[4].Split('|'); }

		/// <summary>
		/// The server also copies Bob's own private messages back to him, so only messages sent by
		/// 7 are kept.
		/// </summary>
		public void OnPrivateMessage(string sender, object message, string channelName) { if (sender == "7") got.Add((string)message); }
		public void OnStatusUpdate(string user, int s, bool gotMessage, object message) { if (user == "7") status = s; }
		public void DebugReturn(DebugLevel level, string message) { }
		public void OnDisconnected() { }
		public void OnConnected() { }
		public void OnChatStateChange(ChatState state) { }
		public void OnGetMessages(string channelName, string[] senders, object[] messages) { }
		public void OnSubscribed(string[] channels, bool[] results) { }
		public void OnUnsubscribed(string[] channels) { }
	}

	/// <summary>Alice (id 7) signs in with the given friends; a server runs on the port unless it is NoServer.</summary>
	void Begin(int port, bool chat, params string[] friends)
	{
		string url = "http://127.0.0.1:" + port + "/";
		// The variable is set before the server and the scene start, so both the server and the
		// clients use this test's port.
		Environment.SetEnvironmentVariable("GAME_SERVER", url);
		if (port != NoServer) server = GameServer.Start(url);
		GameState.EnableChat = chat;
		GameState.EnableNotifications = true;
		GameState.NotBusy();
		// These collections are static and keep values from earlier tests, so friends, blocks, the
		// chat with Bob and the busy flag are cleared before the scene starts.
		GameState.FriendsOnline.Clear();
		GameState.BlockedUsers.Clear();
		GameState.GetChat("8").Clear();
		foreach (string id in GameState.FriendIds) GameState.RemoveFriend(id, false);
		Scenes.Start(7, "Alice");
		foreach (string id in friends) GameState.AddFriend(id, "Bob", true);
		Engine.Advance(0.1f);
	}

	/// <summary>
	/// xUnit makes a new instance for each test and disposes it afterwards, so each test's server
	/// closes its listener and its loop thread ends.
	/// </summary>
	public void Dispose()
	{
		if (server != null) server.Stop();
	}

	static void Do(string line, float seconds = 0.1f)
	{
		Program.Run(line, out _);
		Engine.Advance(seconds);
	}

	static UIController UI { get { return UIController.Instance; } }
	static FriendsListScreen Friends { get { return FriendsListScreen.Instance; } }
	static FriendLine Line() { return Friends.currentFriends[0].GetComponent<FriendLine>(); }

	static string Shown()
	{
		// The yes/no box wins over the message box, which wins over a notification; "" means
		// nothing is shown.
		if (UI.yesNoBox.activeSelf) return UI.yesNoLabel.text;
		if (UI.messageBox.activeSelf) return UI.messageLabel.text;
		return UI.notificationHeader.activeSelf ? UI.notificationLabel.text : "";
	}

	[Fact]
	public void PresenceFollowsFriendsAndCountIsNoticed()
	{
		Begin(5182, true, "8");
		Peer bob = new Peer();
		Engine.Advance(1f);
		Assert.Equal(ChatUserStatus.Online, bob.AliceStatus);
		Assert.Equal(new[] { "8" }, GameState.FriendsOnline);
		Assert.True(Line().raceButton.activeSelf);
		// A few seconds later a notification counts the friends online.
		Engine.Advance(4.5f);
		Assert.Equal("You have 1 friend online.", Shown());

		bob.Client.SetOnlineStatus(ChatUserStatus.Offline);
		Engine.Advance(1f);
		Assert.Empty(GameState.FriendsOnline);
		Assert.False(Line().raceButton.activeSelf);
		Engine.Advance(4f);
		Assert.Equal("No friends are online.", Shown());

		// Quitting sets Alice offline, and the server forwards that to Bob.
		Engine.Quit();
		Assert.Equal(ChatUserStatus.Offline, bob.AliceStatus);
	}

	[Theory]
	[InlineData(false, true, "You're not logged in!")]
	[InlineData(true, false, "You have chat disabled.")]
	[InlineData(true, true, "Loading...")]
	public void FriendsListTellsWhyItIsEmpty(bool loggedIn, bool chat, string message)
	{
		Begin(NoServer, chat);
		GameState.LoggedIn = loggedIn;
		Do("FriendsButton OnClick");
		Assert.StartsWith(message, Friends.loadingLabel.text);
		Assert.False(Friends.grid.gameObject.activeSelf);
	}

	[Fact]
	public void FriendsListShowsRemovesAndTogglesChat()
	{
		Begin(5183, true, "8");
		// The screen starts at closeX and slides in: after 0.1 s it is between the two positions,
		// and after another 0.5 s it is within 10 of openX.
		Assert.Equal(Friends.closeX, Friends.screen.localPosition.x);
		Do("FriendsButton OnClick");
		Assert.InRange(Friends.screen.localPosition.x, Friends.openX + 10f, Friends.closeX - 10f);
		Engine.Advance(0.5f);
		Assert.InRange(Friends.screen.localPosition.x, Friends.openX, Friends.openX + 10f);
		Assert.Equal("Bob", Line().nameLabel.text);
		// Bob has not connected yet, so his name is grey and has no chat button.
		Assert.Equal(new Color(0.3f, 0.3f, 0.3f), Line().nameLabel.color);
		Assert.False(Line().chatButton.activeSelf);

		Peer bob = new Peer();
		Engine.Advance(0.5f);
		Assert.True(Line().raceButton.activeSelf);
		// While Alice is busy, the race button gives way to the chat button.
		GameState.Busy();
		Engine.Advance(0.1f);
		Assert.False(Line().raceButton.activeSelf);
		Assert.True(Line().chatButton.activeSelf);
		GameState.NotBusy();

		Do("FriendsGrid/0/RemoveButton OnClick");
		Assert.False(GameState.HasFriend("8"));
		Assert.StartsWith("To add friends", Friends.loadingLabel.text);

		// The toggle disconnects chat, and Bob then sees Alice offline; a second press reconnects
		// her.
		Do("ChatOnOff OnClick", 0.5f);
		Assert.Equal("OFF", Friends.onOffLabel.text);
		Assert.Equal(Color.red, Friends.onOffBackground.defaultColor);
		Assert.False(CommunicationHandler.Instance.connected);
		Assert.Equal(ChatUserStatus.Offline, bob.AliceStatus);
		Do("ChatOnOff OnClick", 0.5f);
		Assert.Equal("ON", Friends.onOffLabel.text);
		Assert.Equal(Color.green, Friends.onOffBackground.defaultColor);
		Assert.Equal(ChatUserStatus.Online, bob.AliceStatus);
	}

	[Fact]
	public void ChatFromNonFriendThenBetweenFriends()
	{
		Begin(5184, true);
		Peer bob = new Peer();
		Engine.Advance(1f);
		GameState.Busy();
		// While busy, Alice answers even a non-friend's chat with BUSY.
		bob.Say("PRIVATE_CHAT", "Hi");
		Engine.Advance(2.5f);
		Assert.Equal("BUSY", bob.LastOp());
		GameState.NotBusy();
		bob.Say("PRIVATE_CHAT", "Hi");
		Engine.Advance(0.5f);
		// Declining a non-friend's chat answers NOT_A_FRIEND.
		Do("NoButton OnClick");
		Assert.Equal("NOT_A_FRIEND", bob.LastOp());

		bob.Say("PRIVATE_CHAT", "Hi Alice");
		Engine.Advance(0.5f);
		Assert.Equal("Add Them", UI.yesButton.GetComponentInChildren<UILabel>().text);
		Do("YesButton OnClick");
		Assert.True(GameState.HasFriend("8"));
		Assert.Equal("Bob", Friends.title.text);
		Do("ChatInput = Hello Bob");
		Do("SendButton OnClick", 0.5f);
		Assert.Equal("Hello Bob", bob.Data("PRIVATE_CHAT")[0]);
		ChatBubble[] bubbles = Friends.chatConversationPanel.GetComponentsInChildren<ChatBubble>();
		Assert.Equal(new[] { "Hi Alice", "Hello Bob" }, bubbles.Select(b => b.label.text));
		// Bob's bubble sits at x -250 and Alice's reply at x -150, one 60-unit row lower, with a
		// background that has less red.
		Assert.Equal(new Vector3(-250f, 0f, 0f), bubbles[0].transform.localPosition);
		Assert.Equal(new Vector3(-150f, -60f, 0f), bubbles[1].transform.localPosition);
		Assert.True(bubbles[1].background.color.r < bubbles[0].background.color.r);

		Do("BackToFriends OnClick");
		Do("CloseFriends OnClick");
		bob.Say("PRIVATE_CHAT", "Bye");
		Engine.Advance(3.5f);
		// The two Hi messages that were refused are not stored; the three kept are Hi Alice, Hello
		// Bob and Bye.
		Assert.Equal(3, GameState.GetChat("8").Count);
		Assert.Equal("Bob has sent you a message.", Shown());
	}

	[Theory]
	[InlineData("Type here...", "", 0)]
	[InlineData("you are crap", "Please do not use badwords in chat!", 0)]
	[InlineData("Hello there", "", 1)]
	public void ChatSendsOnlyCleanText(string text, string shown, int stored)
	{
		Begin(NoServer, false);
		Friends.ShowChat("8", "Bob");
		Do("ChatInput = " + text);
		Do("SendButton OnClick");
		// The placeholder text is not sent and a bad word brings a warning; only clean text is
		// stored, even with chat off.
		Assert.Equal(shown, Shown());
		Assert.Equal(stored, GameState.GetChat("8").Count);
	}

	static void RaceRuns(int lane)
	{
		Assert.Equal(lane, RaceTiming.Instance.playerLaneIndex);
		Assert.False(UI.waitBox.activeSelf);
		Assert.True(GameState.IsBusy());
		GameState.LastDataLog = null;
		while (GameState.LastDataLog == null && Time.time < 100f) Engine.Frame(0.02f);
		Assert.False(GameState.IsBusy());
	}

	[Fact]
	public void PrivateRaceRequestedHostedAndJoined()
	{
		Begin(5185, true, "8");
		Peer bob = new Peer();
		Engine.Advance(1f);
		Do("FriendsButton OnClick");
		Do("FriendsGrid/0/RaceButton OnClick");
		HostScreen host = UI.hostScreen;
		Assert.True(host.gameObject.activeSelf);
		Assert.Equal("8", host.recipientPlayerId);
		Do("HostButton OnClick");
		Assert.Equal("HEADS_UP", bob.Data("PRIVATE_RACE_REQUEST")[6]);
		Assert.True(UI.waitBox.activeSelf);
		bob.Say("PRIVATE_RACE_ACCEPTED");
		Engine.Advance(2.5f);
		// Alice hosts, so after Bob accepts she sends the room pin as data field 0; Bob finds the
		// room whose password property equals the pin and joins it, and Alice races in lane 0.
		string pin = bob.Data("PRIVATE_RACE_READY")[0];
		Assert.True(PhotonNetwork.JoinRoom(PhotonNetwork.GetRoomList().Single(r => r.customProperties["password"] == pin).name));
		Engine.Advance(1.1f);
		RaceRuns(0);

		// The first request gets BUSY from Bob, which closes the wait box; the second gets no
		// answer and the box stays open until WaitCancel sends PRIVATE_RACE_CANCELLED.
		foreach (string answer in new[] { "BUSY", null })
		{
			Do("FriendsButton OnClick");
			Do("FriendsGrid/0/RaceButton OnClick");
			Do("HostButton OnClick");
			if (answer != null) bob.Say(answer);
			Engine.Advance(2.5f);
			Assert.Equal(answer == null, UI.waitBox.activeSelf);
		}
		Do("WaitCancel OnClick");
		Assert.Equal("PRIVATE_RACE_CANCELLED", bob.LastOp());
		Assert.False(GameState.IsBusy());

		// Now Bob hosts: Alice accepts his request, joins his room by the pin 4321, making two
		// players, and races in lane 1.
		PhotonNetwork.CreateRoom("8-race", 2, new Dictionary<string, string> { { "type", "HEADS_UP" }, { "password", "4321" } });
		bob.Say("PRIVATE_RACE_REQUEST", Request);
		Engine.Advance(0.3f);
		Assert.StartsWith("Bob[FFFFFF] wants to race for $50!", Shown());
		Do("YesButton OnClick");
		Assert.Equal("PRIVATE_RACE_ACCEPTED", bob.LastOp());
		bob.Say("PRIVATE_RACE_READY", "4321");
		Engine.Advance(3.5f);
		Assert.Equal(2, PhotonNetwork.GetRoomList().Single(r => r.name == "8-race").playerCount);
		RaceRuns(1);
	}

	[Theory]
	[InlineData(5186, "NoButton", "PRIVATE_RACE_DENIED", "PRIVATE_RACE_DENIED")]
	[InlineData(5187, "BlockButton", "PRIVATE_RACE_DENIED", "BUSY")]
	[InlineData(5188, null, "BUSY", "BUSY")]
	public void ChallengeAnsweredDeniedBlockedOrBusy(int port, string button, string reply, string laterReply)
	{
		Begin(port, true, "8");
		Peer bob = new Peer();
		Engine.Advance(1f);
		if (button == null) GameState.Busy();
		bob.Say("PRIVATE_RACE_REQUEST", Request);
		Engine.Advance(2.5f);
		if (button != null) Do(button + " OnClick");
		// LastOp reads Alice's latest message, so laterReply equal to reply means Bob's later chat
		// got no answer. After a block, or while Alice is busy, the chat is answered with BUSY.
		Assert.Equal(reply, bob.LastOp());
		Assert.Equal(button == null, GameState.IsBusy());
		bob.Say("PRIVATE_CHAT", "Again?");
		Engine.Advance(2.5f);
		Assert.Equal(laterReply, bob.LastOp());
	}

	[Fact]
	public void LobbiesCountOpenRacesPerType()
	{
		Begin(5189, false);
		PhotonNetwork.CreateRoom("8-open", 2, new Dictionary<string, string> { { "type", "GRUDGE" }, { "password", "" } });
		PhotonNetwork.CreateRoom("8-pin", 2, new Dictionary<string, string> { { "type", "GRUDGE" }, { "password", "1234" } });
		MultiplayerScreen lobby = UI.screens.Single(s => s.name == "Multiplayer").GetComponent<MultiplayerScreen>();
		int loaded = 0;
		lobby.RacesLoaded += () => loaded++;
		Do("MultiplayerButton OnClick");
		// The lobby counts only the GRUDGE room without a password. A type with no rooms shows
		// "--".
		Assert.Equal(1, loaded);
		Assert.Equal("1 races", lobby.grudgeCount.text);
		Assert.Equal("-- races", lobby.bracketCount.text);
		Do("Multiplayer ShowGrudgeLobby");
		Assert.Equal(new[] { "GrudgeLobby" }, new[] { lobby.main, lobby.grudgeLobby, lobby.bracketLobby, lobby.headsupLobby, lobby.index1050Lobby, lobby.index890Lobby, lobby.index590Lobby }.Where(g => g.activeSelf).Select(g => g.name));
		Do("Multiplayer HostRace BRACKET");
		Assert.True(UI.hostScreen.gameObject.activeSelf);
		Assert.Equal(MultiplayerRaceType.BRACKET, UI.hostScreen.raceType);
		Do("HostButton OnClick");
		Do("RaceButton OnClick");
		Do("MultiplayerButton OnClick");
		// Returning to the lobby loads the races again and now counts the BRACKET race Alice
		// hosted.
		Assert.Equal(2, loaded);
		Assert.Equal("1 races", lobby.bracketCount.text);
	}

	[Theory]
	[InlineData("8-a:GOOD_RACE:8:Bob", "GOOD_RACE", "")]
	[InlineData("8-a:PRIVATE_CHAT:8:Bob:at 5:30|ok", "PRIVATE_CHAT", "at 5:30,ok")]
	[InlineData("8-a:GOOD_RACE:8", null, null)]
	public void MessageToPacketSplitsFields(string message, string operation, string data)
	{
		CommunicationPacket packet = new GameObject("Chat").AddComponent<CommunicationHandler>().MessageToPacket(message);
		Assert.Equal(operation, packet.Operation);
		Assert.Equal(data, packet.Data == null ? null : string.Join(",", packet.Data));
		// Fields after the fourth keep their colons and are split on '|'; a message with only
		// three fields gives no operation.
		if (operation != null) Assert.Equal("8-a 8 Bob", packet.MessageId + " " + packet.SourcePlayerId + " " + packet.SourcePlayerName);
	}

	[Theory]
	[InlineData("8", "PRIVATE_CHAT:8:Bob:hi", 0, "Bob[FFFFFF] wants to chat.")]
	[InlineData("7", "PRIVATE_CHAT:7:Alice:hi", 0, "")]
	[InlineData("8", "PRIVATE_CHAT:8:Bob:hi", 3, "")]
	[InlineData("8", "PRIVATE_RACE_REQUEST:8:Bob:" + Request, 0, "Bob[FFFFFF] wants to race for $50!")]
	[InlineData("8", "PRIVATE_RACE_REQUEST:8:Bob:" + Request, 1, "")]
	[InlineData("8", "PRIVATE_CHAT:8:Bob:hi", 2, "")]
	[InlineData("8", "NOT_A_FRIEND:8:Bob", 0, "Bob[FFFFFF] does not have you as a friend")]
	[InlineData("8", "BUSY:8:Bob", 0, "Bob[FFFFFF] is currently busy.")]
	[InlineData("8", "PRIVATE_RACE_DENIED:8:Bob", 0, "Bob[FFFFFF] doesn't want to race")]
	[InlineData("8", "PRIVATE_RACE_CANCELLED:8:Bob", 0, "Bob[FFFFFF] cancelled the request")]
	[InlineData("8", "REP_POINT_ADDED:8:Bob", 0, "Bob has given you 1 rep point!")]
	[InlineData("8", "REP_POINT_REMOVED:8:Bob", 0, "Bob has taken away 1 rep point!")]
	[InlineData("8", "GOOD_RACE:8:Bob", 0, "Bob says good race!")]
	public void ProcessMessageDropsOrRoutes(string sender, string message, int state, string shown)
	{
		Begin(NoServer, false);
		Engine.Advance(2f);
		if (state == 1) GameState.Busy();
		if (state == 2) GameState.BlockedUsers.Add("8");
		// State 3 processes the same message id twice, hiding the dialog before each pass, so the
		// nothing-shown case shows the repeat was dropped. Messages from Alice's own id are
		// dropped too, as are race requests while busy and chats from blocked users.
		for (int i = state == 3 ? 2 : 1; i > 0; i--)
		{
			UI.HideYesNoBox();
			CommunicationHandler.Instance.ProcessMessage(sender, "8-m:" + message, "", true);
		}
		Engine.Advance(0.1f);
		Assert.Equal(shown == "", Shown() == "");
		Assert.StartsWith(shown, Shown());
	}

	[Theory]
	[InlineData(false, true, "a b ")]
	[InlineData(true, true, "  ")]
	public void NotificationsQueueInOrderUnlessBusyOrOff(bool busy, bool enabled, string next)
	{
		Begin(NoServer, false);
		if (busy) GameState.Busy();
		GameState.EnableNotifications = enabled;
		CommunicationUIHandler ui = CommunicationUIHandler.Instance;
		ui.AddNotification("a");
		ui.AddNotification("b");
		// Notifications come out in the order added and then as ""; while busy, each call gives
		// "".
		Assert.Equal(next, ui.NextNotification() + " " + ui.NextNotification() + " " + ui.NextNotification());
	}

	[Fact]
	public void JoinPrivateGivesUpAfterFifteenTries()
	{
		Begin(NoServer, false);
		CommunicationHandler.Instance.ProcessMessage("8", "8-r:PRIVATE_RACE_READY:8:Bob:1234", "", true);
		Engine.Advance(14.5f);
		// With no server the join keeps retrying: 14 tries by 14.5 s, and the failure message
		// appears by 16 s.
		Assert.Equal(14, CommunicationUIHandler.Instance.tryCount);
		Assert.False(UI.messageBox.activeSelf);
		Engine.Advance(1.5f);
		Assert.Equal("Could not join race.", Shown());
	}
}
