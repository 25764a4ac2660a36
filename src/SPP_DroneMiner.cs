/*
 * Drives the screen panel of a drone miner: one entry per drone the object type declares, a yield
 * counter, an item slot and message boxes. init hides the message boxes and creates the drone
 * entries once. Each updatePanel polls native data and returns if that fails. It then hands each
 * entry its drone's data, and rewrites the yield text and message boxes only when their polled
 * values change. The quick-take button queues a lockstep event instead of moving items directly.
 */
using System;

public class SPP_DroneMiner : ScreenPanelProfile_Native
{
    public UnityEngine.GameObject droneEntryContainer;
    public UIText uiText_stats;
    public ScreenPanel_ItemSlot sp_itemSlot;
    public UnityEngine.GameObject[] msgBoxes;

    SP_DroneEntry[] sp_droneEntries;

    /// <summary>
    /// Starting at int.MaxValue makes the first poll write the yield text; the message cache is
    /// reset to -1 in init.
    /// </summary>
    int _cache_yieldLastMinute = int.MaxValue;
    int _cache_messageState = int.MaxValue;

    public override void init(BuildableObjectGO bgo, ScreenPanelBase parentPanel)
    {
        base.init(bgo, parentPanel);

        hideAllMsgBoxes();
        // -1 makes the first successful poll run the message-box branch, including when the polled
        // state is 0.
        _cache_messageState = -1;

        // The null check keeps a repeated init from adding a second set of entries; with zero
        // drones the array stays null, and updatePanel then loops over an empty array.
        if (sp_droneEntries == null && relatedBOT.droneMiner_droneCount > 0)
        {
            sp_droneEntries = new SP_DroneEntry[relatedBOT.droneMiner_droneCount];
            for (int i = 0; i < relatedBOT.droneMiner_droneCount; i++)
            {
                // Each entry is a new instance of the shared prefab, parented to the container
                // without keeping its world position, then initialised with its index and the
                // object type.
                sp_droneEntries[i] = UnityEngine.Object.Instantiate(ResourceDB.ui_screenPanelDroneEntry, droneEntryContainer.transform, false).GetComponent<SP_DroneEntry>();
                sp_droneEntries[i].init(i, relatedBOT);
            }
        }
    }
    public override void updatePanel()
    {
        DroneMinerPollingUpdateData pollingData = new DroneMinerPollingUpdateData();
        if (DroneMinerGO.droneMinerEntity_queryPollingData(relatedEntityId, ref pollingData) == IOBool.iofalse)
        {
            return;
        }

        refreshGenericScreenPanelData(pollingData.genericData);

        int i = 0;
        foreach (SP_DroneEntry sp_droneEntry in sp_droneEntries ?? Array.Empty<SP_DroneEntry>())
        {
            DronePollingUpdateData dronePollingUpdateData;
            // Polled data holds eight fixed drone fields; entries at index 8 or above receive a
            // default-constructed DronePollingUpdateData.
            switch (i)
            {
                case 0:
                    dronePollingUpdateData = pollingData.droneData00;
                    break;
                case 1:
                    dronePollingUpdateData = pollingData.droneData01;
                    break;
                case 2:
                    dronePollingUpdateData = pollingData.droneData02;
                    break;
                case 3:
                    dronePollingUpdateData = pollingData.droneData03;
                    break;
                case 4:
                    dronePollingUpdateData = pollingData.droneData04;
                    break;
                case 5:
                    dronePollingUpdateData = pollingData.droneData05;
                    break;
                case 6:
                    dronePollingUpdateData = pollingData.droneData06;
                    break;
                case 7:
                    dronePollingUpdateData = pollingData.droneData07;
                    break;
                default:
                    dronePollingUpdateData = new DronePollingUpdateData();
                    break;
            }

            sp_droneEntry.updateDroneEntry(dronePollingUpdateData);
            i++;
        }

        if (_cache_yieldLastMinute != pollingData.yieldLastMinute)
        {
            uiText_stats.setText(PoMgr._po("SPP_DRONE_MINER_YIELD_LAST_MINUTE", "YIELD LAST MINUTE: {0}", pollingData.yieldLastMinute));
            _cache_yieldLastMinute = pollingData.yieldLastMinute;
        }

        // The item slot is refreshed on every poll, with no cache check.
        sp_itemSlot.slotUpdateNative(pollingData.itemBufferSlot, 0);

        if (_cache_messageState != pollingData.messageState)
        {
            hideAllMsgBoxes();
            // Flag 1 takes priority, so a state of 3 shows only the first box; since all boxes
            // were hidden first, at most one is visible.
            if (pollingData.messageState != 0)
            {
                if (pollingData.messageState.HasFlag(1))
                {
                    msgBoxes[0].SetActive(true);
                }
                else if (pollingData.messageState.HasFlag(2))
                {
                    msgBoxes[1].SetActive(true);
                }
                else
                {
                    UnityEngine.Debug.LogWarning("MISSING IMPLEMENTATION!");
                }
            }
            _cache_messageState = pollingData.messageState;
        }
    }
    public void onClick_manageInventory()
    {
        InventoryFrame.viewItemBufferModule(relatedEntityId);
    }
    void hideAllMsgBoxes()
    {
        // The guard lets a panel with no message boxes assigned skip hiding.
        if (msgBoxes != null && msgBoxes.Length > 0)
        {
            foreach (UnityEngine.GameObject goo in msgBoxes)
            {
                goo.SetActive(false);
            }
        }
    }

    public void onClick_quickTake()
    {
        // Quick-take is queued as a lockstep event carrying the client character and this entity's
        // id.
        GameRoot.addLockstepEvent(new ItemQuickTakeEntityEvent(GameRoot.getClientCharacter(), relatedEntityId));
    }
}
