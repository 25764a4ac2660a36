// Stand-in for the engine's renderers, mesh filters and LOD groups: nothing is drawn, the settings are kept.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField] Material[] shared = new Material[0];
		bool instanced;
		MaterialPropertyBlock block;
		[SerializeField] bool rendererEnabled = true;

		public bool enabled { get => rendererEnabled; set => rendererEnabled = value; }
		[field: SerializeField] public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
		[field: SerializeField] public bool receiveShadows { get; set; } = true;
		[field: SerializeField] public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;
		public Matrix4x4 localToWorldMatrix => transform.localToWorldMatrix;

		public virtual Bounds bounds
		{
			get
			{
				var filter = GetComponent<MeshFilter>();
				// Only a MeshFilter is consulted, so a SkinnedMeshRenderer, whose sharedMesh is
				// ignored here, always gets an empty box at its position, unlike Unity.
				if (filter == null || filter.sharedMesh == null)
					return new Bounds(transform.position, Vector3.zero);
				Bounds local = filter.sharedMesh.bounds;
				Matrix4x4 m = transform.localToWorldMatrix;
				Bounds world = new Bounds(m.MultiplyPoint(local.center), Vector3.zero);
				for (int i = 0; i < 8; i++)
				{
					Vector3 corner = local.center + Vector3.Scale(local.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
					world.Encapsulate(m.MultiplyPoint(corner));
				}
				return world;
			}
		}

		public Material sharedMaterial
		{
			get => shared.Length > 0 ? shared[0] : null;
			set
			{
				if (shared.Length == 0)
					shared = new Material[1];
				shared[0] = value;
			}
		}

		public Material[] sharedMaterials
		{
			get => (Material[])shared.Clone();
			set => shared = value == null ? new Material[0] : (Material[])value.Clone();
		}

		// The first access gives this renderer its own copies of its materials, as the engine does.
		public Material material
		{
			get
			{
				Instance();
				return sharedMaterial;
			}
			set
			{
				sharedMaterial = value;
				instanced = true;
			}
		}

		public Material[] materials
		{
			get
			{
				Instance();
				return sharedMaterials;
			}
			set
			{
				sharedMaterials = value;
				instanced = true;
			}
		}

		void Instance()
		{
			if (instanced)
				return;
			instanced = true;
			for (int i = 0; i < shared.Length; i++)
				if (shared[i] != null)
					shared[i] = new Material(shared[i]) { name = shared[i].name + " (Instance)" };
		}

		public void SetPropertyBlock(MaterialPropertyBlock properties)
		{
			if (properties == null)
			{
				block = null;
				return;
			}
			block ??= new MaterialPropertyBlock();
			block.Clear();
			block.values.CopyFrom(properties.values);
		}


		public void GetPropertyBlock(MaterialPropertyBlock dest)
		{
			dest.Clear();
			if (block != null)
				dest.values.CopyFrom(block.values);
		}


		public bool HasPropertyBlock() => block != null;
	}

	public class MeshRenderer : Renderer
	{
	}

	public sealed class MeshFilter : Component
	{
		[SerializeField] Mesh meshShared;
		bool meshInstanced;

		public Mesh sharedMesh
		{
			get => meshShared;
			set
			{
				meshShared = value;
				meshInstanced = false;
			}
		}

		// The first access gives this filter its own copy of its mesh, as the engine does.
		public Mesh mesh
		{
			get
			{
				if (!meshInstanced && meshShared != null)
				{
					var copy = new Mesh { name = meshShared.name + " Instance", bounds = meshShared.bounds };
					meshShared.store.CopyTo(copy.store);
					meshShared = copy;
				}
				meshInstanced = true;
				return meshShared;
			}
			set
			{
				meshShared = value;
				meshInstanced = true;
			}
		}
	}

	public class SkinnedMeshRenderer : Renderer
	{
		[field: SerializeField] public Mesh sharedMesh { get; set; }

	}

	public sealed class SpriteRenderer : Renderer
	{
		[field: SerializeField] public Sprite sprite { get; set; }
		[field: SerializeField] public Color color { get; set; } = Color.white;
	}

	public sealed class LineRenderer : Renderer
	{
		[SerializeField] Vector3[] points = new Vector3[0];

		public int positionCount
		{
			get => points.Length;
			set => Array.Resize(ref points, value);
		}

		[field: SerializeField] public float startWidth { get; set; } = 1f;
		[field: SerializeField] public float endWidth { get; set; } = 1f;

		public void SetPosition(int index, Vector3 position) => points[index] = position;

		// A strip two vertices wide along the line, its width running from start to end, turned about the world's up axis.
		public void BakeMesh(Mesh mesh, bool useTransform = false)
		{
			int n = points.Length;
			var vertices = new Vector3[n * 2];
			var triangles = new List<int>();
			Matrix4x4 toLocal = useTransform ? transform.worldToLocalMatrix : Matrix4x4.identity;
			for (int i = 0; i < n; i++)
			{
				Vector3 dir = points[Math.Min(i + 1, n - 1)] - points[Math.Max(i - 1, 0)];
				Vector3 side = Vector3.Cross(dir, Vector3.up).normalized;
				float t = n > 1 ? (float)i / (n - 1) : 0f;
				float halfWidth = (startWidth + (endWidth - startWidth) * t) * 0.5f;
				vertices[i * 2] = toLocal.MultiplyPoint(points[i] - side * halfWidth);
				vertices[i * 2 + 1] = toLocal.MultiplyPoint(points[i] + side * halfWidth);
				if (i > 0)
					triangles.AddRange(new[] { i * 2 - 2, i * 2, i * 2 - 1, i * 2 - 1, i * 2, i * 2 + 1 });
			}
			mesh.Clear();
			mesh.vertices = vertices;
			mesh.SetTriangles(triangles, 0);
		}


		public void SetPositions(Vector3[] positions)
		{
			for (int i = 0; i < positions.Length && i < points.Length; i++)
				points[i] = positions[i];
		}

		public void SetPositions(Unity.Collections.NativeArray<Vector3> positions) => SetPositions(NativeViews.Items(positions).ToArray());
	}

	public struct LOD
	{
		public float screenRelativeTransitionHeight;
		public Renderer[] renderers;

	}

	public class LODGroup : Component
	{
		[SerializeField] LOD[] lods = new LOD[0];

		public int lodCount => lods.Length;
		[field: SerializeField] public Vector3 localReferencePoint { get; set; }
		[field: SerializeField] public float size { get; set; } = 1f;

		public LOD[] GetLODs() => (LOD[])lods.Clone();
		public void SetLODs(LOD[] value) => lods = (LOD[])value.Clone();
		/// <summary>
		/// Has an empty body, so no level is forced; in Unity the group shows only the given level
		/// until this is called again with a negative index.
		/// </summary>
		public void ForceLOD(int index) { }
	}
}
