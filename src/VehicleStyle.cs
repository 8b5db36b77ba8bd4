/*
 * Sets a vehicle body's color and shows or hides its scoop and wheelie bars. SetColor either tints
 * the main material or puts a tinted copy into one slot of the renderer's materials.
 */
using UnityEngine;

public class VehicleStyle : MonoBehaviour {

    public Material mainMaterial;
    public Material alternativeMaterial;
    public bool useAlternativeMaterial;
    public MeshRenderer bodyRenderer;
    public int materialIndex;
    public bool showScoop;
    public bool showWheelieBars;
    public GameObject scoop;
    public GameObject wheelieBars;

    void Start () {
	}

    /// <summary>
    /// Reads only mainMaterial, so it misses colors applied through the alternative material.
    /// </summary>
    public Color Color
    {
        get
        {
            return mainMaterial.color;
        }
    }

    public void ApplyStyle()
    {

    }

    public void SetAccessories()
    {
        if (scoop != null)
        {
            scoop.SetActive(showScoop);
        }

        if (wheelieBars != null)
        {
            wheelieBars.SetActive(showWheelieBars);
        }
    }

    public void SetColor(Color color)
    {
        // Copied from mainMaterial once; later calls retint that same copy.
        if (alternativeMaterial == null)
            alternativeMaterial = new Material(mainMaterial);

        if (useAlternativeMaterial && bodyRenderer != null)
        {
            // Edits a copied array and assigns it back; materialIndex must be below its length.
            Material[] mats = new Material[bodyRenderer.materials.Length];
            bodyRenderer.materials.CopyTo(mats, 0);
            alternativeMaterial.color = color;
            mats[materialIndex] = alternativeMaterial;

            bodyRenderer.materials = mats;
        }
        else
        {
            mainMaterial.color = color;
        }
    }
}
