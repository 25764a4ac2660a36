// Stand-in for the compute renderer's prototype: it keeps each registered instance (transform and
// instanced properties) and draws nothing.
using System.Collections.Generic;
using RENMETIX;
using UnityEngine;

namespace ComputeRendering
{
	/// <summary>
	/// The instances of one prototype template in one render context. Instance ids stay valid
	/// until they are unregistered; INVALID_INSTANCE_ID is never handed out.
	/// </summary>
	public sealed class Prototype
	{
		public const ulong INVALID_INSTANCE_ID = ulong.MaxValue;

		private sealed class Instance
		{
			public Matrix4x4 transform;
			public Dictionary<HashId, Vector4> instancedProperties = new Dictionary<HashId, Vector4>();
		}

		private readonly RenderingSystem renderingSystem;
		private readonly PrototypeTemplate template;
		private readonly RenderContext context;
		private readonly Dictionary<ulong, Instance> instances = new Dictionary<ulong, Instance>();
		private ulong nextInstanceId;

		public Prototype(RenderingSystem renderingSystem, PrototypeTemplate template, RenderContext context, ComputeRenderingTuning tuning)
		{
			this.renderingSystem = renderingSystem;
			this.template = template;
			this.context = context;
		}

		public ulong RegisterInstance(Matrix4x4 transform)
		{
			ulong id = nextInstanceId++;
			instances[id] = new Instance { transform = transform };
			return id;
		}

		public void UnregisterInstance(ulong instanceId)
		{
			instances.Remove(instanceId);
		}

		public void UpdateInstanceTransform(ulong instanceId, Matrix4x4 transform)
		{
			instances[instanceId].transform = transform;
		}

		public void SetInstancedVector4(ulong instanceId, HashId parameterId, Vector4 value)
		{
			instances[instanceId].instancedProperties[parameterId] = value;
		}

		/// <summary>
		/// Sets the property only on the draw nodes that use the given material.
		/// </summary>
		public void SetInstancedVector4(ulong instanceId, Material material, HashId parameterId, Vector4 value)
		{
			foreach (var drawNode in template.drawNodes)
			{
				if (drawNode.material == material)
				{
					instances[instanceId].instancedProperties[parameterId] = value;
					return;
				}
			}
		}

		public void Clear()
		{
			instances.Clear();
		}

		public void Cleanup()
		{
			instances.Clear();
		}

		public void DrawEditor(EditorGUI gui)
		{
			gui.Text($"{template.name} ({context.Name}): {instances.Count} instances, {template.drawNodes.Length} draw nodes");
		}
	}
}
