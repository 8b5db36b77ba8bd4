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
	private bool career;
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
	/// throttle with the clutch engaged. Only a career run is settled against GameState.currentRace.
	/// </summary>
	public void StartRace(int lane, bool career)
	{
		playerLaneIndex = lane;
		this.career = career;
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
			float et = Time.time - startTime;
			Debug.Log("ET: " + et.ToString("0.000"));
			if(career)
			{
				Settle(et);
			}
		}
	}

	/// <summary>
	/// The lower ET wins; a win pays the payout and, on the player's next race, raises progress.
	/// </summary>
	void Settle(float et)
	{
		Race race = GameState.currentRace;
		float opponentET = race.isBracket ? race.opponentDialIn : TuneTable.CalculateDialIn(race.opponentPowerMin);
		bool won = et < opponentET;
		if(won)
		{
			GameState.AddCash(race.payout);
			if(race.id == GameState.CareerProgress)
			{
				GameState.CareerProgress++;
			}
		}
		UIController.Instance.PopMessage((won ? "You won" : "You lost") + " against " + race.opponentName + "! Your ET: " + et.ToString("0.000") + ", " + race.opponentName + ": " + opponentET.ToString("0.000"), true);
	}
}
