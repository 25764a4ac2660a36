/*
 * Shows a single tooltip that stays visible only while displayOnce is called every frame.
 * displayOnce sets the text, raises a one-frame flag, and positions and activates the instance
 * held in a static field. Update then keeps the tooltip positioned and clears the flag, so the
 * next Update hides it unless displayOnce has been called again. Unless showWhileUI is set, the
 * tooltip is refused and hidden whenever GlobalStateManager reports that the cursor is required.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using Sirenix.OdinInspector;

public class PerFrameTooltip : MonoBehaviour
{
    public RectTransform tooltipRectTransform;
    public UIText tooltipText;
    public Vector2 tooltipOffset;

    private static PerFrameTooltip singleton;
    private bool displayOnce_show = false;
    private bool showWhileUI;


    void Awake()
    {
        // The last instance to wake becomes the target of displayOnce, and it starts hidden.
        singleton = this;
        gameObject.SetActive(false);
    }

    void Update()
    {
        if (!displayOnce_show || (!showWhileUI && GlobalStateManager.checkIfCursorIsRequired(false)))
        {
            if (gameObject.activeSelf)
                gameObject.SetActive(false);
        }
        else
        {
            moveTooltipToMouse();
        }
        displayOnce_show = false;
    }

    public static void displayOnce(string message, bool showWhileUI = false)
    {
        if (!showWhileUI && GlobalStateManager.checkIfCursorIsRequired(false))
            return;

        singleton.showWhileUI = showWhileUI;
        singleton.tooltipText.setText(message);
        singleton.displayOnce_show = true;
        singleton.moveTooltipToMouse();
        if (!singleton.gameObject.activeSelf)
            singleton.gameObject.SetActive(true);
    }


    private void moveTooltipToMouse()
    {
        // While the cursor is required, the tooltip follows the mouse plus the offset; otherwise
        // it sits just right of the screen center.
        if (GlobalStateManager.checkIfCursorIsRequired(false))
            gameObject.transform.position = CursorManager.mousePosition + new Vector3(tooltipOffset.x, tooltipOffset.y);
        else
            gameObject.transform.position = new Vector3(Screen.width / 2f + 10f, Screen.height / 2f);

        //clamp it to inside the camera view
        float currentContainerWidth = getCurrentContainerWidth();
        float currentContainerHeight = getCurrentContainerHeight();

        // Clamping uses the rect's sizeDelta. Example: with screen width 1920, x at 1800 and width
        // 300, the tooltip overflows, so x becomes 1800 - 300 - 30 = 1470 and y shifts by the
        // offset.
        if (gameObject.transform.position.x + currentContainerWidth > Screen.width)
        {
            float newX = gameObject.transform.position.x - currentContainerWidth - 30f;
            gameObject.transform.position = new Vector3(newX, gameObject.transform.position.y + tooltipOffset.y, gameObject.transform.position.z);
        }
        // If the height reaches below the screen bottom, the tooltip is raised by its height plus
        // the y offset and shifted by the x offset.
        if (gameObject.transform.position.y - currentContainerHeight < 0)
            gameObject.transform.position = new Vector3(gameObject.transform.position.x + tooltipOffset.x, gameObject.transform.position.y + currentContainerHeight + tooltipOffset.y, gameObject.transform.position.z);
    }


    private float getCurrentContainerWidth()
    {
        return tooltipRectTransform.sizeDelta.x;
    }

    private float getCurrentContainerHeight()
    {
        return tooltipRectTransform.sizeDelta.y;
    }

    void OnDestroy()
    {
        singleton = null;
    }
}
