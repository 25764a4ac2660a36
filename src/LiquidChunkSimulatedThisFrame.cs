/*
 * The result of one frame's liquid simulation for a chunk: new amount and content byte arrays,
 * plus a list of the regions that were simulated.
 */
using System.Collections.Generic;
using UnityEngine;

internal struct LiquidChunkSimulatedThisFrame
{
    public LiquidChunk chunk;

    public byte[] newLiquidAmountsArray;

    public byte[] newLiquidContentsArray;

    public List<LiquidChunkSimulatedThisFrame.Region> regions;

    /// <summary>
    /// The start and end corners of one simulated region.
    /// </summary>
    public struct Region
    {
        public Vector3Int newChunkSimulationRegionStart;

        public Vector3Int newChunkSimulationRegionEnd;
    }
}
