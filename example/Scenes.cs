// The engine's part: the scenes "Loading" and "TrackWork", the vehicle prefabs and the (blank
// placeholder) textures, built in code as the editor would have saved them, with every script on an
// object and its public fields wired. Tests build the game through Start as the program does.
using System.Collections;
using System.Linq;
using ELDEREL;
using TORRERA;
using UnityEngine;

/// <summary>
/// Builds the scene content through small helpers: Obj makes a named object with an optional parent
/// and active flag, With adds one component to a new object, and Label and Button stack on With.
/// Each Build method returns its screen root so BuildTrackWork can hand the roots to the
/// UIController and to the tab buttons. Most screens are created inactive, so Main is the screen
/// that shows at first.
/// </summary>
public static class Scenes
{
	/// <summary>Registers the scenes and resources, signs the player in as a saved login would, opens
	/// "Loading" and runs its first frame, whose Loading script loads "TrackWork".</summary>
	public static void Start(int playerId, string racerName)
	{
		// Reset comes before any registration, so each call to Start begins from the engine's
		// reset state. Tests call Start the same way the program does.
		Engine.Reset();
		// Scenes are registered as builder delegates rather than as built objects. The Loading
		// builder makes a single object named "Loading" that carries the Loading script.
		Engine.RegisterScene("Loading", () => Obj("Loading").AddComponent<Loading>());
		Engine.RegisterScene("TrackWork", BuildTrackWork);
		// Several race groups can name the same background, so Distinct registers each texture
		// name once. Each texture is a blank 4x4 Texture2D named after its resource key.
		foreach (string texture in RaceGroup.Groups.Select(g => g.background).Distinct())
			Engine.RegisterResource(texture, new Texture2D(4, 4) { name = texture });
		// Each vehicle's prefab is registered under its resourceName, and the same string names
		// the prefab's root object.
		foreach (Vehicle vehicle in Vehicle.Vehicles)
			Engine.RegisterResource(vehicle.resourceName, VehiclePrefab(vehicle.resourceName));
		// The login fields are set before LoadLevel and the first frame, so any script that runs
		// in that frame reads the signed-in values.
		GameState.LoggedIn = true;
		GameState.PlayerId = playerId;
		GameState.RacerName = racerName;
		Engine.LoadLevel("Loading");
		// A single 0.02 second step, one frame at 50 per second. Program drives every later frame
		// from its own loop.
		Engine.Frame(0.02f);
	}

	/// <summary>
	/// The parent is set before SetActive. Passing active false keeps the object and its whole
	/// subtree inactive in the hierarchy, and Program's Find reports such objects as not found.
	/// </summary>
	static GameObject Obj(string name, GameObject parent = null, bool active = true)
	{
		GameObject go = new GameObject(name);
		// A null parent leaves the object at the scene root, as with CloudManager, Billing and
		// MultiplayerManager. Those objects are therefore under no screen that gets hidden.
		if (parent != null) go.transform.parent = parent.transform;
		go.SetActive(active);
		return go;
	}

	/// <summary>
	/// Returns the new component, not its object, so callers reach the object through gameObject.
	/// </summary>
	static T With<T>(string name, GameObject parent, bool active = true) where T : Component
	{
		return Obj(name, parent, active).AddComponent<T>();
	}

	/// <summary>
	/// The text defaults to empty. Program's "show" command prints the text, and "&lt;object&gt; =
	/// &lt;text&gt;" overwrites it.
	/// </summary>
	static UILabel Label(string name, GameObject parent, string text = "")
	{
		UILabel label = With<UILabel>(name, parent);
		label.text = text;
		return label;
	}

	/// <summary>
	/// Every button gets a child named "Label" for its caption, which is what
	/// GetComponentInChildren&lt;UILabel&gt; finds later. A click callback is added only when one
	/// is passed in.
	/// </summary>
	static UIButton Button(string name, GameObject parent, string text, EventDelegate.Callback onClick = null)
	{
		UIButton button = With<UIButton>(name, parent);
		Label("Label", button.gameObject, text);
		if (onClick != null) button.onClick.Add(new EventDelegate(onClick));
		return button;
	}

