/*
 * Tracks one drag-and-drop gesture at a time across inventory slots, item buffer slots and the
 * hotkey bar. It keeps the picked-up source in a static singleton and shows a floating icon that
 * follows the cursor. A first click on a slot, or startStackSplitDrag, records the source and sets
 * currentMode. The next slot click, drop, or pointer-up on a dump or drop button reads that record
 * and queues the matching lockstep event or hotkey bar change. Every completing path then calls
 * cleanUp, which sets currentMode back to None and hides the icon; a path that skipped it would
 * leave the drag active.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DragManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy. The static entry points return early while it is
    /// null, but cleanUp has no such guard, so cleanUp must only be called while an instance
    /// exists.
    /// </summary>
    private static DragManager singleton;

    /// <summary>
    /// The floating icon. It is shown only while a drag is active, and its game object is toggled
    /// rather than destroyed.
    /// </summary>
    public Image dragImage;
    /// <summary>
    /// Stack count drawn with the icon. It is left empty for counts of 0 or 1, so only real stacks
    /// show a number.
    /// </summary>
    public TextMeshProUGUI dragCount;

    /// <summary>
    /// None means no drag is in progress. A slot click starts a drag only while this is None; in
    /// every other mode the click completes the drag.
    /// </summary>
    private DragAction currentMode = DragAction.None;

    /// <summary>
    /// Identifies the source when it is an inventory slot. On inventory-item drags from a buffer
    /// slot it is 0.
    /// </summary>
    private ulong relatedInventoryId;
    /// <summary>
    /// Identifies the source when it is an item buffer slot. On inventory-item drags from an
    /// inventory slot it is 0.
    /// </summary>
    private ulong relatedParentEntityId;

    /// <summary>
    /// Source slot type. It is compared with ItemBufferSlot to choose between the inventory move,
    /// buffer-to-buffer move and buffer pick-up/put-down events.
    /// </summary>
    private InventoryFrame.UISlotType relatedInventoryType;
    private uint relatedSlotId;
    /// <summary>
    /// The whole stack count for plain drags, or the split amount for SplitItem drags. It is passed
    /// unchanged into the move, split, drop and destroy requests.
    /// </summary>
    private uint relatedItemCount;
    private ItemTemplate relatedItemTemplate;

    /// <summary>
    /// The kind of source being dragged. HotkeyBar drags only fill relatedSlotId and
    /// relatedItemTemplate.
    /// </summary>
    private enum DragAction
    {
        None,
        InventoryItem,
        SplitItem,
        HotkeyBar
    }

    private void Awake()
    {
        // The last instance to wake becomes the one the static methods act on.
        singleton = this;

        // Starts with the icon hidden and no count text, so nothing shows until a drag begins.
        dragImage.gameObject.SetActive(false);
        dragCount.text = "";

        applyStyle();
    }

    private void Update()
    {
        if (currentMode != DragAction.None)
        {
            // Because && binds tighter than ||, the drag is cancelled either when
            // checkForKeyboardModifier(0, 0) holds and the alternate UI action is released, or
            // whenever the cursor is no longer required.
            if (GlobalStateManager.checkForKeyboardModifier(0, 0) && GlobalStateManager.getUIAlternateActionUp() || !GlobalStateManager.checkIfCursorIsRequired())
            {
                cleanUp();
            }
            else
            {
                // Moves this object to the cursor on every frame of an active drag.
                transform.position = CursorManager.mousePosition;
            }
        }
    }

    private void OnDestroy()
    {
        singleton = null;
	}

    /// <summary>
    /// Acts in two phases. With no drag active, a click on a filled, unlocked slot records it as
    /// the source. With a drag active, the click or drop picks the target, queues an event chosen
    /// by the source and target slot types, and ends the drag.
    /// </summary>
    public static void inventorySlotClicked(InventorySlot clickedSlot, bool isDropEvent)
    {
        if (singleton == null)
        {
            return;
        }

        if (singleton.currentMode == DragAction.None)
        {
            // A drop event with nothing being dragged has no source, so it is ignored.
            if (isDropEvent)
            {
                return;
            }

            if (clickedSlot.currentItemTemplate == null)
            {
                return;
            }

            // Hard-locked slots cannot start a drag, although they can still be chosen as a drop
            // target.
            if (clickedSlot.isCurrentlyHardLocked)
            {
                return;
            }

            singleton.currentMode = DragAction.InventoryItem;
            singleton.relatedInventoryType = clickedSlot.type;

            // Buffer slots are addressed by their parent entity, and other slots by an inventory
            // id, so only one of the two ids gets a real value.
            if (clickedSlot.type != InventoryFrame.UISlotType.ItemBufferSlot)
            {
                singleton.relatedInventoryId = InventoryFrame.getInventoryIdBySlotType(clickedSlot.type);
                singleton.relatedParentEntityId = 0uL;
            }
            else
            {
                singleton.relatedInventoryId = 0uL;
                singleton.relatedParentEntityId = InventoryFrame.getParentEntityIdBySlotType(clickedSlot.type);
            }

            singleton.relatedSlotId = clickedSlot.slotId;
            singleton.relatedItemCount = clickedSlot.currentItemCount;
            singleton.relatedItemTemplate = clickedSlot.currentItemTemplate;

            singleton.dragImage.sprite = clickedSlot.uiImage_containingItem.sprite;

            // For example, a stack of 1 shows no number, while a stack of 12 shows "12".
            if (clickedSlot.currentItemCount <= 1u)
            {
                singleton.dragCount.text = "";
            }
            else
            {
                singleton.dragCount.text = clickedSlot.currentItemCount.ToString();
            }

            singleton.dragImage.gameObject.SetActive(true);

            // Tells the inventory frame which slot the drag came from. _cleanUp releases it
            // through dragClickCleanUp with the same slot id and type.
            InventoryFrame.dragClickStart(singleton.relatedSlotId, clickedSlot.type, clickedSlot);
        }
        else if (singleton.currentMode == DragAction.InventoryItem)
        {
            // Both the source and the target are ordinary inventory slots.
            if (clickedSlot.type != InventoryFrame.UISlotType.ItemBufferSlot && singleton.relatedInventoryType != InventoryFrame.UISlotType.ItemBufferSlot)
            {
                // Dropping back onto the same slot of the same inventory queues nothing, but the
                // drag is still ended below.
                if (singleton.relatedInventoryId != InventoryFrame.getInventoryIdBySlotType(clickedSlot.type) || clickedSlot.slotId != singleton.relatedSlotId)
                {
                    GameRoot.addLockstepEvent(new ItemMoveEvent(GameRoot.getClientCharacter(), singleton.relatedInventoryId, singleton.relatedSlotId, InventoryFrame.getInventoryIdBySlotType(clickedSlot.type), clickedSlot.slotId));
                }
            }
            else
            {
                //we are trying to move an item to or from an item buffer
                if (clickedSlot.type == InventoryFrame.UISlotType.ItemBufferSlot && singleton.relatedInventoryType == InventoryFrame.UISlotType.ItemBufferSlot)
                {
                    //buffer to buffer
                    ulong newParentEntityId = InventoryFrame.getParentEntityIdBySlotType(clickedSlot.type);
                    uint newSlotId = clickedSlot.slotId;

                    ulong oldParentEntityId = (ulong)singleton.relatedParentEntityId;
                    uint oldSlotId = (uint)singleton.relatedSlotId;

                    GameRoot.addLockstepEvent(new ItemMoveItemBuffer2BufferEvent(GameRoot.getClientCharacter(), oldParentEntityId, oldSlotId, newParentEntityId, newSlotId, singleton.relatedItemCount));
                }
                else 
                { 
                    // isPickUp is 1 when the item leaves a buffer for an inventory slot, and 0
                    // when it goes from an inventory slot into a buffer. For example, dragging
                    // from buffer slot 3 to inventory slot 7 sends inventorySlotId 7, bufferSlotId
                    // 3 and isPickUp 1.
                    uint isPickUp = 0u;

                    ulong inventoryId = 0uL;
                    uint inventorySlotId = 0u;
                    ulong parentEntityId = 0uL;
                    uint bufferSlotId = 0u;

                    if (clickedSlot.type == InventoryFrame.UISlotType.ItemBufferSlot)
                    {
                        isPickUp = 0u;
                        inventoryId = (ulong)singleton.relatedInventoryId;
                        inventorySlotId = (uint)singleton.relatedSlotId;
                        parentEntityId = InventoryFrame.getParentEntityIdBySlotType(clickedSlot.type);
                        bufferSlotId = clickedSlot.slotId;
                    }
                    else
                    {
                        isPickUp = 1u;
                        inventoryId = InventoryFrame.getInventoryIdBySlotType(clickedSlot.type);
                        inventorySlotId = clickedSlot.slotId;
                        parentEntityId = (ulong)singleton.relatedParentEntityId;
                        bufferSlotId = (uint)singleton.relatedSlotId;
                    }

                    GameRoot.addLockstepEvent(new ItemMoveItemBufferEvent(GameRoot.getClientCharacter(), inventoryId, inventorySlotId, parentEntityId, bufferSlotId, isPickUp, singleton.relatedItemCount));
                }
            }

            // The drag ends whether or not an event was queued.
            DragManager.cleanUp();
        }
        else if (singleton.currentMode == DragManager.DragAction.SplitItem)
        {
            // The routing matches InventoryItem, except that an inventory-to-inventory target
            // sends ItemStackSplitEvent with relatedItemCount as the split amount. The buffer
            // cases reuse the move events, carrying the split count.
            if (clickedSlot.type != InventoryFrame.UISlotType.ItemBufferSlot && singleton.relatedInventoryType != InventoryFrame.UISlotType.ItemBufferSlot)
            {
                if (singleton.relatedInventoryId != InventoryFrame.getInventoryIdBySlotType(clickedSlot.type) || clickedSlot.slotId != singleton.relatedSlotId)
                {
                    GameRoot.addLockstepEvent(new ItemStackSplitEvent(GameRoot.getClientCharacter(), singleton.relatedInventoryId, singleton.relatedSlotId, InventoryFrame.getInventoryIdBySlotType(clickedSlot.type), clickedSlot.slotId, singleton.relatedItemCount));
                }
            }
            else
            {
                //we are trying to move an item to or from an item buffer
                if (clickedSlot.type == InventoryFrame.UISlotType.ItemBufferSlot && singleton.relatedInventoryType == InventoryFrame.UISlotType.ItemBufferSlot)
                {
                    //buffer to buffer
                    ulong newParentEntityId = InventoryFrame.getParentEntityIdBySlotType(clickedSlot.type);
                    uint newSlotId = clickedSlot.slotId;

                    ulong oldParentEntityId = (ulong)singleton.relatedParentEntityId;
                    uint oldSlotId = (uint)singleton.relatedSlotId;

                    GameRoot.addLockstepEvent(new ItemMoveItemBuffer2BufferEvent(GameRoot.getClientCharacter(), oldParentEntityId, oldSlotId, newParentEntityId, newSlotId, singleton.relatedItemCount));
                }
                else
                {
                    uint isPickUp = 0u;

                    ulong inventoryId = 0uL;
                    uint inventorySlotId = 0u;
                    ulong parentEntityId = 0uL;
                    uint bufferSlotId = 0u;

                    if (clickedSlot.type == InventoryFrame.UISlotType.ItemBufferSlot)
                    {
                        isPickUp = 0u;
                        inventoryId = (ulong)singleton.relatedInventoryId;
                        inventorySlotId = (uint)singleton.relatedSlotId;
                        parentEntityId = InventoryFrame.getParentEntityIdBySlotType(clickedSlot.type);
                        bufferSlotId = clickedSlot.slotId;
                    }
                    else
                    {
                        isPickUp = 1u;
                        inventoryId = InventoryFrame.getInventoryIdBySlotType(clickedSlot.type);
                        inventorySlotId = clickedSlot.slotId;
                        parentEntityId = (ulong)singleton.relatedParentEntityId;
                        bufferSlotId = (uint)singleton.relatedSlotId;
                    }

                    GameRoot.addLockstepEvent(new ItemMoveItemBufferEvent(GameRoot.getClientCharacter(), inventoryId, inventorySlotId, parentEntityId, bufferSlotId, isPickUp, singleton.relatedItemCount));
                }
            }

            DragManager.cleanUp();
        }
        else if (singleton.currentMode == DragAction.HotkeyBar)
        {
            // A hotkey bar entry only references a template, so dropping it on an inventory slot
            // just reports the message and ends the drag.
            GlobalStateManager.createPopupErrorMessage(PoMgr._po("DRAG_MANAGER_HOTBAR_TO_INVENTORY_HAS_NO_EFFECT", "Dragging from the hotkey bar to the inventory has no effect."), PopupErrorMessage.PopupErrorMessageType.Error);
            DragManager.cleanUp();
        }
    }

    /// <summary>
    /// The caller supplies the origin explicitly instead of reading it from clickedSlot. The amount
    /// is the part of the stack to move, not the whole stack.
    /// </summary>
    public static void startStackSplitDrag(InventorySlot clickedSlot, ulong originInventoryId, ulong originalParentEntityId, uint originSlotId, InventoryFrame.UISlotType originalType, uint amountToSplit, ItemTemplate itemTemplate)
    {
        if (singleton == null)
        {
            return;
        }

        // Ends any drag already in progress, including its dragClickCleanUp, before the split drag
        // replaces it.
        DragManager.cleanUp();

        singleton.currentMode = DragAction.SplitItem;
        singleton.relatedInventoryType = originalType;
        singleton.relatedInventoryId = originInventoryId;
        singleton.relatedParentEntityId = originalParentEntityId;
        singleton.relatedSlotId = originSlotId;
        singleton.relatedItemCount = amountToSplit;
        singleton.relatedItemTemplate = itemTemplate;

        // The icon comes from the template, because the split part has no slot image of its own.
        singleton.dragImage.sprite = itemTemplate.icon;

        if (amountToSplit <= 1u)
        {
            singleton.dragCount.text = "";
        }
        else
        {
            singleton.dragCount.text = amountToSplit.ToString();
        }

        singleton.dragImage.gameObject.SetActive(true);

        InventoryFrame.dragClickStart(singleton.relatedSlotId, singleton.relatedInventoryType, clickedSlot);
    }

    /// <summary>
    /// Handles a release over the dump button. The request is blocked for Disallow items, and for
    /// DisallowLastInInventory items when crtlModifier is set or only one matching item remains.
    /// Otherwise a confirmation frame is opened to perform the destroy.
    /// </summary>
    public static void dumpItemPointerUp(bool crtlModifier)
    {
        if (singleton == null)
        {
            return;
        }

        if (singleton.currentMode == DragAction.None)
        {
            return;
        }

        if (singleton.currentMode == DragAction.InventoryItem)
        {
            bool showConfirmationFrame = true;

            // The two flag checks are independent ifs, but the flag holds one value, so at most
            // one of them can block.
            if (singleton.relatedItemTemplate.itemDestroyFlags == ItemTemplate.ItemDestroyFlags.Disallow)
            {
                GlobalStateManager.createPopupErrorMessage(ErrorMessageSystem._generateErrorMessage(1025, singleton.relatedItemTemplate.name), PopupErrorMessage.PopupErrorMessageType.Error);
                showConfirmationFrame = false;
            }

            if (singleton.relatedItemTemplate.itemDestroyFlags == ItemTemplate.ItemDestroyFlags.DisallowLastInInventory)
            {
                if (singleton.relatedInventoryType == InventoryFrame.UISlotType.ItemBufferSlot)
                {
                    // Counts matching items in the buffer owned by the parent entity. For example,
                    // a count of 1 blocks the dump, while a count of 3 allows the confirmation.
                    if (crtlModifier || InventoryManager.itemBuffer_countByItemTemplate(singleton.relatedParentEntityId, singleton.relatedItemTemplate.id) == 1u)
                    {
                        GlobalStateManager.createPopupErrorMessage(ErrorMessageSystem._generateErrorMessage(1027, singleton.relatedItemTemplate.name), PopupErrorMessage.PopupErrorMessageType.Error);
                        showConfirmationFrame = false;
                    }
                }
                else
                {
                    if (crtlModifier || InventoryManager.inventoryManager_countByItemTemplateById(singleton.relatedInventoryId, singleton.relatedItemTemplate.id, IOBool.iotrue) == 1u)
                    {
                        GlobalStateManager.createPopupErrorMessage(ErrorMessageSystem._generateErrorMessage(1027, singleton.relatedItemTemplate.name), PopupErrorMessage.PopupErrorMessageType.Error);
                        showConfirmationFrame = false;
                    }
                }
            }

            if (showConfirmationFrame)
            {
                // The frame receives the full source description and the modifier, and the destroy
                // itself is left to it. The frame is then placed at the cursor.
                DestroyItemConfirmationFrame.createFrame(singleton.relatedInventoryType, singleton.relatedItemTemplate, singleton.relatedInventoryId, singleton.relatedSlotId, singleton.relatedItemCount, singleton.relatedParentEntityId, crtlModifier);
                DestroyItemConfirmationFrame.repositionFrame(CursorManager.mousePosition);
            }
        }
        else if (singleton.currentMode == DragAction.SplitItem)
        {
            // Split drags skip the destroy-flag checks and always pass false for the modifier.
            DestroyItemConfirmationFrame.createFrame(singleton.relatedInventoryType, singleton.relatedItemTemplate, singleton.relatedInventoryId, singleton.relatedSlotId, singleton.relatedItemCount, singleton.relatedParentEntityId, false);
            DestroyItemConfirmationFrame.repositionFrame(CursorManager.mousePosition);
        }
        else if (singleton.currentMode == DragAction.HotkeyBar)
        {
            GlobalStateManager.createPopupErrorMessage(PoMgr._po("DRAG_MANAGER_HOTBAR_TO_BUTTON_HAS_NO_EFFECT", "Dragging from the hotkey bar to this button has no effect."), PopupErrorMessage.PopupErrorMessageType.Warning);
        }

        // Runs on every non-empty path, so a blocked request still ends the drag.
        DragManager.cleanUp();
    }

    /// <summary>
    /// Works like dumpItemPointerUp with its own error codes and no modifier, but it queues
    /// ItemDropEvent directly instead of opening a confirmation.
    /// </summary>
    public static void dropItemPointerUp()
    {
        if (singleton == null)
        {
            return;
        }

        if (singleton.currentMode == DragAction.None)
        {
            return;
        }

        if (singleton.currentMode == DragAction.InventoryItem)
        {
            bool showConfirmationFrame = true;

            if (singleton.relatedItemTemplate.itemDestroyFlags == ItemTemplate.ItemDestroyFlags.Disallow)
            {
                GlobalStateManager.createPopupErrorMessage(ErrorMessageSystem._generateErrorMessage(1026, singleton.relatedItemTemplate.name), PopupErrorMessage.PopupErrorMessageType.Error);
                showConfirmationFrame = false;
            }

            if (singleton.relatedItemTemplate.itemDestroyFlags == ItemTemplate.ItemDestroyFlags.DisallowLastInInventory)
            {
                if (singleton.relatedInventoryType == InventoryFrame.UISlotType.ItemBufferSlot)
                {
                    if (InventoryManager.itemBuffer_countByItemTemplate(singleton.relatedParentEntityId, singleton.relatedItemTemplate.id) == 1u)
                    {
                        GlobalStateManager.createPopupErrorMessage(ErrorMessageSystem._generateErrorMessage(1028, singleton.relatedItemTemplate.name), PopupErrorMessage.PopupErrorMessageType.Error);
                        showConfirmationFrame = false;
                    }
                }
                else
                {
                    if (InventoryManager.inventoryManager_countByItemTemplateById(singleton.relatedInventoryId, singleton.relatedItemTemplate.id, IOBool.iotrue) == 1u)
                    {
                        GlobalStateManager.createPopupErrorMessage(ErrorMessageSystem._generateErrorMessage(1028, singleton.relatedItemTemplate.name), PopupErrorMessage.PopupErrorMessageType.Error);
                        showConfirmationFrame = false;
                    }
                }
            }

            if (showConfirmationFrame)
            {
                // Both ids are sent, and one of them is 0 depending on whether the source was a
                // buffer slot.
                GameRoot.addLockstepEvent(new ItemDropEvent(GameRoot.getClientCharacter(), singleton.relatedInventoryId, singleton.relatedSlotId, singleton.relatedItemTemplate.id, singleton.relatedItemCount, singleton.relatedParentEntityId));
            }
        }
        else if (singleton.currentMode == DragAction.SplitItem)
        {
            GameRoot.addLockstepEvent(new ItemDropEvent(GameRoot.getClientCharacter(), singleton.relatedInventoryId, singleton.relatedSlotId, singleton.relatedItemTemplate.id, singleton.relatedItemCount, singleton.relatedParentEntityId));
        }
        else if (singleton.currentMode == DragAction.HotkeyBar)
        {
            GlobalStateManager.createPopupErrorMessage(PoMgr._po("DRAG_MANAGER_HOTBAR_TO_BUTTON_HAS_NO_EFFECT", "Dragging from the hotkey bar to this button has no effect."), PopupErrorMessage.PopupErrorMessageType.Warning);
        }

        DragManager.cleanUp();
    }

    /// <summary>
    /// With no drag active, a left click activates the slot and another click starts a HotkeyBar
    /// drag. With a drag active, the click assigns or swaps templates on the bar.
    /// </summary>
    public static void hotkeyBarSlotClicked(HotkeyBarSlot clickedSlot, bool isLeftClick, bool isDropEvent = false)
    {
        if (singleton == null)
        {
            return;
        }

        if (singleton.currentMode == DragAction.None)
        {
            if (isDropEvent)
            {
                return;
            }

            if (isLeftClick)
            {
                // A left click never starts a drag; it triggers the slot's action immediately.
                GameRoot.getClientCharacter().clientData.userPressedBarSlotCallback(clickedSlot.slotId);
            }
            else
            {
                if (clickedSlot.itemTemplate == null)
                {
                    return;
                }

                singleton.currentMode = DragAction.HotkeyBar;
                singleton.relatedSlotId = clickedSlot.slotId;
                singleton.relatedItemTemplate = clickedSlot.itemTemplate;

                singleton.dragImage.sprite = clickedSlot.uiImage_itemTemplate.sprite;
                singleton.dragImage.gameObject.SetActive(true);
            }
        }
        else if (singleton.currentMode == DragAction.InventoryItem)
        {
            // Only equippable items may be placed on the bar from an inventory drag.
            if (singleton.relatedItemTemplate.isEquippable())
            {
                Character clientCharacter = GameRoot.getClientCharacter();
                if (clientCharacter != null)
                {
                    clientCharacter.clientData.hotkeyBarSlotModifiedCB(clickedSlot.itemTemplate);
                }
                // The bar stores only the template, so the item stays in its inventory slot.
                HotkeyBar.setItemTemplate(clickedSlot.slotId, singleton.relatedItemTemplate);

                if (GameRoot.getClientCharacter().inventoryId != singleton.relatedInventoryId) //user dragged item from inventory, warn them that the dragged item isn't removed from the inventory, only the bar
                {
                    GlobalStateManager.createPopupErrorMessage(PoMgr._po("DRAG_MANAGER_DRAGGING_TO_HOTBAR_DOES_NOT_MOVE_TO_INVENTORY", "Warning: Dragging an item to the hotkey bar does not move it to your inventory."), PopupErrorMessage.PopupErrorMessageType.Warning);
                }
            }
            else
            {
                GlobalStateManager.createPopupErrorMessage(PoMgr._po("DRAG_MANAGER_ITEM_NOT_EQUIPABLE", "This item cannot be equipped."), PopupErrorMessage.PopupErrorMessageType.Warning);
            }

            DragManager.cleanUp();
        }
        else if (singleton.currentMode == DragManager.DragAction.SplitItem)
        {
            Character clientCharacter2 = GameRoot.getClientCharacter();
            if (clientCharacter2 != null)
            {
                clientCharacter2.clientData.hotkeyBarSlotModifiedCB(clickedSlot.itemTemplate);
            }
            // Split drags assign the template without the equippable check made for InventoryItem
            // drags.
            HotkeyBar.setItemTemplate(clickedSlot.slotId, singleton.relatedItemTemplate);
            DragManager.cleanUp();
        }
        else if (singleton.currentMode == DragAction.HotkeyBar)
        {
            Character clientCharacter3 = GameRoot.getClientCharacter();
            if (clientCharacter3 != null)
            {
                clientCharacter3.clientData.hotkeyBarSlotModifiedCB(clickedSlot.itemTemplate);
            }
            // If the target is empty, the template moves and the source slot is cleared. Otherwise
            // the two entries swap: with A in slot 2 and B in slot 5, dragging 2 onto 5 leaves A
            // in 5 and B in 2.
            if (clickedSlot.itemTemplate == null)
            {
                HotkeyBar.setItemTemplate(clickedSlot.slotId, singleton.relatedItemTemplate);
                HotkeyBar.setItemTemplate(singleton.relatedSlotId, null);
            }
            else
            {
                // The target's template is saved before it is overwritten, so the swap does not
                // lose it. Dropping a slot onto itself writes the same template back twice.
                ItemTemplate tempTemp = clickedSlot.itemTemplate;

                HotkeyBar.setItemTemplate(clickedSlot.slotId, singleton.relatedItemTemplate);
                HotkeyBar.setItemTemplate(singleton.relatedSlotId, tempTemp);
            }
            DragManager.cleanUp();
        }
        else
        {
            Debug.LogError("DragManager.hotkeyBarSlotClicked missing implementation!");
        }
    }

    /// <summary>
    /// Returns immediately when no drag is active, so repeated calls have no effect.
    /// </summary>
    private void _cleanUp()
    {
        if (currentMode == DragAction.None)
        {
            return;
        }

        if (currentMode == DragAction.InventoryItem || currentMode == DragAction.SplitItem)
        {
            // Pairs with the InventoryFrame.dragClickStart call made when an inventory or split
            // drag began. HotkeyBar drags never made that call, so they have nothing to release.
            InventoryFrame.dragClickCleanUp(relatedSlotId, relatedInventoryType);
        }
        else if (currentMode == DragAction.HotkeyBar)
        {

        }
        else
        {
            Debug.LogError("DragManager.cleanUp missing implementation!");
        }

        currentMode = DragAction.None;

        // Goes through singleton rather than this; both refer to the same instance when reached
        // through cleanUp.
        singleton.dragImage.gameObject.SetActive(false);
    }

    /// <summary>
    /// Static entry used by all the handlers. It dereferences singleton without a null check.
    /// </summary>
    public static void cleanUp()
    {
        singleton._cleanUp();
    }

    /// <summary>
    /// Sizes the count text and the icon from the current UI preset. The text width is the negated
    /// right padding, so a padding of 6 gives a sizeDelta x of -6, shrinking it inside its anchors.
    /// </summary>
    public void applyStyle()
    {
		UIPresetTemplate uIPreset = GlobalStateManager.getUIPreset();
        this.dragCount.rectTransform.sizeDelta = new Vector2((float)(uIPreset.inventory_slot_text_padding_right * -1), 0f);
        this.dragCount.font = uIPreset.tmp_font_semibold;
        this.dragCount.fontSize = (float)uIPreset.inventory_slot_count_fontSize;

        this.dragImage.rectTransform.sizeDelta = new Vector2((float)uIPreset.inventory_icon_size, (float)uIPreset.inventory_icon_size);
    }
}
