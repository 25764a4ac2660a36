/*
 * Static entry points drive the one HotkeyBar in the scene. Init finds it on the first call,
 * builds the slot objects once and then syncs the bar and slots; every other entry point does
 * nothing until Init has found the bar. A change goes first into the client's clientData for an
 * immediate redraw through refreshSlots, and the matching SaveSync event writes the same value
 * into saveSyncData when it is processed. activeSlotIdx tracks the slot last pressed for next and
 * previous stepping, and it is reset to -1 when the bar changes or the game exits.
 */
using MessagePack;
using UnityEngine;

/// <summary>
/// The hotkey bar of the client character: one row of HOTKEYBAR_SLOT_COUNT slots showing the
/// current bar, out of the bars that the settings enable. The client's own copy of the slots and
/// the current bar lives in its character's clientData; every change is also sent as a lockstep
/// event, so that the character's saved data follows on every machine. A slot's place in the
/// saved data is bar * HOTKEYBAR_SLOT_COUNT + slot.
/// </summary>
public class HotkeyBar : MonoBehaviour
{
    /// <summary>
    /// Sets the saved current bar of the character with the given username hash when the event is
    /// processed; an unknown hash is logged and the event dropped.
    /// </summary>
    [MessagePackObject]
    public class SaveSync_HotkeyBarActiveBar : GameRoot.LockstepEvent
    {
        /// <summary>
        /// The Key numbers fix each field's place in the MessagePack payload.
        /// </summary>
        [Key(0)]
        public ulong characterHash;
        [Key(1)]
        public uint activeBarIdx;

        public SaveSync_HotkeyBarActiveBar(ulong characterHash, uint activeBarIdx)
        {
            this.characterHash = characterHash;
            this.activeBarIdx = activeBarIdx;
        }

        public override void processEvent()
        {
            Character character = CharacterManager.getByUsernameHash(characterHash);
            if (character == null)
            {
                Debug.LogWarning("SaveSync_HotkeyBarActiveBar: missing character hash \"" + characterHash + "\"");
                return;
            }
            // Only saveSyncData is written here; the sending client already changed its clientData
            // in setActiveBar.
            character.saveSyncData.hotkeyBar_currentBarIdx = activeBarIdx;
        }
    }

    [MessagePackObject]
    public class SaveSync_HotkeyBarSlotContent : GameRoot.LockstepEvent
    {
        [Key(0)]
        public ulong characterHash;
        [Key(1)]
        public uint slotId;
        /// <summary>
        /// Zero stands for an empty slot, as setItemTemplate sends it for null.
        /// </summary>
        [Key(2)]
        public ulong itemTemplateId;

        public SaveSync_HotkeyBarSlotContent(ulong characterHash, uint slotId, ulong itemTemplateId)
        {
            this.characterHash = characterHash;
            this.slotId = slotId;
            this.itemTemplateId = itemTemplateId;
        }

        public override void processEvent()
        {
            Character character = CharacterManager.getByUsernameHash(characterHash);
            if (character == null)
            {
                Debug.LogWarning("SaveSync_HotkeyBarSlotContent: missing character hash \"" + characterHash + "\"");
                return;
            }
            // The flat index splits back into bar and slot: with 10 slots per bar, slotId 23 lands
            // at bar 2, slot 3.
            character.saveSyncData.hotkeyBar_slots[slotId / Character.HOTKEYBAR_SLOT_COUNT, slotId % Character.HOTKEYBAR_SLOT_COUNT] = itemTemplateId;
        }
    }

    public Transform slotContainer;

    /// <summary>
    /// Found lazily by Init with FindObjectOfType; a later Init reuses it.
    /// </summary>
    private static HotkeyBar singleton;
    private Character character;
    private HotkeyBarSlot[] slots;
    /// <summary>
    /// The slot last pressed or stepped to on the current bar, or -1 for none; stepping forward
    /// from -1 starts at slot 0.
    /// </summary>
    private int activeSlotIdx = -1;

