// Stand-in for NGUI: UITextList, a scrolling list of text lines.
using System.Collections.Generic;
using UnityEngine;

public class UITextList : MonoBehaviour
{
    private List<string> lines = new List<string>();

    public void Add(string text)
    {
        lines.Add(text);
    }

    public void Clear()
    {
        lines.Clear();
    }
}
