/*
 * Places one ore deposit marker on the map, with its size and position taken as a base value times
 * the zoom. init sets the tooltip and shows the ore colour in one of two images, chosen by
 * reachability. setZoomMultiplier later rescales from the stored base values.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary> This class is used to generate markers on the map for ore deposits </summary>
public class MapOreMarker : MonoBehaviour
{
    public Image uiImage_image;
    public Image uiImage_oreColor;
    public Image uiImage_unreachableOreColor; // Image will be enabled if the ore is not reachable and disabled otherwise
    public RectTransform rectTransform;
    public UIRaycastTooltip raycastTooltip;

    private Vector2 size;
    /// <summary>
    /// Base values at zoom 1, kept so zoom changes do not compound, e.g. size (4, 4) at zoom 3
    /// gives a size delta of (12, 12).
    /// </summary>
    private Vector2 offset;

    public void init( string tooltipText, Color color, Vector2 size, Vector2 offset, int zoomMultiplier, bool isReachable )
    {
        this.size = size;
        this.offset = offset;
        rectTransform.sizeDelta = size * zoomMultiplier;
        rectTransform.localPosition = offset * zoomMultiplier;

        raycastTooltip.setTooltipText( tooltipText );

        if( isReachable == true )
        {
            // The ore colour is always drawn at full opacity, whatever its own alpha.
            uiImage_oreColor.color = new Color( color.r, color.g, color.b, 1f );
            uiImage_oreColor.gameObject.SetActive( true );
            // Exactly one of the two colour images is active at a time.
            uiImage_unreachableOreColor.gameObject.SetActive( false );
        }
        else
        {
            uiImage_unreachableOreColor.color = new Color( color.r, color.g, color.b, 1f );
            uiImage_unreachableOreColor.gameObject.SetActive( true );
            uiImage_oreColor.gameObject.SetActive( false );
        }
    }

    public void setZoomMultiplier( int multiplier )
    {
        rectTransform.sizeDelta = size * multiplier;
        rectTransform.localPosition = offset * multiplier;
    }
}
