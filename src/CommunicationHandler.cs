/*
 * Wraps a Photon Chat client that exchanges colon-delimited private messages between players.
 * Start stores the static Instance and connects when chat is enabled; on connect it subscribes to
 * the backend channel, goes online and registers friends so their status changes arrive. Update
 * calls Service at a throttled rate counted by FixedUpdate ticks. Incoming private messages become
 * CommunicationPackets, are deduplicated by message id, filtered for blocked senders and busy
 * state, and raised as the event matching their operation; the Send methods build the same format
 * through SendCommunication.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ExitGames.Client.Photon.Chat;
using ExitGames.Client.Photon;

/// <summary>
/// Each delegate types one event below; most pass the whole packet, the ready handler also gets the
/// pin from the first data field.
/// </summary>
public delegate void PrivateRaceRequestHandler(CommunicationPacket packet);
public delegate void PrivateRaceReadyHandler(CommunicationPacket packet, string pin);
public delegate void PrivateRaceDeniedHandler(CommunicationPacket packet);
public delegate void PrivateRaceAcceptedHandler(CommunicationPacket packet);
public delegate void PrivateRaceCancelledHandler(CommunicationPacket packet);
public delegate void FriendAddedHandler(CommunicationPacket packet);
public delegate void RepPointAddedHandler(CommunicationPacket packet);
public delegate void RepPointRemovedHandler(CommunicationPacket packet);
public delegate void GoodRaceHandler(CommunicationPacket packet);
public delegate void FriendStatusHandler(string playerId, int status, bool recvChat);
public delegate void BusyHandler(CommunicationPacket packet);
public delegate void IncorrectComboHandler(CommunicationPacket packet);
public delegate void PrivateChatReceivedHandler(CommunicationPacket packet);
public delegate void NotAFriendHandler(CommunicationPacket packet);
public delegate void ChatConnectedHandler();
public delegate void ChatDisconnectedHandler();


public class CommunicationHandler : MonoBehaviour, IChatClientListener
{
    public ChatClient communicationClient;
	public static CommunicationHandler Instance;

	public event PrivateRaceRequestHandler PrivateRaceRequest;
	public event PrivateRaceReadyHandler PrivateRaceReady;
	public event PrivateRaceDeniedHandler PrivateRaceDenied;
	public event PrivateRaceAcceptedHandler PrivateRaceAccepted;
	public event PrivateRaceCancelledHandler PrivateRaceCancelled;

	public event FriendAddedHandler FriendAdded;

	public event RepPointAddedHandler RepPointAdded;
	public event RepPointRemovedHandler RepPointRemoved;

	public event GoodRaceHandler GoodRace;

	public event FriendStatusHandler FriendStatus;

	public event BusyHandler Busy;

	public event IncorrectComboHandler IncorrectCombo;

	public event PrivateChatReceivedHandler PrivateChatReceived;
	public event NotAFriendHandler NotAFriendReceived;
	public event ChatConnectedHandler ChatConnected;
	public event ChatDisconnectedHandler ChatDisconnected;


	public void Start()
	{
		Instance = this;

        // The handler is its own listener, so the client's callbacks land in the On… methods of
        // this class.
        communicationClient = new ChatClient(this, ConnectionProtocol.Udp);
		if(debug) Debug.Log("Chat instance set!");
		if(GameState.EnableChat) Connect();
	}

	public bool paused = false;
  	public bool debug = false;

	public MultiplayerRace currentPrivateRace;

    public void Connect()
	{
		// When not logged in, nothing happens and connected stays false.
		if (GameState.LoggedIn) { 
            // The chat user id is the player id, which ProcessMessage later compares with each
            // sender to drop this player's own messages.
            AuthenticationValues authValues = new AuthenticationValues(GameState.PlayerId.ToString());

            communicationClient.Connect(MultiplayerManager.chatAppID, MultiplayerManager.multiplayerVersion, authValues);
			if(debug) Debug.Log("Connecting to chat...");
		}
		
	}

    public void DebugReturn(DebugLevel level, string message)
    {
        if (debug)
        {
            Debug.Log("CHAT DEBUG: " + message);
        }
    }
	public bool connected = false;

    public void OnDisconnected()
    {
		Debug.Log("DISCONNECTED FROM CHAT!");
		connected = false;
		if (ChatDisconnected != null) {
			ChatDisconnected ();
		}
    }

	//Disconnecting if client quits
	void OnApplicationQuit()
	{
		
		Debug.Log ("Quitting app");
		if (communicationClient != null) {
			TurnOff();
		}

	}

	public void TurnOff()
	{
		// Status is set offline before Disconnect so the change can still go out over the open
		// connection.
		communicationClient.Unsubscribe (new string[]{ "backend" });
		communicationClient.SetOnlineStatus (ChatUserStatus.Offline);
		communicationClient.Disconnect ();
	}

    public void OnConnected()
    {
		Debug.Log ("CONNECTED TO CHAT!");
		connected = true;
        communicationClient.Subscribe(new string[] { "backend" });
        communicationClient.SetOnlineStatus(ChatUserStatus.Online);
		// Adding friends is what makes OnStatusUpdate fire for them.
		communicationClient.AddFriends (GameState.FriendIds);
		if(ChatConnected != null)
		{
			ChatConnected();
		}

    }

    public void OnChatStateChange(ChatState state)
    {
    }

    /// <summary>
    /// Channel messages, including those on backend, are not processed; only private messages reach
    /// ProcessMessage.
    /// </summary>
    public void OnGetMessages(string channelName, string[] senders, object[] messages)
    {

	}


    public void OnPrivateMessage(string sender, object message, string channelName)
    {
       	ProcessMessage(sender, message, channelName, true);
    }

	public CommunicationPacket MessageToPacket(string message)
	{


		// A limit of five keeps any further colons inside the data part, e.g.
		// "id:PRIVATE_CHAT:42:Ace:see you: soon" gives the data "see you: soon".
		string[] parsedMessage = message.Split(new char[]{':'}, 5);

		//message = "MSGID:OPERATION:SOURCEID:PLAYERNAME:LISTOF|DATA|"
		if(parsedMessage.Length < 4)
		{
			// The empty packet has null fields, so its null Operation matches no case in
			// ProcessMessage.
			Debug.Log("Message length doesn't match: " + message.ToString());
			return new CommunicationPacket();
		}

		CommunicationPacket packet = null;
		if(parsedMessage.Length > 4)
		{
			packet = new CommunicationPacket(parsedMessage[0], parsedMessage[1], parsedMessage[2], 
											parsedMessage[3], parsedMessage[4].Split(new char[] {'|'}));
		}else
		{
			// With exactly four parts the constructor turns the null data into an empty array.
			packet = new CommunicationPacket(parsedMessage[0], parsedMessage[1], parsedMessage[2], 
											parsedMessage[3], null);
		}

		
		return packet;
	}

	/// <summary>
	/// Every id seen is kept for the object's lifetime, so a message redelivered with the same id
	/// is ignored.
	/// </summary>
	List<string> receivedMessageIds = new List<string>();
	public void ProcessMessage(string sender, object message, string channelName, bool wasPrivate)
	{
		if(sender == GameState.PlayerId.ToString())
		{
			if(wasPrivate)
			{
				return;
			}
		}

		CommunicationPacket packet = MessageToPacket((string)message);
		// The sender reported by the chat service replaces the id written in the text, and is the
		// one used for blocking and replies.
		packet.SourcePlayerId = sender;

		if(receivedMessageIds.Contains(packet.MessageId))
		{
			Debug.Log("Duplicate message discarded");
			return;
		}

		// The id is recorded before the block and busy checks, so a refused message is not handled
		// again later.
		receivedMessageIds.Add(packet.MessageId);

		if(GameState.BlockedUsers.Contains(packet.SourcePlayerId))
		{
			// Blocked players get a BUSY reply rather than any sign they are blocked.
			SendBusy(packet.SourcePlayerId);
			return;
		}
		// Being busy refuses only race requests; every other operation is still dispatched.
		if(packet.Operation == "PRIVATE_RACE_REQUEST" && GameState.IsBusy())
		{
			SendBusy(packet.SourcePlayerId);
			return;
		}
		// Operations with no case here are silently dropped.
		switch(packet.Operation)
		{
			case "PRIVATE_RACE_REQUEST":
				if(PrivateRaceRequest != null)
				{
					PrivateRaceRequest(packet);
				}
				break;
			case "PRIVATE_RACE_READY":
				if(PrivateRaceReady != null)
				{
					// The pin is the first data field, as written by SendPrivateRaceReady.
					PrivateRaceReady(packet, packet.Data[0]);
				}
				break;
			case "PRIVATE_RACE_DENIED":
				if(PrivateRaceDenied != null)
				{
					PrivateRaceDenied(packet);
				}
				break;
			case "PRIVATE_RACE_ACCEPTED":
				if(PrivateRaceAccepted != null)
				{
					PrivateRaceAccepted(packet);
				}
				break;
			case "PRIVATE_RACE_CANCELLED":
				if(PrivateRaceCancelled != null)
				{
					PrivateRaceCancelled(packet);
				}
				break;
			case "FRIEND_ADDED":
				if(FriendAdded != null)
				{
					FriendAdded(packet);
				}
				break;
			case "GOOD_RACE":
				if(GoodRace != null)
				{
					GoodRace(packet);
				}
				break;
			case "REP_POINT_ADDED":
				if(RepPointAdded != null)
				{
					RepPointAdded(packet);
				}
				break;
			case "REP_POINT_REMOVED":
				if(RepPointRemoved != null)
				{
					RepPointRemoved(packet);
				}
				break;
			case "BUSY":
				if(Busy != null)
				{
					Busy(packet);
				}
				break;
			case "INCORRECT_COMBO":
				if(IncorrectCombo != null)
				{
					IncorrectCombo(packet);
				}
				break;
			case "PRIVATE_CHAT":
				if(PrivateChatReceived != null)
				{
					PrivateChatReceived(packet);
				}
				break;
			case "NOT_A_FRIEND":
				if(NotAFriendReceived != null)
				{
					NotAFriendReceived(packet);
				}
				break;
		}
	}

    public void OnSubscribed(string[] channels, bool[] results)
    {
        if (debug)
        {
            for (int i = 0; i < channels.Length; i++)
            {
                Debug.Log("Subscribed: " + channels[i] + " : " + results[i]);
            }
        }
    }

    public void OnUnsubscribed(string[] channels)
    {
        if (debug)
        {
            for (int i = 0; i < channels.Length; i++)
            {
                Debug.Log("Unsubscribed: " + channels[i]);
            }
        }
    }

    public void RemoveFriend(string playerId)
    {
		GameState.RemoveFriend (playerId, true);
    }

    /// <summary>Counting the frames since we last dispatched.</summary>
    int frameCount = 1;
    public int refreshDelay = 10;

    // Update is called once per frame
    void Update()
    {
        if (communicationClient == null)
        {
            return;
        }

		if (!paused)
        {
			// frameCount counts fixed steps, not frames: Service runs every 6 steps when idle and
			// every 100 when busy, about 0.12 s and 2 s at a 0.02 s step.
			if ((frameCount % 6 == 0 && !GameState.IsBusy()) || (frameCount % 100 == 0 && GameState.IsBusy()))
            {
                communicationClient.Service();
                frameCount = 0;
            }
        }
    }

	void FixedUpdate()
	{
		if(!paused)
		{
			// While paused the count stops, so Service is not called either.
			frameCount++;
		}
	}

    public void OnStatusUpdate(string user, int status, bool gotMessage, object message)
    {
		if(debug) Debug.Log ("Status change for: " + user + " to: " + status);
		if(FriendStatus != null)
		{
			// Only Online and Playing count as able to receive chat.
			bool receiveChat = status == ChatUserStatus.Online || status == ChatUserStatus.Playing;
			FriendStatus(user, status, receiveChat);
		}
    }

    public void SendPrivateRaceRequest(string recipientPlayerId, string raceDetails)
    {
        SendCommunication(recipientPlayerId, "PRIVATE_RACE_REQUEST", raceDetails);

        // The sender's UI switches to waiting for the reply right after sending.
        CommunicationUIHandler.Instance.WaitForPrivateRaceRequest(recipientPlayerId);
    }

    public void SendPrivateRaceReady(string recipientPlayerId, string pin)
    {
        SendCommunication(recipientPlayerId, "PRIVATE_RACE_READY", pin);
    }

    public void SendPrivateRaceDenied(string recipientPlayerId)
    {
        SendCommunication(recipientPlayerId, "PRIVATE_RACE_DENIED");
    }

	public void SendNotAFriend(string recipientPlayerId)
	{
		SendCommunication(recipientPlayerId, "NOT_A_FRIEND");
	}

    public void SendPrivateRaceAccepted(string recipientPlayerId)
    {
        SendCommunication(recipientPlayerId, "PRIVATE_RACE_ACCEPTED");
    }

    public void SendPrivateRaceCancelled(string recipientPlayerId)
    {
        SendCommunication(recipientPlayerId, "PRIVATE_RACE_CANCELLED");
    }

    public void SendFriendAdded(string recipientPlayerId)
    {
        SendCommunication(recipientPlayerId, "FRIEND_ADDED");
    }

    public void SendGoodRace(string recipientPlayerId)
    {
        SendCommunication(recipientPlayerId, "GOOD_RACE");
    }

    public void SendRepPointAdded(string recipientPlayerId)
    {
        SendCommunication(recipientPlayerId, "REP_POINT_ADDED");
    }

    public void SendRepPointRemoved(string recipientPlayerId)
    {
        SendCommunication(recipientPlayerId, "REP_POINT_REMOVED");
    }

    public void SendIncorrectCombo(string recipientPlayerId)
    {
		SendCommunication(recipientPlayerId, "INCORRECT_COMBO");
    }

    public void SendBusy(string recipientPlayerId)
    {
		if(debug) Debug.Log ("I AM BUSY");
        SendCommunication(recipientPlayerId, "BUSY");
    }

	/// <summary>
	/// Returns the sent message as a packet so the caller can show it like a received one.
	/// </summary>
	public CommunicationPacket SendChat(string recipientPlayerId, string chatMessage)
	{
		return SendCommunication (recipientPlayerId, "PRIVATE_CHAT", chatMessage);
	}

    private CommunicationPacket SendCommunication(string recipientPlayerId, string operation, string data = "")
    {
		// Receivers deduplicate on this id: the sender's player id, a dash and six random
		// characters.
		string messageId = GameState.PlayerId + "-" + Utility.RandomString(6);
		// Player 42 named Ace sending a pin of 1234 produces
		// "42-ab12cd:PRIVATE_RACE_READY:42:Ace:1234".
		string message = messageId + ":" + operation + ":" + GameState.PlayerId + ":" + GameState.RacerName;
		// Null or empty data adds no fifth part, so the parsed packet gets an empty Data array.
		if(data != null)
		{
			if(data != string.Empty)
			{
				message += ":" + data;
			}
			
		}
		communicationClient.SendPrivateMessage(recipientPlayerId, message);
		// This packet is parsed from the sent text, so its SourcePlayerId comes from the message,
		// not from the chat service.
		return MessageToPacket(message);
    }
}
