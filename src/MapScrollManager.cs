/*
 * Forwards the pointer delta of every begin-drag, drag and end-drag event to
 * MapFrame.dragFocusSetDelta, so dragging over this object moves the map focus.
 */
using UnityEngine.EventSystems;

public class MapScrollManager : UnityEngine.MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public MapFrame mapFrame;

    public void OnBeginDrag( PointerEventData eventData )
    {
        mapFrame.dragFocusSetDelta( eventData.delta );
    }

    public void OnDrag( PointerEventData eventData )
    {
        mapFrame.dragFocusSetDelta( eventData.delta );
    }

    public void OnEndDrag( PointerEventData eventData )
    {
        mapFrame.dragFocusSetDelta( eventData.delta );
    }



    public void frameCloseCallback()
    {
    }
}
