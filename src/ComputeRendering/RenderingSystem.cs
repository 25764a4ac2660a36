/*
 * Runs a GPU-driven renderer once per late update, using the batches, prototypes and contexts
 * registered with it. Each frame it lays out where each batch's instances start in the shared
 * instance data and uploads the CPU-side buffers. It can optionally sort batches on the GPU and
 * rebuilds shadow passes for lights whose shadow state changed. It then issues indirect draws per
 * batch, with base-pass draws through Graphics and shadow draws recorded into per-render-queue
 * command buffers. Finally, each active render pass runs preRender, per-frame data, per-context
 * culling and rendering in that order. The indirect args, post-cull and offset buffers are shared
 * by sorting, drawing and culling, so they are uploaded or reserved before any of those steps use
 * them.
 */
using RENMETIX;
using C3.Profiling;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;
using UnityEngine;
using UnityEngine.Profiling;
using UnityEngine.Rendering;

namespace ComputeRendering
{

    /// <summary>
    /// Owns the prototypes, contexts, lights, batches and the shared GPU buffers, and drives them
    /// each frame; the public and private flags below switch individual stages of that frame on or
    /// off.
    /// </summary>
    public sealed class RenderingSystem : RENMETIX.SystemManager.System
    {

        ////////////   DEBUG VARIABLE   ////////////

        public bool enableSystem = true;
        /// <summary>
        /// Gates only the per-batch draw loop; render passes still run preRender, culling and
        /// render when this is false.
        /// </summary>
        public bool enableRendering = true;
        /// <summary>
        /// When false, no base-pass draws are submitted, but shadow draws into render queue command
        /// buffers can still be recorded.
        /// </summary>
        public bool enableBasePass = true;
        public bool enableShadows = true;


        /// <summary>
        /// When true, the frame is skipped until OcclusionCullingSystem reports ready; the flag is
        /// also forwarded to each CullContext call.
        /// </summary>
        private bool enableOcclusionCulling;

        /// <summary>
        /// Forwarded unchanged to every CullContext call.
        /// </summary>
        public bool enableIndirectDispatch;
        public bool enableProfiling;
        /// <summary>
        /// When true, base-pass draws keep the Off shadow casting mode set in renderParams and
        /// shadows are recorded into render queue command buffers instead; when false, each
        /// base-pass draw takes the batch's own shadow casting mode.
        /// </summary>
        public bool useSeparateShadowPass;

        /// <summary>
        /// When true, batchSortShader kernel 0 is dispatched with one thread group per batch before
        /// drawing.
        /// </summary>
        private bool enableSorting;

        /// <summary>
        /// Pushed to the global keyword only when its editor checkbox reports a change.
        /// </summary>
        private bool enableLodDebugTint;
        /// <summary>
        /// Forwarded to both preRender and CullContext for every render pass.
        /// </summary>
        private bool useGraphicsFenceForArgsClearing;

        /// <summary>
        /// Gates binding the batch update buffer, indirect args, offset buffer and batch count onto
        /// kernel 0 of updateBatchesShader.
        /// </summary>
        public bool enableBatchUpdate = true;
        /// <summary>
        /// Each LOD flag skips batches whose lodIdx matches; batches with lodIdx above 2 are always
        /// drawn.
        /// </summary>
        public bool enableLOD0 = true;
        public bool enableLOD1 = true;
        public bool enableLOD2 = true;

        private GlobalKeyword enableLodDebugTintKeyword = GlobalKeyword.Create("_ENABLE_LOD_DEBUG_TINT");

        /// <summary>
        /// When set, a CPU-synchronisation fence is issued and the number of frames until it passes
        /// is stored in bufferLifetimeInFrames for display.
        /// </summary>
        public bool queryBufferLifetimeUsingGraphicsFence;
        private GraphicsFence fence;
        private int bufferLifetimeInFrames;

        /// <summary>
        /// When true, UpdatePerFrameData is skipped, so passes keep culling with the last camera
        /// data they received.
        /// </summary>
        public bool freezeCamera;
        public bool useSimpleBatchMaterialForBasePass;
        public bool useSimpleBatchMaterialForShadowPass;

        /// <summary>
        /// Loaded in OnAddedToWorld; the frame handler, CreatePrototype and CreateContext all read
        /// it, so OnAddedToWorld must run before any of them.
        /// </summary>
        private ComputeRenderingTuning tuning;

        /// <summary>
        /// Reset at the start of each draw loop. Draw calls count base-pass and shadow draws, while
        /// instanceCount counts only base-pass instances.
        /// </summary>
        private int numberOfDrawCalls;
        private int instanceCount;

        private bool drawShadowFrustumCorners;
        private bool drawShadowFrustumEdges;
        private bool drawShadowFrustumViewPlanes;
        private bool drawShadowFrustumShadowPlanes;

        /// <summary>
        /// -1 means no fence is outstanding; otherwise it holds the frame the current fence was
        /// created on.
        /// </summary>
        private int fenceIssuedFrame = -1;
        /// <summary>
        /// Passed into UpdatePerFrameData together with maxDrawDistance and fadeOutRange.
        /// </summary>
        private float lodDistanceMultiplier = 1.0f;
        ////////////  DEBUG VARIABLE  ////////////

        public static int NUM_RING_BUFFERS = 5;
        public const int BUFFERS_INITIAL_CAPACITY = 32;
        public const int BATCHES_INITIAL_CAPACITY = 4096;


