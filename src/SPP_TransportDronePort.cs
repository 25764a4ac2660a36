/*
 * Drives a transport ship port's screen panel from polled data in two independent blocks. The
 * first shows port status, chosen from whether the take-off path is clear and whether the building
 * is enabled. The second shows ship counts: available, busy and emptying their inventory. Each
 * block compares the polled values with its own cached copies and rewrites its text only when one
 * differs, then stores the new values. All caches start at Byte.MaxValue as a not-yet-drawn
 * marker.
 */
using UnityEngine;
using TMPro;
using RENMETIX;
using MessagePack;
using Newtonsoft.Json;
using UnityEngine.UI;
using static UnityEngine.UI.Image;
using System;
using static TransportDronePortGO;

public class SPP_TransportDronePort : ScreenPanelProfile_Native {
    public UIText uiText_drone_status;
    public UIText uiText_dronePort_status;

    private byte _cache_hasTakeOffPath = Byte.MaxValue;
    private byte _cache_isEnabledSubCheck = Byte.MaxValue;

    private byte _cache_dronesAvailable = Byte.MaxValue;
    private byte _cache_dronesWithRegularTask = Byte.MaxValue;
    private byte _cache_dronesWithInventoryEmptyTask = Byte.MaxValue;

    public override void updatePanel() {
        TransportDronePortPollingUpdateData updateData = new TransportDronePortPollingUpdateData();
        if(TransportDronePortGO.transportDronePortEntity_queryPollingData(relatedEntityId, ref updateData) == 0) {
            return;
        }

        refreshGenericScreenPanelData(updateData.genericData);

        // The enabled flag is part of the check because it changes the wording when the path is
        // clear. A blocked path shows the same text whether enabled or not.
        if(_cache_hasTakeOffPath != updateData.hasTakeOffPathCleared || _cache_isEnabledSubCheck != updateData.genericData.isEnabled_b()) {
            if(updateData.hasTakeOffPathCleared == 0) {
                uiText_dronePort_status.setText(PoMgr._po("TDP_SPP_DP_STATUS_NO_PATH", "<color=red>Transport ship port take off path is blocked.</color>\n\nThere must not be any building or other blocking object between the transport ship port and the sky."));
            } else {
                string info = "";
                if(updateData.genericData.isEnabled_b() == 1) {
                    info += PoMgr._po("TDP_SPP_DP_STATUS_HAS_PATH_ENABLED", "Transport ship port is operational.\n\nShutting down the building will cause all ships to return home as soon as they finish their current task.");
                } else {
                    info += PoMgr._po("TDP_SPP_DP_STATUS_HAS_PATH_DISABLED", "Transport ship port is operational but shut down.\n\nAll ships will return home as soon as they have finished their current task.");
                }
                uiText_dronePort_status.setText(info);
            }

            // Both caches are updated even on the blocked branch, so re-enabling while blocked
            // still triggers a redraw once the path clears.
            _cache_isEnabledSubCheck = updateData.genericData.isEnabled_b();
            _cache_hasTakeOffPath = updateData.hasTakeOffPathCleared;
        }

        if(_cache_dronesAvailable != updateData.dronesAvailable || _cache_dronesWithRegularTask != updateData.dronesWithTask || _cache_dronesWithInventoryEmptyTask != updateData.dronesWaitingForInventoryEmpty) {
            string info = "";
            // The total ship count is the length of the template's drone position array, not a
            // polled value. Only the available and busy counts come from polling.
            info += PoMgr._po("TDP_SPP_DRONES_STATUS", "Total ships: {0}\nShips available: {1}\nShips with task: {2}", new object[] { relatedBOT.transportDronePort_dronePositions.Length, updateData.dronesAvailable, updateData.dronesWithTask });

            // The extra paragraph appears only when at least one ship is stuck holding items; with
            // zero it is left out.
            if(updateData.dronesWaitingForInventoryEmpty > 0) {
                info += "\n\n" + PoMgr._po("TDP_SPP_DRONES_STATUS_INV_EMPTY", "Ships trying to empty their inventory: {0}\nThis is necessary after a cancelled transportation task. Those ships are currently unable to find a suitable location to drop off their inventory and cannot take a new task until they did.", new object[] { updateData.dronesWaitingForInventoryEmpty });
            }

            uiText_drone_status.setText(info);
            _cache_dronesAvailable = updateData.dronesAvailable;
            _cache_dronesWithRegularTask = updateData.dronesWithTask;
            _cache_dronesWithInventoryEmptyTask = updateData.dronesWaitingForInventoryEmpty;
        }
    }
}
