/*
 * Finds each frame which LOD instances lie outside their visible distance band and need to switch
 * level. The pre-render handler sizes the output array to the instance capacity and schedules a
 * Burst job. The post-render handler completes that job, copies the change count out of a
 * one-element array, frees the array and triggers OnComputeCullingComplete. If post-render runs
 * with no job scheduled, it reports the previous count again.
 */
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;
using System;
using System.Diagnostics;


public class ComputeRendering_LODSystem : RENMETIX.SystemManager.System
{
    [BurstCompile]
    public struct GatherLodTransitionsJob : IJob
    {
        [ReadOnly]
        public NativeArray<LodInstance> instances;
        /// <summary>
        /// Output buffer; it needs room for numLodPositions entries, because every instance can add
        /// one change.
        /// </summary>
        public NativeArray<LodChange> lodChanges;
        public int numLodPositions;
        public int numLodChanges;
        /// <summary>
        /// One-element array that the job fills with its final count.
        /// </summary>
        public NativeArray<int> lodChangeCount;

        public float3 cameraPos;

        public void Execute()
        {
            for (int instanceIdx = 0; instanceIdx < numLodPositions; instanceIdx++)
            {
                LodInstance instance = instances[instanceIdx];
                float viewerDistance = math.distance(instance.pos, cameraPos);

                int isLodIncreasing = 0;
                // Closer than minVisibleDistance minus the radius gives 0, farther than
                // maxVisibleDistance plus the radius gives 1, and anything in between is skipped.
                // Example: min 10, max 50, radius 2 leaves distances from 8 to 52 unchanged.
                if (viewerDistance < instance.minVisibleDistance - instance.radius)
                {
                    isLodIncreasing = 0;
                }
                else if (viewerDistance > instance.maxVisibleDistance + instance.radius)
                {
                    isLodIncreasing = 1;
                }
                else
                {
                    continue;
                }

                // numLodChanges starts at 0, so changes fill the front of the array in instance
                // order.
                lodChanges[numLodChanges] = new LodChange { lodIdx = instanceIdx, isLodIncreasing = isLodIncreasing };
                // numLodChanges is stored in lodChangeCount below so the count can be read after completion.
                numLodChanges++;
            }
            lodChangeCount[0] = numLodChanges;
        }
    }

    [EventHandler]
    private void Handle(OnCameraPreRender evt)
    {
        // The output array is replaced, cleared, whenever its length no longer matches the
        // instance capacity.
        if (instances.Capacity != lodChanges.Length)
        {
            lodChanges.Dispose();
            lodChanges = new NativeArray<LodChange>(instances.Capacity, Allocator.Persistent, NativeArrayOptions.ClearMemory);
        }

        stopWatch.Reset();
        stopWatch.Start();

        job = new GatherLodTransitionsJob();
        job.instances = instances.GetNativeArray();
        job.lodChanges = lodChanges;
        job.numLodChanges = 0;
        // TempJob allocation, freed in the post-render handler once the count has been copied out.
        job.lodChangeCount = new NativeArray<int>(1, Allocator.TempJob);
        job.numLodPositions = instances.Count;
        job.cameraPos = float3.zero;

        jobHandle = job.Schedule();
        isJobScheduled = true;
    }

    [EventHandler]
    private void Handle(OnCameraPostRender evt)
    {
        if (isJobScheduled)
        {
            jobHandle.Complete();
            // Copied before Dispose, because the array can't be read afterwards.
            job.numLodChanges = job.lodChangeCount[0];
            job.lodChangeCount.Dispose();
            isJobScheduled = false;
        }
        stopWatch.Stop();
        // Set even when no job ran, so it keeps the last completed count.
        numLodTransitions = job.numLodChanges;

        // Listeners such as the LOD test system run their drawing after this event.
        World.Events.Trigger(new OnComputeCullingComplete());
    }

    private bool isJobScheduled;
    private JobHandle jobHandle;
    private GatherLodTransitionsJob job;

    private Stopwatch stopWatch;

    private NativeArray<LodChange> lodChanges;

    public struct LodInstance
    {
        public float3 pos;
        public float radius;
        public float minVisibleDistance;
        public float maxVisibleDistance;
    }

    private PackedHandleNativeArray<LodInstance> instances;

    public struct LodChange
    {
        public int lodIdx;
        /// <summary>
        /// 0 when the instance is nearer than its band, 1 when it is farther.
        /// </summary>
        public int isLodIncreasing;
    }

    private int numLodTransitions;
}