        /// <summary>
        /// Divisor for the thread-group count handed to preRender; for example, 130 batches gives
        /// ceil(130 / 64) = 3 groups.
        /// </summary>
        public static int COMPUTE_SHADER_THREAD_COUNT = 64;


        /// <summary>
        /// Shader property IDs resolved once through Shader.PropertyToID and reused for every
        /// SetBuffer, SetInt and material call.
        /// </summary>
        public static int PROTOTYPE_INSTANCE_TRANSFORMS_ID = Shader.PropertyToID("prototypeInstanceTransforms");
        public static int DRAW_NODE_INSTANCES_ID = Shader.PropertyToID("drawNodeInstances");
        public static int DRAW_NODES_ID = Shader.PropertyToID("drawNodes");
        public static int INDIRECT_ARGS_ID = Shader.PropertyToID("indirectArgs");
        public static int BATCH_UPDATES_ID = Shader.PropertyToID("batchUpdates");
        public static int NUM_BATCHES_ID = Shader.PropertyToID("numBatches");
        public static int NUM_INSTANCES_ID = Shader.PropertyToID("numInstances");

        public static int PER_FRAME_DATA_ID = Shader.PropertyToID("perFrameData");

        public static int DRAW_NODE_PRE_CULL_DATA_ID = Shader.PropertyToID("drawNodePreCullData");
        public static int DRAW_NODE_PRE_CULL_INDIRECT_ARGS_ID = Shader.PropertyToID("drawNodePreCullIndirectArgs");
        public static int DRAW_NODE_PRE_CULL_DATA_COUNT_ID = Shader.PropertyToID("drawNodePreCullDataCount");

        public static int DRAW_NODE_POST_CULL_DATA_ID = Shader.PropertyToID("drawNodePostCullData");

        public static int MATRICES_OFFSET_ID = Shader.PropertyToID("matricesOffset");


        public static int BATCH_IDX_TO_BATCH_DATA_OFFSET = Shader.PropertyToID("batchIdxToBatchDataOffset");
        public static int BATCH_IDX_ID = Shader.PropertyToID("batchIdx");
        public static int BATCH_DATA_OFFSET_ID = Shader.PropertyToID("batchDataOffset");


        /// <summary>
        /// Holds the camera position, LOD parameters, six view-frustum planes, up to
        /// MAX_NUM_SHADOW_FRUSTUM_PLANES shadow planes, and light/cascade data as one named field
        /// per value rather than arrays; field order and count define its memory layout.
        /// </summary>
        public struct PerFrameData
        {

            /// <summary>
            /// Matches the thirteen shadowFrustumPlane fields below.
            /// </summary>
            public const int MAX_NUM_SHADOW_FRUSTUM_PLANES = 13;

            public Vector4 cameraPos;
            public Vector4 lodParameters;

            public Vector4 frustumPlane0;
            public Vector4 frustumPlane1;
            public Vector4 frustumPlane2;
            public Vector4 frustumPlane3;
            public Vector4 frustumPlane4;
            public Vector4 frustumPlane5;

            public Vector4 shadowFrustumPlane0;
            public Vector4 shadowFrustumPlane1;
            public Vector4 shadowFrustumPlane2;
            public Vector4 shadowFrustumPlane3;
            public Vector4 shadowFrustumPlane4;
            public Vector4 shadowFrustumPlane5;
            public Vector4 shadowFrustumPlane6;
            public Vector4 shadowFrustumPlane7;
            public Vector4 shadowFrustumPlane8;
            public Vector4 shadowFrustumPlane9;
            public Vector4 shadowFrustumPlane10;
            public Vector4 shadowFrustumPlane11;
            public Vector4 shadowFrustumPlane12;

            public Vector4 lightDirectionAndCascadeSphereRadius;
            public Vector4Int cascadeData;
        }

        /// <summary>
        /// Static profiler markers created once for the type and shared by every instance.
        /// </summary>
        private class Markers
        {
            public static readonly ProfilerMarker SortBatches = new("SortBatches");
            public static readonly ProfilerMarker UpdateBuffers = new("UpdateBuffers");
            public static readonly ProfilerMarker UpdateBatches = new("UpdateBatches");
            public static readonly ProfilerMarker DrawBatches = new("DrawBatches");
            public static readonly ProfilerMarker UpdatePerFrameBuffer = new("UpdatePerFrameBuffer");
            public static readonly ProfilerMarker UpdateDirtyPrototypes = new("UpdateDirtyPrototypes");
            public static readonly ProfilerMarker UpdateBufferPools = new("UpdateBufferPools");
            public static readonly ProfilerMarker CreateCommandBuffers = new("CreateCommandBuffers");
        }

        /// <summary>
        /// Default values, overridden through SetDrawDistance and SetFadeOutRange; both reach the
        /// GPU only through UpdatePerFrameData.
        /// </summary>
        private float maxDrawDistance = 100.0f;

        private float fadeOutRange = 5.0f;


        private List<Prototype> prototypes = new List<Prototype>();
        private List<RenderContext> contexts = new List<RenderContext>();

        /// <summary>
        /// Created in OnAddedToWorld rather than here because it needs the patch shader from
        /// tuning.
        /// </summary>
        public ComputePatchableArray<PrototypeInstanceTransformData> prototypeInstanceTransformBuffer;

