// Stand-in for Graph Maker: WMG_Axis_Graph, a graph with axes. A plain holder; nothing is drawn.
using UnityEngine;

public class WMG_Axis_Graph : MonoBehaviour
{
    public WMG_Axis xAxis = new WMG_Axis();
    public bool autoUpdateBarAxisValue;
}
