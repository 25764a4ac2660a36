/*
 * Runs the base initialisation and then sets the default visual state. Its visual state machine is
 * created with culling turned off.
 */
using UnityEngine;

public class PowerPoleGO : BuildableObjectGO {
    public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color color) {
        base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, color);
        // Runs after base.init, so the default state is applied to an object that is already
        // initialised.
        VisualSMHelpers.SetDefaultSMIState(this);
    }

    public override VisualSM setupVisualSM(GameObject prefab) {
        // Power Poles don't do culling, so we pass false.
        return VisualSMHelpers.CreateDefaultSM(prefab, false);
    }
}
