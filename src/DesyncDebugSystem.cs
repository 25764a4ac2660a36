/*
 * Adds a forceDesync value to every lockstep tick hash; the editor button makes it 1 for a single
 * tick.
 */
using RENMETIX;

/// <summary>
/// System for debugging desyncs
/// </summary>
public sealed class DesyncDebugSystem : SystemManager.System
{
    private bool forceDesync = false;

    [EventHandler]
    void handle(OnLockstepPstTick evt)
    {
        evt.hasher.addHash("forceDesync", forceDesync ? 1UL : 0UL);
        // Reset right after hashing, so one press affects only the next tick.
        forceDesync = false;

    }

    public override void DrawEditor(EditorGUI gui)
    {
        if(gui.Button("Force Desync"))
        {
            forceDesync = true;
        }
    }
}
