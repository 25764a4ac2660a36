/*
 * Once enabled, records the milliseconds of each late update into a 100-slot ring buffer, and each
 * time the index wraps, every 100 frames, sends the median to all clients. The RPC raises
 * OnBroadcastServerFrameTime on each receiver. The handler does nothing until
 * SetBroadcastFramerateEnabled allocates the buffers; calling it again resets them.
 */
using System;
using System.Diagnostics;
using RENMETIX;

public sealed class ServerToolsSystem : SystemManager.System
{
    private int frameTimeIdx = 0;
    private float[] frameTimes;
    private float[] frameTimesSorted;
    private bool isServerFramerateBroadcastEnabled = false;
    private Stopwatch stopWatch;

    public void SetBroadcastFramerateEnabled()
    {
        isServerFramerateBroadcastEnabled = true;
        frameTimes = new float[100];
        frameTimesSorted = new float[100];
        stopWatch = new Stopwatch();
        stopWatch.Restart();
    }

    [EventHandler]
    private void Handle(OnLateUpdate _)
    {
        if (!isServerFramerateBroadcastEnabled)
        {
            return;
        }

        frameTimes[frameTimeIdx] = stopWatch.ElapsedMillisecondsFloat();
        frameTimeIdx = (frameTimeIdx + 1) % frameTimes.Length;
        stopWatch.Restart();

        Array.Copy(frameTimes, frameTimesSorted, frameTimes.Length);
        // Sorted every frame, though it is only read when the index wraps.
        Array.Sort(frameTimesSorted);

        if (frameTimeIdx == 0)
        {
            // With 100 samples this sends element 50, the upper of the two middle values.
            Rpc.AllClients.Run<float>(BroadcastServerFrameTime, frameTimesSorted[frameTimesSorted.Length / 2]);
        }
    }

    [FoundryRPC]
    private static void BroadcastServerFrameTime(float medianFrameTime)
    {
        var eventData = new OnBroadcastServerFrameTime
        {
            medianFrameTime = medianFrameTime
        };
        GameRoot.World.Events.Trigger(eventData, false);
    }
}
