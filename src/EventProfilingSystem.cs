/*
 * Triggers numberOfEventsToTriggerPerFrame OnEventProfilerEvt events every late update, and their
 * handler is empty; the count starts at zero.
 */
using UnityEngine;

public class EventProfilingSystem : RENMETIX.SystemManager.System
{
    int numberOfEventsToTriggerPerFrame = 0;

    [EventHandler]
    void handle(OnEventProfilerEvt evt)
    {
    }

    [EventHandler]
    void handle(OnLateUpdate _)
    {
        for (int i = 0; i < numberOfEventsToTriggerPerFrame; ++i)
            this.World.Events.Trigger(new OnEventProfilerEvt { });
    }
}
