/*
 * Base for screen switching; ShowScreen only logs a message unless a subclass overrides it.
 */
using UnityEngine;

public class ScreenController : MonoBehaviour {

    public virtual void ShowScreen(string screenName)
    {
        Debug.Log("Not implemented");
    }
}
