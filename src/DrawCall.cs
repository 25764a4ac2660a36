/*
 * One prepared rendering submission: a mesh and submesh with material, instance matrices or
 * per-instance data, shadow settings, a GPU matrix buffer and an indirect-args index.
 */
using UnityEngine;
using UnityEngine.Rendering;

internal struct DrawCall
{
	public Material material;
	public MaterialPropertyBlock propertyBlock;
	public Mesh mesh;
	public RenderParams renderParams;
	public int subMeshIdx;
	public Matrix4x4[] matrices;
	public InstanceData[] instanceData;
	public bool receiveShadows;
	public ShadowCastingMode shadowCastingMode;
	/// <summary>
	/// A ComputeBuffer holds GPU memory that has to be released explicitly.
	/// </summary>
	public ComputeBuffer matrixBuffer;
	public int indirectArgsIdx;
}
