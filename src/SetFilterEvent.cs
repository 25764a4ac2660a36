/*
 * Lockstep event that sets one filter on an entity: the acting character, the entity, the filter
 * type, the template to filter for and the filter slot index are MessagePack encoded under keys 0
 * to 4 and handed to the native handler by processEvent.
 */
using MessagePack;
using System.Runtime.InteropServices;

[MessagePackObject(false)]
public class SetFilterEvent : GameRoot.LockstepEvent
{
    [Key(0)] public ulong characterHash;
    [Key(1)] public ulong entityId;
    [Key(2)] public int type;
    [Key(3)] public ulong templateId;
    [Key(4)] public uint filterIdx;

    [DllImport("FoundryNative")]
    public static extern void setFilterEvent_processEvent(
        ulong characterHash,
        ulong entityId,
        ulong templateId,
        int type,
        uint filterIdx);

    public SetFilterEvent(
        ulong characterHash,
        ulong entityId,
        int type,
        ulong templateId,
        uint filterIdx)
    {
        this.characterHash = characterHash;
        this.entityId = entityId;
        this.templateId = templateId;
        this.type = type;
        this.filterIdx = filterIdx;
    }

    public override void processEvent()
    {
        // The native parameters put templateId before type, unlike the key order.
        SetFilterEvent.setFilterEvent_processEvent(this.characterHash, this.entityId, this.templateId, this.type, this.filterIdx);
    }
}
