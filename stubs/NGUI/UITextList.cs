// Stand-in for NGUI: UITextList, a scrolling list of text lines.
using UnityEngine;

public class UITextList : MonoBehaviour
{
}
