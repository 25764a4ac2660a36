/*
 * Queues streamed-in pipe entities as dirty for the native chunk manager, then applies the
 * flow-visual changes it reports back to the matching pipe objects. Stream-in events store the
 * PipeGO and queue its id, while stream-out only drops the object from the map. Each late update,
 * inside a load-balancing section, passes the queued ids to native code and clears the queue, then
 * gathers and applies changes. After a game load, the gather step runs 32 times without a new
 * dirty pass.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using RENMETIX.Profiling;

public class PipeFlowVisualSystem : RENMETIX.SystemManager.System
{
    /// <summary>
    /// Stream-in and stream-out events keep this map up to date; changes reported for ids not in it
    /// are ignored.
    /// </summary>
    private Dictionary<ulong, PipeGO> pipes = new Dictionary<ulong, PipeGO>();

    /// <summary>
    /// Grows by doubling, and only the first numDirtyPipeEntities slots hold live ids.
    /// </summary>
    private ulong[] dirtyPipeEntities = new ulong[4];
    private int numDirtyPipeEntities;

    private int lastNumChanges;

    private LoadBalancingSystem.Section loadBalancingSection;

    #region Interop

    [DllImport("FoundryNative", EntryPoint = "chunkManager_markPipeFlowVisualCachesAsDirty")]
    public static extern unsafe void chunkManager_markPipeFlowVisualCachesAsDirty(ulong* entityIds, int numEntities);

    [DllImport("FoundryNative", EntryPoint = "chunkManager_gatherPipeFlowVisualChanges")]
    public static extern unsafe PipeFlowVisualChange* chunkManager_gatherPipeFlowVisualChanges(ref int numChanges);

    #endregion

    public override void OnAddedToWorld()
    {
        loadBalancingSection = World.Systems.Get<LoadBalancingSystem>().CreateSection(nameof(PipeFlowVisualSystem), () =>
        {
        });
    }

    [EventHandler]
    private void handle(OnEntityStreamedIn<PipeGO> evt)
    {
        pipes[evt.entityId] = evt.cmp;

        // When the buffer is full it doubles: with capacity 4 and four queued ids, the fifth
        // stream-in copies them into an array of 8.
        if (dirtyPipeEntities.Length == numDirtyPipeEntities)
        {
            ulong[] tmp = new ulong[dirtyPipeEntities.Length * 2];
            Array.Copy(dirtyPipeEntities, tmp, dirtyPipeEntities.Length);
            dirtyPipeEntities = tmp;
        }

        // The id stays queued even if the entity streams out before the next late update.
        dirtyPipeEntities[numDirtyPipeEntities++] = evt.entityId;
    }

    [EventHandler]
    private void handle(OnEntityStreamedOut<PipeGO> evt)
    {
        pipes.Remove(evt.entityId);
    }

    private class Markers
    {
        public static readonly ProfilerMarker markPipeFlowVisualCachesAsDirty = new ProfilerMarker("markPipeFlowVisualCachesAsDirty");
        public static readonly ProfilerMarker gatherPipeFlowVisualChanges    = new ProfilerMarker("gatherPipeFlowVisualChanges");
    }

    [EventHandler]
    private unsafe void Handle(OnLateUpdate _)
    {
        using (var scope = loadBalancingSection.Auto())
        {
            using (Markers.markPipeFlowVisualCachesAsDirty.Auto())
            {
                // Pinning stops the array from moving while native code reads the pointer. The
                // count is reset only after the call, so each queued id is passed exactly once.
                fixed (ulong* pDirtyPipeEntities = dirtyPipeEntities)
                {
                    chunkManager_markPipeFlowVisualCachesAsDirty(pDirtyPipeEntities, numDirtyPipeEntities);
                    numDirtyPipeEntities = 0;
                }
            }

            GatherAndUpdatePipeFlowChanges();
        }
    }

    private unsafe void GatherAndUpdatePipeFlowChanges()
    {
        using (Markers.gatherPipeFlowVisualChanges.Auto())
        {
            // Handle pipes.
            int numChanges = 0;
            // Native code returns a pointer to numChanges consecutive records and writes the count
            // through the ref argument, which starts at zero.
            PipeFlowVisualChange* pPipeFlowVisualChange = chunkManager_gatherPipeFlowVisualChanges(ref numChanges);

            for (int changeIdx = 0; changeIdx < numChanges; changeIdx++)
            {
                PipeFlowVisualChange change = pPipeFlowVisualChange[changeIdx];
                if (pipes.TryGetValue(change.entityId, out PipeGO pipeGO))
                {
                    pipeGO.setPipeData(change.flowDirectionWorld, change.flowSpeedFPM, change.elementTemplateRunningIdx);
                }
            }

            // Keeps only the count from the most recent gather, so after a load it shows the
            // result of the last of the repeated calls.
            lastNumChanges = numChanges;
        }
    }

    [EventHandler]
    private void Handle(OnGameLoadCompleted _)
    {
        // Continuously update structures that may have been added while loading was in progress.
        for (int iteration = 0; iteration < 32; ++iteration)
        {
            GatherAndUpdatePipeFlowChanges();
        }
    }

    public override void DrawEditor(RENMETIX.EditorGUI gui)
    {
        gui.Text($"Last num changes: {lastNumChanges}");
        gui.Text($"Pipes: {pipes.Count}");
    }
}
