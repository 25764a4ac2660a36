/*
 * Lockstep event that asks the native side to quick-insert resources into a super building for a
 * character. It serializes only the entity id and character hash under keys 0 and 1, and
 * processEvent passes both straight to the native handler.
 */
using System.Runtime.InteropServices;
using MessagePack;


[MessagePackObject(false)]
public class SuperBuildingQuickInsertEvent : GameRoot.LockstepEvent {
    [Key(0)] public ulong entityId;
    [Key(1)] public ulong characterHash;


    //FoundryNative call to quick insert resources into the super building
    [DllImport("FoundryNative", EntryPoint = "SuperBuildingQuickInsertEvent_processEvent")]
    public static extern void SuperBuildingQuickInsertEvent_processEvent(ulong entityId, ulong characterHash);


    public SuperBuildingQuickInsertEvent(ulong entityId, ulong characterHash) {
        this.entityId = entityId;
        this.characterHash = characterHash;
    }

    public override void processEvent() {
        SuperBuildingQuickInsertEvent_processEvent(entityId, characterHash);
    }

} //End of class SuperBuildingQuickInsertEvent
