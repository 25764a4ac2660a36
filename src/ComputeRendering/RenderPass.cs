/*
 * Base class for one rendering pass, either a camera view or a shadow-casting light. It records
 * GPU culling work into its own command buffer and fills a per-frame constant buffer that the
 * culling shader reads. The usual order within a frame is: UpdatePerFrameData computes camera, LOD
 * and shadow-frustum values; preRender clears the command buffer and queues the batch update;
 * CullContext appends the culling dispatches for each render context; and a subclass's render
 * attaches the buffer to Unity. Subclasses choose the culling shader variant, the light direction,
 * the cascade distances and where the command buffer is hooked in.
 */
using RENMETIX;
using RENMETIX.Profiling;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace ComputeRendering
{
    /// <summary>
    /// Subclasses fill in the abstract hooks. HasPreCulledThisFrame on a RenderContext is shared
    /// state between passes: the first pass to cull a context does the pre-cull work and later
    /// passes reuse it.
    /// </summary>
    internal abstract class RenderPass
    {
        private class Markers
        {
            /// <summary>
            /// Wraps the shadow-frustum calculation in UpdatePerFrameData so it appears as its own
            /// entry in profiler captures.
            /// </summary>
            public static readonly ProfilerMarker calculateShadowFrustumPlanes = new ProfilerMarker("calculateShadowFrustumPlanes");
        }
        /// <summary>
        /// Each pass has its own constant buffer. CullContext binds it under PER_FRAME_DATA_ID and
        /// UpdatePerFrameData writes it, so every pass culls with its own camera and light values.
        /// </summary>
        public ShaderConstantBuffer<RenderingSystem.PerFrameData> perFrameBuffer = new ShaderConstantBuffer<RenderingSystem.PerFrameData>("perFrameData");
        /// <summary>
        /// preRender clears this buffer and CullContext appends to it. The subclass's render or
        /// renderShadows hands it to a camera or light event. It is created here, but
        /// RenderPass_Camera replaces it in its own constructor.
        /// </summary>
        protected CommandBuffer cullingCommandBuffer = new CommandBuffer();
        /// <summary>
        /// One instance is reused for every UpdatePerFrameData call so its internal lists are not
        /// allocated again each frame.
        /// </summary>
        ShadowFrustum shadowFrustum = new ShadowFrustum();

        public RenderPass()
        {
            // The name includes the concrete type, for example
            // ComputeRendering_RenderPass_Shadows_Culling, so each pass's buffer can be told apart
            // in frame captures.
            cullingCommandBuffer.name = "ComputeRendering_" + GetType().Name + "_Culling";
        }

        public abstract void RemoveAllCommandBuffers();

        /// <summary>
        /// Must run before any CullContext call for this pass in a frame, because it clears
        /// everything recorded so far.
        /// </summary>
        public void preRender(ComputeShader updateBatchesShader, int updateBatchThreadCount, bool useGraphicsFenceForArgsClearing)
        {
            cullingCommandBuffer.Clear();
            // Resets the execution flags to None so the buffer is treated as a normal, non-async
            // command buffer.
            cullingCommandBuffer.SetExecutionFlags(CommandBufferExecutionFlags.None);

            // Kernel 0 of the batch-update shader runs with updateBatchThreadCount thread groups
            // in x and one group in y and z.
            cullingCommandBuffer.DispatchCompute(updateBatchesShader, 0, updateBatchThreadCount, 1, 1);

            // When enabled, a fence is created and then waited on right away, so later commands in
            // this buffer wait for the batch update to finish on the GPU.
            if (useGraphicsFenceForArgsClearing)
            {
                var gf = cullingCommandBuffer.CreateGraphicsFence(GraphicsFenceType.AsyncQueueSynchronisation, SynchronisationStageFlags.AllGPUOperations);
                cullingCommandBuffer.WaitOnAsyncGraphicsFence(gf, SynchronisationStageFlags.AllGPUOperations);
            }
        }

        /// <summary>
        /// Appends the culling dispatches for one context to cullingCommandBuffer. Call it after
        /// preRender. It can be called once for each context a pass draws.
        /// </summary>
        public void CullContext(ComputeShader baseCullingShader, RenderContext context, ComputeBuffer drawNodeBuffer, ComputeBuffer prototypeInstanceTransformBuffer, GraphicsBuffer indirectArgsBuffer, ComputeBuffer drawNodePostCullData, ComputeBuffer batchIdToBatchDataOffset,
            bool useGraphicsFenceForArgsClearing, OcclusionCullingSystem occlusionCullingSystem, bool enableOcclusionCulling, bool enableIndirectDispatch)
        {
            // The shader instance is cached per pass and per context, so buffers bound below stay
            // specific to this pass and context.
            var cullingShader = GetCullingShader(context, baseCullingShader);

            var numInstances = context.drawNodeInstanceBuffer.GetMaxAllocatedItemCount();
            // Example: with 1000 allocated instances and 64 threads per group, this gives
            // ceil(15.6) = 16 groups. A count of 0 gives 0 groups.
            var numThreadGroups = Mathf.CeilToInt((float)numInstances / RenderingSystem.COMPUTE_SHADER_THREAD_COUNT);

            // An empty context records nothing, adds no fence and leaves HasPreCulledThisFrame
            // unchanged.
            if (numThreadGroups == 0)
            {
                return;
            }

            // Reserves room for one pre-cull entry per instance and a single count slot. Later
            // kernels write into these.
            var drawNodePreCullBuffer = context.drawNodePreCullBuffer.Reserve(numInstances);
            var drawNodePreCullBufferCount = context.drawNodePreCullBufferCount.Reserve(1);
            var indirectPreCullArgsBuffer = context.drawNodePreCullIndirectArgsBuffer;

            // Kernels 0 to 3 run in sequence. On the first cull of a context this frame with
            // indirect dispatch on, all four run. With indirect dispatch off, kernels 0, 1 and 3
            // run. Once the context has been pre-culled this frame, only kernel 3 runs, reusing
            // the pre-cull results.
            for (var dispatchIdx = 0; dispatchIdx < 4; dispatchIdx++)
            {
                if (context.HasPreCulledThisFrame && dispatchIdx == 0) { continue; }
                if (context.HasPreCulledThisFrame && dispatchIdx == 1) { continue; }
                if ((context.HasPreCulledThisFrame || enableIndirectDispatch == false) && dispatchIdx == 2) { continue; }

                // Compute buffer bindings apply to one kernel at a time, so every buffer is bound
                // again for each dispatched kernel.
                cullingShader.SetBuffer(dispatchIdx, RenderingSystem.PROTOTYPE_INSTANCE_TRANSFORMS_ID, prototypeInstanceTransformBuffer);
                cullingShader.SetBuffer(dispatchIdx, RenderingSystem.DRAW_NODE_INSTANCES_ID, context.drawNodeInstanceBuffer.getBuffer());
                cullingShader.SetBuffer(dispatchIdx, RenderingSystem.DRAW_NODES_ID, drawNodeBuffer);
                cullingShader.SetBuffer(dispatchIdx, RenderingSystem.INDIRECT_ARGS_ID, indirectArgsBuffer);
                cullingShader.SetBuffer(dispatchIdx, RenderingSystem.DRAW_NODE_PRE_CULL_DATA_ID, drawNodePreCullBuffer);
                cullingShader.SetBuffer(dispatchIdx, RenderingSystem.DRAW_NODE_PRE_CULL_INDIRECT_ARGS_ID, indirectPreCullArgsBuffer);
                cullingShader.SetBuffer(dispatchIdx, RenderingSystem.DRAW_NODE_PRE_CULL_DATA_COUNT_ID, drawNodePreCullBufferCount);
                cullingShader.SetBuffer(dispatchIdx, RenderingSystem.DRAW_NODE_POST_CULL_DATA_ID, drawNodePostCullData);
                cullingShader.SetBuffer(dispatchIdx, RenderingSystem.BATCH_IDX_TO_BATCH_DATA_OFFSET, batchIdToBatchDataOffset);
                // A constant buffer binding is not per kernel, so this sets the same binding on
                // each pass through the loop.
                cullingShader.SetConstantBuffer(RenderingSystem.PER_FRAME_DATA_ID, (ComputeBuffer)perFrameBuffer, 0, ((ComputeBuffer)perFrameBuffer).stride);

                if (enableOcclusionCulling)
                {
                    occlusionCullingSystem.BindCommonShaderDataToShader(dispatchIdx, cullingShader);
                }

                // Kernels 0 and 2 run one thread group. Kernels 1 and 3 cover every instance with
                // numThreadGroups groups.
                var numThreadGroupsThisDispatch = dispatchIdx switch
                {
                    0 => 1,
                    2 => 1,
                    _ => numThreadGroups
                };

                cullingShader.SetInt(RenderingSystem.NUM_INSTANCES_ID, numInstances);

                // With indirect dispatch, kernel 3 takes its thread-group counts from
                // indirectPreCullArgsBuffer at byte offset 0, presumably filled by kernel 2.
                // Otherwise kernel 3 covers all instances directly.
                if (dispatchIdx == 3 && enableIndirectDispatch)
                {
                    cullingCommandBuffer.DispatchCompute(cullingShader, dispatchIdx, indirectPreCullArgsBuffer, 0);
                }
                else
                {
                    cullingCommandBuffer.DispatchCompute(cullingShader, dispatchIdx, numThreadGroupsThisDispatch, 1, 1);
                }
            }

            // Marks the context so that later passes culling it this frame skip kernels 0 to 2.
            context.HasPreCulledThisFrame = true;

            if (useGraphicsFenceForArgsClearing)
            {
                var gf = cullingCommandBuffer.CreateGraphicsFence(GraphicsFenceType.AsyncQueueSynchronisation, SynchronisationStageFlags.AllGPUOperations);
                cullingCommandBuffer.WaitOnAsyncGraphicsFence(gf, SynchronisationStageFlags.AllGPUOperations);
            }
        }

        /// <summary>
        /// Builds the per-frame constants for this pass's camera and light and writes them into
        /// perFrameBuffer, which CullContext binds.
        /// </summary>
        public void UpdatePerFrameData(Camera camera, Vector4[] frustumPlanes, float fadeOutRange, float crossFadeDistance, float maxDrawDistance, float lodDistanceMultiplier)
        {
            var cameraWorldPos = camera.transform.position;
            var cascadeIdx = -1;
            var lightDir = getLightDir();

            using (Markers.calculateShadowFrustumPlanes.Auto())
            {
                // The subclass supplies the depth range to cover and the cascade index, which is
                // -1 when no cascade applies. The shadow frustum is then clipped to that range.
                getCascadeDistances(camera, out var startDistance, out var endDistance, out cascadeIdx);
                shadowFrustum.updateShadowFrustumPlanes(camera, lightDir, startDistance, endDistance);
            }

            var tanHalfFieldOfView = Mathf.Tan((camera.fieldOfView * Mathf.Deg2Rad) * 0.5f);
            // Example: a 60° field of view gives tan(30°) ≈ 0.577, so the factor is 0.5 / 0.577 ≈
            // 0.866. This is stored, scaled by lodDistanceMultiplier, in lodParameters.z.
            var cameraToTanHalfFovFactor = 0.5f / tanHalfFieldOfView;

            // The returned list is ShadowFrustum's own list, so the padding below changes it. It
            // is cleared on the next update.
            var shadowFrustumPlanes = shadowFrustum.getShadowFrustumPlanes();
            // PerFrameData has exactly 13 shadow plane fields. A shorter list is padded with
            // copies of plane 0 so that every field can be filled. Only indices 0 to 12 are
            // copied.
            while (shadowFrustumPlanes.Count < 13)
            {
                shadowFrustumPlanes.Add(shadowFrustumPlanes[0]);
            }

            // Without a cascade index the squared radius stays at float.MaxValue. Its square root,
            // about 1.8e19, acts as an unlimited radius.
            var shadowCascadeSphereRadiusSqr = float.MaxValue;
            if (cascadeIdx >= 0)
            {
                // Cascades 0 to 3 take the x, y, z and w components of Unity's global squared
                // cascade split radii. Any other index keeps float.MaxValue.
                switch (cascadeIdx)
                {
                    case 0:
                        shadowCascadeSphereRadiusSqr = Shader.GetGlobalVector("unity_ShadowSplitSqRadii").x;
                        break;
                    case 1:
                        shadowCascadeSphereRadiusSqr = Shader.GetGlobalVector("unity_ShadowSplitSqRadii").y;
                        break;
                    case 2:
                        shadowCascadeSphereRadiusSqr = Shader.GetGlobalVector("unity_ShadowSplitSqRadii").z;
                        break;
                    case 3:
                        shadowCascadeSphereRadiusSqr = Shader.GetGlobalVector("unity_ShadowSplitSqRadii").w;
                        break;
                }
            }

            var shadowCascadeRadius = Mathf.Sqrt(shadowCascadeSphereRadiusSqr);

            // Packed layout: cameraPos.w holds the maximum draw distance. lodParameters holds the
            // fade-out range, half the cross-fade distance and the scaled FOV factor. The light
            // direction's w holds the cascade radius, and cascadeData.x holds the cascade index.
            var perFrameData = new RenderingSystem.PerFrameData
            {
                cameraPos = new Vector4(cameraWorldPos.x, cameraWorldPos.y, cameraWorldPos.z, maxDrawDistance),
                lodParameters = new Vector4(fadeOutRange, crossFadeDistance * 0.5f, cameraToTanHalfFovFactor * lodDistanceMultiplier, 0.0f),
                frustumPlane0 = frustumPlanes[0],
                frustumPlane1 = frustumPlanes[1],
                frustumPlane2 = frustumPlanes[2],
                frustumPlane3 = frustumPlanes[3],
                frustumPlane4 = frustumPlanes[4],
                frustumPlane5 = frustumPlanes[5],
                shadowFrustumPlane0 = PlaneToVector4(shadowFrustumPlanes[0]),
                shadowFrustumPlane1 = PlaneToVector4(shadowFrustumPlanes[1]),
                shadowFrustumPlane2 = PlaneToVector4(shadowFrustumPlanes[2]),
                shadowFrustumPlane3 = PlaneToVector4(shadowFrustumPlanes[3]),
                shadowFrustumPlane4 = PlaneToVector4(shadowFrustumPlanes[4]),
                shadowFrustumPlane5 = PlaneToVector4(shadowFrustumPlanes[5]),
                shadowFrustumPlane6 = PlaneToVector4(shadowFrustumPlanes[6]),
                shadowFrustumPlane7 = PlaneToVector4(shadowFrustumPlanes[7]),
                shadowFrustumPlane8 = PlaneToVector4(shadowFrustumPlanes[8]),
                shadowFrustumPlane9 = PlaneToVector4(shadowFrustumPlanes[9]),
                shadowFrustumPlane10 = PlaneToVector4(shadowFrustumPlanes[10]),
                shadowFrustumPlane11 = PlaneToVector4(shadowFrustumPlanes[11]),
                shadowFrustumPlane12 = PlaneToVector4(shadowFrustumPlanes[12]),
                lightDirectionAndCascadeSphereRadius = new Vector4(lightDir.x, lightDir.y, lightDir.z, shadowCascadeRadius),
                cascadeData = new Vector4Int(cascadeIdx, 0, 0, 0)
            };
            perFrameBuffer.SetData(perFrameData);
        }

        /// <summary>
        /// Subclasses return a per-context culling shader with their pass keyword enabled, attach
        /// command buffers in render, and supply the light direction and the cascade range.
        /// </summary>
        public abstract ComputeShader GetCullingShader(RenderContext context, ComputeShader baseCullingShader);
        public abstract void render();
        public abstract Vector3 getLightDir();
        public abstract void getCascadeDistances(Camera camera, out float startDistance, out float endDistance, out int cascadeIdx);

        public virtual void renderShadows(List<RenderQueue> shadowRenderQueues) { }
        public virtual void Cleanup()
        {
            perFrameBuffer.Cleanup();
        }

        /// <summary>
        /// Packs the plane as normal in xyz and distance in w, matching Unity's Plane form
        /// dot(normal, p) + distance.
        /// </summary>
        private static Vector4 PlaneToVector4(Plane plane)
        {
            return new Vector4(plane.normal.x, plane.normal.y, plane.normal.z, plane.distance);
        }

        /// <summary>
        /// Shows the pass type and its computed start and end distances and cascade index for the
        /// given camera, indented under the type name.
        /// </summary>
        public void drawEditor(Camera camera, EditorGUI gui)
        {
            gui.Text(GetType().Name);

            using (var indent = gui.AutoIndent(1))
            {
                getCascadeDistances(camera, out var startDistance, out var endDistance, out var cascadeIdx);
                gui.Text($"Start Distance: {startDistance}, End Distance: {endDistance}, Shadow Cascade Idx: {cascadeIdx}");
            }
        }
    }
}
