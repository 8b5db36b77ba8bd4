using UnityEngine;

public class RaceScreen : MonoBehaviour {
    public static RaceScreen Instance;

    public GameObject groupList;
    public GameObject raceList;

    void Awake() {
        Instance = this;
    }

    /// <summary>
    /// Swaps the race group list for the career race list.
    /// </summary>
    public void ShowCareerRaces() {
        groupList.SetActive(false);
        raceList.SetActive(true);
    }
}
