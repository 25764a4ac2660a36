/*
 * When added to the world, creates a rendering context named "VisualSM" and has each buildable
 * template's VisualSM build its prototypes in it; when removed, each VisualSM drops them.
 * Templates without a state machine are skipped.
 */
using System;
using ComputeRendering;

public sealed class VisualSMInitializerSystem : RENMETIX.SystemManager.System
{
    public override void OnAddedToWorld()
    {     
        RenderingSystem renderingSystem = World.Systems.Get<RenderingSystem>();
        // One context is shared by all state machines and kept in a field.
        renderContext = renderingSystem.CreateContext("VisualSM", Array.Empty<string>());

        foreach (var kvp in ItemTemplateManager.getAllBuildableObjectTemplates())
        {
            var stateMachine = kvp.Value.visualSM;
            if (stateMachine != null)
            {
                stateMachine.onGameEnter(renderingSystem, renderContext);
            }
        }
    }

    public override void OnRemovedFromWorld()
    {
        foreach (var kvp in ItemTemplateManager.getAllBuildableObjectTemplates())
        {
            var stateMachine = kvp.Value.visualSM;
            if (stateMachine != null)
            {
                stateMachine.OnGameExit();
            }
        }
    }

    RenderContext renderContext;
}
