// Stand-in for Photon Chat's ChatState: the connection state of a ChatClient.
namespace ExitGames.Client.Photon.Chat
{
	public enum ChatState
	{
		Uninitialized,
		ConnectedToFrontEnd,
		Disconnected
	}
}
