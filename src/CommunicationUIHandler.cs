/*
 * Turns messaging events from CommunicationHandler into on-screen prompts, queued notifications
 * and a retried private-race join. Update subscribes to the handler's events once the handler
 * exists. On each frame it also shows at most one queued notification every two seconds and runs
 * the join-retry state machine. GameState.Busy is set when a race request is shown or sent, and
 * NotBusy clears it once that exchange ends. While busy, new notifications are dropped and chats
 * from non-friends get an automatic busy reply.
 */
using UnityEngine;
using System.Collections.Generic;

public class CommunicationUIHandler : MonoBehaviour
{
	/// <summary>
	/// Stays null until Update finds CommunicationHandler.Instance; once it is set, the event
	/// subscriptions are not repeated.
	/// </summary>
	private CommunicationHandler handler;
	/// <summary>
	/// First-in, first-out: AddNotification appends and NextNotification takes from index 0.
	/// </summary>
	private List<string> notificationQueue = new List<string>();
	/// <summary>
	/// Friend count last announced; starting at 0 means nothing is announced until someone comes
	/// online.
	/// </summary>
	private int previousFriendCount;
	public float notificationDelay = 3f;
	private float notificationShownTime;

	/// <summary>
	/// Latest incoming race request; PrivateRaceAccepted addresses its reply to this sender, not to
	/// the packet passed to it.
	/// </summary>
	private CommunicationPacket currentPacket;
	public static CommunicationUIHandler Instance;
	/// <summary>
	/// Join-retry state shared by Handler_PrivateRaceReady, JoinPrivate and Update.
	/// </summary>
	public bool joinSuccessful;
	public bool tryJoining;
	public int tryCount;

	void Start()
	{
		// The first instance to start stays the singleton; later ones leave it unchanged.
		if(Instance == null)
			Instance = this;
	}

	void Update()
	{
		if(handler == null && CommunicationHandler.Instance != null)
		{
			handler = CommunicationHandler.Instance;
			handler.PrivateRaceAccepted += Handler_PrivateRaceAccepted;
			handler.PrivateRaceCancelled += Handler_PrivateRaceCancelled;
			handler.PrivateRaceDenied += Handler_PrivateRaceDenied;
			handler.PrivateRaceReady += Handler_PrivateRaceReady;
			handler.PrivateRaceRequest += Handler_PrivateRaceRequest;
			handler.RepPointAdded += Handler_RepPointAdded;
			handler.GoodRace += Handler_GoodRace;
			handler.RepPointRemoved += Handler_RepPointRemoved;
			handler.FriendStatus += Handler_FriendStatus;
			handler.Busy += Handler_Busy;
			handler.IncorrectCombo += Handler_IncorrectCombo;
			handler.PrivateChatReceived += Handler_PrivateChatReceived;
			handler.NotAFriendReceived += Handler_NotAFriendReceived;
			// Starts the friend-count poll, which reschedules itself every 5 seconds from then on.
			Invoke("ShowFriendCount", 5);
		}
		// Notifications take priority
		if(Time.time - notificationShownTime > 2f)
		{
			if(notificationQueue.Count > 0)
			{
				if(!GameState.IsBusy() && GameState.EnableNotifications)
				{
					UIController.Instance.notificationHeader.SetActive(true);
					UIController.Instance.notificationLabel.text = NextNotification();
				}
				notificationShownTime = Time.time;
			}
			else
			{
				// Hides the header only after the last entry has had its 2 seconds.
				if(UIController.Instance.notificationHeader.activeInHierarchy)
					UIController.Instance.notificationHeader.SetActive(false);
			}
		}

		// Clearing tryJoining keeps only one JoinPrivate pending; JoinPrivate sets it again after
		// a failure. For example, if every attempt fails, attempts run about 1 second apart until
		// tryCount reaches 15, and then the failure message appears once and the counter resets.
		if(tryJoining && tryCount < 15 && !joinSuccessful)
		{
			Invoke("JoinPrivate", 1);
			tryJoining = false;
		}
		else if(!joinSuccessful && tryCount >= 15)
		{
			tryJoining = false;
			tryCount = 0;
			UIController.Instance.PopMessage("Could not join race.", true);
		}
		else if(joinSuccessful)
		{
			tryJoining = false;
			tryCount = 0;
			joinSuccessful = false;
		}
	}

