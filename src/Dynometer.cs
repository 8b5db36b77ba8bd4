using UnityEngine;

/// <summary>
/// Computes a dyno pull for the current vehicle: one horsepower reading every 250 rpm from 2000
/// up to maxRPM.
/// </summary>
public class Dynometer : MonoBehaviour
{
	public int maxRPM = 8000;

	private const int startRPM = 2000;
	private const int rpmStep = 250;

	/// <summary>
	/// powerMultiplier scales the naturally aspirated curve, which peaks at basePower times it at
	/// 80% of maxRPM (the vehicle's rev limit when maxRPM is limit + 1200). adderType 0 none,
	/// 1 blown, 2 turbo, 3 nitrous; the adder adds up to basePower * adderMultiplier / 2 at the
	/// peak, shaped by its type. fuelTune 1 is optimal: lean tilts power toward high rpm, rich
	/// toward low rpm. Each reading gets a random factor from noiseRange.
	/// </summary>
	public DynometerResults Calculate(float powerMultiplier, float fuelTune, int adderType, float adderMultiplier, Vector2 noiseRange)
	{
		float basePower = GameState.CurrentVehicle.basePower;
		float peakRPM = maxRPM * 0.8f;
		float adderGain = basePower * adderMultiplier / 2f;

		int count = (maxRPM - startRPM) / rpmStep + 1;
		Vector2[] readings = new Vector2[count];

		for(int i = 0; i < count; i++)
		{
			float rpm = startRPM + i * rpmStep;
			float x = rpm / peakRPM;

			// Torque peaks at 70% of the power peak; horsepower is torque times rpm. 1.449 = 1/0.69
			// puts the horsepower peak at x = 1, where x * torque is 0.8696.
			float torque = Mathf.Max(0f, 1f - 1.449f * (x - 0.7f) * (x - 0.7f));
			float hp = basePower * powerMultiplier * (x * torque / 0.8696f);

			switch(adderType)
			{
				case 1:
					// A blower's boost follows engine speed, so its gain grows with rpm.
					hp += adderGain * x;
					break;
				case 2:
					// A turbo gives little until it spools between 45% and 80% of the peak.
					float spool = Mathf.Clamp01((x - 0.45f) / 0.35f);
					hp += adderGain * x * spool * spool * (3f - 2f * spool);
					break;
				case 3:
					// Nitrous switches on at half the peak rpm.
					if(x >= 0.5f)
					{
						hp += adderGain * x;
					}
					break;
			}

			hp *= 1f + (1f - fuelTune) * (x - 0.7f) * 0.2f;
			hp *= 1f + Random.Range(noiseRange.x, noiseRange.y);

			readings[i] = new Vector2(rpm, hp);
		}

		DynometerResults results = new DynometerResults();
		results.readings = readings;
		Debug.Log("Dyno: " + count + " readings, max " + results.MaxHP.y.ToString("0") + " hp @ " + results.MaxHP.x.ToString("0"));
		return results;
	}
}
