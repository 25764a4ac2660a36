/*
 * Drives the screen panel for a drone transport landing pad. init chooses the layout once: pick-up
 * (start) or drop-off (end), and solid or liquid cargo. For solid stations it also borrows pooled
 * item slots, which OnDestroy hands back. updatePanel polls native data on each call and pushes
 * slot contents every time. It rebuilds a text only when a polled value differs from its copy in
 * the _cache_ fields. The onClick_ handlers open frames keyed by the related entity id.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Text;

public class SPP_DroneTransport : ScreenPanelProfile_Native
{
    /// <summary>
    /// Single slot showing liquid content. init hides it for non-liquid stations, and on liquid
    /// drop-off stations updatePanel toggles it by target state.
    /// </summary>
    public ScreenPanel_ItemSlotElemental itemSlot_elementalContent;
    public GameObject container_startPad;
    public GameObject container_targetPad;
    public GameObject container_itemSlots;
    public UIText uiText_namingText_startStation;
    public UIText uiText_namingText_endStation;
    public UIText uiText_stateText_startStation;
    public UIText uiText_stateText_endStation;
    public UIText uiText_header_content;
    public UIText uiText_header_noIncomingDelivery;
    public UIText uiText_startStation_loadingInfoText;
    public UIText uiText_targetStation_loaderInfoText;
    public Button uiButton_startStation_manageInventory;
    public Button uiButton_loadCondition;
    public UIText uiText_button_loadCondition;
    /// <summary>
    /// Filled from the object pool only for solid stations and left null otherwise. Every loop that
    /// touches it is guarded by the same Solid check.
    /// </summary>
    ScreenPanel_ItemSlot[] itemSlots_stationContent = new ScreenPanel_ItemSlot[(int)DroneTransportGO.MAX_ITEM_SLOTS];
    /// <summary>
    /// Receives per-slot buffer data from the native poll each update; its length is passed along
    /// as the buffer capacity.
    /// </summary>
    CubeInterOp.ItemBufferPollingUpdateData[] itemBufferData = new CubeInterOp.ItemBufferPollingUpdateData[(int)DroneTransportGO.MAX_ITEM_SLOTS];

    /// <summary>
    /// Change-detection caches. Each starts at its type's maximum, so the first successful poll
    /// counts as a change and fills the texts unless a polled value equals that maximum.
    /// _cache_travelDistanceLeft starts at 0, but the state caches still force the first refresh.
    /// It is shared by the start and end branches, and a panel only ever runs one of them.
    /// </summary>
    uint _cache_state = uint.MaxValue;
    uint _cache_targetState = uint.MaxValue;
    ulong _cache_nameHash = ulong.MaxValue;
    ulong _cache_destinationHash = ulong.MaxValue;
    string _cache_padName = "";
    string _cache_destinationName = "";
    uint _cache_loadCondition_seconds = uint.MaxValue;
    uint _cache_ticksSinceDockedAtStartStation = uint.MaxValue;
    byte _cache_loadConditionFlags = byte.MaxValue;
    byte _cache_loadCondition_fillRatePercentage = byte.MaxValue;
    byte _cache_loadCondition_comparisonType = byte.MaxValue;
    byte _cache_inventoryFillRate = byte.MaxValue;
    long _cache_currentCharge_kj_fpm = long.MaxValue;
    long _cache_requiredCharge_kj_fpm = long.MaxValue;
    float _cache_travelDistanceLeft;

    public override void init(BuildableObjectGO bgo, ScreenPanelBase parentPanel)
    {
        base.init(bgo, parentPanel);

        // Start and target layouts are exclusive. The template flag decides which container is
        // shown for this panel's lifetime.
        container_startPad.gameObject.SetActive(bgo.template.droneTransport_isStartStation);
        container_targetPad.gameObject.SetActive(!bgo.template.droneTransport_isStartStation);

        if (relatedBOT.droneTransport_type == (byte)DSU.StationType.Solid)
        {
            for (int i = 0; i < DroneTransportGO.MAX_ITEM_SLOTS; i++)
            {
                // Takes MAX_ITEM_SLOTS slots from the shared no-text pool. SetParent with false
                // keeps each slot's local layout values instead of preserving its world position.
                itemSlots_stationContent[i] = GameRoot.getSppItemSlotNoTextObjectPool().getObject().GetComponent<ScreenPanel_ItemSlot>();
                itemSlots_stationContent[i].transform.SetParent(container_itemSlots.transform, false);
                itemSlots_stationContent[i].applySlotStyle((int)ScreenPanel_ItemSlot.ItemSlotStyles.Generic);
            }
        }

        // Pick-up stations show the cargo header and loading info, plus the inventory and
        // load-condition buttons. Drop-off stations hide those buttons and show loader info
        // instead.
        if (bgo.template.droneTransport_isStartStation)
        {
            uiText_header_content.setText(PoMgr._po("SPP_DRONE_TRANSPORT_HEADER_CONTENT_STATION_START", "SHIP CARGO"));
            uiText_header_noIncomingDelivery.gameObject.SetActive(false);
            uiText_targetStation_loaderInfoText.gameObject.SetActive(false);
            uiText_startStation_loadingInfoText.gameObject.SetActive(true);
            uiButton_startStation_manageInventory.gameObject.SetActive(true);

            uiButton_loadCondition.gameObject.SetActive(true);
        }
        else
        {
            uiText_header_content.setText(PoMgr._po("SPP_DRONE_TRANSPORT_HEADER_CONTENT_STATION_END", "INCOMING CARGO"));
            uiText_targetStation_loaderInfoText.gameObject.SetActive(true);
            uiText_startStation_loadingInfoText.gameObject.SetActive(false);
            uiButton_startStation_manageInventory.gameObject.SetActive(false);
            // Drop-off stations call setForceDisableToggleButton(true), consistent with their info
            // text saying they cannot be shut down.
            setForceDisableToggleButton(true);

            uiButton_loadCondition.gameObject.SetActive(false);
        }

        // Liquid stations have the manage-inventory button made non-interactive here. updatePanel
        // only reassigns it for solid stations, so for liquid it stays disabled.
        if (relatedBOT.droneTransport_type == (byte)DSU.StationType.Liquid)
        {
            // Lets block access to liquid tank

            uiButton_startStation_manageInventory.interactable = false;
            uiText_targetStation_loaderInfoText.setText(PoMgr._po("SPP_DRONE_TRANSPORT_INFO_LIQUID_STATION_END", "Drop-Off stations cannot be shut down."));
            
        }
        else
        {
            // Any non-liquid station hides the elemental slot and relies on the item slot grid
            // instead.
            itemSlot_elementalContent.gameObject.SetActive(false);
            uiText_targetStation_loaderInfoText.setText(PoMgr._po("SPP_DRONE_TRANSPORT_INFO_SOLID_STATION_END", "Drop-Off stations can only be unloaded by using loaders.\n\nDrop-Off stations cannot be shut down."));
        }
    }

    void OnDestroy()
    {
        // When exiting to the main menu, handing slots back to the pool is skipped entirely.
        if (GameRoot.ExitToMainMenuCalled)
            return;

        // Mirrors init: only solid stations borrowed slots. Each slot goes back to the pool and
        // its array entry is cleared.
        if (relatedBOT.droneTransport_type == (byte)DSU.StationType.Solid)
        {
            for (int i = 0; i < DroneTransportGO.MAX_ITEM_SLOTS; i++)
            {
                GameRoot.getSppItemSlotNoTextObjectPool().returnObject(itemSlots_stationContent[i].gameObject);
                itemSlots_stationContent[i] = null;
            }
        }
    }

    public override void updatePanel()
    {
        DroneTransportPollingUpdateData res = new DroneTransportPollingUpdateData();

        // A zero result means no data this call, so the panel keeps showing its last values.
        if (DroneTransportGO.droneTransportEntity_queryPollingData(relatedEntityId, ref res, itemBufferData, (uint)itemBufferData.Length) == 0)
            return;

        refreshGenericScreenPanelData(res.genericData);

        if (relatedBOT.droneTransport_type == (byte)DSU.StationType.Solid)
        {
            for (int i = 0; i < DroneTransportGO.MAX_ITEM_SLOTS; i++)
            {
                // Item slots are refreshed on every successful poll without any cache check.
                itemSlots_stationContent[i].slotUpdateNative(itemBufferData[i], 0, false, BuildableObjectTemplate.ItemBufferUIRow.ItemBufferUISlot.ItemBufferUIFlavorType.None);
            }
        }
        else
        {
            // ushort.MaxValue marks no element, leaving val null so the slot shows as empty.
            ElementTemplate val = null;

            if (res.elementalContent_runningIdx != ushort.MaxValue)
                val = GameRoot.RunningIdxTable_elementTemplates_all.getDataByRunningIdx(res.elementalContent_runningIdx);

            // The fractional amount is scaled by 10000 into a long; for example, 2.5 becomes
            // 25000.
            itemSlot_elementalContent._slotUpdateManual(val, (long)(res.elementalContent_l * 10000f), val, 0);
        }

        if (relatedBOT.droneTransport_isStartStation)
        {
            // The destination name is fetched only when its hash changes, which avoids a buffer
            // allocation and UTF-8 decode on every poll. Selector 1 reads the destination; the
            // drop-off branch uses 0 for the pad's own name.
            if (_cache_destinationHash != res.destinationHash)
            {
                byte[] binData = new byte[128];
                uint realLen = 0;

                DroneTransportGO.droneTransportEntity_getStationName(relatedEntityId, 1, binData, (uint)binData.Length, ref realLen);
                // Only realLen bytes are decoded. An empty result selects the no-destination text.
                _cache_destinationName = Encoding.UTF8.GetString(binData, 0, (int)realLen);

                if (_cache_destinationName.Length > 0)
                    uiText_namingText_startStation.setText(PoMgr._po("SPP_DT_START_NAMING_SET", "LANDING PAD TYPE: PICK-UP\nDESTINATION NAME: {0}", _cache_destinationName));
                else
                    uiText_namingText_startStation.setText(PoMgr._po("SPP_DT_START_NAMING_UNSET", "LANDING PAD TYPE: PICK-UP\nNo DESTINATION SET."));

                _cache_destinationHash = res.destinationHash;
            }

            // The status line embeds distance and charge, so it is rebuilt when any of state,
            // distance or charge changes, not only the state. A state without a case leaves the
            // previous text while the caches still update.
            if (_cache_state != res.state || _cache_travelDistanceLeft != res.travelDistanceLeft || _cache_currentCharge_kj_fpm != res.currentCharge_kj_fpm || _cache_requiredCharge_kj_fpm != res.requiredCharge_kj_fpm)
            {
                switch (res.state)
                {
                    case (byte)DSU.DroneState.Home_BlockedAscent: uiText_stateText_startStation.setText(PoMgr._po("SPP_DT_START_STATE_ASCENT_PATH_BLOCKED", "Status: Take-off path is blocked, area between station and sky needs to be empty.")); break;
                    case (byte)DSU.DroneState.Home_WaitForLoadCondition: uiText_stateText_startStation.setText(PoMgr._po("SPP_DT_START_STATE_WAITING_FOR_LOAD_CONDITION", "Status: Loading ship.")); break;
                    case (byte)DSU.DroneState.Home_NoDestinationSet: uiText_stateText_startStation.setText(PoMgr._po("SPP_DT_START_STATE_NO_TARGET_SET", "Status: No target station configured.")); break;
                    case (byte)DSU.DroneState.Home_NoTargetFound: uiText_stateText_startStation.setText(PoMgr._po("SPP_DT_START_STATE_NO_TARGET_FOUND", "Status: No valid target station with configured name found.")); break;
                    case (byte)DSU.DroneState.Home_PendingDepart: uiText_stateText_startStation.setText(PoMgr._po("SPP_DT_START_STATE_WAITING_FOR_TAKE_OFF", "Status: Waiting for take off (ship in target station queue).")); break;
                    case (byte)DSU.DroneState.Home_OutboundTransit: uiText_stateText_startStation.setText(PoMgr._po("SPP_DT_START_STATE_ON_ROUTE_TO_TARGET", "Status: On route to target station, distance left: {0}m", Mathf.RoundToInt(res.travelDistanceLeft))); break;
                    case (byte)DSU.DroneState.Target_InboundTransit_DockedWaitForUnload: uiText_stateText_startStation.setText(PoMgr._po("SPP_DT_START_STATE_DOCKED_AT_TARGET", "Status: Docked at target station, waiting for unloading process to be complete.")); break;
                    case (byte)DSU.DroneState.Home_ReturnTransit: uiText_stateText_startStation.setText(PoMgr._po("SPP_DT_START_STATE_ON_ROUTE_HOME", "Status: On route to home station, distance left: {0}m", Mathf.RoundToInt(res.travelDistanceLeft))); break;
                    case (byte)DSU.DroneState.Home_Recharging: uiText_stateText_startStation.setText(PoMgr._po("SPP_DT_START_STATE_RECHARGING", "Status: Recharging\n({0}/{1})", res.currentCharge_kj_fpm.toKiloJoule(0, 1, true), res.requiredCharge_kj_fpm.toKiloJoule(0, 1, true))); break;
                    case (byte)DSU.DroneState.Target_NoCompatibleTarget: uiText_stateText_startStation.setText(PoMgr._po("SPP_DT_START_STATE_CARGO_MISMATCH", "Status: Target station does not accept this cargo type. Stations either handle solid or liquid cargo.")); break;
                }

                // For solid stations, inventory management is allowed only in the listed home
                // states, before departure. In transit, docked, returning, recharging and any
                // other state, the button is disabled.
                if(relatedBOT.droneTransport_type == (byte)DSU.StationType.Solid)
                    uiButton_startStation_manageInventory.interactable = res.state == (byte)DSU.DroneState.Home_Idle || res.state == (byte)DSU.DroneState.Home_BlockedAscent || res.state == (byte)DSU.DroneState.Home_WaitForLoadCondition || res.state == (byte)DSU.DroneState.Home_NoDestinationSet || res.state == (byte)DSU.DroneState.Home_NoTargetFound || res.state == (byte)DSU.DroneState.Home_PendingDepart;

                _cache_state = res.state;
                _cache_travelDistanceLeft = res.travelDistanceLeft;
                _cache_currentCharge_kj_fpm = res.currentCharge_kj_fpm;
                _cache_requiredCharge_kj_fpm = res.requiredCharge_kj_fpm;
            }

            // The condition text shows live values such as fill rate and elapsed ticks, so a
            // change in any of these six fields rebuilds it.
            if (_cache_loadCondition_seconds != res.loadCondition_seconds
                || _cache_ticksSinceDockedAtStartStation != res.ticksSinceDockedAtStartStation
                || _cache_loadConditionFlags != res.loadConditionFlags
                || _cache_loadCondition_fillRatePercentage != res.loadCondition_fillRatePercentage
                || _cache_loadCondition_comparisonType != res.loadCondition_comparisonType
                || _cache_inventoryFillRate != res.inventoryFillRate)
            {
                // Counts enabled conditions only to decide whether a joining word is needed. With
                // both flags set, the text reads: fill line, then "and" or "or", then timer line.
                int countUsedConditions = 0;

                if (res.loadConditionFlags.checkFlag(DroneTransportGO.LOAD_CONDITION_FLAG_INVENTORY_FILL_RATE))
                    countUsedConditions++;

                if (res.loadConditionFlags.checkFlag(DroneTransportGO.LOAD_CONDITION_FLAG_TIMER))
                    countUsedConditions++;

                string strCache = PoMgr._po("SPP_DT_START_CONDITION_TEXT_HEADER", "<size=120%><b>TAKE-OFF CONDITIONS</b></size>") + "\n";

                if (res.loadConditionFlags.checkFlag(DroneTransportGO.LOAD_CONDITION_FLAG_INVENTORY_FILL_RATE))
                    strCache += PoMgr._po("SPP_DT_START_CONDITION_TEXT_INVENTORY", "Inventory fill percentage: {0}%/{1}%", res.inventoryFillRate, res.loadCondition_fillRatePercentage) + "\n";

                if (countUsedConditions > 1)
                {
                    // Any comparison type other than And is displayed as "or".
                    if (res.loadCondition_comparisonType == (byte)DSU.StationTakeOffConditionComparison.And)
                        strCache += PoMgr._po("SPP_DT_START_CONDITION_TEXT_CONDITION_AND", "<size=80%>and</size>") + "\n";
                    else
                        strCache += PoMgr._po("SPP_DT_START_CONDITION_TEXT_CONDITION_OR", "<size=80%>or</size>") + "\n";
                }

                // Elapsed ticks are divided by 60 using integer division; for example, 1830 ticks
                // shows as 30s.
                if (res.loadConditionFlags.checkFlag(DroneTransportGO.LOAD_CONDITION_FLAG_TIMER))
                    strCache += PoMgr._po("SPP_DT_START_CONDITION_TEXT_TIMER", "Time passed: {0}s/{1}s", res.ticksSinceDockedAtStartStation / 60u, res.loadCondition_seconds);

                uiText_button_loadCondition.setText(strCache);

                _cache_loadCondition_seconds = res.loadCondition_seconds;
                _cache_ticksSinceDockedAtStartStation = res.ticksSinceDockedAtStartStation;
                _cache_loadConditionFlags = res.loadConditionFlags;
                _cache_loadCondition_fillRatePercentage = res.loadCondition_fillRatePercentage;
                _cache_loadCondition_comparisonType = res.loadCondition_comparisonType;
                _cache_inventoryFillRate = res.inventoryFillRate;
            }
        }
        else
        {
            // Drop-off stations show their own pad name, fetched with selector 0 whenever the name
            // hash changes.
            if (_cache_nameHash != res.nameHash)
            {
                byte[] binData = new byte[128];
                uint realLen = 0;

                DroneTransportGO.droneTransportEntity_getStationName(relatedEntityId, 0, binData, (uint)binData.Length, ref realLen);
                _cache_padName = Encoding.UTF8.GetString(binData, 0, (int)realLen);
                
                uiText_namingText_endStation.setText(PoMgr._po("SPP_DT_TARGET_NAMING_SET", "LANDING PAD TYPE: DROP-OFF\nPAD NAME: {0}", _cache_padName));

                _cache_nameHash = res.nameHash;
            }

            // Drop-off visibility and status text depend on target state and, while a ship is
            // inbound, on the distance left.
            if (_cache_targetState != res.targetState || _cache_travelDistanceLeft != res.travelDistanceLeft)
            {
                // Solid cargo slots appear only while a ship is in transit or docked. The liquid
                // slot appears in every non-idle state, including the terrain-blocked one.
                if (relatedBOT.droneTransport_type == (byte)DSU.StationType.Solid)
                    container_itemSlots.gameObject.SetActive(res.targetState == (byte)DSU.TargetState.IncomingDroneTransit || res.targetState == (byte)DSU.TargetState.IncomingDroneDocked);
                else
                    itemSlot_elementalContent.gameObject.SetActive(res.targetState != (byte)DSU.TargetState.Idle);

                // The no-incoming-delivery header is shown exactly when the solid slot container
                // is hidden.
                uiText_header_noIncomingDelivery.gameObject.SetActive(res.targetState != (byte)DSU.TargetState.IncomingDroneTransit && res.targetState != (byte)DSU.TargetState.IncomingDroneDocked);

                switch (res.targetState)
                {
                    case (byte)DSU.TargetState.Idle: uiText_stateText_endStation.setText(PoMgr._po("SPP_DT_TARGET_STATE_IDLE", "Status: No incoming cargo ships.")); break;
                    case (byte)DSU.TargetState.IncomingDroneTransit: uiText_stateText_endStation.setText(PoMgr._po("SPP_DT_TARGET_STATE_INCOMING", "Status: Incoming cargo ship, distance left: {0}m", Mathf.RoundToInt(res.travelDistanceLeft))); break;
                    case (byte)DSU.TargetState.IncomingDroneDocked: uiText_stateText_endStation.setText(PoMgr._po("SPP_DT_TARGET_STATE_DOCKED", "Status: Unloading docked cargo ship.")); break;
                    // The blocked landing path message is wrapped in TextMeshPro color tags so it
                    // renders red.
                    case (byte)DSU.TargetState.ActualBlockedByTerrain: uiText_stateText_endStation.setText("<color=red>" + PoMgr._po("SPP_DT_TARGET_STATE_ASCENT_PATH_BLOCKED", "Status: Landing path is blocked, area between station and sky needs to be empty.") + "</color>"); break;
                }

                _cache_targetState = res.targetState;
                _cache_travelDistanceLeft = res.travelDistanceLeft;
            }
        }
    }

    /// <summary>
    /// Each handler only opens a frame for relatedEntityId; the panel stores nothing from it.
    /// </summary>
    public void onClick_setName()
    {
        DroneTransportSetNameFrame.showFrame(relatedEntityId);
    }
    public void onClick_setDestination()
    {
        DroneTransportSetDestinationFrame.showFrame(relatedEntityId);
    }
    public void onClick_manageInventory()
    {
        InventoryFrame.viewItemBufferModule(relatedEntityId);
    }
    public void onClick_loadCondition()
    {
        DroneTransportLoadConditionFrame.showFrame(relatedEntityId);
    }
}
