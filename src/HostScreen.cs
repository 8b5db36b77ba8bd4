using UnityEngine;

/// <summary>
/// Sets up a race to host: with a recipient it sends a private race request to that player, else it
/// hosts an open race of raceType. HostNow hosts the private race once the recipient accepts.
/// </summary>
public class HostScreen : MonoBehaviour
{
	public MultiplayerRaceType raceType;
	public string recipientPlayerId;
	public bool forceHeadsUp;
	public bool showRaceTypeOptions;

	// Race details sent with a private race request.
	public int stake = 500;
	public string setup = "Radials";
	public string tree = "Pro";
	public string distance = "1/4";
	public string bonus = "No Bonus";

	/// <summary>
	/// The host button. The request data is "stake|car|setup|tree|distance|bonus|race type", as
	/// CommunicationUIHandler reads it.
	/// </summary>
	public void Host()
	{
		if(!string.IsNullOrEmpty(recipientPlayerId))
		{
			string data = "$" + stake + "|" + GameState.CurrentVehicle.name + "|" + setup + "|" + tree + "|" + distance + "|" + bonus + "|" + raceType.ToString();
			CommunicationHandler.Instance.SendPrivateRaceRequest(recipientPlayerId, data);
		}
		else if(MultiplayerManager.Instance.HostRace(raceType, string.Empty) == null)
		{
			UIController.Instance.PopMessage("Could not host the race.", true);
		}
	}

	/// <summary>
	/// Hosts a private race with a random four digit PIN and sends the PIN to the player who
	/// accepted.
	/// </summary>
	public void HostNow(string playerId)
	{
		string pin = Random.Range(1000, 10000).ToString();
		MultiplayerRace race = MultiplayerManager.Instance.HostRace(raceType, pin);
		if(race == null)
		{
			UIController.Instance.PopMessage("Could not host the race.", true);
			return;
		}
		CommunicationHandler.Instance.currentPrivateRace = race;
		CommunicationHandler.Instance.SendPrivateRaceReady(playerId, pin);
	}
}
