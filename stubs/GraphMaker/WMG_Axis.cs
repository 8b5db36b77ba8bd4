// Stand-in for Graph Maker: WMG_Axis, one axis of a graph (its labels and tick count).
using System;
using System.Collections.Generic;

[Serializable]
public class WMG_Axis
{
    public List<string> axisLabels = new List<string>();
    public int AxisNumTicks;
}
