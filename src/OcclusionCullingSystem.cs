/*
 * Tests bounding spheres for occlusion against a depth pyramid rebuilt every frame from the camera
 * depth texture. Late update lays out a chain of halved mips, from half the screen size down to
 * 1x1, in one flat float buffer, and records a command buffer that fills each level from the one
 * before it, before lighting. At camera pre-render every query sphere is uploaded, and a compute
 * kernel writes visibility flags into a per-frame results buffer that is read back asynchronously.
 * Finished readbacks are applied oldest first in later updates, so results lag by some frames.
 * Destroyed handles are freed only once no readback still refers to them, and an optional CPU path
 * runs the same sphere test itself.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using RENMETIX;
using C3.Profiling;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Rendering;
using Math = System.Math;

public sealed class OcclusionCullingSystem : SystemManager.System
{
    /// <summary>
    /// Profiler markers around three per-frame phases: draining finished readbacks, uploading query
    /// data and dispatching the culling kernel.
    /// </summary>
    private class Markers
    {
        public static readonly ProfilerMarker processFinishedQueryFrames = new ProfilerMarker("processFinishedQueryFrames");
        public static readonly ProfilerMarker updateQueryBuffer = new ProfilerMarker("updateQueryBuffer");
        public static readonly ProfilerMarker dispatchCullingShader = new ProfilerMarker("dispatchCullingShader");
    }
    
    /// <summary>
    /// Written into an idxToHandle slot whose handle an earlier frame has already freed, so that
    /// slot's result is skipped.
    /// </summary>
    public static int INVALID_QUERY_HANDLE = -1;
    /// <summary>
    /// State for one in-flight culling dispatch: the GPU results buffer, the native array its
    /// readback lands in, a snapshot of which handle owns each result index, and the handles
    /// destroyed before it was issued. Instances move from the free list to the queue and back
    /// again.
    /// </summary>
    private class OcclusionFrameData
    {
        public int[] idxToHandle = null;
        public ComputeBuffer queryResultsBuffer = null;
        public NativeArray<OcclusionQueryResult> queryResults = default;
        public AsyncGPUReadbackRequest readbackRequest = default;
        public List<int> pendingQueryRemovals = new List<int>();
        
        public OcclusionFrameData(int capacity)
        {
            // The CPU never writes this buffer; results reach the CPU only by readback into
            // queryResults, which is left uninitialized because entries are read only after a
            // readback has filled them.
            queryResultsBuffer = new ComputeBuffer(capacity, Marshal.SizeOf<OcclusionQueryResult>(), ComputeBufferType.Structured, ComputeBufferMode.Immutable);
            queryResults = new NativeArray<OcclusionQueryResult>(capacity, Allocator.Persistent, NativeArrayOptions.UninitializedMemory);
            idxToHandle = new int[capacity];
        }
        
        /// <summary>
        /// Drops the old contents. It is called only on frames taken from the free list, whose
        /// readback has already completed.
        /// </summary>
        public void Resize(int capacity)
        {
            queryResultsBuffer.Dispose();
            queryResults.Dispose();
            queryResultsBuffer = new ComputeBuffer(capacity, Marshal.SizeOf<OcclusionQueryResult>(), ComputeBufferType.Structured, ComputeBufferMode.Immutable);
            queryResults = new NativeArray<OcclusionQueryResult>(capacity, Allocator.Persistent, NativeArrayOptions.UninitializedMemory);
            idxToHandle = new int[capacity];
        }

        /// <summary>
        /// Returns false while this frame's readback is still in flight, which stops the caller's
        /// drain loop so frames are applied strictly in issue order. Once the readback is done, it
        /// copies each flag to the handle recorded at issue time, skips invalidated slots, and then
        /// frees the handles that were destroyed before this frame was issued.
        /// </summary>
        public bool TryUpdateQueries(PackedHandleArray2<OcclusionQuery, OcclusionQueryResult> queries,  bool updateOcclusionStatus)
        {
            if (!readbackRequest.done)
            {
                return false;
            }
            
            // False when software queries are on, so older GPU flags do not overwrite the CPU
            // results written in UpdateSoftwareQueries.
            if (updateOcclusionStatus)
            {
                for (int i = 0; i < QueryCount; i++)
                {
                    int handle = idxToHandle[i];
                    if (handle == INVALID_QUERY_HANDLE)
                    {
                        continue;
                    }
                    queries.GetData1Ref(handle).isOccluded = queryResults[i].isOccluded;
                }
            }

            // Freed only after the results loop, because until this readback finished, idxToHandle
            // could still name these handles.
            foreach (var handle in pendingQueryRemovals)
            {
                queries.Free(handle);
            }
            return true;
        }

        /// <summary>
        /// Called right after the culling dispatch has written queryResultsBuffer, so the readback
        /// copies this frame's results.
        /// </summary>
        public void IssueReadbackRequest(PackedHandleArray2<OcclusionQuery, OcclusionQueryResult> queries, ref List<int> outPendingQueryRemovals)
        {
            {
                // Swaps the lists instead of copying them. This frame takes the removals collected
                // since the last dispatch, and the system gets back this frame's list, which the
                // drain loop emptied before freeing the frame, as its new collector.
                var temp = pendingQueryRemovals;
                pendingQueryRemovals = outPendingQueryRemovals;
                outPendingQueryRemovals = temp;
            }
            // Snapshots index-to-handle now, so each result goes to the handle that held that
            // packed slot at dispatch time and not to whatever holds the slot later.
            Array.Copy(queries.ItemIdxToHandle, idxToHandle, queries.Count);
            QueryCount = queries.Count;
            IssuedFrame = UnityEngine.Time.frameCount;
            readbackRequest = AsyncGPUReadback.RequestIntoNativeArray(ref queryResults, queryResultsBuffer);
        }

        public int IssuedFrame { get; private set; } = 0;
        public int QueryCount { get; private set; } = 0;
        public int Capacity => queryResults.Length;

        public void Cleanup()
        {
            queryResultsBuffer.Dispose();
            queryResults.Dispose();
        }
    }

    public OcclusionCullingSystem(bool isSystemEnabled)
    {
        // Enabled only when requested and when the platform supports both async GPU readback and
        // compute shaders.
        this.isSystemEnabled = isSystemEnabled && SystemInfo.supportsAsyncGPUReadback && SystemInfo.supportsComputeShaders;
        if (this.isSystemEnabled)
        {
            Shader.EnableKeyword("ENABLE_OCCLUSION_CULLING");
        }
    }
    public override void OnAddedToWorld()
    {
        // When disabled, tuning, the kernels and the constant buffer stay unset; the event
        // handlers check isSystemEnabled before touching them.
        if (!isSystemEnabled)
        {
            return;
        }
        
        tuning = Resources.Load<OcclusionCullingTuning>("OcclusionCullingTuning");
        
        occlusionCullingShaderDataBuffer = new ShaderConstantBuffer<OcclusionCullingShaderData>("OcclusionCullingShaderData");

        kernel_CSGenerateMipFromMipData = tuning.generateDepthPyramidShader.FindKernel("CSGenerateMipFromMipData");
        kernel_CSGenerateMipFromTexture = tuning.generateDepthPyramidShader.FindKernel("CSGenerateMipFromTexture");
        
        depthPyramidCommandBuffer.name = "DepthPyramidCommandBuffer";
    }

    public override void OnRemovedFromWorld()
    {
        if (!isSystemEnabled)
        {
            return;
        }
        
        var camera = World.Systems.Get<CameraFrustumSystem>().getCamera();
        if (camera != null)
        {
            camera.RemoveCommandBuffer(depthPyramidCameraEvent, depthPyramidCommandBuffer);
        }
        depthPyramidCommandBuffer.Clear();
        
        // Blocks until every pending readback finishes, so none is still writing into the native
        // arrays disposed below.
        AsyncGPUReadback.WaitAllRequests();

        foreach (var queuedFrameData in queuedFrameDatas)
        {
            queuedFrameData.Cleanup();
        }
        queuedFrameDatas.Clear();
        
        foreach (var freeFrameData in freeFrameDatas)
        {
            freeFrameData.Cleanup();
        }
        freeFrameDatas.Clear();

        if (depthPyramidShaders != null)
        {
            // These are per-mip copies made with Instantiate in late update, so they are destroyed
            // here; the tuning asset's own shader is left alone.
            foreach (var shader in depthPyramidShaders)
            {
                UnityEngine.Object.Destroy(shader);
            }
        }

        if (depthPyramidShaderDataBuffers != null)
        {
            foreach (var buffer in depthPyramidShaderDataBuffers)
            {
                buffer.Cleanup();
            }
        }

        occlusionCullingShaderDataBuffer.Cleanup();
        
        if (depthMipDataBuffer != null)
        {
            depthMipDataBuffer.Release();
            depthMipDataBuffer = null;
        }

        if (queryBuffer != null)
        {
            queryBuffer.Release();
            queryBuffer = null;
        }
        
        if (depthMipsBuffer != null)
        {
            depthMipsBuffer.Release();
            depthMipsBuffer = null;
        }
    }

    /// <summary>
    /// True once late update has laid out the pyramid for the current screen size.
    /// </summary>
    public bool IsReady()
    {
        return depthMipDataBuffer != null;
    }
    [EventHandler]
    void Handle(OnUpdate a)
    {
        if (!isSystemEnabled)
        {
            return;
        }

        using (Markers.processFinishedQueryFrames.Auto())
        {
            // Debug toggle: blocking here lets the loop below apply every frame issued earlier.
            if (waitForAllRequestsAtBeginningOfFrame)
            {
                AsyncGPUReadback.WaitAllRequests();
            }
        
            // Drains completed frames oldest first and stops at the first one still in flight,
            // even if later ones have finished.
            while (true)
            {
                if (!queuedFrameDatas.TryPeek(out var queuedFrame) || !queuedFrame.TryUpdateQueries(queries, !enableSoftwareOcclusionQueries))
                {
                    break;
                }
                // Frames between dispatch and application: issued on frame 100 and applied on
                // frame 103 gives 3. The value is shown in the editor.
                occlusionFrameLatency = UnityEngine.Time.frameCount - queuedFrame.IssuedFrame;
                queuedFrameDatas.Dequeue();
                // Invalidates this frame's just-freed handles in every later queued frame, whose
                // snapshots still name them, before those handles can be allocated again.
                ForgetFreedHandles(queuedFrame.pendingQueryRemovals);
                // Emptied here so it can serve as the empty collector that the next
                // IssueReadbackRequest swaps in.
                queuedFrame.pendingQueryRemovals.Clear();
                freeFrameDatas.Add(queuedFrame);
            }
        }
    }
    
    [EventHandler]
    void Handle(OnLateUpdate a)
    {
        if (!isSystemEnabled)
        {
            return;
        }
        
        RenderTexture depthTexture = (Shader.GetGlobalTexture(CAMERA_DEPTH_TEXTURE_ID) as RenderTexture);
        // Without a depth texture there is nothing to build the pyramid from, so the frame is
        // skipped.
        if (depthTexture == null)
        {
            return;
        }

        // Camera data is otherwise refreshed only after the camera renders, so the first dispatch
        // needs it set here.
        if (isFirstUpdate)
        {
            UpdateOcclusionQueryCameraShaderData();
            isFirstUpdate = false;
        }

        // Mip 0 is half the screen size on each axis, so 1920x1080 gives 960x540. Any change of
        // that size rebuilds the whole layout.
        int widthMip0 = Screen.width / 2;
        int heightMip0 = Screen.height / 2;
        // The null check comes first, so depthMips[0] is read only once a layout exists.
        if (depthMipDataBuffer == null || widthMip0 != depthMips[0].width || heightMip0 != depthMips[0].height)
        {
            if (depthMipDataBuffer != null)
            {
                depthMipDataBuffer.Release();
                foreach (var debugData in depthMipDebugDatas)
                {
                    UnityEngine.Object.Destroy(debugData.debugTexture);
                }
            }
            
            depthMips.Clear();
            depthMipDebugDatas.Clear();

            int width = widthMip0;
            int height = heightMip0;

            int totalSize = 0;

            // Builds the chain by halving each axis, floored and never below 1, until a 1x1 level
            // has been added. A 4x2 mip 0 gives 4x2 at offset 0, 2x1 at offset 8 and 1x1 at offset
            // 10, for 11 floats in total; 960x540 gives ten levels ending in 7x4, 3x2 and 1x1.
            bool continueMips = true;
            while (continueMips)
            {
                depthMips.Add(new DepthMip()
                {
                    startOffset = totalSize,
                    width = width,
                    height = height
                });
                if (enableDebugTextures)
                {
                    depthMipDebugDatas.Add(new DepthMipDebugData()
                    {
                        debugTexture = new Texture2D(width, height, TextureFormat.RGBAFloat, false, true),
                        debugTextureValues = new float[width * height * 4]
                    });
                }

                // Tested before halving, so the 1x1 level is still added and then ends the loop.
                continueMips = width > 1 || height > 1;
                
                totalSize += width * height;
                width = Math.Max(width / 2, 1);
                height = Math.Max(height / 2, 1);
            }

            if (depthMipsBuffer != null)
            {
                depthMipsBuffer.Release();
                depthMipsBuffer = null;
            }
            depthMipsBuffer = new ComputeBuffer(depthMips.Count, Marshal.SizeOf<DepthMip>(), ComputeBufferType.Structured, ComputeBufferMode.Immutable);
            depthMipsBuffer.SetData(depthMips.ToArray());

            // All levels share one flat float array and one GPU buffer, and each level's
            // startOffset indexes into them.
            depthMipData = new float[totalSize];
            depthMipDataBuffer = new ComputeBuffer(depthMipData.Length, sizeof(float), ComputeBufferType.Structured, ComputeBufferMode.Immutable);

            // Grows the per-mip shader copies and constant buffers, never shrinks them, and keeps
            // the existing ones. Separate copies keep each level's settings apart, because
            // GenerateMip sets buffers and shader data on the shader object itself rather than
            // through the command buffer.
            if (depthPyramidShaders == null || depthPyramidShaders.Length < depthMips.Count)
            {
                {
                    var newDepthPyramidShaders = new ComputeShader[depthMips.Count];
                    int oldDepthPyramidCount = 0;
                    if (depthPyramidShaders != null)
                    {
                        oldDepthPyramidCount = depthPyramidShaders.Length;
                        Array.Copy(depthPyramidShaders, newDepthPyramidShaders, oldDepthPyramidCount);
                    }

                    depthPyramidShaders = newDepthPyramidShaders;
                    for (int i = oldDepthPyramidCount; i < depthPyramidShaders.Length; i++)
                    {
                        depthPyramidShaders[i] = UnityEngine.Object.Instantiate(tuning.generateDepthPyramidShader);
                    }
                }
                {
                    var newDepthPyramidDatas = new ShaderConstantBuffer<DepthPyramidShaderData>[depthMips.Count];
                    int oldDepthPyramidDatasCount = 0;
                    if (depthPyramidShaderDataBuffers != null)
                    {
                        oldDepthPyramidDatasCount = depthPyramidShaderDataBuffers.Length;
                        Array.Copy(depthPyramidShaderDataBuffers, newDepthPyramidDatas, oldDepthPyramidDatasCount);
                    }

                    depthPyramidShaderDataBuffers = newDepthPyramidDatas;
                    for (int i = oldDepthPyramidDatasCount; i < depthPyramidShaderDataBuffers.Length; i++)
                    {
                        depthPyramidShaderDataBuffers[i] = new ShaderConstantBuffer<DepthPyramidShaderData>("DepthPyramidShaderData");
                    }
                }
            }
        }
        
        if (enableDebugTextures)
        {
            // Resets every debug texel to black with alpha 1; the software path then writes depths
            // into the red channel.
            foreach (var depthMipDebugData in depthMipDebugDatas)
            {
                for (int i = 0; i < depthMipDebugData.debugTextureValues.Length; i++)
                {
                    bool is_alpha = ((i % 4) == 3);
                    depthMipDebugData.debugTextureValues[i] = is_alpha ? 1f : 0f;
                }
            }
        }

        var camera = World.Systems.Get<CameraFrustumSystem>().getCamera();
        // Detached before being cleared and recorded again, so re-attaching below does not add the
        // buffer to the camera twice.
        camera.RemoveCommandBuffer(depthPyramidCameraEvent, depthPyramidCommandBuffer);
        
        depthPyramidCommandBuffer.Clear();
        // Mip 0 is computed from the depth texture and each later mip from the previous level in
        // depthMipData, so the dispatches must stay in this order.
        GenerateMip(depthPyramidShaders[0], depthPyramidShaderDataBuffers[0], depthTexture.width, depthTexture.height, 0, widthMip0, heightMip0, 0, true, depthPyramidCommandBuffer);
        for (int i = 1; i < depthMips.Count; i++)
        {
            var sourceMip = depthMips[i - 1];
            var targetMip = depthMips[i];
            GenerateMip(depthPyramidShaders[i], depthPyramidShaderDataBuffers[i], sourceMip.width, sourceMip.height, sourceMip.startOffset, targetMip.width, targetMip.height, targetMip.startOffset, false, depthPyramidCommandBuffer);
        }
        
        camera.AddCommandBuffer(depthPyramidCameraEvent, depthPyramidCommandBuffer);
    }

    /// <summary>
    /// Keeps only P.m00, P.m11 and P.m23 of the GPU projection matrix, as x, y and z of
    /// _ProjectionParameters; the software test reads them back as _P00, _P11 and _ZNear. The z
    /// component of the bias vector carries the force-disable flag as 1 or 0.
    /// </summary>
    void UpdateOcclusionQueryCameraShaderData()
    {
        var camera = World.Systems.Get<CameraFrustumSystem>().getCamera();
        var V = camera.worldToCameraMatrix;
        var P = GL.GetGPUProjectionMatrix(camera.projectionMatrix, false);

        occlusionShaderData._ViewMatrix = V;
        occlusionShaderData._SizeBiasAndForceDisableOcclusion = new Vector4(tuning.radiusZBias, tuning.radiusXYBias, forceDisableOcclusion ? 1.0f : 0.0f, 0.0f);
        occlusionShaderData._ProjectionParameters = new Vector4(P.m00, P.m11, P.m23, 0);
    }

    void UpdateHardwareQueries()
    {
        if (skipComputeDispatches)
        {
            return;
        }
        // Returns before any frame data is queued, so every queued frame has a readback issued by
        // the end of this method.
        if (queries.Count == 0)
        {
            return;
        }
        // Rebuilt whenever its element count differs from the live query count; the new buffer is
        // sized to the array capacity.
        if (queryBuffer == null || queryBuffer.count != queries.Count)
        {
            if (queryBuffer != null)
            {
                queryBuffer.Release();
            }
            queryBuffer = new ComputeBuffer(queries.Capacity, Marshal.SizeOf<OcclusionQuery>());
        }

        OcclusionFrameData frameData = null;
        {
            // Reuses the most recently freed frame data, resizing it to the current capacity if it
            // cannot hold every live query, or else allocates a new one. It is queued before
            // dispatch so that the drain loop sees frames in issue order.
            if (freeFrameDatas.Count > 0)
            {
                frameData = freeFrameDatas[freeFrameDatas.Count - 1];
                freeFrameDatas.RemoveAt(freeFrameDatas.Count - 1);
                if (frameData.Capacity < queries.Count)
                {
                    frameData.Resize(queries.Capacity);
                }
            }
            else
            {
                frameData = new OcclusionFrameData(queries.Capacity);
            }
            queuedFrameDatas.Enqueue(frameData);
        }
        
        using (Markers.updateQueryBuffer.Auto())
        {
            queryBuffer.SetData(queries.ItemBuffer0);
        }
        
        // One group per 64 queries, rounded up: 130 queries give 3 groups.
        int dispatchCount = Mathf.CeilToInt(queries.Count / 64.0f);

        var cullingShader = tuning.occlusionCullingShader;
        
        cullingShader.SetInt(NUM_QUERIES_ID, queries.Count);
        cullingShader.SetBuffer(0, QUERIES_ID, queryBuffer);
        cullingShader.SetBuffer(0, QUERY_RESULTS_ID, frameData.queryResultsBuffer);
        // Kernel 0 gets the camera data, the mip layout and the pyramid data.
        BindCommonShaderDataToShader(0, cullingShader);
        
        using (Markers.dispatchCullingShader.Auto())
        {
            cullingShader.Dispatch(0, dispatchCount, 1, 1);
        }
        
        frameData.IssueReadbackRequest(queries, ref pendingQueryRemovals);
    }

    /// <summary>
    /// Uploads the current camera data and binds the mip count, layout buffer and pyramid buffer to
    /// the given kernel of any compute shader passed in.
    /// </summary>
    public void BindCommonShaderDataToShader(int kernelIdx, ComputeShader cullingShader)
    {
        occlusionCullingShaderDataBuffer.SetData(occlusionShaderData);
        occlusionCullingShaderDataBuffer.BindToComputeShader(cullingShader);
        
        cullingShader.SetInt(NUM_DEPTH_MIPS_ID, depthMips.Count);
        cullingShader.SetBuffer(kernelIdx, DEPTH_MIPS_ID, depthMipsBuffer);
        cullingShader.SetBuffer(kernelIdx, DEPTH_MIP_DATA_ID, depthMipDataBuffer);
    }

    /// <summary>
    /// Reads the pyramid back synchronously with GetData, which waits for the GPU, then tests each
    /// query on the CPU. Results are written straight into the query array, so they apply in the
    /// same frame.
    /// </summary>
    private void UpdateSoftwareQueries()
    {
        depthMipDataBuffer.GetData(depthMipData);
        // Copies each level into the red channel of its debug texture; it covers only levels that
        // have debug data.
        for (int i = 0; i < depthMipDebugDatas.Count; i++)
        {
            DepthMip depthMip = depthMips[i];
            DepthMipDebugData debugData = depthMipDebugDatas[i];
            for (int j = 0; j < depthMip.width * depthMip.height; j++)
            {
                debugData.debugTextureValues[j * 4 + 0] = depthMipData[depthMip.startOffset + j];
            }
        }
        
        var _ViewMatrix = occlusionShaderData._ViewMatrix;
        var _SizeBias = occlusionShaderData._SizeBiasAndForceDisableOcclusion;
        var _P00 = occlusionShaderData._ProjectionParameters.x;
        var _P11 = occlusionShaderData._ProjectionParameters.y;
        var _ZNear = occlusionShaderData._ProjectionParameters.z;

        // Projects the inflated sphere to a screen rectangle and picks a mip where that rectangle
        // spans at most one texel. It reports occluded only if all four sampled texels pass the
        // depth threshold.
        bool IsOccluded(Vector3 centerWS, float radiusWS)
        {
            radiusWS += _SizeBias.x;
            Vector3 centerVS = _ViewMatrix.MultiplyPoint(centerWS);
            // Spheres that reach within their radius of _ZNear, or lie behind the camera, count as
            // visible. With a non-negative _ZNear this also keeps the square-root arguments below
            // positive.
            if (-centerVS.z < radiusWS + _ZNear)
            {
                return false;
            }
            
            Vector2 centerVS_XZ = new Vector2(centerVS.x, centerVS.z);
            
            Vector2 negCenterVS_XZ = -centerVS_XZ;
            // Tangent length from the camera to the sphere in the XZ plane. Rotating the direction
            // to the center by the tangent angle each way gives the two side tangents, scaled by a
            // factor that the later x/y ratio cancels.
            float pyramid_l = Mathf.Sqrt(Vector2.Dot(negCenterVS_XZ, negCenterVS_XZ) - radiusWS * radiusWS);
            Vector2 pyramid_tangent =  new Vector2(pyramid_l, radiusWS);
            Vector2 plane0 = MatrixMultiply2x2(pyramid_tangent.x, pyramid_tangent.y, -pyramid_tangent.y, pyramid_tangent.x, negCenterVS_XZ);
            Vector2 plane1 = MatrixMultiply2x2(pyramid_tangent.x, -pyramid_tangent.y, pyramid_tangent.y, pyramid_tangent.x, negCenterVS_XZ);

            // Same construction in the YZ plane, for the top and bottom tangents.
            Vector2 centerVS_YZ = new Vector2(centerVS.y, centerVS.z);
            Vector2 negCenterVS_YZ = -centerVS_YZ;
            float pyramid_l_y = Mathf.Sqrt(Vector2.Dot(negCenterVS_YZ, negCenterVS_YZ) - radiusWS * radiusWS);
            Vector2 pyramid_tangent_y =  new Vector2(pyramid_l_y, radiusWS);
            Vector2 planeT = MatrixMultiply2x2(pyramid_tangent_y.x, pyramid_tangent_y.y, -pyramid_tangent_y.y, pyramid_tangent_y.x, negCenterVS_YZ);
            Vector2 planeB = MatrixMultiply2x2(pyramid_tangent_y.x, -pyramid_tangent_y.y, pyramid_tangent_y.y, pyramid_tangent_y.x, negCenterVS_YZ);

            // Each tangent's x/y slope times the projection scale is the negated clip-space edge,
            // because points in front of the camera have negative z. Then 0.5 - 0.5*edge turns
            // that into a 0..1 texture coordinate.
            Vector4 bounds = new Vector4(plane0.x / plane0.y * _P00, planeT.x / planeT.y * _P11, plane1.x / plane1.y * _P00, planeB.x / planeB.y * _P11);
            bounds = new Vector4(0.5f, 0.5f, 0.5f, 0.5f) - 0.5f * bounds;

            float finalSampleMip0Width = (bounds.z - bounds.x) * depthMips[0].width;
            float finalSampleMip0Height = (bounds.w - bounds.y) * depthMips[0].height;
            
            // Picks the level where the larger side spans at most one texel. A 20-texel span at
            // mip 0 gives ceil(log2 20) = 5, where it covers 20/32 of a texel, so the 2x2 samples
            // from its corner enclose it. The result is clamped to the existing levels.
            int mipIdx = Mathf.CeilToInt(Mathf.Log(Mathf.Max(finalSampleMip0Width, finalSampleMip0Height), 2f));
            mipIdx = Mathf.Max(Mathf.Min(mipIdx, depthMips.Count - 1), 0);
            
            DepthMip depthMip = depthMips[mipIdx];
            Vector2Int texCoords = UVToTS(new Vector2(bounds.x, bounds.y), depthMip.width, depthMip.height);
            
            // _ZNear divided by the distance to the sphere's nearest point; if any of the four
            // samples is below this value, the sphere counts as visible.
            float threshold = _ZNear / (-centerVS.z - radiusWS);
            if (SampleDepth(depthMip, texCoords.x, texCoords.y) < threshold)
            {
                return false;
            }
            if (SampleDepth(depthMip, texCoords.x + 1, texCoords.y) < threshold)
            {
                return false;
            }
            if (SampleDepth(depthMip, texCoords.x, texCoords.y + 1) < threshold)
            {
                return false;
            }
            if (SampleDepth(depthMip, texCoords.x + 1, texCoords.y + 1) < threshold)
            {
                return false;
            }

            return true;
        }

        // Results are written by packed index into the same second array that the hardware path
        // updates through handles.
        var querySpan = queries.Items0;
        var queryResultsSpan = queries.Items1;
        for (int i = 0; i < queries.Count; i++)
        {
            var query = querySpan[i];
            queryResultsSpan[i].isOccluded = IsOccluded(query.center, query.radius) ? 1 : 0;
        }
    }

    /// <summary>
    /// Records one downsample pass. It picks the texture kernel for mip 0 and the mip-data kernel
    /// otherwise, binds the shared pyramid buffer, uploads this level's sizes and offsets, and
    /// dispatches ceil(width/32) by ceil(height/2) groups, so a 960x540 target gives 30 by 270. The
    /// odd flags are source size mod 2, so 135 gives 1.
    /// </summary>
    void GenerateMip(ComputeShader shader, ShaderConstantBuffer<DepthPyramidShaderData> depthPyramidShaderDataBuffer, int sourceWidth, int sourceHeight, int sourceStartIdx, int targetWidth, int targetHeight, int targetStartIdx, bool fromDepthTexture, CommandBuffer commandBuffer)
    {
        if (skipComputeDispatches)
        {
            return;
        }
        string sampleEvent = "CSGenerateMipFromMipData";
        var kernel = kernel_CSGenerateMipFromMipData;
        if (fromDepthTexture)
        {
            kernel = kernel_CSGenerateMipFromTexture;
            sampleEvent = "CSGenerateMipFromTexture";
        }
        shader.SetBuffer(kernel, MIP_DATA_ID, depthMipDataBuffer);
        
        int xDispatch = (int) Mathf.Ceil(targetWidth / (32.0f));
        int yDispatch = (int) Mathf.Ceil(targetHeight / (2.0f));

        var shaderData = new DepthPyramidShaderData()
        {
            _SourceWidth = sourceWidth,
            _SourceHeight = sourceHeight,
            _SourceWidthIsOdd = sourceWidth % 2,
            _SourceHeightIsOdd = sourceHeight % 2,
            _SourceStartIdx = sourceStartIdx,
            _TargetWidth = targetWidth,
            _TargetHeight = targetHeight,
            _TargetStartIdx = targetStartIdx
        };
        depthPyramidShaderDataBuffer.SetData(shaderData);
        depthPyramidShaderDataBuffer.BindToComputeShader(shader);
        
        if (fromDepthTexture)
        {
            // Bound through the command buffer as the resolved depth target, looked up when the
            // buffer runs rather than taken from the texture found in late update.
            commandBuffer.SetComputeTextureParam(shader, kernel, TEXTURE_ID, BuiltinRenderTextureType.ResolvedDepth);
        }

        commandBuffer.BeginSample(sampleEvent);
        commandBuffer.DispatchCompute(shader, kernel, xDispatch, yDispatch, 1);
        commandBuffer.EndSample(sampleEvent);
    }

    [EventHandler]
    void Handle(OnCameraPreRender a)
    {
        if (!isSystemEnabled)
        {
            return;
        }
        
        if (depthMipsBuffer == null)
        {
            return;
        }

        // The hardware dispatch still runs when software queries are on, but its readbacks then
        // only release destroyed handles.
        UpdateHardwareQueries();
        if (enableSoftwareOcclusionQueries)
        {
            UpdateSoftwareQueries();
        }

        if (enableDebugTextures && depthMipDebugDatas != null)
        {
            foreach (var debugData in depthMipDebugDatas)
            {
                debugData.debugTexture.SetPixelData(debugData.debugTextureValues, 0, 0);
                debugData.debugTexture.Apply();
            }
        }
    }
    
    [EventHandler]
    void Handle(OnCameraPostRender a)
    {
        if (!isSystemEnabled)
        {
            return;
        }
        
        if (depthMipsBuffer == null)
        {
            return;
        }
        
        // Captured after rendering, so the next pre-render dispatch uses the camera state of the
        // frame just rendered, the frame whose depth the pyramid was built from.
        UpdateOcclusionQueryCameraShaderData();
    }
    
    [EventHandler]
    void handle(OnCameraIsUnderwaterChanged evt)
    {
        // Also reaches the shader at the next camera data refresh, in the z component of
        // _SizeBiasAndForceDisableOcclusion.
        forceDisableOcclusion = evt.isUnderwater;
    }

    /// <summary>
    /// Allocates a query even while the system is disabled, starting as not occluded, and returns
    /// the handle that later calls take.
    /// </summary>
    public int CreateOcclusionQuery(Vector3 pos, float radius)
    {
        return queries.Allocate(new OcclusionQuery()
        {
            center = pos,
            radius = radius,
        }, new OcclusionQueryResult()
        {
            isOccluded = 0,
        });
    }
    
    /// <summary>
    /// Edits change the query array and reach the GPU at the next pre-render upload; dispatches
    /// already in flight still reflect the old sphere.
    /// </summary>
    public void UpdateOcclusionQuery(int queryHandle, Vector3 pos, float radius)
    {
        if (!isSystemEnabled)
        {
            return;
        }

        ref var query = ref queries.GetData0Ref(queryHandle);
        query.center = pos;
        query.radius = radius;
    }

    /// <summary>
    /// While disabled, no readback can refer to the handle, so it is freed at once. Otherwise it is
    /// queued for the next dispatch and freed when that dispatch's readback is applied.
    /// </summary>
    public void DestroyOcclusionQuery(int queryHandle)
    {
        if (!isSystemEnabled)
        {
            queries.Free(queryHandle);
            return;
        }
        pendingQueryRemovals.Add(queryHandle);
    }

    /// <summary>
    /// Returns the last applied result, which on the hardware path comes from a dispatch several
    /// frames back.
    /// </summary>
    public bool IsOccluded(int queryHandle)
    {
        if (!isSystemEnabled)
        {
            return false;
        }
        if (forceDisableOcclusion)
        {
            return false;
        }
        return queries.GetData1Ref(queryHandle).isOccluded == 1;
    }
    
    private static Vector2 MatrixMultiply2x2(float m00, float m01, float m10, float m11, Vector2 v)
    {
        return new Vector2(m00 * v.x + m01 * v.y, m10 * v.x + m11 * v.y);
    }

    /// <summary>
    /// Uses a linear Contains for each slot, so the cost grows with queued frames times queries
    /// times freed handles.
    /// </summary>
    private void ForgetFreedHandles(List<int> freedHandles)
    {
        foreach (var laterFrame in queuedFrameDatas)
        {
            for (int i = 0; i < laterFrame.QueryCount; i++)
            {
                if (freedHandles.Contains(laterFrame.idxToHandle[i]))
                {
                    laterFrame.idxToHandle[i] = INVALID_QUERY_HANDLE;
                }
            }
        }
    }

    /// <summary>
    /// Turns a 0..1 coordinate into a texel index, clamping values outside that range to the edges.
    /// On a 7-texel axis, 0.5 gives 3, and exactly 1.0 gives 7, which is clamped to 6.
    /// </summary>
    private static int UVToTs(float value, int textureDimension)
    {
        if (value < 0.0f)
        {
            return 0;
        }
        if (value > 1.0f)
        {
            return textureDimension - 1;
        }
        
        float v = textureDimension * value;
        return (int)Math.Min(Math.Max(0.0f, v), textureDimension - 1);
    }

    /// <summary>
    /// Only x and y are used; the caller's Vector2 argument converts with z set to 0.
    /// </summary>
    private static Vector2Int UVToTS(Vector3 ndc, int textureWidth, int textureHeight)
    {
        return new Vector2Int(UVToTs(ndc.x, textureWidth), UVToTs(ndc.y, textureHeight));
    }

    private float SampleDepth(DepthMip depthMip, int x, int y)
    {
        // Callers pass coordinates up to x+1 and y+1 from a clamped texel. These clamp to the
        // last texel of the mip.
        x = Math.Min(x, depthMip.width - 1);
        y = Math.Min(y, depthMip.height - 1);
        // Levels are stored row by row from startOffset, so texel (1,0) of the 2x1 level at offset
        // 8 reads index 9.
        return depthMipData[depthMip.startOffset + x + y * depthMip.width];
    }

    bool isFirstUpdate = true;

    private bool isSystemEnabled = true;
    
    /// <summary>
    /// Property IDs resolved once, then used by the shader and command buffer calls.
    /// </summary>
    private int TEXTURE_ID = Shader.PropertyToID("_Texture");
    private int CAMERA_DEPTH_TEXTURE_ID = Shader.PropertyToID("_CameraDepthTexture");
    private int MIP_DATA_ID = Shader.PropertyToID("_MipData");
    private int NUM_QUERIES_ID = Shader.PropertyToID("_NumQueries");
    private int QUERIES_ID = Shader.PropertyToID("_Queries");
    private int QUERY_RESULTS_ID = Shader.PropertyToID("_QueryResults");
    private int NUM_DEPTH_MIPS_ID = Shader.PropertyToID("_NumDepthMips");
    private int DEPTH_MIPS_ID = Shader.PropertyToID("_DepthMips");
    private int DEPTH_MIP_DATA_ID = Shader.PropertyToID("_DepthMipData");
    private int kernel_CSGenerateMipFromMipData;
    private int kernel_CSGenerateMipFromTexture;

    private int occlusionFrameLatency = 0;
    /// <summary>
    /// Debug toggle that skips both the pyramid dispatches and the culling dispatch.
    /// </summary>
    private bool skipComputeDispatches = false;

    [StructLayout(LayoutKind.Sequential)]
    private struct DepthMip
    {
        public int startOffset;
        public int width;
        public int height;
    }
    private List<DepthMip> depthMips = new List<DepthMip>();

    [StructLayout(LayoutKind.Sequential)]
    private struct DepthPyramidShaderData
    {
        public int _SourceWidth;
        public int _SourceHeight;
        public int _SourceWidthIsOdd;
        public int _SourceHeightIsOdd;
        public int _SourceStartIdx;
        public int _TargetWidth;
        public int _TargetHeight;
        public int _TargetStartIdx;
    }

    private ComputeShader[] depthPyramidShaders;
    private ShaderConstantBuffer<DepthPyramidShaderData>[] depthPyramidShaderDataBuffers;

    private bool forceDisableOcclusion = false;
    /// <summary>
    /// Debug textures are created only when the layout is rebuilt while this is set.
    /// </summary>
    private bool enableDebugTextures = false;
    private bool enableSoftwareOcclusionQueries = false;
    private bool waitForAllRequestsAtBeginningOfFrame = false;
    
    private struct DepthMipDebugData
    {
        public Texture2D debugTexture;
        public float[] debugTextureValues;
    }
    private List<DepthMipDebugData> depthMipDebugDatas = new List<DepthMipDebugData>();

    private float[] depthMipData = null;

    private ComputeBuffer depthMipDataBuffer = null;

    /// <summary>
    /// Packed store of query spheres and their result flags, addressed by handle; ItemBuffer0 is
    /// uploaded for each dispatch.
    /// </summary>
    private PackedHandleArray2<OcclusionQuery, OcclusionQueryResult> queries = new PackedHandleArray2<OcclusionQuery, OcclusionQueryResult>(4);
    /// <summary>
    /// Handles destroyed since the last dispatch; the list is swapped into the next frame data.
    /// </summary>
    private List<int> pendingQueryRemovals = new List<int>();
    /// <summary>
    /// Frames whose readback has been issued, oldest first.
    /// </summary>
    private Queue<OcclusionFrameData> queuedFrameDatas = new Queue<OcclusionFrameData>();
    /// <summary>
    /// Frames whose results have been applied, reused from the end like a stack.
    /// </summary>
    private List<OcclusionFrameData> freeFrameDatas = new List<OcclusionFrameData>();

    [StructLayout(LayoutKind.Sequential)]
    private struct OcclusionQueryResult
    {
        public int isOccluded;
    }
    [StructLayout(LayoutKind.Sequential)]
    private struct OcclusionQuery
    {
        public Vector3 center;
        public float radius;
    }
    private ComputeBuffer queryBuffer = null;

    private OcclusionCullingTuning tuning = null;

    private CommandBuffer depthPyramidCommandBuffer = new CommandBuffer();
    /// <summary>
    /// The pyramid command buffer runs before lighting within the camera's render.
    /// </summary>
    CameraEvent depthPyramidCameraEvent = CameraEvent.BeforeLighting;

    private ComputeBuffer depthMipsBuffer = null;
    
    [StructLayout(LayoutKind.Sequential)]
    private struct OcclusionCullingShaderData
    {
        public Matrix4x4 _ViewMatrix;
        public Vector4 _SizeBiasAndForceDisableOcclusion;
        public Vector4 _ProjectionParameters;
    }

    private ShaderConstantBuffer<OcclusionCullingShaderData> occlusionCullingShaderDataBuffer = null;
    OcclusionCullingShaderData occlusionShaderData = default;

    public override void DrawEditor(EditorGUI gui)
    {
        gui.Object(tuning);
        gui.Checkbox("Software Occlusion Queries", ref enableSoftwareOcclusionQueries);
        gui.Checkbox("Force Disable Occlusion", ref forceDisableOcclusion);
        gui.Checkbox("Wait for all requests at beginning of frame:", ref waitForAllRequestsAtBeginningOfFrame);
        gui.Checkbox("Skip compute dispatches:", ref skipComputeDispatches);
        // Shows the frame latency of the most recently drained readback.
        gui.Text($"Latency: {occlusionFrameLatency} frames");

        if (enableDebugTextures)
        {
            for (int i = 0; i < depthMips.Count; i++)
            {
                DepthMip mip = depthMips[i];
                DepthMipDebugData debugData = depthMipDebugDatas[i];
                gui.Text($"Mip{i}(w={mip.width},h={mip.height}:");
                gui.DrawTexture(debugData.debugTexture, 512, 512);
            }
        }
    }
}
