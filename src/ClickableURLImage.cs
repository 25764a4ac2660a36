/*
 * An image that opens its url in the system handler when clicked, and on hover swaps to a
 * highlight sprite and a hand cursor. Because the methods hide the base ones with new and the
 * class lists the pointer interfaces itself, the event system calls these versions, which forward
 * to the base handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ClickableURLImage : UIClickable, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    public Image uiImage;
    public Sprite sprite_default;
    public Sprite sprite_onMouseOver;
    public string url;
    private Vector2 hotSpot;

    private void Awake()
    {
        this.uiImage.sprite = this.sprite_default;
        this.hotSpot.x = 12;
        // Offset in pixels from the cursor texture's top-left to its click point.
        this.hotSpot.y = 2;
    }

    public new void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);

        Application.OpenURL(this.url);
    }

    public new void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);

        this.uiImage.sprite = this.sprite_onMouseOver;
        Cursor.SetCursor(ResourceDB.texture_cursorHand, this.hotSpot, CursorMode.Auto);
    }

    public new void OnPointerExit(PointerEventData eventData)
    {
        // Unlike the enter and click handlers, exit does not forward to the base handler; it
        // restores the sprite and the default cursor with hotspot zero.
        this.uiImage.sprite = this.sprite_default;
        Cursor.SetCursor(ResourceDB.texture_cursorDefault, Vector2.zero, CursorMode.Auto);
    }
}
