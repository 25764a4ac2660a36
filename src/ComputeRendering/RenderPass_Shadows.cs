/*
 * Culling pass for one shadow-casting light, either one cascade of a directional light or a
 * spotlight. The constructor maps the light type and cascade index to the ShadowMapPass its
 * command buffers are tied to. render hooks the culling buffer in before shadow map rendering, and
 * renderShadows hooks in each render queue's shadow buffer after it. Per render context it caches
 * a culling shader instance with a directional or spotlight keyword. The cascade range runs from
 * the camera's near plane to the shadow distance for directional lights, or to the light's range
 * for spotlights.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace ComputeRendering
{
    internal sealed class RenderPass_Shadows : RenderPass
    {
        public Light light { get; private set; }

        /// <summary>
        /// Sized to max(shadowCascades, 1) + 1 entries. For example, 4 cascades give 5 entries, and
        /// 0 cascades give 2.
        /// </summary>
        private float[] cascadeSplits;
        private LightCommandBufferTracker commandBufferTracker;
        private Dictionary<RenderContext, ComputeShader> cullingShaders = new Dictionary<RenderContext, ComputeShader>();
        private ShadowMapPass shadowMapPass;
        /// <summary>
        /// Copied into the out parameter of getCascadeDistances only when the quality settings use
        /// more than one cascade.
        /// </summary>
        private int cascadeIdx;

        /// <summary>
        /// Directional lights accept cascade indices 0 to 3, and any other index throws. Spotlights
        /// ignore the index. Light types other than directional and spot throw.
        /// </summary>
        public RenderPass_Shadows(Light light, int cascadeIdx)
        {
            this.light = light;
            this.cascadeIdx = cascadeIdx;
            if (light.type == LightType.Directional)
            {
                if (cascadeIdx == 0)
                {
                    shadowMapPass = ShadowMapPass.DirectionalCascade0;
                }
                else if (cascadeIdx == 1)
                {
                    shadowMapPass = ShadowMapPass.DirectionalCascade1;
                }
                else if (cascadeIdx == 2)
                {
                    shadowMapPass = ShadowMapPass.DirectionalCascade2;
                }
                else if (cascadeIdx == 3)
                {
                    shadowMapPass = ShadowMapPass.DirectionalCascade3;
                }
                else
                {
                    throw new System.Exception(string.Format("Unhandled cascade idx: {0}", cascadeIdx));
                }
            }
            else if (light.type == LightType.Spot)
            {
                shadowMapPass = ShadowMapPass.Spotlight;
            }
            else
            {
                throw new System.Exception(string.Format("Unhandled light type: {0}", light.type));
            }

            // Tracks the command buffers added to this light so RemoveAllCommandBuffers and
            // Cleanup can detach them.
            commandBufferTracker = new LightCommandBufferTracker(light);

            // + 1 because we need the result for the last cascade split, as well
            cascadeSplits = new float[System.Math.Max(QualitySettings.shadowCascades, 1) + 1];
        }

        public override void RemoveAllCommandBuffers()
        {
            commandBufferTracker.removeAllCommandBuffers();
        }

        /// <summary>
        /// For directional lights the buffer is tied to this pass's cascade, so it runs only before
        /// that cascade's shadow map pass. Spotlights use the plain BeforeShadowMap event. Other
        /// types only log an error.
        /// </summary>
        public override void render()
        {
            if (light.type == LightType.Directional)
            {
                commandBufferTracker.addCommandBuffer(LightEvent.BeforeShadowMapPass, cullingCommandBuffer, shadowMapPass);
            }
            else if (light.type == LightType.Spot)
            {
                commandBufferTracker.addCommandBuffer(LightEvent.BeforeShadowMap, cullingCommandBuffer);
            }
            else
            {
                Debug.LogError(string.Format("Unhandled light type: {0}", light.type));
            }
        }

        public override Vector3 getLightDir()
        {
            return light.transform.forward;
        }

        /// <summary>
        /// Caches one shader copy per context, with the context's keywords and a keyword for the
        /// light type. An unsupported light type throws the first time the shader is requested.
        /// </summary>
        public override ComputeShader GetCullingShader(RenderContext context, ComputeShader baseCullingShader)
        {
            if (!cullingShaders.TryGetValue(context, out var cullingShader))
            {
                cullingShader = Object.Instantiate(baseCullingShader);
                foreach (var keyword in context.Keywords)
                {
                    cullingShader.EnableKeyword(keyword);
                }

                switch (light.type)
                {
                    case LightType.Directional:
                        cullingShader.EnableKeyword("RENDER_PASS_SHADOWS_DIRECTIONAL");
                        break;
                    case LightType.Spot:
                        cullingShader.EnableKeyword("RENDER_PASS_SHADOWS_SPOT_LIGHT");
                        break;
                    default:
                        throw new System.Exception(string.Format("Unhandled light type: {0}", light.type));
                }

                cullingShaders[context] = cullingShader;
            }

            return cullingShader;
        }

        /// <summary>
        /// Example for a directional light: a near plane of 0.3, a shadow distance of 150 and a far
        /// plane of 1000 give the range 0.3 to 150.3. With one cascade the index stays -1, so the
        /// cascade radius is unlimited.
        /// </summary>
        public override void getCascadeDistances(Camera camera, out float startDistance, out float endDistance, out int cascadeIdx)
        {
            cascadeIdx = -1;
            switch (light.type)
            {
                case LightType.Directional:
                    startDistance = camera.nearClipPlane;
                    endDistance = Mathf.Min(QualitySettings.shadowDistance + camera.nearClipPlane, camera.farClipPlane);
                    if (QualitySettings.shadowCascades > 1)
                    {
                        cascadeIdx = this.cascadeIdx;
                    }
                    break;
                case LightType.Spot:
                    startDistance = camera.nearClipPlane;
                    // The spotlight range is capped by the camera's far plane. Spotlights always
                    // report cascade -1.
                    endDistance = Mathf.Min(light.range + camera.nearClipPlane, camera.farClipPlane);
                    break;
                default:
                    throw new System.Exception(string.Format("Unhandled light type: {0}", light.type));
            }
        }

        /// <summary>
        /// Each render queue's shadow buffer is attached after the matching shadow map pass, in
        /// list order.
        /// </summary>
        public override void renderShadows(List<RenderQueue> shadowRenderQueues)
        {
            base.renderShadows(shadowRenderQueues);

            foreach (var renderQueue in shadowRenderQueues)
            {
                if (light.type == LightType.Directional)
                {
                    commandBufferTracker.addCommandBuffer(LightEvent.AfterShadowMapPass, renderQueue.ShadowCommandBuffer, shadowMapPass);
                }
                else if (light.type == LightType.Spot)
                {
                    commandBufferTracker.addCommandBuffer(LightEvent.AfterShadowMap, renderQueue.ShadowCommandBuffer);
                }
                else
                {
                    Debug.LogError(string.Format("Unhandled light type: {0}", light.type));
                }
            }
        }

        /// <summary>
        /// Detaches every tracked buffer, then destroys the cached shader copies in the way that
        /// suits play mode or edit mode.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
            commandBufferTracker.removeAllCommandBuffers();

            foreach (var pair in cullingShaders)
            {
                if (Application.isPlaying)
                {
                    Object.Destroy(pair.Value);
                }
                else
                {
                    Object.DestroyImmediate(pair.Value);
                }
            }
        }
    }
}
