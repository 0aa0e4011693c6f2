/*
 * Tracks whether its object is being dragged, setting dragging on begin-drag and clearing it on
 * end-drag for ScrollToFinger to read.
 */
using UnityEngine;
using UnityEngine.UI;
 using UnityEngine.EventSystems;

public class MouseOverControl : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    public bool dragging;

    void Start()
    {
        dragging = false;
    }

    public void OnBeginDrag(PointerEventData data)
    {
        dragging = true;
    }

    public void OnEndDrag(PointerEventData _EventData)
    {
        dragging = false;
    }
}
