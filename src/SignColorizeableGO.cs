/*
 * A sign variant that exposes a colour manager. Its init only forwards to SignGO.
 */
using UnityEngine;

public class SignColorizeableGO : SignGO, IHasColorManager {
    public ColorManager _colorManager;

    public ColorManager ColorManager => _colorManager;

    public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color color) {
        base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, color);
    }
}
