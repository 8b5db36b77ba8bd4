// Stand-in for Photon networking's RoomInfo: a listed room with its player counts and custom properties.
using System.Collections.Generic;

public class RoomInfo
{
	public string name;
	public int playerCount;
	public int maxPlayers;
	public Dictionary<string, string> customProperties = new Dictionary<string, string>();
}
