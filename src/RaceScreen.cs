using UnityEngine;

public class RaceScreen : MonoBehaviour {
    public static RaceScreen Instance;

    public GameObject groupList;
    public GameObject raceList;

    void Awake() {
        Instance = this;
    }

    /// <summary>
    /// Each time the screen opens it shows the groups again, rebuilt so the locks follow progress.
    /// </summary>
    void OnEnable() {
        groupList.SetActive(true);
        raceList.SetActive(false);
        RaceGroupListHandler.Instance.Populate();
    }

    /// <summary>
    /// Swaps the race group list for the career race list.
    /// </summary>
    public void ShowCareerRaces() {
        groupList.SetActive(false);
        raceList.SetActive(true);
    }
}
