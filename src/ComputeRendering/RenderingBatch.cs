using UnityEngine;
using UnityEngine.Profiling;
using UnityEngine.Rendering;

namespace ComputeRendering
{
	/// <summary>
	/// One batch of the compute renderer: a mesh and material drawn indirectly for every instance
	/// that the culling keeps. The rendering system holds the batches densely in an array; a
	/// batch that no prototype fills has no instances and is skipped.
	/// </summary>
	public struct RenderingBatch
	{
		public Mesh mesh;
		public int subMeshIdx;
		public Material material;
		public Material originalMaterial;
		public Material simpleBatchMaterial;
		public int shadowCasterPassIdx;
		public ShadowCastingMode shadowCastingMode;
		public RenderQueue renderQueue;
		public int lodIdx;
		public float boundsOffset;
		public int instanceCount;
		public int batchDataOffset;
		public BatchInstancedParameterManager batchInstancedParameterManager;
		public CustomSampler baseProfilerSample;
		public CustomSampler shadowProfilerSample;

		/// <summary>
		/// Releases the materials that the batch made for itself.
		/// </summary>
		public void Cleanup()
		{
			if (material != null && material != originalMaterial)
			{
				Object.Destroy(material);
			}
			if (simpleBatchMaterial != null)
			{
				Object.Destroy(simpleBatchMaterial);
			}
			material = null;
			simpleBatchMaterial = null;
			instanceCount = 0;
		}
	}
}
