/*
 * Drives the multiplayer menu by switching between a main panel, six lobby panels and a host
 * screen. When enabled while races are not marked loaded, it hides the host screen and lobbies and
 * loads races. Loading fetches races from MultiplayerManager into GameState.MultiplayerRaces,
 * raises RacesLoaded, then writes each lobby's open-race count into its label. The first instance
 * enabled becomes the static Instance.
 */
using UnityEngine;

public class MultiplayerScreen : Photon.MonoBehaviour
{
	/// <summary>
	/// This is assigned by the first instance to be enabled and is never cleared by this class.
	/// </summary>
	public static MultiplayerScreen Instance;

	public GameObject grudgeLobby;
	public GameObject bracketLobby;
	public GameObject headsupLobby;
	public GameObject index1050Lobby;
	public GameObject index890Lobby;
	public GameObject index590Lobby;

	public HostScreen hostScreen;

	public UILabel grudgeCount;
	public UILabel bracketCount;
	public UILabel headsupCount;
	public UILabel index1050Count;
	public UILabel index890Count;
	public UILabel index590Count;

	public GameObject main;
	private int laneIndex;

	private bool racesLoaded;

	public event RacesLoadedHandler RacesLoaded;
	
	
	/// <summary>
	/// Hides the lobbies and the main panel first, so only the host screen shows. The host screen
	/// receives the race type and the recipient as given.
	/// </summary>
	public void HostRace(MultiplayerRaceType type, string recipientPlayerId = null)
	{
		HideLobbys ();
		main.SetActive (false);
		hostScreen.raceType = type;
		hostScreen.recipientPlayerId = recipientPlayerId;
		hostScreen.gameObject.SetActive (true);
	}
	
	void OnEnable()
	{
		if (Instance == null) 
		{
			Instance = this;
			Debug.Log("Set MultiplayerScreen Instance");
		}

		// While racesLoaded is false, each enable resets the panels and fetches the races again.
		if (!racesLoaded)
		{
			HideHostScreen ();
			HideLobbys ();
			LoadRaces ();
		}
	}

	public void HideHostScreen()
	{
		hostScreen.gameObject.SetActive (false);
	}

	public void HideLobbys()
	{
		grudgeLobby.SetActive (false);
		bracketLobby.SetActive (false);
		headsupLobby.SetActive (false);
		index1050Lobby.SetActive (false);
		index890Lobby.SetActive (false);
		index590Lobby.SetActive (false);
	}
	
	/// <summary>
	/// Each Show*Lobby method hides all lobbies and main before showing one, which keeps at most
	/// one lobby visible.
	/// </summary>
	public void Show1050Lobby()
	{
		HideLobbys ();
		main.SetActive (false);
		index1050Lobby.SetActive (true);
	}
	
	public void Show890Lobby()
	{
		HideLobbys ();
		main.SetActive (false);
		index890Lobby.SetActive (true);
	}

	public void Show590Lobby()
	{
		HideLobbys ();
		main.SetActive (false);
		index590Lobby.SetActive (true);
	}
	
	public void ShowGrudgeLobby()
	{
		HideLobbys();
		main.SetActive (false);
		grudgeLobby.SetActive (true);
	}

	public void ShowBracketLobby()
	{
		HideLobbys();
		main.SetActive (false);
		bracketLobby.SetActive (true);
	}

	public void ShowHeadsupLobby()
	{
		HideLobbys ();
		main.SetActive (false);
		headsupLobby.SetActive (true);
	}

	public void SetupRaceRequest()
	{
		// Uses the static Instance, not this object, and the recipient its host screen was set up for.
		Instance.HostRace (MultiplayerRaceType.HEADS_UP,Instance.hostScreen.recipientPlayerId);
	}

	public void LoadRaces()
	{
		Debug.Log ("Loaded Races");
		GameState.MultiplayerRaces = MultiplayerManager.Instance.GetRaces (false);

		// Subscribers run after GameState.MultiplayerRaces is replaced but before the count labels
		// change.
		if(RacesLoaded != null)
		{
			RacesLoaded();
		}

		Debug.Log("Races: " + GameState.MultiplayerRaces.Length);

		bracketCount.text = RaceCount (MultiplayerRaceType.BRACKET) + " races";
		grudgeCount.text = RaceCount (MultiplayerRaceType.GRUDGE) + " races";
		headsupCount.text = RaceCount (MultiplayerRaceType.HEADS_UP) + " races";
		index1050Count.text = RaceCount (MultiplayerRaceType.INDEX1050) + " races";
		index590Count.text = RaceCount (MultiplayerRaceType.INDEX590) + " races";
		index890Count.text = RaceCount (MultiplayerRaceType.INDEX890) + " races";
	}
	
	/// <summary>
	/// Counts races of the given type whose password is null or empty and returns "--" when there
	/// are none. For example, three grudge races with one password-protected gives "2".
	/// </summary>
	public string RaceCount(MultiplayerRaceType type)
	{
		int count = 0;
		foreach(MultiplayerRace race in GameState.MultiplayerRaces)
		{
			if(race.multiplayerRaceType == type)
			{
				if(race.password == null || race.password == string.Empty)
				count++;
			}
		}
		
		return count == 0 ? "--" : count.ToString();
	}
}
