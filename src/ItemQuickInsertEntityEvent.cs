/*
 * Lockstep event for a quick insert by a character into a target entity, MessagePack encoded under
 * keys 0 and 1; processEvent forwards both ids to the native quick-insert handler.
 */
using MessagePack;
using System.Runtime.InteropServices;

[MessagePackObject(false)]
public class ItemQuickInsertEntityEvent : GameRoot.LockstepEvent
{
    [Key(0)] public ulong characterHash;
    [Key(1)] public ulong targetEntityId;

    [DllImport("FoundryNative")]
    public static extern void buildableEntity_quickInsertHandler(ulong entityId, ulong characterHash);

    public ItemQuickInsertEntityEvent(Character character, ulong targetEntityId)
    {
        this.characterHash = character.usernameHash;
        this.targetEntityId = targetEntityId;
        if (!GameRoot.UseVisualInventory)
            return;
        GameRoot.getClientCharacter();
    }

    /// <summary>
    /// MessagePack builds decoded events through this constructor, so it takes the stored hash
    /// directly rather than a Character.
    /// </summary>
    [SerializationConstructor]
    public ItemQuickInsertEntityEvent(ulong characterHash, ulong targetEntityId)
    {
        this.characterHash = characterHash;
        this.targetEntityId = targetEntityId;
    }

    public override void processEvent()
    {
        ItemQuickInsertEntityEvent.buildableEntity_quickInsertHandler(this.targetEntityId, this.characterHash);
    }
}
