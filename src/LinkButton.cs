/*
 * Makes a UI widget act as a link. A click opens the hyperlink URL. On hover, the text and icon
 * switch to their hover colors at once, while the background and border fade toward their hover
 * colors over colorFadeTimerSec seconds. Awake records the colors set in the scene as the
 * non-hover defaults, so every reference must be assigned before it runs. Pointer events only flip
 * isOnHoverEnabled and swap text colors; Update does the gradual fade each frame.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LinkButton : MonoBehaviour
    , IPointerClickHandler
    , IPointerEnterHandler
    , IPointerExitHandler
{
    // References
    public Image uiImage_bg;
    public Image uiImage_border;
    public Image uiImage_icon;
    public UIText uiText_header;
    public UIText uiText_text;

    // Bindings
    public string hyperlink = "";

    // Visual state
    public Color textColor_default_hover = Color.white;
    public Color iconColor_default_hover = Color.white;
    public Color widgetColor_bg_hover = Color.white;
    public Color widgetColor_border_hover = Color.white;
    /// <summary>
    /// Seconds for a full fade between the default and hover background and border colors, and the
    /// upper bound of lerpState.
    /// </summary>
    public float colorFadeTimerSec = 2f;

    private Color textColor_default = Color.white;
    private Color iconColor_default = Color.white;
    private Color widgetColor_bg = Color.white;
    private Color widgetColor_border = Color.white;

    private bool isOnHoverEnabled;
    /// <summary>
    /// Seconds of progress toward the hover look, kept within 0..colorFadeTimerSec; lerpState /
    /// colorFadeTimerSec is the blend fraction.
    /// </summary>
    private float lerpState;

    private void Awake()
    {
        // Both labels take the header's starting color when the pointer leaves, so the body text's
        // own starting color is not kept.
        textColor_default = uiText_header.tmp.color;
        iconColor_default = uiImage_icon.color;
        widgetColor_bg = uiImage_bg.color;
        widgetColor_border = uiImage_border.color;
    }

    private void Update()
    {
        // Moves lerpState by one frame's time toward the target and returns early once they are
        // equal, so a settled widget does no recoloring. Example: with a 2 s fade and 0.5 s of
        // hover, lerpState is 0.5 and the background is a quarter of the way to its hover color.
        float target = isOnHoverEnabled ? colorFadeTimerSec : 0f;
        if (target > lerpState)
        {
            lerpState += Time.deltaTime;
        } else if (target < lerpState)
        {
            lerpState -= Time.deltaTime;
        } else
        {
            return;
        }

        // Clamping lands exactly on 0 or colorFadeTimerSec, which is what lets the equality branch
        // above stop later updates.
        lerpState = Mathf.Clamp(lerpState, 0f, colorFadeTimerSec);

        uiImage_bg.color = Color.Lerp(widgetColor_bg, widgetColor_bg_hover, lerpState / colorFadeTimerSec);
        uiImage_border.color = Color.Lerp(widgetColor_border, widgetColor_border_hover, lerpState / colorFadeTimerSec);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Application.OpenURL(hyperlink);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        isOnHoverEnabled = true;
        setHoverState(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isOnHoverEnabled = false;
        setHoverState(false);
    }

    private void setHoverState(bool onMouseOver)
    {
        if (onMouseOver)
        {
            uiText_header.setTextColor(textColor_default_hover);
            uiText_text.setTextColor(textColor_default_hover);
            uiImage_icon.color = iconColor_default_hover;
        }
        else
        {
            uiText_header.setTextColor(textColor_default);
            uiText_text.setTextColor(textColor_default);
            uiImage_icon.color = iconColor_default;
        }
    }
}
