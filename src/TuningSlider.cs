/*
 * Maps a 0–1 slider position onto the minRatio–maxRatio range, shows it in a label and sizes a
 * fill sprite to the same fraction of the background width. Start caches that width and draws
 * once, ValueChange redraws, and Increase and Decrease shift Value by step.
 */
using UnityEngine;

public class TuningSlider : MonoBehaviour {

    public UISlider mySlider;
    public UILabel valueLabel;
    public UISprite fillTexture;
    public UISprite backgroundTexture;
    private int fillTextureMax;

    public string labelFormat = "0.00";
    public float minRatio = 0.01f, maxRatio = 6.5f;
    public float step = 0.01f;

	void Start () {
        fillTextureMax = backgroundTexture.width;
        // Only the exact format "0.000" gets three-decimal rounding; any other format rounds to
        // two.
        if (labelFormat == "0.000")
        {
            valueLabel.text = (Utility.Round(Value, 3)).ToString(labelFormat);
        }
        else
        {
            valueLabel.text = Utility.Round(Value, 2).ToString(labelFormat);
        }
        
        
        fillTexture.width = Mathf.RoundToInt(fillTextureMax * mySlider.value);
    }

	void Update () {
	
	}

    public void ValueChange()
    {
        if (labelFormat == "0.000")
        {
            valueLabel.text = (Utility.Round(Value, 3)).ToString(labelFormat);
        }
        else
        {
            valueLabel.text = Utility.Round(Value, 2).ToString(labelFormat);
        }
        fillTexture.width = Mathf.RoundToInt(fillTextureMax * mySlider.value);
    }

    public void Increase()
    {
        Value += step;
    }

    public void Decrease()
    {
        Value -= step;
    }

    public float range
    {
        get { return maxRatio - minRatio; }
    }

    public float Value
    {
        // With the defaults the range is 6.49, so slider 0.5 gives 0.01 + 3.245 = 3.255.
        get { return Mathf.Clamp(minRatio + (range * mySlider.value), minRatio, maxRatio); }
        set
        {
            // Inverse of the getter; the slider position written here is not clamped.
            mySlider.value = (value - minRatio) / range;
        }
    }
}
