/*
 * Measures time spent in named sections each frame and, after the camera renders, pads the frame
 * toward a steady length by running section callbacks and then spinning. Sections time their work
 * through Auto scopes, which add to both the section's time and the system's per-frame total.
 * EndFrame records a frame-time sample with the previous frame's padding removed and keeps a
 * median of the last 100 samples. It then decides how long to wait and resets the per-frame total.
 * A tracker object created when the system is added supplies the frame stopwatch and the last
 * frame length.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using UnityEngine;

public class LoadBalancingEndOfFrameSystem : RENMETIX.SystemManager.System
{
    /// <summary>
    /// Ends the load-balancing frame once the camera has finished rendering.
    /// </summary>
    [EventHandler]
    void Handle(OnCameraPostRender a)
    {
        World.Systems.Get<LoadBalancingSystem>().EndFrame();
    }
}

public class LoadBalancingSystem : RENMETIX.SystemManager.System {
    /// <summary>
    /// Size of the ring buffer of frame-time samples that the median is taken from.
    /// </summary>
    const int NUM_SAMPLES = 100;

    public class Section {
        /// <summary>
        /// Times one use of a section with a using block; the section owns a single stopwatch, so
        /// scopes on the same section must not overlap or an inner scope restarts the outer one's
        /// timing.
        /// </summary>
        public struct AutoScope : IDisposable {
            private Section section;

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public AutoScope(Section inSection) {
                section = inSection;
                section.stopWatch.Restart();
            }

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public void Dispose() {
                section.stopWatch.Stop();
                // Each scope's time counts toward the section total and toward the system total
                // that EndFrame subtracts from frame samples and from the time it still has to
                // wait.
                float elapsedMilliseconds = section.stopWatch.ElapsedMillisecondsFloat();
                section.timeSpent += elapsedMilliseconds;
                section.system.totalLoadBalancedTimeSpent += elapsedMilliseconds;
            }
        }

        /// <summary>
        /// Called round-robin by EndFrame to spend spare frame time; it is invoked directly, so
        /// every section must be given one.
        /// </summary>
        private Action additionalProcessingCB;
        private float timeSpent;
        private string id;
        private LoadBalancingSystem system;
        private Stopwatch stopWatch = new Stopwatch();

        public Section(LoadBalancingSystem system, string id, Action additionalProcessingCB) {
            this.system = system;
            this.id = id;
            this.additionalProcessingCB = additionalProcessingCB;
        }

        public AutoScope Auto() {
            return new AutoScope(this);
        }

        public void Clear() {
            timeSpent = 0;
        }

        public void DoAdditionalProcessing() {
            additionalProcessingCB();
        }

        public void DrawEditor(RENMETIX.EditorGUI gui) {
            gui.Text($"{id}: {timeSpent}ms");
        }
    }

    /// <summary>
    /// Toggled from the editor; when false, EndFrame does no padding and reports a zero wait.
    /// </summary>
    bool enableWait = true;
    float[] timeSamples = new float[NUM_SAMPLES];
    float[] sortedSamples = new float[NUM_SAMPLES];
    List<Section> sections = new List<Section>();

    float timeToWait;
    float availableTime;
    /// <summary>
    /// Index of the last section given spare time, kept across frames so the round-robin resumes
    /// where it stopped.
    /// </summary>
    int additionalSectionProcessingIdx = 0;


    float currentFrameElapsedMs;
    float lastFrameTotalElapsedMs;
    float totalLoadBalancedTimeSpent;
    float lastFrameTotalLoadBalancedTimeSpent;
    float medianFrameTime;
    /// <summary>
    /// Counts every EndFrame call; the median is published only once more than 100 samples exist,
    /// so no unfilled zero slots affect it.
    /// </summary>
    ulong numSamplesCollected = 0;
    int timeSampleIdx;

    RENMETIX.LoadBalancingStartFrameTracker startFrameTracker;

    public override void OnAddedToWorld() {
        // Creates a scene object whose component owns the frame stopwatch and the last frame time
        // that EndFrame reads.
        startFrameTracker = new GameObject("LoadBalancingStartFrameTracker").AddComponent<RENMETIX.LoadBalancingStartFrameTracker>();
    }

	public override void OnRemovedFromWorld() {
        if(startFrameTracker != null) {
            // Destroy defers removal and is for play mode, while outside play mode Unity requires
            // DestroyImmediate.
            if(Application.isPlaying) {
                GameObject.Destroy(startFrameTracker.gameObject);
            }
            else {
                GameObject.DestroyImmediate(startFrameTracker.gameObject);
            }
        }
    }

    public Section CreateSection(string id, Action additionalProcessingCB) {
        var section = new Section(this, id, additionalProcessingCB);
        sections.Add(section);

        return section;
    }

    public void EndFrame() {
        // Time spent so far in the current frame, according to the tracker's stopwatch.
        currentFrameElapsedMs = startFrameTracker.stopWatch.ElapsedMillisecondsFloat();
        lastFrameTotalElapsedMs = startFrameTracker.lastFrametime;
        // Stores the previous frame's length minus the padding done in it, so the median follows
        // real work rather than this system's own waiting; 16.7ms with 4ms of padding stores
        // 12.7ms.
        timeSamples[timeSampleIdx] = lastFrameTotalElapsedMs - lastFrameTotalLoadBalancedTimeSpent;
        timeSampleIdx = (timeSampleIdx + 1) % timeSamples.Length;
        ++numSamplesCollected;



        // Sorting a copy keeps the ring buffer in insertion order; the median is index 50 of the
        // 100 sorted values.
        Array.Copy(timeSamples, sortedSamples, timeSamples.Length);
        Array.Sort(sortedSamples);
        if (numSamplesCollected > (ulong)sortedSamples.Length) {
            int medianIdx = sortedSamples.Length / 2;
            medianFrameTime = sortedSamples[medianIdx];
        }

        foreach (var section in sections) {
            section.Clear();
        }

        if (enableWait) {
            // The base wait is a fifth of the median frame time, capped at 3.33ms.
            float minWaitTime = Mathf.Min(medianFrameTime * 0.2f, 3.33f);
            if (Application.targetFrameRate > 0) {
                float expectedFrameTime = 1000f / Application.targetFrameRate;
                // With a target rate, the wait grows to fill the frame up to 80% of its budget: at
                // 60 fps that is 13.33ms, so a frame at 10ms so far gets 3.33ms, and a negative
                // result leaves the base wait in place.
                availableTime = expectedFrameTime * 0.8f - currentFrameElapsedMs;
                minWaitTime = System.MathF.Max(minWaitTime, availableTime);
            }
            else {
                availableTime = 0;
            }
            // Pads only when the frame's non-padded time is below median plus wait, and time
            // already spent in sections counts against the wait: with median 12, wait 3.33,
            // elapsed 10 and 1 in sections, 9 < 15.33, so it waits 2.33ms.
            if (currentFrameElapsedMs - totalLoadBalancedTimeSpent < medianFrameTime + minWaitTime)
            {
                timeToWait = Mathf.Max(minWaitTime - totalLoadBalancedTimeSpent, 0);
                if (timeToWait > 0)
                {
                    float elapsedTime = startFrameTracker.stopWatch.ElapsedMillisecondsFloat();
                    // Spends the first 90% of the wait on section callbacks, checking the clock
                    // only between calls, so a long callback can run past the wait.
                    while (sections.Count > 0 && startFrameTracker.stopWatch.ElapsedMillisecondsFloat() - elapsedTime < timeToWait * 0.9f)
                    {
                        // Advances round-robin to the next section.
                        additionalSectionProcessingIdx = (additionalSectionProcessingIdx + 1) % sections.Count;
                        sections[additionalSectionProcessingIdx].DoAdditionalProcessing();
                    }

                    while (startFrameTracker.stopWatch.ElapsedMillisecondsFloat() - elapsedTime < timeToWait) ;

                    // After the callbacks, the loop above spins out the rest of the wait; the
                    // whole wait, including callback time, is then added so the next frame's
                    // sample excludes it.
                    totalLoadBalancedTimeSpent += startFrameTracker.stopWatch.ElapsedMillisecondsFloat() - elapsedTime;
                }
            }
        }
        else {
            timeToWait = 0;
        }

        // Carried to the next EndFrame, where it is subtracted from that frame's measured length.
        lastFrameTotalLoadBalancedTimeSpent = totalLoadBalancedTimeSpent;
        totalLoadBalancedTimeSpent = 0;
    }

    public float GetMedianFrametime() {
        return medianFrameTime;
    }

    public override void DrawEditor(RENMETIX.EditorGUI gui) {
        gui.Text($"Current Frame Elapsed: {currentFrameElapsedMs}ms");
        gui.Text($"Last Frame Total Elapsed: {lastFrameTotalElapsedMs}ms");
        gui.Text($"Delta: {lastFrameTotalElapsedMs - currentFrameElapsedMs}ms");
        gui.Text($"Time To Wait: {timeToWait}ms");
        gui.Text($"Median Frame Time: {medianFrameTime}ms");
        gui.Text($"Available Time: {availableTime}");
        gui.Text($"Total Load Balanced Time: {lastFrameTotalLoadBalancedTimeSpent}ms");
        gui.Checkbox("Enable Wait:", ref enableWait);
        gui.TreeNode("Average Frame Time:", () =>
        {
            float avg = 0;
            // Averages all 100 slots, including slots that are still zero before the buffer first
            // fills.
            for (int i = 0; i < timeSamples.Length; ++i) {
                avg += timeSamples[i];
            }
            gui.Text($"Average Frame Time: {avg / timeSamples.Length}");
        });
        foreach (var section in sections) {
            section.DrawEditor(gui);
        }
    }
}
