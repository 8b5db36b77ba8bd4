// Stand-in for NGUI: EventDelegate, a callback a widget runs (button click, slider change).
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
    public delegate void Callback();

    private MonoBehaviour target;
    private Callback callback;

    public EventDelegate()
    {
    }

    public EventDelegate(Callback call)
    {
        callback = call;
    }

    public void Set(MonoBehaviour target, Callback call)
    {
        this.target = target;
        callback = call;
    }

    public void Execute()
    {
        if (callback != null)
        {
            callback();
        }
    }

    // Runs every delegate of the list, in order. Works on a copy, so a callback may change the list.
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
        {
            return;
        }
        foreach (EventDelegate item in new List<EventDelegate>(list))
        {
            if (item != null)
            {
                item.Execute();
            }
        }
    }
}
