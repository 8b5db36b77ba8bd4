/*
 * Spins the object about its own up axis by step degrees every physics tick.
 */
using UnityEngine;

public class Rotate : MonoBehaviour {
    public float step = 1;
    void Start() {

    }

    void FixedUpdate() {
            transform.Rotate(Vector3.up, step);
    }
}
