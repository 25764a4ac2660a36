using UnityEngine;

/// <summary>
/// Links a batched mesh back to its source mesh, submesh, material and transform.
/// </summary>
internal struct DrawInfo
{
	public MeshBatchingSystem.MeshBatchInfo meshBatchingInfo;
	public Material material;
	public Mesh originalMesh;
	public int originalSubMeshIdx;
	public Matrix4x4 matrix;
}
