/*
 * A popup for choosing how many items to split off a slot's stack, which then starts a drag
 * carrying that amount. displayFrame places it at the cursor, prefills half the stack and records
 * the source slot. Buffer slots are recorded by parent entity id with inventory id 0, and other
 * slots by inventory id with entity id 0. The step buttons keep the value between 1 and one less
 * than the stack. OK hands the recorded source and the count to DragManager and then closes the
 * popup.
 */
using System;
using TMPro;
using UnityEngine;

public class InventorySplitStackFrame : MonoBehaviour {
    [SerializeField] public UIInputField uiInput_count;

    private ItemTemplate relatedItemTemplate;
    private UInt32 relatedSlotCount;

    private UInt64 originalInventoryId;
    private UInt64 originalParentEntityId;
    private UInt32 originalSlotId;
    private InventoryFrame.UISlotType orginalSlotType;
    private InventorySlot originalUISlot;

    public void displayFrame(InventorySlot relatedSlot) {
        Vector3 mPos = CursorManager.mousePosition;
        transform.position = new Vector3(mPos.x - 5, mPos.y + 5, mPos.z);
        // Prefill is half the stack, rounded. A stack of 10 shows 5.
        uiInput_count.tmp_inputField.text = Mathf.RoundToInt((float)relatedSlot.currentItemCount / 2f).ToString();

        relatedItemTemplate = relatedSlot.currentItemTemplate;
        relatedSlotCount = relatedSlot.currentItemCount;

        originalSlotId = relatedSlot.slotId;
        if (relatedSlot.type == InventoryFrame.UISlotType.ItemBufferSlot) {
            originalInventoryId = 0;
            originalParentEntityId = InventoryFrame.getParentEntityIdBySlotType(relatedSlot.type);
        }
        else {
            originalInventoryId = InventoryFrame.getInventoryIdBySlotType(relatedSlot.type);
            originalParentEntityId = 0;
        }

        orginalSlotType = relatedSlot.type;
        originalUISlot = relatedSlot;
    }

    /// <summary>
    /// Steps down and wraps. With a stack of 10, 1 becomes 9, and 10 becomes 9. Text that does not
    /// parse leaves the field untouched.
    /// </summary>
    public void decreaseButtonOnClick() {
        int newSplitCount;
        if (Int32.TryParse(uiInput_count.tmp_inputField.text, out newSplitCount)) {
            newSplitCount--;

            if (newSplitCount < 1)
            {
                newSplitCount = (int)relatedSlotCount - 1;
            }
            else 
            if (newSplitCount >= relatedSlotCount)
            {
                newSplitCount = 1;
            }
            
            uiInput_count.tmp_inputField.text = newSplitCount.ToString();
        }
    }

    /// <summary>
    /// Steps up and wraps. With a stack of 10, 9 becomes 10, which is not below the stack size, so
    /// it wraps to 1.
    /// </summary>
    public void increaseButtonOnClick() {

        int newSplitCount;
        if (Int32.TryParse(uiInput_count.tmp_inputField.text, out newSplitCount)) {
            newSplitCount++;

            if (newSplitCount < 1) {
                newSplitCount = (int)relatedSlotCount - 1;
            }
            else 
            if (newSplitCount >= relatedSlotCount) {
                newSplitCount = 1;
            }

            uiInput_count.tmp_inputField.text = newSplitCount.ToString();
        }
    }

    public void abortButtonOnClick() {
        InventoryFrame.hideStackSplitFrame();
    }

    public void okButtonOnClick() {
        if (originalUISlot == null)
        {
            return;
        }

        UInt32 finalSplitCount;
        if (UInt32.TryParse(uiInput_count.tmp_inputField.text, out finalSplitCount)) {
            // Only amounts below the stack size start a split. Negative or non-numeric text fails
            // TryParse.
            if ((finalSplitCount >= 0) && (finalSplitCount < relatedSlotCount)) {
                DragManager.startStackSplitDrag(originalUISlot, originalInventoryId, originalParentEntityId, originalSlotId, orginalSlotType, finalSplitCount, relatedItemTemplate);
            }
        }

        // The popup closes whether or not a split started.
        InventoryFrame.hideStackSplitFrame();
    }
}
