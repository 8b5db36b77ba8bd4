// Stand-in for NGUI: UIGrid. Setting repositionNow makes its next Update stack the active children
// in a column, one cellHeight apart, downwards from the grid's origin, in child order.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public bool repositionNow;
    public float cellHeight = 50f;

    void Update()
    {
        if (!repositionNow)
        {
            return;
        }
        repositionNow = false;

        int row = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (!child.gameObject.activeSelf)
            {
                continue;
            }
            child.localPosition = new Vector3(0f, 0f - cellHeight * row, 0f);
            row++;
        }
    }
}
