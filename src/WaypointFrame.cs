/*
 * Keeps one instantiated WaypointEntry per waypoint id, adding and destroying rows under
 * entryContainer as it is told. The two display switches change no rows; each queues a global
 * visibility event for the client character.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The list of the player's waypoints, with the switches that show the world waypoints and the
/// other players on the HUD.
/// </summary>
public class WaypointFrame : MonoBehaviour
{
    public Transform entryContainer;
    public Toggle uiToggle_displayWorldWaypoints;
    public Toggle uiToggle_displayPlayerWaypoints;

    private readonly Dictionary<ulong, WaypointEntry> entries = new Dictionary<ulong, WaypointEntry>();

    public void generateNewWaypointEntry(Waypoint waypoint)
    {
        // False keeps the prefab's local layout inside the container.
        WaypointEntry entry = Instantiate(ResourceDB.ui_waypointEntry, entryContainer, false).GetComponent<WaypointEntry>();
        entry.setData(waypoint);
        // A second call with the same id points the key at the new row; the earlier row is not
        // destroyed here.
        entries[waypoint.id] = entry;
    }

    public void removeWaypointEntry(ulong waypointId)
    {
        if (entries.TryGetValue(waypointId, out WaypointEntry entry))
        {
            entries.Remove(waypointId);
            Destroy(entry.gameObject);
        }
    }

    public WaypointEntry getWaypointEntryById(ulong waypointId)
    {
        // Gives null for an id with no row.
        entries.TryGetValue(waypointId, out WaypointEntry entry);
        return entry;
    }

    public void onToggle_displayWorldWaypoints(bool isOn)
    {
        // This switch sends type 0 and the player switch sends type 2, passed on as they stand.
        sendGlobalVisibility(0, isOn);
    }

    public void onToggle_displayPlayerWaypoints(bool isOn)
    {
        sendGlobalVisibility(2, isOn);
    }

    private static void sendGlobalVisibility(int type, bool isOn)
    {
        Character player = GameRoot.getClientCharacter();
        if (player == null)
        {
            return;
        }
        GameRoot.addLockstepEvent(new Character.ToggleGlobalWaypointVisibility(player.usernameHash, type, isOn));
    }
}
