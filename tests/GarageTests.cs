/*
 * Drives the garage screens (dyno, data log with clutch tuning, coin purchases) through scripted
 * UI commands, each followed by a simulated frame. The constructor records the current vehicle's
 * clutch lockup and timing before starting the scene, and Dispose writes them back to the first
 * vehicle and clears membership. Without that restore, edits such as the timer change in the
 * data-log test would carry into later tests. Most tests open a screen via Run, then fetch its
 * component with Screen and assert on its labels and state.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class GarageTests : IDisposable
{
	/// <summary>
	/// Clutch arrays captured before the scene starts, so Dispose can undo any tuning a test saves.
	/// </summary>
	readonly float[] lockup, timing;

	public GarageTests()
	{
		GameState.EnableChat = false;
		lockup = GameState.CurrentVehicle.GetClutchLockup();
		timing = GameState.CurrentVehicle.GetClutchTiming();
		Scenes.Start(7, "Alice");
		// One frame lets the freshly started scene run its startup before a test issues commands.
		Engine.Frame(0.02f);
	}

	public void Dispose()
	{
		Vehicle.Vehicles[0].SetClutchData(lockup, timing);
		GameState.IsMember = false;
	}

	/// <summary>
	/// Every command gets its own 0.02 s frame, so a second command sees the effects of the first.
	/// </summary>
	static void Run(params string[] lines)
	{
		foreach (string line in lines)
		{
			Program.Run(line, out _);
			Engine.Frame(0.02f);
		}
	}

	static T Screen<T>(string name) where T : Component
	{
		// First throws when no screen has that name, so a mistyped name fails the test rather than
		// returning null.
		return UIController.Instance.screens.First(s => s.name == name).GetComponent<T>();
	}

	[Fact]
	public void DynoRunShowsTheVehiclesResults()
	{
		GameState.DynoBalance = 2;
		GameState.IsMember = true;
		Run("DynoButton OnClick");
		DynoRoomScreen dyno = Screen<DynoRoomScreen>("Dyno");
		// Loading the dyno places the car so its rear wheel contact sits on the roller, within
		// 0.0001 units.
		Assert.True(Vector3.Distance(dyno.vehicle.transform.Find("RearWheelContact").position, dyno.rollerContact.position) < 1e-4f);
		Assert.Equal(new[] { "80 Gold", "160 Gold", "240 Gold" }, new[] { dyno.option1Cost.text, dyno.option2Cost.text, dyno.option3Cost.text });
		Assert.True(dyno.startButton.activeInHierarchy);
		Vector3 at = dyno.vehicle.transform.position;

		// Two clicks with a balance of 2 cost only one run, since the second click comes while the
		// run is already under way.
		Run("StartButton OnClick", "StartButton OnClick");
		Assert.Equal(1, GameState.DynoBalance);
		// The results panel stays hidden at 9.5 s and appears by 10.5 s; the car ends where it
		// started.
		Engine.Advance(9.5f);
		Assert.False(dyno.results.activeSelf);
		Engine.Advance(1f);
		Assert.True(dyno.results.activeSelf);
		Assert.Equal("You have 1 runs left.", dyno.runsLeft.text);
		Assert.Equal(at, dyno.vehicle.transform.position);
		DynometerResults expected = dyno.dynometer.Calculate(1f, 1f, 0, 0f, Vector2.zero);
		float[] values = { expected.MaxHP.y, expected.MaxTQ.y, expected.AverageHP, expected.AverageTQ };
		UILabel[] labels = { dyno.maxHP, dyno.maxTQ, dyno.avgHP, dyno.avgTQ };
		// Each label may differ from the recomputed figure by 0.5% plus one unit. For example, 200
		// allows 198 to 202.
		for (int i = 0; i < 4; i++)
			Assert.InRange(float.Parse(labels[i].text), values[i] * 0.995f - 1f, values[i] * 1.005f + 1f);

		// With no runs left, RunNow must not force full throttle.
		GameState.DynoBalance = 0;
		Run("Dyno RunNow");
		Assert.False(dyno.vehicle.GetComponent<AxisCarController>().fullThrottleOverride);
	}

	[Fact]
	public void BuyRunsSpendsGoldElseOpensBuyCoins()
	{
		GameState.DynoBalance = 0;
		GameState.IsMember = false;
		GameState.Gold = 250;
		Run("DynoButton OnClick");
		DynoRoomScreen dyno = Screen<DynoRoomScreen>("Dyno");
		Assert.False(dyno.startButton.activeSelf);
		Run("BuyOption2 OnClick");
		// 250 gold and option 2 leave 50 runs and 50 gold, so 200 gold was spent.
		Assert.Equal((50, 50), (GameState.DynoBalance, GameState.Gold));
		Assert.Equal("Runs added! Thanks!", UIController.Instance.messageLabel.text);
		Assert.True(dyno.startButton.activeSelf);
		Assert.False(dyno.buyRunsScreen.activeSelf);

		// Option 1 with only 50 gold changes nothing and opens the BuyCoins screen with a message.
		Run("Dyno BuyOption1");
		Assert.Equal((50, 50), (GameState.DynoBalance, GameState.Gold));
		Assert.True(GameObject.Find("BuyCoins").activeSelf);
		Assert.Equal("You don't have enough gold. You can purchase some here.", UIController.Instance.messageLabel.text);
	}

	[Fact]
	public void DataLogShowsLastRunAndEditsOneTimer()
	{
		// Builds 100 CSV rows "time,throttle,slip,x" with time i·0.02 and slip i/100. Row 100 is
		// "2.00,1.000,1.00,0.5".
		GameState.LastDataLog = Enumerable.Range(1, 100).Select(i => (i * 0.02f).ToString("0.00") + ",1.000," + (i / 100f).ToString("0.00") + ",0.5").ToList();
		Run("DataLogButton OnClick");
		DataLoggerScreen log = Screen<DataLoggerScreen>("DataLog");
		Assert.Equal(100, log.slip.pointValues.Count);
		// The slip graph plots row number against slip, so the last point is (100, 1) rather than
		// the time 2.00.
		Assert.Equal(new Vector2(100f, 1f), log.slip.pointValues[99]);
		Assert.All(log.throttle.pointValues, p => Assert.Equal(1f, p.y));
		Assert.Equal(20, log.graph.xAxis.axisLabels.Count);
		Assert.Equal("0.02", log.graph.xAxis.axisLabels[0]);

		Run("ToggleButton OnClick");
		Assert.Equal("Data Log", log.toggleText.text);
		Assert.True(log.clutchTuning.activeSelf && !log.slipGraphHolder.activeSelf);
		ClutchTimerSettings[] panels = log.currentTimerModifiers.Select(g => g.GetComponent<ClutchTimerSettings>()).ToArray();
		Assert.Equal(Enumerable.Range(1, 6).Select(i => "Timer " + i), panels.Select(p => p.timerTitle.text));
		// The second timer starts at lockup 0.22 and timing 0.60.
		Assert.Equal(("0.22", "0.60"), (panels[1].lockup.text, panels[1].timing.text));

		Run("TimersPanel/1/ModifyButton OnClick");
		Assert.Equal((0.22f, 0.6f), ((float)Math.Round(log.changeTimerLockup.Value, 3), (float)Math.Round(log.changeTimerTiming.Value, 3)));
		// One step up on lockup and one down on timing move them by 0.01, to 0.23 and 0.59, once
		// Done saves them.
		Run("LockupSlider/Increase OnClick", "TimingSlider/Decrease OnClick", "DoneButton OnClick");
		float[] saved = GameState.CurrentVehicle.GetClutchLockup();
		Assert.Equal(new[] { 0.18, 0.23, 0.35, 1, 1, 1 }, saved.Select(v => Math.Round(v, 3)));
		Assert.Equal(new[] { 0, 0.59, 1, 2.7, 3.5, 4 }, GameState.CurrentVehicle.GetClutchTiming().Select(v => Math.Round(v, 3)));
		// A fresh vehicle reloaded from saved user data must match, proving the edit was
		// persisted, not only kept in memory.
		Vehicle reread = new Vehicle("Vehicle1", "", 1f, 1f, "", 0, false, new int[0]);
		reread.LoadUserData("Vehicle1");
		Assert.Equal(saved, reread.GetClutchLockup());
		Assert.Equal("0.23", log.currentTimerModifiers[1].GetComponent<ClutchTimerSettings>().lockup.text);
		Assert.Equal(saved[1], log.clutchTimers.pointValues[1].y);

		Run("ToggleButton OnClick");
		Assert.Equal("Clutch Setup", log.toggleText.text);
		Assert.True(log.slipGraphHolder.activeSelf && !log.clutchTuning.activeSelf);
		Run("CloseButton OnClick");
		Assert.NotNull(GameObject.Find("Main"));
	}

	[Fact]
	public void FourTimerPanelsShareTheWidth()
	{
		GameState.CurrentVehicle.SetClutchData(new[] { 0.2f, 0.4f, 0.6f, 1f }, new[] { 0f, 1f, 2f, 3f });
		Run("DataLogButton OnClick", "ToggleButton OnClick");
		// Four panels sit 232.5 apart and centred on zero: ±116.25 and ±348.75.
		Assert.Equal(new[] { -348.75f, -116.25f, 116.25f, 348.75f }, Screen<DataLoggerScreen>("DataLog").currentTimerModifiers.Select(g => g.transform.localPosition.x));
	}

	[Fact]
	public void Bezier2DRunsFromFirstToLastControlPoint()
	{
		double[] p = new double[10];
		// Control points (0,0), (1,2), (3,1) with 5 samples fill p with x,y pairs. The middle
		// sample (t = 0.5) is 0.25·P0 + 0.5·P1 + 0.25·P2 = (1.25, 1.25).
		Screen<DataLoggerScreen>("DataLog").Bezier2D(new double[] { 0, 0, 1, 2, 3, 1 }, 5, ref p);
		Assert.Equal(new[] { 0, 0, 1.25, 1.25, 3, 1 }, new[] { p[0], p[1], p[4], p[5], p[8], p[9] }.Select(v => Math.Round(v, 6)));
	}

	[Fact]
	public void TuningSliderMapsStepsAndFills()
	{
		Run("DataLogButton OnClick", "ToggleButton OnClick", "TimersPanel/0/ModifyButton OnClick");
		TuningSlider slider = GameObject.Find("TimingSlider").GetComponent<TuningSlider>();
		// Half travel maps to 2.5 with a fill width of 150. Two increases and one decrease are a
		// net single step, giving 2.51 and 151.
		slider.mySlider.value = 0.5f;
		Assert.Equal(2.5f, slider.Value, 4);
		Assert.Equal(("2.50", 150), (slider.valueLabel.text, slider.fillTexture.width));
		Run("TimingSlider/Increase OnClick", "TimingSlider/Increase OnClick", "TimingSlider/Decrease OnClick");
		Assert.Equal("2.51", slider.valueLabel.text);
		Assert.Equal(151, slider.fillTexture.width);
	}

	/// <summary>
	/// 0.12345 shows "0.123" under a three-place format, but "0.1200" under four places, so the
	/// value is first rounded to two places.
	/// </summary>
	[Theory]
	[InlineData("0.000", "0.123")]
	[InlineData("0.0000", "0.1200")]
	public void TuningSliderLabelRoundsToTwoPlacesUnlessThree(string format, string shown)
	{
		TuningSlider slider = Screen<DataLoggerScreen>("DataLog").changeTimerLockup;
		slider.labelFormat = format;
		slider.mySlider.value = 0.12345f;
		Assert.Equal(shown, slider.valueLabel.text);
	}

	[Fact]
	public void PurchasesFailUnlessTheTestCompletesOne()
	{
		GameState.Gold = GameState.Cash = 0;
		GameState.IsMember = false;
		GameState.EnableAds = true;
		// Without CompleteNextPurchaseForTest the purchase fails and gold stays 0.
		Run("ReloadButton OnClick", "BuyCoinsButton OnClick", "PurchaseButton1 OnClick");
		UIController ui = UIController.Instance;
		Assert.Equal("The purchase failed.", ui.messageLabel.text);
		Assert.Equal(0, GameState.Gold);

		PurchaseButton membership = GameObject.Find("BuyCoins").GetComponentsInChildren<PurchaseButton>().First(b => b.itemID.EndsWith(".membership"));
		Unibiller.CompleteNextPurchaseForTest();
		Run(membership.name + " OnClick");
		// Completing the membership purchase grants 100 gold, sets membership, turns ads off and
		// hides the member prompt.
		Assert.Equal((100, 0, true, false), (GameState.Gold, GameState.Cash, GameState.IsMember, GameState.EnableAds));
		Assert.False(ui.memberPrompt.activeSelf);
		Assert.Equal("Purchase complete. Thank you!", ui.messageLabel.text);

		Unibiller.CompleteNextPurchaseForTest();
		// An unknown item leaves gold unchanged and the wait box still showing.
		UnibillProxy.Instance.PurchaseItem("unknown.item");
		Assert.Equal(100, GameState.Gold);
		Assert.True(ui.waitBox.activeSelf);
	}

	/// <summary>
	/// Rows: a plain item costing 500 takes cash (1000→500). A members-only item for a non-member
	/// takes gold instead (10→5). A member pays cash. A cost of 501 against cash 100 is refused
	/// with balances untouched.
	/// </summary>
	[Theory]
	[InlineData(1000, 10, false, false, 500, PurchaseStatus.COMPLETE, 500, 10)]
	[InlineData(1000, 10, false, true, 500, PurchaseStatus.COMPLETE, 1000, 5)]
	[InlineData(1000, 10, true, true, 500, PurchaseStatus.COMPLETE, 500, 10)]
	[InlineData(100, 5, false, false, 501, PurchaseStatus.INSUFFICIENT_FUNDS, 100, 5)]
	public void ItemPaysCashElseGold(int cash, int gold, bool member, bool membersOnly, int cost, PurchaseStatus status, int cashAfter, int goldAfter)
	{
		GameState.Cash = cash;
		GameState.Gold = gold;
		GameState.IsMember = member;
		Assert.Equal(status, Purchase.Item(cost, membersOnly));
		Assert.Equal((cashAfter, goldAfter), (GameState.Cash, GameState.Gold));
	}
}
