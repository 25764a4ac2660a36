/*
 * Builds blocky terrain meshes, one Unity Mesh per terrain type, from a chunk's byte grid of
 * terrain type ids. For each cell in the requested range whose id matches a wanted type, the
 * private mesh writes a quad into that type's MeshBuilder. A quad is written for each of the
 * cell's six sides that lies on the chunk edge or faces a cell of a different id. The public
 * overloads clear the pooled builders, allocate writable mesh data, and mesh either a world-space
 * box spanning chunks or one chunk section. They then apply the data and copy each builder's
 * bounds onto the meshes. TerrainSimpleMeshingSystem owns one mesher and forwards to it.
 */
using System.Collections.Generic;
using RENMETIX;
using C3.Profiling;
using UnityEngine;
using UnityEngine.Rendering;
using static RENMETIX.Profiling.ProfilerMarker;
using static RENMETIX.SystemManager;

// Meshes terrain by emitting a face for each side of a cell that borders a different cell.
internal sealed class TerrainSimpleMesher
{
    /// <summary>
    /// Interleaved layout matching the Vertex field order: float3 position, float3 normal and
    /// float2 uv; the two must change together.
    /// </summary>
    private static readonly VertexAttributeDescriptor[] VERTEX_BUFFER_LAYOUT =
    {
        new VertexAttributeDescriptor(VertexAttribute.Position),
        new VertexAttributeDescriptor(VertexAttribute.Normal),
        new VertexAttributeDescriptor(VertexAttribute.TexCoord0, dimension: 2),
    };

    /// <summary>
    /// Profiler markers timing the whole build, the cell loop, and the copy into mesh data.
    /// </summary>
    private static class Markers
    {
        public static readonly ProfilerMarker buildMeshes = new ProfilerMarker(nameof(buildMeshes));
        public static readonly ProfilerMarker meshBuilder = new ProfilerMarker(nameof(meshBuilder));
        public static readonly ProfilerMarker fillMeshData = new ProfilerMarker(nameof(fillMeshData));
    }

