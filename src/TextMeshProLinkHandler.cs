/*
 * Opens the link under the cursor when a TextMeshPro text is clicked. Awake picks the camera that
 * TMP_TextUtilities needs to map the cursor onto the text. OnPointerClick then finds the link and
 * passes its ID to Application.OpenURL.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

public class TextMeshProLinkHandler : MonoBehaviour, IPointerClickHandler
{
    private TMP_Text m_TextComponent;
    private Camera m_Camera;
    private Canvas m_Canvas;

    void Awake()
    {

        m_TextComponent = gameObject.GetComponent<TMP_Text>();

        // Get a reference to the camera if Canvas Render Mode is not ScreenSpace Overlay.
        if (m_TextComponent.GetType() == typeof(TextMeshProUGUI))
        {
            m_Canvas = gameObject.GetComponentInParent<Canvas>();
            if (m_Canvas != null)
            {
                // A screen-space overlay canvas maps screen points without a camera, so null is
                // passed; other render modes use the canvas camera. With no parent canvas, the
                // camera stays null.
                if (m_Canvas.renderMode == RenderMode.ScreenSpaceOverlay)
                { 
                    m_Camera = null;
                }
                else
                {
                    m_Camera = m_Canvas.worldCamera;
                }
            }
        }
        else
        {
            // Non-UI text in the world is hit-tested through the main camera.
            m_Camera = Camera.main;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Uses CursorManager.mousePosition rather than the event's position; a result of -1 means
        // no link was hit.
        int linkIndex = TMP_TextUtilities.FindIntersectingLink(m_TextComponent, CursorManager.mousePosition, m_Camera);
        if (linkIndex != -1)
        { // was a link clicked?
            TMP_LinkInfo linkInfo = m_TextComponent.textInfo.linkInfo[linkIndex];
            Application.OpenURL(linkInfo.GetLinkID());
        }
    }
}
