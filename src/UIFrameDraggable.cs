/*
 * Adds window dragging to a frame. A child drag region forwards pointer-down and drag events here.
 * Pointer-down records where inside the panel the press happened, and each drag then moves the
 * panel so that point follows the pointer, clamped against the canvas corners. Any pointer-down on
 * the frame or its region also makes the panel the last sibling, which draws it above its
 * siblings.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class UIFrameDraggable : UIFrame, IPointerDownHandler
{
    /// <summary>
    /// The press position in the panel's local space, subtracted from each drag position so the
    /// grabbed point stays under the pointer instead of the panel snapping its pivot there.
    /// </summary>
    Vector2 pointerOffset;

    RectTransform canvasRectTransform;
    RectTransform panelRectTransform;

    /// <summary>
    /// Hides UIFrame.Awake with new instead of overriding it, and then calls base.Awake so styling
    /// still runs. Both rect transforms stay null if no parent Canvas is found.
    /// </summary>
    public new void Awake()
    {
        Canvas canvas = GetComponentInParent<Canvas>();

        if (canvas != null)
        {
            canvasRectTransform = canvas.transform as RectTransform;
            panelRectTransform = transform as RectTransform;
        }

        base.Awake();
    }

    public void OnPointerDown(PointerEventData data) // Bring the window to the front when it is clicked
    {
        panelRectTransform.SetAsLastSibling();
    }

    public void OnRegionPointerDown(PointerEventData data)
    {
        panelRectTransform.SetAsLastSibling();
        RectTransformUtility.ScreenPointToLocalPointInRectangle(panelRectTransform, data.position, data.pressEventCamera, out pointerOffset);
    }

    public void OnRegionDrag(PointerEventData data)
    {
        // panelRectTransform is null when Awake found no parent Canvas, and dragging then does
        // nothing.
        if (panelRectTransform == null)
        {
            return;
        }

        var clampedPosition = ClampToWindow(data);
        Vector2 localPointerPosition;

        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRectTransform, clampedPosition, data.pressEventCamera, out localPointerPosition))
        {
            panelRectTransform.localPosition = localPointerPosition - pointerOffset;
        }
    }

    Vector2 ClampToWindow(PointerEventData data) // Clamps the window boundaries to the bounds of the Canvas
    {
        Vector2 rawPointerPosition = data.position;
        Vector3[] canvasCorners = new Vector3[4];
        canvasRectTransform.GetWorldCorners(canvasCorners);

        Vector2 offset = panelRectTransform.sizeDelta * 0.5f + pointerOffset;

        // offset is half the panel size plus the grab offset. For example, a panel 200 wide
        // grabbed 20 right of its center gives offset.x 120. The pointer x is then kept between
        // the left corner plus 120 and the right corner minus 80 (200 − 120).
        float clampedX = Mathf.Clamp(rawPointerPosition.x, canvasCorners[0].x + offset.x, canvasCorners[2].x);
        clampedX = Mathf.Clamp(clampedX, canvasCorners[0].x, canvasCorners[2].x - (panelRectTransform.sizeDelta.x - offset.x));

        float clampedY = Mathf.Clamp(rawPointerPosition.y, canvasCorners[0].y + offset.y, canvasCorners[2].y);
        clampedY = Mathf.Clamp(clampedY, canvasCorners[0].y, canvasCorners[2].y - (panelRectTransform.sizeDelta.y - offset.y));

        return new Vector2(clampedX, clampedY);
    }
}
