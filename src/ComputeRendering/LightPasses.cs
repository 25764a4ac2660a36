/*
 * Holds a light together with its shadow render passes and the shadow state last seen for it.
 * GetLightShadowState classifies a light's shadows, returning the state and the number of cascades
 * for the current quality settings.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace ComputeRendering
{
	internal sealed class LightPasses
	{
		public enum ShadowState
		{
			Disabled,
			Directional_Cascades_1,
			Directional_Cascades_2,
			Directional_Cascades_4,
			Spot,
		}

		public Light light { get; private set; }
		public ShadowState lastShadowState { get; set; }
		public List<RenderPass_Shadows> renderPasses { get; private set; }

		public static ShadowState GetLightShadowState(Light light, out int numCascades)
		{
			// Disabled covers inactive or disabled lights and lights with shadows turned off, with
			// zero cascades. Spot lights report one cascade.
			if ((!light.isActiveAndEnabled || !light.enabled) || (light.shadows == LightShadows.None))
			{
				numCascades = 0;
				return ShadowState.Disabled;
			}

			var ltype = light.type;
			switch (ltype)
			{
				case LightType.Spot:
					numCascades = 1;
					return ShadowState.Spot;
				case LightType.Directional:
					// A cascade setting of 0 or 1 counts as one cascade; any value other than 0,
					// 1, 2 or 4 throws.
					if (QualitySettings.shadowCascades == 0 || QualitySettings.shadowCascades == 1)
					{
						numCascades = 1;
						return ShadowState.Directional_Cascades_1;
					}
					if (QualitySettings.shadowCascades == 2)
					{
						numCascades = 2;
						return ShadowState.Directional_Cascades_2;
					}
					if (QualitySettings.shadowCascades == 4)
					{
						numCascades = 4;
						return ShadowState.Directional_Cascades_4;
					}
					throw new System.Exception(string.Format("Unhandled shadow cascade amount: {0}", QualitySettings.shadowCascades));
			}
			// Shadow-casting lights of any type other than spot or directional reach here and
			// throw.
			throw new System.Exception(string.Format("Unhandled light type {0}.", light.type));
		}

		public LightPasses(Light light)
		{
			this.light = light;
			this.renderPasses = new List<RenderPass_Shadows>();
			this.lastShadowState = ShadowState.Disabled;
		}
	}
}
