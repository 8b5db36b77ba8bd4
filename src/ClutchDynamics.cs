using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Launch traction model: compares clutch lockup times throttle against grip from speed and track
/// position to drive wheelspin loss, side slide and the spin lights.
/// </summary>
public class ClutchDynamics : MonoBehaviour
{

	public CarDynamics carDynamics;
	public Drivetrain carDriveTrain;
	public Rigidbody carRigidBody;
	private float[] clutchLockupSettings = new float[] {0.18f, 0.22f,0.35f, 1.0f, 1.0f, 1.0f};
	private float[] clutchLockupTiming = new float[] {0f, 0.6f, 1.0f, 2.7f, 3.5f, 4.0f};
	public bool enableDynamics = false;
	private float currentLockup;
	private float dynamicsStartTime;
	private int currentLockupIndex;
	private float lastVelocity;
	private string lockupLog = string.Empty;
	private List<string> dataPoints = new List<string>();

	private float[] trackGrip = new float[]{1.00f,1.00f, 1.00f, 1.00f, 1.00f,  1.00f, 1.00f, 1.00f};
	private float[] gripBySpeed = new float[]{0.15f, 0.20f, 0.25f, 0.38f, 0.6f, 0.8f, 0.95f, 1.0f};
	private string gripLog = string.Empty;
	private bool wasSpinning = false;
	private Vector3 slideDirection = Vector3.zero;
	public bool enableWiggle = false;
	private float grooveCutOff = 0;
	private float grooveCutOffMin = 0.5f;
	private float grooveCutOffMax = 1f;

	void Start()
	{
		clutchLockupSettings = GameState.CurrentVehicle.GetClutchLockup();
		clutchLockupTiming = GameState.CurrentVehicle.GetClutchTiming();

		// Clutch tables come from the current vehicle, so the two arrays must be the same length
		// with timings in ascending order.
		currentLockup = clutchLockupSettings [0];

		carRigidBody = GetComponent<Rigidbody>();
		
	}
	
	void FixedUpdate()
	{
		if(enableDynamics)
		{

			float elapsedTime = Time.time - dynamicsStartTime;
			// Yaw and roll are frozen while the model runs; sideways drift comes only from the
			// forces added below.
			carRigidBody.constraints = (RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ);
		
			// Metres per second to miles per hour, rounded to whole mph.
			int speed = Mathf.RoundToInt(carRigidBody.velocity.magnitude * 2.23f); //Converting to MPH

			float gripBasedOnSpeed = CurrentSpeedGrip(speed);
			float trackGripPercentage = CurrentTrackGripPercentage(RaceTiming.Instance.PlayerDistance());
			float currentPercent = CurrentLockupPercentage(elapsedTime);


			// Equivalent to gripBasedOnSpeed * trackGripPercentage, e.g. 0.25 * 1.0 = 0.25.
			float totalGrip = gripBasedOnSpeed - (gripBasedOnSpeed * (1 - trackGripPercentage));


			// Demand over grip minus one: lockup 0.35 at full throttle against grip 0.25 gives
			// 0.4, which counts as spin. A total grip of zero would divide by zero.
			float spinLoss = ((currentPercent * carDriveTrain.throttle) / totalGrip) - 1;


			// Readings within 0.15 either side of zero are treated as neutral to avoid flicking
			// between states.
			if(spinLoss > 0.15f) //Tire spin
			{
				// The slide side is chosen once per spin episode so the car keeps drifting the
				// same way until grip returns.
				if(!wasSpinning)
				{
					if(Random.Range(0f, 1f) > 0.5f)
					{
						slideDirection = new Vector3(1, 0, 0);
					}else
					{
						slideDirection = new Vector3(-1, 0, 0);
					}
					wasSpinning = true;
				}
				// Loss is capped at 0.3, which keeps the light severity below 3 and the side force
				// at most 6.
				carDriveTrain.spinLoss = Mathf.Min(Mathf.Abs(spinLoss * 0.3f), 0.3f);

				SetSpinLights(carDriveTrain.spinLoss * 10f);

				float addedForce = carDriveTrain.spinLoss * 20f;
				carRigidBody.AddForceAtPosition(addedForce * slideDirection, carRigidBody.transform.position + (Vector3.up * 0.35f), ForceMode.Acceleration);

			}else if(spinLoss < -0.15f) //Wheel lock up or something.. acting like grip
			{
				wasSpinning = false;
				carDriveTrain.spinLoss = Mathf.Abs(spinLoss * 0.5f);
			}
			else //Keeping inside normal range
			{

				//Keep the car straight and look like there is a little mojo going keeping it there
				float theCutOff = RaceTiming.Instance.lanePositionsX[RaceTiming.Instance.playerLaneIndex] + grooveCutOff;
				float actualDifference = carRigidBody.transform.position.x - theCutOff;
				if(actualDifference < 0)
				{

					if(grooveCutOff < 0 || grooveCutOff == 0)
					{
						grooveCutOff = Random.Range(grooveCutOffMin, grooveCutOffMax);
					}

				}else if(actualDifference > 0)
				{
					
					if(grooveCutOff > 0 || grooveCutOff == 0)
					{
						grooveCutOff = Random.Range(grooveCutOffMin, grooveCutOffMax) * -1;
					}

				}

				if(enableWiggle)
				{
					carRigidBody.AddForceAtPosition(Vector3.left * (5 * (carRigidBody.transform.position.x - theCutOff)), carRigidBody.transform.position + (Vector3.up * 0.4f), ForceMode.Acceleration);
				}

				wasSpinning = false;


			}

			// Logged spin value carries a +0.05 offset and up to 0.02 random noise, so it is not
			// the exact value used above.
			string log = elapsedTime.ToString("0.00") + "," + carDriveTrain.throttle.ToString("0.000") + "," + ((spinLoss + 0.05f + Random.Range(-0.02f, 0.02f))).ToString("0.000") + "," + currentPercent.ToString("0.000");
			gripLog += log + "\r\n";
			//Save the data for later
			dataPoints.Add(log);
		}
	}

