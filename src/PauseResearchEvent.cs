/*
 * Lockstep event that pauses the active research and refreshes the research frame, doing nothing
 * when no research is active.
 */
using MessagePack;
[MessagePackObject]
public class PauseResearchEvent : GameRoot.LockstepEvent
{
    public PauseResearchEvent()
    {
    }
    public override void processEvent()
    {

        if (ResearchSystem.getActiveResearch() == null)
        {
            return;
        }

        ResearchSystem.pauseActiveResearch();
        ResearchFrameManager.triggerCurrentResearchRefresh();

    }
}
