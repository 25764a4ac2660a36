/*
 * Lockstep event that dismisses a transformer's short circuit. It serializes the transformer's
 * entity id under key 0, and processEvent passes it to the native handler.
 */
using System.Runtime.InteropServices;
using MessagePack;


[MessagePackObject(false)]
public class TransformerDismissShortCircuitEvent : GameRoot.LockstepEvent {
    [Key(0)] public ulong transformerEntityId; //which entity to set

    [DllImport("FoundryNative", EntryPoint = "transformerEntity_processDismissShortCircuitEvent")]
    public static extern void transformerEntity_processDismissShortCircuitEvent(ulong entityId);

    public TransformerDismissShortCircuitEvent(ulong transformerEntityId) {
        this.transformerEntityId = transformerEntityId;
    }

    public override void processEvent() {
        transformerEntity_processDismissShortCircuitEvent(transformerEntityId);
    }
} //End of class TransformerDismissShortCircuitEvent
