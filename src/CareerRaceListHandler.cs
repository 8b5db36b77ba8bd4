/*
 * Fills a panel list with races, either one group or the whole career; the first instance to start
 * becomes the static Instance.
 */
using UnityEngine;
using System.Collections;

public class CareerRaceListHandler : MonoBehaviour
{
    public ItemList list;
    public GameObject panelPrefab;

    public static CareerRaceListHandler Instance;

    Hashtable cache = new Hashtable();

    // Use this for initialization
    void Start ()
    {
        if(Instance == null)
        {
            Instance = this;
        }
    }

    public void Populate(int groupID)
    {
        Race[] races = Race.GroupRaces(groupID);
        list.Instantiate(panelPrefab, races);

        int i = 0;
        bool active = false;
        foreach(Race r in races)
        {
            if(r.id < GameState.CareerProgress)
            {
                i++;
            }

            if(r.id == GameState.CareerProgress)
            {
                active = true;
            }
        }
        // Scrolls only when some race in the group is already passed and the current career race
        // is in this group; with ids 3 to 7 and progress 5, i ends at 2 and item 2 is shown.
        if(i > 0 && active)
        {
            list.ShowItem(i);
        }
    }

    public void Populate()
    {
        list.Instantiate(panelPrefab, Race.CareerRaces);
    }
}
