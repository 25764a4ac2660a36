/*
 * Adds profiler tools to the editor panel: the profiler's own view, a button that saves a snapshot
 * to Profile.bin.gz, and a benchmark iteration count. Every late update enters and leaves a test
 * marker that many times and records the elapsed time.
 */
using System;
using System.Diagnostics;
using System.IO.Compression;
using RENMETIX.Profiling;
using RENMETIX;
using UnityEngine;
using Debug = UnityEngine.Debug;

public sealed class ProfilerDiagnosticsSystem : RENMETIX.SystemManager.System
{
    private class Markers
    {
        public static readonly ProfilerMarker test = new ProfilerMarker(nameof(test));
    }

    private int benchmarkNumberOfIterations;
    private Stopwatch stopWatch = new Stopwatch();
    /// <summary>
    /// Elapsed milliseconds for the whole loop, not divided by the iteration count.
    /// </summary>
    private float iterationTimeInMs;

    public override void DrawEditor(RENMETIX.EditorGUI gui)
    {
        Profiler.drawEditor(gui);

        if (gui.Button("Save Binary"))
        {
            var snapshotContent = Profiler.createSnapshot();
            snapshotContent.save("Profile.bin.gz", true);
        }

        gui.Int("Benchmark Iterations:", ref benchmarkNumberOfIterations);
        gui.Text($"Iteration Time: {iterationTimeInMs}");
    }

    [EventHandler]
    private void handle(OnLateUpdate _)
    {
        runBenchmark();
    }

    private void runBenchmark()
    {
        stopWatch.Restart();

        int sum = 0;

        // With zero or a negative count the loop body never runs, so only the stopwatch overhead
        // is measured.
        for (int i = 0; i < benchmarkNumberOfIterations; i++)
        {
            using (Markers.test.Auto())
            {
                sum++;
            }
        }

        stopWatch.Stop();
        iterationTimeInMs = stopWatch.ElapsedMillisecondsFloat();

        if (sum < 0)
        {
            Debug.LogError("Something went wrong!");
        }
    }
}
