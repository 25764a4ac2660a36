/*
 * Lets the user reorder mod list rows by dragging a handle. On pointer down, the row moves from
 * its layout parent to the grandparent and a placeholder of the same height holds its slot.
 * LateUpdate keeps the row at the pointer's height, and each drag event may swap the placeholder
 * with one neighbour and asks the IDragScroller to scroll. On release, the row returns to the list
 * at the placeholder's index and onDragEnd fires shortly after.
 */
using RENMETIX.ModKit;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Implemented by ModListAutoScroller. Handles call autoScroll on every drag event and
/// autoScrollOff on release.
/// </summary>
public interface IDragScroller {
    void autoScroll(Vector2 mousePosition);
    void autoScrollOff();
}

public class ModListEntryDragHandle : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    public RectTransform    targetTransform     = null;
    public LayoutElement    placeholderPrefab   = null;
    public Graphic          targetGraphic       = null;
    public Color            defaultColor;
    public Color            hoverColor;
    public Color            draggingColor;

    public UnityEvent       onDragEnd           = new UnityEvent();

    private Transform       listTransform       = null;
    private Transform       outerTransform      = null;
    private Vector3         dragPosition        = Vector3.zero;
    private bool            isDragging          = false;
    private bool            isHovered           = false;
    private Transform       placeholderTransform= null;
    private float           targetY             = 0;
    private float           dragOffset          = 0;
    private IDragScroller   dragScroller        = null;

    public void init(IDragScroller dragScroller) {
        this.dragScroller = dragScroller;
    }

    private void Awake()
    {
        // Expects the row to sit inside a list transform that itself has a parent; both are fixed
        // at Awake.
        listTransform   = targetTransform.parent;
        outerTransform  = listTransform.parent;
        updateColor();
    }
    
    private void LateUpdate()
    {
        if (!isDragging)
        {
            return;
        }

        // Runs after layout each frame, so only the vertical position follows the pointer while x
        // and z stay put.
        targetTransform.position = new Vector3(targetTransform.position.x, targetY, targetTransform.position.z);
    }

    private void updateColor()
    {
        if (targetGraphic == null)
        {
            return;
        }

        if (isDragging)
        {
            targetGraphic.color = draggingColor;
        }
        else if (isHovered)
        {
            targetGraphic.color = hoverColor;
        }
        else
        {
            targetGraphic.color = defaultColor;
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        isHovered = true;
        updateColor();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isHovered = false;
        updateColor();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }
        // A drag only starts when the pointer is over the handle.
        if (!isHovered)
        {
            return;
        }

        dragPosition = targetTransform.position;

        // The placeholder keeps the list's spacing while the row is outside it.
        LayoutElement newPlaceholder = Instantiate(placeholderPrefab, targetTransform.parent);
        newPlaceholder.preferredHeight = targetTransform.rect.height;
        newPlaceholder.transform.position = dragPosition;
        newPlaceholder.transform.SetSiblingIndex(targetTransform.GetSiblingIndex());
        placeholderTransform = newPlaceholder.transform;

        // Reparenting with worldPositionStays set to true keeps the row where it was on screen,
        // and the list layout no longer moves it.
        targetTransform.SetParent(outerTransform, true);

        // Keeps the grab point: with the row at y 500 and the press at 480, the offset is 20, so
        // the row stays 20 above the pointer.
        dragOffset = dragPosition.y - eventData.position.y;
        targetY = eventData.position.y + dragOffset;

        isDragging = true;
        updateColor();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }

        // dragPosition is the slot's y, updated by each swap, so the row snaps to its final slot.
        targetTransform.position = dragPosition;
        targetTransform.SetParent(listTransform, true);
        targetTransform.SetSiblingIndex(placeholderTransform.GetSiblingIndex());
        GameObject.Destroy(placeholderTransform.gameObject);
        // Rebuilds the list layout immediately so positions are correct before listeners run.
        LayoutRebuilder.ForceRebuildLayoutImmediate(targetTransform.parent.GetComponent<RectTransform>());

        dragScroller?.autoScrollOff();

        isDragging = false;
        updateColor();
        // Invoke calls the method by name 0.1 seconds later.
        Invoke("delayedOnDragEnd", 0.1f);
    }

    private void delayedOnDragEnd()
    {
        onDragEnd.Invoke();
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!isDragging)
        {
            return;
        }

        dragScroller?.autoScroll(eventData.position);
        targetY = eventData.position.y + dragOffset;
        // At most one swap happens per event. The upper neighbour is tested first and the lower
        // one only if no upward swap happened; a swap occurs once targetY comes within 22 units of
        // that neighbour's y.
        int placeholderIndex = placeholderTransform.GetSiblingIndex();
        if (placeholderIndex > 0)
        {
            Transform topTransform = listTransform.GetChild(placeholderIndex - 1);
            if (targetY > (topTransform.position.y - 22))
            {
                swapWithSibling(topTransform);
                return;
            }
        }
        
        if (placeholderIndex < (listTransform.childCount - 1))
        {
            Transform bottomTransform = listTransform.GetChild(placeholderIndex + 1);
            if (targetY < (bottomTransform.position.y + 22))
            {
                swapWithSibling(bottomTransform);
                return;
            }
        }
    }

    private void swapWithSibling(Transform sibling)
    {
        float siblingY      = sibling.position.y;
        // The neighbour moves to the y of the current slot, and dragPosition takes the neighbour's
        // old y, so the two trade places before the next layout pass.
        sibling.position    = new Vector3(sibling.position.x, dragPosition.y, sibling.position.z);
        dragPosition        = new Vector3(placeholderTransform.position.x, siblingY, placeholderTransform.position.z);
        placeholderTransform.SetSiblingIndex(sibling.GetSiblingIndex());
    }
}
