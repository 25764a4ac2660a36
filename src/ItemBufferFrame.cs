/*
 * Shows the item-buffer slots of one buildable entity at a time. showFrame builds rows and slots
 * from the entity template's itemBufferSlotMap and numbers the slots from 0 in map order. Those
 * numbers are both the dictionary keys and the indices into the polling array. Update runs every
 * frame while the frame is active. It polls the native buffer, pushes each entry into its slot,
 * hides invisible slots and then resizes the rows. hideFrame destroys what showFrame built, so
 * switching entities always rebuilds from scratch.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemBufferFrame : UIFrame {
    /// <summary>
    /// Set by Init.
    /// </summary>
    static ItemBufferFrame singleton;

    [SerializeField] public RectTransform rectTransform;

    private List<InventoryFrame_ItemBufferRow> list_bufferRows = new List<InventoryFrame_ItemBufferRow>();
    private Dictionary<UInt32, InventoryFrame_ItemBufferSlot> dict_inventorySlots = new Dictionary<UInt32, InventoryFrame_ItemBufferSlot>();

    [HideInInspector] public UInt64 currentlyVisibleEntityId;

    /// <summary>
    /// Reused for every poll. The count requested from native code is capped at its 64 entries.
    /// </summary>
    CubeInterOp.ItemBufferPollingUpdateData[] itemBufferPollingUpdateData = new CubeInterOp.ItemBufferPollingUpdateData[64];

    public void Init() {
        singleton = this;
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Reopening the entity already shown does nothing. A different entity first tears down the
    /// current rows.
    /// </summary>
    public void showFrame(UInt64 entityId) {
        if (this.gameObject.activeSelf)
        {
            if (currentlyVisibleEntityId == entityId)
            {
                return;
            }
            else
            {
                hideFrame();
            }
        }

        currentlyVisibleEntityId = entityId;
        BuildableEntity.BuildableEntityGeneralData cData = new BuildableEntity.BuildableEntityGeneralData();
        // A 0 result means the entity's data could not be read, so the frame is closed instead of
        // shown.
        if (BuildingManager.buildingManager_getBuildableEntityGeneralData(currentlyVisibleEntityId, ref cData) == 0) {
            Debug.LogWarning("ItemBufferFrame.refreshFrame: entity is null");
            hideFrame();
            return;
        }
        BuildableObjectTemplate buildableObjectTemplate = ItemTemplateManager.getBuildableObjectTemplate(cData.buildableObjectTemplateId);

        uiHeaderBar.setText(buildableObjectTemplate.parentItemTemplate.name);

        UInt32 nextItemBufferSlotId = 0;

        foreach (BuildableObjectTemplate.ItemBufferUIRow ibufferUIRow in buildableObjectTemplate.itemBufferSlotMap) {
            // A row gets a description column if any one of its slots has a description.
            bool needsDescriptionColumn = false;
            foreach (BuildableObjectTemplate.ItemBufferUIRow.ItemBufferUISlot uiSlot in ibufferUIRow.slots) {
                if (uiSlot.description.Length > 0) {
                    needsDescriptionColumn = true;
                }
            }

            InventoryFrame_ItemBufferRow row = UnityEngine.Object.Instantiate(ResourceDB.ui_itemBufferRow, uiContainer_content_padding.transform, false).GetComponent<InventoryFrame_ItemBufferRow>();
            row.init(ibufferUIRow.header.Length > 0 ? ibufferUIRow.header : "", needsDescriptionColumn, ibufferUIRow.slots.Length);
            list_bufferRows.Add(row);

            foreach (BuildableObjectTemplate.ItemBufferUIRow.ItemBufferUISlot uiSlot in ibufferUIRow.slots) {
                // Ids keep counting across rows. For rows of 2 and 3 slots, the ids are 0–1 and
                // 2–4.
                InventoryFrame_ItemBufferSlot slotUI = row.addSlot(nextItemBufferSlotId, uiSlot.description.Length > 0 ? uiSlot.description : "", uiSlot.flavorType);
                dict_inventorySlots.Add(nextItemBufferSlotId, slotUI);
                nextItemBufferSlotId++;

            }
        }

        applyStyle();

        // Called directly so the slots hold current data before the frame becomes visible.
        Update();

        this.gameObject.SetActive(true);
    }

    public void hideFrame() {
        if (!this.gameObject.activeSelf)
        {
            return;
        }

        currentlyVisibleEntityId = 0;
        foreach (InventoryFrame_ItemBufferRow bufferRow in list_bufferRows)
        {
            GameObject.Destroy(bufferRow.gameObject);
        }
        list_bufferRows.Clear();
        dict_inventorySlots.Clear();

        this.gameObject.SetActive(false);
    }

    void Update() {
        InventoryManager.buildableEntity_populateItemBufferData(currentlyVisibleEntityId, itemBufferPollingUpdateData, (UInt32)Math.Min(dict_inventorySlots.Count, itemBufferPollingUpdateData.Length));

        foreach (KeyValuePair<UInt32, InventoryFrame_ItemBufferSlot> kv in dict_inventorySlots) {
            // Invisible slots are deactivated and not updated, so they keep their last contents
            // until shown again.
            if (!itemBufferPollingUpdateData[kv.Key].flags.checkFlag((byte)CubeInventory.ItemBufferFlags.IsInvisible)) {
                kv.Value.gameObject.SetActive(true);
                kv.Value.slot.slotUpdateNative(itemBufferPollingUpdateData[kv.Key]);
            }
            else
            {
                kv.Value.gameObject.SetActive(false);
            }
        }

        // Rows are resized after the visibility pass, because their column length depends on which
        // slots are active.
        foreach (InventoryFrame_ItemBufferRow bufferRow in list_bufferRows) {
            bufferRow.refreshColumnLengthBasedOnVisibleSlots();
        }
    }

    /// <summary>
    /// Only buffer slots are handled here. Any other slot type only logs an error.
    /// </summary>
    public void relayDragClickStart(UInt32 slotId, InventoryFrame.UISlotType slotType) {
        if (slotType == InventoryFrame.UISlotType.ItemBufferSlot) {
            if (dict_inventorySlots.ContainsKey(slotId)) {
                dict_inventorySlots[slotId].slot.dragClickStart();
            }
        }
        else
        {
            Debug.LogError("MISSING IMPLEMENTATION!");
        }
    }

    public void relayDragClickCleanUp(UInt32 slotId, InventoryFrame.UISlotType slotType) {
        if (slotType == InventoryFrame.UISlotType.ItemBufferSlot) {
            if (dict_inventorySlots.ContainsKey(slotId)) {
                dict_inventorySlots[slotId].slot.dragClickCleanUp();
            }
        }
        else
        {
            Debug.LogError("MISSING IMPLEMENTATION!");
        }
    }

    public void highlightDragRelevantOverlays(InventorySlot originUiSlot, ItemTemplate dragTemplate)
    {
        // The origin slot is matched by reference and passed as drag origin, which exempts it from
        // the hard-lock overlay.
        foreach (InventoryFrame_ItemBufferSlot slot in dict_inventorySlots.Values)
        {
            if (originUiSlot == slot.slot)
            {
                slot.slot.highlightDragRelevantOverlays(true, dragTemplate);
            }
            else
            {
                slot.slot.highlightDragRelevantOverlays(false, dragTemplate);
            }
        }
    }

    public void removeDragRelevantOverlays()
    {
        foreach (InventoryFrame_ItemBufferSlot slot in dict_inventorySlots.Values)
        {
            slot.slot.removeDragRelevantOverlays();
        }
    }

    public override void iec_triggerFrameClose() {
        InventoryFrame.hideFrame();
    }

    public override void applyStyle(bool isManualRefresh = false) {
        base.applyStyle(isManualRefresh);
    }
}
