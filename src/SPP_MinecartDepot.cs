/*
 * Shows a minecart depot's screen panel: a grid of pooled item slots for the mining output
 * inventory, one slot each for the rail miner and the track input, a status line and a toggle
 * label. init must run before updatePanel, because it takes the slots from the pool and allocates
 * the unmanaged buffer that updatePanel fills with output slot data; OnDestroy frees that buffer
 * and hands the slots back. Each updatePanel call polls the native depot entity, redraws an
 * inventory only when its update counter changed, and rebuilds the status text only when one of
 * the cached polled values differs. The toggle button changes no state itself but queues a
 * lockstep transition event.
 */
using RENMETIX;
using CubeInterOp;
using System;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using UnityEngine;

public class SPP_MinecartDepot : ScreenPanelProfile_Native
{
    public GameObject slotContainer_miningInventory;

    public ScreenPanel_ItemSlot uiSlot_railMiner;
    public ScreenPanel_ItemSlot uiSlot_railTracks;

    public UIText uiText_status;
    public UIText uiText_stateToggle;

    /// <summary>
    /// Unmanaged memory that receives the output inventory's slot records; it is allocated in init
    /// and released in OnDestroy, so it is IntPtr.Zero until init has run.
    /// </summary>
    private IntPtr inventorySlotBuffer = IntPtr.Zero;
    /// <summary>
    /// Byte size of the unmanaged buffer; it stays -1 until init computes it.
    /// </summary>
    private int inventorySlotBufferSize = -1;

    /// <summary>
    /// Holds at most 12 slots; init fills the first minecartDepot_miningInventorySlots entries, and
    /// updatePanel indexes it by the slot count the inventory call returns.
    /// </summary>
    private ScreenPanel_ItemSlot[] itemSlots_inventory = new ScreenPanel_ItemSlot[12];

    public override void init(BuildableObjectGO bgo, ScreenPanelBase parentPanel)
    {
        base.init(bgo, parentPanel);

        // Each slot comes from the shared pool, is parented without keeping its world position
        // (false), and is styled for a row of the configured slot count.
        for (uint i = 0; i < relatedBOT.minecartDepot_miningInventorySlots; i++)
        {
            itemSlots_inventory[i] = GameRoot.getSppItemSlotSingleTextObjectPool().getObject().GetComponent<ScreenPanel_ItemSlot>();
            itemSlots_inventory[i].transform.SetParent(slotContainer_miningInventory.transform, false);
            itemSlots_inventory[i].applySlotStyleBasedOnRowItems((int)relatedBOT.minecartDepot_miningInventorySlots);
        }

        // The size is the unmanaged size of one CubeInventorySlot times the slot count; if a slot
        // record were 16 bytes, 12 slots would need 192 bytes.
        inventorySlotBufferSize = Unsafe.SizeOf<CubeInventorySlot>() * (int)relatedBOT.minecartDepot_miningInventorySlots;
        inventorySlotBuffer = Marshal.AllocHGlobal(inventorySlotBufferSize);
    }

    void OnDestroy()
    {
        // The buffer is freed before the exit-to-menu check, so it is released on every destroy,
        // while the pooled slots are handed back only when the game is not exiting to the main
        // menu.
        Marshal.FreeHGlobal(inventorySlotBuffer);

        if (GameRoot.ExitToMainMenuCalled) return;

        for (uint i = 0; i < relatedBOT.minecartDepot_miningInventorySlots; i++)
        {
            GameRoot.getSppItemSlotSingleTextObjectPool().returnObject(itemSlots_inventory[i].gameObject);
        }
    }

    /// <summary>
    /// Last polled values behind the status text. The flag caches start at values that the computed
    /// 0/1 flags can never take, so the first successful poll always rebuilds the status text.
    /// </summary>
    private int _cache_currentState = -100000;
    private int _cache_isRailMinerInventoryEmpty = -10000;
    private int _cache_transitionInProgress = -10000;
    private int _cache_railMiner_state = -100000;
    private int _cache_hasConnectedTracks = -10000;
    private ulong _cache_railMinerTemplateId = ulong.MaxValue;
    private int _cache_segmentSlotLength = -1;
    private int _cache_missingTracks = -1;
    private int _cache_noConnectedTracks = -1; 
    /// <summary>
    /// Last seen update counters for each inventory; starting at uint.MaxValue makes the first poll
    /// redraw each inventory unless its counter is itself uint.MaxValue.
    /// </summary>
    private uint _cache_inventory_output_updateCounter = uint.MaxValue;
    private uint _cache_inventory_railMiner_updateCounter = uint.MaxValue;
    private uint _cache_inventory_input_updateCounter = uint.MaxValue;
    private int _cache_railMiner_internalInventoryFull = -1;
    private int _cache_transitionState = -1;