	public void Stop()
	{
		Debug.Log("STOPPING CLUTCH DYNAMICS");
		enableDynamics = false;
		Debug.Log(gripLog);
		Debug.Log(dataPoints.Count);

		// Hands the collected data points to GameState for use after the run.
		GameState.LastDataLog = dataPoints;

	}

	public float CurrentSpeedGrip(float speed)
	{
		int gripIndex = -1;
		float currentGrip;
		// Each grip entry covers 33 mph; with 8 entries the top value holds from 231 mph up.
		float speedIncrement = 33f; //Equal speed ranges for each entry in the array
		for (int i = 0; i < gripBySpeed.Length; i++) { //Figure out the range we're in based on the speed
			if (i * speedIncrement > speed) {
				gripIndex = i - 1;
				break;
			}
		}

		// Speeds past the last breakpoint fall through with index -1 and use the final entry.
		if (gripIndex == -1 || gripIndex == gripBySpeed.Length - 1) { //If there is no range, then we're at the end
			gripIndex = gripBySpeed.Length - 1;
			currentGrip = gripBySpeed [gripIndex];
		} else { //Otherwise we figure out the nearest values and the lerp between those two value amounts
			int nextIndex = gripIndex + 1;
			float leftGrip = gripBySpeed [gripIndex];
			float rightGrip = gripBySpeed [nextIndex];

			float leftSpeed = gripIndex * speedIncrement;

			float length = rightGrip - leftGrip;

			float locationSpeed = speed - leftSpeed;

			if (leftSpeed == speed) {
				currentGrip = gripBySpeed [gripIndex];
			} else {
				// Example: 50 mph sits in 33-66, alpha is 17/33, so grip is 0.20 + 0.515 * 0.05,
				// about 0.226.
				float alpha = locationSpeed / speedIncrement;

				currentGrip = leftGrip + (alpha * length);
			}


		}

		return currentGrip;
	}

