/*
 * Holds the distances that ChunkCullingSystem squares and compares to choose each chunk's LOD and
 * trim-mesh visibility.
 */
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "ChunkCullingTuning", menuName = "FOUNDRY/Tuning/ChunkCullingTuning")]
public class ChunkCullingTuning : ScriptableObject
{
	public float lod1Distance = 45f;

	public float lod2Distance = 75f;

	public float lod3Distance = 130f;

	public float trimMeshDistance = 32f;
}