	/// <summary>
	/// Builds a drivable car with a rigidbody, drivetrain, controllers and sound, styled the same
	/// way as the garage car. The object returned by Engine.Prefab is what gets registered.
	/// </summary>
	static GameObject VehiclePrefab(string resourceName)
	{
		GameObject car = Obj(resourceName);
		car.AddComponent<Rigidbody>();
		car.AddComponent<CarDynamics>();
		car.AddComponent<Drivetrain>();
		car.AddComponent<AxisCarController>();
		car.AddComponent<MobileCarControllerProxy>();
		car.AddComponent<SoundController>();
		Style(car.AddComponent<VehicleStyle>(), car);
		// Placed in local space, 0.3 below and 1.4 behind the car's root.
		Obj("RearWheelContact", car).transform.localPosition = new Vector3(0f, -0.3f, -1.4f);
		return Engine.Prefab(car);
	}

	/// <summary>
	/// The materials array is Glass then Paint, so materialIndex 1 points at mainMaterial. The two
	/// must change together. Scoop and WheelieBars are plain children that the style references.
	/// </summary>
	static void Style(VehicleStyle style, GameObject car)
	{
		style.mainMaterial = new Material { name = "Paint", color = Color.red };
		style.bodyRenderer = With<MeshRenderer>("Body", car);
		style.bodyRenderer.materials = new[] { new Material { name = "Glass" }, style.mainMaterial };
		style.materialIndex = 1;
		style.scoop = Obj("Scoop", car);
		style.wheelieBars = Obj("WheelieBars", car);
	}

	/// <summary>
	/// Builds the TrackWork scene. The shared UI and controller come first, then the garage, the
	/// nine screens, the tab bar, the friends panel and communication, and the track last.
	/// </summary>
	static void BuildTrackWork()
	{
		GameObject ui = Obj("UI");
		UIController controller = ui.AddComponent<UIController>();
		// The orthographic UI camera sits 10 units behind the origin on z.
		controller.uiCamera = With<Camera>("UICamera", ui);
		controller.uiCamera.orthographic = true;
		controller.uiCamera.transform.position = new Vector3(0f, 0f, -10f);
		// CloudManager is created at the root, so hiding a UI screen never deactivates it.
		controller.cloudManager = With<CloudManager>("CloudManager", null);
		controller.background = Obj("Background", ui);

		// The chained assignment stores the box both in the controller and in a local variable.
		// The OK button's lambda captures that local and hides the box itself, with no controller
		// call.
		GameObject messageBox = controller.messageBox = Obj("MessageBox", ui, false);
		controller.messageLabel = Label("MessageLabel", messageBox);
		controller.messageCloseButton = Button("MessageClose", messageBox, "OK", () => messageBox.SetActive(false)).gameObject;
		controller.yesNoBox = Obj("YesNoBox", ui, false);
		controller.yesNoLabel = Label("YesNoLabel", controller.yesNoBox);
		// Yes, No and Block get no click callback here. A click on them reaches only what other
		// code adds to their onClick lists.
		controller.yesButton = Button("YesButton", controller.yesNoBox, "Yes");
		controller.noButton = Button("NoButton", controller.yesNoBox, "No");
		controller.blockButton = Button("BlockButton", controller.yesNoBox, "Block");
		controller.waitBox = Obj("WaitBox", ui, false);
		Label("WaitLabel", controller.waitBox, "Please wait...");
		controller.waitCancelButton = Button("WaitCancel", controller.waitBox, "Cancel");
		// Of these boxes, memberPrompt is the only one that starts active.
		controller.memberPrompt = Obj("MemberPrompt", ui);
		Label("MemberLabel", controller.memberPrompt, "Become a member!");
		controller.notificationHeader = Obj("NotificationHeader", ui, false);
		controller.notificationLabel = Label("NotificationLabel", controller.notificationHeader);
		GameObject spinLights = Obj("SpinLights", ui);
		// Range(1, 3) yields 1, 2 and 3, so the objects are named SpinLight1 to SpinLight3.
		controller.spinLights = Enumerable.Range(1, 3).Select(i => With<UITexture>("SpinLight" + i, spinLights)).ToArray();

		GameObject garage = Obj("Garage");
		controller.turnTable = Obj("TurnTable", garage);
		// The garage car is styled like the vehicle prefabs but gets no physics or controller
		// components.
		VehicleStyle garageCar = With<VehicleStyle>("GarageCar", controller.turnTable);
		Style(garageCar, garageCar.gameObject);
		Camera garageCamera = With<Camera>("GarageCamera", garage);
		// The camera stands at (0, 1, 5) and is turned 180 degrees about y, so it faces back
		// toward the turntable at the origin.
		garageCamera.transform.position = new Vector3(0f, 1f, 5f);
		garageCamera.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
		// MouseRotate turns the turntable. BuildMain's collider is where such a drag has to start.
		garageCamera.gameObject.AddComponent<MouseRotate>().target = controller.turnTable.transform;
		With<Camera>("MirrorCamera", garage).gameObject.AddComponent<InvertCamera>();

		// The screens must exist before controller.screens is filled. hostScreen is built before
		// BuildMultiplayer because the multiplayer screen takes a reference to it.
		GameObject main = BuildMain(ui, controller);
		GameObject race = BuildRaceScreen(ui);
		GameObject dyno = BuildDyno(ui);
		GameObject dataLogger = BuildDataLogger(ui);
		GameObject leaderboards = BuildLeaderboards(ui);
		// The host screen starts hidden. Its HostButton calls Host on that screen.
		controller.hostScreen = With<HostScreen>("Host", ui, false);
		Button("HostButton", controller.hostScreen.gameObject, "Host", controller.hostScreen.Host);
		GameObject multiplayer = BuildMultiplayer(ui, controller.hostScreen);
		GameObject buyCoins = Obj("BuyCoins", ui, false);
		UnibillProxy billing = With<UnibillProxy>("Billing", null);
		// n numbers the purchase buttons PurchaseButton1, PurchaseButton2 and so on. Sorting the
		// keys keeps each number tied to the same item.
		int n = 0;
		foreach (string item in Purchase.PurchasableItems.Keys.Cast<string>().OrderBy(k => k))
		{
			PurchaseButton purchase = With<PurchaseButton>("PurchaseButton" + ++n, buyCoins);
			purchase.itemID = item;
			// The UIButton is added to the PurchaseButton's own object, and its click calls
			// Purchase for this item.
			purchase.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(purchase.Purchase));
			// The caption is the text after the key's last dot, so "pack.small" shows "small". A
			// key with no dot gives LastIndexOf -1, plus 1 is 0, so the whole key is shown.
			Label("Label", purchase.gameObject, item.Substring(item.LastIndexOf('.') + 1));
		}
		Button("RestoreButton", buyCoins, "Restore Purchases", billing.RestorePurchases);
		// The upgrades screen starts hidden, showing its main panel with the list panel off.
		GameObject upgrades = Obj("Upgrades", ui, false);
		UpgradeListHandler upgradeList = upgrades.AddComponent<UpgradeListHandler>();
		upgradeList.mainPanel = Obj("UpgradesMain", upgrades);
		upgradeList.listPanel = Obj("UpgradesList", upgrades, false);
		// Nine screen roots, with main first. Note that hostScreen's object is listed, not the
		// HostScreen component.
		controller.screens = new[] { main, race, dyno, dataLogger, leaderboards, controller.hostScreen.gameObject, multiplayer, buyCoins, upgrades };

