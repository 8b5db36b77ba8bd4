using UnityEngine;

public class ClutchTimerSettings : MonoBehaviour
{
    public int timerNumber;
    public UILabel timerTitle;
    public UILabel lockup;
    public UILabel timing;

	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    /// <summary>
    /// timerNumber is the zero-based index that LoadClutchTimers assigns.
    /// </summary>
    public void ModifyTimer()
    {
        DataLoggerScreen.Instance.ModifyClutchTimer(timerNumber);
    }
}
