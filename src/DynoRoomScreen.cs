/*
 * Runs a simulated dyno pull for the player's current vehicle and shows the power results.
 * Enabling the object calls ShowDyno, which replaces any previous vehicle with a fresh one from
 * Resources, sets it up for the dyno and pins its rear wheel onto the rollers. RunNow spends a run
 * and starts a full-throttle pull with heavy angular drag. FixedUpdate eases that drag down, and
 * Update ends the pull once drivetrain rpm passes maxRPM. After resultsDelay seconds of real time,
 * ShowResults turns the vehicle's tune into multipliers for Dynometer.Calculate and fills the four
 * result labels. The started and runComplete flags keep a new run from starting until the results
 * have been shown.
 */
using UnityEngine;

public class DynoRoomScreen : MonoBehaviour {

	public UILabel maxHP, maxTQ, avgHP, avgTQ;
	public UILabel runsLeft;
	public int currentPowerAdder = 1;
	/// <summary>
	/// Prices in gold for options 0..2; optionCostsMembers replaces these when GameState.IsMember,
	/// both for the labels in ShowDyno and for the charge in BuyOption.
	/// </summary>
	public int[] optionCosts = new int[3] { 100, 200, 300 };
	public int[] optionCostsMembers = new int[3] { 80, 160, 240 };
	/// <summary>
	/// Drag set at run start; FixedUpdate then moves it toward leastAngularDrag by a Lerp factor of
	/// dragDamping each physics step, e.g. 50 toward 5 with damping 0.2 gives 41, then 33.8; with
	/// damping 1 it reaches the floor in one step.
	/// </summary>
	public float maxAngularDrag = 50f;
	public float leastAngularDrag;
	public float dragDamping = 1f;
	
	public Dynometer dynometer;
	
	public Transform rollerContact;
	
	public GameObject results;
	public GameObject dynoRoom;
	public GameObject graph;
	public GameObject startButton, buyRunsScreen;
	
	public UILabel option1Cost, option2Cost, option3Cost;
	
	/// <summary>
	/// Run state: both false is idle, started is a pull in progress, runComplete is waiting for
	/// results; only idle accepts RunNow.
	/// </summary>
	private bool started = false;
	private bool runComplete = false;
	private float runCompleteTime;
	/// <summary>
	/// Measured against Time.realtimeSinceStartup, so the wait is not scaled by Time.timeScale.
	/// </summary>
	public float resultsDelay = 3f;
	private Rigidbody vehicleRigidbody;
	public GameObject vehicle;
	private AxisCarController carController;
	private Drivetrain carDrivetrain;
	private SoundController carSounds;

	// Use this for initialization
	void Start () {

	}
	
	/// <summary>
	/// Every enable rebuilds the room and vehicle from current GameState.
	/// </summary>
	void OnEnable()
	{
		ShowDyno();
	}

	
	void FixedUpdate()
	{
		// Only reduces drag during a pull, and never below leastAngularDrag.
		if (this.started && vehicleRigidbody.angularDrag > leastAngularDrag)
		{			
			vehicleRigidbody.angularDrag = Mathf.Lerp(vehicleRigidbody.angularDrag, leastAngularDrag, dragDamping);
		}
	}
	
	void Update()
	{	
		// The pull ends when rpm exceeds the drivetrain's maxRPM, which ShowDyno sets to 11500;
		// throttle is released, the clutch opened and drag cleared, and the end time is stamped
		// for the results delay.
		if (this.started && this.carDrivetrain.rpm > this.carDrivetrain.maxRPM)
		{
			Debug.Log("Stopping run...");
			
			this.carController.fullThrottleOverride = false;
			this.carController.clutchDisengaged = true;
			vehicleRigidbody.angularDrag = 0f;
			this.started = false;
			this.runComplete = true;
			this.runCompleteTime = Time.realtimeSinceStartup;
		}
		
		// Fires once per run, because runComplete is cleared right after ShowResults.
		if (this.runComplete && Time.realtimeSinceStartup > (this.runCompleteTime + this.resultsDelay))
		{
			Debug.Log("Showing results...");
			ShowResults();
			this.runComplete = false;
			this.started = false;
		}
	}
	
	public void RunNow()
	{
		// Needs a positive run balance and no pull or pending results; GameState.SpendDyno is
		// reached only when all three hold.
		if (GameState.DynoBalance > 0 && !this.started && !this.runComplete)
		{
			Debug.Log("Running");
			
			this.started = true;
			vehicleRigidbody.angularDrag = maxAngularDrag;
			this.carController.clutchDisengaged = false;
			this.carController.fullThrottleOverride = true;
			GameState.SpendDyno();
		}
	}
	
