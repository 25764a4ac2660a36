/*
 * Railings that expose a colour manager and set their default visual state after base
 * initialisation. Their visual state machine is created with culling turned on.
 */
using UnityEngine;

public class RailingsGO : BuildableObjectGO, IHasColorManager {
    public ColorManager _colorManager;

    public ColorManager ColorManager => _colorManager;
    
    public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color c) {
        base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);
        // Runs after base.init so that the default state is applied to an object that is already
        // initialised.
        VisualSMHelpers.SetDefaultSMIState(this);
    }

    public override VisualSM setupVisualSM(GameObject prefab) {
        // Railings do do culling by default, so we pass true.
        return VisualSMHelpers.CreateDefaultSM(prefab,true);
    }
}
