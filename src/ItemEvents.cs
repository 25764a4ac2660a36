/*
 * Defines the lockstep events for inventory and item-buffer actions: moving, splitting,
 * quick-moving, destroying, soft-locking, debug spawning and sorting. Each event stores the acting
 * character as a 64-bit username hash plus the ids of the inventories, buffers, slots and counts
 * involved, and is serialized by MessagePack with integer keys. Each class has a constructor that
 * takes a Character for local creation and a [SerializationConstructor] that rebuilds the event
 * from stored values. processEvent forwards the fields to a FoundryNative entry point or an
 * InventoryManager wrapper. Several local constructors also apply the change at once for the
 * client's own character, using a flag that processEvent later sends with the other value.
 */
using MessagePack;
using static GameRoot;
using System.Runtime.InteropServices;



/// <summary>
/// Moves items between an inventory slot and an item-buffer slot. direction and itemCount are
/// passed to native code without being interpreted. The constructors only store fields, so nothing
/// changes until processEvent runs.
/// </summary>
[MessagePackObject]
public class ItemMoveItemBufferEvent : LockstepEvent
{
    /// <summary>
    /// The Key indices set the serialized layout. Renumbering one makes events encoded with the old
    /// indices decode into the wrong fields. The serialization constructor lists its parameters in
    /// this same Key order.
    /// </summary>
    [Key(0)]
    public ulong characterHash;
    [Key(1)]
    public ulong inventoryId;
    [Key(2)]
    public uint inventorySlotId;
    [Key(3)]
    public ulong itemBufferEntityId;
    [Key(4)]
    public uint itemBufferSlotId;
    [Key(5)]
    public uint direction;
    [Key(6)]
    public uint itemCount;




    /// <summary>
    /// P/Invoke binds arguments by position, so the order of these parameters must match the native
    /// function's signature exactly.
    /// </summary>
    [DllImportAttribute("FoundryNative", EntryPoint = "ItemMoveItemBufferEvent_processEvent")]
    public static extern void ItemMoveItemBufferEvent_processEvent(ulong characterHash,ulong inventoryId,uint inventorySlotId,ulong itemBufferEntityId,uint itemBufferSlotId,uint direction,uint itemCount);

    public ItemMoveItemBufferEvent(Character character,ulong inventoryId,uint inventorySlotId,ulong itemBufferEntityId,uint itemBufferSlotId,uint direction,uint itemCount)
    {
        // Only this hash reaches native code, so the native side identifies the acting character
        // through it rather than through the Character object.
        characterHash=GameRoot.generateStringHash64(character.username);
        this.inventoryId=inventoryId;
        this.inventorySlotId=inventorySlotId;
        this.itemBufferEntityId=itemBufferEntityId;
        this.itemBufferSlotId=itemBufferSlotId;
        this.direction=direction;
        this.itemCount=itemCount;
    }

    /// <summary>
    /// Building from serialized data has no side effects. The move happens only when processEvent
    /// is called.
    /// </summary>
    [SerializationConstructor]
    public ItemMoveItemBufferEvent(ulong characterHash,ulong inventoryId,uint inventorySlotId,ulong itemBufferEntityId,uint itemBufferSlotId,uint direction,uint itemCount)
    {
        this.characterHash=characterHash;
        this.inventoryId=inventoryId;
        this.inventorySlotId=inventorySlotId;
        this.itemBufferEntityId=itemBufferEntityId;
        this.itemBufferSlotId=itemBufferSlotId;
        this.direction=direction;
        this.itemCount=itemCount;
    }
    /// <summary>
    /// Runs the move with no check that the character exists. Any such validation is left to the
    /// native entry point.
    /// </summary>
    public override void processEvent()
    {
        ItemMoveItemBufferEvent_processEvent(characterHash,inventoryId,inventorySlotId,itemBufferEntityId,itemBufferSlotId,direction,itemCount);
    }
}

