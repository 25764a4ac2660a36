// Stand-in for the engine's Graphics, GL, GeometryUtility and BatchRendererGroup: draws nothing; copies between textures and the frustum arithmetic are real.
using System;
using System.Collections.Generic;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public struct RenderParams
	{
		public Material material { get; set; }
		public Camera camera { get; set; }
		public int layer { get; set; }
		public ReflectionProbeUsage reflectionProbeUsage { get; set; }
		public bool receiveShadows { get; set; }
		public ShadowCastingMode shadowCastingMode { get; set; }
		public MaterialPropertyBlock matProps { get; set; }
		public Bounds worldBounds { get; set; }
	}

	public static class Graphics
	{
		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera = null, int submeshIndex = 0, MaterialPropertyBlock properties = null, bool castShadows = true, bool receiveShadows = true, bool useLightProbes = true) { }
		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera, int submeshIndex, MaterialPropertyBlock properties, ShadowCastingMode castShadows, bool receiveShadows = true, Transform probeAnchor = null, bool useLightProbes = true) { }
		public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer, Camera camera, int submeshIndex, MaterialPropertyBlock properties, ShadowCastingMode castShadows, bool receiveShadows = true, Transform probeAnchor = null, bool useLightProbes = true) { }
		public static void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, Matrix4x4[] matrices, int count = 1023, MaterialPropertyBlock properties = null, ShadowCastingMode castShadows = ShadowCastingMode.On, bool receiveShadows = true, int layer = 0, Camera camera = null) { }
		public static void DrawMeshInstancedIndirect(Mesh mesh, int submeshIndex, Material material, Bounds bounds, ComputeBuffer bufferWithArgs, int argsOffset = 0, MaterialPropertyBlock properties = null, ShadowCastingMode castShadows = ShadowCastingMode.On, bool receiveShadows = true, int layer = 0, Camera camera = null) { }
		public static void RenderMesh(in RenderParams rparams, Mesh mesh, int submesh, Matrix4x4 objectToWorld, Matrix4x4? prevObjectToWorld = null) { }
		public static void RenderMeshInstanced<T>(in RenderParams rparams, Mesh mesh, int submeshIndex, T[] instanceData, int instanceCount = -1, int startInstance = 0) where T : struct { }
		public static void RenderMeshIndirect(in RenderParams rparams, Mesh mesh, GraphicsBuffer commandBuffer, int commandCount = 1, int startCommand = 0) { }

		public static GraphicsFence CreateGraphicsFence(GraphicsFenceType fenceType, SynchronisationStageFlags stage) => new GraphicsFence();

		// Copies the pixels of one slice of a texture into a slice of another, as bytes.
		public static void CopyTexture(Texture src, int srcElement, Texture dst, int dstElement) => CopyTexture(src, srcElement, 0, dst, dstElement, 0);

		public static void CopyTexture(Texture src, int srcElement, int srcMip, Texture dst, int dstElement, int dstMip)
		{
			PixelStore from = src.Pixels, to = dst.Pixels;
			// Any mip level but 0 copies nothing in this stub, unlike Unity, which copies that mip
			// level.
			if (from == null || to == null || srcMip != 0 || dstMip != 0)
				return;
			int slice = PixelStore.ByteCount(from.width, from.height, 1, from.format);
			int srcStart = srcElement * slice, dstStart = dstElement * slice;
			int n = Math.Min(slice, Math.Min(from.data.Length - srcStart, to.data.Length - dstStart));
			if (n > 0)
				NativeViews.Bytes(from.data).Slice(srcStart, n).CopyTo(NativeViews.Bytes(to.data).Slice(dstStart));
		}
	}

	public static class GL
	{
		// The projection as the engine hands it to an OpenGL-like device: unchanged.
		public static Matrix4x4 GetGPUProjectionMatrix(Matrix4x4 proj, bool renderIntoTexture) => proj;
	}

	public static class GeometryUtility
	{
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			var planes = new Plane[6];
			CalculateFrustumPlanes(camera.projectionMatrix * camera.worldToCameraMatrix, planes);
			return planes;
		}

		public static void CalculateFrustumPlanes(Camera camera, Plane[] planes) => CalculateFrustumPlanes(camera.projectionMatrix * camera.worldToCameraMatrix, planes);


		// Left, right, bottom, top, near, far: the rows of the matrix added to and taken from its last row.
		public static void CalculateFrustumPlanes(Matrix4x4 m, Plane[] planes)
		{
			// The array's length is not checked in this stub, unlike Unity, which throws an
			// ArgumentException unless it holds exactly six planes.
			Vector4 r0 = m.GetRow(0), r1 = m.GetRow(1), r2 = m.GetRow(2), r3 = m.GetRow(3);
			planes[0] = FromRow(r3 + r0);
			planes[1] = FromRow(r3 - r0);
			planes[2] = FromRow(r3 + r1);
			planes[3] = FromRow(r3 - r1);
			planes[4] = FromRow(r3 + r2);
			planes[5] = FromRow(r3 - r2);
		}

		static Plane FromRow(Vector4 r)
		{
			var normal = new Vector3(r.x, r.y, r.z);
			float length = normal.magnitude;
			return new Plane { normal = normal / length, distance = r.w / length };
		}

		public static Bounds CalculateBounds(Vector3[] positions, Matrix4x4 transform)
		{
			if (positions.Length == 0)
				return default;
			var bounds = new Bounds(transform.MultiplyPoint(positions[0]), Vector3.zero);
			foreach (Vector3 p in positions)
				bounds.Encapsulate(transform.MultiplyPoint(p));
			return bounds;
		}
	}
}

namespace UnityEngine.Rendering
{
	public struct BatchCullingContext
	{
	}

	// Keeps each batch's instance matrices; nothing is culled or drawn.
	public class BatchRendererGroup : IDisposable
	{
		public delegate JobHandle OnPerformCulling(BatchRendererGroup rendererGroup, BatchCullingContext cullingContext);

		readonly OnPerformCulling cullingCallback;
		readonly List<NativeArray<Matrix4x4>> batches = new List<NativeArray<Matrix4x4>>();

		public BatchRendererGroup(OnPerformCulling cullingCallback)
		{
			// The callback is only stored here and never invoked, unlike Unity, which calls it to
			// cull the batches.
			this.cullingCallback = cullingCallback;
		}

		public int AddBatch(Mesh mesh, int subMeshIndex, Material material, int layer, ShadowCastingMode castShadows, bool receiveShadows, bool invertCulling, Bounds bounds, int instanceCount, MaterialPropertyBlock customProps, GameObject associatedSceneObject, ulong sceneCullingMask = 9223372036854775808UL, uint renderingLayerMask = 4294967295U)
		{
			// Only instanceCount is used in this stub; the mesh, material, bounds and masks are
			// dropped, where Unity draws the batch with them.
			batches.Add(new NativeArray<Matrix4x4>(instanceCount, Allocator.Persistent));
			return batches.Count - 1;
		}

		public NativeArray<Matrix4x4> GetBatchMatrices(int batchIndex) => batches[batchIndex];

		public void Dispose()
		{
			foreach (var b in batches)
				if (b.IsCreated)
					b.Dispose();
			batches.Clear();
		}
	}
}
