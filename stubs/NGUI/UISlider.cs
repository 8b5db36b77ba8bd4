// Stand-in for NGUI: UISlider. value is kept within 0..1; every change of it runs onChange.
using System.Collections.Generic;
using UnityEngine;

public class UISlider : MonoBehaviour
{
    public List<EventDelegate> onChange = new List<EventDelegate>();

    private float currentValue;

    public float value
    {
        get { return currentValue; }
        set
        {
            float clamped = Mathf.Clamp01(value);
            if (clamped != currentValue)
            {
                currentValue = clamped;
                EventDelegate.Execute(onChange);
            }
        }
    }
}
