// Stand-in for Photon Chat's ChatClient: connects a user id to the chat relay of the game server
// stand-in over HTTP. Every listener callback is made from Service(), which also polls the relay for
// this user's queued private messages and friend status updates.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace ExitGames.Client.Photon.Chat
{
	public class ChatClient
	{
		private readonly IChatClientListener listener;
		private readonly Queue<Action> pending = new Queue<Action>();
		private string userId;

		public ChatState State { get; private set; }

		/// <summary>
		/// The protocol is ignored, and this stub always reaches the relay through ServerLink over
		/// HTTP, whereas Photon's client uses the protocol it is given.
		/// </summary>
		public ChatClient(IChatClientListener listener, ConnectionProtocol protocol)
		{
			this.listener = listener;
			State = ChatState.Uninitialized;
		}

		/// <summary>
		/// appId and appVersion are ignored, and after one synchronous request the state goes
		/// straight to ConnectedToFrontEnd, whereas Photon's client connects asynchronously through
		/// several states.
		/// </summary>
		public bool Connect(string appId, string appVersion, AuthenticationValues authValues)
		{
			userId = authValues.UserId;
			if (ServerLink.Post("chat/connect", new { User = userId }) == null)
			{
				Fail("Could not reach the chat server at " + ServerLink.Url);
				return false;
			}
			SetState(ChatState.ConnectedToFrontEnd);
			pending.Enqueue(listener.OnConnected);
			return true;
		}

		/// <summary>Fetches this user's events from the relay and makes all pending callbacks.</summary>
		public void Service()
		{
			if (State == ChatState.ConnectedToFrontEnd)
			{
				JsonNode events = ServerLink.Post("chat/poll", new { User = userId });
				if (events == null)
				{
					Fail("Lost the chat server");
				}
				else
				{
					foreach (JsonNode e in events.AsArray())
					{
						if ((string)e["Type"] == "private")
						{
							string sender = (string)e["Sender"], message = (string)e["Message"], channel = (string)e["Channel"];
							pending.Enqueue(() => listener.OnPrivateMessage(sender, message, channel));
						}
						else if ((string)e["Type"] == "status")
						{
							string user = (string)e["User"];
							int status = (int)e["Status"];
							pending.Enqueue(() => listener.OnStatusUpdate(user, status, false, null));
						}
					}
				}
			}
			while (pending.Count > 0)
			{
				pending.Dequeue()();
			}
		}

		public void SendPrivateMessage(string target, object message)
		{
			Send("chat/send", new { User = userId, Target = target, Message = message.ToString() });
		}

		public void Subscribe(string[] channels)
		{
			if (Send("chat/subscribe", new { User = userId, Channels = channels }) != null)
			{
				bool[] results = channels.Select(c => true).ToArray();
				pending.Enqueue(() => listener.OnSubscribed(channels, results));
			}
		}

		public void Unsubscribe(string[] channels)
		{
			if (Send("chat/unsubscribe", new { User = userId, Channels = channels }) != null)
			{
				pending.Enqueue(() => listener.OnUnsubscribed(channels));
			}
		}

		public void SetOnlineStatus(int status)
		{
			Send("chat/status", new { User = userId, Status = status });
		}

		public void AddFriends(string[] friends)
		{
			Send("chat/friends", new { User = userId, Friends = friends });
		}

		public void Disconnect()
		{
			if (State != ChatState.ConnectedToFrontEnd)
			{
				return;
			}
			ServerLink.Post("chat/disconnect", new { User = userId });
			SetState(ChatState.Disconnected);
			pending.Enqueue(listener.OnDisconnected);
		}

		private JsonNode Send(string path, object body)
		{
			if (State != ChatState.ConnectedToFrontEnd)
			{
				pending.Enqueue(() => listener.DebugReturn(DebugLevel.ERROR, "Not connected: " + path));
				return null;
			}
			JsonNode reply = ServerLink.Post(path, body);
			if (reply == null)
			{
				pending.Enqueue(() => listener.DebugReturn(DebugLevel.ERROR, "The chat server refused " + path));
			}
			return reply;
		}

		private void Fail(string message)
		{
			pending.Enqueue(() => listener.DebugReturn(DebugLevel.ERROR, message));
			SetState(ChatState.Disconnected);
			pending.Enqueue(listener.OnDisconnected);
		}

		private void SetState(ChatState state)
		{
			State = state;
			pending.Enqueue(() => listener.OnChatStateChange(state));
		}
	}
}
