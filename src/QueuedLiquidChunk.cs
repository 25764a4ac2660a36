/*
 * Per-chunk queue entry with its update tick, world X and Z, and a meshing-ready flag.
 */
using UnityEngine;

public struct QueuedLiquidChunk
{
	public ulong chunkId;
	public int updateTick;
	public float worldX;
	public float worldZ;
	public bool isReadyForMeshing;
}
