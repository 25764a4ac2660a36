/*
 * Renders merged windows for buildable objects as they stream in and out. At start it builds one
 * WindowBatch per batch definition held by the processor, plus a WindowPlaneManager that receives
 * add and remove commands from the streaming handlers. Each late update the manager runs first,
 * and then the draw-call queue is executed. Its handlers push new or removed draw calls into the
 * matching WindowBatch and send emptied lists back to the manager for reuse. Batches are drawn
 * after visibility batches update, all against one anchor transform at the world origin.
 */
using System;
using System.Collections.Generic;
using RENMETIX;
using C3.Profiling;
using UnityEngine;

public class WindowMergingSystem : SystemManager.System
{
    /// <summary>
    /// Profiler markers wrap the three per-frame phases so each shows as its own timed section.
    /// </summary>
    private class Markers
    {
        public readonly static ProfilerMarker UpdateWindowPlaneManager = new ProfilerMarker(nameof(UpdateWindowPlaneManager));
        public readonly static ProfilerMarker HandleWindowPlaneChanges = new ProfilerMarker(nameof(HandleWindowPlaneChanges));
        public readonly static ProfilerMarker Render = new ProfilerMarker(nameof(Render));
    }
    private WindowPlaneManager windowPlaneManager;
    private WindowMergingProcessor processor;
    private bool enableRendering = true;
    /// <summary>
    /// The draw-call handlers index this directly by batch id, so every batch id the manager
    /// reports needs an entry created in OnAddedToWorld.
    /// </summary>
    private Dictionary<ushort, WindowBatch> windowBatches = new Dictionary<ushort, WindowBatch>();
    private Transform globalProbeAnchor;
    private CommandQueue windowPlaneDrawCallChangeQueue;


    public override void OnAddedToWorld()
    {
        // Draw-call changes wait in this queue and only reach the WindowBatch objects when Execute
        // runs in the late update.
        windowPlaneDrawCallChangeQueue = new CommandQueue(4);
        windowPlaneDrawCallChangeQueue.RegisterCommandHandler<WindowCommand_AddOrUpdateDrawCall>(HandleWindowChangedCallback);
        windowPlaneDrawCallChangeQueue.RegisterCommandHandler<WindowCommand_RemoveDrawCall>(HandleWindowRemovalCallback);
        
        // Init
        processor = AssetProcessorManager.GetAssetProcessor<WindowMergingProcessor>();

        // Only batch definitions the processor holds at this moment get a WindowBatch; ids added
        // by later warmups have no entry here.
        foreach (var kvp in processor.GetWindowBatchDefs())
        {
            windowBatches[kvp.Key] = new WindowBatch(kvp.Value.material, kvp.Value.mesh, World.Systems.Get<VisibilityBatchSystem>());
        }
        windowPlaneManager = new WindowPlaneManager(World.Systems.Get<JobSystem>(), processor, windowPlaneDrawCallChangeQueue);

        // Shared anchor passed to every batch's Render; it sits at the origin rather than at any
        // building.
        globalProbeAnchor = new GameObject($"{nameof(WindowMergingSystem)} GlobalProbeAnchor").transform;
        globalProbeAnchor.transform.position = Vector3.zero;
    }

    [EventHandler]
    void Handle(OnEntityStreamedIn<BuildableObjectGO> evt)
    {
        // Objects whose template had no windows are skipped, and stream-out does the same lookup,
        // so only objects that were added are ever removed.
        if(!processor.TryGetMergeableWindowData(evt.cmp.template, out var windowDatas))
            return;

        var t = evt.cmp.transform;

        // The instance id sent here must match the one sent on removal, because WindowPlane keys
        // each window by it combined with localWindowId.
        windowPlaneManager.WindowChangeQueue.Enqueue(new WindowCommand_AddWindow
        {
            goInstanceId = evt.cmp.GetInstanceID(),
            rootPosition = t.position,
            rootRotation = t.localRotation,
            windowData = windowDatas,
        });
    }

    [EventHandler]
    void Handle(OnEntityStreamedOut<BuildableObjectGO> evt)
    {
        if(!processor.TryGetMergeableWindowData(evt.cmp.template, out var windowDatas))
            return;

        windowPlaneManager.WindowChangeQueue.Enqueue(new WindowCommand_RemoveWindow
        {
            goInstanceId = evt.cmp.GetInstanceID(),
            windowData = windowDatas,
        });
    }

    [EventHandler]
    void Handle(OnLateUpdate _)
    {
        // The manager updates before the queue is executed, so commands it has enqueued by then
        // are handled in the same late update.
        using (Markers.UpdateWindowPlaneManager.Auto())
        {
            windowPlaneManager.Update();
        }
        
        using (Markers.HandleWindowPlaneChanges.Auto())
        {
            windowPlaneDrawCallChangeQueue.Execute();
        }
    }

    [EventHandler]
    void Handle(OnVisibilityBatchesUpdated _)
    {
        using (Markers.Render.Auto())
        {
            if (enableRendering)
            {
                foreach (var kvp in windowBatches)
                {
                    kvp.Value.Render(globalProbeAnchor);
                }
                return;
            }
        }
    }

    public override void DrawEditor(EditorGUI gui)
    {
        gui.Checkbox("Enable Rendering:", ref enableRendering);
        
        // The draw-call total is summed over all batches each time the editor is drawn.
        int drawCallCount = 0;
        foreach (var kvp in windowBatches)
        {
            drawCallCount += kvp.Value.GetDrawCallCount();
        }
        gui.Text($"Draw Calls: {drawCallCount}");

        gui.TreeNode($"Batches({windowBatches.Count})", () =>
        {
            foreach (var kvp in windowBatches)
            {
                gui.TreeNode($"{kvp.Value}({kvp.Value.GetDrawCallCount()}):", () => 
                {
                    kvp.Value.DrawEditor(gui);
                });
            }
        });
        
        windowPlaneManager.DrawEditor(gui);
    }

    private void HandleWindowChangedCallback(WindowCommand_AddOrUpdateDrawCall command)
    {
        windowBatches[command.windowPlaneId.batchId].UpdateWindowPlaneDrawCalls(command.windowPlaneId, command.drawCalls, out var freeList);
        // A null freeList means there is no list to return. Otherwise the list is emptied and
        // handed back to the manager through its own queue for reuse.
        if(freeList == null)
            return;
        freeList.Clear();
        windowPlaneManager.WindowChangeQueue.Enqueue(new WindowCommand_FreeList
        {
            freeList = freeList,
        });
    }
    
    private void HandleWindowRemovalCallback(WindowCommand_RemoveDrawCall command)
    {
        // The removal path clears and returns the list without a null check, so the batch must
        // always hand one back here.
        windowBatches[command.windowPlaneId.batchId].RemoveWindowPlaneDrawCalls(command.windowPlaneId, out var freeList);
        freeList.Clear();
        windowPlaneManager.WindowChangeQueue.Enqueue(new WindowCommand_FreeList
        {
            freeList = freeList,
        });
    }
}
