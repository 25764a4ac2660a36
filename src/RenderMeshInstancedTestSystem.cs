/*
 * Compares Unity's mesh-drawing paths by drawing many copies of every renderer in a tuning prefab.
 * Each late update rebuilds the draw list when the prefab, instance count or pass count has
 * changed. drawMesh then issues the Graphics.DrawMesh variants and renderMesh the RenderMesh
 * variants, each gated by its own tuning flag. setupDrawCalls builds one DrawCall per renderer
 * material slot, holding its matrices, a structured matrix buffer bound through a property block,
 * and render parameters. It then fills two shared indirect-argument buffers, indexed by each
 * call's position in the list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using RENMETIX.Profiling;
using UnityEngine;
using UnityEngine.Rendering;

public class RenderMeshInstancedTestSystem : RENMETIX.SystemManager.System
{
    private class Markers
    {
        public static readonly ProfilerMarker setup = new ProfilerMarker(nameof(setup));
        public static readonly ProfilerMarker drawMesh = new ProfilerMarker(nameof(drawMesh));
        public static readonly ProfilerMarker renderMesh = new ProfilerMarker(nameof(renderMesh));
    }

    /// <summary>
    /// Order matters: each entry's indirectArgsIdx equals its position in this list, and both
    /// indirect buffers are indexed by it.
    /// </summary>
    private List<DrawCall> drawCalls;
    /// <summary>
    /// Holds one IndirectArgsData per draw call, read by DrawMeshInstancedIndirect at a byte
    /// offset.
    /// </summary>
    private ComputeBuffer indirectArgsBuffer;
    /// <summary>
    /// Holds numPasses indexed-draw commands per draw call, read by RenderMeshIndirect.
    /// </summary>
    private GraphicsBuffer indirectCommandBuffer;

    private RenderMeshInstancedTestTuning tuning;

    /// <summary>
    /// Values seen at the last rebuild; a difference in any of them triggers setupDrawCalls.
    /// </summary>
    private GameObject lastPrefab;
    private int lastDrawCallCount;
    private int lastNumPassesCount;

    [EventHandler]
    private void handle(OnLateUpdate _)
    {
        // Without a prefab nothing is set up or drawn.
        if (tuning.prefab == null)
        {
            return;
        }

        if (   lastPrefab != tuning.prefab
            || lastDrawCallCount != tuning.instanceCount
            || lastNumPassesCount != tuning.numPasses)
        {
            setupDrawCalls();
            lastPrefab = tuning.prefab;
            lastDrawCallCount = tuning.instanceCount;
            lastNumPassesCount = tuning.numPasses;
        }

        // Both passes run every frame, so with several flags set the same geometry is submitted by
        // more than one path.
        drawMesh(drawCalls);
        renderMesh(drawCalls);
    }

    private void setupDrawCalls()
    {
        using (Markers.setup.Auto())
        {
            drawCalls.Clear();

            foreach (MeshRenderer meshRenderer in tuning.prefab.GetComponentsInChildren<MeshRenderer>())
            {
                Material[] materials = meshRenderer.sharedMaterials;

                Matrix4x4 initialMatrix = meshRenderer.localToWorldMatrix;

                // Material slot i is drawn as submesh i, which gives one draw call per slot.
                for (int materialIdx = 0; materialIdx < materials.Length; ++materialIdx)
                {
                    Matrix4x4[] matrices = new Matrix4x4[tuning.instanceCount];
                    InstanceData[] instanceData = new InstanceData[tuning.instanceCount];
                    ComputeBuffer matrixBuffer;
                    Material material;
                    MaterialPropertyBlock propertyBlock;
                    RenderParams renderParams;

                    for (int instanceIdx = 0; instanceIdx < tuning.instanceCount; ++instanceIdx)
                    {
                        // Each copy is shifted along world z by its index divided by 100, applied
                        // after the renderer's own transform, so instance 250 sits 2.5 units
                        // further along z.
                        matrices[instanceIdx] = Matrix4x4.Translate(new Vector3(0, 0, instanceIdx / 100f)) * initialMatrix;
                        // The instance data passed to RenderMeshInstanced holds the unshifted
                        // renderer matrix for every copy.
                        instanceData[instanceIdx] = new InstanceData()
                        {
                            objectToWorld = initialMatrix,
                        };
                    }

                    // An immutable buffer with one Matrix4x4 per instance, filled once and bound
                    // to the property block under the name matrices.
                    matrixBuffer = new ComputeBuffer(matrices.Length, Marshal.SizeOf<Matrix4x4>(), ComputeBufferType.Structured, ComputeBufferMode.Immutable);
                    matrixBuffer.SetData(matrices);

                    material = materials[materialIdx];
                    propertyBlock = new MaterialPropertyBlock();
                    propertyBlock.SetBuffer("matrices", matrixBuffer);

                    renderParams = new RenderParams
                                   {
                                       material = materials[materialIdx],
                                       camera = null,
                                       layer = 0,
                                       reflectionProbeUsage = ReflectionProbeUsage.Off,
                                       receiveShadows = true,
                                       shadowCastingMode = meshRenderer.shadowCastingMode,
                                       worldBounds = meshRenderer.bounds,

                                       matProps = propertyBlock,
                                   };

                    drawCalls.Add(new DrawCall()
                                  {
                                      material = material,
                                      mesh = meshRenderer.GetComponent<MeshFilter>().sharedMesh,
                                      renderParams = renderParams,
                                      subMeshIdx = materialIdx,
                                      matrices = matrices,
                                      instanceData = instanceData,
                                      receiveShadows = meshRenderer.receiveShadows,
                                      shadowCastingMode = meshRenderer.shadowCastingMode,
                                      matrixBuffer = matrixBuffer,
                                      indirectArgsIdx = drawCalls.Count,
                                      propertyBlock = propertyBlock,
                                  });
                }
            }

            // Sized from the final list count, so it can only be created after every draw call has
            // been added.
            indirectArgsBuffer = new ComputeBuffer(drawCalls.Count, Marshal.SizeOf<IndirectArgsData>(), ComputeBufferType.IndirectArguments, ComputeBufferMode.Immutable);
            // Holds drawCalls.Count times numPasses commands.
            indirectCommandBuffer = new GraphicsBuffer(GraphicsBuffer.Target.IndirectArguments, drawCalls.Count * tuning.numPasses, Marshal.SizeOf<GraphicsBuffer.IndirectDrawIndexedArgs>());

            IndirectArgsData[] argsData = new IndirectArgsData[drawCalls.Count];
            GraphicsBuffer.IndirectDrawIndexedArgs[] commandData = new GraphicsBuffer.IndirectDrawIndexedArgs[drawCalls.Count * tuning.numPasses];

            foreach (DrawCall drawCall in drawCalls)
            {
                argsData[drawCall.indirectArgsIdx] = new IndirectArgsData()
                                                     {
                                                         indexCount = (int)drawCall.mesh.GetIndexCount(drawCall.subMeshIdx),
                                                         instanceCount = tuning.instanceCount,
                                                         indexBufferOffset = (int)drawCall.mesh.GetIndexStart(drawCall.subMeshIdx),
                                                         vertexBufferOffset = drawCall.mesh.GetSubMesh(drawCall.subMeshIdx).baseVertex,
                                                         instanceBufferOffset = 0,
                                                     };

                for (int passId = 0; passId < tuning.numPasses; passId++)
                {
                    // A call's commands are contiguous: with numPasses 3, call 2 fills entries 6,
                    // 7 and 8, all with identical arguments.
                    commandData[drawCall.indirectArgsIdx * tuning.numPasses + passId] = new GraphicsBuffer.IndirectDrawIndexedArgs()
                                                                                        {
                                                                                            indexCountPerInstance = drawCall.mesh.GetIndexCount(drawCall.subMeshIdx),
                                                                                            instanceCount = (uint)tuning.instanceCount,
                                                                                            startIndex = drawCall.mesh.GetIndexStart(drawCall.subMeshIdx),
                                                                                            baseVertexIndex = (uint)drawCall.mesh.GetSubMesh(drawCall.subMeshIdx).baseVertex,
                                                                                            startInstance = 0,
                                                                                        };
                }
            }

            indirectArgsBuffer.SetData(argsData);
            indirectCommandBuffer.SetData(commandData);
        }
    }

    private void drawMesh(List<DrawCall> drawCalls)
    {
        using (Markers.drawMesh.Auto())
        {
            foreach (DrawCall drawCall in drawCalls)
            {
                DrawCall draw = drawCall;

                if (tuning.drawMeshInstancedIndirect)
                {
                    // Each pass resubmits the same indirect arguments. The offset is in bytes, so
                    // call 2 reads from twice the struct size.
                    for (int passId = 0; passId < tuning.numPasses; passId++)
                    {
                        Graphics.DrawMeshInstancedIndirect(draw.mesh,
                                                           draw.subMeshIdx,
                                                           draw.material,
                                                           draw.renderParams.worldBounds,
                                                           indirectArgsBuffer,
                                                           draw.indirectArgsIdx * Marshal.SizeOf<IndirectArgsData>(),
                                                           draw.propertyBlock,
                                                           draw.shadowCastingMode,
                                                           draw.receiveShadows);
                    }
                }

                if (tuning.drawMeshInstanced)
                {
                    // Matrices are read from the array on the CPU, and the property block with the
                    // matrix buffer is passed as well.
                    Graphics.DrawMeshInstanced(draw.mesh,
                                               draw.subMeshIdx,
                                               draw.material,
                                               draw.matrices,
                                               tuning.instanceCount,
                                               draw.propertyBlock,
                                               draw.shadowCastingMode,
                                               draw.receiveShadows);
                }

                if (tuning.drawMesh)
                {
                    // Issues one call per copy, on layer 0 with no camera specified.
                    for (int instanceIdx = 0; instanceIdx < tuning.instanceCount; instanceIdx++)
                    {
                        Matrix4x4 matrix = draw.matrices[instanceIdx];
                        Graphics.DrawMesh(draw.mesh,
                                          matrix,
                                          draw.material,
                                          0,
                                          null,
                                          draw.subMeshIdx,
                                          draw.propertyBlock);
                    }
                }
            }
        }
    }

    private void renderMesh(List<DrawCall> drawCalls)
    {
        using (Markers.renderMesh.Auto())
        {
            foreach (DrawCall drawCall in drawCalls)
            {
                DrawCall draw = drawCall;

                if (tuning.renderMeshInstancedIndirect)
                {
                    // Draws numPasses commands starting at this call's first slot in the command
                    // buffer.
                    Graphics.RenderMeshIndirect(in draw.renderParams, draw.mesh, indirectCommandBuffer, tuning.numPasses, draw.indirectArgsIdx * tuning.numPasses);
                }

                if (tuning.renderMeshInstanced)
                {
                    // Takes the instance data array, not the shifted matrices.
                    Graphics.RenderMeshInstanced(draw.renderParams, draw.mesh, draw.subMeshIdx, draw.instanceData, tuning.instanceCount);
                }

                if (tuning.renderMesh)
                {
                    for (int instanceIdx = 0; instanceIdx < tuning.instanceCount; instanceIdx++)
                    {
                        Matrix4x4 matrix = draw.matrices[instanceIdx];

                        // Issues one RenderMesh call per copy, using the shifted matrix.
                        Graphics.RenderMesh(draw.renderParams, draw.mesh, draw.subMeshIdx, matrix);
                    }
                }
            }
        }
    }
}
