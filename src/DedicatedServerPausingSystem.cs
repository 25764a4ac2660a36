/*
 * Stops game time on a dedicated server after five seconds without clients when the config enables
 * it. Nothing happens until setServer is called. A connected client, or the option being off,
 * resets the countdown and time scale 1.
 */
using System.Threading;
using Beryl;
using RENMETIX;
using UnityEngine;

public sealed class DedicatedServerPausingSystem : SystemManager.System
{
    private BerylGameServer server = null;

    private float timeRemainingBeforePause = 5f;

    public void setServer(BerylGameServer server)
    {
        this.server = server;
    }

    [EventHandler]
    void handle(OnLateUpdate evt)
    {
        if (server == null)
            return;

        if (server.getClientCount() == 0 && AppCFG.pause_server_when_empty)
        {
            this.timeRemainingBeforePause -= Time.deltaTime;
            if (timeRemainingBeforePause <= 0)
            {
                Time.timeScale = 0;
                timeRemainingBeforePause = 0;
            }

            if (AppCFG.reduce_server_cpu_usage_when_empty)
            {
                // Sleeps 10 ms every late update while empty, whether or not time has been stopped
                // yet.
                Thread.Sleep(10);
            }
        }
        else
        {
            this.timeRemainingBeforePause = 5f;
            Time.timeScale = 1;
        }
    }
}