        /// <summary>
        /// Reused every frame; each gets the post-cull buffer returned by this frame's Reserve
        /// before any draw uses it.
        /// </summary>
        private MaterialPropertyBlock basePassPropertyBlock = new MaterialPropertyBlock();
        private MaterialPropertyBlock shadowPassPropertyBlock = new MaterialPropertyBlock();

        /// <summary>
        /// Consulted only when a light's shadow passes are rebuilt after its shadow state changes,
        /// so toggling a cascade has no effect until the next change.
        /// </summary>
        private bool isCascade0Enabled = true;
        private bool isCascade1Enabled = true;
        private bool isCascade2Enabled = true;
        private bool isCascade3Enabled = true;

        /// <summary>
        /// Its Count is used everywhere as the number of live batches, and slots 0..Count-1 of
        /// batches are iterated, so batch indices must stay dense from zero.
        /// </summary>
        public Dictionary<ulong, int> batchIdToBatchIdx = new(BATCHES_INITIAL_CAPACITY);
        public Dictionary<int, ushort> meshIdToMeshIdx = new();
        /// <summary>
        /// Indexed by batch index; the batch index also selects that batch's entry in
        /// indirectArgsBuffer.
        /// </summary>
        public RenderingBatch[] batches = new RenderingBatch[BATCHES_INITIAL_CAPACITY];

        /// <summary>
        /// Shared GPU buffers. indirectArgsBuffer holds one args entry per batch index,
        /// batchUpdateBuffer receives each batch's instance offset every frame, and the two
        /// ComputeGPUBuffers are reserved per frame: one sized to the batch count, the other to the
        /// summed context capacities.
        /// </summary>
        public ComputeArray<DrawNodeData> drawNodeBuffer = new(ComputeBufferType.Structured, ComputeBufferMode.Immutable, BUFFERS_INITIAL_CAPACITY);
        public GraphicsBufferArray<GraphicsBuffer.IndirectDrawIndexedArgs> indirectArgsBuffer = new(GraphicsBuffer.Target.IndirectArguments, BATCHES_INITIAL_CAPACITY);
        public ComputeMultiBufferedBuffer<BatchUpdateData> batchUpdateBuffer = new(NUM_RING_BUFFERS, BUFFERS_INITIAL_CAPACITY);
        public ComputeGPUBuffer<Vector4Int> batchIdxToBatchDataOffsetBuffer = new(ComputeBufferType.Structured);
        public ComputeGPUBuffer<DrawNodePostCullData> drawNodePostCullBuffer = new(ComputeBufferType.Structured);

        /// <summary>
        /// Each entry pairs a registered light with its current shadow render passes and the shadow
        /// state they were built for.
        /// </summary>
        private List<LightPasses> lights = new List<LightPasses>();

        /// <summary>
        /// Holds the camera pass plus one shadow pass per built cascade; every entry runs
        /// preRender, cull and render each frame.
        /// </summary>
        private List<RenderPass> activeRenderPasses = new List<RenderPass>();

        /// <summary>
        /// Created lazily on the first rendered frame and replaced when the frustum system reports
        /// a different camera.
        /// </summary>
        private RenderPass_Camera cameraRenderPass;


        public List<DrawNodeHierarchyEntry> prototypeDrawNodeHierarchyEntries = new();

        /// <summary>
        /// Lookup by render queue number; sortedRenderQueues holds the same queues kept in
        /// ascending order by GetOrCreateRenderQueue.
        /// </summary>
        private Dictionary<int, RenderQueue> renderQueues = new Dictionary<int, RenderQueue>();

        private List<RenderQueue> sortedRenderQueues = new List<RenderQueue>();

        /// <summary>
        /// Only stores flags; buffers that need tuning are created later in OnAddedToWorld.
        /// </summary>
        public RenderingSystem(bool enableOcclusionCulling, bool enableProfiling = false)
        {
            this.enableOcclusionCulling = enableOcclusionCulling;
            this.enableProfiling = enableProfiling;
        }

        /// <summary>
        /// Requires a ComputeRenderingTuning asset at that Resources path, since every later step
        /// reads tuning.
        /// </summary>
        public override void OnAddedToWorld()
        {
            tuning = Resources.Load<ComputeRenderingTuning>("ComputeRenderingTuning");

            // Sets Unity's native leak detection mode for the whole process, not just for this
            // system.
            Unity.Collections.NativeLeakDetection.Mode = tuning.leakDetectionMode;

            prototypeInstanceTransformBuffer = new(tuning.patchPrototypeInstanceTransformShader, ComputeBufferType.Structured, ComputeBufferMode.Immutable, BUFFERS_INITIAL_CAPACITY);
        }

        /// <summary>
        /// Releases the render passes first, then prototypes, contexts and batches, and finally the
        /// shared GPU buffers.
        /// </summary>
        public override void OnRemovedFromWorld()
        {
            cameraRenderPass?.Cleanup();
            foreach (LightPasses lightPass in lights)
            {
                foreach (RenderPass_Shadows pass in lightPass.renderPasses)
                {
                    pass.Cleanup();
                }
            }
            foreach (Prototype prototype in prototypes)
            {
                prototype.Cleanup();
            }
            prototypes.Clear();
            foreach (var context in contexts)
            {
                context.Cleanup();
            }
            // Only slots 0..Count-1 are treated as live batches, so only those get Cleanup.
            int numBatches = batchIdToBatchIdx.Count;
            for (int i = 0; i < numBatches; i++)
            {
                batches[i].Cleanup();
            }
            prototypeInstanceTransformBuffer.Cleanup();
            drawNodeBuffer.Cleanup();
            indirectArgsBuffer.Cleanup();
            batchUpdateBuffer.Cleanup();
            batchIdxToBatchDataOffsetBuffer.Cleanup();
            drawNodePostCullBuffer.Cleanup();
        }

