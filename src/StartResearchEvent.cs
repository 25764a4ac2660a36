/*
 * Lockstep event carrying a research template id and a tutorial flag under MessagePack keys 0 and
 * 1; processing ignores unknown ids and switches research.
 */
using MessagePack;
[MessagePackObject]
public class StartResearchEvent : GameRoot.LockstepEvent
{
    public StartResearchEvent(ulong researchTemplateId, bool skipForTutorial)
    {
        this.researchTemplateId = researchTemplateId;
        this.skipForTutorial = skipForTutorial;
    }
    [Key(0)]
    public ulong researchTemplateId;
    [Key(1)]
    public bool skipForTutorial;
    public override void processEvent()
    {
        ResearchTemplate rt = ItemTemplateManager.getResearchTemplateById(researchTemplateId);
        if (rt == null)
        {
            return;
        }
        // startResearch refuses while a research is active, so the current one is paused first; if
        // the new template is then rejected, none remains active.
        if (ResearchSystem.getActiveResearch() != null)
        {
            ResearchSystem.pauseActiveResearch();
        }
        ResearchSystem.startResearch(rt, skipForTutorial);
        ResearchFrameManager.triggerCurrentResearchRefresh();
    }
}