/// <summary>
/// Moves items from one item-buffer slot to another. keyAsPropertyName:false keeps integer Key
/// indices as the wire format, as in the other events.
/// </summary>
[MessagePackObject(keyAsPropertyName:false)]
public class ItemMoveItemBuffer2BufferEvent : LockstepEvent
{
    [Key(0)]
    public ulong characterHash;
    [Key(1)]
    public ulong itemBufferEntityId_origin;
    [Key(2)]
    public uint itemBufferSlotId_origin;
    [Key(3)]
    public ulong itemBufferEntityId_target;
    [Key(4)]
    public uint itemBufferSlotId_target;
    [Key(5)]
    public uint itemCountToMove;

    /// <summary>
    /// Like the other imports, the argument order here is positional and must match the native
    /// function.
    /// </summary>
    [DllImportAttribute("FoundryNative", EntryPoint = "ItemMoveItemBuffer2BufferEvent_processEvent")]
    public static extern void ItemMoveItemBuffer2BufferEvent_processEvent(ulong characterHash,ulong itemBufferEntityId_origin,uint itemBufferSlotId_origin,ulong itemBufferEntityId_target,uint itemBufferSlotId_target,uint itemCountToMove);


    public ItemMoveItemBuffer2BufferEvent(Character character,ulong itemBufferEntityId_origin,uint itemBufferSlotId_origin,ulong itemBufferEntityId_target,uint itemBufferSlotId_target,uint itemCountToMove)
    {
        // The hash is derived from the username here, the same way ItemMoveItemBufferEvent derives
        // it.
        characterHash=GameRoot.generateStringHash64(character.username);
        this.itemBufferEntityId_origin=itemBufferEntityId_origin;
        this.itemBufferSlotId_origin=itemBufferSlotId_origin;
        this.itemBufferEntityId_target=itemBufferEntityId_target;
        this.itemBufferSlotId_target=itemBufferSlotId_target;
        this.itemCountToMove=itemCountToMove;
    }

    [SerializationConstructor]
    public ItemMoveItemBuffer2BufferEvent(ulong characterHash,ulong itemBufferEntityId_origin,uint itemBufferSlotId_origin,ulong itemBufferEntityId_target,uint itemBufferSlotId_target,uint itemCountToMove)
    {
        this.characterHash=characterHash;
        this.itemBufferEntityId_origin=itemBufferEntityId_origin;
        this.itemBufferSlotId_origin=itemBufferSlotId_origin;
        this.itemBufferEntityId_target=itemBufferEntityId_target;
        this.itemBufferSlotId_target=itemBufferSlotId_target;
        this.itemCountToMove=itemCountToMove;
    }
    /// <summary>
    /// Always forwards all six fields unchanged. itemCountToMove is not clamped on this side.
    /// </summary>
    public override void processEvent()
    {
        
        ItemMoveItemBuffer2BufferEvent_processEvent(characterHash,itemBufferEntityId_origin,itemBufferSlotId_origin,itemBufferEntityId_target,itemBufferSlotId_target,itemCountToMove);
    }
}

/// <summary>
/// Removes amountToDrop items from one inventory slot.
/// </summary>
[MessagePackObject]
public class ItemDestroyEvent:LockstepEvent
{
    [Key(0)]
    public ulong characterHash;
    [Key(1)]
    public ulong inventoryId;
    [Key(2)]
    public uint slotId;
    [Key(3)]
    public uint amountToDrop;

    [DllImport("FoundryNative")]
    public static extern void itemDestroyEvent_wrapper(ulong characterHash,ulong inventoryId,uint slotId,uint amountToDrop,IOBool isLagCompensation);

    public ItemDestroyEvent(Character character,ulong inventoryId,uint slotId,uint amountToDrop){
        // Reads the hash already stored on the character instead of hashing the username again.
        characterHash = character.usernameHash;
        this.inventoryId=inventoryId;
        this.slotId=slotId;
        this.amountToDrop=amountToDrop;

        // When visual inventory is enabled and the character is the local client, the removal is
        // applied immediately with isLagCompensation set to iotrue. The same removal is sent again
        // with iofalse when processEvent runs, so the native side receives both calls for the
        // local player's events.
        if(GameRoot.UseVisualInventory && character==GameRoot.getClientCharacter()){
            itemDestroyEvent_wrapper( characterHash,inventoryId,slotId,amountToDrop,IOBool.iotrue);
        }
    }

