/*
 * Camera position paired with the ids of the chunks judged visible from it.
 */
using System.Collections.Generic;
using UnityEngine;

public struct ChunkCullingResults
{
	public Vector3 cameraPosition;
	public List<ulong> visibleChunks;
}
