// Stand-in for Graph Maker: WMG_List<T>, the list type the graph series and axes take.
using System.Collections.Generic;

public class WMG_List<T> : List<T>
{
}
