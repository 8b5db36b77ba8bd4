using UnityEngine;

public class Loading : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		// Keeps the screen awake before handing off to the track scene.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Application.LoadLevel("TrackWork");
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