        /// <summary>
        /// The prototype receives this system, its context and tuning; it is tracked here for
        /// editor display, Clear and cleanup.
        /// </summary>
        public Prototype CreatePrototype(PrototypeTemplate template, RenderContext context)
        {
            var prototype = new Prototype(this, template, context, tuning);
            prototypes.Add(prototype);
            return prototype;
        }

        /// <summary>
        /// Contexts are never removed from the list; Clear empties them but keeps them registered.
        /// </summary>
        public RenderContext CreateContext(string name, params string[] keywords)
        {
            var context = new RenderContext(tuning, name, keywords);
            contexts.Add(context);
            return context;
        }

        /// <summary>
        /// Resets to an empty scene. Render passes and lights are dropped, so lights must be
        /// registered again, while contexts and render queues stay. Emptying batchIdToBatchIdx
        /// makes the frame handler return early until batches are added again.
        /// </summary>
        public void Clear()
        {
            cameraRenderPass?.Cleanup();
            cameraRenderPass = null;
            activeRenderPasses.Clear();
            foreach (LightPasses lightPass in lights)
            {
                lightPass.lastShadowState = LightPasses.ShadowState.Disabled;
                foreach (RenderPass_Shadows pass in lightPass.renderPasses)
                {
                    pass.Cleanup();
                }
            }
            lights.Clear();
            batchIdToBatchIdx.Clear();
            prototypeInstanceTransformBuffer.Clear();
            drawNodeBuffer.Clear();
            indirectArgsBuffer.clear();
            foreach (Prototype prototype in prototypes)
            {
                prototype.Clear();
            }
            prototypes.Clear();
            foreach (var context in contexts)
            {
                context.Clear();
            }
        }


