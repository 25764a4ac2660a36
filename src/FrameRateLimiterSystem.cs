/*
 * When enabled, busy-waits after each camera post-render event until 1/fpsLimit seconds have
 * passed since the previous event (about 16.7 ms at 60). It then records the spin time and frame
 * time in milliseconds.
 */
using UnityEngine;

public class FrameRateLimiterSystem : RENMETIX.SystemManager.System
{
    bool enableFrameLimit;
    float fpsLimit;

    double spinTime;
    double dt;
    double lastTime;

    [EventHandler]
    private void Handle(OnCameraPostRender cameraEvent)
    {
        if(enableFrameLimit)
        {
            var startTime = Time.realtimeSinceStartupAsDouble;

            while ((float)(Time.realtimeSinceStartupAsDouble - lastTime) < 1f / fpsLimit)
            {

            }

            var endTime = Time.realtimeSinceStartupAsDouble;

            spinTime = (endTime - startTime) * 1000;
        }

        dt = (Time.realtimeSinceStartupAsDouble - lastTime) * 1000;
        lastTime = Time.realtimeSinceStartupAsDouble;
    }
}