    // Vertex data for 1 face of a cube
    public struct Vertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Vector2 uv;
    }

    /// <summary>
    /// Grown to match the number of meshes and reused across calls; builder i always collects the
    /// cells of terrainTypes[i].
    /// </summary>
    private List<MeshBuilder<Vertex>> meshBuilders = new List<MeshBuilder<Vertex>>();
    /// <summary>
    /// Reassigned on every build and disposed either by ApplyAndDisposeWritableMeshData or by the
    /// empty-chunk early return.
    /// </summary>
    private Mesh.MeshDataArray meshDataArray;
    /// <summary>
    /// Keeps each builder's descriptor from fillMeshData so its bounds can be assigned after the
    /// apply.
    /// </summary>
    private List<SubMeshDescriptor> meshDescriptors = new List<SubMeshDescriptor>();

    // terrainTypeId: The terrainTypeId of the current cell to mesh
    // cell:          cell.id, use this to look up terrain terrainTypeId of neighboring cells
    // terrain:       chunk.terrain
    // x,y,z:         cell.cubePos        (can be combined into one int)
    // meshBuilder:   Mesh data with vertices that belong to the same mesh
    unsafe void mesh(int terrainTypeId, int cell, byte* terrain, int x, int y, int z, MeshBuilder<Vertex> meshBuilder, int chunkWorldX, int chunkWorldZ)
    {
        // Set when any quad is emitted, so fully enclosed cells don't grow the bounds.
        bool anyFace = false;
        // Mesh left face
        if (x == 0 || terrain[cell - 1] != terrainTypeId)
        {
            // The cell index steps by 1 per x, 32 per z and 1024 per y, so a chunk is 32×32 cells
            // per layer and 256 layers tall. The x == 0 test short-circuits before the -1 lookup,
            // so chunk borders always get a face.
            var ll = meshBuilder.addVertex(new Vertex { position = new Vector3(x + chunkWorldX    , y    , z + chunkWorldZ    ), normal = Vector3.left, uv = new Vector2(0, 0) });
            var rl = meshBuilder.addVertex(new Vertex { position = new Vector3(x + chunkWorldX    , y    , z + chunkWorldZ + 1), normal = Vector3.left, uv = new Vector2(1, 0) });
            var lu = meshBuilder.addVertex(new Vertex { position = new Vector3(x + chunkWorldX    , y + 1, z + chunkWorldZ    ), normal = Vector3.left, uv = new Vector2(0, 1) });
            var ru = meshBuilder.addVertex(new Vertex { position = new Vector3(x + chunkWorldX    , y + 1, z + chunkWorldZ + 1), normal = Vector3.left, uv = new Vector2(1, 1) });
            // triangulate takes four corners, and the argument order sets the winding. Opposite
            // faces on an axis pass them swapped as (rl, ll, ru, lu), so their windings are
            // reversed to match their opposite normals.
            meshBuilder.triangulate(ll, rl, lu, ru);
            anyFace = true;
        }

        // Mesh right face
        if (x == 31 || terrain[cell + 1] != terrainTypeId)
        {
            // The right face lies on the x + 1 plane and uses the left face's corners shifted by
            // one cell.
            var ll = meshBuilder.addVertex(new Vertex { position = new Vector3(x + chunkWorldX + 1, y    , z + chunkWorldZ    ), normal = Vector3.right, uv = new Vector2(0, 0) });
            var rl = meshBuilder.addVertex(new Vertex { position = new Vector3(x + chunkWorldX + 1, y    , z + chunkWorldZ + 1), normal = Vector3.right, uv = new Vector2(1, 0) });
            var lu = meshBuilder.addVertex(new Vertex { position = new Vector3(x + chunkWorldX + 1, y + 1, z + chunkWorldZ    ), normal = Vector3.right, uv = new Vector2(0, 1) });
            var ru = meshBuilder.addVertex(new Vertex { position = new Vector3(x + chunkWorldX + 1, y + 1, z + chunkWorldZ + 1), normal = Vector3.right, uv = new Vector2(1, 1) });
            meshBuilder.triangulate(rl, ll, ru, lu);
            anyFace = true;
        }

        // Mesh back face
        if (z == 0 || terrain[cell - 32] != terrainTypeId)
        {
            // The back face lies on the z plane with the -z normal; its neighbour is 32 cells back
            // in the index.
            var ll = meshBuilder.addVertex(new Vertex { position = new Vector3(x + chunkWorldX    , y    , z + chunkWorldZ), normal = Vector3.back, uv = new Vector2(0, 0) });
            var rl = meshBuilder.addVertex(new Vertex { position = new Vector3(x + chunkWorldX + 1, y    , z + chunkWorldZ), normal = Vector3.back, uv = new Vector2(1, 0) });
            var lu = meshBuilder.addVertex(new Vertex { position = new Vector3(x + chunkWorldX    , y + 1, z + chunkWorldZ), normal = Vector3.back, uv = new Vector2(0, 1) });
            var ru = meshBuilder.addVertex(new Vertex { position = new Vector3(x + chunkWorldX + 1, y + 1, z + chunkWorldZ), normal = Vector3.back, uv = new Vector2(1, 1) });
            meshBuilder.triangulate(rl, ll, ru, lu);
            anyFace = true;
        }

        // Mesh front face
        if (z == 31 || terrain[cell + 32] != terrainTypeId)
        {
            var ll = meshBuilder.addVertex(new Vertex { position = new Vector3(x + chunkWorldX    , y    , z + chunkWorldZ + 1), normal = Vector3.forward, uv = new Vector2(0, 0) });
            var rl = meshBuilder.addVertex(new Vertex { position = new Vector3(x + chunkWorldX + 1, y    , z + chunkWorldZ + 1), normal = Vector3.forward, uv = new Vector2(1, 0) });
            var lu = meshBuilder.addVertex(new Vertex { position = new Vector3(x + chunkWorldX    , y + 1, z + chunkWorldZ + 1), normal = Vector3.forward, uv = new Vector2(0, 1) });
            var ru = meshBuilder.addVertex(new Vertex { position = new Vector3(x + chunkWorldX + 1, y + 1, z + chunkWorldZ + 1), normal = Vector3.forward, uv = new Vector2(1, 1) });
            meshBuilder.triangulate(ll, rl, lu, ru);
            anyFace = true;
        }

        // Mesh bottom face
        if (y == 0 || terrain[cell - 1024] != terrainTypeId)
        {
            // Every quad maps uv 0..1 across one cell, so textures repeat once per cell on every
            // face.
            var ll = meshBuilder.addVertex(new Vertex { position = new Vector3(x + chunkWorldX    , y    , z + chunkWorldZ    ), normal = Vector3.down, uv = new Vector2(0, 0) });
            var rl = meshBuilder.addVertex(new Vertex { position = new Vector3(x + chunkWorldX + 1, y    , z + chunkWorldZ    ), normal = Vector3.down, uv = new Vector2(1, 0) });
            var lu = meshBuilder.addVertex(new Vertex { position = new Vector3(x + chunkWorldX    , y    , z + chunkWorldZ + 1), normal = Vector3.down, uv = new Vector2(0, 1) });
            var ru = meshBuilder.addVertex(new Vertex { position = new Vector3(x + chunkWorldX + 1, y    , z + chunkWorldZ + 1), normal = Vector3.down, uv = new Vector2(1, 1) });
            meshBuilder.triangulate(ll, rl, lu, ru);
            anyFace = true;
        }

        // Mesh top face
        if (y == 255 || terrain[cell + 1024] != terrainTypeId)
        {
            var ll = meshBuilder.addVertex(new Vertex { position = new Vector3(x + chunkWorldX    , y + 1, z + chunkWorldZ    ), normal = Vector3.up, uv = new Vector2(0, 0) });
            var rl = meshBuilder.addVertex(new Vertex { position = new Vector3(x + chunkWorldX + 1, y + 1, z + chunkWorldZ    ), normal = Vector3.up, uv = new Vector2(1, 0) });
            var lu = meshBuilder.addVertex(new Vertex { position = new Vector3(x + chunkWorldX    , y + 1, z + chunkWorldZ + 1), normal = Vector3.up, uv = new Vector2(0, 1) });
            var ru = meshBuilder.addVertex(new Vertex { position = new Vector3(x + chunkWorldX + 1, y + 1, z + chunkWorldZ + 1), normal = Vector3.up, uv = new Vector2(1, 1) });
            meshBuilder.triangulate(rl, ll, ru, lu);
            anyFace = true;
        }

        if (anyFace)
        {
            // Bounds cover the whole unit cube of the cell in world space. For example, cell
            // (3,10,5) in a chunk at world x=64, z=32 adds (67,10,37) to (68,11,38).
            meshBuilder.expandBounds(new Vector3(x + chunkWorldX    , y    , z + chunkWorldZ));
            meshBuilder.expandBounds(new Vector3(x + chunkWorldX + 1, y + 1, z + chunkWorldZ + 1));
        }
    }

    // Mesh the edited section of the terrain
    public unsafe void mesh(Vector3Int minWorldCellPos, Vector3Int maxWorldCellPos, Mesh[] meshes, byte[] terrainTypes)
    {
        // meshes[i] is built from the cells equal to terrainTypes[i], so terrainTypes needs at
        // least meshes.Length entries. Every mesh is cleared and rebuilt only from cells inside
        // the box.
        using var _t1 = Markers.buildMeshes.Auto();
        // Generate 1 mesh for each terrain type
        while (meshBuilders.Count < meshes.Length)
        {
            // Builders are created with index validation, bound recalculation and user
            // notification turned off; bounds are assigned explicitly after the apply.
            meshBuilders.Add(new MeshBuilder<Vertex>(VERTEX_BUFFER_LAYOUT, MeshUpdateFlags.DontValidateIndices | MeshUpdateFlags.DontResetBoneBounds | MeshUpdateFlags.DontNotifyMeshUsers | MeshUpdateFlags.DontRecalculateBounds));
        }

        // Clear the mesh builders
        foreach (var meshBuilder in meshBuilders)
        {
            // All pooled builders are cleared, including any beyond meshes.Length left from an
            // earlier, larger call.
            meshBuilder.clear();
        }

        // Allocates one writable mesh-data slot per output mesh; ApplyAndDisposeWritableMeshData
        // below releases them.
        meshDataArray = Mesh.AllocateWritableMeshData(meshes.Length);

        // Reset the bounds
        for (var iMesh = 0; iMesh < meshes.Length; ++iMesh)
        {
            meshes[iMesh].Clear();
        }

        // Mesh all affected chunk sections in this chunk
        {
            using var _ = Markers.meshBuilder.Auto();

            // ChunkIterator yields each chunk the box touches. It gives sectionMin/Max in
            // chunk-local cells and chunkWorldMin as the chunk's world origin.
            foreach (var chunkSection in new ChunkIterator(minWorldCellPos, maxWorldCellPos))
            {
                var terrain = ChunkManager.chunkManager_getTerrainPtr(chunkSection.chunkId);
                // A null terrain pointer means the chunk has no data; it is skipped and
                // contributes no faces.
                if ((byte*)0 == terrain)
                {
                    // Empty chunk pos, we don't need to mesh anything.
                    continue;
                }

                // The loop order y, z, x follows the index layout, in which x varies fastest.
                for (int y = chunkSection.sectionMin.y; y <= chunkSection.sectionMax.y; y++)
                {
                    for (int z = chunkSection.sectionMin.z; z <= chunkSection.sectionMax.z; z++)
                    {
                        for (int x = chunkSection.sectionMin.x; x <= chunkSection.sectionMax.x; x++)
                        {
                            var cellIt = ChunkIterator.XYZToCell(x, y, z);
                            var cellTerrainTypeId = terrain[cellIt];

                            // A cell is meshed into every mesh whose type equals its id. Cells of
                            // unlisted types produce no geometry but still count as different
                            // neighbours, so faces are emitted against them.
                            for (var iMesh = 0; iMesh < meshes.Length; ++iMesh)
                            {
                                if (cellTerrainTypeId != terrainTypes[iMesh])
                                    continue;
                                mesh(cellTerrainTypeId, cellIt, terrain, x, y, z, meshBuilders[iMesh], chunkSection.chunkWorldMin.x, chunkSection.chunkWorldMin.z);
                            }
                        }
                    }
                }
            }
        }

        {
            using var _ = Markers.fillMeshData.Auto();
            meshDescriptors.Clear();
            for (int iMesh = 0; iMesh < meshes.Length; ++iMesh)
            {
                // Each builder writes its vertices and indices into its slot and returns a
                // descriptor whose bounds are kept for later.
                meshDescriptors.Add(meshBuilders[iMesh].fillMeshData(meshDataArray[iMesh]));
            }

            // Applies all slots at once and disposes meshDataArray; the descriptors collected
            // above remain usable afterwards.
            Mesh.ApplyAndDisposeWritableMeshData(meshDataArray, meshes);

            for (int iMesh = 0; iMesh < meshes.Length; ++iMesh)
            {
                // Bounds come from the descriptors, since the builder flags include
                // DontRecalculateBounds.
                meshes[iMesh].bounds = meshDescriptors[iMesh].bounds;
            }
        }
    }

    // chunkSection: The chunk and region of chunk that must be rebuilr
    // meshes: The terrain mesh for each terrain type
    // terrainTypes: [0, n], with n=16, terrain types.
    public unsafe void mesh(ChunkSection chunkSection, Mesh[] meshes, byte[] terrainTypes)
    {
        // Runs the same pipeline as the box overload, but for a single chunk section and without a
        // ChunkIterator.
        using var _t1 = Markers.buildMeshes.Auto();
        // Generate 1 mesh for each terrain type
        while (meshBuilders.Count < meshes.Length)
        {
            meshBuilders.Add(new MeshBuilder<Vertex>(VERTEX_BUFFER_LAYOUT, MeshUpdateFlags.DontValidateIndices | MeshUpdateFlags.DontResetBoneBounds | MeshUpdateFlags.DontNotifyMeshUsers | MeshUpdateFlags.DontRecalculateBounds));
        }

        // Clear the mesh builders
        foreach (var meshBuilder in meshBuilders)
        {
            meshBuilder.clear();
        }

        meshDataArray = Mesh.AllocateWritableMeshData(meshes.Length);

        // Reset the bounds
        for (var iMesh = 0; iMesh < meshes.Length; ++iMesh)
        {
            meshes[iMesh].Clear();
        }

        // Mesh all affected chunk sections in this chunk
        {
            using var _ = Markers.meshBuilder.Auto();
            var terrain = ChunkManager.chunkManager_getTerrainPtr(chunkSection.chunkId);
            if ((byte*)0 == terrain)
            {
                // Empty chunk pos, we don't need to mesh anything.
                meshDataArray.Dispose();
                // The meshes were already cleared, so this return leaves them empty; the unused
                // mesh data is disposed just before it.
                return;
            }

            for (int y = chunkSection.sectionMin.y; y <= chunkSection.sectionMax.y; y++)
            {
                for (int z = chunkSection.sectionMin.z; z <= chunkSection.sectionMax.z; z++)
                {
                    for (int x = chunkSection.sectionMin.x; x <= chunkSection.sectionMax.x; x++)
                    {
                        // Section coordinates are chunk-local, as the 0 and 31 edge tests in the
                        // cell mesher require.
                        var cellIt = ChunkIterator.XYZToCell(x, y, z);
                        var cellTerrainTypeId = terrain[cellIt];

                        for (var iMesh = 0; iMesh < meshes.Length; ++iMesh)
                        {
                            if (cellTerrainTypeId != terrainTypes[iMesh])
                                continue;
                            mesh(cellTerrainTypeId, cellIt, terrain, x, y, z, meshBuilders[iMesh], chunkSection.chunkWorldMin.x, chunkSection.chunkWorldMin.z);
                        }
                    }
                }
            }
        }

        {
            using var _ = Markers.fillMeshData.Auto();
            meshDescriptors.Clear();
            for (int iMesh = 0; iMesh < meshes.Length; ++iMesh)
            {
                meshDescriptors.Add(meshBuilders[iMesh].fillMeshData(meshDataArray[iMesh]));
            }

            Mesh.ApplyAndDisposeWritableMeshData(meshDataArray, meshes);

            for (int iMesh = 0; iMesh < meshes.Length; ++iMesh)
            {
                meshes[iMesh].bounds = meshDescriptors[iMesh].bounds;
            }
        }
    }
}

/// <summary>
/// System wrapper that creates its mesher when added to the world, so mesh must not be called
/// before OnAddedToWorld.
/// </summary>
public sealed class TerrainSimpleMeshingSystem : RENMETIX.SystemManager.System
{
    private TerrainSimpleMesher mesher;

    public override void OnAddedToWorld()
    {
        mesher = new TerrainSimpleMesher();
    }

    public void mesh(Vector3Int minWorldCellPos, Vector3Int maxWorldCellPos, Mesh[] meshes, byte[] terrainTypes)
    {
        // Both overloads share one mesher, whose builders and meshDataArray field are reused on
        // each call, so calls must not overlap.
        mesher.mesh(minWorldCellPos, maxWorldCellPos, meshes, terrainTypes);
    }

    // chunkSection: The chunk and region of chunk that must be rebuilr
    // meshes: The terrain mesh for each terrain type
    // terrainTypes: [0, n], with n=16, terrain types.
    public void mesh(ChunkSection chunkSection, Mesh[] meshes, byte[] terrainTypes)
    {
        mesher.mesh(chunkSection, meshes, terrainTypes);
    }
}
