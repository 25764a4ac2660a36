/*
 * Culling pass for a camera view. Its culling command buffer runs just before the camera's
 * G-buffer pass. Per render context it keeps an instantiated culling shader with the context's
 * keywords plus RENDER_PASS_CAMERA. The pass covers the camera's full near-to-far range, uses no
 * shadow cascade, and uses the camera's forward vector as the light direction for the
 * shadow-frustum calculation.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace ComputeRendering
{
    internal class RenderPass_Camera : RenderPass
    {
        private CameraCommandBufferTracker commandBufferTracker;
        private Dictionary<RenderContext, ComputeShader> cullingShaders = new Dictionary<RenderContext, ComputeShader>();
        public Camera camera { get; private set; }

        public RenderPass_Camera(Camera camera)
        {
            this.camera = camera;
            this.commandBufferTracker = new CameraCommandBufferTracker(camera);
            // Replaces the buffer the base constructor created, with a fixed name for this pass
            // type.
            this.cullingCommandBuffer = new CommandBuffer();
            this.cullingCommandBuffer.name = "ComputeRendering_RenderPass_Camera_Culling";
        }

        public override void RemoveAllCommandBuffers()
        {
            commandBufferTracker.removeAllCommandBuffers();
        }

        public override void render()
        {
            // Hooks the culling buffer in before the G-buffer pass, so the culled results exist
            // before deferred geometry is drawn.
            commandBufferTracker.addCommandBuffer(CameraEvent.BeforeGBuffer, cullingCommandBuffer);
        }

        public override Vector3 getLightDir()
        {
            return camera.transform.forward;
        }

        public override ComputeShader GetCullingShader(RenderContext context, ComputeShader baseCullingShader)
        {
            // Instantiating a copy keeps keyword changes off the shared base shader. One copy is
            // made per context on first request and reused after that.
            if (!cullingShaders.TryGetValue(context, out var cullingShader))
            {
                cullingShader = Object.Instantiate(baseCullingShader);
                foreach (var keyword in context.Keywords)
                {
                    cullingShader.EnableKeyword(keyword);
                }
                cullingShader.EnableKeyword("RENDER_PASS_CAMERA");
                cullingShaders[context] = cullingShader;
            }

            return cullingShader;
        }

        public override void getCascadeDistances(Camera camera, out float startDistance, out float endDistance, out int cascadeIdx)
        {
            startDistance = camera.nearClipPlane;
            endDistance = camera.farClipPlane;
            // -1 means no cascade, so UpdatePerFrameData uses an unlimited cascade radius.
            cascadeIdx = -1;
        }

        public override void renderShadows(List<RenderQueue> shadowRenderQueues)
        {
            base.renderShadows(shadowRenderQueues);
        }

        public override void Cleanup()
        {
            base.Cleanup();

            commandBufferTracker.removeAllCommandBuffers();

            foreach (var pair in cullingShaders)
            {
                // Object.Destroy is only usable in play mode. DestroyImmediate is required in edit
                // mode.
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
