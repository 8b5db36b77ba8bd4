using UnityEngine;

/// <summary>
/// Times the player's quarter-mile run: StartRace launches the car from its lane at the start
/// line, and at 1320 ft the run ends, the clutch log is handed on and the chute deploys.
/// </summary>
public class RaceTiming : MonoBehaviour
{
	public static RaceTiming Instance;

	public float[] lanePositionsX = new float[] { -2.5f, 2.5f };
	public int playerLaneIndex;
	public float startLineZ;

	public Rigidbody playerCar;
	public ClutchDynamics clutchDynamics;
	public AxisCarController controller;
	public ChuteDeployer chute;

	private bool racing = false;
	private float startTime;

	void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Distance in feet along the track (Z, in metres) from the start line.
	/// </summary>
	public float PlayerDistance()
	{
		return (playerCar.transform.position.z - startLineZ) * 3.28084f;
	}

	/// <summary>
	/// Places the car at the start line in the lane, starts the clutch model and holds full
	/// throttle with the clutch engaged.
	/// </summary>
	public void StartRace(int lane)
	{
		playerLaneIndex = lane;
		playerCar.transform.position = new Vector3(lanePositionsX[lane], playerCar.transform.position.y, startLineZ);
		playerCar.velocity = Vector3.zero;

		clutchDynamics.StartDynamics();
		controller.clutchDisengaged = false;
		controller.fullThrottleOverride = true;

		startTime = Time.time;
		racing = true;
		Debug.Log("Race started in lane " + lane);
	}

	void FixedUpdate()
	{
		if(racing && PlayerDistance() >= 1320f)
		{
			racing = false;
			controller.fullThrottleOverride = false;
			controller.clutchDisengaged = true;
			// Stop puts the run's data log in GameState.LastDataLog.
			clutchDynamics.Stop();
			chute.Deploy();
			GameState.NotBusy();
			Debug.Log("ET: " + (Time.time - startTime).ToString("0.000"));
		}
	}
}