    /// <summary>
    /// Builds the slots for the client character and shows its current bar.
    /// </summary>
    public static void Init(Character c)
    {
        if (singleton == null)
        {
            singleton = FindObjectOfType<HotkeyBar>();
            if (singleton == null)
            {
                return;
            }
        }
        singleton.character = c;
        // Slot objects are made only on the first Init, so a later Init for another character
        // reuses them and only rebinds and refreshes.
        if (singleton.slots == null)
        {
            Transform parent = singleton.slotContainer != null ? singleton.slotContainer : singleton.transform;
            singleton.slots = new HotkeyBarSlot[Character.HOTKEYBAR_SLOT_COUNT];
            for (uint i = 0; i < Character.HOTKEYBAR_SLOT_COUNT; i++)
            {
                singleton.slots[i] = Instantiate(ResourceDB.ui_hotkeyBarSlot, parent, false).GetComponent<HotkeyBarSlot>();
                singleton.slots[i].init(i);
            }
        }
        // Validation runs first because it may switch to bar 0, which sends its own lockstep
        // event, before the keybind texts and slots are redrawn.
        validateSelectedBarAfterSettingsChange();
        refreshKeybindings(c);
        refreshSlots();
    }

    public static void gameExitCallback()
    {
        if (singleton == null)
        {
            return;
        }
        // The slot objects stay; clearing the character makes the entry points that check it
        // return early until the next Init.
        singleton.character = null;
        singleton.activeSlotIdx = -1;
    }

    /// <summary>
    /// Highlights the slot that holds the equipped item, if the current bar has one.
    /// </summary>
    public static void renderUpdate()
    {
        if (singleton == null || singleton.character == null || singleton.slots == null)
        {
            return;
        }
        ItemTemplate equipped = singleton.character.clientData.getEquippedItemTemplate();
        for (int i = 0; i < singleton.slots.Length; i++)
        {
            singleton.slots[i].setHighlighted(equipped != null && singleton.slots[i].itemTemplate == equipped);
        }
    }

    public static void setItemTemplate(uint slotId, ItemTemplate itemTemplate)
    {
        if (singleton == null || singleton.character == null)
        {
            return;
        }
        Character.ClientData clientData = singleton.character.clientData;
        ulong itemTemplateId = itemTemplate != null ? itemTemplate.id : 0;
        // The slot is filled on clientData's current bar at once, and the flat index sent is bar *
        // slot count + slot; for example, bar 1 and slot 4 with 10 slots give 14.
        clientData.hotkeyBar_slots[clientData.hotkeyBar_currentBarIdx, slotId] = itemTemplateId;
        GameRoot.addLockstepEvent(new SaveSync_HotkeyBarSlotContent(singleton.character.usernameHash, clientData.hotkeyBar_currentBarIdx * Character.HOTKEYBAR_SLOT_COUNT + slotId, itemTemplateId));
        refreshSlots();
    }

    public static void setActiveBar(int barIdx)
    {
        // Indexes outside the enabled bar count are ignored, and choosing the current bar again
        // sends no event.
        if (singleton == null || singleton.character == null || barIdx < 0 || barIdx >= GlobalStateManager.getSettingsData().enabledHotkeyBars)
        {
            return;
        }
        Character.ClientData clientData = singleton.character.clientData;
        if (clientData.hotkeyBar_currentBarIdx == (uint)barIdx)
        {
            return;
        }
        clientData.hotkeyBar_currentBarIdx = (uint)barIdx;
        // The remembered slot belonged to the old bar, so stepping starts over.
        singleton.activeSlotIdx = -1;
        GameRoot.addLockstepEvent(new SaveSync_HotkeyBarActiveBar(singleton.character.usernameHash, (uint)barIdx));
        refreshSlots();
    }

    public static void cycleBar()
    {
        if (singleton == null || singleton.character == null)
        {
            return;
        }
        int barCount = GlobalStateManager.getSettingsData().enabledHotkeyBars;
        // Wraps forward: with 3 bars, bar 2 goes to (2 + 1) % 3 = 0.
        setActiveBar(((int)singleton.character.clientData.hotkeyBar_currentBarIdx + 1) % barCount);
    }

