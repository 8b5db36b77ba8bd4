/*
 * Holds an inspector-assigned array of button objects; Start and Update do nothing.
 */
using UnityEngine;

public class TopMenu : MonoBehaviour {
    public GameObject[] buttons;

    void Start () {
 
    }

	void Update () {

    }
}
