/*
 * Merges readable meshes that share one vertex layout and index format into a single Mesh, whose
 * submeshes are those of every source mesh laid end to end. It also records, for each source mesh,
 * where each of its submeshes lands. registerMesh only queues the mesh and works out its offsets
 * from running counters; getMesh performs the merge, rebuilding the whole Mesh from the current
 * batched contents plus the queued meshes. The Mesh-wrapping constructor instead describes an
 * existing mesh's own submeshes and never merges. Source meshes are identified by
 * Mesh.GetInstanceID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using Object = System.Object;

public class MeshBatch
{
    /// <summary>
    /// The vertex layout shared by every mesh in the batch. The merge uses it to decide which
    /// attribute streams to copy and at what UV width.
    /// </summary>
    private VertexAttributeDescriptor[] descriptors;
    private IndexFormat indexFormat;
    
    private Mesh batchedMesh;

    /// <summary>
    /// Entries per source mesh instance id. A repeat registerMesh call for the same mesh returns
    /// the stored array instead of queueing the mesh again.
    /// </summary>
    private Dictionary<int, MeshBatchingSystem.SubMeshEntry[]> registeredMeshes = new();
    /// <summary>
    /// Totals of vertices and indices over every mesh registered so far, including queued ones that
    /// are not merged yet; they become the base offsets of the next mesh registered.
    /// </summary>
    private int runningVertexOffset;
    private int runningIndexOffset;

    private List<Mesh> meshesToCombine = new();
    private List<MeshBatchingSystem.SubMeshEntry> batchedMeshSubMeshEntries = new();

    /// <summary>
    /// Wraps a mesh as it is. The entries copy Unity's own submesh descriptors, so subMeshIdx is
    /// the original index. No mesh is queued, so getMesh returns this mesh unchanged.
    /// </summary>
    public MeshBatch(Mesh mesh)
    {
        MeshBatchingSystem.SubMeshEntry[] entries = new MeshBatchingSystem.SubMeshEntry[mesh.subMeshCount];
        for (int i = 0; i < entries.Length; ++i)
        {
            var subMesh = mesh.GetSubMesh(i);
            entries[i] = new MeshBatchingSystem.SubMeshEntry()
            {
                indexCount = subMesh.indexCount,
                baseIndexOffset = subMesh.indexStart,
                baseVertexOffset = subMesh.baseVertex,
                vertexCount = subMesh.vertexCount,
                subMeshIdx = i,
            };
        }
        registeredMeshes[mesh.GetInstanceID()] = entries;
        batchedMesh = mesh;
    }
    
    public MeshBatch(VertexAttributeDescriptor[] descriptors, IndexFormat indexFormat)
    {
        this.descriptors = descriptors;
        this.indexFormat = indexFormat;
        // Starts as an empty mesh with the batch's index format; the first merge fills it.
        batchedMesh = new Mesh();
        batchedMesh.name = "MeshBatch";
        batchedMesh.indexFormat = indexFormat;
    }

    /// <summary>
    /// Order-sensitive comparison: the same attributes listed in a different order count as a
    /// different layout, and the index format must also match.
    /// </summary>
    public bool isDescriptorSameAs(List<VertexAttributeDescriptor> descriptors, IndexFormat indexFormat)
    {
        if (descriptors.Count != this.descriptors.Length)
        {
            return false;
        }

        for (var i = 0; i < descriptors.Count; ++i)
        {
            if (descriptors[i] != this.descriptors[i])
            {
                return false;
            }
        }

        return this.indexFormat == indexFormat;
    }

    /// <summary>
    /// Example: the batch holds mesh A (100 vertices, one submesh of 300 indices), and B is
    /// registered with 50 vertices and submeshes of 60 and 30 indices. B's entries get
    /// baseIndexOffset 300 and 360, baseVertexOffset 100 plus each submesh's own baseVertex, and
    /// subMeshIdx 1 and 2. The counters then become 150 and 390.
    /// </summary>
    public MeshBatchingSystem.SubMeshEntry[] registerMesh(Mesh mesh)
    {
        if (registeredMeshes.TryGetValue(mesh.GetInstanceID(), out var entries))
        {
            return entries;
        }
        
        meshesToCombine.Add(mesh);

        entries = new MeshBatchingSystem.SubMeshEntry[mesh.subMeshCount];
        for (int i = 0; i < entries.Length; ++i)
        {
            var subMesh = mesh.GetSubMesh(i);
            entries[i] = new MeshBatchingSystem.SubMeshEntry()
            {
                baseIndexOffset = runningIndexOffset,
                baseVertexOffset = runningVertexOffset + subMesh.baseVertex,
                vertexCount = mesh.vertexCount,
                indexCount = (int)mesh.GetIndexCount(i),
                subMeshIdx = batchedMeshSubMeshEntries.Count + i,
            };
            runningIndexOffset += (int) mesh.GetIndexCount(i);
        }

        runningVertexOffset += mesh.vertexCount;
        registeredMeshes[mesh.GetInstanceID()] = entries;
        batchedMeshSubMeshEntries.AddRange(entries);
        
        return entries;
    }

    public MeshBatchingSystem.SubMeshEntry[] GetSubMeshEntries(int meshId)
    {
        // Throws KeyNotFoundException for a mesh id that was never registered with this batch.
        return registeredMeshes[meshId];
    }

    /// <summary>
    /// Always returns the same Mesh object, so earlier holders of it see the rebuilt contents after
    /// a merge.
    /// </summary>
    public Mesh getMesh()
    {
        flushCombinedMeshes();
        return batchedMesh;
    }

    // RE-Create mesh from all the meshes registered
    private void flushCombinedMeshes()
    {
        // With nothing queued, the existing merged mesh is already current.
        if (meshesToCombine.Count == 0)
            return;
        
        // The current batched mesh goes first, so data merged earlier keeps offset 0 and the
        // entries already handed out stay valid. On the first merge it is empty and contributes
        // nothing.
        meshesToCombine.Insert(0, batchedMesh);

        int totalVertices = 0;
        UInt32 totalIndices = 0;
        bool is16Bit = indexFormat == IndexFormat.UInt16;
        
        bool hasNormalData = false;
        bool hasTangentData = false;
        bool hasColorData = false;

        // Unity meshes have eight UV channels, TexCoord0 to TexCoord7.
        int uvChannelCount = 8;
        bool[] hasUvChannelData = new bool[uvChannelCount];
        int[] uvChannelSize = new int[uvChannelCount];

        // It could be nice to be able to use SoA for bursts, but the combine is only done currently when
        // requesting a mesh batch so it is very unlikely that the stream will remain in L2 or L1
        Vector3[] vertices;
        ushort[] indices16Bit;
        int[] indices32Bit;
        Vector3[] normals;
        Vector4[] tangents;
        Color[] colors;
        Vector4[][] uv4s = new Vector4[uvChannelCount][]; // We only support up to 4 for now
        Vector3[][] uv3s = new Vector3[uvChannelCount][]; 
        Vector2[][] uv2s = new Vector2[uvChannelCount][];

        var tempUVs4 = new List<Vector4>();
        var tempUVs3 = new List<Vector3>();
        var tempUVs2 = new List<Vector2>();

        // Only the batch's descriptors decide which streams are copied. Position is skipped here
        // because it is always copied, and any attribute not listed, such as blend weights,
        // throws.
        foreach (var descriptor in descriptors)
        {
            switch (descriptor.attribute)
            {
                case VertexAttribute.Position: continue;
                case VertexAttribute.Normal:
                    hasNormalData = true;
                    break;
                case VertexAttribute.Color:
                    hasColorData = true;
                    break;
                case VertexAttribute.Tangent:
                    hasTangentData = true;
                    break;
                case VertexAttribute.TexCoord0:
                    hasUvChannelData[0] = true;
                    // The dimension (2, 3 or 4) selects which of the uv2s, uv3s or uv4s arrays
                    // this channel uses.
                    uvChannelSize[0] = descriptor.dimension;
                    break;
                case VertexAttribute.TexCoord1:
                    hasUvChannelData[1] = true;
                    uvChannelSize[1] = descriptor.dimension;
                    break;
                case VertexAttribute.TexCoord2:
                    hasUvChannelData[2] = true;
                    uvChannelSize[2] = descriptor.dimension;
                    break;
                case VertexAttribute.TexCoord3:
                    hasUvChannelData[3] = true;
                    uvChannelSize[3] = descriptor.dimension;
                    break;
                case VertexAttribute.TexCoord4:
                    hasUvChannelData[4] = true;
                    uvChannelSize[4] = descriptor.dimension;
                    break;
                case VertexAttribute.TexCoord5:
                    hasUvChannelData[5] = true;
                    uvChannelSize[5] = descriptor.dimension;
                    break;
                case VertexAttribute.TexCoord6:
                    hasUvChannelData[6] = true;
                    uvChannelSize[6] = descriptor.dimension;
                    break;
                case VertexAttribute.TexCoord7:
                    hasUvChannelData[7] = true;
                    uvChannelSize[7] = descriptor.dimension;
                    break;
                default:
                    throw new Exception($"Unhandled vertex attribute: {descriptor.attribute}");
            }
        }

        // Totals cover the previously merged mesh plus every queued mesh, giving the full size of
        // the rebuilt arrays.
        foreach (var mesh in meshesToCombine)
        {
            totalVertices += mesh.vertexCount;
            for (int i = 0; i < mesh.subMeshCount; ++i)
            {
                totalIndices += mesh.GetIndexCount(i);
            }
        }

        vertices = new Vector3[totalVertices];
        indices16Bit = is16Bit ? new ushort[totalIndices] : null;
        indices32Bit = !is16Bit ? new int[totalIndices] : null;
        normals = hasNormalData ? new Vector3[totalVertices] : null;
        tangents = hasTangentData ? new Vector4[totalVertices] : null;
        colors = hasColorData ? new Color[totalVertices] : null;
        
        for (var i = 0; i < uvChannelCount; ++i)
        {
            if (!hasUvChannelData[i])
                continue;
            
            // A channel whose dimension is not 2, 3 or 4 is logged and gets no array; the copy
            // step and the apply step both skip it.
            if (uvChannelSize[i] == 4)
            {
                uv4s[i] = new Vector4[totalVertices];
            } else if(uvChannelSize[i] == 3)
            {
                uv3s[i] = new Vector3[totalVertices];
            } else if(uvChannelSize[i] == 2)
            {
                uv2s[i] = new Vector2[totalVertices];
            }
            else
            {
                Debug.LogError($"Unhandled uv channel size: {uvChannelSize[i]}");
            }
        }
        
        /// Merge all the added meshes into the batched mesh
        int vertexOffset = 0;
        int indexOffset = 0;

        foreach (var mesh in meshesToCombine)
        {
            var meshVertices = mesh.vertices;
            // Each stream is written at vertexOffset. That offset advances by the vertex count, so
            // a stream shorter than the mesh leaves default values in its slots instead of
            // shifting the following meshes.
            Array.Copy(meshVertices, 0, vertices, vertexOffset, meshVertices.Length);

            if (hasNormalData)
            {
                var meshNormals = mesh.normals;
                Array.Copy(meshNormals, 0, normals, vertexOffset, meshNormals.Length);
            }

            if (hasTangentData)
            {
                var meshTangents = mesh.tangents;
                Array.Copy(meshTangents, 0, tangents, vertexOffset, meshTangents.Length);
            }

            if (hasColorData)
            {
                var meshColors = mesh.colors;
                Array.Copy(meshColors, 0, colors, vertexOffset, meshColors.Length);
            }

            for (int i = 0; i < uvChannelCount; ++i)
            {
                if (!hasUvChannelData[i])
                {
                    continue;
                }
                
                if (uvChannelSize[i] == 4)
                {
                    // The temp lists are cleared and refilled for each mesh and channel, so they
                    // are reused across the whole merge.
                    tempUVs4.Clear();
                    mesh.GetUVs(i, tempUVs4);
                    var uvs = uv4s[i];
                    for (var tempIndex = 0; tempIndex < tempUVs4.Count; ++ tempIndex)
                    {
                        uvs[vertexOffset + tempIndex] = tempUVs4[tempIndex];
                    }
                } else if(uvChannelSize[i] == 3)
                {
                    tempUVs3.Clear();
                    mesh.GetUVs(i, tempUVs3);
                    var uvs = uv3s[i];
                    for (var tempIndex = 0; tempIndex < tempUVs3.Count; ++ tempIndex)
                    {
                        uvs[vertexOffset + tempIndex] = tempUVs3[tempIndex];
                    }
                }else if(uvChannelSize[i] == 2)
                {
                    tempUVs2.Clear();
                    mesh.GetUVs(i, tempUVs2);
                    var uvs = uv2s[i];
                    for (var tempIndex = 0; tempIndex < tempUVs2.Count; ++ tempIndex)
                    {
                        uvs[vertexOffset + tempIndex] = tempUVs2[tempIndex];
                    }
                }
            }

            vertexOffset += meshVertices.Length;

            for (int subMesh = 0; subMesh < mesh.subMeshCount; ++subMesh)
            {
                // applyBaseVertex = false returns raw indices, matching the per-submesh baseVertex
                // recorded at registration.
                var meshIndices = mesh.GetIndices(subMesh, false);
                for (int indexIndex = 0; indexIndex < meshIndices.Length; ++indexIndex)
                {
                    int meshIndex = meshIndices[indexIndex];
                    if (is16Bit)
                    {
                        // Indices are written at the running indexOffset, so each submesh range
                        // follows the previous one in the same order as the entries'
                        // baseIndexOffset values.
                        indices16Bit[indexIndex + indexOffset] = (UInt16) meshIndex;    
                    }
                    else
                    {
                        indices32Bit[indexIndex + indexOffset] = meshIndex;
                    }
                }

                indexOffset += meshIndices.Length;
            }
        }

        // Apply
        batchedMesh.Clear();
        batchedMesh.SetVertices(vertices);
        if (hasNormalData)
        {
            batchedMesh.SetNormals(normals);
        }
        if (hasTangentData)
        {
            batchedMesh.SetTangents(tangents);
        }
        if (hasColorData)
        {
            batchedMesh.SetColors(colors);
        }
        for (var i = 0; i < uvChannelCount; ++i)
        {
            if (!hasUvChannelData[i])
            {
                continue;
            }

            var channelSize = uvChannelSize[i];
            if (channelSize == 4)
            {
                batchedMesh.SetUVs(i, uv4s[i]);
            }
            else if (channelSize == 3)
            {
                batchedMesh.SetUVs(i, uv3s[i]);
            }
            else if (channelSize == 2)
            {
                batchedMesh.SetUVs(i, uv2s[i]);
            }
            else
            {
                Debug.LogError($"Unhandled uv channel size: {channelSize}");
            }
        }

        if (is16Bit)
        {
            // All indices are first set as one submesh; the submesh count and the SetSubMesh calls
            // below then split them into the recorded ranges.
            batchedMesh.SetIndices(indices16Bit, MeshTopology.Triangles, 0, calculateBounds: false);    
        }
        else
        {
            batchedMesh.SetIndices(indices32Bit, MeshTopology.Triangles, 0, calculateBounds: false);
        }

        // One submesh per recorded entry, in registration order, matching the subMeshIdx values
        // handed out.
        batchedMesh.subMeshCount = batchedMeshSubMeshEntries.Count;

        for (int i = 0; i < batchedMeshSubMeshEntries.Count; ++i)
        {
            var entry = batchedMeshSubMeshEntries[i];
            batchedMesh.SetSubMesh(i, new SubMeshDescriptor()
            {
                indexStart = entry.baseIndexOffset,
                indexCount = entry.indexCount,
                baseVertex = entry.baseVertexOffset,
                vertexCount = entry.vertexCount,
                topology = MeshTopology.Triangles,
            });
        }

        // The running counter from registration must equal the rebuilt vertex count; a mismatch is
        // only logged.
        if (runningVertexOffset != batchedMesh.vertexCount)
        {
            Debug.LogError($"{runningVertexOffset} != {batchedMesh.vertexCount}");
        }
        
        // Clearing the queue makes later getMesh calls return the mesh directly until another mesh
        // is registered.
        meshesToCombine.Clear();
    }
}
