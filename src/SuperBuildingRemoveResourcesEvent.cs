/*
 * Lockstep event that asks the native side to remove items of one template from a super building
 * for a character. MessagePack keys 0 to 2 carry entity id, character hash and item template id,
 * and processEvent forwards them in that order to the native handler.
 */
using System.Runtime.InteropServices;
using MessagePack;


[MessagePackObject(false)]
public class SuperBuildingRemoveResourcesEvent : GameRoot.LockstepEvent {
    [Key(0)] public ulong entityId;
    [Key(1)] public ulong characterHash;
    [Key(2)] public ulong itemTemplateId;


    //FoundryNative call to remove resources from the super building
    [DllImport("FoundryNative", EntryPoint = "SuperBuildingRemoveResourcesEvent_processEvent")]
    public static extern void SuperBuildingRemoveResourcesEvent_processEvent(ulong entityId, ulong characterHash, ulong itemTemplateId);

    public SuperBuildingRemoveResourcesEvent(ulong entityId, ulong characterHash, ulong itemTemplateId) {
        this.entityId = entityId;
        this.characterHash = characterHash;
        this.itemTemplateId = itemTemplateId;
    }

    public override void processEvent() {
        SuperBuildingRemoveResourcesEvent_processEvent(entityId, characterHash, itemTemplateId);
    }
} //End of class SuperBuildingRemoveResourcesEvent
