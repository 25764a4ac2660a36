/*
 * Stair buildable object that exposes its color manager. After base init it sets the default
 * visual state-machine state, and it builds the state machine through CreateDefaultSM with true.
 */
using UnityEngine;


public class StairsGO : BuildableObjectGO, IHasColorManager {
    public ColorManager _colorManager;

    public ColorManager ColorManager {
        get => _colorManager;
    }

    public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color c) {
        base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);

        VisualSMHelpers.SetDefaultSMIState(this);
    }

    public override VisualSM setupVisualSM(GameObject prefab) {
        return VisualSMHelpers.CreateDefaultSM(prefab, true);
    }
}
