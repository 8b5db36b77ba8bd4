// Stand-in for NGUI: UIButton. Holds its state colours and the delegates a click runs; a click
// arrives as the OnClick message (GameObject.SendMessage("OnClick")).
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
    public Color defaultColor = Color.white;
    public Color hover = Color.white;
    public Color disabledColor = Color.gray;
    public List<EventDelegate> onClick = new List<EventDelegate>();

    void OnClick()
    {
        EventDelegate.Execute(onClick);
    }
}
