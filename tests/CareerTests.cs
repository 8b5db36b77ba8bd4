/*
 * Drives career mode the way a player would. Text commands passed to Program.Run press buttons by
 * object path, and Engine.Frame or Engine.Advance moves game time; the tests then read the
 * screens, GameState and the race data log. Open sets the shared static state that most tests
 * start from (chat off and a chosen career progress), starts the scene for player 7 and opens the
 * race-group screen. The clutch, spin-light, note, tip and filter tests call those classes
 * directly instead.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class CareerTests
{
	static void Open(int progress)
	{
		GameState.EnableChat = false;
		GameState.CareerProgress = progress;
		Scenes.Start(7, "Alice");
		Engine.Frame(0.02f);
		Run("RaceButton OnClick");
	}

	/// <summary>
	/// Each command is followed by one 0.02 s frame, so the handler's effects are in place before
	/// the next assertion reads them.
	/// </summary>
	static void Run(string line)
	{
		Program.Run(line, out _);
		Engine.Frame(0.02f);
	}

	[Theory]
	[InlineData(9, 1)]
	public void GroupsFillSevenPanelsLockedPastProgress(int progress, int unlocked)
	{
		Open(progress);
		RaceGroupDisplay[] panels = GameObject.Find("GroupGrid").GetComponentsInChildren<RaceGroupDisplay>();
		Assert.Equal(new[] { "City Championship", "County Championship", "State Championship", "Regional Championship", "National Championship", "World Championship", "The After Party" }, panels.Select(p => p.name.text));
		Assert.Equal(RaceGroup.Groups.Select(g => g.description), panels.Select(p => p.description.text));
		Assert.Equal(RaceGroup.Groups.Select(g => g.background), panels.Select(p => p.background.mainTexture.name));
		// Panel i is locked exactly when i >= unlocked; with progress 9 only the first group, City
		// Championship, is open.
		Assert.Equal(Enumerable.Range(0, 7).Select(i => i >= unlocked), panels.Select(p => p.lockedScreen.activeSelf));
	}

	[Theory]
	[InlineData(5, 0, 1, 9, 4)]
	[InlineData(1, 0, 1, 9, 0)]
	[InlineData(12, 0, 1, 9, 0)]
	public void GoRacingListsGroupRacesAtNextRace(int progress, int group, int firstId, int count, int shown)
	{
		Open(progress);
		Run("GroupGrid/" + group + "/GoRacingButton OnClick");
		Assert.Null(GameObject.Find("GroupList"));
		UIGrid grid = GameObject.Find("RaceGrid").GetComponent<UIGrid>();
		Assert.Equal(Enumerable.Range(firstId, count), grid.GetComponentsInChildren<RaceLine>().Select(l => l.race.id));
		// The grid is scrolled down by shown rows. With progress 5, group 0 is scrolled four cell
		// heights, while progress 1 and progress 12 leave it at the top.
		Assert.Equal(shown * grid.cellHeight, grid.transform.localPosition.y);
	}

	[Theory]
	[InlineData(0, "The Professor", "$1,475", "Bracket", "9.928")]
	[InlineData(1, "Ghost", "$1,550", "Heads Up", "")]
	public void RaceLineShowsRaceAndStartsIt(int line, string opponent, string wager, string type, string dial)
	{
		Open(18);
		Run("GroupGrid/2/GoRacingButton OnClick");
		RaceLine raceLine = GameObject.Find("RaceGrid").transform.GetChild(line).GetComponent<RaceLine>();
		Assert.Equal(new[] { opponent, wager, type, dial }, new[] { raceLine.name.text, raceLine.wager.text, raceLine.type.text, raceLine.dial.text });

		// Seeding makes the opponent drawn at the start repeatable. A bracket race must use the
		// fixed 9.928 dial-in, and a heads-up race must get a minimum opponent power between the
		// player's power and 5 % above it.
		UnityEngine.Random.seed = 3;
		Run("RaceGrid/" + line + "/StartButton OnClick");
		Race race = GameState.currentRace;
		Assert.Same(raceLine.race, race);
		float power = GameState.CurrentVehicle.TotalPower;
		if (race.isBracket) Assert.Equal(9.928f, race.opponentDialIn);
		else Assert.InRange(race.opponentPowerMin, power, power * 1.05f);
		Assert.True(GameState.IsBusy());
		Assert.Equal(RaceTiming.Instance.lanePositionsX[RaceTiming.Instance.playerLaneIndex], GameObject.Find("PlayerCar").transform.position.x, 1);
		// GameState is static, so the busy flag set by starting the race is cleared here, or the
		// next test would begin busy.
		GameState.NotBusy();
	}

	static List<string> RunRace(int group, int line)
	{
		Run("RaceButton OnClick");
		Run("GroupGrid/" + group + "/GoRacingButton OnClick");
		// A data log is only set when a run finishes. Clearing it first lets the loop below spot
		// the end of this run, and the 60 s Time.time cap stops the loop if no log ever arrives.
		GameState.LastDataLog = null;
		Run("RaceGrid/" + line + "/StartButton OnClick");
		while (GameState.LastDataLog == null && Time.time < 60f) Engine.Frame(0.02f);
		return GameState.LastDataLog;
	}

	[Fact]
	public void RaceRunSpinsSlidesAndStopsAtQuarterMile()
	{
		Open(1);
		Run("GroupGrid/0/GoRacingButton OnClick");
		UnityEngine.Random.seed = 1;
		GameState.LastDataLog = null;
		// All lights start black, so every colour collected in the loop comes from this run.
		foreach (UITexture light in UIController.Instance.spinLights) light.color = Color.black;
		Run("RaceGrid/0/StartButton OnClick");
		Transform car = GameObject.Find("PlayerCar").transform;
		float laneX = RaceTiming.Instance.lanePositionsX[RaceTiming.Instance.playerLaneIndex];
		HashSet<Color> colours = new HashSet<Color>();
		float drift = 0f;
		while (GameState.LastDataLog == null && Time.time < 30f)
		{
			Engine.Frame(0.02f);
			colours.Add(UIController.Instance.spinLights[2].color);
			drift = Mathf.Max(drift, Mathf.Abs(car.position.x - laneX));
		}
		// 1320 feet is a quarter mile, so the run must stop between the quarter mile and ten units
		// past it.
		Assert.InRange(RaceTiming.Instance.PlayerDistance(), 1320f, 1330f);
		Assert.Contains(Color.green, colours);
		Assert.Contains(Color.white, colours);
		Assert.Contains(Color.red, colours);
		Assert.InRange(drift, 0.2f, 2.5f);

		List<string> log = GameState.LastDataLog;
		int rows = log.Count;
		Engine.Advance(3f);
		// Three more seconds after the finish add no rows, so logging has stopped at the finish.
		Assert.Equal(rows, GameState.LastDataLog.Count);
		Assert.All(new[] { "Canopy1", "Canopy2" }, n => Assert.InRange(GameObject.Find(n).transform.localScale.x, 10f, 16f));

		// Run 2 logs only its own rows, from the clutch table edited between the runs.
		Assert.Equal("0.181", log[0].Split(',')[3]);
		Run("GarageButton OnClick");
		Run("DataLogButton OnClick");
		Run("ToggleButton OnClick");
		Run("TimersPanel/1/ModifyButton OnClick");
		Run("LockupSlider/Increase OnClick");
		Run("TimingSlider/Decrease OnClick");
		Run("DoneButton OnClick");
		List<string> log2 = RunRace(0, 0);
		Assert.NotSame(log, log2);
		// The first list still has its old row count, so run 2 logged into a new list rather than
		// appending to run 1's.
		Assert.Equal(rows, log.Count);
		// Column 0 of every row is its time, counted in 0.02 s frames from the first row: row 0
		// reads 0.02 and row 4 reads 0.10.
		Assert.All(new[] { log, log2 }, l => Assert.All(l.Select((row, i) => (row.Split(','), i)), r => Assert.Equal(((r.i + 1) * 0.02f).ToString("0.00"), r.Item1[0])));
		Assert.All(log2, row => Assert.Equal(4, row.Split(',').Length));
		Assert.Equal("1.000", log2[5].Split(',')[1]);
		Assert.Equal("0.182", log2[0].Split(',')[3]);
		// Vehicle.Vehicles is static, and the garage edits above changed vehicle 0's clutch table,
		// so a fixed table is written back for later tests.
		Vehicle.Vehicles[0].SetClutchData(new[] { 0.18f, 0.22f, 0.35f, 1f, 1f, 1f }, new[] { 0f, 0.6f, 1f, 2.7f, 3.5f, 4f });
	}

	[Theory]
	[InlineData(9, 0, 8, 9, true, 10, 2)]
	[InlineData(12, 0, 2, 3, true, 12, 2)]
	[InlineData(18, 2, 0, 18, false, 18, 3)]
	public void CareerRunPaysAWinAndAdvancesOnTheNextRace(int progress, int group, int line, int raceId, bool won, int progressAfter, int unlocked)
	{
		Open(progress);
		int cash = GameState.Cash;
		RunRace(group, line);
		Race race = GameState.currentRace;
		Assert.Equal(raceId, race.id);
		Assert.Equal(cash + (won ? race.payout : 0), GameState.Cash);
		Assert.Equal(progressAfter, GameState.CareerProgress);
		Assert.StartsWith(won ? "You won against " + race.opponentName : "You lost", UIController.Instance.messageLabel.text);
		Assert.True(UIController.Instance.messageCloseButton.activeSelf);
		Assert.False(GameState.IsBusy());

		Run("RaceButton OnClick");
		Assert.Null(GameObject.Find("RaceList"));
		RaceGroupDisplay[] panels = GameObject.Find("GroupGrid").GetComponentsInChildren<RaceGroupDisplay>();
		Assert.Equal(Enumerable.Range(0, 7).Select(i => i >= unlocked), panels.Select(p => p.lockedScreen.activeSelf));
	}

	[Theory]
	[InlineData("lockup", 0f, 0.18f)]
	[InlineData("lockup", 0.3f, 0.2f)]
	[InlineData("lockup", 9f, 1f)]
	[InlineData("speed", 0f, 0.15f)]
	[InlineData("speed", 50f, 0.22576f)]
	[InlineData("speed", 400f, 1f)]
	[InlineData("track", 0f, 0.3f)]
	[InlineData("track", 247.5f, 0.45f)]
	[InlineData("track", 2000f, 1f)]
	public void ClutchInterpolatesLockupAndGrip(string table, float at, float expected)
	{
		ClutchDynamics clutch = new GameObject("Clutch").AddComponent<ClutchDynamics>();
		// trackGrip is private, so reflection sets eight entries from 0.3 to 1.0 before the
		// lookups.
		typeof(ClutchDynamics).GetField("trackGrip", BindingFlags.NonPublic | BindingFlags.Instance)
			.SetValue(clutch, new[] { 0.3f, 0.4f, 0.5f, 0.6f, 0.7f, 0.8f, 0.9f, 1f });
		// The expected values follow linear interpolation with clamping. Lockup at 0.3 s gives
		// 0.20, halfway between 0.18 at 0 s and 0.22 at 0.6 s. Track at 247.5 gives 0.45, halfway
		// between 0.4 and 0.5. Inputs past the end give the last entry, 1.
		float value = table == "lockup" ? clutch.CurrentLockupPercentage(at)
			: table == "speed" ? clutch.CurrentSpeedGrip(at) : clutch.CurrentTrackGripPercentage(at);
		Assert.Equal(expected, value, 4);
	}

	[Theory]
	[InlineData(1.5f, 0f, 1f, 0f)]
	[InlineData(1.6f, 1f, 1f, 1f)]
	[InlineData(2.2f, 1f, 0f, 0f)]
	public void SpinLightsByThreshold(float severity, float r, float g, float b)
	{
		GameState.EnableChat = false;
		Scenes.Start(7, "Alice");
		foreach (UITexture light in UIController.Instance.spinLights) light.color = Color.black;
		GameObject.Find("PlayerCar").GetComponent<ClutchDynamics>().SetSpinLights(severity);
		// Severity 1.5 turns every light green, 1.6 white and 2.2 red.
		Assert.All(UIController.Instance.spinLights, light => Assert.Equal(new Color(r, g, b), light.color));
	}

	[Theory]
	[InlineData("hiredGUN", "Hiredgun")]
	[InlineData("Nope", null)]
	public void GetNoteIgnoresCase(string name, string found)
	{
		// The lookup ignores case; an unknown name gives null.
		Assert.Equal(found, RaceNote.GetNote(name)?.name);
	}

	[Fact]
	public void RandomTipIsOneOfSix()
	{
		UnityEngine.Random.seed = 5;
		// With seed 5, 300 draws reach all six tips, and every tip begins with "Tip: ".
		string[] tips = Enumerable.Range(0, 300).Select(i => RaceNote.RandomTip).ToArray();
		Assert.Equal(6, tips.Distinct().Count());
		Assert.All(tips, tip => Assert.StartsWith("Tip: ", tip));
	}

	[Theory]
	[InlineData("1, ,", ",4", 1, true)]
	[InlineData("1, ,", ",4", 3, false)]
	[InlineData("1, ,", ",4", 0, false)]
	[InlineData("", "", 0, true)]
	public void FilterNeedsMustHavesAndNoCannotHaves(string mustHaves, string cannotHaves, int vehicle, bool matches)
	{
		RaceFilter filter = new RaceFilter();
		filter.SetMustHaves(mustHaves);
		filter.SetCannotHaves(cannotHaves);
		// With must-haves "1, ," and cannot-haves ",4", vehicle 1 matches but vehicles 3 and 0 do
		// not; empty lists match vehicle 0.
		Assert.Equal(matches, filter.VehicleMatches(Vehicle.Vehicles[vehicle]));
	}
}
