// Stand-in for the engine's lights, probes, wind zones and the render and quality settings: nothing is lit, the settings are kept.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public sealed class Light : Behaviour
	{
		readonly Dictionary<LightEvent, List<CommandBuffer>> commandBuffers = new Dictionary<LightEvent, List<CommandBuffer>>();

		[field: SerializeField] public LightType type { get; set; } = LightType.Point;
		[field: SerializeField] public Color color { get; set; } = Color.white;
		[field: SerializeField] public float intensity { get; set; } = 1f;
		[field: SerializeField] public float range { get; set; } = 10f;
		[field: SerializeField] public LightShadows shadows { get; set; }

		public void AddCommandBuffer(LightEvent evt, CommandBuffer buffer)
		{
			if (!commandBuffers.TryGetValue(evt, out var list))
				commandBuffers[evt] = list = new List<CommandBuffer>();
			list.Add(buffer);
		}

		/// <summary>
		/// The shadow pass mask is dropped in this stub, unlike Unity, which runs the buffer only
		/// in the shadow passes that the mask selects.
		/// </summary>
		public void AddCommandBuffer(LightEvent evt, CommandBuffer buffer, ShadowMapPass shadowPassMask) => AddCommandBuffer(evt, buffer);

		public void RemoveCommandBuffer(LightEvent evt, CommandBuffer buffer)
		{
			if (commandBuffers.TryGetValue(evt, out var list))
				list.Remove(buffer);
		}

		public void RemoveAllCommandBuffers() => commandBuffers.Clear();
	}

	public sealed class ReflectionProbe : Behaviour
	{
		[field: SerializeField] public float farClipPlane { get; set; } = 1000f;
	}

	public sealed class WindZone : Component
	{
		[field: SerializeField] public float windMain { get; set; } = 1f;
	}

	public sealed class RenderSettings : Object
	{
		public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
		public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
		public static float fogDensity { get; set; } = 0.01f;
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; } = 300f;
		public static Color ambientLight { get; set; }
		public static Color ambientSkyColor { get; set; }
		public static Color ambientEquatorColor { get; set; }
		public static Color ambientGroundColor { get; set; }
		public static Material skybox { get; set; }
	}

	public sealed class QualitySettings : Object
	{
		public static float shadowDistance { get; set; } = 150f;
		public static int shadowCascades { get; set; } = 4;
		public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
		public static ShadowResolution shadowResolution { get; set; } = ShadowResolution.High;
		public static float lodBias { get; set; } = 1f;
		public static int vSyncCount { get; set; } = 1;
		public static int masterTextureLimit { get; set; }
		public static float streamingMipmapsMemoryBudget { get; set; } = 512f;
		public static bool softParticles { get; set; }
	}
}