		// MainButtons runs after all the screens exist, because each tab button stores its target
		// screen.
		MainButtons(main, controller, race, dyno, dataLogger, leaderboards, multiplayer, buyCoins, upgrades, upgradeList);
		BuildFriends(ui);
		GameObject communication = Obj("Communication");
		communication.AddComponent<CommunicationHandler>();
		communication.AddComponent<CommunicationUIHandler>();
		With<MultiplayerManager>("MultiplayerManager", null);

		// The track is built last, after every UI object.
		BuildTrack();
	}

	static GameObject BuildMain(GameObject ui, UIController controller)
	{
		GameObject main = Obj("Main", ui);
		// The main panel's collider: a garage drag must start on it.
		main.AddComponent<BoxCollider>().size = new Vector3(4f, 2f, 0.1f);
		// The title label reads "Garage", matching the tab that shows this screen.
		Label("Title", main, "Garage");
		// The reload object carries LoadScene pointed at "Loading" and, unlike the other buttons,
		// has no UIButton.
		With<LoadScene>("ReloadButton", main).sceneName = "Loading";
		// GameObject.Find reaches the object just created only because it and all its parents are
		// active.
		Label("Label", GameObject.Find("ReloadButton"), "Reload");
		TopMenu top = With<TopMenu>("TopMenu", main);
		// FriendsListScreen.Instance is read when the click happens, not now. BuildFriends runs
		// later in BuildTrackWork.
		Button("FriendsButton", top.gameObject, "Friends", () => FriendsListScreen.Instance.OpenScreen());
		top.buttons = new[] { GameObject.Find("FriendsButton") };
		return main;
	}

	static void MainButtons(GameObject main, UIController controller, GameObject race, GameObject dyno, GameObject dataLogger, GameObject leaderboards, GameObject multiplayer, GameObject buyCoins, GameObject upgrades, UpgradeListHandler upgradeList)
	{
		// The tab bar stays in view while the screens switch (and during a race).
		GameObject bar = Obj("BottomBar", main.transform.parent.gameObject);
		// There are eight tabs in a fixed order. The index assignments below depend on it: 1 is
		// Dyno, 5 BuyCoins, 6 Upgrades and 7 Garage.
		var targets = new[] { ("Race", race), ("Dyno", dyno), ("DataLog", dataLogger), ("Leaderboards", leaderboards), ("Multiplayer", multiplayer), ("BuyCoins", buyCoins), ("Upgrades", upgrades), ("Garage", main) };
		MainScreenButton[] buttons = targets.Select(t =>
		{
			// Names follow the tab, such as "DynoButton", so a console click reads "DynoButton
			// OnClick".
			MainScreenButton b = With<MainScreenButton>(t.Item1 + "Button", bar);
			// The sprite name comes from the new component's inactiveSprite, so every tab starts
			// drawn as inactive.
			With<UISprite>("Background", b.gameObject).spriteName = b.inactiveSprite;
			Label("Label", b.gameObject, t.Item1);
			b.targetWindow = t.Item2;
			return b;
		}).ToArray();
		// Each button lists the other seven objects, never itself.
		foreach (MainScreenButton b in buttons) b.buttonsInGroup = buttons.Where(o => o != b).Select(o => o.gameObject).ToArray();
		// Dyno and Garage (index 7) are the tabs that set showGarage.
		buttons[1].showGarage = true;
		// BuyCoins sets redirect and is the only tab given the controller.
		buttons[5].redirect = true;
		buttons[5].controller = controller;
		// The Upgrades tab filters its list to ENGINE, uses the shared list handler, and turns
		// showBackground off.
		buttons[6].modificationListFilter = ModificationType.ENGINE;
		buttons[6].upgradeListHandler = upgradeList;
		buttons[6].showBackground = false;
		buttons[7].showGarage = true;
	}

	static GameObject BuildRaceScreen(GameObject ui)
	{
		// The race screen starts hidden. Inside it the group list is active and the race list is
		// off.
		GameObject screen = Obj("Race", ui, false);
		RaceScreen raceScreen = screen.AddComponent<RaceScreen>();
		raceScreen.groupList = Obj("GroupList", screen);
		raceScreen.raceList = Obj("RaceList", screen, false);
		// The list handlers stay active while the screen is hidden, so the groups fill at start.
		GameObject career = Obj("Career");
		// Both list handlers live on the separate root object "Career", while their ItemLists sit
		// on the screen's panels.
		RaceGroupListHandler groups = career.AddComponent<RaceGroupListHandler>();
		groups.list = raceScreen.groupList.AddComponent<ItemList>();
		groups.list.grid = With<UIGrid>("GroupGrid", raceScreen.groupList);
		// The group panel is built as a live root object. Engine.Prefab's result is not kept here,
		// so the handler holds the object as it was built.
		groups.panelPrefab = Obj("RaceGroupPanel");
		RaceGroupDisplay display = groups.panelPrefab.AddComponent<RaceGroupDisplay>();
		display.name = Label("Name", groups.panelPrefab);
		display.description = Label("Description", groups.panelPrefab);
		display.complete = Label("Complete", groups.panelPrefab);
		display.background = With<UITexture>("Background", groups.panelPrefab);
		display.lockedScreen = Obj("Locked", groups.panelPrefab);
		Label("LockedLabel", display.lockedScreen, "Locked");
		// Go Racing calls GoRacing on the panel's own display.
		Button("GoRacingButton", groups.panelPrefab, "Go Racing", display.GoRacing);
		Engine.Prefab(groups.panelPrefab);

		CareerRaceListHandler races = career.AddComponent<CareerRaceListHandler>();
		races.list = raceScreen.raceList.AddComponent<ItemList>();
		races.list.grid = With<UIGrid>("RaceGrid", raceScreen.raceList);
		races.panelPrefab = Obj("RaceLinePanel");
		RaceLine line = races.panelPrefab.AddComponent<RaceLine>();
		line.name = Label("Opponent", races.panelPrefab);
		line.wager = Label("Wager", races.panelPrefab);
		line.type = Label("Type", races.panelPrefab);
		line.dial = Label("Dial", races.panelPrefab);
		// Each race line's Race button calls StartRace on that line.
		Button("StartButton", races.panelPrefab, "Race", line.StartRace);
		// As with the group panel, Engine.Prefab's result is not kept.
		Engine.Prefab(races.panelPrefab);
		return screen;
	}

	static GameObject BuildDyno(GameObject ui)
	{
		// The dyno screen starts hidden. The room, results, graph and buy-runs panels inside it
		// are all active.
		GameObject screen = Obj("Dyno", ui, false);
		DynoRoomScreen dyno = screen.AddComponent<DynoRoomScreen>();
		dyno.dynometer = With<Dynometer>("Dynometer", screen);
		dyno.dynoRoom = Obj("DynoRoom", screen);
		dyno.rollerContact = Obj("RollerContact", dyno.dynoRoom).transform;
		// The start button is stored as an object, and its click calls RunNow.
		dyno.startButton = Button("StartButton", dyno.dynoRoom, "Start Run", dyno.RunNow).gameObject;
		dyno.results = Obj("Results", screen);
		dyno.maxHP = Label("MaxHP", dyno.results);
		dyno.maxTQ = Label("MaxTQ", dyno.results);
		dyno.avgHP = Label("AvgHP", dyno.results);
		dyno.avgTQ = Label("AvgTQ", dyno.results);
		dyno.runsLeft = Label("RunsLeft", dyno.results);
		dyno.graph = Obj("Graph", screen);
		dyno.buyRunsScreen = Obj("BuyRuns", screen);
		dyno.option1Cost = Label("Option1Cost", dyno.buyRunsScreen);
		dyno.option2Cost = Label("Option2Cost", dyno.buyRunsScreen);
		dyno.option3Cost = Label("Option3Cost", dyno.buyRunsScreen);
		// The run counts are fixed captions. The cost labels start empty.
		Button("BuyOption1", dyno.buyRunsScreen, "20 runs", dyno.BuyOption1);
		Button("BuyOption2", dyno.buyRunsScreen, "50 runs", dyno.BuyOption2);
		Button("BuyOption3", dyno.buyRunsScreen, "100 runs", dyno.BuyOption3);
		return screen;
	}

	/// <summary>
	/// Builds one tuning slider. Its UISlider onChange calls ValueChange, and the + and - buttons
	/// call Increase and Decrease. min and max become minRatio and maxRatio, and format becomes the
	/// value label's labelFormat.
	/// </summary>
	static TuningSlider Slider(string name, GameObject parent, float min, float max, string format)
	{
		GameObject go = Obj(name, parent);
		TuningSlider slider = go.AddComponent<TuningSlider>();
		slider.mySlider = go.AddComponent<UISlider>();
		slider.valueLabel = Label("Value", go);
		slider.fillTexture = With<UISprite>("Fill", go);
		slider.backgroundTexture = With<UISprite>("Track", go);
		// Only the track sprite gets an explicit width of 300.
		slider.backgroundTexture.width = 300;
		slider.minRatio = min;
		slider.maxRatio = max;
		slider.labelFormat = format;
		slider.mySlider.onChange.Add(new EventDelegate(slider.ValueChange));
		Button("Increase", go, "+", slider.Increase);
		Button("Decrease", go, "-", slider.Decrease);
		return slider;
	}

	static GameObject BuildDataLogger(GameObject ui)
	{
		// The data log starts hidden. The slip graph is shown, while the clutch graph and clutch
		// tuning start inactive.
		GameObject screen = Obj("DataLog", ui, false);
		DataLoggerScreen logger = screen.AddComponent<DataLoggerScreen>();
		logger.slipGraphHolder = Obj("SlipGraphHolder", screen);
		logger.graph = With<WMG_Axis_Graph>("SlipGraph", logger.slipGraphHolder);
		logger.slip = With<WMG_Series>("Slip", logger.graph.gameObject);
		logger.throttle = With<WMG_Series>("Throttle", logger.graph.gameObject);
		logger.lockup = With<WMG_Series>("Lockup", logger.graph.gameObject);
		logger.clutchGraphHolder = Obj("ClutchGraphHolder", screen, false);
		logger.clutchSetupGraph = With<WMG_Axis_Graph>("ClutchGraph", logger.clutchGraphHolder);
		logger.clutchTimers = With<WMG_Series>("ClutchTimers", logger.clutchSetupGraph.gameObject);
		logger.clutchTuning = Obj("ClutchTuning", screen, false);
		logger.timersPanel = Obj("TimersPanel", logger.clutchTuning);
		// timerModificationPanel and changeTimer are the same object.
		logger.timerModificationPanel = logger.changeTimer = Obj("ChangeTimer", logger.clutchTuning, false);
		// The lockup slider spans 0 to 1 and the timing slider 0 to 5, both shown with two
		// decimals.
		logger.changeTimerLockup = Slider("LockupSlider", logger.changeTimer, 0f, 1f, "0.00");
		logger.changeTimerTiming = Slider("TimingSlider", logger.changeTimer, 0f, 5f, "0.00");
		// Both sliders are listed, lockup first and timing second.
		logger.lockupSliders = new[] { logger.changeTimerLockup, logger.changeTimerTiming };
		Button("DoneButton", logger.changeTimer, "Done", logger.DoneModifyingTimer);
		// toggleText is the toggle button's own caption, which starts as "Clutch Setup".
		logger.toggleText = Button("ToggleButton", screen, "Clutch Setup", logger.ToggleScreen).GetComponentInChildren<UILabel>();
		Button("CloseButton", screen, "Close", logger.Close);

		GameObject timer = Obj("ClutchTimer");
		ClutchTimerSettings settings = timer.AddComponent<ClutchTimerSettings>();
		settings.timerTitle = Label("Title", timer);
		settings.lockup = Label("Lockup", timer);
		settings.timing = Label("Timing", timer);
		Button("ModifyButton", timer, "Modify", settings.ModifyTimer);
		// The clutch timer row becomes a prefab, and logger.timerModifier keeps Engine.Prefab's
		// result.
		logger.timerModifier = Engine.Prefab(timer);
		return screen;
	}

	static GameObject BuildLeaderboards(GameObject ui)
	{
		// The leaderboards screen starts hidden with only the waiting icon off. Both the board
		// list and the score list start active.
		GameObject screen = Obj("Leaderboards", ui, false);
		LeaderboardScreen boards = screen.AddComponent<LeaderboardScreen>();
		boards.title = Label("Title", screen);
		boards.waitingIcon = Obj("Waiting", screen, false);
		boards.leaderboardsMain = Obj("LeaderboardsMain", screen);
		boards.leaderboardsGrid = With<UIGrid>("BoardsGrid", boards.leaderboardsMain);
		boards.scoresMain = Obj("ScoresMain", screen);
		boards.scoresGrid = With<UIGrid>("ScoresGrid", boards.scoresMain);
		boards.backButton = Button("BackButton", screen, "Back", boards.ShowLeaderboards).gameObject;

		GameObject summary = Obj("LeaderboardSummary");
		LeaderboardSummary s = summary.AddComponent<LeaderboardSummary>();
		s.nameLabel = Label("Name", summary);
		s.leaderLabel = Label("Leader", summary);
		Button("ScoresButton", summary, "Scores", s.ShowScores);
		// The summary row prefab is kept from Engine.Prefab's result. Its Scores button calls
		// ShowScores on the row.
		boards.leaderboardSummary = Engine.Prefab(summary);

		GameObject score = Obj("LeaderboardScore");
		LeaderboardScore row = score.AddComponent<LeaderboardScore>();
		row.rankLabel = Label("Rank", score);
		row.racerNameLabel = Label("Racer", score);
		row.teamNameLabel = Label("Team", score);
		row.scoreLabel = Label("Score", score);
		// All four place markers start active.
		row.firstPlace = Obj("FirstPlace", score);
		row.secondPlace = Obj("SecondPlace", score);
		row.thirdPlace = Obj("ThirdPlace", score);
		row.defaultPlace = Obj("DefaultPlace", score);
		boards.leaderboardScore = Engine.Prefab(score);
		return screen;
	}

	static GameObject BuildMultiplayer(GameObject ui, HostScreen host)
	{
		// The multiplayer screen starts hidden. It gets one object per lobby, and each lobby's
		// count label sits on LobbyMain.
		GameObject screen = Obj("Multiplayer", ui, false);
		MultiplayerScreen lobbies = screen.AddComponent<MultiplayerScreen>();
		lobbies.hostScreen = host;
		lobbies.main = Obj("LobbyMain", screen);
		lobbies.grudgeLobby = Obj("GrudgeLobby", screen);
		lobbies.bracketLobby = Obj("BracketLobby", screen);
		lobbies.headsupLobby = Obj("HeadsUpLobby", screen);
		lobbies.index1050Lobby = Obj("Index1050Lobby", screen);
		lobbies.index890Lobby = Obj("Index890Lobby", screen);
		lobbies.index590Lobby = Obj("Index590Lobby", screen);
		lobbies.grudgeCount = Label("GrudgeCount", lobbies.main);
		lobbies.bracketCount = Label("BracketCount", lobbies.main);
		lobbies.headsupCount = Label("HeadsUpCount", lobbies.main);
		lobbies.index1050Count = Label("Index1050Count", lobbies.main);
		lobbies.index890Count = Label("Index890Count", lobbies.main);
		lobbies.index590Count = Label("Index590Count", lobbies.main);
		return screen;
	}

	static void BuildFriends(GameObject ui)
	{
		// The friends root stays active. Its panel starts at closeX with targetPosition equal to
		// it, so it begins closed.
		GameObject root = Obj("Friends", ui);
		FriendsListScreen friends = root.AddComponent<FriendsListScreen>();
		friends.screen = Obj("FriendsPanel", root).transform;
		friends.screen.localPosition = new Vector3(friends.closeX, 0f, 0f);
		friends.targetPosition = friends.closeX;
		friends.damping = 0.2f;
		friends.title = Label("FriendsTitle", friends.screen.gameObject, "Friends List");
		friends.friendSlider = Obj("FriendSlider", friends.screen.gameObject);
		friends.friendsPanel = friends.friendSlider.AddComponent<UIDraggablePanel>();
		friends.grid = With<UIGrid>("FriendsGrid", friends.friendSlider);
		friends.loadingPanel = Obj("FriendsLoading", friends.friendSlider);
		friends.loadingLabel = Label("LoadingLabel", friends.loadingPanel);
		// The chat panel starts inactive. The draggable conversation under it holds a UITextList.
		friends.chatPanel = Obj("ChatPanel", friends.screen.gameObject, false);
		friends.chatConversationPanel = Obj("Conversation", friends.chatPanel);
		friends.chatConversationPanel.AddComponent<UIDraggablePanel>();
		friends.conversation = friends.chatConversationPanel.AddComponent<UITextList>();
		friends.chatContent = Label("ChatInput", friends.chatPanel, "Type here...");
		friends.sendButton = Button("SendButton", friends.chatPanel, "Send", friends.SendChat).gameObject;
		friends.closeButton = Button("CloseFriends", friends.screen.gameObject, "Close", friends.CloseScreen).gameObject;
		friends.refreshButton = Button("RefreshButton", friends.screen.gameObject, "Refresh", friends.Refresh).gameObject;
		friends.backButton = Button("BackToFriends", friends.screen.gameObject, "Back", friends.ShowFriends).gameObject;
		// The back button is created active and then switched off, so the friends list is what
		// shows first.
		friends.backButton.SetActive(false);
		// One button fills three fields: the UIButton itself, its object, and its "ON" caption
		// label.
		friends.onOffBackground = Button("ChatOnOff", friends.screen.gameObject, "ON", friends.ToggleChat);
		friends.onOffButton = friends.onOffBackground.gameObject;
		friends.onOffLabel = friends.onOffBackground.GetComponentInChildren<UILabel>();

		// The friend row prefab has Race, Chat and Remove buttons, each wired to its own
		// FriendLine.
		GameObject line = Obj("FriendLine");
		FriendLine friendLine = line.AddComponent<FriendLine>();
		friendLine.nameLabel = Label("FriendName", line);
		friendLine.raceButton = Button("RaceButton", line, "Race", friendLine.RaceNow).gameObject;
		friendLine.chatButton = Button("ChatButton", line, "Chat", friendLine.ChatNow).gameObject;
		Button("RemoveButton", line, "Remove", friendLine.Remove);
		friendLine.memberIcon = Obj("MemberIcon", line);
		friends.friendLine = Engine.Prefab(line);

		GameObject bubble = Obj("ChatBubble");
		ChatBubble chatBubble = bubble.AddComponent<ChatBubble>();
		bubble.AddComponent<UITexture>();
		chatBubble.label = Label("Text", bubble);
		// The bubble's text label is fixed at 200 by 40.
		chatBubble.label.width = 200;
		chatBubble.label.height = 40;
		chatBubble.background = With<UISprite>("BubbleBackground", bubble);
		friends.chatBubble = Engine.Prefab(bubble);
	}

	static void BuildTrack()
	{
		GameObject track = Obj("Track");
		GameObject car = Obj("PlayerCar", track);
		// The player car starts at (-2.5, 0.5, 0) under Track.
		car.transform.position = new Vector3(-2.5f, 0.5f, 0f);
		Rigidbody body = car.AddComponent<Rigidbody>();
		ClutchDynamics clutch = car.AddComponent<ClutchDynamics>();
		clutch.carDynamics = car.AddComponent<CarDynamics>();
		clutch.carDriveTrain = car.AddComponent<Drivetrain>();
		clutch.carRigidBody = body;
		car.AddComponent<SoundController>();
		car.AddComponent<Racer>();
		RaceTiming timing = With<RaceTiming>("RaceTiming", track);
		timing.playerCar = body;
		timing.clutchDynamics = clutch;
		// The AxisCarController is added to the car, and that same instance is handed to
		// RaceTiming.
		timing.controller = car.AddComponent<AxisCarController>();
		// The chute starts inactive. Each canopy hangs under its own anchor.
		GameObject chute = Obj("Chute", car, false);
		timing.chute = chute.AddComponent<ChuteDeployer>();
		timing.chute.chuteAnchor1 = Obj("ChuteAnchor1", chute);
		timing.chute.chuteAnchor2 = Obj("ChuteAnchor2", chute);
		timing.chute.chute1 = Obj("Canopy1", timing.chute.chuteAnchor1);
		timing.chute.chute2 = Obj("Canopy2", timing.chute.chuteAnchor2);
		// Both canopies are scaled to a tenth.
		timing.chute.chute1.transform.localScale = timing.chute.chute2.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);

		LOD lod = With<LOD>("TrackLOD", track);
		lod.medium = new[] { Obj("Stands", track), Obj("Barriers", track) };
		lod.high = new[] { Obj("Crowd", track), Obj("Signs", track) };
		// SetLOD(3) is called at build time, after the medium and high arrays are set.
		lod.SetLOD(3);
		LineGauge gauge = With<LineGauge>("Tachometer", track);
		gauge.needle = Obj("Needle", gauge.gameObject).transform;
		// The gauge's value range is 0 to 10000 and its needle range is -100 to 100.
		gauge.minValue = 0f; gauge.maxValue = 10000f; gauge.minPosition = -100f; gauge.maxPosition = 100f;
		With<Rotate>("Sign", track).step = 2f;

		// The loop makes Tube1 to Tube6, each with a renderer and a child lamp of intensity 2 that
		// carries FlickeringLight.
		for (int i = 1; i <= 6; i++)
		{
			GameObject tube = Obj("Tube" + i, track);
			tube.AddComponent<MeshRenderer>().material = new Material { name = "Tube" };
			Light lamp = With<Light>("Lamp" + i, tube);
			lamp.intensity = 2f;
			lamp.gameObject.AddComponent<FlickeringLight>();
		}

		GameObject rain = Obj("Rain", track);
		ParticleEmitter emitter = rain.AddComponent<ParticleEmitter>();
		// This makes eight particles with i from 0 to 7, at (i, 10, 20i) with energy 60 + 10i. For
		// example, i = 3 gives (3, 10, 60) and energy 90, and the last gives (7, 10, 140) and 130.
		emitter.particles = Enumerable.Range(0, 8).Select(i => new Particle { position = new Vector3(i, 10f, 20f * i), energy = 60f + 10f * i }).ToArray();
		RainManager rainManager = rain.AddComponent<RainManager>();
		// The splash prefab is made from a root object named "Splash", and the manager keeps the
		// prefab's transform.
		rainManager.splashPrefab = Engine.Prefab(Obj("Splash")).transform;

		// This makes Zombie1 and Zombie2.
		for (int i = 1; i <= 2; i++)
		{
			ZombieRandomizer zombie = With<ZombieRandomizer>("Zombie" + i, track);
			// Each zombie uses its own object as baseZombie and gets two materials and two meshes
			// to pick from.
			zombie.baseZombie = zombie.gameObject;
			zombie.baseMesh = Obj("ZombieMesh", zombie.gameObject);
			zombie.baseMesh.AddComponent<SkinnedMeshRenderer>();
			zombie.materialList = new System.Collections.Generic.List<Material> { new Material { name = "Skin1" }, new Material { name = "Skin2" } };
			zombie.meshList = new System.Collections.Generic.List<Mesh> { new Mesh { name = "Body1" }, new Mesh { name = "Body2" } };
		}
	}
}
