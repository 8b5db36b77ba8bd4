/*
 * Fills one friends-list row from SetData, showing race only for online friends when GameState is
 * not busy, showing chat only when online, and greying offline names. Its buttons remove the
 * friend and reload the list, open a heads-up race on the host screen, or open chat, all through
 * FriendsListScreen.Instance.
 */
using UnityEngine;

public class FriendLine : MonoBehaviour {

	public UILabel nameLabel;
	public GameObject raceButton, chatButton, memberIcon;
	
	private string name;
	private string playerId;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void SetData(string playerId, string name, bool isOnline)
	{
		this.name = name;
		this.playerId = playerId;
		
		this.nameLabel.text = name;
		
		// If offline, show as faded
		this.raceButton.SetActive(isOnline && !GameState.IsBusy());
		this.chatButton.SetActive(isOnline);
		// The member icon is hidden for every row here.
		this.memberIcon.SetActive(false);
		
		if (!isOnline)
		{
			// Only offline rows are recoloured; LoadFriends builds fresh rows each time, so online
			// rows keep the prefab's colour.
			this.nameLabel.color = new Color(0.3f, 0.3f, 0.3f);
		}
	}
	
	public void Remove()
	{		
		Debug.Log ("Removing friend: " + playerId);
		
		// Remove from GameState
		GameState.RemoveFriend(playerId, true);
		
		// Reload
		FriendsListScreen.Instance.LoadFriends();
	}
	
	public void RaceNow()
	{
		// Start a heads up race against this person
		
		UIController.Instance.hostScreen.raceType = MultiplayerRaceType.HEADS_UP;
		UIController.Instance.hostScreen.recipientPlayerId = playerId;
		// Forces heads-up with this friend as recipient before the list closes and the Host screen
		// opens.
		UIController.Instance.hostScreen.forceHeadsUp = true;
		UIController.Instance.hostScreen.showRaceTypeOptions = true;
		
		FriendsListScreen.Instance.CloseScreen();
		UIController.Instance.ShowScreen ("Host");
	}
	
	public void ChatNow()
	{
		Debug.Log ("Chatting with: " + this.playerId + "(" + this.name + ")");
	
		FriendsListScreen.Instance.ShowChat(playerId, name);
	}
}
