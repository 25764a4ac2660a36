/*
 * Serializable pairing of a walkway mesh with a float orientation.
 */
using UnityEngine;

[System.Serializable]
public struct WalkwayMeshEntry
{
	public Mesh mesh;
	public float orientation;
}
