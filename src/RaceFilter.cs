/*
 * Decides whether a vehicle fits a race by checking its installed modifications against two ID
 * lists parsed from comma-separated text. Until a setter runs, both lists stay empty and every
 * vehicle matches.
 */
using UnityEngine;

public class RaceFilter {
	public int[] mustHaves;
	public int[] cannotHaves;

    public RaceFilter() {
        mustHaves = new int[0];
        cannotHaves = new int[0];
    }

    public void SetMustHaves(string data) {
        SetArray(data, ref mustHaves);
    }

    public void SetCannotHaves(string data) {
        SetArray(data, ref cannotHaves);
    }

    /// <summary>
    /// Returns true only when no required modification is missing and no forbidden one is
    /// installed.
    /// </summary>
    public bool VehicleMatches(Vehicle vehicle) {
        int[] mustHaveFails = new int[0];
        int[] cannotHaveFails = new int[0];

        foreach (int item in mustHaves) {
            if (!vehicle.HasModificationInstalled(item)) {
                mustHaveFails = Utility.AddToIntArray(item, mustHaveFails);
            }
        }
        foreach (int item in cannotHaves) {
            if (vehicle.HasModificationInstalled(item)) {
                cannotHaveFails = Utility.AddToIntArray(item,mustHaveFails);
            }
        }
        return !(mustHaveFails.Length > 0 || cannotHaveFails.Length > 0);
    }

    /// <summary>
    /// Replaces the array with freshly parsed IDs and skips blank entries, so "3, 7,,9" yields 3, 7
    /// and 9. A non-numeric entry makes int.Parse throw, and null data throws on Split.
    /// </summary>
    private void SetArray(string data, ref int[] array) {
        string[] splitData = data.Split(',');
        array = new int[0];

        foreach (string item in splitData) {
            if (item != null && item.Trim().Length > 0) {
                array = Utility.AddToIntArray(int.Parse(item), array);
            }
        }
    }
}
