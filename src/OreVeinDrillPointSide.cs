/*
 * Two integer directions from a drill point: toward the vein center, and tangent to that
 * direction.
 */
using UnityEngine;

internal struct OreVeinDrillPointSide
{
    public Vector3Int drillPointToVeinCenterDir;

    public Vector3Int drillPointTangentToVeinCenterDir;
}