        /// <summary>
        /// Per-frame entry point. It returns early, in order, when the system is disabled,
        /// occlusion culling is enabled but not ready, there is no camera, there are no batches, or
        /// no context has allocated items.
        /// </summary>
        [EventHandler]
        void Handle(RENMETIX.OnLateUpdate _)
        {
            if (!enableSystem)
                return;

            // Fetched even when occlusion culling is off because it is passed to every CullContext
            // call.
            OcclusionCullingSystem occlusionCullingSystem = World.Systems.Get<OcclusionCullingSystem>();
            
            if (enableOcclusionCulling)
            {
                if (!occlusionCullingSystem.IsReady())
                {
                    return;
                }
            }

            CameraFrustumSystem cameraFrustumSystem = World.Systems.Get<CameraFrustumSystem>();
            Camera camera = cameraFrustumSystem.getCamera();
            if (camera == null)
                return;

            int numBatches = batchIdToBatchIdx.Count;
            if (numBatches == 0)
                return;

            // Only allocated item counts are checked here; a context turned off through IsEnabled
            // still keeps the frame running and is skipped later during culling.
            bool isAnyContextEnabled = false;
            foreach (var context in contexts)
            {
                if (context.GetAllocatedItemCount() != 0)
                {
                    isAnyContextEnabled = true;
                    break;
                }
            }
            if (!isAnyContextEnabled)
                return;

            // Replacing the pass cleans up and removes the old one first, so activeRenderPasses
            // never holds two camera passes.
            if (cameraRenderPass == null)
            {
                cameraRenderPass = new(camera);
                activeRenderPasses.Add(cameraRenderPass);
            }
            else if (cameraRenderPass.camera != camera)
            {
                cameraRenderPass.Cleanup();
                activeRenderPasses.Remove(cameraRenderPass);
                cameraRenderPass = new(camera);
                activeRenderPasses.Add(cameraRenderPass);
            }

            // Passed as the Bounds size, not its extents, so each batch's box spans farClipPlane
            // on every axis around cameraPosition + cameraForward * boundsOffset; with a 1000 far
            // plane the box reaches 500 each way from that centre.
            Vector3 extents = new(camera.farClipPlane, camera.farClipPlane, camera.farClipPlane);
            Vector3 cameraPosition = camera.transform.position;
            Vector3 cameraForward = camera.transform.forward;

            bool isShadowEnabled = QualitySettings.shadows != ShadowQuality.Disable && enableShadows;


            // Exclusive prefix sum of instance counts gives each batch its start in the shared
            // instance data; for example, counts 3, 0, 5 give offsets 0, 3, 3. The offset is
            // stored on the batch and in the update buffer.
            Markers.UpdateBuffers.Begin();
            int instanceBufferCapacity = 0;
            NativeArray<BatchUpdateData> _batchUpdates = batchUpdateBuffer.BeginWrite(numBatches);
            for (int i = 0; i < numBatches; i++)
            {
                ref RenderingBatch batch = ref batches[i];
                batch.batchDataOffset = instanceBufferCapacity;
                _batchUpdates[i] = new BatchUpdateData()
                {
                    batchDataOffset = instanceBufferCapacity,
                };
                instanceBufferCapacity += batch.instanceCount;
            }
            // EndWrite gets the same count as BeginWrite, so the uploaded buffer covers exactly
            // the batches written above.
            ComputeBuffer batchUpdatesBuffer = batchUpdateBuffer.EndWrite(numBatches);

            // Capacities are read after each context's Update, so the post-cull buffer reserved
            // below is sized for this frame's contexts.
            int drawNodePostCullDataCount = 0;
            foreach (RenderContext context in contexts)
            {
                context.Update();
                drawNodePostCullDataCount += context.GetCapacity();
            }
            // All CPU-side buffers are uploaded before any shader is bound to them or dispatched
            // this frame.
            prototypeInstanceTransformBuffer.Update();
            drawNodeBuffer.UpdateGpuBuffer();
            indirectArgsBuffer.update();
            ComputeBuffer batchIdxToBatchDataOffsetBuffer = this.batchIdxToBatchDataOffsetBuffer.Reserve(numBatches);

            if (enableBatchUpdate)
            {
                tuning.updateBatchesShader.SetBuffer(0, BATCH_UPDATES_ID, batchUpdatesBuffer);
                tuning.updateBatchesShader.SetBuffer(0, INDIRECT_ARGS_ID, indirectArgsBuffer.getBuffer());
                tuning.updateBatchesShader.SetBuffer(0, BATCH_IDX_TO_BATCH_DATA_OFFSET, batchIdxToBatchDataOffsetBuffer);
                tuning.updateBatchesShader.SetInt(NUM_BATCHES_ID, numBatches);
            }
            // The fence is created after the uploads and bindings and before the sort and culling
            // dispatches are issued.
            UpdateGraphicsFence();

            ComputeBuffer drawNodePostCullBuffer = this.drawNodePostCullBuffer.Reserve(drawNodePostCullDataCount);
            Markers.UpdateBuffers.End();

            if (enableSorting)
            {
                using (Markers.SortBatches.Auto())
                {
                    tuning.batchSortShader.SetBuffer(0, INDIRECT_ARGS_ID, indirectArgsBuffer.getBuffer());
                    tuning.batchSortShader.SetBuffer(0, DRAW_NODE_POST_CULL_DATA_ID, drawNodePostCullBuffer);
                    tuning.batchSortShader.SetBuffer(0, BATCH_IDX_TO_BATCH_DATA_OFFSET, batchIdxToBatchDataOffsetBuffer);

                    // One thread group per batch along X, reading the same indirect args and
                    // offset buffers that drawing and culling use.
                    tuning.batchSortShader.Dispatch(0, numBatches, 1, 1);
                }
            }


            foreach (LightPasses lightPass in lights)
            {
                // When shadows are off in quality settings or enableShadows is false, the state is
                // forced to Disabled, so turning shadows off counts as a state change.
                LightPasses.ShadowState shadowState = LightPasses.GetLightShadowState(lightPass.light, out int numCascades);
                if (!isShadowEnabled)
                    shadowState = LightPasses.ShadowState.Disabled;
                // Passes are rebuilt only on a state change: every old pass for the light is
                // cleaned up and removed, then one pass is built per cascade index that is
                // enabled. Indices above 3 are always built.
                if (shadowState != lightPass.lastShadowState)
                {
                    foreach (RenderPass_Shadows renderPass in lightPass.renderPasses)
                    {
                        renderPass.Cleanup();
                        activeRenderPasses.Remove(renderPass);
                    }
                    lightPass.renderPasses.Clear();
                    lightPass.lastShadowState = shadowState;

                    for (int i = 0; i < numCascades; i++)
                    {
                        if (i == 0 && !isCascade0Enabled)
                            continue;
                        if (i == 1 && !isCascade1Enabled)
                            continue;
                        if (i == 2 && !isCascade2Enabled)
                            continue;
                        if (i == 3 && !isCascade3Enabled)
                            continue;

                        RenderPass_Shadows renderPass = new(lightPass.light, i);
                        lightPass.renderPasses.Add(renderPass);
                        activeRenderPasses.Add(renderPass);
                    }
                }
            }

            // Clearing happens before batches record their shadow draws, so each queue's command
            // buffer holds only this frame's draws.
            foreach (RenderQueue renderQueue in sortedRenderQueues)
            {
                renderQueue.Clear();
            }

            if (enableRendering)
            {
                // Byte stride for indexing per-batch args; batch i starts at i times this size, so
                // with a 20-byte stride batch 3 starts at byte 60.
                int indirectArgsByteSize = UnsafeUtility.SizeOf<IndirectArgsData>();
                using (Markers.DrawBatches.Auto())
                {
                    this.basePassPropertyBlock.SetBuffer(DRAW_NODE_POST_CULL_DATA_ID, drawNodePostCullBuffer);
                   
                    // Reused across all batches; only material, bounds and, without a separate
                    // shadow pass, shadow casting mode are overwritten per draw.
                    RenderParams renderParams = new()
                    {
                        camera = null,
                        layer = 0,
                        reflectionProbeUsage = ReflectionProbeUsage.Off,
                        receiveShadows = true,
                        shadowCastingMode = ShadowCastingMode.Off,
                        matProps = this.basePassPropertyBlock
                    };
                    this.shadowPassPropertyBlock.SetBuffer(DRAW_NODE_POST_CULL_DATA_ID, drawNodePostCullBuffer);

                    numberOfDrawCalls = 0;
                    instanceCount = 0;

                    for (int i = 0; i < numBatches; i++)
                    {
                        RenderingBatch batch = batches[i];
                        // Batches with no instances get neither a base-pass draw nor a shadow
                        // draw.
                        if (batch.instanceCount == 0)
                            continue;

                        if (batch.lodIdx == 0 && !enableLOD0)
                            continue;
                        if (batch.lodIdx == 1 && !enableLOD1)
                            continue;
                        if (batch.lodIdx == 2 && !enableLOD2)
                            continue;

                        int argsOffset = i * indirectArgsByteSize;

                        Bounds bounds = new Bounds(cameraPosition + cameraForward * batch.boundsOffset, extents);
                        Material material = useSimpleBatchMaterialForBasePass ? batch.simpleBatchMaterial : batch.material;
                        // Dirty instanced parameters are uploaded and applied only to the material
                        // chosen for this frame's base pass.
                        if (batch.batchInstancedParameterManager.IsDirty)
                        {
                            batch.batchInstancedParameterManager.UpdateGpuBuffer();
                            batch.batchInstancedParameterManager.ApplyBuffersToMaterial(material);
                        }
                        // The instance offset computed earlier this frame is written on the
                        // material each frame, because the prefix sum can change whenever any
                        // earlier batch's count changes.
                        material.SetInt(BATCH_DATA_OFFSET_ID, batch.batchDataOffset);

                        // ShadowsOnly batches are excluded from the base pass but can still record
                        // a shadow draw below.
                        if (enableBasePass && batch.shadowCastingMode != ShadowCastingMode.ShadowsOnly)
                        {
                            // If we are using a separate pass for shadows, we do not want to render with shadows in the base pass.
                            // However, some batches have specified shadow casting mode, so we respect it in the base pass and discard the input with simple material in the popcorn-bubble shader.
                            // That way, we have shadows in the base pass even when using SimpleBatchMaterials.
                            if (!useSeparateShadowPass)
                            {
                                renderParams.shadowCastingMode = batch.shadowCastingMode;
                            }
                            renderParams.material = material;
                            renderParams.worldBounds = bounds;

                            // A command count of 1 with start command i makes the draw read batch
                            // i's own indirect args entry.
                            Graphics.RenderMeshIndirect(renderParams, batch.mesh, indirectArgsBuffer.getBuffer(), 1, i);

                            instanceCount += batch.instanceCount;
                            numberOfDrawCalls++;
                        }

                        if (useSeparateShadowPass)
                        {
                            if (batch.shadowCasterPassIdx != -1) // SimpleBatchMaterials don't have depth pass.
                            {
                                Material shadowMaterial = useSimpleBatchMaterialForShadowPass ? batch.simpleBatchMaterial : batch.material;
                                shadowMaterial.SetInt(BATCH_DATA_OFFSET_ID, batch.batchDataOffset);

                                // If there is no light or things do not cast shadows, we do not render cascaded shadow maps at all.
                                if (isShadowEnabled && batch.shadowCastingMode != ShadowCastingMode.Off)
                                {
                                    // Batches in the same render queue append to one shared
                                    // command buffer, which renderShadows consumes for each pass
                                    // later this frame.
                                    CommandBuffer commandBuffer = batch.renderQueue.ShadowCommandBuffer;
                                    if (enableProfiling)
                                    {
                                        commandBuffer.BeginSample(batch.baseProfilerSample);
                                    }
                                    // Uses argsOffset in bytes, while the base pass selects the
                                    // same entry by command index i.
                                    commandBuffer.DrawMeshInstancedIndirect(batch.mesh, batch.subMeshIdx, shadowMaterial, batch.shadowCasterPassIdx, indirectArgsBuffer.getBuffer(), argsOffset, shadowPassPropertyBlock);
                                    if (enableProfiling)
                                    {
                                        commandBuffer.EndSample(batch.baseProfilerSample);
                                    }
                                    numberOfDrawCalls++;
                                }
                            }
                        }

                    }
                }
            }

            // Every pass detaches its command buffers before any pass runs this frame's preRender,
            // culling and render.
            foreach (var renderPass in activeRenderPasses)
            {
                renderPass.RemoveAllCommandBuffers();
            }

            int numBatchesRoundedUpToComputeThreadCount = Mathf.CeilToInt((float)numBatches / (float)COMPUTE_SHADER_THREAD_COUNT);

            // Reset once per frame before the passes loop, so the flag starts false for the first
            // pass that culls each context.
            foreach (var context in contexts)
            {
                context.HasPreCulledThisFrame = false;
            }
            // Per pass, the order is preRender with the group count, per-frame data, culling of
            // each enabled context, then render and renderShadows.
            foreach (var renderPass in activeRenderPasses)
            {
                renderPass.preRender(tuning.updateBatchesShader, numBatchesRoundedUpToComputeThreadCount, useGraphicsFenceForArgsClearing);

                if (!freezeCamera)
                {
                    // Every pass, shadow passes included, receives the main camera and its frustum
                    // planes.
                    renderPass.UpdatePerFrameData(camera, cameraFrustumSystem.GetFrustumPlaneVector4s(), fadeOutRange, tuning.lodCrossFadeDistance, maxDrawDistance, lodDistanceMultiplier);
                }

                foreach (var context in contexts)
                {
                    if (!context.IsEnabled)
                        continue;

                    renderPass.CullContext(
                        tuning.cullingShader,
                        context,
                        drawNodeBuffer.GetBuffer(),
                        prototypeInstanceTransformBuffer.getBuffer(),
                        indirectArgsBuffer.getBuffer(),
                        drawNodePostCullBuffer,
                        batchIdxToBatchDataOffsetBuffer,
                        useGraphicsFenceForArgsClearing,
                        occlusionCullingSystem,
                        enableOcclusionCulling,
                        enableIndirectDispatch);
                }

                // renderShadows receives the queues in ascending queue-number order.
                renderPass.render();
                renderPass.renderShadows(sortedRenderQueues);
            }
        }

