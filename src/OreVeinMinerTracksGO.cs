/*
 * Chooses the mesh and top-beam collider of one four-voxel rail segment from a structure type.
 * Each type picks a connection mesh and enables, disables or reshapes the beam collider, and
 * repeated calls with the same type do nothing.
 */
using UnityEngine;


public class OreVeinMinerTracksGO : MonoBehaviour
{
	public MeshFilter meshFilter_structures;
	public Mesh mesh_no_connections;
	public Mesh mesh_both_connections;
	public Mesh mesh_connection_toMiner;
	public Mesh mesh_connection_toDepot;
	public BoxCollider boxCollider_topMiddleBeam;


	/// <summary>
	/// The value -1 matches no type, so the first call always applies its type.
	/// </summary>
	private int currentStructureType = -1;

	public void setStructureType(int structureType)
	{
		if (currentStructureType == structureType)
		{
			return;
		}

		if (structureType == 1)
		{
			// Type 1 connects on both sides and uses a full-length beam 4 units long, centred.
			meshFilter_structures.sharedMesh = mesh_both_connections;
			boxCollider_topMiddleBeam.enabled = true;
			boxCollider_topMiddleBeam.center = new Vector3(0.0f, 3.875f, 0.0f);
			boxCollider_topMiddleBeam.size = new Vector3(1.0f, 0.25f, 4);
		}
		else if (structureType == 0)
		{
			meshFilter_structures.sharedMesh = mesh_no_connections;
			boxCollider_topMiddleBeam.enabled = false;
		}
		else if (structureType == 2)
		{
			// Types 2 and 3 use a half-length beam of 2 units, moved 1 unit towards its connected
			// side on z: type 2 to -1 and type 3 to +1.
			meshFilter_structures.sharedMesh = mesh_connection_toDepot;
			boxCollider_topMiddleBeam.enabled = true;
			boxCollider_topMiddleBeam.center = new Vector3(0.0f, 3.875f, -1.0f);
			boxCollider_topMiddleBeam.size = new Vector3(1.0f, 0.25f, 2);
		}
		else if (structureType == 3)
		{
			meshFilter_structures.sharedMesh = mesh_connection_toMiner;
			boxCollider_topMiddleBeam.enabled = true;
			boxCollider_topMiddleBeam.center = new Vector3(0.0f, 3.875f, 1.0f);
			boxCollider_topMiddleBeam.size = new Vector3(1.0f, 0.25f, 2);
		}
		// Any other value leaves the mesh and collider unchanged but is still recorded as the
		// current type.
		currentStructureType = structureType;
	}
}
