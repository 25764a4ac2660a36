/*
 * Hosts the inventory window: a singleton MonoBehaviour that owns the character inventory panel
 * and several side modules (storage, workbench, minecart depot, item buffer, creative mode).
 * Callers use the static view* methods, which go through _showModule to open one sub-frame, record
 * its type in currentlyVisisbleFrame and remember where the character stood. Update closes most
 * modules once the character walks away. Slot clicks arrive as drag, split, equip and quick-move
 * requests; they are relayed to the owning sub-frame or turned into lockstep events. Quick moves
 * of a whole item type scan native slot data through one unmanaged buffer that is allocated in
 * Awake and freed in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using CubeInterOp;

public class InventoryFrame : MonoBehaviour {
    /// <summary>
    /// Type of the module now shown. It is -1 when none is open; otherwise it is the view type
    /// passed to _showModule, with 7 used for the item buffer module. It drives the toggle checks
    /// in the view* methods, quick-move routing and the distance check in Update.
    /// </summary>
    private int currentlyVisisbleFrame = -1;
    /// <summary>
    /// Character position captured when a module opens; Update compares the live position against
    /// it.
    /// </summary>
    private Vector3 characterPositionAtModuleOpening = Vector3.zero;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy. Every static method except toggleFrame and
    /// refreshKeybindText dereferences it without a check, so those methods need a live instance.
    /// </summary>
    private static InventoryFrame singleton;

    /// <summary>
    /// Identifies which sub-frame owns a UI slot; the slot-type lookups and drag relays below
    /// branch on it.
    /// </summary>
    public enum UISlotType : int {
        CharacterInventory = 0,
        StorageInventory = 1,
        MinecartDepotRailMiner = 2,
        MinecartDepotMiningInventory = 3,
        MinecartDepotRailTracks = 4,
        ItemBufferSlot = 5,
    }

    public CharacterInventoryFrame characterFrame;
    public StorageFrame storageFrame;
    public CraftingFrame craftingFrame;
    public MinecartDepotFrame minecartDepotFrame;
    public ItemBufferFrame itemBufferFrame;
    public CreativeModeFrame creativeModeFrame;

    public TooltipTrigger tt_inventoryKeybinds;

    public InventorySplitStackFrame stackSplitFrame;

    /// <summary>
    /// Unmanaged scratch space sized in Awake for 256 CubeInventorySlot entries. The native slot
    /// reader fills it during the quick-move-all scans, and every scan reuses it rather than
    /// allocating again.
    /// </summary>
    private IntPtr cubeInventorySlotsBuffer = IntPtr.Zero;
    private int cubeInventorySlotsBufferSize;

    public static void Init() {
        // Creates the window from its prefab under the default UI canvas; Awake then registers the
        // instance.
        Instantiate(ResourceDB.ui_inventoryFrame, GlobalStateManager.getDefaultUICanvasTransform(false), false);
    }

    void Awake() {
        InventoryFrame.singleton = this;

        this.characterFrame.Init();
        this.storageFrame.Init();
        this.craftingFrame.Init();
        this.minecartDepotFrame.Init();
        this.itemBufferFrame.Init();
        this.creativeModeFrame.Init();

        // Side modules are placed to the left of the character panel with a 20 unit gap, keeping
        // their own z. For a width of 400, each gets local x = -400 - 20 = -420.
        float modularFrameWidth = this.characterFrame.getWindowWidth();

        this.storageFrame.rectTransform.localPosition = new Vector3((modularFrameWidth * -1) - 20, 0, storageFrame.rectTransform.localPosition.z);
        this.craftingFrame.rectTransform.localPosition = new Vector3((modularFrameWidth * -1) - 20, 0, craftingFrame.rectTransform.localPosition.z);
        this.minecartDepotFrame.rectTransform.localPosition = new Vector3((modularFrameWidth * -1) - 20, 0, minecartDepotFrame.rectTransform.localPosition.z);
        this.itemBufferFrame.rectTransform.localPosition = new Vector3((modularFrameWidth * -1) - 20, 0, itemBufferFrame.rectTransform.localPosition.z);
        this.creativeModeFrame.rectTransform.localPosition = new Vector3((modularFrameWidth * -1) - 20, 0, itemBufferFrame.rectTransform.localPosition.z);

        // The window starts hidden; showFrame activates it.
        this.gameObject.SetActive(false);
        this.stackSplitFrame.gameObject.SetActive(false);

        // Allocated once for 256 slots and freed in OnDestroy; the byte size is kept so the scans
        // can wrap the buffer in a Span.
        this.cubeInventorySlotsBufferSize = Unsafe.SizeOf<CubeInventorySlot>() * 256;
        this.cubeInventorySlotsBuffer = Marshal.AllocHGlobal(this.cubeInventorySlotsBufferSize);
    }

    void Update() {
        // Closes the open module, not the whole window, once the character is more than 5 units
        // from where it stood when the module opened. Frame values 2 and 6 are exempt, as is the
        // state with no module (-1).
        if (this.currentlyVisisbleFrame != -1 && this.currentlyVisisbleFrame != 2 && this.currentlyVisisbleFrame != 6 && Vector3.Distance(InventoryFrame.singleton.characterPositionAtModuleOpening, GameRoot.getClientRenderCharacter().transform.position) > 5) {
            hideAllModules();
        }
    }

    public static void characterAssignedCallback(Character c) {
        // Forwards the assigned character to the character panel.
        InventoryFrame.singleton.characterFrame.characterAssignedCallback(c);
    }

    public static void refreshKeybindText() {
        // Rebuilds the keybind tooltip from the current hotkey bindings and asks the crafting
        // frame to do the same; returns quietly before the window exists.
        if (InventoryFrame.singleton == null) {
            return;
        }

        InventoryFrame.singleton.tt_inventoryKeybinds.tooltipText = PoMgr._po("POT_INVENTORY_FRAME_INFO_HOTKEY_TT", "<b>{0} + RMB</b>: Split stack\n<b>{1} + LMB</b>: Move stack to opposite inventory\n<b>{2} + LMB</b>: Move all items of this type to opposite inventory\n<b>RMB:</b> Equip item (if possible)",
                GameRoot.getHotkeyStringFromAction("Modifier 1"),
                GameRoot.getHotkeyStringFromAction("Modifier 1"),
                GameRoot.getHotkeyStringFromAction("Modifier 3"));

        InventoryFrame.singleton.craftingFrame.refreshKeybindText();
    }

    //Static interface API
    public static void toggleFrame() {
        // Opens the window when hidden and closes it when shown, based on the GameObject's active
        // state.
        if (InventoryFrame.singleton == null) {
            return;
        }

        if (InventoryFrame.singleton.gameObject.activeSelf) {
            InventoryFrame.hideFrame();
        } else {
            InventoryFrame.showFrame();
        }
    }

    public static bool isActive() {
        return InventoryFrame.singleton.gameObject.activeSelf;
    }

    public static void showFrame() {
        // This early return, and the matching one in hideFrame, keeps the cursor requirement added
        // here paired with the single removal in hideFrame.
        if (InventoryFrame.singleton.gameObject.activeSelf) {
            return;
        }

        InventoryFrame.singleton.gameObject.SetActive(true);
        GlobalStateManager.addCursorRequirement();
        IconShortcutHelper.Refresh();
        AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_openInventory);
    }

    public static void hideFrame() {
        if (!InventoryFrame.singleton.gameObject.activeSelf) {
            return;
        }

        // Modules are closed first, so currentlyVisisbleFrame returns to -1 and the split-stack
        // popup is hidden before the window goes inactive.
        InventoryFrame.hideAllModules();
        InventoryFrame.singleton.gameObject.SetActive(false);
        GlobalStateManager.removeCursorRequirement();
        IconShortcutHelper.Refresh();
        AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_closeInventory);
    }

    /// <summary>
    /// Opens the module of the given view type. It ensures the window is shown, closes whatever
    /// module was open, shows the sub-frame chosen by type (7 selects the item buffer), then
    /// records the type and the character's position. The record must come after hideAllModules,
    /// which resets currentlyVisisbleFrame to -1.
    /// </summary>
    private static void _showModule(int type, UInt64 entityId) {
        InventoryFrame.showFrame();
        InventoryFrame.hideAllModules();

        if (type == (int)ModularBuildable.ModularBuilding_viewType.ModularBuilding_viewType_Storage) {
            InventoryFrame.singleton.storageFrame.showFrame(entityId);
        } else if (type == (int)ModularBuildable.ModularBuilding_viewType.ModularBuilding_viewType_Workbench) {
            InventoryFrame.singleton.craftingFrame.showFrame();
        } else if (type == (int)ModularBuildable.ModularBuilding_viewType.ModularBuilding_viewType_TrainStation) {
            InventoryFrame.singleton.minecartDepotFrame.showFrame(entityId);
        } else if (type == (int)ModularBuildable.ModularBuilding_viewType.ModularBuilding_viewType_CreativeMode) {
            InventoryFrame.singleton.creativeModeFrame.showFrame();
        } else if (type == 7) {
            InventoryFrame.singleton.itemBufferFrame.showFrame(entityId);
        } else {
            Debug.LogWarning("MISSING IMPLEMENTATION");
        }

        InventoryFrame.singleton.currentlyVisisbleFrame = type;
        InventoryFrame.singleton.characterPositionAtModuleOpening = GameRoot.getClientRenderCharacter().transform.position;
    }

    /// <summary>
    /// Hides the split-stack popup and every module sub-frame, whichever is open, and marks no
    /// module as visible; the window itself stays open.
    /// </summary>
    public static void hideAllModules() {
        InventoryFrame.hideStackSplitFrame();
        InventoryFrame.singleton.storageFrame.hideFrame();
        InventoryFrame.singleton.craftingFrame.hideFrame();
        InventoryFrame.singleton.minecartDepotFrame.hideFrame();
        InventoryFrame.singleton.itemBufferFrame.hideFrame();
        InventoryFrame.singleton.creativeModeFrame.hideFrame();
        InventoryFrame.singleton.currentlyVisisbleFrame = -1;
    }

    /// <summary>
    /// Maps a slot type to the inventory entity shown by the owning sub-frame; the depot frame
    /// resolves the three minecart depot types itself. Any other type, ItemBufferSlot included,
    /// logs a warning and returns 0.
    /// </summary>
    public static UInt64 getInventoryIdBySlotType(UISlotType type) {
        if (type == UISlotType.CharacterInventory) {
            return InventoryFrame.singleton.characterFrame.getInventoryEntityId();
        } else if (type == UISlotType.StorageInventory) {
            return InventoryFrame.singleton.storageFrame.getInventoryEntityId();
        } else if (type == UISlotType.MinecartDepotMiningInventory
                || type == UISlotType.MinecartDepotRailMiner
                || type == UISlotType.MinecartDepotRailTracks) {
            return InventoryFrame.singleton.minecartDepotFrame.getInventoryEntityId(type);
        }

        Debug.LogWarning("MISSING IMPLEMENTATION!");
        return 0;
    }

    /// <summary>
    /// Only item buffer slots have a parent entity here: the entity id the item buffer frame
    /// currently shows. Other types warn and return 0.
    /// </summary>
    public static UInt64 getParentEntityIdBySlotType(UISlotType type) {
        if (type == UISlotType.ItemBufferSlot) {
            return InventoryFrame.singleton.itemBufferFrame.currentlyVisibleEntityId;
        }

        Debug.LogWarning("MISSING IMPLEMENTATION!");
        return 0;
    }

    public static void viewProducerModule(ulong entityId) {
        // Each view* method toggles: asking for the module that is already shown closes it instead
        // of reopening it.
        if (InventoryFrame.singleton.currentlyVisisbleFrame == 0) {
            //close inventory again if character frame was already opened
            InventoryFrame.hideAllModules();
            return;
        }
        InventoryFrame._showModule(0, entityId);
    }

    public static void viewStorageModule(ulong entityId) {
        if (InventoryFrame.singleton.currentlyVisisbleFrame == (int)ModularBuildable.ModularBuilding_viewType.ModularBuilding_viewType_Storage) {
            //close inventory again if storage frame was already opened
            InventoryFrame.hideAllModules();
            return;
        }

        // A zero entity pointer stops the storage module from opening.
        if (BuildingManager.buildingManager_getEntityPtr(entityId) == 0) {
            Debug.LogWarning("viewStorageModule: entity is null");
            return;
        }

        InventoryFrame._showModule((int)ModularBuildable.ModularBuilding_viewType.ModularBuilding_viewType_Storage, entityId);
    }

    public static void viewCraftingModule() {
        // A repeat request for the workbench closes the whole window, not just the module as
        // storage, depot and item buffer do.
        if (InventoryFrame.singleton.currentlyVisisbleFrame == (int)ModularBuildable.ModularBuilding_viewType.ModularBuilding_viewType_Workbench) {
            //close inventory again if crafting frame was already opened
            InventoryFrame.hideFrame();
            return;
        }

        InventoryFrame._showModule((int)ModularBuildable.ModularBuilding_viewType.ModularBuilding_viewType_Workbench, 0);
    }

    public static void viewMinecartDepotModule(ulong entityId) {
        if (InventoryFrame.singleton.currentlyVisisbleFrame == (int)ModularBuildable.ModularBuilding_viewType.ModularBuilding_viewType_TrainStation) {
            //close minecart depot frame again if it was already opened
            InventoryFrame.hideAllModules();
            return;
        }

        InventoryFrame._showModule((int)ModularBuildable.ModularBuilding_viewType.ModularBuilding_viewType_TrainStation, entityId);
    }

    public static void viewItemBufferModule(ulong entityId) {
        if (InventoryFrame.singleton.currentlyVisisbleFrame == 7) {
            //close item buffer frame again if it was already opened
            InventoryFrame.hideAllModules();
            return;
        }

        InventoryFrame._showModule(7, entityId);
    }

    public static void viewCreativeModeModule() {
        // Creative mode opens only in debug mode or when its session setting is Enabled; otherwise
        // the request is ignored.
        bool creativeModeActive = GameRoot.IsDebugMode ||
            SessionSettingsManager.getSessionSettingForId(GameRoot.getSingleton().sessionSettingsId_creativeMode) == (long)SessionSettingsManager.EditMode.Enabled;

        if (!creativeModeActive) {
            return;
        }

        if (InventoryFrame.singleton.currentlyVisisbleFrame == (int)ModularBuildable.ModularBuilding_viewType.ModularBuilding_viewType_CreativeMode) {
            //close inventory again if creative mode frame was already opened
            InventoryFrame.hideFrame();
            return;
        }

        InventoryFrame._showModule((int)ModularBuildable.ModularBuilding_viewType.ModularBuilding_viewType_CreativeMode, 0);
    }

    /// <summary>
    /// Relays the start of a drag to the sub-frame matching the slot type. For every type, it also
    /// highlights, through the item buffer frame, each slot showing the same item template as
    /// uiSlot. dragClickCleanUp undoes both steps.
    /// </summary>
    public static void dragClickStart(uint slotId, UISlotType type, InventorySlot uiSlot) {
        if (type == InventoryFrame.UISlotType.CharacterInventory) {
            InventoryFrame.singleton.characterFrame.relayDragClickStart(slotId);
        }

        if (type == InventoryFrame.UISlotType.StorageInventory) {
            InventoryFrame.singleton.storageFrame.relayDragClickStart(slotId);
        }

        if (type == InventoryFrame.UISlotType.ItemBufferSlot) {
            InventoryFrame.singleton.itemBufferFrame.relayDragClickStart(slotId, type);
        }

        //create highlight overlay for all slots that currently show the same content
        InventoryFrame.singleton.itemBufferFrame.highlightDragRelevantOverlays(uiSlot, uiSlot.currentItemTemplate);
    }

    public static void dragClickCleanUp(uint slotId, UISlotType type) {
        if (type == InventoryFrame.UISlotType.CharacterInventory) {
            InventoryFrame.singleton.characterFrame.relayDragClickCleanUp(slotId);
        }

        if (type == InventoryFrame.UISlotType.StorageInventory) {
            InventoryFrame.singleton.storageFrame.relayDragClickCleanUp(slotId);
        }

        if (type == InventoryFrame.UISlotType.ItemBufferSlot) {
            InventoryFrame.singleton.itemBufferFrame.relayDragClickCleanUp(slotId, type);
        }

        InventoryFrame.singleton.itemBufferFrame.removeDragRelevantOverlays();
    }

    public static void initStackSplit(InventorySlot slot) {
        // Fills the split-stack popup from the slot before showing it; hideAllModules and
        // hideStackSplitFrame hide it again.
        InventoryFrame.singleton.stackSplitFrame.displayFrame(slot);
        InventoryFrame.singleton.stackSplitFrame.gameObject.SetActive(true);
    }

    public static void hideStackSplitFrame() {
        InventoryFrame.singleton.stackSplitFrame.gameObject.SetActive(false);
    }

    /// <summary>
    /// Equips the item in a character inventory slot. Slot ids at or beyond the live inventory's
    /// slot count are ignored, and the slot data is read from the native inventory. An empty slot
    /// (template index UInt16.MaxValue or count 0) does nothing, and a non-equippable item shows a
    /// warning popup. On success the window closes before the template is equipped.
    /// </summary>
    public static void initInstantBuildMode(InventorySlot slot) {
        Character c = GameRoot.getClientCharacter();
        if (c == null) {
            return;
        }

        UInt32 inventorySlotCount = InventoryManager.inventoryManager_getInventorySlotCountByPtr(c.inventoryPtr);
        if (slot.slotId >= inventorySlotCount) {
            return;
        }

        //read item template running id from slot
        ushort itemTemplateRunningIdx = 0;
        UInt32 itemCount = 0;
        ushort customData = 0;
        IOBool isDirty = IOBool.iofalse;
        InventoryManager.inventoryManager_getSingleSlotDataByPtr(c.inventoryPtr, slot.slotId, ref itemTemplateRunningIdx, ref itemCount, ref customData, ref isDirty, IOBool.iofalse);
        if (itemTemplateRunningIdx == UInt16.MaxValue || itemCount <= 0) {
            return;
        }

        ItemTemplate itemTemplate = GameRoot.RunningIdxTable_itemTemplates_all.getDataByRunningIdx(itemTemplateRunningIdx);
        if (!itemTemplate.isEquippable()) {
            GlobalStateManager.createPopupErrorMessage(PoMgr._po("INSTANT_MODE_ITEM_NOT_EQUIPABLE", "This item cannot be equipped."), PopupErrorMessage.PopupErrorMessageType.Warning);
            return;
        }

        InventoryFrame.hideFrame();
        c.clientData.setEquippedItemTemplate(itemTemplate);
        return;
    }

    /// <summary>
    /// Moves a clicked slot's items to the inventory on the other side of the open module, as
    /// lockstep events rather than direct edits. Nothing happens for an empty slot, without a
    /// client character, with no module open, or when the workbench or creative mode module is
    /// shown. With moveAll, every other slot in the origin inventory holding the same item template
    /// is moved too.
    /// </summary>
    public static void triggerQuickMove(InventorySlot slot, bool moveAll = false) {
        if (slot.currentItemTemplate == null) {
            return;
        }

        Character c = GameRoot.getClientCharacter();
        if (c == null) {
            return;
        }

        if (InventoryFrame.singleton.currentlyVisisbleFrame == (int)ModularBuildable.ModularBuilding_viewType.ModularBuilding_viewType_Workbench || InventoryFrame.singleton.currentlyVisisbleFrame == (int)ModularBuildable.ModularBuilding_viewType.ModularBuilding_viewType_CreativeMode) {
            //no quick move for workbench or creative mode, at least not yet (misclick can cause big GAU if not)
            return;
        }

        if (InventoryFrame.singleton.currentlyVisisbleFrame == -1) {
            return;
        }

        if (InventoryFrame.singleton.currentlyVisisbleFrame == (int)ModularBuildable.ModularBuilding_viewType.ModularBuilding_viewType_Storage) {
            ulong producerInventoryId = 0;
            // Looks up the storage building's inventory id through accessor 0; a return of 0
            // aborts the move.
            if (BuildingManager.buildingManager_getInventoryAccessors(InventoryFrame.singleton.storageFrame.currentlyVisibleEntityId, 0, ref producerInventoryId) == 0) {
                return;
            }

            if (slot.type == InventoryFrame.UISlotType.CharacterInventory) {
                //character inventory => move to storage
                if (!moveAll) {
                    // ItemQuickMoveEvent takes the target inventory before the origin, so the
                    // storage is the target here.
                    GameRoot.addLockstepEvent(new ItemQuickMoveEvent(c, producerInventoryId, c.inventoryId, slot.slotId));
                } else {
                    InventoryFrame.singleton._createQuickMoveItemEventsForAllSlots(c, producerInventoryId, c.inventoryId, slot);
                }
            } else if (slot.type == InventoryFrame.UISlotType.StorageInventory) {
                //storage inventory => empty into character inventory
                if (!moveAll) {
                    GameRoot.addLockstepEvent(new ItemQuickMoveEvent(c, c.inventoryId, producerInventoryId, slot.slotId));
                } else {
                    InventoryFrame.singleton._createQuickMoveItemEventsForAllSlots(c, c.inventoryId, producerInventoryId, slot);
                }
            } else {
                Debug.LogError("MISSING IMPLEMENTATION!");
            }
        } else if (InventoryFrame.singleton.currentlyVisisbleFrame == 7) {
            if (slot.type == InventoryFrame.UISlotType.CharacterInventory) {
                //move to itembuffer
                if (!moveAll) {
                    GameRoot.addLockstepEvent(new ItemBufferQuickMoveEvent(c, c.inventoryId, InventoryFrame.getParentEntityIdBySlotType(InventoryFrame.UISlotType.ItemBufferSlot), slot.slotId, 0));
                } else {
                    InventoryFrame.singleton._createItemBufferQuickMoveItemEventsForAllSlots(c, InventoryFrame.getParentEntityIdBySlotType(InventoryFrame.UISlotType.ItemBufferSlot), c.inventoryId, slot);
                }
            } else {
                //move to character inventory
                GameRoot.addLockstepEvent(new ItemBufferQuickMoveEvent(c, c.inventoryId, InventoryFrame.getParentEntityIdBySlotType(InventoryFrame.UISlotType.ItemBufferSlot), slot.slotId, 1));
            }
        } else {
            Debug.LogWarning(String.Format("MISSING IMPLEMENTATION: {0}", InventoryFrame.singleton.currentlyVisisbleFrame));
        }
    }

    /// <summary>
    /// Queues a move for the clicked slot, then reads all slots of the origin inventory into the
    /// shared buffer and queues one more move per other slot holding the same item template. A slot
    /// is skipped when it is the clicked one, is empty (template index UInt16.MaxValue) or has a
    /// count of 0. Example: clicked slot 2 with template 14, plus slots 5 and 9 also holding 14,
    /// give events for 2, 5 and 9 in that order.
    /// </summary>
    private unsafe void _createQuickMoveItemEventsForAllSlots(Character character, ulong inventoryIdTarget, ulong inventoryIdOrigin, InventorySlot slot) {
        GameRoot.addLockstepEvent(new ItemQuickMoveEvent(character, inventoryIdTarget, inventoryIdOrigin, slot.slotId));

        //create quick move events for all other slots that contain same item template
        Span<CubeInventorySlot> ptrSlotArray = new Span<CubeInventorySlot>(this.cubeInventorySlotsBuffer.ToPointer(), this.cubeInventorySlotsBufferSize);
        // The native call fills the buffer and returns how many slots the inventory has, which
        // bounds the loop.
        uint inventorySlotCount = InventoryManager.inventoryManager_accessSlotDataById(inventoryIdOrigin, this.cubeInventorySlotsBuffer, IOBool.iofalse);
        for (uint i = 0; i < inventorySlotCount; i++) {
            if (slot.slotId == i) {
                continue;
            }

            if (ptrSlotArray[(int)i].itemTemplateRunningIdx == UInt16.MaxValue) {
                continue;
            }

            if (ptrSlotArray[(int)i].itemCount <= 0) {
                continue;
            }

            if (ptrSlotArray[(int)i].itemTemplateRunningIdx != slot.currentItemTemplate._runningTypeIdx_all) {
                continue;
            }

            GameRoot.addLockstepEvent(new ItemQuickMoveEvent(character, inventoryIdTarget, inventoryIdOrigin, i));
        }
    }

    /// <summary>
    /// Same scan as _createQuickMoveItemEventsForAllSlots, but over the character inventory. It
    /// emits ItemBufferQuickMoveEvent with direction 0, into the buffer owned by parentEntityId.
    /// </summary>
    private unsafe void _createItemBufferQuickMoveItemEventsForAllSlots(Character character, ulong parentEntityId, ulong inventoryId, InventorySlot slot) {
        GameRoot.addLockstepEvent(new ItemBufferQuickMoveEvent(character, inventoryId, parentEntityId, slot.slotId, 0));

        //create quick move events for all other slots that contain same item template
        Span<CubeInventorySlot> ptrSlotArray = new Span<CubeInventorySlot>(this.cubeInventorySlotsBuffer.ToPointer(), this.cubeInventorySlotsBufferSize);
        uint inventorySlotCount = InventoryManager.inventoryManager_accessSlotDataById(inventoryId, this.cubeInventorySlotsBuffer, IOBool.iofalse);
        for (uint i = 0; i < inventorySlotCount; i++) {
            if (slot.slotId == i) {
                continue;
            }

            if (ptrSlotArray[(int)i].itemTemplateRunningIdx == UInt16.MaxValue) {
                continue;
            }

            if (ptrSlotArray[(int)i].itemCount <= 0) {
                continue;
            }

            if (ptrSlotArray[(int)i].itemTemplateRunningIdx != slot.currentItemTemplate._runningTypeIdx_all) {
                continue;
            }

            GameRoot.addLockstepEvent(new ItemBufferQuickMoveEvent(character, inventoryId, parentEntityId, i, 0));
        }
    }

    public void closeButtonOnClick() {
        InventoryFrame.hideFrame();
    }

    void OnDestroy() {
        // Releases the slot buffer allocated in Awake and clears the static instance; afterwards
        // refreshKeybindText and toggleFrame return early.
        Marshal.FreeHGlobal(this.cubeInventorySlotsBuffer);
        InventoryFrame.singleton = null;
    }

    /// <summary>
    /// Makes a sub-frame show exactly inventorySlotCount slots. Slot objects are created on demand,
    /// with ids continuing from the dictionary size, and are never destroyed, only deactivated.
    /// Lookups by index rely on ids 0..Count-1 and on the active slots forming a prefix. Example:
    /// 10 objects with 6 active and a count of 8 activate slots 6 and 7; a count of 4 deactivates 4
    /// and 5. Returns the requested count.
    /// </summary>
    public static UInt32 adjustSlotCount(Dictionary<UInt32, InventorySlot> dict_slots, UInt32 inventorySlotCount, GameObject itemSlotContainer, InventoryFrame.UISlotType type) {
        //ensure we have exactly as many slot objects as we need
        if (dict_slots.Count < inventorySlotCount) {
            for (uint i = (uint)dict_slots.Count; i < inventorySlotCount; i++) {
                InventorySlot slot = GameObject.Instantiate(ResourceDB.ui_inventorySlot, itemSlotContainer.transform, false).GetComponent<InventorySlot>();
                slot.init(type, i, BuildableObjectTemplate.ItemBufferUIRow.ItemBufferUISlot.ItemBufferUIFlavorType.None);
                dict_slots.Add(slot.slotId, slot);
            }
        }

        //get current number of visible slots
        UInt32 visibleSlots = 0;
        for (UInt32 i = 0; i < dict_slots.Count; i++) {
            if (dict_slots[i].gameObject.activeSelf) {
                visibleSlots++;
            }
        }

        //increase number of active slot objects if there are not enough
        if (visibleSlots < inventorySlotCount) {
            for (UInt32 i = visibleSlots; i < inventorySlotCount; i++) {
                dict_slots[i].gameObject.SetActive(true);
            }
        }

        //decrease number of visible slot objects if there are too many visible
        if (visibleSlots > inventorySlotCount) {
            for (UInt32 i = inventorySlotCount; i < visibleSlots; i++) {
                dict_slots[i].gameObject.SetActive(false);
            }
        }

        return inventorySlotCount;
    }
}
