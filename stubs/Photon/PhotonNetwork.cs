// Stand-in for Photon networking's PhotonNetwork: only the room calls (list rooms with their
// properties, create a room, join a room by name), served by the game server stand-in over HTTP.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using ExitGames.Client.Photon;

public static class PhotonNetwork
{
	/// <summary>The rooms on the server; empty when it cannot be reached.</summary>
	public static RoomInfo[] GetRoomList()
	{
		JsonNode rooms = ServerLink.Post("rooms", new { });
		if (rooms == null)
		{
			return new RoomInfo[0];
		}
		return rooms.AsArray().Select(r => new RoomInfo
		{
			name = (string)r["Name"],
			playerCount = (int)r["PlayerCount"],
			maxPlayers = (int)r["MaxPlayers"],
			customProperties = r["Properties"].AsObject().ToDictionary(p => p.Key, p => (string)p.Value)
		}).ToArray();
	}

	/// <summary>Creates a room and joins it as its first player; false when the server cannot be reached.</summary>
	public static bool CreateRoom(string roomName, int maxPlayers, Dictionary<string, string> customProperties)
	{
		return ServerLink.Post("rooms/create", new { Name = roomName, MaxPlayers = maxPlayers, Properties = customProperties }) != null;
	}

	/// <summary>False when no room has that name or it is full.</summary>
	public static bool JoinRoom(string roomName)
	{
		return ServerLink.Post("rooms/join", new { Name = roomName }) != null;
	}
}
