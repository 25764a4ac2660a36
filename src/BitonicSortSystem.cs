/*
 * Each late update, fills a GPU buffer with tuning.itemCount vectors in descending x order,
 * dispatches kernel 0 of the tuning's compute shader over them, and can read the buffer back into
 * results.
 */
using UnityEngine;
using RENMETIX;
using ComputeRendering;
using RENMETIX.Profiling;

public class BitonicSortSystem : SystemManager.System
{
    static int ITEMS_ID = Shader.PropertyToID("items");
    static int NUM_ITEMS_ID = Shader.PropertyToID("numItems");
    static int NUM_ITERATIONS_ID = Shader.PropertyToID("numIterations");

    private Vector4[] items;
    Vector4[] results;

    BitonicSortTuning tuning;
    ComputeArray<Vector4> buffer;

    static class Markers
    {
        public static readonly ProfilerMarker dispatch = new ProfilerMarker("dispatch");
    }

    [EventHandler]
    private void handle(RENMETIX.OnLateUpdate _)
    {
        if (tuning.itemCount <= 0) return;

        // Items are rebuilt only when the count changes: x runs from count-1 down to 0 and y holds
        // the original index, e.g. 4 items give x 3,2,1,0 with y 0,1,2,3.
        if (items == null || items.Length != tuning.itemCount)
        {
            items = new Vector4[tuning.itemCount];
            for (var i = 0; i < items.Length; ++i)
            {
                items[i] =  new Vector4(
                    x: (items.Length-i-1), 
                    y: i);
            }
            results = new Vector4[items.Length];
        }

        // The buffer only grows, adding slots until there is at least one per item.
        while (buffer.GetAllocatedItemCount() < items.Length)
        {
            buffer.Allocate(default);
        }

        for(var i = 0; i < tuning.itemCount; ++i)
        {
            buffer.GetData(i) = items[i];
        }
        buffer.UpdateGpuBuffer();

        var cs = tuning.shader;

        cs.SetInt(NUM_ITEMS_ID, items.Length);
        cs.SetBuffer(0, ITEMS_ID, buffer.GetBuffer());

        // One thread per pair of items: e.g. 1000 items give 500 pairs, spread over ceil(500 /
        // COMPUTE_SHADER_THREAD_COUNT) thread groups.
        var dispatchSize = Mathf.CeilToInt((items.Length / 2.0f) / RenderingSystem.COMPUTE_SHADER_THREAD_COUNT);
        using(Markers.dispatch.Auto())
        {
            cs.Dispatch(0,
                        dispatchSize,
                        1,
                        1);
        }

        if (tuning.showResults)
        {
            // Synchronous GPU readback, done only when showResults is set.
            buffer.GetBuffer().GetData(results);
        }
    }
}