        /// <summary>
        /// Measures in frames how long GPU compute work takes to pass a fence. For example, a fence
        /// issued on frame 100 and seen passed on frame 103 gives 3. Only one fence is outstanding
        /// at a time, and it is still resolved after the query is switched off.
        /// </summary>
        private void UpdateGraphicsFence()
        {
            // So we can track the lifetime of the the indirect args and batch isntance buffers.
            if (fenceIssuedFrame >= 0 && fence.passed)
            {
                bufferLifetimeInFrames = Time.frameCount - fenceIssuedFrame;
                fenceIssuedFrame = -1;
            }
            if (queryBufferLifetimeUsingGraphicsFence && fenceIssuedFrame == -1)
            {
                fence = Graphics.CreateGraphicsFence(GraphicsFenceType.CPUSynchronisation, SynchronisationStageFlags.ComputeProcessing);
                fenceIssuedFrame = Time.frameCount;
            }
        }



        /// <summary>
        /// These setters take effect the next time UpdatePerFrameData runs, so not while
        /// freezeCamera is set.
        /// </summary>
        public void SetLodDistanceMultiplier(float lodDistanceMultiplier)
        {
            this.lodDistanceMultiplier = lodDistanceMultiplier;
        }
        public void SetDrawDistance(float maxDrawDistance)
        {
            this.maxDrawDistance = maxDrawDistance;
        }
        public void SetFadeOutRange(float fadeOutRange)
        {
            this.fadeOutRange = fadeOutRange;
        }

