/*
 * The top end of a freight elevator. isBottomPart returns false, which makes the base class pick
 * the top indicator prefab and the odd-gap segment rule; init only defers to the base.
 */
using UnityEngine;

public class FreightElevatorTopGO : FreightElevatorGO {

    public override void init(
        int renderMode,
        BuildableObjectTemplate buildableObjectTemplate,
        ulong relatedEntityId,
        int itemMode,
        Chunk anchoredChunk,
        Color c) {

        base.init(
            renderMode,
            buildableObjectTemplate,
            relatedEntityId,
            itemMode,
            anchoredChunk,
            c);
    }

    public override bool isBottomPart() {
        return false;
    }
}
