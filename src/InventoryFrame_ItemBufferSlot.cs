/*
 * Wraps one item buffer slot with an optional description, fixes its layout size and initialises
 * it as an ItemBufferSlot.
 */
using UnityEngine;
using UnityEngine.UI;

public class InventoryFrame_ItemBufferSlot : MonoBehaviour {
    public UIText uiText_description;
    public InventorySlot slot;
    public LayoutElement slotLayout;

    public void init(string description, int slotWidth, int slotHeight, uint slotId, BuildableObjectTemplate.ItemBufferUIRow.ItemBufferUISlot.ItemBufferUIFlavorType flavorType) {
        // An empty description hides the text object instead of showing a blank label.
        if (description == "") {
            this.uiText_description.gameObject.SetActive(false);
        } else {
            this.uiText_description.setText(description);
        }

        this.slotLayout.minWidth = slotWidth;
        this.slotLayout.preferredWidth = slotWidth;
        this.slotLayout.minHeight = slotHeight;
        this.slotLayout.preferredHeight = slotHeight;

        this.slot.init(InventoryFrame.UISlotType.ItemBufferSlot, slotId, flavorType);
    }
}
