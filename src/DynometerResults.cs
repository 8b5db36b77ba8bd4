/*
 * Holds a dyno run as horsepower points (x, y = power) and derives torque points from them. It
 * reports the peak and average of either curve.
 */
using UnityEngine;

public class DynometerResults
{
	private Vector2[] _readings;  //Horsepower
	private Vector2[] _readingsTQ;  //Torque

	public Vector2[] readings
	{
		get
		{
			return _readings;
		}
		set
		{
			_readings = value;
			// Set Torque as well
			_readingsTQ = new Vector2[_readings.Length];
			for(int i=0;i<_readings.Length;i++)
			{
				_readingsTQ[i] = new Vector2(_readings[i].x, (_readings[i].y * 5252f) / _readings[i].x);
			}
		}
	}

	public Vector2[] readingsTQ
	{
		get
		{
			return _readingsTQ;
		}
		set
		{
			_readingsTQ = value;
		}
	}

	public Vector2 MaxHP { get { return GetMax(readings); }}
	public Vector2 MaxTQ { get { return GetMax(readingsTQ); }}

	Vector2 GetMax(Vector2[] input)
	{
		// Starts at (0, 0), so if no reading is above zero the result is (0, 0). Ties keep the
		// first peak.
		Vector2 max = new Vector2(0f, 0f);
		foreach(Vector2 read in input)
		{
			if(read.y > max.y)
				max = new Vector2(read.x, read.y);
		}
		return max;
	}

	float GetAverage(Vector2[] input)
	{
		float total = 0;
		foreach(Vector2 read in input)
		{
			total += read.y;
		}
		// An empty array gives 0 / 0, which is NaN for floats.
		return total / input.Length;
	}
	
	public float AverageHP { get { return GetAverage(readings); }}
	public float AverageTQ { get { return GetAverage(readingsTQ); }}
}
