/*
 * Lockstep event carrying a character hash, a splitter entity id and a lane index, serialized by
 * MessagePack under integer keys. When processed, it toggles priority for that lane through native
 * code.
 */
using System.Runtime.InteropServices;
using MessagePack;

[MessagePackObject]
public class AL_SplitterTogglePriorityEvent : GameRoot.LockstepEvent
{
    public AL_SplitterTogglePriorityEvent(ulong characterHash, ulong entityId, byte laneIdx)
    {
        this.characterHash = characterHash;
        this.entityId = entityId;
        this.laneIdx = laneIdx;
    }

    [Key(0)] public ulong characterHash;

    [Key(1)] public ulong entityId;

    [Key(2)] public byte laneIdx;

    [DllImport("FoundryNative", EntryPoint = "alSplitterEntity_togglePriority")]
    public static extern void alSplitterEntity_togglePriority(ulong entityId, byte laneIdx);

    public override void processEvent()
    {
        alSplitterEntity_togglePriority(entityId, laneIdx);
    }
}
