/*
 * A buildable object whose only additions are a color manager, exposed through IHasColorManager,
 * and a default visual state machine. setupVisualSM builds that machine from the prefab, and init
 * sets its default state once the base init has run.
 */
using UnityEngine;

public class GenericBuildableObjectGO : BuildableObjectGO, IHasColorManager {

    public ColorManager _colorManager;
    public ColorManager ColorManager {
        get {
            return _colorManager;
        }
    }

    public override void init(
        int renderMode,
        BuildableObjectTemplate buildableObjectTemplate,
        ulong relatedEntityId,
        int itemMode,
        Chunk anchoredChunk,
        Color color) {

        base.init(
            renderMode,
            buildableObjectTemplate,
            relatedEntityId,
            itemMode,
            anchoredChunk,
            color);
        VisualSMHelpers.SetDefaultSMIState(this);
    }

    public override VisualSM setupVisualSM(GameObject prefab) {
        return VisualSMHelpers.CreateDefaultSM(prefab, true);
    }
}