    public override unsafe void updatePanel()
    {
        MinecartDepotPollingUpdateData pollingUpdateData = new MinecartDepotPollingUpdateData();
        // When the native query fails nothing is redrawn and no cache is touched, so the panel
        // keeps its last content.
        if (MinecartDepotGO.minecartDepotEntity_queryPollingData(this.relatedEntityId, ref pollingUpdateData) == IOBool.iotrue)
        {
            // generic data (includes enabled/disabled)
            this.refreshGenericScreenPanelData(pollingUpdateData.genericData);
            
            // core panel variables
            if (pollingUpdateData.inventoryData_output.updateCounter != this._cache_inventory_output_updateCounter)
            {
                // The span is a view over the unmanaged buffer, so after the next call writes the
                // slot records it reads them without another copy.
                ReadOnlySpan<CubeInventorySlot> slots = new ReadOnlySpan<CubeInventorySlot>(inventorySlotBuffer.ToPointer(), inventorySlotBufferSize);
                // Copies the output inventory's slots into the buffer and returns how many were
                // written; only that many UI slots are refreshed.
                uint retrievedSlotLength = InventoryManager.inventoryManager_accessSlotDataById(pollingUpdateData.inventoryId_output, this.inventorySlotBuffer, IOBool.iotrue);
                for (uint i = 0; i < retrievedSlotLength; i++)
                {
                    this.itemSlots_inventory[i].slotUpdateNative(slots[(int)i],
                        (CubeInventory.CategoryLock)pollingUpdateData.inventoryData_output.categoryLock);
                }
                this._cache_inventory_output_updateCounter = pollingUpdateData.inventoryData_output.updateCounter;
            }

            // The rail miner and track slots arrive inline in the polling data, so they need no
            // buffer; each is redrawn only when its own inventory counter moves.
            if (pollingUpdateData.inventoryData_railMiner.updateCounter != this._cache_inventory_railMiner_updateCounter)
            {
                this.uiSlot_railMiner.slotUpdateNative(pollingUpdateData.inventorySlot_railMiner,
                    (CubeInventory.CategoryLock)pollingUpdateData.inventoryData_railMiner.categoryLock);
                this._cache_inventory_railMiner_updateCounter = pollingUpdateData.inventoryData_railMiner.updateCounter;
            }

            if (pollingUpdateData.inventoryData_input.updateCounter != this._cache_inventory_input_updateCounter)
            {
                this.uiSlot_railTracks.slotUpdateNative(pollingUpdateData.inventorySlot_input,
                    (CubeInventory.CategoryLock)pollingUpdateData.inventoryData_input.categoryLock);
                this._cache_inventory_input_updateCounter = pollingUpdateData.inventoryData_input.updateCounter;
            }

            // status text
            int isRailMinerInventoryEmpty = pollingUpdateData.inventorySlot_railMiner.itemTemplateRunningIdx == 65535 ? 1 : 0;
            // The rail miner slot counts as empty when its template running index is 65535, and a
            // connected-track length of -1 means no tracks; for example a length of -1 gives
            // hasConnectedTracks 0 and segmentSlotLength 0.
            int hasConnectedTracks = (pollingUpdateData.connectedTrackSegmentSlotLength == -1) ? 0 : 1;
            ItemTemplate railMinerTemplate = null;
            // The template is looked up only for an occupied slot; it stays null when the slot is
            // empty, and the cache then stores id 0.
            if (isRailMinerInventoryEmpty == 0)
            {
                railMinerTemplate = GameRoot.RunningIdxTable_itemTemplates_all.getDataByRunningIdx(pollingUpdateData.inventorySlot_railMiner.itemTemplateRunningIdx);
            }
            int segmentSlotLength = 0;
            if (hasConnectedTracks == 1)
            {
                segmentSlotLength = pollingUpdateData.connectedTrackSegmentSlotLength;
            }

            int transitionInProgress = pollingUpdateData.transitionInProgress;

            // Any single differing value rebuilds the whole status text; the noConnectedTracks
            // comparison is the hasConnectedTracks flag inverted.
            if (
                this._cache_currentState != pollingUpdateData.depotState
                || this._cache_isRailMinerInventoryEmpty != isRailMinerInventoryEmpty
                || this._cache_transitionInProgress != transitionInProgress
                || this._cache_railMiner_state != pollingUpdateData.railMinerState
                || this._cache_hasConnectedTracks != hasConnectedTracks
                || this._cache_segmentSlotLength != segmentSlotLength
                || this._cache_railMinerTemplateId != (railMinerTemplate == null ? 0 : railMinerTemplate.id)
                || this._cache_noConnectedTracks != ((pollingUpdateData.connectedTrackSegmentSlotLength == -1) ? 1 : 0)
                || this._cache_railMiner_internalInventoryFull != pollingUpdateData.railMiner_internalInventoryFull
                || this._cache_transitionState != pollingUpdateData.transitionState
                || this._cache_missingTracks != pollingUpdateData.missingTracks
                )
            {
                this._refreshStatusText(pollingUpdateData.depotState,
                    isRailMinerInventoryEmpty == 1,
                    transitionInProgress == 1,
                    pollingUpdateData.railMinerState,
                    hasConnectedTracks == 1,
                    segmentSlotLength,
                    railMinerTemplate,
                    pollingUpdateData.missingTracks == 1,
                    pollingUpdateData.railMiner_internalInventoryFull == 1,
                    pollingUpdateData.transitionState);
            }
            
            // The caches are rewritten on every successful poll, whether or not the text was
            // rebuilt.
            this._cache_currentState = pollingUpdateData.depotState;
            this._cache_isRailMinerInventoryEmpty = isRailMinerInventoryEmpty;
            this._cache_transitionInProgress = transitionInProgress;
            this._cache_railMiner_state = pollingUpdateData.railMinerState;
            this._cache_hasConnectedTracks = hasConnectedTracks;
            this._cache_segmentSlotLength = segmentSlotLength;
            this._cache_railMinerTemplateId = railMinerTemplate == null ? 0 : railMinerTemplate.id;

            this._cache_noConnectedTracks = (pollingUpdateData.connectedTrackSegmentSlotLength == -1) ? 1 : 0;
            this._cache_railMiner_internalInventoryFull = pollingUpdateData.railMiner_internalInventoryFull;
            this._cache_transitionState = pollingUpdateData.transitionState;
            this._cache_missingTracks = pollingUpdateData.missingTracks;
        }
    }

