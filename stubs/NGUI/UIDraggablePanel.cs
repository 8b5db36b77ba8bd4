// Stand-in for NGUI: UIDraggablePanel, a scrollable clipped panel. Nothing scrolls it in the
// stand-in (no dragging), so its content always sits at the start.
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
    // Scrolls the content back to its start; it never leaves it here, so there is nothing to undo.
    public void ResetPosition()
    {
    }
}
