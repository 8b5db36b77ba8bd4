// Stand-in for Photon's DebugLevel (the level of a DebugReturn message).
namespace ExitGames.Client.Photon
{
	public enum DebugLevel
	{
		ERROR
	}
}