    [SerializationConstructor]
    public ItemDestroyEvent(ulong characterHash,ulong inventoryId,uint slotId,uint amountToDrop){
        this.characterHash=characterHash;
        this.inventoryId=inventoryId;
        this.slotId=slotId;
        this.amountToDrop=amountToDrop;
    }

    public override void processEvent()
    {
        // This is the second, authoritative call. It always passes iofalse, for both local and
        // remote characters.
        itemDestroyEvent_wrapper(characterHash,inventoryId,slotId,amountToDrop,IOBool.iofalse);
    }
}

/// <summary>
/// Removes every item of itemTemplateId from one inventory.
/// </summary>
[MessagePackObject]
public class ItemDestroyAllEvent:LockstepEvent{
    [Key(0)]
    public ulong characterHash;
    [Key(1)]
    public ulong inventoryId;
    [Key(2)]
    public ulong itemTemplateId;

    /// <summary>
    /// The parameter order differs from the field order: characterHash comes third here. callType
    /// is 0 for the immediate local application and 1 for processEvent.
    /// </summary>
    [DllImport("FoundryNative")]
    public static extern void itemDestroyAllEvent_wrapper(ulong inventoryId,ulong itemTemplateId,ulong characterHash,int callType );

    
    public ItemDestroyAllEvent(Character character,ulong inventoryId,ulong itemTemplateId){
        characterHash = character.usernameHash;
        this.inventoryId=inventoryId;
        this.itemTemplateId=itemTemplateId;
        // Uses the same local-client condition as ItemDestroyEvent, but signals the early call
        // with callType 0 instead of a boolean flag.
        if(GameRoot.UseVisualInventory && character==GameRoot.getClientCharacter()){
            itemDestroyAllEvent_wrapper(inventoryId,itemTemplateId,characterHash,0);
        }
    }

    [SerializationConstructor]
    public ItemDestroyAllEvent(ulong characterHash,ulong inventoryId,ulong itemTemplateId){
        this.characterHash=characterHash;
        this.inventoryId=inventoryId;
        this.itemTemplateId=itemTemplateId;
    }

    public override void processEvent()
    {
        itemDestroyAllEvent_wrapper(inventoryId,itemTemplateId,characterHash,1);
    }
}
/// <summary>
/// Moves movedStackSize items from an origin slot to a target slot, which may be in another
/// inventory. This splits the stack.
/// </summary>
[MessagePackObject]
public class ItemStackSplitEvent:LockstepEvent
{
    [Key(0)]
    public ulong characterHash;

    [Key(1)]
    public ulong inventoryIdOrigin;
    [Key(2)]
    public uint slotIdOrigin;

    [Key(3)]
    public ulong inventoryIdTarget;
    [Key(4)]
    public uint slotIdTarget;

    [Key(5)]
    public uint movedStackSize;

    


    public ItemStackSplitEvent(Character character,ulong inventoryIdOrigin,uint slotIdOrigin,ulong inventoryIdTarget,uint slotIdTarget,uint movedStackSize){
        characterHash = GameRoot.generateStringHash64(character.username);
        this.inventoryIdOrigin=inventoryIdOrigin;
        this.slotIdOrigin=slotIdOrigin;
        this.inventoryIdTarget=inventoryIdTarget;
        this.slotIdTarget=slotIdTarget;
        this.movedStackSize=movedStackSize;
        // Applies the split immediately for the local client through InventoryManager with the
        // final argument 0. processEvent repeats it with 1.
        if(GameRoot.UseVisualInventory && character==GameRoot.getClientCharacter()){
            InventoryManager.itemSplitStackEvent_wrapper(inventoryIdOrigin,slotIdOrigin,inventoryIdTarget,slotIdTarget,movedStackSize,characterHash, 0);
        }

    }

    [SerializationConstructor]
    public ItemStackSplitEvent(ulong characterHash,ulong inventoryIdOrigin,uint slotIdOrigin,ulong inventoryIdTarget,uint slotIdTarget,uint movedStackSize){
        this.characterHash=characterHash;
        this.inventoryIdOrigin=inventoryIdOrigin;
        this.slotIdOrigin=slotIdOrigin;
        this.inventoryIdTarget=inventoryIdTarget;
        this.slotIdTarget=slotIdTarget;
        this.movedStackSize=movedStackSize;
    }

