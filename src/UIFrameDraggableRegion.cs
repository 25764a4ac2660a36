/*
 * Forwards drag and pointer-down events from this object to the assigned UIFrameDraggable. On
 * enable it sets enabled to false when no target is assigned.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIFrameDraggableRegion : MonoBehaviour, IDragHandler, IPointerDownHandler
{
    public UIFrameDraggable UIFrameDraggable;

    public void OnEnable()
    {
        if (UIFrameDraggable == null)
        {
            enabled = false;
        }
    }

    public void OnDrag(PointerEventData data)
    {
        UIFrameDraggable.OnRegionDrag(data);
    }

    public void OnPointerDown(PointerEventData data)
    {
        UIFrameDraggable.OnRegionPointerDown(data);
    }
}
