/*
 * When the scene starts, fills the list with one panel per race group and keeps the first instance
 * as the shared Instance.
 */
using UnityEngine;
using System.Collections;

public class RaceGroupListHandler : MonoBehaviour {
    public ItemList list;
    public GameObject panelPrefab;
    public static RaceGroupListHandler Instance;
    private Hashtable cache = new Hashtable();

    private void Start() {
        if (Instance == null)
            Instance = this;
        Populate();
    }

    public void Populate() {
        list.Instantiate(panelPrefab, RaceGroup.Groups);
    }
}