    public override void processEvent()
    {
        InventoryManager.itemSplitStackEvent_wrapper(inventoryIdOrigin,slotIdOrigin,inventoryIdTarget,slotIdTarget,movedStackSize,characterHash, 1);
    }

}

/// <summary>
/// Quick-moves the whole origin slot into the target inventory. Whether the local early move
/// succeeded is carried inside the event itself.
/// </summary>
[MessagePackObject]
public class ItemQuickMoveEvent:LockstepEvent
{
    [Key(0)]
    public ulong characterHash;
    [Key(1)]
    public ulong inventoryTargetId;
    [Key(2)]
    public ulong inventoryOriginId;
    [Key(3)]
    public uint originSlotId;

        /// <summary>
        /// Unlike the other flags in this file, this one is serialized, so every peer that
        /// processes the event sees the outcome of the local attempt.
        /// </summary>
        [Key(4)]
    public bool lagCompDone;

    /// <summary>
    /// lagCompDone stays at its default of false unless the local early move runs and the wrapper
    /// returns iotrue.
    /// </summary>
    public ItemQuickMoveEvent(Character character, ulong inventoryTargetId, ulong inventoryOriginId, uint originSlotId){
        characterHash = character.usernameHash;
        this.inventoryTargetId=inventoryTargetId;
        this.inventoryOriginId=inventoryOriginId;
        this.originSlotId=originSlotId;
        if(GameRoot.UseVisualInventory && character==GameRoot.getClientCharacter()){
            // Call type 2 marks the early local attempt. The result decides which call type
            // processEvent will use.
            if(InventoryManager.itemQuickMoveEvent_wrapper( inventoryTargetId, inventoryOriginId, originSlotId,characterHash,2) == IOBool.iotrue){
                lagCompDone=true;
            }

        }
    }

    [SerializationConstructor]
    public ItemQuickMoveEvent(ulong characterHash, ulong inventoryTargetId, ulong inventoryOriginId, uint originSlotId,bool lagCompDone){
        this.characterHash=characterHash;
        this.inventoryTargetId=inventoryTargetId;
        this.inventoryOriginId=inventoryOriginId;
        this.originSlotId=originSlotId;
        this.lagCompDone=lagCompDone;
    }

    public override void processEvent(){
        // A successful early move gives call type 0, anything else gives 1. For example, if the
        // local client's wrapper returned iotrue, every peer processes the event with 0; an event
        // created for a remote character carries false and uses 1. The (uint) cast makes both
        // branches of the conditional uint.
        InventoryManager.itemQuickMoveEvent_wrapper( inventoryTargetId, inventoryOriginId, originSlotId,characterHash,lagCompDone?((uint)0)  :1 );
    }
}
/// <summary>
/// Quick-moves a buffer slot's contents in the given direction between an inventory and an item
/// buffer.
/// </summary>
[MessagePackObject]
public class ItemBufferQuickMoveEvent:LockstepEvent{
    [Key(0)]
    public ulong characterHash;
    [Key(1)]
    public ulong inventoryId;
    [Key(2)]
    public ulong itemBufferEntityId;
    [Key(3)]
    public uint slotId;
    [Key(4)]
    public uint direction;

    [DllImport("FoundryNative")]
    public static extern void QuickMoveItemBufferEvent_processEvent(ulong characterHash,  ulong inventoryId, ulong itemBufferEntityId,uint slotId, uint direction);

    /// <summary>
    /// Only stores the fields. No native call is made at creation.
    /// </summary>
    public ItemBufferQuickMoveEvent(Character character,ulong inventoryId,ulong itemBufferEntityId,uint slotId,uint direction){
        characterHash =character.usernameHash;
        this.inventoryId=inventoryId;
        this.itemBufferEntityId=itemBufferEntityId;
        this.slotId=slotId;
        this.direction=direction;
        if(GameRoot.UseVisualInventory && character==GameRoot.getClientCharacter()){
            
        }
    }

