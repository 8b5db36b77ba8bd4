// Stand-in for Photon's ConnectionProtocol (the transport a client asks for; the stand-in always uses HTTP).
namespace ExitGames.Client.Photon
{
	public enum ConnectionProtocol
	{
		Udp
	}
}
