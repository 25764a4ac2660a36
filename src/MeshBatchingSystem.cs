/*
 * Gives each mesh a MeshBatch and caches the result by instance id, so registering the same mesh
 * again returns the same batch and submesh entries. Unreadable meshes get their own batch that
 * wraps them without merging. Readable meshes join the first existing batch whose vertex layout
 * and index format match exactly, or a new batch created for that layout.
 */
using System;
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Serialization;

public class MeshBatchingSystem : RENMETIX.SystemManager.System
{
    private Dictionary<Int32, MeshBatchInfo> registeredMeshes;
    
    /// <summary>
    /// Scratch list, refilled with the mesh's vertex attributes on each registration.
    /// </summary>
    private List<VertexAttributeDescriptor> vertexAttributeDescriptors;

    private List<MeshBatch> batches;

    /// <summary>
    /// Where one source submesh lives in its batch's mesh; subMeshIdx is the submesh index to draw.
    /// </summary>
    public struct SubMeshEntry
    {
        public int vertexCount;
        public int indexCount;
        public int baseVertexOffset;
        public int baseIndexOffset;
        public int subMeshIdx;
    }
    
    public struct MeshBatchInfo
    {
        public MeshBatch batch;
        public SubMeshEntry[] subMeshEntries;
    }
    
    public MeshBatchInfo registerMesh(Mesh mesh)
    {
        if (registeredMeshes.TryGetValue(mesh.GetInstanceID(), out var batchInfo))
        {
            return batchInfo;
        }
        
        // A mesh that is not readable cannot have its vertex data read on the CPU, so it is not
        // merged with others.
        if (!mesh.isReadable)
        {
            var batch = new MeshBatch(mesh);
            batchInfo = new MeshBatchInfo()
            {
                batch = batch,
                subMeshEntries = batch.GetSubMeshEntries(mesh.GetInstanceID()),
            };
        }
        else
        {
            vertexAttributeDescriptors.Clear();
            mesh.GetVertexAttributes(vertexAttributeDescriptors);

            MeshBatch bestBatch = null;
            // Linear scan that takes the first batch with a matching layout.
            foreach (var batch in batches)
            {
                if (batch.isDescriptorSameAs(vertexAttributeDescriptors, mesh.indexFormat))
                {
                    bestBatch = batch;
                    break;
                }
            }

            if (bestBatch == null)
            {
                // ToArray copies the layout, because vertexAttributeDescriptors is refilled on the
                // next call.
                bestBatch = new MeshBatch(vertexAttributeDescriptors.ToArray(), mesh.indexFormat);
                batches.Add(bestBatch);
            }
            
            var subEntries = bestBatch.registerMesh(mesh);

            batchInfo = new MeshBatchInfo()
            {
                batch = bestBatch,
                subMeshEntries = subEntries,
            };
        }
        
        registeredMeshes[mesh.GetInstanceID()] = batchInfo;
        return batchInfo;
    }
}
