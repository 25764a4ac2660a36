/*
 * Culls registered items of type T in two stages and keeps a compact list of those that pass both.
 * Each item is registered with a bounding sphere. StartVisibilityJob schedules a Burst job that
 * tests every sphere against the frustum planes and records only the items whose in-frustum state
 * flipped. WaitForVisibilityJobToComplete must follow it: it completes the job, creates an
 * occlusion query and visible entry for items that entered the frustum, and tears them down for
 * items that left. It then polls every live query to move items in or out of the visible list.
 */
using System;
using RENMETIX;
using Unity.Burst;
using Unity.Collections;
using UnityEngine;
using Unity.Jobs;

/// <summary>
/// Type-independent base, so one system can hold batches of any item type in a single collection
/// and drive them through the same start, wait and cleanup calls.
/// </summary>
public abstract class VisibilityBatch
{
   public VisibilityBatch(string name)
   {
       Name = name;
   }

   public string         Name              { get; private set; }
   public abstract int   Count             { get; }

   public abstract void  StartVisibilityJob(NativeArray<Plane> frustumPlanes);
   public abstract void  WaitForVisibilityJobToComplete();
   public abstract void  Cleanup();
   public abstract void  DrawEditor(EditorGUI gui);
}

public class VisibilityBatch<T> : VisibilityBatch
{
    /// <summary>
    /// Walks the dense culling array and appends one change record for each item whose frustum
    /// state differs from the stored one.
    /// </summary>
    [BurstCompile]
    public struct FrustumCullingJob : IJob
    {
        public NativeArray<CullingInfo>     cullables;
        public int                          numCullables;
        [ReadOnly] public NativeArray<Plane> frustumPlanes;
        public NativeArray<CullingChange>   cullingChanges;
        public NativeArray<int>             cullingChangeCount;

        public void Execute()
        {
            for (int cullableIdx = 0; cullableIdx < numCullables; ++cullableIdx)
            {
                CullingInfo cullingInfo = cullables[cullableIdx];
                int         isCulled    = 0;
                for (int frustumPlaneIdx = 0; frustumPlaneIdx < frustumPlanes.Length; ++frustumPlaneIdx)
                {
                    Plane plane = frustumPlanes[frustumPlaneIdx];
                    // A sphere is culled once it lies wholly on the negative side of any plane. A
                    // center at distance -5 with radius 3 gives -2 and is culled; distance -2 with
                    // radius 3 gives 1 and is kept.
                    if (plane.GetDistanceToPoint(cullingInfo.pos) + cullingInfo.radius < 0)
                    {
                        isCulled = 1;
                        break;
                    }
                }

                // Only transitions are reported. The stored flag is updated so the next run
                // compares against the new state.
                if (isCulled != cullingInfo.isFrustumCulled)
                {
                    cullingInfo.isFrustumCulled = isCulled;
                    cullables[cullableIdx] = cullingInfo;
                    // The count lives in a one-element native array so the main thread can read it
                    // after the job. Each item is recorded at most once, and the change buffer
                    // holds at least numCullables entries, so the index stays in range.
                    int changeIdx = cullingChangeCount[0];
                    cullingChanges[changeIdx++] = new CullingChange()
                    {
                        pos = cullingInfo.pos,
                        radius = cullingInfo.radius,
                        itemIdx = cullableIdx,
                        isFrustumCulled = isCulled
                    };
                    cullingChangeCount[0] = changeIdx;
                }
            }
        }
    }
    
    /// <summary>
    /// Set while a job may be in flight, so Cleanup knows to complete it before disposing.
    /// </summary>
    private bool                                isRunningVisibilityJob;
    private JobHandle                           frustumCullingJobHandle;
    private FrustumCullingJob                   frustumCullingJob;

    private OcclusionCullingSystem              occlusionCullingSystem;

    /// <summary>
    /// For each registered item, holds the culling data the job reads and writes, paired with the
    /// item and its occlusion handle.
    /// </summary>
    private PackedHandleHalfNativeArray2<CullingInfo, ItemInfo>     registeredItems      = new PackedHandleHalfNativeArray2<CullingInfo, ItemInfo>(Allocator.Persistent, 4);
    /// <summary>
    /// Holds entries only for items inside the frustum; each entry owns one occlusion query.
    /// </summary>
    private PackedHandleArray<OcclusionInfo>                        occludableItems      = new PackedHandleArray<OcclusionInfo>(4);
    /// <summary>
    /// Holds entries only for items that are inside the frustum and not occluded.
    /// </summary>
    private PackedHandleArray<T>                                    visibleItems         = new PackedHandleArray<T>(4);
    private NativeArray<CullingChange>                              cullingChanges;

