/*
 * Debug aid that checks once per late update whether the local player stands over a gap in the
 * terrain collision. It casts two downward rays 1 cm apart horizontally. If the first misses
 * terrain but the second hits, the player is judged to be over a hole, and ReportHole logs the
 * chunk's collision mesh plus an error line. After the first report, hasReportedHole stops all
 * further checks for the system's lifetime.
 */
using UnityEngine;
using System.Text;
using static RENMETIX.Profiling.ProfilerMarker;
using static RENMETIX.SystemManager;

public sealed class TerrainHoleDetectionSystem : RENMETIX.SystemManager.System
{
    // If false, report when the player is above a hole.
    private bool hasReportedHole = false;
    /// <summary>
    /// Shared scratch buffer for every RaycastNonAlloc call; only the returned hit counts are read,
    /// never its contents.
    /// </summary>
    RaycastHit[] raycastHits = new RaycastHit[20];

    [EventHandler]
    void handle(OnLateUpdate _)
    {
        RenderCharacter renderCharacter = GameRoot.getClientRenderCharacter();
        
        if(renderCharacter == null)
            return;

        if(hasReportedHole)
            return;

        Vector3 playerPos = renderCharacter.transform.position;

        int terrainMask = GlobalStaticCache.s_LayerMask_Terrain;
        // Both rays start 0.1 above the player position, so ground right at the feet is still hit;
        // they reach 256 units on the terrain layer only.
        bool thereIsTerrainUnderneath = Physics.RaycastNonAlloc(new Ray(playerPos + new Vector3(0, 0.1f, 0), Vector3.down), raycastHits, 256.0f, terrainMask) > 0;
        bool thereIsTerrainUnderneath2 = Physics.RaycastNonAlloc(new Ray(playerPos + new Vector3(0.01f, 0.1f, 0.01f), Vector3.down), raycastHits, 256.0f, terrainMask) > 0;
        if(!thereIsTerrainUnderneath && thereIsTerrainUnderneath2)
        {
                ReportHole(playerPos);
                hasReportedHole = true;
        }
    }

    void ReportHole(Vector3 pos)
    {
        int terrainMask = GlobalStaticCache.s_LayerMask_Terrain;
        // Upward ray from the position; the log only records whether it hit anything.
        int terrainAboveCount = Physics.RaycastNonAlloc(new Ray(pos, Vector3.up), raycastHits, 256.0f, terrainMask);

        // The int casts truncate toward zero before the chunk lookup.
        ChunkManager.getChunkCoordsFromWorldCoords((int)pos.x, (int)pos.z, out int chunkX, out int chunkZ);
        ulong chunkId = ChunkManager.calculateChunkIdx(chunkX, chunkZ);
        RenderChunk chunk = ChunkManager.tryGetRenderChunk(chunkId);
        var hasRenderChunk = chunk != null;
        if (hasRenderChunk)
        {
            var mesh = chunk.meshCollider.sharedMesh;
            if (mesh == null)
            {
                Debug.Log("No collision mesh");
            }
            else
            {
                Debug.Log($"bounds={mesh.bounds}");
                // Report all vertices and the indices of the collision mesh
                StringBuilder sb = new StringBuilder();
                foreach (var vertex in mesh.vertices)
                {
                    sb.Append($"{vertex}\n");
                }

                var isFirstElementInRow = true;
                // The submesh 0 indices go into the same log entry as one comma-separated line,
                // after the vertex list with one vertex per line.
                foreach (var item in mesh.GetIndices(submesh: 0))
                {
                    if (isFirstElementInRow)
                    {
                        sb.Append($"{item}");
                        isFirstElementInRow = false;
                    }
                    else
                    {
                        sb.Append($", {item}");
                    }
                }

                Debug.Log($"{sb}");
            }
        }
        Debug.LogError($"Found hole: pos={pos}, chunkId={chunkId}, isThereTerrainAbove={terrainAboveCount > 0}, hasRenderChunk={hasRenderChunk}");
    }
}
