// Stand-in for UnityCar (vehicle physics): SoundController, the engine sound. A plain holder of
// its settings; no sound is played.
using UnityEngine;

public class SoundController : MonoBehaviour
{
    public float engineThrottlePitchFactor = 1f;
}
