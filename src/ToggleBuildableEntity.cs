/*
 * Lockstep event that toggles an entity through the native library for a character, then gives the
 * entity's game object a polling update.
 */
using MessagePack;
using System.Runtime.InteropServices;

[MessagePackObject(false)]
public class ToggleBuildableEntity : GameRoot.LockstepEvent
{
    [Key(0)] public ulong characterHash;
    [Key(1)] public ulong entityId;

    [DllImport("FoundryNative")]
    public static extern void toggleBuildableEntity_processEvent(ulong entityId, ulong characterHash);

    public ToggleBuildableEntity(ulong characterHash, ulong entityId)
    {
        this.characterHash = characterHash;
        this.entityId = entityId;
    }

    public override void processEvent()
    {
        ToggleBuildableEntity.toggleBuildableEntity_processEvent(this.entityId, this.characterHash);
        // Only an entity whose game object is currently found and implements
        // IHasNativePollingUpdate gets an immediate polling update; otherwise nothing more
        // happens.
        BuildableObjectGO buildableObjectGoByEntityId = StreamingSystem.getBuildableObjectGOByEntityId(this.entityId);
        if (buildableObjectGoByEntityId != null && buildableObjectGoByEntityId is IHasNativePollingUpdate)
            ((IHasNativePollingUpdate)buildableObjectGoByEntityId).nativePollingUpdate();
    }
}
