// Stand-in for Graph Maker: WMG_Series, one data series of a graph. A plain holder; nothing is drawn.
using UnityEngine;

public class WMG_Series : MonoBehaviour
{
    public WMG_List<Vector2> pointValues = new WMG_List<Vector2>();
}