	public void BuyOption1()
	{
		// Option indexes 0, 1 and 2 add 20, 50 and 100 runs.
		BuyOption(0, 20);
	}
	
	public void BuyOption2()
	{
		BuyOption(1, 50);
	}
	
	public void BuyOption3()
	{
		BuyOption(2, 100);
	}
	
	/// <summary>
	/// option indexes both cost arrays (0..2); runs is the number of dyno runs added on success.
	/// Any status other than COMPLETE is treated as too little gold.
	/// </summary>
	private void BuyOption(int option, int runs)
	{
		int cost = this.optionCosts[option];
		
		if (GameState.IsMember)
		{
			cost = this.optionCostsMembers[option];
		}
		
		PurchaseStatus status = Purchase.ItemForGold(cost);
		
		if (status == PurchaseStatus.COMPLETE)
		{
			GameState.AddDynoRuns(runs);
			// With runs available again, swap the buy panel for the start button, as ShowDyno does
			// when the balance is positive.
			startButton.SetActive(true);
			buyRunsScreen.SetActive(false);
			
			UIController.Instance.PopMessage("Runs added! Thanks!", true);
		}
		else
		{
			UIController.Instance.ShowScreen("BuyCoins");
			UIController.Instance.PopMessage("You don't have enough gold. You can purchase some here.", true);
		}
	}
	
	public void ShowDyno()
	{		
		results.SetActive(false);
		graph.SetActive(false);
		this.started = false;
		
		Debug.Log("Showing dyno");
		
		UIController.Instance.onDyno = true;
		
		if (GameState.IsMember)
		{
			this.option1Cost.text = this.optionCostsMembers[0].ToString() + " Gold";
			this.option2Cost.text = this.optionCostsMembers[1].ToString() + " Gold";
			this.option3Cost.text = this.optionCostsMembers[2].ToString() + " Gold";
		}
		else
		{			
			this.option1Cost.text = this.optionCosts[0].ToString() + " Gold";
			this.option2Cost.text = this.optionCosts[1].ToString() + " Gold";
			this.option3Cost.text = this.optionCosts[2].ToString() + " Gold";
		}
		
		// Start button when runs remain, otherwise the purchase panel.
		if (GameState.DynoBalance > 0)
		{
			startButton.SetActive(true);
			buyRunsScreen.SetActive(false);
		} 
		else 
		{
			startButton.SetActive(false);
			buyRunsScreen.SetActive(true);
		}
		
		// Load up our vehicle
		
		if (this.vehicle != null)
		{
			// Removes the previous vehicle so each ShowDyno leaves one instance.
			GameObject.Destroy(vehicle);
			this.vehicle = null;
		}
		
		// The vehicle comes from Resources by its resourceName; the prefab must have
		// AxisCarController, MobileCarControllerProxy, SoundController, Drivetrain,
		// VehicleStyle and a "RearWheelContact" child, or the lines below throw.
		vehicle = (GameObject) Instantiate (Resources.Load (GameState.CurrentVehicle.resourceName));
		this.vehicleRigidbody = vehicle.GetComponent<Rigidbody>();
		Vehicle vehicleBase = Vehicle.GetByResourceName(GameState.CurrentVehicle.resourceName);
		
		Debug.Log ("OT: " + vehicleBase.OptimalTiming ().ToString());
		Debug.Log ("OFR: " + vehicleBase.OptimalFuelRate().ToString());
		
		carController = vehicle.GetComponent<AxisCarController> ();
		MobileCarControllerProxy proxy = vehicle.GetComponent<MobileCarControllerProxy> ();
		// Dyno input settings: a throttle floor of 0.3 and smoothed input, with the proxy told it
		// is on the dyno.
		carController.minThrottle = 0.3f;
		carController.throttleTime = 100f;
		carController.smoothInput = true;
		proxy.isDyno = true;
		
		carSounds = vehicle.GetComponent<SoundController>();
		carSounds.engineThrottlePitchFactor = 0.7f;
		
		carDrivetrain = vehicle.GetComponent<Drivetrain>();
		// This is the limit Update compares rpm against to end the pull.
		carDrivetrain.maxRPM = 11500f;
		
		vehicle.transform.parent = this.dynoRoom.transform;
		vehicle.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
		
		// Re-load vehicle data, just in case
		
		GameState.CurrentVehicle.LoadUserData(GameState.CurrentVehicleResourceId);
		
		VehicleStyle style = vehicle.GetComponent<VehicleStyle>();
		style.showScoop = GameState.CurrentVehicle.hasBlower;
		style.showWheelieBars = GameState.CurrentVehicle.hasWheelieBar;

		style.SetAccessories();
		
		Transform rearWheelContact = vehicle.transform.FindChild("RearWheelContact");
		// Adds the offset from the wheel contact to the roller contact, e.g. roller (0,1,5) minus
		// wheel (2,1.5,3) moves the car by (-2,-0.5,2), so the wheel sits exactly on the roller.
		vehicle.transform.position =  vehicle.transform.position + (rollerContact.position - rearWheelContact.position);
		
		// Hold the vehicle in place on the rollers
		vehicle.transform.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationY;
		
		results.SetActive (false);
		dynoRoom.SetActive (true);		
		
		// Pauses or unpauses all audio through the global listener.
		if (GameState.EnableSound)
		{
			AudioListener.pause = false;
		}
		else
		{
			AudioListener.pause = true;
		}
		
		Debug.Log("Done");
	}
	