	void Handler_NotAFriendReceived (CommunicationPacket packet)
	{
		UIController.Instance.PopMessage(packet.SourcePlayerName + "[FFFFFF] does not have you as a friend, so they can't receive a chat from you.", true);
	}

	void Handler_PrivateChatReceived (CommunicationPacket packet)
	{
		// Chats from non-friends never reach AddChat directly: while busy they are answered with a
		// busy packet, otherwise the player chooses.
		if(!GameState.HasFriend(packet.SourcePlayerId))
		{
			if(GameState.IsBusy())
			{
				CommunicationHandler.Instance.SendBusy(packet.SourcePlayerId);
			}
			else  // popup, can you add them to your friends list
			{
				string message = packet.SourcePlayerName + "[FFFFFF] wants to chat. Do you want to add them to your friends list so they can chat with you?";
				EventDelegate no = new EventDelegate();
				// The lambdas capture this packet, so each button acts on the sender of this chat.
				no.Set(GetComponent<CommunicationUIHandler>(), () => SendNotFriend(packet));
				EventDelegate yes = new EventDelegate();
				yes.Set(GetComponent<CommunicationUIHandler>(), () => AddFriendAndChat(packet));
				UIController.Instance.ShowYesNoBox("Add Them", "No Thanks", yes, no,  null, message);
			}
		}
		else
		{
			AddChat(packet);
		}
	}

	void AddFriendAndChat(CommunicationPacket packet)
	{
		UIController.Instance.yesNoBox.SetActive(false);
		// Records the sender as a friend in GameState, registers them with the client by string
		// id, then stores the message and opens the chat view on that sender.
		GameState.AddFriend(packet.SourcePlayerId, packet.SourcePlayerName, true);
		CommunicationHandler.Instance.communicationClient.AddFriends(new string[] {packet.SourcePlayerId.ToString()});
		AddChat(packet);
		FriendsListScreen.Instance.OpenScreen();
		FriendsListScreen.Instance.ShowChat(packet.SourcePlayerId, packet.SourcePlayerName);
	}

	void SendNotFriend(CommunicationPacket packet)
	{
		CommunicationHandler.Instance.SendNotAFriend(packet.SourcePlayerId);
		UIController.Instance.yesNoBox.SetActive(false);
	}

	void AddChat(CommunicationPacket packet)
	{
		// The message is always stored. The open chat is redrawn only if it shows this sender, and
		// a notification is queued only if the friends screen is closed and the game is not busy.
		GameState.AddChatMessage(packet.SourcePlayerId, packet);
		if(FriendsListScreen.Instance.currentChatPlayerId == packet.SourcePlayerId)
		{
			FriendsListScreen.Instance.RepopulateChat();
		}
		if(!FriendsListScreen.Instance.open && !GameState.IsBusy())
		{
			AddNotification(packet.SourcePlayerName + " has sent you a message.");
		}
	}

	void Handler_FriendStatus (string playerId, int status, bool isOnline)
	{
		// Keeps FriendsOnline free of duplicates; a status that matches the current state leaves
		// the set unchanged, but the list is reloaded either way.
		if(!GameState.FriendsOnline.Contains(playerId) && isOnline == true)
		{
			GameState.FriendsOnline.Add(playerId);
		}
		else if(GameState.FriendsOnline.Contains(playerId) && isOnline == false)
		{
			GameState.FriendsOnline.Remove(playerId);
		}
		FriendsListScreen.Instance.LoadFriends();
	}

