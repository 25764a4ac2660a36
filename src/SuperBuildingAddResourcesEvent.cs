/*
 * Lockstep event that asks the native side to add items of one template to a super building on
 * behalf of a character. MessagePack keys 0 to 2 fix the serialized order of entity, character
 * hash and item template id. processEvent forwards all three unchanged to the native handler.
 */
using System.Runtime.InteropServices;
using MessagePack;


/// <summary>
/// false selects integer keys, so each serialized field needs its Key attribute and the keys must
/// stay stable.
/// </summary>
[MessagePackObject(false)]
public class SuperBuildingAddResourcesEvent : GameRoot.LockstepEvent {
    [Key(0)] public ulong entityId;
    [Key(1)] public ulong characterHash;
    [Key(2)] public ulong itemTemplateId;


    //FoundryNative call to add resources into the super building
    [DllImport("FoundryNative", EntryPoint = "SuperBuildingAddResourcesEvent_processEvent")]
    public static extern void SuperBuildingAddResourcesEvent_processEvent(ulong entityId, ulong characterHash, ulong itemTemplateId);

    public SuperBuildingAddResourcesEvent(ulong entityId, ulong characterHash, ulong itemTemplateId) {
        this.entityId = entityId;
        this.characterHash = characterHash;
        this.itemTemplateId = itemTemplateId;
    }

    public override void processEvent() {
        SuperBuildingAddResourcesEvent_processEvent(entityId, characterHash, itemTemplateId);
    }
} //End of class SuperBuildingAddResourcesEvent