    /// <summary>
    /// Single counter shared with the job and reset before each schedule.
    /// </summary>
    private NativeArray<int>                                        cullingChangeCount   = new NativeArray<int>(1, Allocator.Persistent, NativeArrayOptions.ClearMemory);

   public VisibilityBatch(string name, VisibilityBatchSystem visibilityBatchSystem) : base(name)
   {
       occlusionCullingSystem = visibilityBatchSystem.World.Systems.Get<OcclusionCullingSystem>();
       visibilityBatchSystem.RegisterBatch(this);
   }

    public int Allocate(Vector3 pos, float radius, T item)
    {
        // New items start as culled with no occlusion entry. They enter the occlusion stage only
        // when a job sees them flip to inside the frustum.
        int itemIdx = registeredItems.Allocate(new CullingInfo()
        {
            pos = pos,
            radius = radius,
            isFrustumCulled = 1,
        },
        new ItemInfo()
        {
            occludableItemHandle = -1,
            item = item
        });

        return itemIdx;
    }

    /// <summary>
    /// Releases resources in reverse order of acquisition: visible entry, occlusion query,
    /// occlusion entry, then the registered slot.
    /// </summary>
    public void Free(int registeredItemHandle)
    {
        ItemInfo itemInfo = registeredItems.GetData1Ref(registeredItemHandle);
        if (itemInfo.occludableItemHandle != -1)
        {
            OcclusionInfo occlusionInfo = occludableItems.GetDataRef(itemInfo.occludableItemHandle);
            if (occlusionInfo.visibleItemHandle != -1)
            {
                visibleItems.Free(occlusionInfo.visibleItemHandle);
            }
                
            occlusionCullingSystem.DestroyOcclusionQuery(occlusionInfo.occlusionQueryHandle);

            occludableItems.Free(itemInfo.occludableItemHandle);
        }
        
        registeredItems.Free(registeredItemHandle);
    }

    public override void StartVisibilityJob(NativeArray<Plane> frustumPlanes)
    {
        isRunningVisibilityJob = true;
        // With nothing registered, a default job with zero cullables is stored, so the wait step
        // skips both completion and change processing.
        if (registeredItems.Count == 0)
        {
            frustumCullingJob = default;
            return;
        }
        
        int numCullables = registeredItems.Count;
        // The change buffer is reallocated only when it is too small, and it is sized to the
        // registered capacity rather than the count. It is left uninitialized because only the
        // first cullingChangeCount entries are read.
        if (!cullingChanges.IsCreated || cullingChanges.Length < numCullables)
        {
            if (cullingChanges.IsCreated)
            {
                cullingChanges.Dispose();
            }

            cullingChanges = new NativeArray<CullingChange>(registeredItems.Capacity, Allocator.Persistent, NativeArrayOptions.UninitializedMemory);
        }

        cullingChangeCount[0]  = 0;
        frustumCullingJob = new FrustumCullingJob()
        {
            cullables = registeredItems.GetNativeArray0(),
            numCullables = numCullables,
            frustumPlanes = frustumPlanes,
            cullingChanges = cullingChanges,
            cullingChangeCount = cullingChangeCount,
        };

        frustumCullingJobHandle = frustumCullingJob.Schedule();
    }

