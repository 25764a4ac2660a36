/*
 * Marks a freight elevator piece as the bottom part: it runs the base init unchanged and answers
 * true to isBottomPart.
 */
using UnityEngine;

public class FreightElevatorBottomGO : FreightElevatorGO
{
    public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color c)
    {
        base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);
    }
    public override bool isBottomPart()
    {
        return true;
    }
}