    [SerializationConstructor]
    public ItemBufferQuickMoveEvent(ulong characterHash, ulong inventoryId, ulong itemBufferEntityId,uint slotId, uint direction){
        this.characterHash=characterHash;
        this.inventoryId=inventoryId;
        this.itemBufferEntityId=itemBufferEntityId;
        this.slotId=slotId;
        this.direction=direction;
    }

    public override void processEvent()
    {
         // Passes the fields straight through. There is no character lookup before the call.
         QuickMoveItemBufferEvent_processEvent(characterHash, inventoryId, itemBufferEntityId, slotId,direction);
    }
}

/// <summary>
/// Destroys items held in an item buffer belonging to relatedParentEntityId, either a count from
/// one slot or all items when isDestroyAll is set.
/// </summary>
[MessagePackObject]
public class ItemBufferDestroyEvent:LockstepEvent{
    [Key(0)]
    public ulong characterHash;
    [Key(1)]
    public ulong relatedParentEntityId;
    [Key(2)]
    public ulong itemTemplateToDestroyId;
    [Key(3)]
    public uint slotId;
    [Key(4)]
    public uint count;
    [Key(5)]
    public bool  isDestroyAll;

    [DllImport("FoundryNative")]
    public static extern void ItemBufferDestroyEvent_processEvent(ulong characterHash, ulong relatedParentEntityId, ulong itemTemplateToDestroyId,uint slotId,uint count, IOBool isDestroyAll);
    /// <summary>
    /// No immediate local application: the destroy happens only when processEvent runs.
    /// </summary>
    public ItemBufferDestroyEvent(Character character,ulong relatedParentEntityId,ulong itemTemplateToDestroyId,uint slotId,uint count, bool isDestroyAll){
        characterHash = character.usernameHash;
        this.relatedParentEntityId=relatedParentEntityId;
        this.itemTemplateToDestroyId=itemTemplateToDestroyId;
        this.slotId=slotId;
        this.count=count;
        this.isDestroyAll=isDestroyAll;
    }

    [SerializationConstructor]
    public ItemBufferDestroyEvent(ulong characterHash, ulong relatedParentEntityId, ulong itemTemplateToDestroyId,uint slotId,uint count, bool isDestroyAll){
        this.characterHash=characterHash;
        this.relatedParentEntityId=relatedParentEntityId;
        this.itemTemplateToDestroyId=itemTemplateToDestroyId;
        this.slotId=slotId;
        this.count=count;
        this.isDestroyAll=isDestroyAll;
    }

    public override void processEvent()
    {
        // If no character matches the hash, the event is dropped silently and the native destroy
        // is never called.
        if(CharacterManager.getByUsernameHash(characterHash)==null){
            return;
        }
        

        // The managed bool is converted to IOBool because the native entry point takes that type
        // rather than bool.
        ItemBufferDestroyEvent_processEvent(characterHash, relatedParentEntityId, itemTemplateToDestroyId, slotId, count, isDestroyAll ? IOBool.iotrue : IOBool.iofalse);
        
        
    }
}




/// <summary>
/// Sets the index of the first soft-locked slot in an inventory.
/// </summary>
[MessagePackObject]
public class SetSoftLockForInventory:LockstepEvent{

    [Key(0)]
    public ulong characterHash;

    [Key(1)]
    public ulong inventoryId;
    [Key(2)]
    public uint firstSoftLockedSlotIdx;

    public SetSoftLockForInventory(Character character,ulong inventoryId,uint firstSoftLockedSlotIdx){
        characterHash = character.usernameHash;
        this.inventoryId=inventoryId;
        this.firstSoftLockedSlotIdx=firstSoftLockedSlotIdx;
        if(GameRoot.UseVisualInventory && character==GameRoot.getClientCharacter()){
            // If the visual inventory is unavailable, the early local application is skipped. The
            // fields are already set, so the event still carries the full request.
            if(InventoryManager.inventoryManager_isVisualInventoryAvailable(inventoryId) == IOBool.iofalse){
                return;
            }
            // iotrue marks this as the immediate local application. processEvent sends the same
            // value with iofalse.
            InventoryManager.inventoryManager_setFirstSoftLockedSlotIdx(inventoryId, firstSoftLockedSlotIdx,IOBool.iotrue);
        }
    }

