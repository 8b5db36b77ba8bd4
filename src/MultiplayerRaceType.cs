/// <summary>
/// Stored by name as a room's "type" property and parsed back with Enum.Parse.
/// </summary>
public enum MultiplayerRaceType
{
	HEADS_UP,
	BRACKET,
	GRUDGE,
	INDEX1050,
	INDEX890,
	INDEX590
}
