/*
 * Slides a friends list and a chat view in and out of view, rebuilding both from GameState. Start
 * publishes Instance. Update subscribes once to the chat connect and disconnect events, which both
 * reload the list. It also moves the panel toward targetPosition, schedules grid repositioning and
 * reloads when GameState.IsBusy changes. LoadFriends replaces the rows from FriendsWithStatus.
 * ShowChat switches to one friend's conversation: RepopulateChat recreates the bubbles and
 * RearrangeChat stacks them 0.1 s later. SendChat blocks text flagged by the Crosstales BadWord
 * managers and otherwise sends it and stores the returned packet.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Crosstales.BadWord;

public class FriendsListScreen : MonoBehaviour {

	private CommunicationHandler handler;
	public Transform screen;
	public UIDraggablePanel friendsPanel;
	public UIGrid grid;
	public GameObject loadingPanel;
	public GameObject friendSlider, chatPanel, chatConversationPanel, closeButton;
	public GameObject chatBubble;
	public UILabel title; // Friends List / player name
	public UITextList conversation;
	
	/// <summary>
	/// Local x the panel slides toward: closeX when hidden, openX when shown; damping is the
	/// per-frame Lerp factor.
	/// </summary>
	public float targetPosition;
	public float closeX = 260f;
	public float openX = -260f;
	public float damping = 1f;
	
	public GameObject friendLine;
	
	/// <summary>
	/// Rows from the last LoadFriends, destroyed by ClearOldFriends before rebuilding.
	/// </summary>
	public GameObject[] currentFriends = new GameObject[0];
	public static FriendsListScreen Instance;
	
	public bool justLoaded = false;
	/// <summary>
	/// Set by ShowChat; ShowFriends resets it to "0".
	/// </summary>
	public string currentChatPlayerId = string.Empty;

	public UILabel chatContent;
	public GameObject sendButton, refreshButton, backButton, onOffButton;
	public UILabel onOffLabel;
	public UIButton onOffBackground;
	
	public bool open = false;
	public bool wasBusy = false;

	public UILabel loadingLabel;

	// Badword checker
	public Crosstales.BadWord.ManagerMask BadwordManager = Crosstales.BadWord.ManagerMask.BadWord;
	/// <summary>
	/// These masks are OR-ed together in SendChat so one check covers every category.
	/// </summary>
	public Crosstales.BadWord.ManagerMask DomainManager = Crosstales.BadWord.ManagerMask.Domain;
	public Crosstales.BadWord.ManagerMask CapsManager = Crosstales.BadWord.ManagerMask.Capitalization;
	public Crosstales.BadWord.ManagerMask PuncManager = Crosstales.BadWord.ManagerMask.Punctuation;	
	public List<string> Sources = new List<string>();


	// Use this for initialization
	void Start () {
		// Instance stays null until this object's Start has run.
		Instance = this;
	}
	
	void Enable()
	{

	}
	
	// Update is called once per frame
	void Update () {
		// Subscribes only once, on the first frame the handler exists.
		if (this.handler == null && CommunicationHandler.Instance != null)
		{
			this.handler = CommunicationHandler.Instance;
			this.handler.ChatConnected += new ChatConnectedHandler(Handler_ChatConnected);
			this.handler.ChatDisconnected += new ChatDisconnectedHandler(Handler_ChatDisconnected);
		}

		// Moves only while more than 10 units away; e.g. damping 0.2 from 260 toward -260 gives
		// 156 on the next frame.
		if (Mathf.Abs(this.screen.position.x - this.targetPosition) > 10f)
		{
			this.screen.localPosition = new Vector3(Mathf.Lerp(this.screen.localPosition.x, this.targetPosition, this.damping), this.screen.localPosition.y, this.screen.localPosition.z);
		}
		
		if (this.shouldReposition)
		{
			// Repositioning happens in two passes 0.1 s apart, via Reposition and then
			// RepositionAgain.
			Invoke ("Reposition", 0.1f);
			this.shouldReposition = false;
		}
		
		// Reloading on a busy change lets the rows re-evaluate whether to show their race buttons.
		if (this.wasBusy != GameState.IsBusy())
		{
			this.Refresh();
			this.wasBusy = GameState.IsBusy();
		}
	}

	void Handler_ChatDisconnected ()
	{
		LoadFriends();
	}
	
	void Handler_ChatConnected ()
	{
		LoadFriends();
	}
	
	private void Reposition()
	{
		this.grid.repositionNow = true;
		this.friendsPanel.ResetPosition();
		Invoke ("RepositionAgain", 0.1f);
	}
	
	public bool shouldReposition = false;
	
	private void RepositionAgain()
	{
		this.friendsPanel.ResetPosition();
		this.grid.repositionNow = true;
	}
	
	public void LoadFriends ()
	{
		// Sets the text for the loading panel; it is visible only when disconnected or when the
		// list is empty.
		if (!GameState.LoggedIn)
		{
			this.loadingLabel.text = "You're not logged in!\n\nGo to Settings and login or create an account to enable friends list and chat.";
		}
		else if (GameState.EnableChat)
		{
			this.loadingLabel.text = "Loading...";
		}
		else
		{
			this.loadingLabel.text = "You have chat disabled. Tap the red \"OFF\" button above to turn it back on.";
		}
		
		// While disconnected the old rows are kept but hidden behind the loading panel.
		if (!CommunicationHandler.Instance.connected)
		{		
			this.loadingPanel.SetActive(true);
			this.grid.gameObject.SetActive(false);
			return;
		}
		
		this.grid.gameObject.SetActive(true);
		this.loadingPanel.SetActive (false);

		// Clear old friends first
		ClearOldFriends();

		// Each key is a (playerId, name) pair and the value is the online flag.
		foreach (KeyValuePair<KeyValuePair<string, string>, bool> friend in GameState.FriendsWithStatus)
		{
			GameObject line = Instantiate(friendLine);
			line.transform.parent = this.grid.transform;
			line.transform.localScale = new Vector3(1, 1, 1);
			line.transform.localPosition = Vector3.zero;
			
			// Add data
			line.GetComponent<FriendLine>().SetData(friend.Key.Key, friend.Key.Value, friend.Value);
			
			// Add to current friends
			currentFriends = Utility.AddToGameObjectArray(line, currentFriends);
		}

		// An empty list shows the panel again with instructions in place of the loading text.
		if (GameState.FriendsWithStatus.Count == 0)
		{
			this.loadingPanel.SetActive(true);
			grid.gameObject.SetActive(false);
			this.loadingLabel.text = "To add friends, race them, and then tap the Add Friend button after the race.";
		}
		
		this.friendsPanel.ResetPosition();
		this.shouldReposition = true;
	}
	
	public void Refresh()
	{
		this.LoadFriends();
	}
	
	public void OpenScreen()
	{
		LoadFriends();
			
		// Start off
		CloseImmediate();
		base.gameObject.SetActive(true);
		
		// Slide open
		this.targetPosition = this.openX;
		this.justLoaded = true;
		this.open = true;
		

		if (GameState.EnableChat)
		{
			this.onOffLabel.text = "ON";
			this.onOffBackground.defaultColor = Color.green;
		}
		else
		{
			this.onOffLabel.text = "OFF";
			this.onOffBackground.defaultColor = Color.red;
			this.onOffBackground.hover = Color.red;
			this.onOffBackground.disabledColor = Color.red;
			this.onOffBackground.enabled = false;
			this.onOffBackground.enabled = true;
		}
	}
	
	public void CloseScreen()
	{			
		// The object stays active so Update can animate the slide out.
		base.gameObject.SetActive(true);
		this.targetPosition = this.closeX;
		this.open = false;
	}
	
	public void CloseImmediate()
	{		
		this.targetPosition = this.closeX;
		this.screen.localPosition = new Vector3(this.closeX, this.screen.localPosition.y, this.screen.localPosition.z);
		this.open = false;
	}
	
	private void ClearOldFriends()
	{		
		foreach (GameObject friend in this.currentFriends)
		{
			Destroy(friend);
		}
		
		this.currentFriends = new GameObject[0];
	}
	
	public void ShowChat(string playerId, string name)
	{
		this.friendSlider.SetActive(false);
		this.chatPanel.SetActive(true);
		this.title.text = name;
		this.closeButton.SetActive(false);
		this.currentChatPlayerId = playerId;
		RepopulateChat();
		
		this.refreshButton.SetActive(false);
		this.onOffButton.SetActive(false);
		this.backButton.SetActive(true);
	}
	
	public void ShowFriends()
	{
		this.title.text = "Friends List";
		this.friendSlider.SetActive(true);
		this.chatPanel.SetActive(false);
		this.closeButton.SetActive(true);
		this.currentChatPlayerId = "0";
		
		this.refreshButton.SetActive(true);
		this.onOffButton.SetActive(true);
		this.backButton.SetActive(false);
	}

	public void RearrangeChat()
	{		
		Transform lastTransform = null;
		
		// Walks bubbles in child order; the first sits at y 0 and each next one sits below the
		// previous by that bubble's background height, e.g. heights 60 and 40 put the second and
		// third at -60 and -100; sent bubbles go to x -150, received to -250.
		foreach (Transform bubble in this.chatConversationPanel.transform)
		{
			bool sent = bubble.GetComponent<ChatBubble>().sent;
			
			if (lastTransform != null)
			{
				UISprite lastBackground = lastTransform.gameObject.GetComponent<ChatBubble>().background;
				bubble.localPosition = new Vector3 (sent == true ? -150 : -250, lastTransform.localPosition.y - lastBackground.height, 0f);
			}
			else
			{
				bubble.localPosition = new Vector3(sent == true ? -150 : -250, 0f, 0f);
			}
			
			lastTransform = bubble;		
		}
		
		this.chatConversationPanel.GetComponent<UIDraggablePanel>().ResetPosition();
	}
	
	public void RepopulateChat()
	{
		// Pull chat from game state for current player
		List<KeyValuePair<string, CommunicationPacket>> chat = GameState.GetChat (this.currentChatPlayerId);
		
		// Clear out chat panel
		foreach (Transform bubble in this.chatConversationPanel.transform)
		{
			// Destroy takes effect at the end of the frame, so the delayed RearrangeChat sees only
			// the new bubbles.
			GameObject.Destroy(bubble.gameObject);
		}
		
		
		// Add chat from game state
		foreach (KeyValuePair<string, CommunicationPacket> message in chat)
		{
			
			GameObject bubble = Instantiate(this.chatBubble);
			// Shows the first data entry and marks the bubble as sent when the source id matches
			// the local PlayerId.
			bubble.GetComponent<ChatBubble>().Instantiate(message.Value.Data[0], message.Value.SourcePlayerId == GameState.PlayerId.ToString());

			bubble.transform.parent = this.chatConversationPanel.transform;			
			bubble.transform.localScale = new Vector3(1, 1, 1);			
		
		}
		Invoke ("RearrangeChat", 0.1f);
	}
	
	public void SendChat()
	{
		// Blank input or the placeholder text, in any case, is ignored.
		if (this.chatContent.text.Trim() == string.Empty || this.chatContent.text.ToUpper() == "TYPE HERE...")
		{
			return;
		}
		
		// The trimmed text is checked against the chosen sources; any match blocks sending and
		// leaves the text in the box.
		List<string> foundBadwords = Crosstales.BadWord.MultiManager.GetAll(this.chatContent.text.Trim(), BadwordManager | DomainManager | CapsManager | PuncManager, Sources.ToArray());
		
		if (foundBadwords.Count > 0)
		{
			UIController.Instance.PopMessage ("Please do not use badwords in chat!", true);		
		}
		else
		{
			// Add to GameState 
			GameState.AddChatMessage (this.currentChatPlayerId, CommunicationHandler.Instance.SendChat (this.currentChatPlayerId, this.chatContent.text));
			Debug.Log (GameState.GetChat (this.currentChatPlayerId).Count);
			// Cleared only after the message has been stored, then the view is rebuilt.
			this.chatContent.text = string.Empty;
			RepopulateChat();
		}
	}
	
	public void ToggleChat()
	{
		// Chooses the direction from the stored flag, not from the label.
		if (GameState.EnableChat)
		{
			TurnChatOff();
		}
		else
		{
			TurnChatOn();
		}
	}
	
	public void TurnChatOff()
	{
		onOffLabel.text = "OFF";
		this.onOffBackground.defaultColor = Color.red;
		this.onOffBackground.hover = Color.red;
		GameState.EnableChat = false;
		// Stores the flag and disconnects chat through the handler; TurnChatOn reverses both and
		// reconnects.
		CommunicationHandler.Instance.TurnOff();
	}
	
	public void TurnChatOn()
	{
		onOffLabel.text = "ON";
		this.onOffBackground.defaultColor = Color.green;
		this.onOffBackground.hover = Color.green;
		GameState.EnableChat = true;
		CommunicationHandler.Instance.Connect();
	}
}
