// Stand-in for the engine's command buffers, GPU fences and readbacks: nothing runs on a GPU; a readback hands back the buffer's data at once.
using System;
using System.Collections.Generic;
using Unity.Collections;

namespace UnityEngine.Rendering
{
	public enum CommandBufferExecutionFlags { None = 0, AsyncCompute = 2 }

	public struct RenderTargetIdentifier
	{
		readonly BuiltinRenderTextureType type;
		readonly int nameID;
		readonly Texture texture;

		public RenderTargetIdentifier(BuiltinRenderTextureType type)
		{
			this.type = type;
			nameID = -1;
			texture = null;
		}

		public RenderTargetIdentifier(int nameID)
		{
			type = 0;
			this.nameID = nameID;
			texture = null;
		}

		public RenderTargetIdentifier(Texture texture)
		{
			type = 0;
			nameID = -1;
			this.texture = texture;
		}

		public static implicit operator RenderTargetIdentifier(BuiltinRenderTextureType type) => new RenderTargetIdentifier(type);
		public static implicit operator RenderTargetIdentifier(int nameID) => new RenderTargetIdentifier(nameID);
		public static implicit operator RenderTargetIdentifier(Texture texture) => new RenderTargetIdentifier(texture);
	}

	public struct GraphicsFence
	{
		/// <summary>
		/// Always true in this stub, as no GPU work is queued; in Unity it turns true only once the
		/// GPU has passed the fence.
		/// </summary>
		public bool passed => true;
	}

	// The commands are kept by name, in order, until the buffer is cleared; none of them draws.
	public class CommandBuffer : IDisposable
	{
		readonly List<string> commands = new List<string>();

		public string name { get; set; }
		/// <summary>
		/// Counts the recorded commands rather than bytes, unlike Unity, where this is the buffer's
		/// size in bytes.
		/// </summary>
		public int sizeInBytes => commands.Count;

		void Record(string command) => commands.Add(command);

		public void Clear() => commands.Clear();
		public void Release() => commands.Clear();
		public void Dispose() => Release();
		public void SetExecutionFlags(CommandBufferExecutionFlags flags) => Record(nameof(SetExecutionFlags));
		public void BeginSample(string name) => Record(nameof(BeginSample));
		public void EndSample(string name) => Record(nameof(EndSample));
		public void BeginSample(UnityEngine.Profiling.CustomSampler sampler) => Record(nameof(BeginSample));
		public void EndSample(UnityEngine.Profiling.CustomSampler sampler) => Record(nameof(EndSample));
		public void DispatchCompute(ComputeShader computeShader, int kernelIndex, int threadGroupsX, int threadGroupsY, int threadGroupsZ) => Record(nameof(DispatchCompute));
		public void DispatchCompute(ComputeShader computeShader, int kernelIndex, ComputeBuffer indirectBuffer, uint argsOffset) => Record(nameof(DispatchCompute));
		public void DispatchCompute(ComputeShader computeShader, int kernelIndex, GraphicsBuffer indirectBuffer, uint argsOffset) => Record(nameof(DispatchCompute));
		public void SetComputeTextureParam(ComputeShader computeShader, int kernelIndex, int nameID, RenderTargetIdentifier rt) => Record(nameof(SetComputeTextureParam));
		public GraphicsFence CreateGraphicsFence(GraphicsFenceType fenceType, SynchronisationStageFlags stage)
		{
			Record(nameof(CreateGraphicsFence));
			return new GraphicsFence();
		}
		public void WaitOnAsyncGraphicsFence(GraphicsFence fence, SynchronisationStageFlags stage) => Record(nameof(WaitOnAsyncGraphicsFence));
		public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest) => Record(nameof(Blit));
		public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest, Material mat) => Record(nameof(Blit));
		public void CopyTexture(RenderTargetIdentifier src, int srcElement, int srcMip, int srcX, int srcY, int srcWidth, int srcHeight, RenderTargetIdentifier dst, int dstElement, int dstMip, int dstX, int dstY) => Record(nameof(CopyTexture));
		public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int submeshIndex = 0, int shaderPass = -1, MaterialPropertyBlock properties = null) => Record(nameof(DrawMesh));
		public void DrawMeshInstancedIndirect(Mesh mesh, int submeshIndex, Material material, int shaderPass, ComputeBuffer bufferWithArgs, int argsOffset = 0, MaterialPropertyBlock properties = null) => Record(nameof(DrawMeshInstancedIndirect));
		public void DrawMeshInstancedIndirect(Mesh mesh, int submeshIndex, Material material, int shaderPass, GraphicsBuffer bufferWithArgs, int argsOffset = 0, MaterialPropertyBlock properties = null) => Record(nameof(DrawMeshInstancedIndirect));
		public void DrawRenderer(Renderer renderer, Material material, int submeshIndex = 0, int shaderPass = -1) => Record(nameof(DrawRenderer));
		public void GetTemporaryRT(int nameID, int width, int height, int depthBuffer = 0, FilterMode filter = FilterMode.Point, RenderTextureFormat format = RenderTextureFormat.Default) => Record(nameof(GetTemporaryRT));
		public void ReleaseTemporaryRT(int nameID) => Record(nameof(ReleaseTemporaryRT));
		public void SetProjectionMatrix(Matrix4x4 proj) => Record(nameof(SetProjectionMatrix));
	}

	public struct AsyncGPUReadbackRequest
	{
		internal bool finished;

		public bool done => finished;
	}

	public static class AsyncGPUReadback
	{
		// The buffer's data is copied into the array at once.
		public static AsyncGPUReadbackRequest RequestIntoNativeArray<T>(ref NativeArray<T> output, ComputeBuffer src, Action<AsyncGPUReadbackRequest> callback = null) where T : struct
		{
			src.store.Read(System.Runtime.InteropServices.MemoryMarshal.AsBytes(NativeViews.Items(output)), 0);
			var request = new AsyncGPUReadbackRequest { finished = true };
			// The callback runs inside the request call here, while Unity calls it later, on a
			// frame after the GPU has finished the readback.
			callback?.Invoke(request);
			return request;
		}

		public static void WaitAllRequests() { }
	}
}
