/*
 * Methods edit the arrays in place: positions and normals share one index, and triangles holds
 * index triples into them. Weld and Combine build new arrays, so indices taken before them no
 * longer match; the other transforms only rewrite values. Duplicate gives separate arrays to
 * transform, and ToUnityMesh copies the result into a new Unity mesh.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plain triangle mesh data (positions, normals, indices) that the voxel mesher transforms and
/// merges before handing it to the native mesher or turning it into a Unity mesh.
/// </summary>
public class VoxelMeshData
{
    /// <summary>
    /// Mirror uses the axis as the Vector3 component index, so X, Y and Z must stay 0, 1 and 2.
    /// </summary>
    public enum MirrorAxis { X, Y, Z }

    public string name;
    public Vector3[] vertices;
    public Vector3[] normals;
    public int[] triangles;

    /// <summary>
    /// Empty arrays rather than null let every transform, Duplicate and Combine run on a fresh
    /// instance; name stays null.
    /// </summary>
    public VoxelMeshData()
    {
        vertices = new Vector3[0];
        normals = new Vector3[0];
        triangles = new int[0];
    }

    public VoxelMeshData(Mesh mesh)
    {
        name = mesh.name;
        vertices = mesh.vertices;
        normals = mesh.normals;
        triangles = mesh.triangles;
    }

    public VoxelMeshData Duplicate()
    {
        // Clone copies each array, and Vector3 and int are values, so transforming the duplicate
        // never reaches this instance.
        return new VoxelMeshData
        {
            name = name,
            vertices = (Vector3[])vertices.Clone(),
            normals = (Vector3[])normals.Clone(),
            triangles = (int[])triangles.Clone(),
        };
    }

    public void Offset(Vector3 offset)
    {
        for (int i = 0; i < vertices.Length; i++)
        {
            vertices[i] += offset;
        }
    }

    public void Scale(Vector3 scale)
    {
        for (int i = 0; i < vertices.Length; i++)
        {
            vertices[i] = Vector3.Scale(vertices[i], scale);
        }
    }

    /// <summary>
    /// Normals are read at each vertex index, so normals must be at least as long as vertices.
    /// </summary>
    public void Rotate(Quaternion rotation)
    {
        for (int i = 0; i < vertices.Length; i++)
        {
            vertices[i] = rotation * vertices[i];
            normals[i] = rotation * normals[i];
        }
    }

    /// <summary>
    /// Mirrors positions and normals on the axis and reverses the winding of each triangle, so
    /// the faces still point outwards.
    /// </summary>
    public void Mirror(MirrorAxis axis)
    {
        int a = (int)axis;
        for (int i = 0; i < vertices.Length; i++)
        {
            var v = vertices[i];
            v[a] = -v[a];
            vertices[i] = v;
            var n = normals[i];
            n[a] = -n[a];
            normals[i] = n;
        }
        // Mirroring flips handedness, so swapping the last two indices restores the winding: (0,
        // 1, 2) becomes (0, 2, 1); indices past the last full triple are left alone.
        for (int i = 0; i + 2 < triangles.Length; i += 3)
        {
            (triangles[i + 1], triangles[i + 2]) = (triangles[i + 2], triangles[i + 1]);
        }
    }

    /// <summary>
    /// Clamps every position into the unit cube from 0 to 1.
    /// </summary>
    public void ClampEdgesto1()
    {
        for (int i = 0; i < vertices.Length; i++)
        {
            var v = vertices[i];
            vertices[i] = new Vector3(Mathf.Clamp01(v.x), Mathf.Clamp01(v.y), Mathf.Clamp01(v.z));
        }
    }

    /// <summary>
    /// Merges vertices that lie within distanceThreshold of each other and whose normals differ
    /// by no more than normalThreshold, and drops the triangles that collapse.
    /// </summary>
    public void Weld(float distanceThreshold, float normalThreshold)
    {
        var newVertices = new List<Vector3>(vertices.Length);
        var newNormals = new List<Vector3>(normals.Length);
        var remap = new int[vertices.Length];
        for (int i = 0; i < vertices.Length; i++)
        {
            remap[i] = -1;
            // Each vertex joins the first kept vertex that matches, not an original one; with
            // distance 0.01 and equal normals, x positions 0, 0.008 and 0.016 give two vertices,
            // since 0.016 is 0.016 from the kept 0.
            for (int j = 0; j < newVertices.Count; j++)
            {
                // Squared lengths avoid a square root; the normal test measures the vector
                // difference, so unit normals at right angles differ by about 1.414.
                if ((newVertices[j] - vertices[i]).sqrMagnitude <= distanceThreshold * distanceThreshold &&
                    (newNormals[j] - normals[i]).sqrMagnitude <= normalThreshold * normalThreshold)
                {
                    remap[i] = j;
                    break;
                }
            }
            if (remap[i] < 0)
            {
                remap[i] = newVertices.Count;
                newVertices.Add(vertices[i]);
                newNormals.Add(normals[i]);
            }
        }

        var newTriangles = new List<int>(triangles.Length);
        for (int i = 0; i + 2 < triangles.Length; i += 3)
        {
            int t0 = remap[triangles[i]], t1 = remap[triangles[i + 1]], t2 = remap[triangles[i + 2]];
            // A triangle with two corners welded together has no area and is dropped: remapped (0,
            // 1, 1) is skipped.
            if (t0 != t1 && t1 != t2 && t0 != t2)
            {
                newTriangles.Add(t0);
                newTriangles.Add(t1);
                newTriangles.Add(t2);
            }
        }

        vertices = newVertices.ToArray();
        normals = newNormals.ToArray();
        triangles = newTriangles.ToArray();
    }

    public static VoxelMeshData Combine(List<VoxelMeshData> meshes)
    {
        var vertices = new List<Vector3>();
        var normals = new List<Vector3>();
        var triangles = new List<int>();
        foreach (var mesh in meshes)
        {
            // Each mesh's indices are shifted by the vertices already added; after a 4-vertex
            // mesh, the next mesh's index 0 becomes 4. The result has no name.
            int baseIdx = vertices.Count;
            vertices.AddRange(mesh.vertices);
            normals.AddRange(mesh.normals);
            foreach (int t in mesh.triangles)
            {
                triangles.Add(baseIdx + t);
            }
        }
        return new VoxelMeshData { vertices = vertices.ToArray(), normals = normals.ToArray(), triangles = triangles.ToArray() };
    }

    public Mesh ToUnityMesh()
    {
        var mesh = new Mesh();
        mesh.name = name;
        // Vertices are set before triangles because Unity rejects triangle indices beyond the
        // current vertex count.
        mesh.vertices = vertices;
        mesh.normals = normals;
        mesh.triangles = triangles;
        mesh.RecalculateBounds();
        return mesh;
    }
}
