/*
 * Shows the inventory of one storage entity in a grid of 256 slot objects created once in Init.
 * showFrame resolves the entity to an inventory id through BuildingManager, reads the slot count
 * and soft-lock index, and sizes the visible grid. While the frame is active, Update polls the
 * inventory's update counter and copies slot data into a native buffer only when that counter
 * changes. The soft-lock buttons and text field never edit the inventory directly: they compute a
 * new first soft-locked slot index and queue a SetSoftLockForInventory lockstep event, and the
 * display follows on a later Update.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;

public class StorageFrame : UIFrame {
    private static StorageFrame singleton;

    public GameObject itemSlotContainer;
    public RectTransform rectTransform;
    public GameObject softLockContainer;
    public UIInputField uiInputField_softLockCounter;
    public GameObject buttonRow_autoSort;
    private Dictionary<uint, InventorySlot> dict_inventorySlots = new Dictionary<uint, InventorySlot>();
    /// <summary>
    /// Compared against a uint update counter, so ulong.MaxValue can never match and the first
    /// Update after showFrame always rebuilds the slots.
    /// </summary>
    private ulong lastUpdateCounter = ulong.MaxValue;

    /// <summary>
    /// Zero means no entity is shown; hideFrame resets it and getInventoryEntityId checks it.
    /// </summary>
    [HideInInspector] public ulong currentlyVisibleEntityId = 0;
    private uint visibleSlots;
    private bool hasSoftLockButton = false;

    /// <summary>
    /// Size in bytes of the unmanaged buffer that inventoryManager_accessSlotDataById fills, enough
    /// for 256 slot structs.
    /// </summary>
    private int cubeInventorySlotsBufferSize;
    private IntPtr cubeInventorySlotsBuffer = IntPtr.Zero;

    /// <summary>
    /// Any real locked-slot count differs from this start value, so the first refresh always writes
    /// the text, also when the count is 0.
    /// </summary>
    private uint _lastSetLockedSlots = uint.MaxValue - 1; //small hack to have the changed statement definitly applying and setting the text for 0

    public void Init() {
        singleton = this;
        
        //Alloc native buffer
        cubeInventorySlotsBufferSize = Unsafe.SizeOf<CubeInterOp.CubeInventorySlot>() * 256;
        // Freed in OnDestroy, so Init must run exactly once before the frame is destroyed.
        cubeInventorySlotsBuffer = Marshal.AllocHGlobal(cubeInventorySlotsBufferSize);

        // Slot ids 0 to 255 become the dictionary keys that Update looks up by slot index.
        for (uint i = 0; i < 256; i++) {
            GameObject inventorySlot = GameObject.Instantiate(ResourceDB.ui_inventorySlot, itemSlotContainer.transform, false);
            InventorySlot script = inventorySlot.GetComponent<InventorySlot>();
            script.init(InventoryFrame.UISlotType.StorageInventory, i);
            dict_inventorySlots.Add(script.slotId, script);
        }

        buttonRow_autoSort.SetActive(false);
        gameObject.SetActive(false);
    }

    private void OnDestroy() {
        Marshal.FreeHGlobal(cubeInventorySlotsBuffer);
    }

    public void showFrame(ulong entityId) {
        // Showing the entity that is already open does nothing; showing another one hides the
        // current frame first.
        if (gameObject.activeSelf) {
            if(currentlyVisibleEntityId == entityId) {
                return;
            }
            hideFrame();
        }
        currentlyVisibleEntityId = entityId;
        // Forces a full slot rebuild on the next Update even if the new inventory has the same
        // counter value as the old one.
        lastUpdateCounter = ulong.MaxValue;
        BuildableEntity.BuildableEntityGeneralData entityGeneralData = default(BuildableEntity.BuildableEntityGeneralData);
        if (BuildingManager.buildingManager_getBuildableEntityGeneralData(currentlyVisibleEntityId, ref entityGeneralData) == IOBool.iofalse) {
            Debug.LogWarning("storageFrame.refreshFrame: entity is null");
            hideFrame();
            return;
        }
        BuildableObjectTemplate relatedBot = ItemTemplateManager.getBuildableObjectTemplate(entityGeneralData.buildableObjectTemplateId);
        ulong inventoryId = 0;
        if (BuildingManager.buildingManager_getInventoryAccessors(entityId, 0, ref inventoryId) == IOBool.iofalse) {
            Debug.LogWarning("storageFrame.refreshFrame: buildingManager_getInventoryAccessors is invalid");
            hideFrame();
            return;
        }
        uint slotCount = 0;
        uint mainCategories = 0;
        uint firstSoftLockedSlotIdx = 0;
        InventoryManager.inventoryManager_getAuxiliaryDataById(inventoryId, ref slotCount, ref mainCategories, ref firstSoftLockedSlotIdx, IOBool.iotrue);

        uiHeaderBar.setText(relatedBot.parentItemTemplate.name);
        visibleSlots = InventoryFrame.adjustSlotCount(dict_inventorySlots, slotCount, itemSlotContainer, InventoryFrame.UISlotType.StorageInventory);

        // The soft-lock controls appear only when the entity passes the type check for 8ul and its
        // template does not disable loaders; otherwise uint.MaxValue is passed so the counter
        // shows 0.
        if (EntityManager.checkForEntityType(entityId, 8ul) && !relatedBot.disableLoaders) {
            hasSoftLockButton = true;
            _refreshSoftLockedSlotStyle(slotCount, firstSoftLockedSlotIdx);
        } else {
            hasSoftLockButton = false;
            _refreshSoftLockedSlotStyle(slotCount, uint.MaxValue);
        }
        softLockContainer.SetActive(hasSoftLockButton);

        if (EntityManager.checkForEntityType(entityId, 8ul)) {
            buttonRow_autoSort.SetActive(true);
        }

        applyStyle(false);
        // Update is called before activation so the slots are filled on the first visible frame.
        Update();
        gameObject.SetActive(true);
    }

    /// <summary>
    /// uint.MaxValue means no slot is soft-locked; otherwise the locked slots run from the index to
    /// the end, so 20 slots with index 16 gives 4. The text is written only when this count
    /// changes.
    /// </summary>
    private void _refreshSoftLockedSlotStyle(uint slotCount, uint firstSoftLockedSlotIdx) {
        uint lockedSlots = 0;
        if (firstSoftLockedSlotIdx != uint.MaxValue) {
            lockedSlots = slotCount - firstSoftLockedSlotIdx;
        }
        if (_lastSetLockedSlots != lockedSlots) {
            uiInputField_softLockCounter.tmp_inputField.text = lockedSlots.ToString();
            _lastSetLockedSlots = lockedSlots;
        }
    }

    public void hideFrame() {
        if (!gameObject.activeSelf) {
            return;
        }
        currentlyVisibleEntityId = 0;
        if (buttonRow_autoSort.activeSelf) {
            buttonRow_autoSort.SetActive(false);
        }
        gameObject.SetActive(false);
    }

    private bool _getInventoryOfRelatedEntity(out ulong inventoryId) {
        inventoryId = 0;
        if(BuildingManager.buildingManager_getInventoryAccessors(currentlyVisibleEntityId, 0, ref inventoryId) == IOBool.iofalse) {
            hideFrame();
            return false;
        }
        return true;
    }

    unsafe private void Update() {
        ulong inventoryId = 0;
        // If the entity or its inventory has gone away while the frame is open, the frame closes
        // itself.
        if (BuildingManager.buildingManager_getInventoryAccessors(currentlyVisibleEntityId, 0, ref inventoryId) == IOBool.iofalse) {
            hideFrame();
            return;
        }
        uint slotCount = 0;
        uint mainCategories = 0;
        uint firstSoftLockedSlotIdx = 0;
        InventoryManager.inventoryManager_getAuxiliaryDataById(inventoryId, ref slotCount, ref mainCategories, ref firstSoftLockedSlotIdx, IOBool.iotrue);

        uint newUpdateCounter = InventoryManager.inventoryManager_getUpdateCounterById(inventoryId, IOBool.iotrue);
        if (lastUpdateCounter != newUpdateCounter) {
            ReadOnlySpan<CubeInterOp.CubeInventorySlot> cubeInventorySlots = new ReadOnlySpan<CubeInterOp.CubeInventorySlot>(cubeInventorySlotsBuffer.ToPointer(), cubeInventorySlotsBufferSize);
            uint filledSlots = InventoryManager.inventoryManager_accessSlotDataById(inventoryId, cubeInventorySlotsBuffer, IOBool.iotrue);
            // Only the filled slots returned by the native call are updated; slot i is soft-locked
            // when an index is set and i is at or past it, so with index 16 slots 16 and above are
            // locked.
            for (uint i = 0; i < filledSlots; i++) {
                InventorySlot inventorySlot = dict_inventorySlots[i];
                CubeInterOp.CubeInventorySlot cubeSlot = cubeInventorySlots[(int) i];
                CubeInventory.CategoryLock categoryLock = (CubeInventory.CategoryLock)mainCategories;
                bool softLocked = (firstSoftLockedSlotIdx != uint.MaxValue && i >= firstSoftLockedSlotIdx);
                inventorySlot.slotUpdateNative(cubeSlot, categoryLock, softLocked);
            }
            _refreshSoftLockedSlotStyle(slotCount, firstSoftLockedSlotIdx);
            // The counter is stored only after all slots are updated, so the next frame skips the
            // copy until the inventory changes again.
            lastUpdateCounter = newUpdateCounter;
        }
    }

    #region publicAccessFunctions
    /// <summary>
    /// Returns the inventory id of the shown entity, or 0 when nothing is shown or the lookup
    /// fails, in which case the frame also closes.
    /// </summary>
    public ulong getInventoryEntityId() {
        if (currentlyVisibleEntityId == 0) {
            return 0;
        }
        ulong inventoryId = 0;
        if (BuildingManager.buildingManager_getInventoryAccessors(currentlyVisibleEntityId, 0, ref inventoryId) == IOBool.iofalse) {
            Debug.LogWarning("storageFrame.getInventoryEntityId: buildingManager_getInventoryAccessors is invalid");
            hideFrame();
            return 0;
        }
        return inventoryId;
    }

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

    /// <summary>
    /// Locks one more slot: with no lock the last slot becomes locked, so 20 slots give index 19;
    /// otherwise the index moves down by one and stays at 0 once it gets there.
    /// </summary>
    public void slm_plus() {  //soft lock plus
        ulong inventoryId;
        if(!singleton._getInventoryOfRelatedEntity(out inventoryId)) {
            return;
        }
        uint slotCount = 0;
        uint mainCategories = 0;
        uint firstSoftLockedSlotIdx = 0;
        InventoryManager.inventoryManager_getAuxiliaryDataById(inventoryId, ref slotCount, ref mainCategories, ref firstSoftLockedSlotIdx, IOBool.iofalse);
        if(firstSoftLockedSlotIdx == uint.MaxValue) {
            firstSoftLockedSlotIdx = slotCount - 1;
        }else if (firstSoftLockedSlotIdx > 0u) {
            firstSoftLockedSlotIdx--;
        }
        firstSoftLockedSlotIdx = (uint)Mathf.Clamp((int)firstSoftLockedSlotIdx, 0, slotCount - 1);
        GameRoot.addLockstepEvent(new SetSoftLockForInventory(GameRoot.getClientCharacter(), inventoryId, firstSoftLockedSlotIdx));
    }

    public void slm_onValueChange() {
        ulong inventoryId;
        if (!singleton._getInventoryOfRelatedEntity(out inventoryId)) {
            return;
        }
        uint slotCount = 0;
        uint mainCategories = 0;
        uint firstSoftLockedSlotIdx = 0;
        InventoryManager.inventoryManager_getAuxiliaryDataById(inventoryId, ref slotCount, ref mainCategories, ref firstSoftLockedSlotIdx, IOBool.iofalse);

        // Text that is empty or not a valid unsigned number is ignored, so a partly typed value
        // sends no event.
        uint convertedTextValue = 0;
        bool hasValidText = false;
        if (uiInputField_softLockCounter.tmp_inputField.text.Length > 0) {
            try {
                convertedTextValue = Convert.ToUInt32(uiInputField_softLockCounter.tmp_inputField.text);
                hasValidText = true;
            } catch (Exception) {
                hasValidText = false;
            }
        }
        if (!hasValidText) {
            return;
        }

        // A count above the slot count resets the text to the slot count and returns without
        // sending an event.
        if(convertedTextValue > slotCount) {
            uiInputField_softLockCounter.tmp_inputField.text = slotCount.ToString();
            return;
        }
        uint newFirstSoftLockedSlotIdx = uint.MaxValue;
        // A count of n locks the last n slots, so 4 of 20 gives index 16, while 0 becomes
        // uint.MaxValue and removes the lock; an event is queued only when the index changes.
        if(convertedTextValue > 0u) {
            newFirstSoftLockedSlotIdx = slotCount - convertedTextValue;
        }
        if(firstSoftLockedSlotIdx != newFirstSoftLockedSlotIdx) {
            GameRoot.addLockstepEvent(new SetSoftLockForInventory(GameRoot.getClientCharacter(), inventoryId, newFirstSoftLockedSlotIdx));
        }
    }

    /// <summary>
    /// Unlocks one slot by moving the index up; when it reaches the slot count, such as 19 becoming
    /// 20 with 20 slots, it becomes uint.MaxValue and no slot is locked.
    /// </summary>
    public void slm_minus() {  //soft lock minus
        ulong inventoryId;
        if (!singleton._getInventoryOfRelatedEntity(out inventoryId)) {
            return;
        }
        uint slotCount = 0;
        uint mainCategories = 0;
        uint firstSoftLockedSlotIdx = 0;
        InventoryManager.inventoryManager_getAuxiliaryDataById(inventoryId, ref slotCount, ref mainCategories, ref firstSoftLockedSlotIdx, IOBool.iofalse);
        if (firstSoftLockedSlotIdx == uint.MaxValue) {
            return;
        }else {
            firstSoftLockedSlotIdx++;
        }
        if (firstSoftLockedSlotIdx >= slotCount) {
            firstSoftLockedSlotIdx = uint.MaxValue;
        }
        GameRoot.addLockstepEvent(new SetSoftLockForInventory(GameRoot.getClientCharacter(), inventoryId, firstSoftLockedSlotIdx));
    }

    #endregion
    /// <summary>
    /// Closing this frame closes the inventory frame.
    /// </summary>
    public override void iec_triggerFrameClose() {     //ESC or E Button
        InventoryFrame.hideFrame();
    }

    public override void applyStyle(bool isManualRefresh = false) {
        base.applyStyle(isManualRefresh);
        UIPresetTemplate preset = GlobalStateManager.getUIPreset();
        int rowCount = (int)(visibleSlots + (hasSoftLockButton ? 1 : 0)) / preset.character_inventory_column_count;
        if (visibleSlots % preset.character_inventory_column_count != 0) {
            rowCount++;
        }
        // Width is two content paddings plus all columns and the spacing between them, so 10
        // columns of size 40 with spacing 4 and padding 8 give 16 + 400 + 36 = 452; the height is
        // kept.
        rectTransform.sizeDelta = new Vector2(preset.windowContentPadding * 2 +
            preset.getInventorySlotSize() * preset.character_inventory_column_count +
            (preset.character_inventory_column_count - 1) * preset.inventory_slot_spacing,
            rectTransform.sizeDelta.y);

    }

    public void onClick_inventorySort() {
        ulong inventoryId = 0;
        bool hasAccess = BuildingManager.buildingManager_getInventoryAccessors(currentlyVisibleEntityId, 0, ref inventoryId) != IOBool.iofalse;
        if (!hasAccess) {
            return;
        }
        InventorySortEvent sortingEvent = new InventorySortEvent(inventoryId);
        // Lag compensation runs locally before the sort event is queued for lockstep.
        sortingEvent.runLagCompensation();
        GameRoot.addLockstepEvent(sortingEvent);
    }
}
