/*
 * Static P/Invoke bindings to inventories and item buffers held in the FoundryNative library; the
 * managed side keeps no inventory state. An inventory is addressed either by its id or by the
 * pointer value that inventoryManager_getInventoryPtr returns, and the ByPtr functions take that
 * value. Many calls take a useVisualInventoryIfAvailable flag, which works together with
 * inventoryManager_enableVisualInventory and inventoryManager_isVisualInventoryAvailable. Flags
 * and boolean results are passed as IOBool, a one-byte enum, so they cross the boundary as a
 * single byte rather than as the four-byte default used for bool.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using CubeInterOp;
using Unity.Jobs;

public static class InventoryManager
{
    [DllImport("FoundryNative")]
    public static extern void inventoryManager_enlargeInventory(ulong inventoryId, uint newSlots);

    /// <summary>
    /// Read the IOBool result with IsTrue: any non-zero byte counts as true, not only iotrue.
    /// </summary>
    [DllImport("FoundryNative")]
    public static extern IOBool inventoryManager_hasItem(ulong inventoryId, ulong itemTempalteId, uint count, IOBool useVisualInventoryIfAvailable);

    [DllImport("FoundryNative")]
    public static extern IOBool inventoryManager_tryAddItemAtAnyPosition(ulong inventoryId, ulong itemTemplateId, uint count, IOBool useVisualInventoryIfAvailable);

    [DllImport("FoundryNative")]
    public static extern IOBool inventoryManager_tryRemoveItem(ulong inventoryId, ulong itemTempalteId, uint count, IOBool useVisualInventoryIfAvailable);

    [DllImport("FoundryNative")]
    public static extern uint inventoryManager_getCapacityForItemTemplate(ulong inventoryId, ulong itemTemplateId, IOBool useVisualInventoryIfAvailable);

    [DllImport("FoundryNative")]
    public static extern void inventoryManager_setFirstSoftLockedSlotIdx(ulong inventoryId, uint firstSlotIdxToLock, IOBool useVisualInventoryIfAvailable);

    [DllImport("FoundryNative")]
    public static extern uint inventoryManager_getUpdateCounterById(ulong inventoryId, IOBool useVisualInventoryIfAvailable);

    /// <summary>
    /// The native side receives data as a raw address, so the memory behind it must stay allocated
    /// and must not move (pinned or unmanaged) for the whole call.
    /// </summary>
    [DllImport("FoundryNative")]
    public static extern uint inventoryManager_accessSlotDataById(ulong inventoryId, IntPtr data, IOBool useVisualInventoryIfAvailable);

    /// <summary>
    /// Returns the slot count, the category lock and the first soft-locked slot index through the
    /// three ref parameters. C# requires each ref argument to be assigned before the call.
    /// </summary>
    [DllImport("FoundryNative")]
    public static extern void inventoryManager_getAuxiliaryDataById(ulong inventoryId, ref uint slotCountOut, ref uint categoryLockOut, ref uint firstSoftLockedSlotIdxOut, IOBool useVisualInventoryIfAvailable);

    [DllImport("FoundryNative")]
    public static extern void itemSplitStackEvent_wrapper(ulong inventoryIdOrigin, uint slotIdOrigin, ulong inventoryIdTarget, uint slotIdTarget, uint movedStackSize, ulong characterHash, int callType);

    [DllImport("FoundryNative")]
    public static extern IOBool itemMoveEvent_wrapper(ulong inventoryIdOrigin, uint slotIdOrigin, ulong inventoryIdTarget, uint slotIdTarget, ulong characterHash, uint callType);

    [DllImport("FoundryNative")]
    public static extern void inventoryManager_sortInventoryWrapper(ulong inventoryId, IOBool useVisualInventoryIfAvailable);

    [DllImport("FoundryNative")]
    public static extern IOBool itemQuickMoveEvent_wrapper(ulong inventoryIdTarget, ulong inventoryIdOrigin, uint originSlotId, ulong characterHash, uint callType);

    [DllImport("FoundryNative")]
    public static extern void inventoryManager_enableVisualInventory(ulong inventoryId);

    [DllImport("FoundryNative")]
    public static extern IOBool inventoryManager_isVisualInventoryAvailable(ulong inventoryId);

    /// <summary>
    /// The array reaches native code as a pointer to its first element, so the native side gets its
    /// length only from pollingDataSize. Keep pollingDataSize no larger than pollingData.Length.
    /// </summary>
    [DllImport("FoundryNative")]
    public static extern void buildableEntity_populateItemBufferData(ulong entityId, ItemBufferPollingUpdateData[] pollingData, uint pollingDataSize);

    [DllImport("FoundryNative")]
    public static extern uint inventoryManager_countByItemTemplateById(ulong inventoryId, ulong itemTempalteId, IOBool useVisualInventoryIfAvailable);

    /// <summary>
    /// Returns the native address as a ulong. Pass it unchanged to the ByPtr functions below.
    /// </summary>
    [DllImport("FoundryNative")]
    public static extern ulong inventoryManager_getInventoryPtr(ulong inventoryId);

    [DllImport("FoundryNative")]
    public static extern uint inventoryManager_getInventorySlotCountByPtr(ulong inventoryPtr);

    [DllImport("FoundryNative")]
    public static extern uint inventoryManager_getUpdateCounterByPtr(ulong inventoryPtr, IOBool useVisualInventoryIfAvailable);

    /// <summary>
    /// Reads one slot through ref outputs instead of a buffer: the item and locked template running
    /// indices, the count and the lock flag.
    /// </summary>
    [DllImport("FoundryNative")]
    public static extern void inventoryManager_getSingleSlotDataByPtr(ulong inventoryPtr, uint slotId, ref ushort itemTemplateRunningIdx, ref uint itemCount, ref ushort lockedTemplateRunningIdx, ref IOBool isLocked, IOBool useVisualInventoryIfAvailable);

    /// <summary>
    /// Follows the same memory rule as accessSlotDataById: data must stay valid and must not move
    /// during the call.
    /// </summary>
    [DllImport("FoundryNative")]
    public static extern uint inventoryManager_accessSlotDataByPtr(ulong inventoryPtr, IntPtr data, IOBool useVisualInventoryIfAvailable);

    [DllImport("FoundryNative")]
    public static extern uint inventoryManager_countByItemTemplateByPtr(ulong inventoryPtr, ulong itemTempalteId, IOBool useVisualInventoryIfAvailable);

    /// <summary>
    /// Takes an entity id rather than an inventory id, the same key that
    /// buildableEntity_populateItemBufferData uses.
    /// </summary>
    [DllImport("FoundryNative")]
    public static extern uint itemBuffer_countByItemTemplate(ulong entityId, ulong itemTemplateId);
}
