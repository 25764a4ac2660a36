/*
 * Lays out one titled row of item buffer slots in a grid. init sets the header and cell geometry,
 * and addSlot instantiates each slot under the grid and keeps it in a list.
 * refreshColumnLengthBasedOnVisibleSlots resizes the grid to the active slots and hides an empty
 * row.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InventoryFrame_ItemBufferRow : MonoBehaviour {
    public GridLayoutGroup gridLayoutGroup;
    public UIText uiText_header;

    private List<InventoryFrame_ItemBufferSlot> list_slots = new List<InventoryFrame_ItemBufferSlot>();

    public void init(string headerText, bool useSlotDescriptions, int columnCount) {
        this.uiText_header.setText(headerText);
        
        // Cells are 25 units taller when slots carry a description.
        this.gridLayoutGroup.cellSize = useSlotDescriptions ? new Vector2(100, 125) : new Vector2(100, 100);
        this.gridLayoutGroup.constraintCount = columnCount;
    }

    public InventoryFrame_ItemBufferSlot addSlot(uint slotId, string description, BuildableObjectTemplate.ItemBufferUIRow.ItemBufferUISlot.ItemBufferUIFlavorType flavorType) {
        InventoryFrame_ItemBufferSlot slot = GameObject.Instantiate(ResourceDB.ui_itemBufferSlot, this.gridLayoutGroup.transform, false).GetComponent<InventoryFrame_ItemBufferSlot>();
        slot.init(description, 100, 100, slotId, flavorType);

        this.list_slots.Add(slot);
        return slot;
    }

    public void refreshColumnLengthBasedOnVisibleSlots() {
        int visibleSlots = 0;
        foreach (InventoryFrame_ItemBufferSlot slot in this.list_slots) {
            if (slot.gameObject.activeSelf) {
                visibleSlots++;
            }
        }

        // One column per visible slot, at least 1: 3 of 5 active give 3 columns, and a row with
        // none is hidden.
        this.gridLayoutGroup.constraintCount = Math.Max(1, visibleSlots);
        this.gameObject.SetActive(visibleSlots > 0);
    }
}