	public void AddNotification(string notification)
	{
		if(GameState.EnableNotifications && !GameState.IsBusy())
			notificationQueue.Add(notification);
	}

	public string NextNotification()
	{
		// An empty queue gives an empty string rather than throwing.
		if(notificationQueue.Count == 0)
			return string.Empty;
		string result = notificationQueue[0];
		notificationQueue.Remove(result);
		return result;
	}

	void Handler_RepPointRemoved(CommunicationPacket packet)
	{
		GameState.RemoveRep();
		AddNotification(packet.SourcePlayerName + " has taken away 1 rep point!");
	}

	void Handler_GoodRace(CommunicationPacket info)
	{
		AddNotification(info.SourcePlayerName + " says good race!");
	}

	void Handler_RepPointAdded (CommunicationPacket packet)
	{
		GameState.AddRep();
		AddNotification(packet.SourcePlayerName + " has given you 1 rep point!");
	}

	void Handler_Busy (CommunicationPacket packet)
	{
		UIController.Instance.waitBox.SetActive(false);
		UIController.Instance.PopMessage(packet.SourcePlayerName + "[FFFFFF] is currently busy.", true);
		GameState.NotBusy();
	}

	void Handler_IncorrectCombo (CommunicationPacket packet)
	{
		UIController.Instance.PopMessage(packet.SourcePlayerName + "[FFFFFF] doesn't have the right combo for this race.", true);
	}

	void Handler_PrivateRaceRequest(CommunicationPacket packet)
	{
		// Marks the game busy so further race requests and non-friend chats are answered as busy
		// until a button clears it.
		GameState.Busy();
		currentPacket = packet;
		string message = string.Empty;
		Debug.Log(packet.Data.Length);
		// Reads Data[0] to Data[6], so a packet with fewer than 7 entries throws here before the
		// dialog is shown.
		message = packet.SourcePlayerName + "[FFFFFF] wants to race for " + packet.Data[0] + "!\n";
		message += "They are running " + packet.Data[1] + " on " + packet.Data[2] +".\n\n Race Details: ";
		// distance, trees, racetype, bonustype
		message += packet.Data[4] + " mile / " + packet.Data[3] + " tree / " + Utility.FriendlyRaceType(packet.Data[6]) + " race / " + packet.Data[5];
		Debug.Log(message);
		EventDelegate no = new EventDelegate();
		no.Set(GetComponent<CommunicationUIHandler>(), () => PrivateRaceDenied(packet));
		EventDelegate yes = new EventDelegate();
		yes.Set(GetComponent<CommunicationUIHandler>(), () => PrivateRaceAccepted(packet));
		EventDelegate block = new EventDelegate();
		block.Set(GetComponent<CommunicationUIHandler>(), () => BlockUser(packet));
		// The third delegate adds a block option beside accept and decline.
		UIController.Instance.ShowYesNoBox("Race!", "No Thanks", yes, no, block, message);
	}

	void Handler_PrivateRaceReady(CommunicationPacket packet, string pin)
	{
		Debug.Log("Private race is ready! Join with password: " + pin);

		// Stores the PIN for MultiplayerManager and arms the retry loop in Update, resetting any
		// earlier count.
		MultiplayerManager.Instance.raceToJoinPIN = pin;
		tryJoining = true;
		tryCount = 0;
		joinSuccessful = false; 
	}

	void JoinPrivate()
	{
		// A failed attempt re-arms tryJoining so Update schedules another; each call counts toward
		// the 15-attempt limit.
		joinSuccessful = MultiplayerManager.Instance.JoinRaceByPIN();
		tryJoining = !joinSuccessful;
		tryCount++;
	}

