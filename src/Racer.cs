/*
 * Attaches an empty behaviour; its Start and Update do nothing.
 */
using UnityEngine;

public class Racer : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
