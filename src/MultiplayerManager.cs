using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Lists, hosts and joins race rooms. A room carries its race type and password as the room
/// properties "type" and "password"; open races have an empty password, private ones a PIN.
/// </summary>
public class MultiplayerManager : MonoBehaviour
{
	public static string chatAppID = "dragracing-chat";
	public static string multiplayerVersion = "1.0";

	public static MultiplayerManager Instance;

	/// <summary>
	/// Set before JoinRaceByPIN, which takes no argument.
	/// </summary>
	public string raceToJoinPIN;

	// The room this player hosts, watched until a second player joins.
	private string hostedRoom;

	void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Full rooms are left out unless includeFull is set.
	/// </summary>
	public MultiplayerRace[] GetRaces(bool includeFull)
	{
		List<MultiplayerRace> races = new List<MultiplayerRace>();
		foreach(RoomInfo room in PhotonNetwork.GetRoomList())
		{
			if(!includeFull && room.playerCount >= room.maxPlayers)
				continue;
			MultiplayerRace race = new MultiplayerRace();
			race.roomName = room.name;
			race.multiplayerRaceType = (MultiplayerRaceType)Enum.Parse(typeof(MultiplayerRaceType), room.customProperties["type"]);
			race.password = room.customProperties["password"];
			races.Add(race);
		}
		return races.ToArray();
	}

	/// <summary>
	/// Joins the first open room whose password is raceToJoinPIN and starts the race in lane 1;
	/// false when there is none yet.
	/// </summary>
	public bool JoinRaceByPIN()
	{
		if(string.IsNullOrEmpty(raceToJoinPIN))
			return false;
		foreach(MultiplayerRace race in GetRaces(false))
		{
			if(race.password == raceToJoinPIN && PhotonNetwork.JoinRoom(race.roomName))
			{
				Debug.Log("Joined race " + race.roomName);
				UIController.Instance.StartRace(1, false);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Creates a two player room; password is the PIN of a private race, empty for an open one.
	/// Returns null when the room could not be created. The host starts in lane 0 once the room
	/// holds two players.
	/// </summary>
	public MultiplayerRace HostRace(MultiplayerRaceType type, string password)
	{
		MultiplayerRace race = new MultiplayerRace();
		race.multiplayerRaceType = type;
		race.password = password;
		race.roomName = GameState.PlayerId + "-" + Utility.RandomString(6);

		Dictionary<string, string> properties = new Dictionary<string, string>();
		properties["type"] = type.ToString();
		properties["password"] = race.password;
		if(!PhotonNetwork.CreateRoom(race.roomName, 2, properties))
		{
			Debug.Log("Could not host race " + race.roomName);
			return null;
		}
		Debug.Log("Hosting race " + race.roomName);
		if(hostedRoom == null)
		{
			Invoke("WatchRoom", 1);
		}
		hostedRoom = race.roomName;
		return race;
	}

	/// <summary>
	/// Checks the hosted room about once a second, as the join retries do.
	/// </summary>
	void WatchRoom()
	{
		foreach(RoomInfo room in PhotonNetwork.GetRoomList())
		{
			if(room.name == hostedRoom && room.playerCount >= 2)
			{
				hostedRoom = null;
				UIController.Instance.StartRace(0, false);
				return;
			}
		}
		Invoke("WatchRoom", 1);
	}
}
