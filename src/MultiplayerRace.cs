/// <summary>
/// A listed race room: its race type, its PIN (empty for an open race) and the room name used to
/// join it.
/// </summary>
public class MultiplayerRace
{
	public MultiplayerRaceType multiplayerRaceType;
	public string password;
	public string roomName;
}
