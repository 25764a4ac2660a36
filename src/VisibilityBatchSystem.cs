/*
 * Drives all registered visibility batches once per frame. The queuing system starts their jobs on
 * late update, and the next camera pre-cull waits for them and raises OnVisibilityBatchesUpdated.
 * Starting is skipped while the system is disabled in the editor and until one pre-cull has been
 * seen. Every batch reads one persistent six-plane array filled from the camera frustum system, so
 * any jobs still running from a previous start are finished before that array is overwritten.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using RENMETIX;
using RENMETIX.Profiling;
using Unity.Collections;
using UnityEngine;
using Unity.Jobs;

public class VisibilityBatchJobQueuingSystem : RENMETIX.SystemManager.System
{
    [EventHandler]
    void Handle(OnLateUpdate evt)
    {
        World.Systems.Get<VisibilityBatchSystem>().StartVisibilityUpdateJobs();
    }
}

public class VisibilityBatchSystem : RENMETIX.SystemManager.System
{
    private HashSet<VisibilityBatch>        batches                      = new HashSet<VisibilityBatch>();
    private bool                            enableSystem                 = true;
    private bool                            isRunningVisibilityJobs;
    private bool                            hasCalledPreCullOnce;
    /// <summary>
    /// Shared by every batch job and disposed only after all batches are cleaned up.
    /// </summary>
    private NativeArray<Plane>              frustumPlanes;
    private Stopwatch                       stopWatch;

    static class Markers
    {
        public static readonly ProfilerMarker waitForVisibilityJobsToComplete = new ProfilerMarker("waitForVisibilityJobsToComplete");
    }

    public override void OnAddedToWorld()
    {
        frustumPlanes = new NativeArray<Plane>(6, Allocator.Persistent, NativeArrayOptions.ClearMemory);
        stopWatch = new Stopwatch();
    }

    public override void OnRemovedFromWorld()
    {
        isRunningVisibilityJobs = false;
        foreach (VisibilityBatch batch in batches)
        {
            batch.Cleanup();
        }

        frustumPlanes.Dispose();
    }

    public void RegisterBatch(VisibilityBatch batch)
    {
        batches.Add(batch);
    }
    
    public void StartVisibilityUpdateJobs()
    {
        if (!enableSystem)
        {
            return;
        }

        if (!hasCalledPreCullOnce)
        {
            return;
        }
        
        if (isRunningVisibilityJobs)
        {
            FinishProcessingVisiblityJobs();
        }
        
        isRunningVisibilityJobs = true;
        
        Plane[] planes = World.Systems.Get<CameraFrustumSystem>().GetFrustumPlanes();
        // Only the first six planes are copied, so the camera frustum system must return at least
        // six.
        for (int i = 0; i < frustumPlanes.Length; ++i)
        {
            frustumPlanes[i] = planes[i];
        }

        foreach (VisibilityBatch batch in batches)
        {
            batch.StartVisibilityJob(frustumPlanes);
        }
    }

    [EventHandler]
    void Handle(OnCameraPreCull evt)
    {
        // The first pre-cull only sets the flag, because no jobs have been started yet.
        if (!hasCalledPreCullOnce)
        {
            hasCalledPreCullOnce = true;
            return;
        }
        
        FinishProcessingVisiblityJobs();
    }
    
    void FinishProcessingVisiblityJobs()
    {
        if (isRunningVisibilityJobs)
        {
            stopWatch.Restart();
            using (Markers.waitForVisibilityJobsToComplete.Auto())
            {
                foreach (VisibilityBatch batch in batches)
                {
                    batch.WaitForVisibilityJobToComplete();
                }
            }
            stopWatch.Stop();
            
            isRunningVisibilityJobs = false;
            // Raised only when jobs had been running, so listeners see freshly updated visible
            // lists.
            World.Events.Trigger<OnVisibilityBatchesUpdated>(new OnVisibilityBatchesUpdated(), true);
        }
    }
    
    public override void DrawEditor(EditorGUI gui)
    {
        gui.Checkbox("Enable System", ref enableSystem);
        // Ticks divided by frequency give seconds; 20,000 ticks at 10,000,000 per second shows 2
        // ms.
        gui.Text(string.Format("Wait Time: {0}ms", 1000.0f * stopWatch.ElapsedTicks / Stopwatch.Frequency));
        
        foreach (VisibilityBatch batch in batches)
        {
            gui.TreeNode(string.Format("{0}({1})", batch.Name, batch.Count), () => 
            {
                batch.DrawEditor(gui);
            });
        }
    }
}
