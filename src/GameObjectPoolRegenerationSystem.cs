/*
 * Regenerates the registered pools once every late update, inside the scope of a load-balancing
 * section. The same regeneration is also registered as that section's callback.
 */
using C3.Profiling;
using System;

public sealed class GameObjectPoolRegenerationSystem : RENMETIX.SystemManager.System
{
    LoadBalancingSystem.Section loadBalancingSection;

    public override void OnAddedToWorld()
    {
        loadBalancingSection = World.Systems.Get<LoadBalancingSystem>().CreateSection("GameObjectPoolRegenerationSystem", DoLoadBalancedProcessing);
    }

    [EventHandler]
    void Handle(OnLateUpdate evt)
    {
        using (loadBalancingSection.Auto())
        {
            World.Systems.Get<GameObjectPoolSystem>().RegeneratePools();
        }
    }

    void DoLoadBalancedProcessing()
    {
        World.Systems.Get<GameObjectPoolSystem>().RegeneratePools();
    }
}