	private void ShowResults()
	{
		this.runsLeft.text = "You have " + GameState.DynoBalance.ToString() + " runs left.";
		this.results.SetActive(true);
		dynoRoom.SetActive (false);
		graph.SetActive (true);
		 
		// Graph range is the vehicle's rev limit plus 1200, truncated to int.
		this.dynometer.maxRPM = (int)(GameState.CurrentVehicle.MaxRevs() + 1200f);
		// Tuned power relative to base power; the adder stage's share is taken off below.
		float powerMultiplier = GameState.CurrentVehicle.TotalPowerTuned / GameState.CurrentVehicle.basePower;
		// 0 for any PowerAdder string other than the three listed; 1 Blown, 2 Turbo, 3 Nitrous.
		int adderTypeIndex = 0;
		
		if (GameState.CurrentVehicle.PowerAdder == "Blown")
		{
			adderTypeIndex = 1;
		}
		else if (GameState.CurrentVehicle.PowerAdder == "Turbo")
		{
			adderTypeIndex = 2;
		}
		else if (GameState.CurrentVehicle.PowerAdder == "Nitrous")
		{
			adderTypeIndex = 3;
		}
		
		float adderMultiplier = 0f;
		
		// Stages outside 1..4 leave the multiplier at 0.
		switch (GameState.CurrentVehicle.powerAdderStage)
		{
			case 1: adderMultiplier = 0.4f; break;
			case 2: adderMultiplier = 0.7f; break;
			case 3: adderMultiplier = 0.9f; break;
			case 4: adderMultiplier = 1.0f; break;
		}

		float fuelTune = GameState.CurrentVehicle.FuelTunePercentage();
		// Half the stage multiplier is removed, e.g. 1.5 with stage 2 (0.7) becomes 1.15.
		powerMultiplier = powerMultiplier - (adderMultiplier / 2f);
		
		Debug.Log ("PA Stage: " + GameState.CurrentVehicle.powerAdderStage);
		Debug.Log ("PA: " + GameState.CurrentVehicle.PowerAdder);
		Debug.Log ("Base power: " + GameState.CurrentVehicle.basePower);
		Debug.Log ("Total power: " + GameState.CurrentVehicle.TotalPower);
		Debug.Log ("Max RPM: " + GameState.CurrentVehicle.MaxRevs());
		Debug.Log ("Fuel Rate: " + GameState.CurrentVehicle.tune.fuelRate);
		Debug.Log ("Ignition Timing: " + GameState.CurrentVehicle.tune.ignitionTiming);
		Debug.Log ("Tune: " + fuelTune);
		Debug.Log ("Power multiplier: " + powerMultiplier.ToString());


		// The adder type and full stage multiplier are passed separately from the reduced power
		// multiplier.
		DynometerResults dynoResults = this.dynometer.Calculate (powerMultiplier, fuelTune, adderTypeIndex, adderMultiplier, new Vector2(-0.005f, 0.005f));

		// Peak values come from the y component of MaxHP and MaxTQ; the "0" format rounds every
		// label to a whole number.
		this.maxHP.text = dynoResults.MaxHP.y.ToString("0");
		this.maxTQ.text = dynoResults.MaxTQ.y.ToString("0");
		this.avgHP.text = dynoResults.AverageHP.ToString("0");
		this.avgTQ.text = dynoResults.AverageTQ.ToString("0");
		
	}
}
