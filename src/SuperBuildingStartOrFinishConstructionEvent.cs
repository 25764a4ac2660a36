/*
 * Lockstep event that tells the native side to start or finish the current construction of a super
 * building. It carries the entity id and character hash under keys 0 and 1, and processEvent hands
 * both directly to the native handler.
 */
using System.Runtime.InteropServices;
using MessagePack;


[MessagePackObject(false)]
public class SuperBuildingStartOrFinishConstructionEvent : GameRoot.LockstepEvent {
    [Key(0)] public ulong entityId;
    [Key(1)] public ulong characterHash;


    //FoundryNative call to start or finish the current construction
    [DllImport("FoundryNative", EntryPoint = "SuperBuildingStartOrFinishConstructionEvent_processEvent")]
    public static extern void SuperBuildingStartOrFinishConstructionEvent_processEvent(ulong entityId, ulong characterHash);

    public SuperBuildingStartOrFinishConstructionEvent(ulong entityId, ulong characterHash) {
        this.entityId = entityId;
        this.characterHash = characterHash;
    }

    public override void processEvent() {
        SuperBuildingStartOrFinishConstructionEvent_processEvent(entityId, characterHash);
    }
} //End of class SuperBuildingStartOrFinishConstructionEvent
