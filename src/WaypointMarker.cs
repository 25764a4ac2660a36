/*
 * HUD marker for one waypoint; it stores only the id and reads the waypoint from the client
 * character when it needs data. init copies description and color, hides the marker for an
 * invisible waypoint and starts fully transparent. UpdateMarkerPosition supplies the cell-centre
 * position, UpdateSprites swaps marker and arrow art and fades by distance, and LateUpdate
 * rebuilds the description so renames show.
 */
using UnityEngine;
using UnityEngine.UI;

public class WaypointMarker : HUDMarker
{
    public ulong    waypointId;
    string          originalDescription;
    /// <summary>
    /// Added to the waypoint position to aim at the middle of its unit cell, e.g. (10, 4, -3)
    /// becomes (10.5, 4.5, -2.5).
    /// </summary>
    static Vector3  sVector3Half = new Vector3( 0.5f, 0.5f, 0.5f );

    public void init( Waypoint waypoint )
    {
        base.init();

        waypointId = waypoint.id;
        uiText_description.setText( waypoint.description );
        originalDescription = waypoint.description;

        hideShowWaypointMarker( waypoint );

        uiImage_icon.color  = waypoint.waypointMarkerColor;
        uiImage_icon.sprite = ResourceDB.resourceLinker.sprite_waypointMarker;

        markerType = WaypointMarkerType.WAYPOINT;

        fullCanvasGroup.alpha = 0.0f;
    }

    /// <summary>
    /// Shows the marker only while the waypoint is set visible.
    /// </summary>
    public void hideShowWaypointMarker( Waypoint waypoint )
    {
        gameObject.SetActive( waypoint.isVisible );
    }

    protected override bool UpdateMarkerPosition( ref Vector3 outPosition )
    {
        Waypoint waypoint = GameRoot.getClientCharacter().getWaypointById( waypointId );
        // A waypoint that no longer exists yields false, and no position is written.
        if ( waypoint == null )
        {
            return false;
        }

        // Set distance and location data:
        outPosition = waypoint.waypointPosition + sVector3Half;

        return true;
    }

    protected override void UpdateSprites( float distance, float rotZ )
    {
        // The sprite and the distance-text visibility change only when the icon switches between
        // marker and arrow.
        if ( previousIconState != iconIsMarker )
        {
            if ( iconIsMarker )
            {
                uiImage_icon.sprite = ResourceDB.resourceLinker.sprite_waypointMarker;
                uiText_distance.gameObject.SetActive( true );
            }
            else
            {
                uiImage_icon.sprite = ResourceDB.resourceLinker.sprite_waypointArrow;
                uiText_distance.gameObject.SetActive( false );
            }
        }

        if ( !iconIsMarker )
        {
            uiImage_icon.gameObject.transform.rotation = Quaternion.Euler( 0.0f, 0.0f, rotZ );
        }
        else
        {
            uiImage_icon.gameObject.transform.rotation = Quaternion.Euler( 0.0f, 0.0f, 0.0f );
        }

        // Scale alpha:
        float percentage = Mathf.Clamp01( (distance - 5.0f) / 5.0f );
        // The target opacity is 0 within 5 units and rises linearly to 1 at 10 units, e.g. 7.5
        // gives 0.5. The Lerp moves alpha part of the way each frame, so it fades rather than
        // snaps.
        fullCanvasGroup.alpha = Mathf.Lerp( fullCanvasGroup.alpha, percentage, Time.deltaTime * 2.0f );
    }

    public override void LateUpdate()
    {
        base.LateUpdate();

        // Update description (because it might change!):
        Character player = GameRoot.getClientCharacter();
        if ( player != null )
        {
            var waypoint = player.getWaypointById( waypointId );
            if ( waypoint != null )
            {
                originalDescription = waypoint.description;
            }
        }
    
        // Handle union of distance text and waypoint text:
        if ( !iconIsMarker )
        {
            // In arrow mode the distance is appended every frame; in marker mode the plain
            // description is restored once, on the frame of the switch.
            uiText_description.setText( originalDescription + " (" + distanceText + ")" );
        }
        else
        {
            if ( previousIconState != iconIsMarker && iconIsMarker )
            {
                uiText_description.setText( originalDescription );
            }
        }
    }
}
