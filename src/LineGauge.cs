/*
 * Slides a needle along its local X axis, mapping value linearly from the range minValue..maxValue
 * onto minPosition..maxPosition.
 */
using UnityEngine;

public class LineGauge : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		needle.localPosition = new Vector3 (needleStartPosition, needle.localPosition.y, needle.localPosition.z);
	}

	public float minValue;
	public float maxValue;

	public float minPosition;
	public float maxPosition;
	public float needleStartPosition;

	public Transform needle;
	public float value;

	public void SetValue(float value)
	{
		value = Mathf.Clamp (value, minValue, maxValue);

		// With minValue 0 and maxValue 100, a value of 25 gives 0.25, which places the needle a
		// quarter of the way from minPosition.
		var valuePercent = (value - minValue)/(maxValue - minValue);
		var position = ((maxPosition - minPosition) * valuePercent) + minPosition;
		needle.localPosition = new Vector3 (position, needle.localPosition.y, needle.localPosition.z);
		this.value = value;
	}
}