    public override void WaitForVisibilityJobToComplete()
    {
        // Completion is needed only when a job was scheduled.
        if (frustumCullingJob.numCullables != 0)
        {
            frustumCullingJobHandle.Complete();
        }
        
        isRunningVisibilityJob = false;
        
        if (frustumCullingJob.numCullables > 0)
        {
            int cullingChangeCount = frustumCullingJob.cullingChangeCount[0];
            for (int changeIdx = 0; changeIdx < cullingChangeCount; ++changeIdx)
            {
                CullingChange cullingChange = frustumCullingJob.cullingChanges[changeIdx];
                // The job records dense indices. They are mapped back to handles because the item
                // data is addressed by handle.
                int itemHandle = registeredItems.ItemIdxToHandle[cullingChange.itemIdx];
                ref ItemInfo itemInfo = ref registeredItems.GetData1Ref(itemHandle);
                // Leaving the frustum tears down the occlusion stage. Entering it creates a query
                // and makes the item visible at once, until its query reports occlusion.
                if (cullingChange.isFrustumCulled == 1)
                {
                    OcclusionInfo occlusionInfo = occludableItems.GetDataRef(itemInfo.occludableItemHandle);
                    if (occlusionInfo.visibleItemHandle != -1)
                    {
                        visibleItems.Free(occlusionInfo.visibleItemHandle);
                    }
                    
                    occlusionCullingSystem.DestroyOcclusionQuery(occlusionInfo.occlusionQueryHandle);
                    
                    occludableItems.Free(itemInfo.occludableItemHandle);
                    itemInfo.occludableItemHandle = -1;
                }
                else
                {
                    itemInfo.occludableItemHandle = occludableItems.Allocate(new OcclusionInfo()
                    {
                        isOcclusionCulled = 0,
                        occlusionQueryHandle = occlusionCullingSystem.CreateOcclusionQuery(cullingChange.pos, cullingChange.radius),
                        visibleItemHandle = visibleItems.Allocate(itemInfo.item),
                        registeredItemHandle = itemHandle,
                    });
                }
            }
        }

        // Iterating by reference writes the updated flags and handles back into the occludable
        // entries. Only items whose occlusion state flipped since the last poll change the visible
        // list.
        foreach (ref OcclusionInfo occlusionInfo in occludableItems.Items)
        {
            int isOccluded = occlusionCullingSystem.IsOccluded(occlusionInfo.occlusionQueryHandle) ? 1 : 0;
            if (occlusionInfo.isOcclusionCulled != isOccluded)
            {
                if (isOccluded == 1)
                {
                    visibleItems.Free(occlusionInfo.visibleItemHandle);
                    occlusionInfo.visibleItemHandle = -1;
                }
                else
                {
                    occlusionInfo.visibleItemHandle = visibleItems.Allocate(registeredItems.GetData1Ref(occlusionInfo.registeredItemHandle).item);
                }
                occlusionInfo.isOcclusionCulled = isOccluded;
            }
        }
    }

    /// <summary>
    /// Moves an item's sphere. The frustum flag is not recomputed here but on the next job run; an
    /// item currently inside the frustum also has its occlusion query moved.
    /// </summary>
    public void UpdateItemCullingInfo(int registeredItemHandle, Vector3 pos, float radius)
    {
        CullingInfo cullingInfo = registeredItems.GetData0Copy(registeredItemHandle);
        cullingInfo.pos = pos;
        cullingInfo.radius = radius;
        registeredItems.SetData0(registeredItemHandle, cullingInfo);

        if (cullingInfo.isFrustumCulled == 0)
        {
            ItemInfo itemInfo = registeredItems.GetData1Ref(registeredItemHandle);
            OcclusionInfo occlusionInfo = occludableItems.GetDataRef(itemInfo.occludableItemHandle);
            occlusionCullingSystem.UpdateOcclusionQuery(occlusionInfo.occlusionQueryHandle, pos, radius);
        }
    }

    public override void Cleanup()
    {
        // A scheduled job that may still be reading the native arrays is completed before they are
        // disposed.
        if (isRunningVisibilityJob)
        {
            frustumCullingJobHandle.Complete();
            isRunningVisibilityJob = false;
        }


        cullingChangeCount.Dispose();
        if (cullingChanges.IsCreated)
        {
            cullingChanges.Dispose();
        }
        
        registeredItems.Dispose();
    }
    
    /// <summary>
    /// Visible entries are created only alongside occludable ones, so the three counts narrow stage
    /// by stage.
    /// </summary>
    public override void DrawEditor(EditorGUI gui)
    {
        gui.Text(string.Format("Visible: {0}", visibleItems.Count));
        gui.Text(string.Format("Occludable: {0}", occludableItems.Count));
        gui.Text(string.Format("Items: {0}", registeredItems.Count));
    }
    
    public override int Count
    {
        get { return registeredItems.Count; }
    }

    /// <summary>
    /// Reflects the state after the last completed wait step.
    /// </summary>
    public ReadOnlySpan<T> VisibleItems
    {
        get { return visibleItems.Items; }
    }

    /// <summary>
    /// Carries position and radius so a query can be created without rereading the item. itemIdx is
    /// a dense index, not a handle.
    /// </summary>
    public struct CullingChange
    {
        public Vector3  pos;
        public float    radius;
        public int      itemIdx;
        public int      isFrustumCulled;
    }

    public struct CullingInfo
    {
        public Vector3  pos;
        public float    radius;
        public int      isFrustumCulled;
    }
    
    /// <summary>
    /// occludableItemHandle is -1 while the item is outside the frustum.
    /// </summary>
    struct ItemInfo
    {
        public T    item;
        public int  occludableItemHandle;
    }

    /// <summary>
    /// visibleItemHandle is -1 while the query reports occlusion. registeredItemHandle links back
    /// to the registered item.
    /// </summary>
    struct OcclusionInfo
    {
        public int isOcclusionCulled;
        public int occlusionQueryHandle;
        public int visibleItemHandle;
        public int registeredItemHandle;
    }
}
