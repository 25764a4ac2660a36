/*
 * Draws a copy of every mesh renderer under this object's LOD groups, displaced by offset, each
 * LateUpdate and in edit mode as well. For each renderer it redoes the LOD choice from the main
 * camera's distance and field of view and draws the renderer only when it belongs to the chosen
 * level, submitting each material with Graphics.DrawMesh. A camera tagged as main must exist.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace ComputeRendering
{
	[ExecuteInEditMode]
	public sealed class ComputeRendering_FakeLODGroup : MonoBehaviour
	{
		public Vector3 offset = new Vector3(2f, 0f, 0f);
		private List<MeshRenderer> meshRenderers = new List<MeshRenderer>();
		private List<LODGroup> lodGroups = new List<LODGroup>();

		void LateUpdate()
		{
			var camera = Camera.main;
			var camPos = camera.transform.position;
			var fov = camera.fieldOfView;
			this.lodGroups.Clear();
			GetComponentsInChildren<LODGroup>(this.lodGroups);
			foreach (var lodGroup in this.lodGroups)
			{
				var lods = lodGroup.GetLODs();
				for (int j = 0; j < lods.Length; j++)
				{
					foreach (var renderer in lods[j].renderers)
					{
						var meshRenderer = renderer as MeshRenderer;
						if (meshRenderer == null)
							continue;

						var bounds = meshRenderer.bounds;
						var lodGroupSize = lodGroup.size;
						// The reference point is transformed by the LODGroup's own transform.
						var referencePoint = lodGroup.transform.localToWorldMatrix.MultiplyPoint(lodGroup.localReferencePoint);
						var distance = Vector3.Distance(camPos, referencePoint);

						bool draw = false;
						var qualityLODBias = QualitySettings.lodBias;
						float tn = Mathf.Tan(Mathf.Deg2Rad * fov * 0.5f);
						// Example: size 2, distance 10 and a 60 degree field of view give 1 / (10
						// × 0.577) ≈ 0.173; with transition heights 0.6, 0.3 and 0.1 the first
						// level passed is index 2. If no level is passed, nothing is drawn.
						float ratio = lodGroupSize * 0.5f / (distance * tn);
						for (int i = 0; i < lods.Length; i++)
						{
							var lod = lods[i];
							if (ratio > lod.screenRelativeTransitionHeight)
							{
								draw = (j == i);
								break;
							}
						}

						if (draw && meshRenderer.TryGetComponent(out MeshFilter meshFilter))
						{
							var mesh = meshFilter.sharedMesh;
							if (mesh == null)
								continue;

							var sharedMaterials = meshRenderer.sharedMaterials;

							// The translation is applied after the renderer's local-to-world
							// matrix, so offset moves the copy in world space.
							var matrix = Matrix4x4.Translate(offset) * meshRenderer.transform.localToWorldMatrix;
							for (int i = 0; i < sharedMaterials.Length; i++)
							{
								var sharedMaterial = sharedMaterials[i];
								if (sharedMaterial == null)
									continue;

								// Material i is drawn with submesh i. Only ShadowCastingMode.On
								// turns on shadow casting, and only BlendProbes turns on light
								// probes.
								UnityEngine.Graphics.DrawMesh(mesh, matrix, sharedMaterial, 0, null, i, null
									, meshRenderer.shadowCastingMode == ShadowCastingMode.On
									, meshRenderer.receiveShadows
									, meshRenderer.lightProbeUsage == LightProbeUsage.BlendProbes);
							}
						}
					}
				}
			}
		}
	}
}
