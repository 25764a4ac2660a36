/*
 * setData copies one waypoint into the row and keeps its id; the edit and remove buttons hand that
 * id or this row to WaypointFrameManager, and the toggle queues a visibility event.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One waypoint in the list of the waypoint frame, with buttons to edit, remove and show or hide
/// it.
/// </summary>
public class WaypointEntry : MonoBehaviour
{
    public UIText uiText_description;
    public UIText uiText_coordinates;
    public Image uiImage_color;
    public Toggle uiToggle_visible;

    public ulong waypointId { get; private set; }

    public void setData(Waypoint waypoint)
    {
        waypointId = waypoint.id;
        uiText_description.setText(waypoint.description);
        // A position of (10, 64, -3) shows as 10 / 64 / -3.
        uiText_coordinates.setText(waypoint.waypointPosition.x + " / " + waypoint.waypointPosition.y + " / " + waypoint.waypointPosition.z);
        uiImage_color.color = waypoint.waypointMarkerColor;
        // Because this does not notify, filling the row does not call onToggle_visible and queue
        // an event.
        uiToggle_visible.SetIsOnWithoutNotify(waypoint.isVisible);
    }

    public void onClick_edit()
    {
        WaypointFrameManager.editWaypoint(waypointId);
    }

    public void onClick_remove()
    {
        WaypointFrameManager.showRemoveWaypointConfirmation(this);
    }

    public void onToggle_visible(bool isVisible)
    {
        Character player = GameRoot.getClientCharacter();
        if (player == null)
        {
            return;
        }
        GameRoot.addLockstepEvent(new Character.ToggleWaypointVisibility(player.usernameHash, waypointId, isVisible));
    }
}
