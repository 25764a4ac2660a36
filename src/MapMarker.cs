/*
 * Shows one map marker that follows either one of the client character's waypoints or a character
 * in the world. init records the marker kind and id, sets the tooltip, and picks the colour and
 * sprite. Update then polls every frame: it refreshes a waypoint's tooltip and colour, or turns a
 * character marker to match that character's facing. When the waypoint or character no longer
 * exists, the marker hands itself to MapFrame and destroys its GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapMarker : MonoBehaviour
{
    public enum eMapMarkerType { WAYPOINT, CHARACTER }

    public Image uiImage_image;
    public RectTransform rectTransform;
    public UIRaycastTooltip raycastTooltip;

    // DATA
    [System.NonSerialized] public eMapMarkerType mapMarkerType;
    /// <summary>
    /// Holds the waypoint id for WAYPOINT markers and the username hash for CHARACTER markers; the
    /// lookups in Update and the colour hash in init both use it.
    /// </summary>
    [System.NonSerialized] public ulong relatedId;
    string tooltipText = "";
    /// <summary>
    /// Copies of the last applied description and colour code; Update compares against them so the
    /// tooltip and colour are rewritten only when the waypoint changes.
    /// </summary>
    string markerColorHexCode = "";



    public void init( eMapMarkerType mapMarkerType, ulong id, string tooltipText )
    {
        this.mapMarkerType = mapMarkerType;
        this.relatedId = id;
        this.tooltipText = tooltipText;
        raycastTooltip.setTooltipText( tooltipText );

        // With no client character the marker keeps its default colour and stays, while a missing
        // waypoint removes the marker at once.
        if( mapMarkerType == eMapMarkerType.WAYPOINT )
        {
            Character character = GameRoot.getClientCharacter();
            if( character == null )
                return;

            Waypoint waypoint = character.getWaypointById( relatedId );
            if( waypoint == null )
            {
                destroy();
                return;
            }

            uiImage_image.color = waypoint.waypointMarkerColor;
            markerColorHexCode = waypoint.colorHexCode;
        }

        if( mapMarkerType == eMapMarkerType.CHARACTER )
        {
            uiImage_image.sprite = ResourceDB.resourceLinker.sprite_mapMarker_player;
            // The colour is computed from the id, so a given character gets the same colour every
            // time.
            uiImage_image.color = Character.getPlayerColorFromHash( id );
        }
    }



    void Update()
    {
        if( mapMarkerType == eMapMarkerType.WAYPOINT )
        {
            Character character = GameRoot.getClientCharacter();
            if( character == null )
                return;

            Waypoint waypoint = character.getWaypointById( relatedId );
            if( waypoint == null )
            {
                destroy();
                return;
            }

            // update tooltip
            if( tooltipText != waypoint.description || markerColorHexCode != waypoint.colorHexCode )
            {
                tooltipText = waypoint.description;
                markerColorHexCode = waypoint.colorHexCode;
                raycastTooltip.setTooltipText( tooltipText );
                uiImage_image.color = waypoint.waypointMarkerColor;
            }
        }
        else if( mapMarkerType == eMapMarkerType.CHARACTER )
        {
            if( CharacterManager.isCharacterInWorld( relatedId ) == false )
            {
                destroy();
                return;
            }

            Character player = CharacterManager.getByUsernameHash( relatedId );
            // The marker rotation mirrors the character's Y rotation and turns it a further 90
            // degrees, e.g. rotationY 30 gives a Z angle of -30 - 90 = -120.
            rectTransform.localRotation = Quaternion.Euler( 0, 0, (player.rotationY * -1f) - 90f );
        }
        else
            Debug.LogWarning( "MISSING IMPLEMENTATION!" );
    }



    void destroy()
    {
        // Reached from both init and Update when the tracked object is gone; MapFrame receives the
        // marker before its GameObject is destroyed.
        MapFrame.markerSelfDestroyCallback( this );
        Destroy( gameObject );
    }
}
