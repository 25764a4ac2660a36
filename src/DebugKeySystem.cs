/*
 * While left Ctrl and left Shift are held, F4 runs a crafting-check profiling call with argument 1
 * and Backspace advances the audio track.
 */
using UnityEngine;

public class DebugKeySystem : SystemManager.System
{
    [EventHandler]
    void handle(OnUpdate _)
    {
        if (!Input.GetKey(KeyCode.LeftControl))
        {
            return;
        }

        if (!Input.GetKey(KeyCode.LeftShift))
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.F4))
        {
            GameRoot._dbg_profileCraftingCheck(1);
        }
        
       if (Input.GetKeyDown(KeyCode.Backspace))
        {
            AudioManager.NextTrack();
        }
    }
}
