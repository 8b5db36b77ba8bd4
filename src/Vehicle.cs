using UnityEngine;
using System.Globalization;

public class Vehicle {
    public string resourceName;
    public string name;
    public float basePower;
    public int powerAdderStage;
    public bool hasWheelieBar;
    public VehicleTune tune;

    private float maxRevs;
    private int[] installedModifications;
    private float[] clutchLockup = new float[] { 0.18f, 0.22f, 0.35f, 1.0f, 1.0f, 1.0f };
    private float[] clutchTiming = new float[] { 0f, 0.6f, 1.0f, 2.7f, 3.5f, 4.0f };

    /// <summary>
    /// The tune starts at the optimal fuel rate and timing for the vehicle.
    /// </summary>
    public Vehicle(string resourceName, string name, float basePower, float maxRevs, string powerAdder, int powerAdderStage, bool hasWheelieBar, int[] installedModifications) {
        this.resourceName = resourceName;
        this.name = name;
        this.basePower = basePower;
        this.maxRevs = maxRevs;
        this.PowerAdder = powerAdder;
        this.powerAdderStage = powerAdderStage;
        this.hasWheelieBar = hasWheelieBar;
        this.installedModifications = installedModifications;
        this.tune = new VehicleTune(OptimalFuelRate(), OptimalTiming());
    }

    /// <summary>
    /// Built once on first access and cached. resourceName is the prefab name for Resources.Load.
    /// </summary>
    public static Vehicle[] Vehicles {
        get {
            if (vehicles == null) {
                vehicles = new Vehicle[4];
                vehicles[0] = new Vehicle("Vehicle1", "Street Coupe", 350f, 7000f, "", 0, false, new int[0]);
                vehicles[1] = new Vehicle("Vehicle2", "Blown Pro Mod", 900f, 8000f, "Blown", 2, true, new int[] { 1, 2 });
                vehicles[2] = new Vehicle("Vehicle3", "Turbo Import", 600f, 9000f, "Turbo", 3, false, new int[] { 3 });
                vehicles[3] = new Vehicle("Vehicle4", "Nitrous Muscle", 500f, 7500f, "Nitrous", 1, true, new int[] { 1, 4 });
            }
            return vehicles;
        }
    }
    private static Vehicle[] vehicles;

    /// <summary>
    /// Returns null when no catalogue vehicle has that resource name.
    /// </summary>
    public static Vehicle GetByResourceName(string resourceName) {
        foreach (Vehicle v in Vehicles) {
            if (v.resourceName == resourceName) {
                return v;
            }
        }
        return null;
    }

    /// <summary>
    /// "Blown", "Turbo", "Nitrous", or empty for none.
    /// </summary>
    public string PowerAdder { get; private set; }

    public bool hasBlower {
        get { return PowerAdder == "Blown"; }
    }

    /// <summary>
    /// Base power plus the power adder's gain: half of 0.4, 0.7, 0.9 or 1.0 of base for stages 1
    /// to 4, the same stage table the dyno uses.
    /// </summary>
    public float TotalPower {
        get {
            float adderMultiplier = 0f;
            if (PowerAdder == "Blown" || PowerAdder == "Turbo" || PowerAdder == "Nitrous") {
                switch (powerAdderStage) {
                    case 1: adderMultiplier = 0.4f; break;
                    case 2: adderMultiplier = 0.7f; break;
                    case 3: adderMultiplier = 0.9f; break;
                    case 4: adderMultiplier = 1.0f; break;
                }
            }
            return basePower * (1f + adderMultiplier / 2f);
        }
    }

    /// <summary>
    /// TotalPower less the loss from a fuel rate or timing away from optimal: each is a squared
    /// relative error times 2, e.g. 10% rich costs 2%. Never below half of TotalPower.
    /// </summary>
    public float TotalPowerTuned {
        get {
            float fuelError = FuelTunePercentage() - 1f;
            float timingError = (tune.ignitionTiming - OptimalTiming()) / OptimalTiming();
            float efficiency = Mathf.Clamp(1f - 2f * fuelError * fuelError - 2f * timingError * timingError, 0.5f, 1f);
            return TotalPower * efficiency;
        }
    }

    public float MaxRevs() {
        return maxRevs;
    }

    /// <summary>
    /// Degrees of advance: 34 naturally aspirated, 2 less per stage of boost, 1.5 less per stage of
    /// nitrous.
    /// </summary>
    public float OptimalTiming() {
        if (PowerAdder == "Blown" || PowerAdder == "Turbo") {
            return 34f - 2f * powerAdderStage;
        }
        if (PowerAdder == "Nitrous") {
            return 34f - 1.5f * powerAdderStage;
        }
        return 34f;
    }

    /// <summary>
    /// Fuel in lb/hr for TotalPower at a brake specific fuel consumption of 0.5 (naturally
    /// aspirated), 0.55 (nitrous) or 0.6 (blown or turbo).
    /// </summary>
    public float OptimalFuelRate() {
        float bsfc = 0.5f;
        if (PowerAdder == "Blown" || PowerAdder == "Turbo") {
            bsfc = 0.6f;
        }
        else if (PowerAdder == "Nitrous") {
            bsfc = 0.55f;
        }
        return TotalPower * bsfc;
    }

    /// <summary>
    /// The fuel rate as a fraction of the optimal rate: 1 is optimal, below 1 lean, above 1 rich.
    /// </summary>
    public float FuelTunePercentage() {
        return tune.fuelRate / OptimalFuelRate();
    }

    public bool HasModificationInstalled(int modificationId) {
        return System.Array.IndexOf(installedModifications, modificationId) >= 0;
    }

    /// <summary>
    /// Returns a copy; edits reach the vehicle only through SetClutchData.
    /// </summary>
    public float[] GetClutchLockup() {
        return (float[])clutchLockup.Clone();
    }

    /// <summary>
    /// Returns a copy; edits reach the vehicle only through SetClutchData.
    /// </summary>
    public float[] GetClutchTiming() {
        return (float[])clutchTiming.Clone();
    }

    /// <summary>
    /// Keeps copies and saves both tables in PlayerPrefs under this vehicle's resource name.
    /// </summary>
    public void SetClutchData(float[] lockup, float[] timing) {
        clutchLockup = (float[])lockup.Clone();
        clutchTiming = (float[])timing.Clone();
        PlayerPrefs.SetString("ClutchLockup_" + resourceName, ToPrefString(clutchLockup));
        PlayerPrefs.SetString("ClutchTiming_" + resourceName, ToPrefString(clutchTiming));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Reads the clutch tables saved for resourceId; without saved tables the vehicle keeps the
    /// ones it has.
    /// </summary>
    public void LoadUserData(string resourceId) {
        if (PlayerPrefs.HasKey("ClutchLockup_" + resourceId) && PlayerPrefs.HasKey("ClutchTiming_" + resourceId)) {
            clutchLockup = FromPrefString(PlayerPrefs.GetString("ClutchLockup_" + resourceId));
            clutchTiming = FromPrefString(PlayerPrefs.GetString("ClutchTiming_" + resourceId));
        }
    }

    private static string ToPrefString(float[] values) {
        string[] parts = new string[values.Length];
        for (int i = 0; i < values.Length; i++) {
            parts[i] = values[i].ToString("R", CultureInfo.InvariantCulture);
        }
        return string.Join(",", parts);
    }

    private static float[] FromPrefString(string data) {
        string[] parts = data.Split(',');
        float[] values = new float[parts.Length];
        for (int i = 0; i < parts.Length; i++) {
            values[i] = float.Parse(parts[i], CultureInfo.InvariantCulture);
        }
        return values;
    }
}
