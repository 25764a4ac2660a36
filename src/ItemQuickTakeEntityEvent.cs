/*
 * Lockstep event for a quick take by a character from a target entity, MessagePack encoded under
 * keys 0 and 1; processEvent passes the target and the character hash to the native quick-take
 * handler.
 */
using MessagePack;
using System.Runtime.InteropServices;

[MessagePackObject(false)]
public class ItemQuickTakeEntityEvent : GameRoot.LockstepEvent
{
    [Key(0)] public ulong characterHash;
    [Key(1)] public ulong targetEntityId;

    [DllImport("FoundryNative")]
    public static extern void buildableEntity_quickTakeHandler(ulong entityId, ulong characterHash);

    public ItemQuickTakeEntityEvent(Character character, ulong targetEntityId)
    {
        this.characterHash = character.usernameHash;
        this.targetEntityId = targetEntityId;
        if (!GameRoot.UseVisualInventory)
            return;
        GameRoot.getClientCharacter();
    }

    /// <summary>
    /// Decoding goes through this constructor, which takes the hash as stored rather than reading
    /// it from a Character.
    /// </summary>
    [SerializationConstructor]
    public ItemQuickTakeEntityEvent(ulong characterHash, ulong targetEntityId)
    {
        this.characterHash = characterHash;
        this.targetEntityId = targetEntityId;
    }

    public override void processEvent()
    {
        ItemQuickTakeEntityEvent.buildableEntity_quickTakeHandler(this.targetEntityId, this.characterHash);
    }
}