        /// <summary>
        /// Smallest power of two not below x, via floor(log2(x - 1)) + 1. For example, 6 gives
        /// floor(2.32) + 1 = 3, so 8; 2 gives log2(1) = 0, so 2; anything below 2 gives 1.
        /// </summary>
        public static int CeilPower2(int x)
        {
            return x < 2 ? 1 : (int)Math.Pow(2, (int)Math.Log(x - 1, 2) + 1);
        }

        /// <summary>
        /// No duplicate check; shadow passes for the light are built during a later frame once its
        /// shadow state differs from the recorded one.
        /// </summary>
        public void RegisterLight(Light light)
        {
            lights.Add(new(light));
        }
        /// <summary>
        /// The light must be registered, otherwise FindIndex returns -1 and indexing throws; only
        /// the first matching entry is removed, after its passes are cleaned up and deactivated.
        /// </summary>
        public void UnregisterLight(Light light)
        {
            int idx = lights.FindIndex(x => x.light == light);
            foreach (RenderPass_Shadows renderPass in lights[idx].renderPasses)
            {
                renderPass.Cleanup();
                activeRenderPasses.Remove(renderPass);
            }
            lights.RemoveAt(idx);
        }

        /// <summary>
        /// A new queue is added to the list, which is then resorted ascending; for example,
        /// creating 3000 then 2000 leaves the list as 2000, 3000.
        /// </summary>
        public RenderQueue GetOrCreateRenderQueue(int renderQueueNum)
        {
            RenderQueue renderQueue;
            if (!renderQueues.TryGetValue(renderQueueNum, out renderQueue))
            {
                renderQueue = new RenderQueue(renderQueueNum);
                renderQueues[renderQueueNum] = renderQueue;
                sortedRenderQueues.Add(renderQueue);
                sortedRenderQueues.Sort((x, y) => x.RenderQueueNum - y.RenderQueueNum);
            }
            return renderQueue;
        }

        private void ForceUploadPrototypeInstanceTransformBuffer()
        {
            prototypeInstanceTransformBuffer.forceUpload();
        }

        /// <summary>
        /// Shows the recorder's GPU time in milliseconds, for example 2,500,000 ns shows as 2.5ms.
        /// Samplers or recorders that are not valid, and readings of zero, show nothing.
        /// </summary>
        private void ShowProfilingDataForSampler(RENMETIX.EditorGUI gui, CustomSampler sampler)
        {
            if (!sampler.isValid)
                return;
            Recorder recorder = sampler.GetRecorder();
            if (!recorder.isValid)
                return;
            const long nanoToMs = 1000000;
            long rawTimeNanos = recorder.gpuElapsedNanoseconds;
            if (rawTimeNanos == 0)
                return;
            float ms = rawTimeNanos / (float)nanoToMs;
            gui.Text($"{sampler.name}: {ms}ms");
        }

        /// <summary>
        /// Lists base and shadow GPU timings for each live batch that has instances.
        /// </summary>
        private void ShowProfilingData(RENMETIX.EditorGUI gui)
        {
            int numBatches = batchIdToBatchIdx.Count;
            for (int i = 0; i < numBatches; i++)
            {
                RenderingBatch batch = batches[i];
                if (batch.instanceCount == 0)
                    continue;
                ShowProfilingDataForSampler(gui, batch.baseProfilerSample);
                ShowProfilingDataForSampler(gui, batch.shadowProfilerSample);
            }
        }

