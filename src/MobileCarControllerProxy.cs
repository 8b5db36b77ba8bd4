using UnityEngine;

/// <summary>
/// Marks a vehicle's controls as set up for the dyno rather than the track.
/// </summary>
public class MobileCarControllerProxy : MonoBehaviour
{
	public bool isDyno;
}
