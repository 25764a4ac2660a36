/*
 * Shows the client character's inventory slots and copies native slot data into them each frame.
 * Update polls until a client character exists and caches its inventory id and native pointer.
 * From then on it resizes the slot widgets to the native slot count and reads the slot data only
 * when the inventory's update counter changes. The read goes into one unmanaged buffer that Init
 * allocates and OnDestroy frees, so Init has to run before slot reading starts. The other members
 * relay drag clicks to slots, queue a sort event and size the trash and drop buttons.
 */
using System;
using System.Collections.Generic;
using CubeInterOp;
using UnityEngine;
using UnityEngine.UI;
using Unity.Mathematics;

public class CharacterInventoryFrame: UIFrame {
    public GameObject itemSlotContainer;
    public RectTransform rectTransform;
    public InventoryTrashButton trashButton;
    public InventoryDropButton dropButton;

    /// <summary>
    /// Slot widgets keyed by slot index; Update looks entries up by their position 0..count-1.
    /// </summary>
    private Dictionary<uint, InventorySlot> dict_inventorySlots = new Dictionary<uint, InventorySlot>();
    
    /// <summary>
    /// Zero means no client character has been seen yet; Update treats it as the signal to keep
    /// polling.
    /// </summary>
    private ulong clientInventoryId = 0;
    private ulong clientInventoryPtr = 0;

    /// <summary>
    /// Starts at the largest value so the first real counter, e.g. 0, differs from it and forces an
    /// initial read of all slots.
    /// </summary>
    private ulong lastUpdateCounter = ulong.MaxValue;

    private IntPtr cubeInventorySlotsBuffer = IntPtr.Zero;
    private int cubeInventorySlotsBufferSize;

    public void Init() {
        // Since we don't yet have a character reference we allocate the unmanaged memory buffer once
        // and then keep reusing it in real time for each update. The size is currently the size of
        // the cube inventory struct multiplied by the max count of slots
        cubeInventorySlotsBufferSize = System.Runtime.CompilerServices.Unsafe.SizeOf<CubeInventorySlot>() * 256;
        cubeInventorySlotsBuffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(cubeInventorySlotsBufferSize);
    }

    private void OnDestroy() {
        System.Runtime.InteropServices.Marshal.FreeHGlobal(cubeInventorySlotsBuffer);
    }

    /// <summary>
    /// Resizes the slot widgets to the assigned character's slot count as soon as that character is
    /// known, before Update's own polling does.
    /// </summary>
    public void characterAssignedCallback(Character c){
        InventoryFrame.adjustSlotCount(this.dict_inventorySlots, InventoryManager.inventoryManager_getInventorySlotCountByPtr(c.inventoryPtr), itemSlotContainer, InventoryFrame.UISlotType.CharacterInventory);
    }

    private unsafe void Update() {
        // The frame that first finds the character only caches its id and pointer and returns, so
        // slots are first read on the next frame.
        if (clientInventoryId == 0) {
            Character c = GameRoot.getClientCharacter();
            if (c != null) {
                clientInventoryId = c.inventoryId;
                clientInventoryPtr = c.inventoryPtr;
            }
            return;
        }
        
        uint slotCount = InventoryManager.inventoryManager_getInventorySlotCountByPtr(clientInventoryPtr);
            
        // Runs every frame, before the counter check, so the slot widget count follows the native
        // slot count even when slot contents are unchanged.
        InventoryFrame.adjustSlotCount(this.dict_inventorySlots, slotCount, itemSlotContainer, InventoryFrame.UISlotType.CharacterInventory);
        
        ulong updateCounter = InventoryManager.inventoryManager_getUpdateCounterByPtr(clientInventoryPtr, IOBool.iotrue);
            
        // Skips the native copy while the counter is unchanged. For example, with a stored value
        // of 7 and a fresh value of 7 nothing is read; a fresh value of 8 reads all slots once and
        // stores 8.
        if (lastUpdateCounter != updateCounter) {
            var span = new ReadOnlySpan<CubeInventorySlot>(cubeInventorySlotsBuffer.ToPointer(), cubeInventorySlotsBufferSize);
                
            // The native call fills the shared buffer that the span above views, and it returns
            // how many slots it wrote.
            uint count = InventoryManager.inventoryManager_accessSlotDataByPtr(clientInventoryPtr, cubeInventorySlotsBuffer, IOBool.iotrue);

            for(uint i = 0; i < count; i++) {
                // Uses the dictionary indexer, so it needs a widget for every index below count; a
                // missing key throws KeyNotFoundException.
                dict_inventorySlots[i].slotUpdateNative(span[(int)i], CubeInventory.CategoryLock.None, false);
            }

            lastUpdateCounter = updateCounter;
        }
    }

    public ulong getInventoryEntityId() {
        return clientInventoryId;
    }

    /// <summary>
    /// Unknown slot ids are ignored, so stale ids from a drag do nothing.
    /// </summary>
    public void relayDragClickStart(uint slotId) {
        if (dict_inventorySlots.ContainsKey(slotId)) {
            dict_inventorySlots[slotId].dragClickStart();
        }
    }

    public void relayDragClickCleanUp(uint slotId) {
        if (dict_inventorySlots.ContainsKey(slotId)) {
            dict_inventorySlots[slotId].dragClickCleanUp();
        }
    }

    public override void applyStyle(bool isManualRefresh = false) {
        base.applyStyle(isManualRefresh);
        UIPresetTemplate preset = GlobalStateManager.getUIPreset();

        trashButton.layoutElement.minHeight = preset.button_height;
        dropButton.layoutElement.minHeight = preset.button_height;
    }

    public float getWindowWidth() {
        return rectTransform.rect.width;
    }

    public void onClick_inventorySort() {
        // The sort runs lag compensation on the client first and is then queued as a lockstep
        // event for the client inventory id.
        InventorySortEvent inventorySortEvent = new InventorySortEvent(clientInventoryId);
        inventorySortEvent.runLagCompensation();
        GameRoot.addLockstepEvent(inventorySortEvent);
    }

    public override void iec_triggerFrameClose() {
        InventoryFrame.hideFrame();
    }
}
