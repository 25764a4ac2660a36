using UnityEngine;

namespace ComputeRendering
{
	/// <summary>
	/// A named set of draw node instances culled and drawn together, with the shader keywords its
	/// culling shader copy is built with. It owns the instance buffer and the pre-cull buffers
	/// that each pass reuses within a frame.
	/// </summary>
	public sealed class RenderContext
	{
		public ComputePatchableArray<DrawNodeInstanceData> drawNodeInstanceBuffer;
		public ComputeGPUBuffer<DrawNodePreCullData> drawNodePreCullBuffer;
		public ComputeGPUBuffer<uint> drawNodePreCullBufferCount;
		public GraphicsBuffer drawNodePreCullIndirectArgsBuffer;

		public string Name { get; private set; }
		public string[] Keywords { get; private set; }
		public bool IsEnabled { get; set; } = true;
		public bool HasPreCulledThisFrame { get; set; }

		public RenderContext(ComputeRenderingTuning tuning, string name, string[] keywords)
		{
			Name = name;
			Keywords = keywords;
			drawNodeInstanceBuffer = new ComputePatchableArray<DrawNodeInstanceData>(tuning.patchDrawNodeInstanceShader, ComputeBufferType.Structured, ComputeBufferMode.Immutable, RenderingSystem.BUFFERS_INITIAL_CAPACITY);
			drawNodePreCullBuffer = new ComputeGPUBuffer<DrawNodePreCullData>(ComputeBufferType.Structured, ComputeBufferMode.Immutable);
			drawNodePreCullBufferCount = new ComputeGPUBuffer<uint>(ComputeBufferType.Structured, ComputeBufferMode.Immutable);
			// Three thread group counts for the indirect dispatch of the last culling kernel.
			drawNodePreCullIndirectArgsBuffer = new GraphicsBuffer(GraphicsBuffer.Target.IndirectArguments, 3, sizeof(uint));
		}

		public void Update()
		{
			drawNodeInstanceBuffer.Update();
		}

		public void Clear()
		{
			drawNodeInstanceBuffer.Clear();
			HasPreCulledThisFrame = false;
		}

		public void Cleanup()
		{
			drawNodeInstanceBuffer.Cleanup();
			drawNodePreCullBuffer.Cleanup();
			drawNodePreCullBufferCount.Cleanup();
			drawNodePreCullIndirectArgsBuffer.Release();
		}

		public int GetAllocatedItemCount()
		{
			return drawNodeInstanceBuffer.GetAllocatedItemCount();
		}

		public int GetCapacity()
		{
			return drawNodeInstanceBuffer.GetCapacity();
		}

		public void DrawEditor(RENMETIX.EditorGUI gui)
		{
			gui.Text($"Context: {Name} ({(IsEnabled ? "enabled" : "disabled")})");
			drawNodeInstanceBuffer.DrawEditor(gui);
		}
	}
}