    public static void cycleBarBackwards()
    {
        if (singleton == null || singleton.character == null)
        {
            return;
        }
        int barCount = GlobalStateManager.getSettingsData().enabledHotkeyBars;
        // Adding barCount keeps the dividend non-negative: with 3 bars, bar 0 goes to (0 + 3 - 1)
        // % 3 = 2.
        setActiveBar(((int)singleton.character.clientData.hotkeyBar_currentBarIdx + barCount - 1) % barCount);
    }

    /// <summary>
    /// Falls back to the first bar when the settings now enable fewer bars than the current one.
    /// </summary>
    public static void validateSelectedBarAfterSettingsChange()
    {
        if (singleton == null || singleton.character == null)
        {
            return;
        }
        if (singleton.character.clientData.hotkeyBar_currentBarIdx >= GlobalStateManager.getSettingsData().enabledHotkeyBars)
        {
            setActiveBar(0);
        }
    }

    public static void makeNextSlotActive()
    {
        selectSlotByOffset(1);
    }

    public static void makePreviousSlotActive()
    {
        selectSlotByOffset(-1);
    }

    /// <summary>
    /// Equips the next filled slot in the given direction, wrapping around the bar.
    /// </summary>
    private static void selectSlotByOffset(int offset)
    {
        if (singleton == null || singleton.character == null)
        {
            return;
        }
        Character.ClientData clientData = singleton.character.clientData;
        int count = (int)Character.HOTKEYBAR_SLOT_COUNT;
        int idx = singleton.activeSlotIdx;
        // At most one full round is tried; if every slot of the bar is empty, nothing changes.
        for (int i = 0; i < count; i++)
        {
            // C# % keeps the sign of the dividend, so the value is wrapped twice: with 10 slots,
            // idx 0 and offset -1 give (-1 % 10 + 10) % 10 = 9.
            idx = ((idx + offset) % count + count) % count;
            if (clientData.getItemTemplateForHotkeybarSlot(clientData.hotkeyBar_currentBarIdx, (uint)idx) != null)
            {
                singleton.activeSlotIdx = idx;
                // The found slot goes to clientData as if its key were pressed.
                clientData.userPressedBarSlotCallback((uint)idx);
                return;
            }
        }
    }

    public static void triggerClickAnimationForSlot(uint slotIdx)
    {
        if (singleton == null || singleton.slots == null)
        {
            return;
        }
        // A click also moves the remembered slot, so next and previous continue from it; slotIdx
        // is not range-checked here.
        singleton.activeSlotIdx = (int)slotIdx;
        singleton.slots[slotIdx].triggerClickAnimation();
    }

    public static void triggerDeselectAnimationForSlot(uint slotIdx)
    {
        if (singleton == null || singleton.slots == null)
        {
            return;
        }
        singleton.activeSlotIdx = -1;
        singleton.slots[slotIdx].triggerDeselectAnimation();
    }

    public static void refreshKeybindings(Character c)
    {
        if (singleton == null || singleton.slots == null)
        {
            return;
        }
        for (int i = 0; i < singleton.slots.Length; i++)
        {
            // Slot i shows the binding of the action named with its one-based number, "Hotkeybar
            // Slot 1" for slot 0.
            singleton.slots[i].setKeybindText(GameRoot.getHotkeyStringFromAction("Hotkeybar Slot " + (i + 1)));
        }
    }

    private static void refreshSlots()
    {
        if (singleton == null || singleton.character == null || singleton.slots == null)
        {
            return;
        }
        Character.ClientData clientData = singleton.character.clientData;
        for (uint i = 0; i < singleton.slots.Length; i++)
        {
            // Slots show the bar that clientData holds, not the saved data.
            singleton.slots[i].setItemTemplate(clientData.getItemTemplateForHotkeybarSlot(clientData.hotkeyBar_currentBarIdx, i));
        }
    }
}