        /// <summary>
        /// Editor changes are stored in fields and picked up by the next frame's handler; only the
        /// LOD tint keyword and context enable states are applied immediately.
        /// </summary>
        public override void DrawEditor(RENMETIX.EditorGUI gui)
        {
            gui.Object(tuning);
            gui.Space(6);


            gui.Checkbox("Enable System:", ref enableSystem);
            gui.Checkbox("Enable Rendering:", ref enableRendering);
            gui.Checkbox("Enable Base Pass:", ref enableBasePass);
            gui.Checkbox("Enable Shadows:", ref enableShadows);
            gui.Checkbox("Enable Occlusion Culling:", ref enableOcclusionCulling);
            gui.Checkbox("Enable Sorting:", ref enableSorting);
            gui.Checkbox("Enable Profiling:", ref enableProfiling);
            gui.Checkbox("Use Separate Shadow Pass", ref useSeparateShadowPass);
            gui.Checkbox("Use Simple Material For Base Pass:", ref useSimpleBatchMaterialForBasePass);
            gui.Checkbox("Use Simple Material For Shadow Pass:", ref useSimpleBatchMaterialForShadowPass);
            gui.Float("Lod Distance Multiplier", ref lodDistanceMultiplier);
            gui.Checkbox("Enable LOD0:", ref enableLOD0);
            gui.Checkbox("Enable LOD1:", ref enableLOD1);
            gui.Checkbox("Enable LOD2:", ref enableLOD2);

            gui.Checkbox("Use Graphics Fence For Args Clearing:", ref useGraphicsFenceForArgsClearing);

            // The keyword is pushed only when the checkbox call returns true.
            if (gui.Checkbox("Enable LOD Debug Tint:", ref enableLodDebugTint))
            {
                Shader.SetKeyword(ref enableLodDebugTintKeyword, enableLodDebugTint);
            }

            foreach (var context in contexts)
            {
                bool isEnabled = context.IsEnabled;
                // The context's IsEnabled is written back only when the checkbox call returns
                // true.
                if (gui.Checkbox($"Enable Context: {context.Name}", ref isEnabled))
                {
                    context.IsEnabled = isEnabled;
                }
            }

            gui.TreeNode("Profiling Data", () =>
            {
                ShowProfilingData(gui);
            });


            gui.Checkbox("Enable BatchUpdate:", ref enableBatchUpdate);
            gui.Checkbox("Enable Indirect Dispatch:", ref enableIndirectDispatch);
            gui.Checkbox("Freeze Camera:", ref freezeCamera);

            gui.Checkbox("Query Buffer Lifetime Using Graphics Fence:", ref queryBufferLifetimeUsingGraphicsFence);
            if (queryBufferLifetimeUsingGraphicsFence)
            {
                gui.Text($"Buffer Lifetime: {bufferLifetimeInFrames}");
            }

            gui.Text($"Instance Count: {instanceCount}");
            gui.Text($"Draw Calls: {numberOfDrawCalls}");

            gui.Text($"Batches: {batchIdToBatchIdx.Count}");
            gui.TreeNode("Lights", () =>
            {
                foreach (LightPasses lightPass in lights)
                {
                    gui.Object(lightPass.light);
                }
            });

            gui.Checkbox("Draw Shadow Frustum Corners: ", ref drawShadowFrustumCorners);
            gui.Checkbox("Draw Shadow Frustum Edges: ", ref drawShadowFrustumEdges);
            gui.Checkbox("Draw Shadow Frustum View Planes: ", ref drawShadowFrustumViewPlanes);
            gui.Checkbox("Draw Shadow Frustum Shadow Planes: ", ref drawShadowFrustumShadowPlanes);

            gui.Checkbox("Cascade 0", ref isCascade0Enabled);
            gui.Checkbox("Cascade 1", ref isCascade1Enabled);
            gui.Checkbox("Cascade 2", ref isCascade2Enabled);
            gui.Checkbox("Cascade 3", ref isCascade3Enabled);

            gui.TreeNode("Render Queues", () =>
            {
                foreach (RenderQueue renderQueue in sortedRenderQueues)
                {
                    gui.Text($"Queue={renderQueue.RenderQueueNum} CommandBufferSize={renderQueue.ShadowCommandBuffer.sizeInBytes}");
                }
            });

            prototypeInstanceTransformBuffer.DrawEditor(gui);
            drawNodeBuffer.DrawEditor(gui);
            indirectArgsBuffer.drawEditor(gui);

            if (gui.Button("Force Upload Transform Buffer"))
            {
                ForceUploadPrototypeInstanceTransformBuffer();
            }


            // Each active pass draws its own editor section against the current frustum-system
            // camera.
            foreach (var activeRenderPass in activeRenderPasses)
            {
                var camera = World.Systems.Get<CameraFrustumSystem>().getCamera();
                activeRenderPass.drawEditor(camera, gui);
            }


            foreach (var context in contexts)
            {
                context.DrawEditor(gui);
            }

            gui.Space(6);
            gui.TreeNode("Prototypes:", () =>
            {
                foreach (Prototype prototype in prototypes)
                {
                    prototype.DrawEditor(gui);
                }
            });
            gui.Space(6);
        }

        [EventHandler]
        void Handle(RENMETIX.OnDrawGizmos e)
        {
        }

    }
}
