/*
 * Editable asset holding the depth-pyramid and occlusion-culling compute shaders plus separate z
 * and xy radius bias values.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "OcclusionCullingTuning", menuName = "FOUNDRY/Tuning/OcclusionCullingTuning")]
public class OcclusionCullingTuning : ScriptableObject {
	public ComputeShader generateDepthPyramidShader;
	public ComputeShader occlusionCullingShader;
	public float radiusZBias;
	public float radiusXYBias;
}
