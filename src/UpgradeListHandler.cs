using UnityEngine;

public class UpgradeListHandler : MonoBehaviour {
    public static UpgradeListHandler Instance;

    public GameObject mainPanel;
    public GameObject listPanel;

    void Awake() {
        Instance = this;
    }

    /// <summary>
    /// Leaves the upgrade list and shows the main upgrade panel again.
    /// </summary>
    public void BackToMain() {
        listPanel.SetActive(false);
        mainPanel.SetActive(true);
    }
}
