/*
 * Editor panel that asks the server to log an error or to start broadcasting its frame rate, and
 * shows the rate it reports back. Broadcasts arrive as OnBroadcastServerFrameTime, and their
 * median frame time in milliseconds is kept for DrawEditor.
 */
using System;
using RENMETIX;
using UnityEngine;

public sealed class ClientToolsSystem : SystemManager.System
{
    /// <summary>
    /// Stays negative until the first broadcast arrives, which keeps the rate line hidden.
    /// </summary>
    private float serverFrameTime = -1f;

    [FoundryRPC]
    private static void TriggerHostErrorRPC()
    {
        Debug.LogError("TriggerHostErrorRPC");
    }

    [FoundryRPC]
    private static void EnableServerFramerateBroadcastRPC()
    {
        GameRoot.World.Systems.Get<ServerToolsSystem>().SetBroadcastFramerateEnabled();
    }

    [EventHandler]
    private void Handle(OnBroadcastServerFrameTime evt)
    {
        serverFrameTime = evt.medianFrameTime;
    }

    public override void DrawEditor(EditorGUI gui)
    {
        if (gui.Button("Trigger host error"))
        {
            Rpc.Server.Run(TriggerHostErrorRPC);
        }

        if (gui.Button("Enable Server Framerate Broadcast"))
        {
            Rpc.Server.Run(EnableServerFramerateBroadcastRPC);
        }

        if (serverFrameTime >= 0)
        {
            // Converts milliseconds per frame to frames per second, e.g. 16.67 ms shows about 60.
            gui.Text($"Server Frame Rate: {1000f / serverFrameTime}");
        }
    }
}
