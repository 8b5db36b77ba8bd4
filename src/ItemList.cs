using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Builds one panel per item under the grid, which lays them out in a column of cellHeight rows.
/// </summary>
public class ItemList : MonoBehaviour {
    public UIGrid grid;

    private List<GameObject> panels = new List<GameObject>();
    private Vector3 gridStartPosition;
    private bool gridStartKnown = false;

    /// <summary>
    /// Old panels are destroyed; each item gets a clone of prefab whose IListItem receives it.
    /// </summary>
    public void Instantiate(GameObject prefab, IEnumerable items) {
        foreach (GameObject panel in panels) {
            // Hidden at once so the grid does not lay it out before the deferred destroy.
            panel.SetActive(false);
            Destroy(panel);
        }
        panels.Clear();

        foreach (object item in items) {
            GameObject panel = Object.Instantiate(prefab);
            panel.transform.parent = grid.transform;
            panel.transform.localScale = new Vector3(1f, 1f, 1f);
            panel.transform.localPosition = Vector3.zero;
            panel.SetActive(true);
            panel.GetComponent<IListItem>().SetData(item);
            panels.Add(panel);
        }

        // A new list starts scrolled to its first panel.
        if (gridStartKnown) {
            grid.transform.localPosition = gridStartPosition;
        }
        else {
            gridStartPosition = grid.transform.localPosition;
            gridStartKnown = true;
        }
        grid.repositionNow = true;
    }

    /// <summary>
    /// Moves the grid up so panel i sits where the first panel does, then calls its IsActive.
    /// </summary>
    public void ShowItem(int i) {
        grid.transform.localPosition = new Vector3(gridStartPosition.x, gridStartPosition.y + i * grid.cellHeight, gridStartPosition.z);
        panels[i].GetComponent<IListItem>().IsActive();
    }
}
