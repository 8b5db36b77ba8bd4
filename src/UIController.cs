using UnityEngine;

/// <summary>
/// Switches the garage screens and owns the shared message, yes/no and wait boxes.
/// </summary>
public class UIController : ScreenController
{
	public static UIController Instance;

	/// <summary>
	/// Every switchable screen; ShowScreen(string) finds them by GameObject name.
	/// </summary>
	public GameObject[] screens = new GameObject[0];
	public GameObject background;

	public GameObject messageBox;
	public UILabel messageLabel;
	public GameObject messageCloseButton;

	public GameObject yesNoBox;
	public UILabel yesNoLabel;
	public UIButton yesButton, noButton, blockButton;

	public GameObject waitBox;
	public UIButton waitCancelButton;

	public GameObject memberPrompt;

	public GameObject notificationHeader;
	public UILabel notificationLabel;

	public HostScreen hostScreen;
	public CloudManager cloudManager;

	public Camera uiCamera;
	public GameObject turnTable;
	public UITexture[] spinLights = new UITexture[0];

	/// <summary>
	/// While set, the turntable eases back to its starting angle; MouseRotate clears it.
	/// </summary>
	public bool rotateToDefault;
	public bool inGarage = true;
	public bool onDyno;

	private Vector3 turnTableDefault;

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		turnTableDefault = turnTable.transform.localEulerAngles;
	}

	void Update()
	{
		if(rotateToDefault)
		{
			Vector3 current = turnTable.transform.localEulerAngles;
			turnTable.transform.localEulerAngles = new Vector3(current.x, current.y, Mathf.LerpAngle(current.z, turnTableDefault.z, Time.deltaTime * 5f));
		}
	}

	public override void ShowScreen(string screenName)
	{
		foreach(GameObject screen in screens)
		{
			if(screen.name == screenName)
			{
				ShowScreen(screen, true, true, true, true);
				return;
			}
		}
		Debug.Log("Screen not found: " + screenName);
	}

	/// <summary>
	/// Shows the screen; hideOthers deactivates every other screen, resetView turns the turntable
	/// back to its default angle, hideMessage closes the message box. The turntable shows only in
	/// the garage.
	/// </summary>
	public void ShowScreen(GameObject screen, bool hideOthers, bool resetView, bool hideMessage, bool showBackground)
	{
		Debug.Log("Showing screen: " + screen.name);
		if(hideOthers)
		{
			foreach(GameObject other in screens)
			{
				if(other != screen)
				{
					other.SetActive(false);
				}
			}
		}
		screen.SetActive(true);

		if(resetView)
		{
			rotateToDefault = true;
		}
		if(hideMessage)
		{
			messageBox.SetActive(false);
		}
		background.SetActive(showBackground);
		turnTable.SetActive(inGarage);
	}

	/// <summary>
	/// showCloseButton lets the player dismiss the message.
	/// </summary>
	public void PopMessage(string message, bool showCloseButton)
	{
		Debug.Log(message);
		messageLabel.text = message;
		messageCloseButton.SetActive(showCloseButton);
		messageBox.SetActive(true);
	}

	/// <summary>
	/// A message without a close button, for something the player waits on.
	/// </summary>
	public void PopInfo(string message)
	{
		PopMessage(message, false);
	}

	/// <summary>
	/// The block button is shown only when blockEvent is given.
	/// </summary>
	public void ShowYesNoBox(string yes, string no, EventDelegate yesEvent, EventDelegate noEvent, EventDelegate blockEvent, string message)
	{
		Debug.Log(message);
		yesNoLabel.text = message;
		SetButton(yesButton, yes, yesEvent);
		SetButton(noButton, no, noEvent);
		blockButton.onClick.Clear();
		if(blockEvent != null)
		{
			blockButton.onClick.Add(blockEvent);
		}
		blockButton.gameObject.SetActive(blockEvent != null);
		yesNoBox.SetActive(true);
	}

	void SetButton(UIButton button, string text, EventDelegate onClick)
	{
		button.GetComponentInChildren<UILabel>().text = text;
		button.onClick.Clear();
		button.onClick.Add(onClick);
	}

	public void HideYesNoBox()
	{
		yesNoBox.SetActive(false);
	}

	/// <summary>
	/// The cancel button is shown only when cancelEvent is given.
	/// </summary>
	public void ShowWaitBox(EventDelegate cancelEvent)
	{
		waitCancelButton.onClick.Clear();
		if(cancelEvent != null)
		{
			waitCancelButton.onClick.Add(cancelEvent);
		}
		waitCancelButton.gameObject.SetActive(cancelEvent != null);
		waitBox.SetActive(true);
	}

	/// <summary>
	/// Hides the garage and the message and wait boxes, and starts the run; the player counts as
	/// busy until RaceTiming ends it.
	/// </summary>
	public void StartRace(int lane, bool career)
	{
		Debug.Log("Starting race in lane " + lane + (career ? " (career)" : ""));
		foreach(GameObject screen in screens)
		{
			screen.SetActive(false);
		}
		background.SetActive(false);
		messageBox.SetActive(false);
		waitBox.SetActive(false);
		inGarage = false;
		turnTable.SetActive(false);
		GameState.Busy();
		RaceTiming.Instance.StartRace(lane, career);
	}

	public void PurchaseStart()
	{
		ShowWaitBox(null);
	}

	public void PurchaseSucceeded()
	{
		waitBox.SetActive(false);
		PopMessage("Purchase complete. Thank you!", true);
	}

	public void PurchaseFailed()
	{
		waitBox.SetActive(false);
		PopMessage("The purchase failed.", true);
	}

	public void PurchaseCancelled()
	{
		waitBox.SetActive(false);
		PopMessage("The purchase was cancelled.", true);
	}

	public void HideMemberPrompt()
	{
		memberPrompt.SetActive(false);
	}
}
