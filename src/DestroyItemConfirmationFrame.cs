/*
 * Asks the player to confirm destroying items and, on confirmation, queues the matching lockstep
 * destroy event. createFrame replaces any open dialog and keeps only one instance. It writes the
 * message and stores the request's parameters. destroyOnClick picks one of four event variants
 * from the inventory type and the destroy-all flag, then closes the dialog through cancelOnClick.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Networking;
using System;

public class DestroyItemConfirmationFrame : UIFrame {
    private static DestroyItemConfirmationFrame singleton;

    public UIText uiText_message;

    private InventoryFrame.UISlotType relatedInventoryType;
    private ulong inventoryId;
    private uint slotId;
    private uint count;
    private bool destroyAllItemsInsteadOfSlotContent;
    private ulong itemTemplateToDestroyId;
    private ulong relatedParentEntityId;

    /// <summary>
    /// The message shows the slot's count, or in destroy-all mode the total count of that item
    /// template in the item buffer or the inventory.
    /// </summary>
    public static void createFrame(InventoryFrame.UISlotType relatedInventoryType, ItemTemplate itemTemplate, ulong inventoryId, uint slotId, uint count, ulong relatedParentEntityId, bool destroyAllItemsInsteadOfSlotContent = false) {
        // Destroys any earlier dialog first, so a new request replaces the old one and doesn't
        // stack on it.
        if (singleton != null) {
            UnityEngine.Object.Destroy(singleton.gameObject);
        }
        singleton = GameObject.Instantiate(ResourceDB.ui_destroyItemConfirmation, GlobalStateManager.getDefaultUICanvasTransform(true)).GetComponent<DestroyItemConfirmationFrame>();
        
        if (!destroyAllItemsInsteadOfSlotContent) {
            singleton.uiText_message.setText(PoMgr._po("DESTROY_ITEMS_CONFIRMATION", "Destroy the following item?\n<b>{0} x {1}</b>", count, itemTemplate.name));
        } else {
            uint countItemTemplate = 0;
            // The relatedInventoryType parameter is read here, before it is stored on the instance
            // further down.
            if (relatedInventoryType == InventoryFrame.UISlotType.ItemBufferSlot) {
                countItemTemplate = InventoryManager.itemBuffer_countByItemTemplate(relatedParentEntityId, itemTemplate.id);
            } else {
                countItemTemplate = InventoryManager.inventoryManager_countByItemTemplateById(inventoryId, itemTemplate.id, IOBool.iotrue);
            }
            singleton.uiText_message.setText(PoMgr._po("DESTROY_ALL_ITEMS_CONFIRMATION", "Destroy the following items?\n<b>{0} x {1}</b>", countItemTemplate, itemTemplate.name));
        }

        singleton.relatedInventoryType = relatedInventoryType;
        singleton.inventoryId = inventoryId;
        singleton.slotId = slotId;
        singleton.count = count;
        singleton.destroyAllItemsInsteadOfSlotContent = destroyAllItemsInsteadOfSlotContent;
        singleton.itemTemplateToDestroyId = itemTemplate.id;
        singleton.relatedParentEntityId = relatedParentEntityId;
    }

    /// <summary>
    /// Has no effect when no dialog is open.
    /// </summary>
    public static void repositionFrame(Vector2 pos) {
        if (singleton == null) {
            return;
        }
        singleton.transform.position = pos;
    }

    public void destroyOnClick() {
        if (relatedInventoryType == InventoryFrame.UISlotType.ItemBufferSlot) {
            if (!destroyAllItemsInsteadOfSlotContent) {
                GameRoot.addLockstepEvent(new ItemBufferDestroyEvent(GameRoot.getClientCharacter(), singleton.relatedParentEntityId, singleton.itemTemplateToDestroyId, singleton.slotId, singleton.count, false));
            } else {
                // In destroy-all mode the slot and count are sent as 0 with the flag set to true,
                // so the event targets every item of that template in the buffer.
                GameRoot.addLockstepEvent(new ItemBufferDestroyEvent(GameRoot.getClientCharacter(), singleton.relatedParentEntityId, singleton.itemTemplateToDestroyId, 0, 0, true));
            }
        } else {
            if (!destroyAllItemsInsteadOfSlotContent) {
                GameRoot.addLockstepEvent(new ItemDestroyEvent(GameRoot.getClientCharacter(), singleton.inventoryId, singleton.slotId, singleton.count));
            } else {
                GameRoot.addLockstepEvent(new ItemDestroyAllEvent(GameRoot.getClientCharacter(), singleton.inventoryId, singleton.itemTemplateToDestroyId));
            }
        }
        // Each confirmation closes the dialog, so it queues exactly one event.
        cancelOnClick();
    }

    public void cancelOnClick() {
        // Clears the static reference as well, so createFrame and repositionFrame see that no
        // dialog is open.
        GameObject.Destroy(this.gameObject);
        singleton = null;
    }

    public override void iec_triggerFrameClose() {
        cancelOnClick();
    }
}
