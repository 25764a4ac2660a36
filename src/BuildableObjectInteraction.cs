/*
 * Carries a character's interaction with one numbered interaction of an entity as a
 * MessagePack-encoded lockstep event; processEvent hands the entity, index and character to the
 * native handler.
 */
using MessagePack;
using System.Runtime.InteropServices;

[MessagePackObject(false)]
public class BuildableObjectInteraction : GameRoot.LockstepEvent
{
    [Key(0)] public ulong characterHash;
    [Key(1)] public ulong entityId;
    [Key(2)] public int idx;

    [DllImport("FoundryNative")]
    public static extern void buildableObjectInteraction_processEvent(
        ulong entityId,
        int interactionIdx,
        ulong characterId);

    public BuildableObjectInteraction(ulong characterHash, ulong entityId, int idx)
    {
        this.characterHash = characterHash;
        this.entityId = entityId;
        this.idx = idx;
    }

    public override void processEvent()
    {
        // The native call takes the index before the character, not in key order.
        BuildableObjectInteraction.buildableObjectInteraction_processEvent(this.entityId, this.idx, this.characterHash);
    }
}
