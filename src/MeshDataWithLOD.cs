/*
 * Holds one VoxelMeshData per level of detail and applies each edit to every level, so all levels
 * stay in step. Transforms change the held meshes in place. Duplicate gives a separate copy of
 * each level, and Combine merges several instances level by level into a new one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

using RENMETIX;
using C3.Profiling;

public class MeshDataWithLOD
{
    private VoxelMeshData[] lods;

    public MeshDataWithLOD(VoxelMeshData[] lods)
    {
        // Keeps the caller's array itself, so later changes to that array show through here.
        this.lods = lods;
    }

    public VoxelMeshData GetLOD(int lod)
    {
        return lods[lod];
    }

    public MeshDataWithLOD Duplicate()
    {
        var results = new VoxelMeshData[lods.Length];
        for (int i = 0; i < lods.Length; ++i)
        {
            results[i] = lods[i].Duplicate();
        }
        return new MeshDataWithLOD(results);
    }

    public void Offset(Vector3 offset)
    {
        foreach (var mesh in lods)
        {
            mesh.Offset(offset);
        }
    }

    public void Rotate(Quaternion quaternion)
    {
        foreach (var mesh in lods)
        {
            mesh.Rotate(quaternion);
        }
    }

    public void Mirror(VoxelMeshData.MirrorAxis axis)
    {
        foreach (var mesh in lods)
        {
            mesh.Mirror(axis);
        }
    }

    public void ClampEdgesto1()
    {
        foreach (var mesh in lods)
        {
            mesh.ClampEdgesto1();
        }
    }

    public void Weld(float distanceThreshold, float normalThreshold)
    {
        foreach (var mesh in lods)
        {
            mesh.Weld(distanceThreshold, normalThreshold);
        }
    }

    public static MeshDataWithLOD Combine(List<MeshDataWithLOD> meshes, List<VoxelMeshData> meshScratchBuffer, int lodCount)
    {
        // Level i of the result merges level i of every input, so each input needs at least
        // lodCount levels. The scratch list is cleared and refilled for each level, so whatever it
        // held before is lost.
        var results = new VoxelMeshData[lodCount];
        for (int i = 0; i < results.Length; ++i)
        {
            meshScratchBuffer.Clear();
            for (int j = 0; j < meshes.Count; ++j)
            {
                meshScratchBuffer.Add(meshes[j].lods[i]);
            }
            results[i] = VoxelMeshData.Combine(meshScratchBuffer);
        }

        return new MeshDataWithLOD(results);
    }

    public Mesh ToUnityMesh(int lod)
    {
        return lods[lod].ToUnityMesh();
    }

    public void SetName(string name)
    {
        foreach (var mesh in lods)
        {
            mesh.name = name;
        }
    }
}
