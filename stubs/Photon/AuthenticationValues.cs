// Stand-in for Photon Chat's AuthenticationValues: the user id a chat client connects as.
namespace ExitGames.Client.Photon.Chat
{
	public class AuthenticationValues
	{
		public string UserId { get; set; }

		public AuthenticationValues(string userId)
		{
			UserId = userId;
		}
	}
}