    /// <summary>
    /// Picks one status message from the depot state. In state 0 the checks run in order and each
    /// later match overwrites the earlier message, so a transition message beats tracks-too-short,
    /// which beats no-tracks, which beats a missing miner; with no miner and no tracks the text is
    /// "No tracks connected.". In state 1 a transition shows the starting message, otherwise the
    /// rail miner state chooses it. For any other state only the status line is set, to an empty
    /// string.
    /// </summary>
    private void _refreshStatusText(int currentState, bool isRailMinerInventoryEmpty, bool transitionInProgress, int railMiner_state, bool hasConnectedTracks, int segmentSlotLength,
        ItemTemplate railMinerTemplate, bool missingTracks, bool railMiner_internalInventoryFull, byte transitionState)
    {
        string status = "";

        if (currentState == 0) {
            // canStart only marks that some message was already chosen; the start prompt appears
            // only when none of the checks matched.
            bool canStart = false;

            if (isRailMinerInventoryEmpty)
            {
                canStart = true;
                status = PoMgr._po("SPP_MINECART_DEPOT_RAIL_MINER_MISSING", "Rail miner needs to be inserted first.");
            }
            if (!hasConnectedTracks) {
                canStart = true;
                status = PoMgr._po("SPP_MINECART_DEPOT_NO_TRACKS_CONNECTED", "No tracks connected.");

            }
            // This check needs both tracks and an inserted miner's template and compares the
            // connected segment length with the miner's railminer_slotLength; for example, 4
            // against 6 shows the too-short message.
            if (hasConnectedTracks && railMinerTemplate != null && segmentSlotLength < railMinerTemplate.railminer_slotLength)
            {
                canStart = true;
                status = PoMgr._po("SPP_MINECART_DEPOT_TRACKS_TOO_SHORT", "Tracks too short for rail miner, add more tracks.");
            }
            // During a transition the start prompt is suppressed even when transitionState matches
            // no case, leaving whichever earlier message was set, or an empty one.
            if (transitionInProgress)
            {
                canStart = true;
                switch (transitionState)
                {
                    case (byte)MinecartDepotTransitionState.shutdown_empty_inventory:
                        status = PoMgr._po("SPP_MINECART_DEPOT_SHUTDOWN_WAITING_FOR_EMPTY_INVENTORY", "Shutting down. Waiting for empty rail miner inventory.");
                        break;
                    case (byte)MinecartDepotTransitionState.shutdown_empty_tracks:
                        status = PoMgr._po("SPP_MINECART_DEPOT_SHUTDOWN_WAITING_FOR_MINECARTS", "Shutting down. Waiting for minecarts to move to rail miner.");
                        break;
                    // Both the shutdown and shutdown_finished states show the
                    // waiting-for-rail-miner message.
                    case (byte)MinecartDepotTransitionState.shutdown:
                    case (byte)MinecartDepotTransitionState.shutdown_finished:
                        status = PoMgr._po("SPP_MINECART_DEPOT_SHUTDOWN_WAITING_FOR_RAILMINER", "Shutting down. Waiting for rail miner to move to depot.");
                        break;
                    default:
                        break;
                }
            }

            if (!canStart)
            {
                status = PoMgr._po("SPP_MINECART_DEPOT_START", "Start mining process with button below.");
            }

            // While the depot is in state 0 the toggle label reads Launch.
            this.uiText_stateToggle.setText(PoMgr._po("SPP_MINECART_DEPOT_LAUNCH", "Launch Rail Miner"));
            Debug.LogError("not supported anymore");
        }
        else if (currentState == 1)
        {
            bool canStop = false;

            if (transitionInProgress)
            {
                canStop = true;
                status = PoMgr._po("SPP_MINECART_DEPOT_STARTING", "Starting mining operation...");
            }

            if (!canStop)
            {
                // A missing-tracks flag takes precedence over every rail miner state in the chain
                // below, whose states are MinecartDepotState values compared as bytes.
                if (missingTracks)
                {
                    status = PoMgr._po("SPP_MINECART_DEPOT_MISSING_TRACKS", "Missing tracks in depot inventory.");
                }
                else if (railMiner_state == (byte)MinecartDepotState.running)
                {
                    status = PoMgr._po("SPP_MINECART_DEPOT_MINING", "Mining...");
                }
                else if (railMiner_state == (byte)MinecartDepotState.running_miningIsBlockedByReservoir)
                {
                    status = PoMgr._po("SPP_MINECART_DEPOT_BLOCKED_BY_RESERVOIR", "Mining blocked by Reservoir.");
                }
                else if (railMiner_state == (byte)MinecartDepotState.running_miningIsBlockedByOreVein)
                {
                    status = PoMgr._po("SPP_MINECART_DEPOT_BLOCKED_BY_ORE_VEIN", "Mining blocked by Ore Vein.");
                }
                else if (railMiner_state == (byte)MinecartDepotState.running_miningIsBlockedByBuilding)
                {
                    status = PoMgr._po("SPP_MINECART_DEPOT_BLOCKED_BY_BUILDING", "Mining blocked by Building.");
                }
                else if (railMiner_state == (byte)MinecartDepotState.running_railMinerInventoryIsFull)
                {
                    // A full-inventory state still reads as mining unless the miner's internal
                    // inventory flag is also set.
                    if (railMiner_internalInventoryFull)
                    {
                        status = PoMgr._po("SPP_MINECART_DEPOT_INVENTORY_FULL", "Rail miner inventory full.");
                    }
                    else
                    {
                        status = PoMgr._po("SPP_MINECART_DEPOT_MINING", "Mining...");
                    }
                }
                else if (railMiner_state == (byte)MinecartDepotState.running_couldNotReserverArea)
                {
                    status = PoMgr._po("SPP_MINECART_DEPOT_COULD_NOT_RESERVE_AREA", "Could not reserve area.");
                }
                else if (railMiner_state == (byte)MinecartDepotState.running_railMinerCouldNotMineElement)
                {
                    status = PoMgr._po("SPP_MINECART_DEPOT_CANNOT_MINE_ELEMENT", "Rail miner cannot mine element in front.");
                }
                else
                {
                    Debug.LogWarning("MISSING IMPLEMENTATION!");
                }
            }

            // While the depot is in state 1 the toggle label reads Recall.
            this.uiText_stateToggle.setText(PoMgr._po("SPP_MINECART_DEPOT_RECALL", "Recall Rail Miner"));
            Debug.LogError("not supported anymore");
        }
       
        // The status line is written for every state, so a case that sets no message clears it.
        this.uiText_status.setText(status);
    }

    public void onClick_manageInventory()
    {
        // Opens the inventory frame for this depot's entity.
        InventoryFrame.viewMinecartDepotModule(this.relatedEntityId);
    }

    public void onClick_quickTake()
    {
        Debug.LogError("to-do");
    }

    public void onClick_toggleMiningState()
    {
        // The transition is queued as a lockstep event carrying this entity's id; the panel's text
        // changes only when later polls report a different state.
        GameRoot.addLockstepEvent(new MinecartDepotTransitionEvent(this.relatedEntityId));
    }
}
