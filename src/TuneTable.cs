using UnityEngine;

public static class TuneTable {
    /// <summary>
    /// Car and driver weight (lb) the dial-in assumes.
    /// </summary>
    private const float RaceWeight = 3000f;

    /// <summary>
    /// Quarter-mile elapsed time in seconds from power, by the weight-to-power rule
    /// ET = 5.825 * (weight / hp)^(1/3): 350 hp gives about 11.92, 1000 hp about 8.40.
    /// </summary>
    public static float CalculateDialIn(float power) {
        return 5.825f * Mathf.Pow(RaceWeight / power, 1f / 3f);
    }
}
