/*
 * Reads an entity's inventory from native code and reduces it to one total per item template,
 * ranked by count. tryRefreshData resolves the entity's inventory and reads its update counter. It
 * then runs loadNativeData, fillItemList, sortItemsByCount and gatherTopSortedItems in that order,
 * and each step works on the result of the one before. The dictionary and the sorted list are
 * static scratch storage shared by every instance. Only the top-items list and the distinct count
 * belong to an instance.
 */
using System;
using System.Collections.Generic;
using RENMETIX.Profiling;

public sealed class StoragePanelSharedData
{
    private static class Markers
    {
        public static readonly ProfilerMarker loadNativeData = new ProfilerMarker(nameof(loadNativeData));
        public static readonly ProfilerMarker fillItemList = new ProfilerMarker(nameof(fillItemList));
        public static readonly ProfilerMarker sortItemsByCount = new ProfilerMarker(nameof(sortItemsByCount));
    }
    
    private ulong relatedEntityId;
    /// <summary>
    /// Static scratch data shared by every instance and overwritten by each instance's refresh.
    /// </summary>
    private static Dictionary<ItemTemplate, uint> s_itemCountDict = new Dictionary<ItemTemplate, uint>();
    private static List<ItemCountEntry> s_itemCountEntries = new List<ItemCountEntry>();
    private int differentItemTemplateCount;

    private List<ItemCountEntry> topItemsByCount = new List<ItemCountEntry>();

    private ulong lastUpdatedHash = ulong.MaxValue;

    public StoragePanelSharedData(ulong relatedEntityId)
    {
        this.relatedEntityId = relatedEntityId;
    }

    public bool tryRefreshData(out uint currentUpdateCounter)
    {
        currentUpdateCounter = 0;
        ulong inventoryId = 0;
        // Resolves the entity's inventory accessor at index 0. A failure reports false and leaves
        // the counter at 0.
        if (BuildingManager.buildingManager_getInventoryAccessors(relatedEntityId, 0, ref inventoryId) == (byte) IOBool.iofalse)
        {
            return false;
        }
        // StoragePanelGO compares this counter to decide whether to redraw.
        currentUpdateCounter = InventoryManager.inventoryManager_getUpdateCounterById(inventoryId, IOBool.iofalse);
        if (lastUpdatedHash == currentUpdateCounter) // no new data
        {
            return true;
        }
        loadNativeData(inventoryId);

        fillItemList();
        sortItemsByCount();
        gatherTopSortedItems();
        return true;
    }

    private void gatherTopSortedItems()
    {
        topItemsByCount.Clear();
        // Takes at most six entries, e.g. 10 sorted entries yield the first 6 and 3 entries yield
        // all 3.
        for (int idx = 0, c = System.Math.Min(StoragePanelGO.MAX_VISIBLE_ITEM_COUNT, s_itemCountEntries.Count); idx < c; idx++)
        {
            topItemsByCount.Add(s_itemCountEntries[idx]);
        }
    }

    private static void fillItemList()
    {
        using (Markers.fillItemList.Auto())
        {
            // Rebuilt from scratch on each refresh, with one entry per distinct template, in
            // dictionary order until it is sorted.
            s_itemCountEntries.Clear();
            foreach (KeyValuePair<ItemTemplate, uint> keyValuePair in s_itemCountDict)
            {
                s_itemCountEntries.Add(new ItemCountEntry()
                {
                    template = keyValuePair.Key,
                    count = keyValuePair.Value
                });
            }
        }
    }

    private void sortItemsByCount()
    {
        using (Markers.sortItemsByCount.Auto())
        {
            s_itemCountEntries.Sort((a,b)=>{
                // Subtracting a from b puts the larger count first, e.g. counts 5 and 12 sort 12
                // before 5.
                return (int) (b.count - a.count);
            });
        }
    }

    private unsafe void loadNativeData(ulong relatedInventoryId)
    {
        using (Markers.loadNativeData.Auto())
        {
            
            s_itemCountDict.Clear();
            // The slot buffer is rented from a pool and given back at the end; the span views the
            // same unmanaged memory that the native call writes into.
            CubeInterOp.CubeInventorySlotData slotData = ObjectPoolManager.cio_slotData.getObject();
            ReadOnlySpan<CubeInterOp.CubeInventorySlot> slotDataSpan = new ReadOnlySpan<CubeInterOp.CubeInventorySlot>(slotData.cubeInventorySlotsBuffer.ToPointer(), slotData.cubeInventorySlotsBufferSize);
            // Fills the rented buffer and returns how many slots were written; only that many are
            // read below.
            uint slotCount = InventoryManager.inventoryManager_accessSlotDataById(
                relatedInventoryId,
                slotData.cubeInventorySlotsBuffer,
                IOBool.iotrue
            );

            // gather content
            for (uint idx = 0; idx < slotCount; idx++)
            {
                CubeInterOp.CubeInventorySlot inventorySlot = slotDataSpan[(int)idx];
                // Slots whose template index is ushort.MaxValue, or whose count is zero, add
                // nothing.
                if (inventorySlot.itemTemplateRunningIdx == ushort.MaxValue) // no content
                {
                    continue;
                }

                if (inventorySlot.itemCount == 0)
                {
                    continue;
                }

                ItemTemplate itemTemplate = GameRoot.RunningIdxTable_itemTemplates_all.getDataByRunningIdx(inventorySlot.itemTemplateRunningIdx);
                // Slots of the same template are summed, e.g. two slots holding 100 and 50 of one
                // template give one entry of 150.
                if (!s_itemCountDict.TryGetValue(itemTemplate, out uint currentCount))
                {
                    currentCount = 0;
                }

                currentCount += inventorySlot.itemCount;
                s_itemCountDict[itemTemplate] = currentCount;
            }
            ObjectPoolManager.cio_slotData.returnObject(slotData);
            // Equals the number of entries that fillItemList builds; StoragePanelGO uses it to
            // choose between icons and a "+N" text.
            differentItemTemplateCount = s_itemCountDict.Count;
        }
    }

    public List<ItemCountEntry> getTopItemsByCount()
    {
        return topItemsByCount;
    }

    public int getDifferentItemTemplateCount()
    {
        return differentItemTemplateCount;
    }

    /// <summary>
    /// Copied by value into topItemsByCount, so later rebuilds of the static list don't alter an
    /// instance's top items.
    /// </summary>
    public struct ItemCountEntry
    {
        public ItemTemplate template;
        public uint count;
    }
}
