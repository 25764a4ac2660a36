/*
 * Holds one warehouse item row and the lockstep event its buttons send. The row shows the item
 * icon and its current and maximum amounts. A modifier field holds how many items to move, and
 * each take or insert click parses that field and sends a
 * ConstructionWarehouseInventoryInteractionEvent. When processed, the event passes its values to a
 * native function if the character still exists.
 */
using MessagePack;
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;

public class ConstructionWarehouseItemEntry : MonoBehaviour
{
    public Image uiImage_icon;
    public UIText uiText_status;
    public UIInputField uiInputField_modifier;

    [HideInInspector]
    public ItemTemplate relatedItemTemplate;
    /// <summary>
    /// Comes from updateData rather than init, because the frame picks the entity only when it
    /// opens.
    /// </summary>
    ulong relatedEntityId;

    public void init(ItemTemplate itemTemplate)
    {
        this.relatedItemTemplate = itemTemplate;
        uiImage_icon.sprite = itemTemplate.icon;
        // The modifier starts at the item's stack size, set without firing change callbacks.
        uiInputField_modifier.tmp_inputField.SetTextWithoutNotify(itemTemplate.stackSize.ToString());
    }

    public void updateData(ulong relatedEntityId, int currentAmount, int maxAmount)
    {
        uiText_status.setText(PoMgr._po("CW_ITEM_ENTRY", "{0} ({1}/{2})", relatedItemTemplate.name, currentAmount, maxAmount));
        this.relatedEntityId = relatedEntityId;
    }

    /// <summary>
    /// On unparsable input, or a value outside 1 to 9999, falls back to the stack size and writes
    /// it back into the field. With a stack size of 50, input "abc" or 0 gives 50, while 120 gives
    /// 120.
    /// </summary>
    int validateAndParseModifierInputField()
    {
        int modifier = (int)relatedItemTemplate.stackSize;
        if (Int32.TryParse(uiInputField_modifier.tmp_inputField.text, out int num)) {
            if (num > 0 && num < 10000) {
                modifier = num;
            } else {
                uiInputField_modifier.tmp_inputField.text = relatedItemTemplate.stackSize.ToString();
            }

        } else {
            uiInputField_modifier.tmp_inputField.text = relatedItemTemplate.stackSize.ToString();
        }

        return modifier;
    }

    public void onClick_take()
    {
        GameRoot.addLockstepEvent(new ConstructionWarehouseInventoryInteractionEvent(relatedEntityId, GameRoot.getClientCharacter().usernameHash, relatedItemTemplate.id, false, validateAndParseModifierInputField()));
    }

    public void onClick_insert()
    {
        GameRoot.addLockstepEvent(new ConstructionWarehouseInventoryInteractionEvent(relatedEntityId, GameRoot.getClientCharacter().usernameHash, relatedItemTemplate.id, true, validateAndParseModifierInputField()));
    }
}

/// <summary>
/// The MessagePack keys fix each field's position in the serialised event.
/// </summary>
[MessagePackObject(false)]
public class ConstructionWarehouseInventoryInteractionEvent : GameRoot.LockstepEvent
{
    [Key(0)]
    public ulong entityId;
    [Key(1)]
    public ulong characterHash;
    [Key(2)]
    public ulong itemTemplateId;
    [Key(3)]
    public bool isInsert;
    [Key(4)]
    public int modifierValue;

    [DllImport("FoundryNative")]
    public static extern void constructionWarehouseEntity_processInventoryInteractionEvent(ulong entityId, ulong characterHash, ulong itemTemplateId, int modifierValue, IOBool isInsert);

    public ConstructionWarehouseInventoryInteractionEvent(ulong entityId, ulong characterHash, ulong itemTemplateId, bool isInsert, int modifierValue)
    {
        this.entityId = entityId;
        this.characterHash = characterHash;
        this.itemTemplateId = itemTemplateId;
        this.isInsert = isInsert;
        this.modifierValue = modifierValue;
    }

    /// <summary>
    /// When no character matches the hash, only a warning is logged and the native call is skipped.
    /// </summary>
    public override void processEvent()
    {
        if (CharacterManager.getByUsernameHash(characterHash) == null) {
            Debug.LogWarning("ConstructionWarehouseInventoryInteractionEvent: missing character hash \"" + characterHash + "\"");
            return;
        }

        // The bool is converted to IOBool for the native call, and the argument order differs from
        // the constructor's.
        constructionWarehouseEntity_processInventoryInteractionEvent(entityId, characterHash, itemTemplateId, modifierValue, isInsert ? IOBool.iotrue : IOBool.iofalse);
    }
}
