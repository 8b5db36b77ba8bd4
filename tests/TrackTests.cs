/*
 * Exercises the leaderboards, main-screen tabs, garage camera input and track scenery against a
 * running scene. Start points GAME_SERVER at a local port and starts the scene; tests that need
 * data start a GameServer on that port and stop it in finally. Leaderboard fetches complete
 * asynchronously, so Until sleeps and steps frames until a condition holds. Input is simulated
 * through Input.SetMouse and Input.SetTouches, with a frame after each change. Log captures
 * console output so logged errors can be asserted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using ELDEREL;
using TORRERA;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Object = UnityEngine.Object;

public class TrackTests
{
	static GameObject Find(string name) { return GameObject.Find(name); }
	static T Get<T>(string name) { return Find(name).GetComponent<T>(); }
	static void Click(string name) { Find(name).SendMessage("OnClick"); }
	static GameObject ScreenNamed(string name) { return UIController.Instance.screens.First(s => s.name == name); }
	static LeaderboardScreen Boards { get { return ScreenNamed("Leaderboards").GetComponent<LeaderboardScreen>(); } }

	static void Start(int port = 5199)
	{
		GameState.EnableChat = false;
		// The default 5199 has no GameServer started by these tests, which the error-logging test
		// relies on.
		Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:" + port + "/");
		Scenes.Start(7, "Alice");
		Engine.Frame(0.02f);
	}

	static void Until(Func<bool> done)
	{
		// Polls up to 300 times, sleeping 10 ms and stepping a frame each time, so a background
		// reply has about 3 s to arrive. The final assert fails the test if it never does.
		for (int i = 0; i < 300 && !done(); i++) { Thread.Sleep(10); Engine.Frame(0.02f); }
		Assert.True(done());
	}

	static string[] Texts(UIGrid grid, string label)
	{
		// Reads the named label from each direct child of the grid, in child order.
		return grid.transform.Cast<Transform>().Select(t => t.Find(label).GetComponent<UILabel>().text).ToArray();
	}

	static void OpenScores(int board)
	{
		// The board index is the child position in the boards grid.
		Boards.leaderboardsGrid.transform.GetChild(board).Find("ScoresButton").SendMessage("OnClick");
	}

	[Fact]
	public void LeaderboardsShowBoardsWithLeadersThenRankedScores()
	{
		GameServer server = GameServer.Start("http://127.0.0.1:5192/");
		try
		{
			Start(5192);
			Click("LeaderboardsButton");
			// The waiting indicator appears as soon as the boards are requested.
			Assert.NotNull(Find("Waiting"));
			Until(() => Find("BoardsGrid") != null && Texts(Boards.leaderboardsGrid, "Leader").All(t => t != ""));
			Assert.Equal(new[] { "Quarter Mile ET", "Quarter Mile Speed", "Eighth Mile ET", "Reputation" }, Texts(Boards.leaderboardsGrid, "Name"));
			Assert.Equal("Leader: Wheelie Walt (Lane Two)  @ 7.796", Texts(Boards.leaderboardsGrid, "Leader")[0]);
			Assert.Equal("Leader: Dialin Dan @ 4.925", Texts(Boards.leaderboardsGrid, "Leader")[2]);
			OpenScores(0);
			Until(() => Find("ScoresMain") != null);
			Assert.Null(Find("Waiting"));
			// Ranks show as "1)" and so on; trimming the parenthesis checks 1 to 12 in order.
			Assert.Equal("1,2,3,4,5,6,7,8,9,10,11,12", string.Join(",", Texts(Boards.scoresGrid, "Rank").Select(r => r.TrimEnd(')'))));
			Assert.Equal(new[] { "Wheelie Walt", "Lane Two", "7.796" }, new[] { "Racer", "Team", "Score" }.Select(l => Texts(Boards.scoresGrid, l)[0]));
			Assert.Equal(new[] { "Chute Charlie", "None", "9.591" }, new[] { "Racer", "Team", "Score" }.Select(l => Texts(Boards.scoresGrid, l)[5]));
		}
		finally { server.Stop(); }
	}

	[Fact]
	public void LeaderboardScreenBuildsOnlyBoardsWhoseListOrderIsTheirPosition()
	{
		Start();
		Click("LeaderboardsButton");
		CloudRequest reply = new CloudRequest("GetLeaderboards", null);
		// Fakes a reply of three boards A, B, C with ListOrder 1, 3, 3. Counting positions from 1,
		// A (1) and C (3) match their order and B (3 at position 2) does not, so only A and C are
		// built.
		reply.Response = new[] { 1, 3, 3 }.Select((o, i) => new Dictionary<string, object> { { "ListOrder", o }, { "Name", ((char)('A' + i)).ToString() }, { "LeaderboardId", i }, { "Ordering", "ASC" }, { "ScoreField", "ET" }, { "ScoreFormat", "0" } }).ToArray();
		// LeaderboardsLoaded is private, so reflection feeds it the canned reply without a server.
		typeof(LeaderboardScreen).GetMethod("LeaderboardsLoaded", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Boards, new object[] { reply });
		Engine.Frame(0.02f);
		Assert.Equal("A,C", string.Join(",", Texts(Boards.leaderboardsGrid, "Name")));
	}

	[Fact]
	public void LeaderboardScoresAreCachedByBoardIdForSixtySecondsAndAFailedFetchReturnsToTheBoards()
	{
		GameServer server = GameServer.Start("http://127.0.0.1:5194/");
		try
		{
			Start(5194);
			Click("LeaderboardsButton");
			Until(() => Find("BoardsGrid") != null);
			OpenScores(1);
			Until(() => Find("ScoresMain") != null);
			// Stopping the server means only cached scores can open instantly from here on.
			server.Stop();
			// Board 1 reopened at once is cached, so scores show with no Waiting. Board 0 was
			// never fetched. Board 1 after 61 s has outlived the 60 s cache, so both must wait on
			// the dead server.
			foreach ((int board, float wait, bool cached) in new[] { (1, 0f, true), (0, 0f, false), (1, 61f, false) })
			{
				Boards.ShowLeaderboards();
				Engine.Advance(wait);
				OpenScores(board);
				Assert.Equal(cached, Find("ScoresMain") != null);
				Assert.Equal(cached, Find("Waiting") == null);
			}
			// The last failed fetch must end the wait and return to the boards list.
			Until(() => Find("Waiting") == null && Find("LeaderboardsMain") != null);
			// A request with no response set must also leave the boards list showing.
			Boards.HandleScoresResult(new CloudRequest("GetLeaderboardScores", null));
			Assert.NotNull(Find("LeaderboardsMain"));
		}
		finally { server.Stop(); }
	}

	static string Log(Action run)
	{
		StringWriter log = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(log);
		// Console output is restored even if the action throws, so later tests still write to the
		// real console.
		try { run(); }
		finally { Console.SetOut(console); }
		return log.ToString();
	}

	[Fact]
	public void LeaderboardsServerErrorIsLoggedAndBuildsNothing()
	{
		string log = Log(() =>
		{
			Start(5199);
			Click("LeaderboardsButton");
			Until(() => Find("Waiting") == null);
		});
		Assert.Contains("Error loading leaderboards", log);
		Assert.Null(Find("LeaderboardsMain"));
		Assert.Equal(0, Boards.leaderboardsGrid.transform.childCount);
	}

	/// <summary>
	/// Ranks 1 to 3 get their own medal and rank 10 the default; rank 11 shows none. An empty or
	/// null team shows "None", and "7.12345" under "0.000" shows "7.123".
	/// </summary>
	[Theory]
	[InlineData(1, "Crew", "7.12345", "FirstPlace", "Crew", "7.123")]
	[InlineData(2, "", "242", "SecondPlace", "None", "242")]
	[InlineData(3, null, "DNF", "ThirdPlace", "None", "DNF")]
	[InlineData(10, "Crew", "9.5", "DefaultPlace", "Crew", "9.5")]
	[InlineData(11, "Crew", "9.5", null, "Crew", "9.5")]
	public void LeaderboardScoreShowsMedalByRank(int rank, string team, string score, string medal, string teamText, string scoreText)
	{
		Start();
		LeaderboardScore row = Object.Instantiate(Boards.leaderboardScore).GetComponent<LeaderboardScore>();
		row.Populate(rank, "0.000", "Racer", team, score);
		Assert.Equal(new[] { rank + ")", teamText, scoreText }, new[] { row.rankLabel.text, row.teamNameLabel.text, row.scoreLabel.text });
		foreach (GameObject place in new[] { row.firstPlace, row.secondPlace, row.thirdPlace, row.defaultPlace })
			Assert.Equal(place.name == medal, place.activeSelf);
	}

	static string Sprite(string button) { return Find(button).transform.Find("Background").GetComponent<UISprite>().spriteName; }
	static string Shown() { return string.Join(",", UIController.Instance.screens.Where(s => s.activeSelf).Select(s => s.name)); }

	[Fact]
	public void MainScreenButtonsSwitchScreensAndMarkTheActiveTab()
	{
		Start();
		UIController ui = UIController.Instance;
		Click("DynoButton");
		// The chosen tab's background uses the active sprite and the previous tab reverts.
		Assert.Equal(new[] { "BottomButtonActive_NoShadow", "BottomButton" }, new[] { Sprite("DynoButton"), Sprite("RaceButton") });
		Assert.Equal("Dyno", Shown());
		Assert.True(ui.inGarage && ui.turnTable.activeSelf && ui.background.activeSelf);
		Click("BuyCoinsButton");
		Assert.Equal(new[] { "BottomButtonActive_NoShadow", "BottomButton" }, new[] { Sprite("BuyCoinsButton"), Sprite("DynoButton") });
		Assert.Equal("BuyCoins", Shown());
		Assert.True(ui.inGarage);
		UpgradeListHandler upgrades = ScreenNamed("Upgrades").GetComponent<UpgradeListHandler>();
		// Leaves the upgrades list open so the tab click can be seen resetting to the main panel.
		upgrades.listPanel.SetActive(true);
		upgrades.mainPanel.SetActive(false);
		Click("UpgradesButton");
		Assert.Equal("Upgrades", Shown());
		Assert.True(upgrades.mainPanel.activeSelf && !upgrades.listPanel.activeSelf);
		// Leaving the garage hides the turntable and background and clears inGarage.
		Assert.False(ui.inGarage || ui.turnTable.activeSelf || ui.background.activeSelf);
		Click("GarageButton");
		Assert.Equal("Main", Shown());
		Assert.True(ui.inGarage && ui.turnTable.activeSelf && ui.background.activeSelf);
	}

	static void Drag(float x, float y, float dx, float dy, int steps)
	{
		// Holds the button for steps + 1 frames, moving by (dx, dy) each frame, then releases on
		// the last position.
		for (int i = 0; i <= steps; i++) { Input.SetMouse(new Vector3(x + dx * i, y + dy * i), true); Engine.Frame(0.02f); }
		Input.SetMouse(new Vector3(x + dx * steps, y + dy * steps), false);
		Engine.Frame(0.02f);
	}

	static void Pinch(float previousGap, int frames)
	{
		// Touches sit at x 600 and 680, 80 px apart. Each delta places the previous position at
		// 640 ∓ gap/2, so the fingers were previousGap apart. Pinch(80) is a no-change pinch;
		// larger gaps pinch in, smaller ones spread.
		Touch a = new Touch { position = new Vector2(600, 360), deltaPosition = new Vector2(previousGap / 2 - 40, 0), phase = TouchPhase.Moved };
		Touch b = new Touch { fingerId = 1, position = new Vector2(680, 360), deltaPosition = new Vector2(40 - previousGap / 2, 0), phase = TouchPhase.Moved };
		for (int i = 0; i < frames; i++) { Input.SetTouches(a, b); Engine.Frame(0.02f); }
		Input.SetTouches();
	}

	[Fact]
	public void GarageDragTurnsTableAndTiltsCameraPinchZoomsWithinLimits()
	{
		Start();
		Transform table = UIController.Instance.turnTable.transform;
		Camera camera = Get<Camera>("GarageCamera");
		MouseRotate rotate = camera.GetComponent<MouseRotate>();
		Drag(640, 360, 20, -20, 5);
		Pinch(80f, 1);
		// A 100×100 px diagonal drag turns the table to 335.52° and tilts the camera to 4.8°.
		Assert.Equal(335.52f, table.localEulerAngles.z, 1);
		Assert.Equal(4.8f, camera.transform.eulerAngles.x, 1);
		// A drag that starts over a UI element must not tilt the camera.
		EventSystem.current.pointerOverGameObject = true;
		Drag(640, 700, 0, -100, 5);
		EventSystem.current.pointerOverGameObject = false;
		Click("RaceButton");
		// A press begun on the race screen is still held when returning to the garage. The tilt
		// must still read 4.8° after the next drag.
		Input.SetMouse(new Vector3(640, 700), true);
		Engine.Frame(0.02f);
		Click("GarageButton");
		Drag(640, 700, 0, -100, 5);
		Assert.Equal(4.8f, camera.transform.eulerAngles.x, 1);
		for (int i = 0; i < 3; i++) Drag(640, 700, 0, -190, 3);
		// Three long drags push the tilt past its limit, so it stops at 80°.
		Assert.Equal(80f, camera.transform.eulerAngles.x, 1);
		// Each row pinches then checks zoom and near clip. A gap of 280 for 10 frames reaches the
		// 15 maximum, and 0 for 30 frames the 0.5 minimum. Single frames from 230 and 130 land at
		// 2 and 2.5, with near clip following the distance.
		foreach ((float gap, int frames, float distance, float near) in new[] { (280f, 10, 15f, 2f), (0f, 30, 0.5f, 0.01f), (230f, 1, 2f, 0.75f), (130f, 1, 2.5f, 1.5f) })
		{
			Pinch(gap, frames);
			Assert.Equal(distance, rotate.distance, 2);
			Assert.Equal(near, camera.nearClipPlane);
		}
	}

	/// <summary>
	/// 730 in [-720, 720] shifts once by 360 to 370. -700 in [-360, 360] shifts once to -340. 100
	/// and -30 are already in range and clamp to 80 and -20.
	/// </summary>
	[Theory]
	[InlineData(730f, -720f, 720f, 370f)]
	[InlineData(100f, -20f, 80f, 80f)]
	[InlineData(-30f, -20f, 80f, -20f)]
	[InlineData(-700f, -360f, 360f, -340f)]
	public void ClampAngleWrapsOnceThenClamps(float angle, float min, float max, float expected)
	{
		Assert.Equal(expected, MouseRotate.ClampAngle(angle, min, max), 3);
	}

	[Fact]
	public void GarageAndTrackVisualsFollowTheirSettings()
	{
		Start();
		Camera mirror = Get<Camera>("MirrorCamera");
		// A negative m00 mirrors the image horizontally. Backface reversal is on only between pre-
		// and post-render.
		Assert.True(mirror.projectionMatrix.m00 < 0f);
		mirror.SendMessage("OnPreRender");
		Assert.True(GL.revertBackfacing);
		mirror.SendMessage("OnPostRender");
		Assert.False(GL.revertBackfacing);
		Transform sign = Find("Sign").transform;
		float yaw = sign.eulerAngles.y;
		Engine.Advance(0.2f, 0.05f);
		// The sign turns 20° in 0.2 s, wrapped into [0, 360).
		Assert.Equal((yaw + 20f) % 360f, sign.eulerAngles.y, 2);
		Transform track = Find("Track").transform;
		// LOD 1 hides all four groups, 2 shows stands and barriers, and 3 shows all.
		foreach ((int level, string shown) in new[] { (1, "FFFF"), (2, "TTFF"), (3, "TTTT") })
		{
			Find("TrackLOD").SendMessage("SetLOD", level);
			Assert.Equal(shown, string.Concat(new[] { "Stands", "Barriers", "Crowd", "Signs" }.Select(o => track.Find(o).gameObject.activeSelf ? "T" : "F")));
		}
		LineGauge gauge = Get<LineGauge>("Tachometer");
		// Values beyond the range pin the needle at -100 or 100. 2500 sits a quarter of the way,
		// (-50 - -100) / 200 = 0.25.
		foreach ((float value, float x) in new[] { (-500f, -100f), (2500f, -50f), (12000f, 100f) })
		{
			gauge.SetValue(value);
			Assert.Equal(x, gauge.needle.localPosition.x, 3);
		}
		VehicleStyle style = Get<VehicleStyle>("GarageCar");
		style.SetColor(Color.blue);
		Assert.Equal(Color.blue, style.bodyRenderer.materials[1].color);
		// With the alternative material, slot 0 turns white and slot 1 takes the colour, while the
		// main material keeps the earlier blue.
		style.useAlternativeMaterial = true;
		style.SetColor(Color.green);
		Assert.Equal(new[] { Color.white, Color.green }, style.bodyRenderer.materials.Select(m => m.color));
		Assert.Equal(Color.blue, style.mainMaterial.color);
		style.showScoop = true;
		style.SetAccessories();
		Assert.True(style.scoop.activeSelf && !style.wheelieBars.activeSelf);
		foreach ((bool sent, UIWidget.Pivot pivot) in new[] { (true, UIWidget.Pivot.TopRight), (false, UIWidget.Pivot.TopLeft) })
		{
			ChatBubble bubble = Object.Instantiate(FriendsListScreen.Instance.chatBubble).GetComponent<ChatBubble>();
			bubble.Instantiate("hello", sent);
			// "hello" yields a 220×60 background either way; only the label pivot changes, right
			// for sent and left for received.
			Assert.Equal(new[] { 220, 60 }, new[] { bubble.background.width, bubble.background.height });
			Assert.Equal(pivot, bubble.label.pivot);
		}
	}

	[Fact]
	public void TrackLampsFlickerRainSplashesAndZombiesVary()
	{
		// Seeding the random generator fixes which lamps start off (Lamp1 and Lamp3) and the
		// flicker sequence.
		UnityEngine.Random.seed = 1;
		Start();
		Light[] lamps = Enumerable.Range(1, 6).Select(i => Get<Light>("Lamp" + i)).ToArray();
		Assert.Equal("Lamp1,Lamp3", string.Join(",", lamps.Where(l => !l.enabled).Select(l => l.name)));
		float low = 2f, high = 0f;
		for (int i = 0; i < 500; i++)
		{
			Engine.Frame(0.02f);
			foreach (Light lamp in lamps)
			{
				// Each lamp's housing red channel tracks its light: 0.1 + intensity/2, capped at
				// 1. Disabled lamps stay at zero intensity.
				Assert.Equal(Mathf.Min(1f, 0.1f + lamp.intensity / 2f), lamp.transform.parent.GetComponent<Renderer>().material.color.r, 4);
				if (!lamp.enabled) Assert.Equal(0f, lamp.intensity);
				else { low = Mathf.Min(low, lamp.intensity); high = Mathf.Max(high, lamp.intensity); }
			}
		}
		// Over 500 frames the lit lamps flicker across the full 0 to 2 range.
		Assert.Equal(new[] { 0f, 2f }, new[] { low, high });
		Assert.Equal(new[] { 60f, 70f, 80f, 90f, 100f }, Get<ParticleEmitter>("Rain").particles.Select(p => p.energy));
		Assert.Equal(new[] { 100f, 120f, 140f }, Find("_RAIN").transform.Cast<Transform>().Select(t => t.position.z));
		foreach (string name in new[] { "Zombie1", "Zombie2" })
		{
			ZombieRandomizer zombie = Get<ZombieRandomizer>(name);
			Assert.Contains(zombie.baseMesh.GetComponent<Renderer>().material, zombie.materialList);
			Assert.Contains(zombie.baseMesh.GetComponent<SkinnedMeshRenderer>().sharedMesh, zombie.meshList);
		}
		// Zombie1 is mirrored on x.
		Assert.Equal(-1f, Find("Zombie1").transform.localScale.x);
		GameObject empty = new GameObject("Zombie3");
		empty.SetActive(false);
		ZombieRandomizer bare = empty.AddComponent<ZombieRandomizer>();
		bare.baseMesh = new GameObject("ZombieMesh");
		bare.baseMesh.AddComponent<SkinnedMeshRenderer>();
		// A randomizer with no materials or meshes logs "Error detected" when activated.
		Assert.Equal("Error detected", Log(() => empty.SetActive(true)).Trim());
	}

	[Fact]
	public void LoadingKeepsScreenAwakeAndReloadButtonLoadsItsScene()
	{
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
		Start();
		Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
		Assert.Equal("TrackWork", Application.loadedLevelName);
		Click("ReloadButton");
		// The reload button switches to the Loading scene, and one frame later TrackWork is loaded
		// again.
		Assert.Equal("Loading", Application.loadedLevelName);
		Engine.Frame(0.02f);
		Assert.Equal("TrackWork", Application.loadedLevelName);
	}
}