	void Handler_PrivateRaceDenied(CommunicationPacket packet)
	{
		if(CommunicationHandler.Instance.debug)
			Debug.Log("Private race request was denied.");
		// Closes the waiting box opened by WaitForPrivateRaceRequest and ends the busy state it
		// set.
		UIController.Instance.waitBox.SetActive(false);
		UIController.Instance.PopMessage(packet.SourcePlayerName + "[FFFFFF] doesn't want to race right now.", true);
		GameState.NotBusy();
	}

	void Handler_PrivateRaceCancelled(CommunicationPacket packet)
	{
		// The sender withdrew, so the pending accept or decline dialog is closed without replying.
		UIController.Instance.HideYesNoBox();
		if(GameState.EnableNotifications)
		{
			UIController.Instance.PopMessage(packet.SourcePlayerName + "[FFFFFF] cancelled the request", true);
		}
		GameState.NotBusy();
	}
	
	void Handler_PrivateRaceAccepted(CommunicationPacket packet)
	{
		// The recipient accepted our request, so this side hosts the race for them.
		UIController.Instance.hostScreen.HostNow(packet.SourcePlayerId);
	}

	public void WaitForPrivateRaceRequest(string recipientPlayerId)
	{
		EventDelegate cancelEvent = new EventDelegate();
		// Cancelling the wait tells the recipient and clears busy; a deny or busy reply closes the
		// box the same way.
		cancelEvent.Set(GetComponent<CommunicationUIHandler>(), () => CancelCurrentRaceRequest(recipientPlayerId));
		UIController.Instance.ShowWaitBox(cancelEvent);
		GameState.Busy();
	}

	public void CancelCurrentRaceRequest(string recipientPlayerId)
	{
		UIController.Instance.waitBox.SetActive(false);
		CommunicationHandler.Instance.SendPrivateRaceCancelled(recipientPlayerId);
		GameState.NotBusy();
	}

	void ShowFriendCount()
	{
		// Announces only changes. For example, going from 0 to 2 online queues "You have 2 friends
		// online." Going from 2 to 0 queues "No friends are online."
		if(GameState.FriendsOnline.Count != previousFriendCount)
		{
			if(GameState.FriendsOnline.Count == 1)
				AddNotification("You have " + GameState.FriendsOnline.Count.ToString() + " friend online.");
			else if(GameState.FriendsOnline.Count > 1)
				AddNotification("You have " + GameState.FriendsOnline.Count.ToString() + " friends online.");
			else // 0
				AddNotification("No friends are online.");
			previousFriendCount = GameState.FriendsOnline.Count;
		}
		Invoke("ShowFriendCount", 5);
	}

	void PrivateRaceAccepted(CommunicationPacket packet)
	{
		if(CommunicationHandler.Instance.debug)
			Debug.Log("I accepted the race.");
		CommunicationHandler.Instance.SendPrivateRaceAccepted(currentPacket.SourcePlayerId);
		UIController.Instance.yesNoBox.SetActive(false);
		UIController.Instance.PopInfo("Waiting for other racer...");
	}

	public void BlockUser(CommunicationPacket packet)
	{
		// Blocks the sender in GameState, replies with a denial and clears busy.
		GameState.BlockedUsers.Add(packet.SourcePlayerId);
		CommunicationHandler.Instance.SendPrivateRaceDenied(packet.SourcePlayerId);
		UIController.Instance.yesNoBox.SetActive(false);
		UIController.Instance.PopMessage("User blocked for this game session. They will receive a message that you are busy if they contact you again.", true);
		GameState.NotBusy();
	}

	public void PrivateRaceDenied(CommunicationPacket packet)
	{
		if(CommunicationHandler.Instance.debug)
		{
			Debug.Log("I denied the race.");
			Debug.Log("Player I denied: " + packet.SourcePlayerId);
		}
		// Replies with a denial, closes the dialog and clears the busy state set by the request.
		CommunicationHandler.Instance.SendPrivateRaceDenied(packet.SourcePlayerId);
		UIController.Instance.yesNoBox.SetActive(false);
		GameState.NotBusy();
	}
}