	public float CurrentTrackGripPercentage(float distanceTraveled)
	{
		int gripIndex = -1;
		float currentGrip;
		// The track length of 1320 is split evenly across the entries; 8 entries give 165 per
		// step.
		float distanceIncrement = 1320f / trackGrip.Length; //Equal distance ranges for each entry in the array
		for (int i = 0; i < trackGrip.Length; i++) { //Figure out the range we're in based on the distance
			if (i * distanceIncrement > distanceTraveled) {
				gripIndex = i - 1;
				break;
			}
		}

		if (gripIndex == -1 || gripIndex == trackGrip.Length - 1) { //If there is no range, then we're at the end
			gripIndex = trackGrip.Length - 1;
			currentGrip = trackGrip [gripIndex];
		} else { //Otherwise we figure out the nearest values and the lerp between those two value amounts
			int nextIndex = gripIndex + 1;
			float leftGrip = trackGrip [gripIndex];
			float rightGrip = trackGrip [nextIndex];

			float leftDistance = gripIndex * distanceIncrement;

			float length = rightGrip - leftGrip;

			float locationDist = distanceTraveled - leftDistance;

			if (leftDistance == distanceTraveled) {
				currentGrip = trackGrip [gripIndex];
			} else {
				float alpha = locationDist / distanceIncrement;

				currentGrip = leftGrip + (alpha * length);
			}


		}

		return currentGrip;
	}
	public float CurrentLockupPercentage(float elapsedTime)
	{
		// Times before the first timing entry would give index -1 and be treated as past the end,
		// so the first timing should be 0.
		currentLockupIndex = -1;
		for(int i = 0; i < clutchLockupTiming.Length; i++) //Figure out the range we're in based on the elapsed time
		{
			if(clutchLockupTiming[i] > elapsedTime)
			{
				currentLockupIndex = i - 1;
				break;
			}
		}

		if(currentLockupIndex == -1 || currentLockupIndex == clutchLockupSettings.Length - 1) //If there is no range, then we're at the end
		{
			currentLockupIndex = clutchLockupSettings.Length - 1;
			currentLockup = clutchLockupSettings [currentLockupIndex];
		}else //Otherwise we figure out the nearest values and the lerp between those two value amounts
		{
			int nextIndex = currentLockupIndex + 1;
			float leftTiming = clutchLockupTiming [currentLockupIndex];
			float rightTiming = clutchLockupTiming [nextIndex];

			float leftLockup = clutchLockupSettings [currentLockupIndex];
			float rightLockup = clutchLockupSettings [nextIndex];

			float length = rightTiming - leftTiming;
			float lengthLockup = rightLockup - leftLockup;
			float locationElapsed = elapsedTime - leftTiming;

			if (leftTiming == elapsedTime) {
				currentLockup = clutchLockupSettings [currentLockupIndex];
			} else {
				// Example: at 0.8 s between 0.6 and 1.0 the lockup is 0.22 + 0.5 * 0.13 = 0.285.
				// Two equal consecutive timings would divide by zero.
				float alpha = locationElapsed / length;

				currentLockup = leftLockup + (alpha * lengthLockup);
			}

		}

		return currentLockup;
	}

	public void SetSpinLights(float severity)
	{
		// Severity is spin loss times 10, so red starts at a loss of 0.22 and white above 0.15.
		if(severity >= 2.2f)
		{
			SetSpinLightsColor(Color.red);
		}else if(severity < 2.2f && severity > 1.5f)
		{
			SetSpinLightsColor(Color.white);
		}else
		{
			SetSpinLightsColor(Color.green);
		}
	}

	void SetSpinLightsColor(Color color)
	{
		foreach(UITexture a in UIController.Instance.spinLights)
		{
			// Colours are only assigned when they differ, avoiding a UI update each physics step.
			if(a.color != color)
			{
				a.color = color;
			}
		}
	}

	public void StartDynamics()
	{
		clutchLockupSettings = GameState.CurrentVehicle.GetClutchLockup();
		clutchLockupTiming = GameState.CurrentVehicle.GetClutchTiming();
		currentLockup = clutchLockupSettings [0];
		// A new list, so the last run's GameState.LastDataLog stays whole until Stop.
		dataPoints = new List<string>();
		gripLog = string.Empty;
		enableDynamics = true;
		// Elapsed clutch time is measured from here, so lockup starts at the first table entry on
		// every launch.
		dynamicsStartTime = Time.time;
	}
	
}
