/*
 * Declares the GPU vertex formats for three chunk meshes: the main render mesh, the position-only
 * shadow mesh and the trim mesh. Each struct fixes its byte layout with explicit offsets and
 * publishes a matching VERTEX_BUFFER_LAYOUT array. The attribute order and component counts in
 * that array must line up with the offsets, or mesh uploads read the wrong bytes.
 */
using System.Runtime.InteropServices;

using Unity.Mathematics;

using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.Rendering;

using RENMETIX;
using C3.Profiling;

/// <summary>
/// Vertex layout used to render a chunk.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
public struct ChunkRenderVertex
{
    /// <summary>
    /// The offsets pack the fields back to back: position at 0, normal at 12 and uv at 24, which
    /// gives a 40-byte vertex.
    /// </summary>
    [FieldOffset(0)]
    private Vector3 position;

    [FieldOffset(4 * 3)]
    private Vector3 normal;

    [FieldOffset(4 * 3 * 2)]
    private Vector4 uv;

    public static VertexAttributeDescriptor[] VERTEX_BUFFER_LAYOUT = new VertexAttributeDescriptor[]
    {
        new VertexAttributeDescriptor(VertexAttribute.Position, VertexAttributeFormat.Float32, 3),
        new VertexAttributeDescriptor(VertexAttribute.Normal, VertexAttributeFormat.Float32, 3),
        new VertexAttributeDescriptor(VertexAttribute.TexCoord0, VertexAttributeFormat.Float32, 4)
    };
}

/// <summary>
/// Vertex layout used to render a chunk's shadow.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
public struct ChunkShadowVertex
{
    [FieldOffset(0)]
    private Vector3 position;

    public static VertexAttributeDescriptor[] VERTEX_BUFFER_LAYOUT = new VertexAttributeDescriptor[]
    {
        new VertexAttributeDescriptor(VertexAttribute.Position, VertexAttributeFormat.Float32, 3)
    };
}

/// <summary>
/// Vertex layout used to render a chunk's trim mesh.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
public struct ChunkTrimVertex
{
    [FieldOffset(0)]
    private Vector3 position;

    [FieldOffset(4 * 3)]
    private Vector3 normal;

    [FieldOffset(4 * 3 * 2)]
    private Vector4 uv;

    // Trim thickness end points. Used for the trim mask.
    [FieldOffset(4 * 3 * 3 + 4 * 1)]
    private Vector4 uv2;

    /// <summary>
    /// uv3 starts at 56, right after uv2 at 40, so the trim vertex is 68 bytes with no gaps.
    /// </summary>
    [FieldOffset(4 * 3 * 2 + 4 * 4 * 2)]
    private Vector3 uv3;

    /// <summary>
    /// Five float streams in field order, with 3, 3, 4, 4 and 3 components.
    /// </summary>
    public static VertexAttributeDescriptor[] VERTEX_BUFFER_LAYOUT = new VertexAttributeDescriptor[]
    {
        new VertexAttributeDescriptor(VertexAttribute.Position, VertexAttributeFormat.Float32, 3),
        new VertexAttributeDescriptor(VertexAttribute.Normal, VertexAttributeFormat.Float32, 3),
        new VertexAttributeDescriptor(VertexAttribute.TexCoord0, VertexAttributeFormat.Float32, 4),
        new VertexAttributeDescriptor(VertexAttribute.TexCoord1, VertexAttributeFormat.Float32, 4),
        new VertexAttributeDescriptor(VertexAttribute.TexCoord2, VertexAttributeFormat.Float32, 3)
    };
}
