using UnityEngine;

/// <summary>
/// A vehicle's engine tune: fuel rate (lb/hr) and ignition timing (degrees of advance).
/// </summary>
public class VehicleTune {
    public float fuelRate;
    public float ignitionTiming;

    public VehicleTune(float fuelRate, float ignitionTiming) {
        this.fuelRate = fuelRate;
        this.ignitionTiming = ignitionTiming;
    }
}