    [SerializationConstructor]
    public SetSoftLockForInventory(ulong characterHash, ulong inventoryId, uint firstSoftLockedSlotIdx){
        this.characterHash = characterHash;
        this.inventoryId=inventoryId;
        this.firstSoftLockedSlotIdx=firstSoftLockedSlotIdx;

    }
    public override void processEvent()
    {
      // The soft lock applies only while a character with this hash is known. Otherwise the event
      // is ignored.
      if(CharacterManager.getByUsernameHash(characterHash)==null)
      {
        return;
      }

      InventoryManager.inventoryManager_setFirstSoftLockedSlotIdx(inventoryId, firstSoftLockedSlotIdx, IOBool.iofalse);
    }
}

/// <summary>
/// Adds one full stack of an item template to the acting character's own inventory, at any free
/// position.
/// </summary>
[MessagePackObject]
public class DebugItemSpawnEvent:LockstepEvent{
    [Key(0)]
    public ulong characterHash;

    [Key(1)]
    public ulong itemTemplateId; 

    public DebugItemSpawnEvent(Character character,ulong itemTemplateId){
        characterHash = character.usernameHash;
        this.itemTemplateId=itemTemplateId;
        // The early local spawn follows the same visual-inventory check as SetSoftLockForInventory
        // and is flagged with iotrue.
        if(GameRoot.UseVisualInventory && character==GameRoot.getClientCharacter()){
            if(InventoryManager.inventoryManager_isVisualInventoryAvailable(character.inventoryId) == IOBool.iofalse){

                return;
            }
            ItemTemplate itemTemplate = ItemTemplateManager.getItemTemplate(itemTemplateId);
            // The amount added is the template's stackSize, so one event spawns exactly one full
            // stack.
            InventoryManager.inventoryManager_tryAddItemAtAnyPosition(character.inventoryId,  itemTemplateId, itemTemplate.stackSize, IOBool.iotrue);
        }
    }

    [SerializationConstructor]
    public DebugItemSpawnEvent(ulong characterHash, ulong itemTemplateId){
        this.characterHash=characterHash;
        this.itemTemplateId=itemTemplateId;
    }

    public override void processEvent()
    {
        Character character;

        // If the character cannot be found, nothing is added and the debug-tools flag below is not
        // set.
        var potentialCharacter = CharacterManager.getByUsernameHash(characterHash);
        if(potentialCharacter == null)
        {
            return;
        }

        character = potentialCharacter;

        ItemTemplate itemTemplate = ItemTemplateManager.getItemTemplate(itemTemplateId);
        InventoryManager.inventoryManager_tryAddItemAtAnyPosition(character.inventoryId,  itemTemplateId, itemTemplate.stackSize, IOBool.iofalse);
        // The ItemSpawn debug flag is set only here, on processing. It is not set during the early
        // local spawn in the constructor.
        GameRoot.setUsedDebugToolsFlag(GameRoot.eUsedDebugToolsFlags.ItemSpawn);
    }
}
/// <summary>
/// Sorts one inventory. No character hash is stored, and the single constructor, taking just the
/// Key(0) field, is used both for local creation and for deserialization.
/// </summary>
[MessagePackObject]
public class InventorySortEvent:LockstepEvent{
    [Key(0)]
    public ulong inventoryId;
    public InventorySortEvent(ulong inventoryId){
        this.inventoryId=inventoryId;
    }

    /// <summary>
    /// Not called by the constructor, so the caller must invoke it to get an early local sort.
    /// </summary>
    public void runLagCompensation(){
        // Runs only for a multiplayer client that is not the host. In single player or host mode,
        // only processEvent sorts.
        if(GameRoot.IsMultiplayerEnabled && !GameRoot.IsHostMode){
            InventoryManager.inventoryManager_sortInventoryWrapper(inventoryId,IOBool.iotrue);
        }
    }

    public override void processEvent()
    {
        // Always sorts with iofalse, whether or not runLagCompensation already ran with iotrue.
        InventoryManager.inventoryManager_sortInventoryWrapper(inventoryId, IOBool.iofalse);
    }
}
