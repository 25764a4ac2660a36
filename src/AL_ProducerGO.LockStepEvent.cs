/*
 * Two lockstep events, serialized by MessagePack under integer keys, each carrying a character
 * hash and a producer entity id and forwarding a request to native code when processed. The action
 * event makes a single native call. The painting event first opens a painting action for its id,
 * then sends one step per recorded object-part and color-variant pair, then finalizes. Pairs must
 * be added with addColorVariant before the event is serialized or processed.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using MessagePack;

[MessagePackObject]
public class AL_ProducerSetActionEvent : GameRoot.LockstepEvent
{
    [Key(0)] public ulong characterHash;
    [Key(1)] public ulong producerEntityId;
    [Key(2)] public ulong actionId;

    public AL_ProducerSetActionEvent(ulong characterHash, ulong producerEntityId, ulong actionId)
    {
        this.characterHash = characterHash;
        this.producerEntityId = producerEntityId;
        this.actionId = actionId;
    }

    [DllImport("FoundryNative", EntryPoint = "alProducerEntity_setAction")]
    public static extern void alProducerEntity_setAction(ulong entityId, ulong characterId, ulong actionId);

    public override void processEvent()
    {
        // The native function takes the entity id first and the character second, which is the
        // reverse of the constructor's order.
        alProducerEntity_setAction(producerEntityId, characterHash, actionId);
    }
}

[MessagePackObject]
public class AL_ProducerSetPaintingActionEvent : GameRoot.LockstepEvent
{
    public AL_ProducerSetPaintingActionEvent(ulong characterHash, ulong producerEntityId, ulong alotId)
    {
        this.characterHash = characterHash;
        this.producerEntityId = producerEntityId;
        this.alotId = alotId;
    }

    [Key(0)] public ulong characterHash;
    [Key(1)] public ulong producerEntityId;
    [Key(2)] public ulong alotId;
    /// <summary>
    /// Stored under Key(3) so that the color choices travel with the event.
    /// </summary>
    [Key(3)] public Dictionary<ulong, ulong> dict_colorVariantByObjectPart = new Dictionary<ulong, ulong>();

    public void addColorVariant(ulong objectPartId, ulong colorVariantId)
    {
        // Dictionary.Add throws on a duplicate object part id, so each part can be given only one
        // color variant per event.
        dict_colorVariantByObjectPart.Add(objectPartId, colorVariantId);
    }

    [DllImport("FoundryNative", EntryPoint = "alProducerEntity_setPaintingAction")]
    public static extern void alProducerEntity_setPaintingAction(ulong entityId, ulong characterId, ulong alotId);

    [DllImport("FoundryNative", EntryPoint = "alProducerEntity_setPaintingStep")]
    public static extern void alProducerEntity_setPaintingStep(ulong entityId, ulong characterId, ulong objectPartId,
        ulong colorVariantId);

    [DllImport("FoundryNative", EntryPoint = "alProducerEntity_finalizeSetPaintingAction")]
    public static extern void alProducerEntity_finalizeSetPaintingAction(ulong entityId, ulong characterId);

    public override void processEvent()
    {
        alProducerEntity_setPaintingAction(producerEntityId, characterHash, alotId);
        // Steps are sent in the dictionary's enumeration order, which the Dictionary type does not
        // define.
        foreach (var k in dict_colorVariantByObjectPart)
        {
            alProducerEntity_setPaintingStep(producerEntityId, characterHash, k.Key, k.Value);
        }

        // Finalize runs even when no pairs were added, so an empty event still opens and closes a
        // painting action.
        alProducerEntity_finalizeSetPaintingAction(producerEntityId, characterHash);
    }
}
