/*
 * Builds a prefab's draw nodes once, in the constructor. Every MeshRenderer under the prefab,
 * inactive ones included, yields one node per material slot whose material is set and passes
 * DoesShaderSupportFoundryInstancing; renderers without a shared mesh yield none. Each node copies
 * its material's values for the property names that the MaterialHasher lists, so the template does
 * not see later edits to the material or the hasher.
 */
using System.Collections.Generic;
using RENMETIX;
using UnityEngine;

namespace ComputeRendering
{
	/// <summary>
	/// What the compute renderer draws for one prefab: a draw node per mesh renderer and material
	/// slot, with its offset from the prefab root and the values of the instanced properties that
	/// its material holds.
	/// </summary>
	public sealed class PrototypeTemplate
	{
		public sealed class DrawNodeTemplate
		{
			public struct MaterialInstancedProperty
			{
				public HashId individualPropertyId;
				public int batchedShaderPropertyId;
				public Vector4 value;
			}

			public Mesh mesh;
			public int subMeshIdx;
			public Material material;
			public Matrix4x4 localToPrototype;
			public MaterialInstancedProperty[] instancedProperties;
		}

		[DoNotLocalize]
		public readonly string name;
		public readonly GameObject prefab;
		public readonly DrawNodeTemplate[] drawNodes;

		public PrototypeTemplate(GameObject prefab, MaterialHasher materialHasher)
		{
			this.prefab = prefab;
			// A null prefab gives an empty name and an empty drawNodes array.
			name = prefab != null ? prefab.name : "";
			var nodes = new List<DrawNodeTemplate>();
			if (prefab != null)
			{
				// The root's world-to-local matrix times each renderer's local-to-world matrix
				// maps the renderer into the root's space, so the prefab's own placement in the
				// scene drops out.
				Matrix4x4 rootToWorld = prefab.transform.worldToLocalMatrix;
				foreach (MeshRenderer renderer in prefab.GetComponentsInChildren<MeshRenderer>(true))
				{
					MeshFilter filter = renderer.GetComponent<MeshFilter>();
					if (filter == null || filter.sharedMesh == null)
					{
						continue;
					}
					Material[] materials = renderer.sharedMaterials;
					// Material slot i is drawn as submesh i of the shared mesh.
					for (int i = 0; i < materials.Length; i++)
					{
						if (materials[i] == null || !DoesShaderSupportFoundryInstancing(materials[i].shader))
						{
							continue;
						}
						nodes.Add(new DrawNodeTemplate
						{
							mesh = filter.sharedMesh,
							subMeshIdx = i,
							material = materials[i],
							localToPrototype = rootToWorld * renderer.transform.localToWorldMatrix,
							instancedProperties = readInstancedProperties(materials[i], materialHasher),
						});
					}
				}
			}
			drawNodes = nodes.ToArray();
		}

		/// <summary>
		/// The compute renderer stand-in draws nothing itself, so it takes every shader.
		/// </summary>
		public static bool DoesShaderSupportFoundryInstancing(Shader shader)
		{
			return shader != null;
		}

		private static DrawNodeTemplate.MaterialInstancedProperty[] readInstancedProperties(Material material, MaterialHasher materialHasher)
		{
			var properties = new List<DrawNodeTemplate.MaterialInstancedProperty>();
			// Only the names the material has are kept, in the hasher's order, so two materials
			// can yield arrays of different length.
			foreach (string propertyName in materialHasher.InstancedPropertyNames)
			{
				if (!material.HasProperty(propertyName))
				{
					continue;
				}
				properties.Add(new DrawNodeTemplate.MaterialInstancedProperty
				{
					individualPropertyId = new HashId(propertyName),
					batchedShaderPropertyId = Shader.PropertyToID(propertyName),
					value = material.GetVector(propertyName),
				});
			}
			return properties.ToArray();
		}
	}
}
