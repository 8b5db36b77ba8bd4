using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The player's state shared by every screen. A new player starts with plain defaults; nothing
/// here grants gold or membership.
/// </summary>
public static class GameState
{
	public static int CareerProgress = 1;
	public static string CurrentVehicleResourceId = "Vehicle1";
	public static List<string> LastDataLog;
	public static bool LoggedIn = false;
	public static int PlayerId;
	public static string RacerName = "Racer";
	public static List<string> FriendsOnline = new List<string>();
	public static List<string> BlockedUsers = new List<string>();
	public static bool EnableNotifications = true;
	public static bool EnableChat = true;
	public static bool EnableSound = true;
	public static bool EnableAds = true;
	public static int DynoBalance = 3;
	public static bool IsMember = false;
	public static MultiplayerRace[] MultiplayerRaces = new MultiplayerRace[0];
	public static Race currentRace;
	public static int Cash = 1000;
	public static int Gold = 0;

	private static Vehicle currentVehicle;
	private static bool busy = false;
	private static int rep = 0;
	// Friend ids and names in the order they were added; read from PlayerPrefs on first use.
	private static List<KeyValuePair<string, string>> friends;
	private static Dictionary<string, List<KeyValuePair<string, CommunicationPacket>>> chats = new Dictionary<string, List<KeyValuePair<string, CommunicationPacket>>>();

	/// <summary>
	/// The player's vehicle; on first use it is the catalogue vehicle for CurrentVehicleResourceId
	/// with the player's saved data loaded.
	/// </summary>
	public static Vehicle CurrentVehicle
	{
		get
		{
			if(currentVehicle == null)
			{
				currentVehicle = Vehicle.GetByResourceName(CurrentVehicleResourceId);
				currentVehicle.LoadUserData(CurrentVehicleResourceId);
			}
			return currentVehicle;
		}
	}

	#region Friends

	private static List<KeyValuePair<string, string>> Friends
	{
		get
		{
			if(friends == null)
			{
				// Saved as one "id\tname" line per friend.
				friends = new List<KeyValuePair<string, string>>();
				string saved = PlayerPrefs.GetString("Friends", string.Empty);
				foreach(string line in saved.Split('\n'))
				{
					string[] parts = line.Split(new char[]{'\t'}, 2);
					if(parts.Length == 2)
					{
						friends.Add(new KeyValuePair<string, string>(parts[0], parts[1]));
					}
				}
			}
			return friends;
		}
	}

	public static string[] FriendIds
	{
		get
		{
			string[] ids = new string[Friends.Count];
			for(int i = 0; i < Friends.Count; i++)
			{
				ids[i] = Friends[i].Key;
			}
			return ids;
		}
	}

	/// <summary>
	/// Key is (player id, name), value is whether that friend is in FriendsOnline.
	/// </summary>
	public static Dictionary<KeyValuePair<string, string>, bool> FriendsWithStatus
	{
		get
		{
			Dictionary<KeyValuePair<string, string>, bool> result = new Dictionary<KeyValuePair<string, string>, bool>();
			foreach(KeyValuePair<string, string> friend in Friends)
			{
				result[friend] = FriendsOnline.Contains(friend.Key);
			}
			return result;
		}
	}

	public static bool HasFriend(string playerId)
	{
		foreach(KeyValuePair<string, string> friend in Friends)
		{
			if(friend.Key == playerId)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Adding a friend already on the list only updates the name.
	/// </summary>
	public static void AddFriend(string playerId, string name, bool save)
	{
		Friends.RemoveAll(f => f.Key == playerId);
		Friends.Add(new KeyValuePair<string, string>(playerId, name));
		Debug.Log("Friend added: " + playerId + " (" + name + ")");
		if(save)
		{
			SaveFriends();
		}
	}

	public static void RemoveFriend(string playerId, bool save)
	{
		Friends.RemoveAll(f => f.Key == playerId);
		FriendsOnline.Remove(playerId);
		Debug.Log("Friend removed: " + playerId);
		if(save)
		{
			SaveFriends();
		}
	}

	private static void SaveFriends()
	{
		List<string> lines = new List<string>();
		foreach(KeyValuePair<string, string> friend in Friends)
		{
			lines.Add(friend.Key + "\t" + friend.Value);
		}
		PlayerPrefs.SetString("Friends", string.Join("\n", lines.ToArray()));
		PlayerPrefs.Save();
	}

	#endregion

	#region Busy

	public static bool IsBusy()
	{
		return busy;
	}

	public static void Busy()
	{
		busy = true;
	}

	public static void NotBusy()
	{
		busy = false;
	}

	#endregion

	#region Chat

	/// <summary>
	/// Stores the message under the conversation with playerId, keyed by the sender's id.
	/// </summary>
	public static void AddChatMessage(string playerId, CommunicationPacket packet)
	{
		GetChat(playerId).Add(new KeyValuePair<string, CommunicationPacket>(packet.SourcePlayerId, packet));
	}

	public static List<KeyValuePair<string, CommunicationPacket>> GetChat(string playerId)
	{
		if(!chats.ContainsKey(playerId))
		{
			chats[playerId] = new List<KeyValuePair<string, CommunicationPacket>>();
		}
		return chats[playerId];
	}

	#endregion

	#region Balances

	public static void AddRep()
	{
		rep++;
		Debug.Log("Rep: " + rep);
	}

	public static void RemoveRep()
	{
		rep--;
		Debug.Log("Rep: " + rep);
	}

	public static void SpendDyno()
	{
		DynoBalance--;
	}

	public static void AddDynoRuns(int runs)
	{
		DynoBalance += runs;
	}

	public static void SpendCash(int amount)
	{
		Cash -= amount;
	}

	public static void SpendGold(int amount)
	{
		Gold -= amount;
	}

	public static void AddCash(int amount)
	{
		Cash += amount;
	}

	public static void AddGold(int amount)
	{
		Gold += amount;
	}

	#endregion
}
