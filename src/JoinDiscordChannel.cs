/*
 * Makes its object a clickable link: a click opens an external invite page in the default browser,
 * and hovering switches the cursor to a hand until the pointer leaves.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class JoinDiscordChannel : MonoBehaviour, IPointerClickHandler, IEventSystemHandler, IPointerEnterHandler, IPointerExitHandler
{
    public UnityEngine.UI.Image uiImage_discord;

    public void OnPointerClick(PointerEventData eventData)
    {
        Application.OpenURL("http://community.example/invite");
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        Cursor.SetCursor(ResourceDB.texture_cursorHand, Vector2.zero, CursorMode.Auto);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        Cursor.SetCursor(ResourceDB.texture_cursorDefault, Vector2.zero, CursorMode.Auto);
    }
}
