/*
 * Shows one inventory or item-buffer slot in the UI, mirrors the native slot data into images and
 * a count label, and passes pointer input on to the drag, quick-move, stack-split and build-mode
 * systems. The two slotUpdateNative overloads turn native slot structures into a common refreshUI
 * call. refreshUI caches what it displays in the public current* fields. Tooltip display, drag
 * overlays and click handling read those fields later, so they must be kept in step with what is
 * drawn. init should run before the first update because type and flavorType decide tooltip text,
 * the residual fallback icon and which click actions apply.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InventorySlot : MonoBehaviour,
    IPointerClickHandler,
    IPointerEnterHandler,
    IPointerExitHandler,
    IBeginDragHandler,
    IEndDragHandler,
    IDropHandler
    , IDragHandler
{
    /// <summary>
    /// Separate layered images for the background, item, lock, highlight and grey-out visuals, so
    /// each state can be switched on or off without touching the others.
    /// </summary>
    [SerializeField] public Image uiImage_slotBG;
    [SerializeField] public Image uiImage_containingItem;
    [SerializeField] public Image uiImage_lockedItem;
    [SerializeField] public Image uiImage_lockedCategory;
    [SerializeField] public Image uiImage_highlight;
    [SerializeField] public Image uiImage_greyOut;
    [SerializeField] public UIText uiText_count;

    [SerializeField] public Image uiImage_softLockIcon;
    [SerializeField] public Image uiImage_softLockOverlay;
    [SerializeField] public Image uiImage_hardLockIcon;
    [SerializeField] public Image uiImage_hardLockOverlay;

    [SerializeField] public Image uiImage_genericOverlayIcon;
    [SerializeField] public Image uiImage_genericOverlayBG;


    /// <summary>
    /// Set by init; together these tell the frames and DragManager which inventory and which index
    /// this UI slot stands for.
    /// </summary>
    [HideInInspector] public InventoryFrame.UISlotType type;
    [HideInInspector] public uint slotId;
    [HideInInspector] public BuildableObjectTemplate.ItemBufferUIRow.ItemBufferUISlot.ItemBufferUIFlavorType flavorType;

    /// <summary>
    /// Cache of the state last passed to refreshUI. The inventory overload of slotUpdateNative
    /// compares incoming data against it to skip redundant redraws.
    /// </summary>
    [HideInInspector] public ItemTemplate currentItemTemplate = null;
    [HideInInspector] public uint currentItemCount = 0;
    [HideInInspector] public ItemTemplate currentlyLockedTemplate = null;
    [HideInInspector] public CubeInventory.CategoryLock currentlyLockedCategory = CubeInventory.CategoryLock.None;
    [HideInInspector] public bool isCurrentlySoftLocked = false;
    [HideInInspector] public bool isCurrentlyHardLocked = false;
    /// <summary>
    /// Raw item-buffer flags. The inventory overload resets them to 0, so the hard-lock check in
    /// highlightDragRelevantOverlays only ever fires for buffer data.
    /// </summary>
    [HideInInspector] public byte currentFlags = 0;
    /// <summary>
    /// For AutoProducerCategory locks, holds a crafting-tag running index taken from the buffer's
    /// locked-item field. It is 0 for every other lock.
    /// </summary>
    [HideInInspector] public byte currentGenericData01 = 0;

    /// <summary>
    /// True while the pointer is over the slot, so refreshes and OnDisable know whether a tooltip
    /// belongs to this slot.
    /// </summary>
    bool tooltipVisible;

    /// <summary>
    /// Padding is applied once on creation; ItemBufferFrame does not call this again per slot.
    /// </summary>
    void Awake()
    {
        applyStyle();
    }

    /// <summary>
    /// flavorType defaults to None, which gives no residual fallback icon and no fuel or residual
    /// tooltip text.
    /// </summary>
    public void init(InventoryFrame.UISlotType type, uint slotId, BuildableObjectTemplate.ItemBufferUIRow.ItemBufferUISlot.ItemBufferUIFlavorType flavorType = BuildableObjectTemplate.ItemBufferUIRow.ItemBufferUISlot.ItemBufferUIFlavorType.None)
    {
        this.type = type;
        this.slotId = slotId;
        this.flavorType = flavorType;
    }

    public void setCountFontSize(int fontSize)
    {
        uiText_count.tmp.fontSize = fontSize;
    }

    /// <summary>
    /// Inventory variant. UInt16.MaxValue marks a missing template index. A slot whose count is 0
    /// is treated as empty even when a template index is present. refreshUI runs only when the
    /// item, count, locked template, category or either lock flag differs from the cached values,
    /// so an unchanged slot costs no UI writes per poll.
    /// </summary>
    public void slotUpdateNative(CubeInterOp.CubeInventorySlot slot, CubeInventory.CategoryLock categoryLock, bool isSoftLocked = false)
    {
        ItemTemplate lockedTemplate = null;
        if ((slot.lockedTemplateRunningIdx != UInt16.MaxValue))
        {
            lockedTemplate = GameRoot.RunningIdxTable_itemTemplates_all.getDataByRunningIdx(slot.lockedTemplateRunningIdx);
        }

        // Inventory slots carry no buffer flags. Clearing them keeps a stale hard-lock flag from
        // an earlier buffer update from affecting drag overlays.
        currentFlags = 0;

        if ((slot.itemTemplateRunningIdx != UInt16.MaxValue) && (slot.itemCount > 0))
        {
            ItemTemplate itemTemplate = GameRoot.RunningIdxTable_itemTemplates_all.getDataByRunningIdx(slot.itemTemplateRunningIdx);
            if ((itemTemplate != currentItemTemplate) || (slot.itemCount != currentItemCount) || (lockedTemplate != currentlyLockedTemplate) || (categoryLock != currentlyLockedCategory) || ((slot.isLocked == IOBool.iotrue) != isCurrentlyHardLocked) || (isSoftLocked != isCurrentlySoftLocked))
            {
                // Only the id is passed; refreshUI resolves the template again through
                // ItemTemplateManager.
                refreshUI(itemTemplate.id, slot.itemCount, lockedTemplate, categoryLock, isSoftLocked, slot.isLocked == IOBool.iotrue);
            }
        }
        else
        {
            //empty item data;
            if ((currentItemTemplate != null)
                || (currentItemCount != 0)
                || (lockedTemplate != currentlyLockedTemplate)
                || (categoryLock != currentlyLockedCategory)
                || ((slot.isLocked == IOBool.iotrue) != isCurrentlyHardLocked)
                || (isSoftLocked != isCurrentlySoftLocked))
            {
                // Id 0 is refreshUI's signal for an empty slot.
                refreshUI(0, 0, lockedTemplate, categoryLock, isSoftLocked, slot.isLocked == IOBool.iotrue);
            }
        }
    }

    /// <summary>
    /// Buffer variant. Unlike the inventory overload, it calls refreshUI on every call, without
    /// change detection. The locked-item field is read as a template only when no category lock is
    /// set. Otherwise it carries category data.
    /// </summary>
    public void slotUpdateNative(CubeInterOp.ItemBufferPollingUpdateData slotData)
    {
        ItemTemplate itemTemplate = null;
        if ((slotData.itemTemplateIdx != UInt16.MaxValue))
        {
            itemTemplate = GameRoot.RunningIdxTable_itemTemplates_all.getDataByRunningIdx(slotData.itemTemplateIdx);
        }

        ItemTemplate lockedTemplate = null;
        if ((slotData.lockedCategory == (byte)CubeInventory.CategoryLock.None) && (slotData.lockedItemTemplateIdx != UInt16.MaxValue))
        {
            lockedTemplate = GameRoot.RunningIdxTable_itemTemplates_all.getDataByRunningIdx(slotData.lockedItemTemplateIdx);
        }

        // Example: lockedCategory AutoProducerCategory with lockedItemTemplateIdx 3 stores 3 here,
        // and refreshUI later looks up crafting tag running index 3. The cast keeps only the low
        // byte.
        if (slotData.lockedCategory == (byte)CubeInventory.CategoryLock.AutoProducerCategory)
        {
            currentGenericData01 = (byte)slotData.lockedItemTemplateIdx;
        }
        else
        {
            currentGenericData01 = 0;
        }

        currentFlags = slotData.flags;

        bool isSoftLocked = slotData.flags.checkFlag((byte)CubeInventory.ItemBufferFlags.IsSoftLocked);
        bool isHardLocked = slotData.flags.checkFlag((byte)CubeInventory.ItemBufferFlags.IsHardLocked);

        // The buffer soft and hard lock flags are passed to the matching refreshUI parameters.
        refreshUI(itemTemplate == null ? 0UL : itemTemplate.id,
            slotData.itemCount,
            lockedTemplate,
            (CubeInventory.CategoryLock)slotData.lockedCategory,
            isSoftLocked,
            isHardLocked,
            currentGenericData01);
    }

    /// <summary>
    /// itemTemplateId 0 clears the item and hides the icon and count. Any other id replaces the
    /// cached template and count. Lock and category images are reassigned only when they change,
    /// but the lock styles and the tooltip refresh run on every call.
    /// </summary>
    void refreshUI(UInt64 itemTemplateId, UInt32 itemCount, ItemTemplate lockedTemplate, CubeInventory.CategoryLock categoryLock, bool isSoftLocked, bool isHardLocked, byte genericData01 = 0)
    {
        if (itemTemplateId == 0)
        {
            currentItemCount = 0;
            currentItemTemplate = null;
            uiImage_containingItem.enabled = false;
            uiText_count.tmp.enabled = false;
        }
        else
        {
            currentItemCount = itemCount;
            currentItemTemplate = ItemTemplateManager.getItemTemplate(itemTemplateId);
            uiImage_containingItem.sprite = currentItemTemplate.icon;
            // The count label is shown only for stacks above one. A count of 1 shows just the
            // icon, and 5 shows "5".
            if (itemCount > 1)
            {
                uiText_count.setText(itemCount.ToString());
                uiText_count.tmp.enabled = true;
            }
            else
            {
                uiText_count.tmp.enabled = false;
            }

            uiImage_containingItem.enabled = true;
        }

        //item lock
        if (lockedTemplate == null)
        {
            if (currentlyLockedTemplate != null)
            {
                uiImage_lockedItem.sprite = null;
                currentlyLockedTemplate = null;
            }
        }
        else
        {
            if ((currentlyLockedTemplate == null) || (currentlyLockedTemplate.id != lockedTemplate.id))
            {
                uiImage_lockedItem.sprite = lockedTemplate.icon;
                currentlyLockedTemplate = lockedTemplate;
            }
        }

        //category locks
        if ((categoryLock != CubeInventory.CategoryLock.None) && (lockedTemplate == null))
        {
            if (currentlyLockedCategory != categoryLock)
            {
                switch (categoryLock)
                {
                    case CubeInventory.CategoryLock.Burnable:
                        uiImage_lockedCategory.sprite = ResourceDB.resourceLinker.sprite_categoryLock_burnable;
                        break;

                    case CubeInventory.CategoryLock.RailMiner:
                        uiImage_lockedCategory.sprite = ResourceDB.resourceLinker.sprite_categoryLock_railMiner;
                        break;

                    case CubeInventory.CategoryLock.AutoProducerCategory:
                        // genericData01 is the running index taken from the buffer's locked-item
                        // field. If no tag is found, an error is logged and the previous sprite
                        // stays, although the image is still activated below.
                        CraftingTag craftingTag = GameRoot.RunningIdxTable_craftingTags_all.getDataByRunningIdx(genericData01);
                        if (craftingTag != null)
                        {
                            uiImage_lockedCategory.sprite = craftingTag.inventorySlotBgSprite;
                        }
                        else
                        {
                            Debug.LogError("InventorySlot.refreshUI: Couldn't get crafting tag from generic data.");
                        }
                        break;

                    case CubeInventory.CategoryLock.PlantSeed:
                        uiImage_lockedCategory.sprite = ResourceDB.resourceLinker.sprite_categoryLock_greenhouse;
                        break;

                    // An unhandled category leaves the sprite unchanged but still records the
                    // category and shows the image.
                    default:
                        Debug.LogWarning("MISSING IMPLEMENTATION FOR CATEGORY LOCK IN INVENTORY SLOT.");
                        break;
                }


                currentlyLockedCategory = categoryLock;

                uiImage_lockedCategory.gameObject.SetActive(true);
            }
        }
        else
        {
            // Reached when there is no category lock or when an item lock overrides it. Residual
            // slots fall back to the residual icon; any other slot hides the category image.
            Sprite fallbackCategoryLockSprite = null;

            if (currentlyLockedCategory != CubeInventory.CategoryLock.None)
            {
                currentlyLockedCategory = CubeInventory.CategoryLock.None;
            }

            //set the residual
            if (flavorType == BuildableObjectTemplate.ItemBufferUIRow.ItemBufferUISlot.ItemBufferUIFlavorType.Residual)
            {
                fallbackCategoryLockSprite = ResourceDB.resourceLinker.icon_residualSlot;
            }

            //reset if we have neither.
            if (fallbackCategoryLockSprite == null)
            {
                if (uiImage_lockedCategory.gameObject.activeSelf)
                {
                    uiImage_lockedCategory.gameObject.SetActive(false);
                }
            }
            else
            {
                //apply any other fallback
                if ((!uiImage_lockedCategory.gameObject.activeSelf) || (uiImage_lockedCategory.sprite != fallbackCategoryLockSprite))
                {
                    uiImage_lockedCategory.sprite = fallbackCategoryLockSprite;
                    uiImage_lockedCategory.gameObject.SetActive(true);
                }
            }
        }


        //show item lock?
        if (lockedTemplate == null)
        {
            uiImage_lockedItem.enabled = false;
        }
        else
        {
            if (currentItemCount == 0)
            {
                uiImage_lockedItem.enabled = true;
            }
            else
            {
                uiImage_lockedItem.enabled = false;
            }
        }


        // Lock styles are reapplied on every refresh, and the cached flags are then updated for
        // the next change check and for click blocking.
        setSlotHardLockStyle(isHardLocked);
        isCurrentlyHardLocked = isHardLocked;
        setSlotSoftLockStyle(isSoftLocked);
        isCurrentlySoftLocked = isSoftLocked;

        //do this as a way of refreshing tooltips:
        _refreshToolTipIfVisible();
    }

    /// <summary>
    /// Greys out the slot a drag started from. ItemBufferFrame relays this by slot id, and
    /// dragClickCleanUp removes it.
    /// </summary>
    public void dragClickStart()
    {
        uiImage_greyOut.enabled = true;
    }

    public void dragClickCleanUp()
    {
        uiImage_greyOut.enabled = false;
    }

    /// <summary>
    /// Marks this slot as a drop target that will refuse dragTemplate. Any earlier overlay is
    /// cleared first. The first failing check wins: a lock to a different template, a failed
    /// category validation, then a hard-locked buffer slot. A hard-locked slot is exempt when it is
    /// the drag origin. If no check fails, the slot is left without an overlay.
    /// </summary>
    public void highlightDragRelevantOverlays(bool isDragOrigin, ItemTemplate dragTemplate)
    {
        disableGenericOverlay();

        //visualize if we are locked
        if ((currentlyLockedTemplate != null) && (currentlyLockedTemplate != dragTemplate))
        {
            setGenericOverlay(ResourceDB.resourceLinker.itemSlotGenericOverlay_disallowInsert.sprite, ResourceDB.resourceLinker.itemSlotGenericOverlay_disallowInsert.spriteColor, ResourceDB.resourceLinker.itemSlotGenericOverlay_disallowInsert.bgColor);
            return;
        }

        //show category lock issues if relevant
        if (!CubeInventory.validateForCategoryLock(currentlyLockedCategory, dragTemplate, currentGenericData01))
        {
            setGenericOverlay(ResourceDB.resourceLinker.itemSlotGenericOverlay_disallowInsert.sprite, ResourceDB.resourceLinker.itemSlotGenericOverlay_disallowInsert.spriteColor, ResourceDB.resourceLinker.itemSlotGenericOverlay_disallowInsert.bgColor);
            return;
        }

        //check for locked slot (Slots that that don't allow any kind of moving - including dragging from)
        if (type == InventoryFrame.UISlotType.ItemBufferSlot)
        {
            // The origin is exempt because the dragged items already come from this slot.
            if ((currentFlags.checkFlag((byte)CubeInventory.ItemBufferFlags.IsHardLocked)) && (!isDragOrigin))
            {
                setGenericOverlay(ResourceDB.resourceLinker.itemSlotGenericOverlay_disallowInsert.sprite, ResourceDB.resourceLinker.itemSlotGenericOverlay_disallowInsert.spriteColor, ResourceDB.resourceLinker.itemSlotGenericOverlay_disallowInsert.bgColor);
                return;
            }
        }
    }

    public void removeDragRelevantOverlays()
    {
        disableGenericOverlay();
    }

    /// <summary>
    /// Hides the highlight and any tooltip this slot owns, so closing a frame under the cursor
    /// leaves no tooltip behind.
    /// </summary>
    void OnDisable()
    {
        uiImage_highlight.enabled = false;
        if (tooltipVisible)
        {
            TooltipFrame.hideTooltip();
            tooltipVisible = false;
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        uiImage_highlight.enabled = true;
        tooltipVisible = true;
        _refreshToolTipIfVisible();
    }

    /// <summary>
    /// Tooltip priority: a held item with its count, then a locked template, then fuel or residual
    /// hint text by flavor. A slot with none of these hides the tooltip.
    /// </summary>
    private void _refreshToolTipIfVisible()
    {
        if (!tooltipVisible)
            return;

        if (currentItemTemplate != null)
        {
            TooltipFrame.displayItem(currentItemTemplate, (int)currentItemCount);
        }
        else if (currentlyLockedTemplate != null)
        {
            TooltipFrame.displayLockedItem(currentlyLockedTemplate, type, flavorType);
        }
        else
        {
            if (flavorType == BuildableObjectTemplate.ItemBufferUIRow.ItemBufferUISlot.ItemBufferUIFlavorType.Fuel)
            {
                TooltipFrame.displaySingleText(PoMgr._po("INVENTORY_PLACE_TO_BURN", "Place burnable item here."));
            }
            else if (flavorType == BuildableObjectTemplate.ItemBufferUIRow.ItemBufferUISlot.ItemBufferUIFlavorType.Residual)
            {
                TooltipFrame.displaySingleText(PoMgr._po("INVENTORY_FUEL_RESIDUE", "Fuel Residual will appear here. If there is any residual depends on the fuel type used."));
            }
            else
            {
                TooltipFrame.hideTooltip();
                tooltipVisible = true;
            }
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        uiImage_highlight.enabled = false;
        TooltipFrame.hideTooltip();
        tooltipVisible = false;
    }

    /// <summary>
    /// Clicks on hard-locked slots are ignored. Left click: Modifier 1 quick-moves, Modifier 3
    /// quick-moves everything, and a plain click picks up or places through DragManager. Right
    /// click: Modifier 1 opens stack splitting if there is an item. A plain right click on a filled
    /// character-inventory slot starts instant build mode.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (isCurrentlyHardLocked)
        {
            return;
        }

        // Any other slot interaction closes an open split dialog first.
        InventoryFrame.hideStackSplitFrame();

        if (eventData.button == PointerEventData.InputButton.Left)
        {
            if (GlobalStateManager.getRewiredPlayer0().GetButton("Modifier 1"))
            {
                //quickmove
                InventoryFrame.triggerQuickMove(this);
            }
            else if (GlobalStateManager.getRewiredPlayer0().GetButton("Modifier 3"))
            {
                InventoryFrame.triggerQuickMove(this, moveAll: true);
            }
            else
            {
                DragManager.inventorySlotClicked(this, false);
            }
        }

        if (eventData.button == PointerEventData.InputButton.Right)
        {
            if (GlobalStateManager.getRewiredPlayer0().GetButton("Modifier 1"))
            {
                //initiate split if there's an item there
                if (currentItemTemplate != null)
                {
                    InventoryFrame.initStackSplit(this);
                }
            }
            else
            {
                if (type == InventoryFrame.UISlotType.CharacterInventory)
                {
                    //initiate instant buildingMode
                    if (currentItemTemplate == null)
                    {
                        return;
                    }

                    if (currentItemCount <= 0)
                    {
                        return;
                    }

                    InventoryFrame.initInstantBuildMode(this);
                }
            }
        }
    }

    /// <summary>
    /// Starting a drag counts as clicking the origin (false). Dropping counts as clicking the
    /// target (true), and ending the drag always runs DragManager cleanup.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        InventoryFrame.hideStackSplitFrame();
        DragManager.inventorySlotClicked(this, false);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        DragManager.cleanUp();
    }

    public void OnDrop(PointerEventData eventData)
    {
        DragManager.inventorySlotClicked(this, true);
    }

    /// <summary>
    /// Left empty. Unity's EventSystem only sends begin and end drag events to objects that also
    /// implement IDragHandler.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {

    }

    public void setSlotSoftLockStyle(bool state)
    {
        uiImage_softLockIcon.enabled = state;
        uiImage_softLockOverlay.enabled = state;
    }

    public void setSlotHardLockStyle(bool state)
    {
        uiImage_hardLockIcon.enabled = state;
        uiImage_hardLockOverlay.enabled = state;
    }

    public void setGenericOverlay(Sprite sprite, Color spriteColor, Color bgColor)
    {
        uiImage_genericOverlayIcon.sprite = sprite;
        uiImage_genericOverlayIcon.color = spriteColor;
        uiImage_genericOverlayBG.color = bgColor;
        uiImage_genericOverlayIcon.enabled = true;
        uiImage_genericOverlayBG.enabled = true;
    }

    public void disableGenericOverlay()
    {
        uiImage_genericOverlayIcon.enabled = false;
        uiImage_genericOverlayBG.enabled = false;
    }

    /// <summary>
    /// A negative sizeDelta insets each image by the preset padding on every side. For example,
    /// padding 4 gives (-8, -8), which leaves a 4-pixel border with stretched anchors. The
    /// soft-lock icon's bottom edge is raised by twice the padding.
    /// </summary>
    public void applyStyle()
    {
        UIPresetTemplate preset = GlobalStateManager.getUIPreset();

        uiImage_containingItem.GetComponent<RectTransform>().sizeDelta = new Vector2(preset.inventory_slot_padding * -2, preset.inventory_slot_padding * -2);
        uiImage_highlight.GetComponent<RectTransform>().sizeDelta = new Vector2(preset.inventory_slot_padding * -2, preset.inventory_slot_padding * -2);
        uiImage_greyOut.GetComponent<RectTransform>().sizeDelta = new Vector2(preset.inventory_slot_padding * -2, preset.inventory_slot_padding * -2);
        uiImage_lockedItem.GetComponent<RectTransform>().sizeDelta = new Vector2(preset.inventory_slot_padding * -2, preset.inventory_slot_padding * -2);


        uiImage_softLockOverlay.GetComponent<RectTransform>().sizeDelta = new Vector2(preset.inventory_slot_padding * -2, preset.inventory_slot_padding * -2);
        uiImage_softLockIcon.GetComponent<RectTransform>().offsetMin = new Vector2(0, preset.inventory_slot_padding * 2);
    }
}
