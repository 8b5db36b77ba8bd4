// Stand-in for NGUI: UIWidget, the base of every drawn widget. Holds what the scripts set:
// tint colour, size in pixels and the pivot the widget is anchored by.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public enum Pivot
    {
        TopLeft,
        TopRight,
        Center,
    }

    public Color color = Color.white;
    public int width = 100;
    public int height = 100;
    public Pivot pivot = Pivot.Center;
}
