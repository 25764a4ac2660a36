/*
 * Creates and destroys power-line objects keyed by entity id. Registration asks native code to
 * fill a shared buffer with up to 512 points. Only on a nonzero result does it instantiate the
 * prefab at the anchor, initialise it from that buffer and store it. The buffer exists from
 * OnAddedToWorld until OnRemovedFromWorld, so registration must happen between those two calls.
 * The editor panel shows counts, can bake line meshes to total their vertices and triangle
 * indices, and toggles renderers and colliders on every current line.
 */
using System.Collections.Generic;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;
using UnityEngine;


public class PowerLineStreamingSystem : RENMETIX.SystemManager.System
{
    private const int MAX_POWERLINE_RENDER_POINTS = 512;

    private Dictionary<ulong, PowerLineGO> powerLines = new Dictionary<ulong, PowerLineGO>();
    private bool hasMeshStats;
    private int meshVertexCount;
    private int meshTriangleCount;
    /// <summary>
    /// One persistent buffer is reused by every registration, so it holds only the points from the
    /// most recent query.
    /// </summary>
    private NativeArray<Vector3> powerlineRenderPointQueryArray;
    private bool areRenderersEnabled = true;
    private bool isCollisionEnabled = true;

    public override void OnAddedToWorld()
    {
        powerlineRenderPointQueryArray = new NativeArray<Vector3>(MAX_POWERLINE_RENDER_POINTS, Allocator.Persistent);
    }

    public override void OnRemovedFromWorld()
    {
        powerlineRenderPointQueryArray.Dispose();
    }

    public unsafe void RegisterPowerLine(ulong entityId, v3i relatedEntityAnchor, int renderPointCount)
    {
        int numPowerlineRenderPoints = 0;
        byte result = (byte)StreamingSystem.buildingManager_populatePowerlineRenderPoints(entityId, powerlineRenderPointQueryArray.GetUnsafePtr(), powerlineRenderPointQueryArray.Length, ref numPowerlineRenderPoints);

        // A zero result creates nothing and leaves the map unchanged.
        if (result == 0) return;

        PowerLineGO powerLine = UnityEngine.Object.Instantiate(ResourceDB.powerLine, null, true).GetComponent<PowerLineGO>();
        powerLine.transform.position = relatedEntityAnchor.ToUnityV3();
        // The point count is clamped to the fetched count and the buffer length so init never reads
        // past the points actually fetched.
        powerLine.init(powerlineRenderPointQueryArray, Mathf.Min(renderPointCount, Mathf.Min(numPowerlineRenderPoints, powerlineRenderPointQueryArray.Length)), entityId);
        powerLines[entityId] = powerLine;
    }

    public void UnregisterPowerLine(ulong entityId)
    {
        PowerLineGO powerLine;
        // An unknown id returns without doing anything.
        if (!powerLines.TryGetValue(entityId, out powerLine)) return;

        UnityEngine.Object.Destroy(powerLine.gameObject);
        powerLines.Remove(entityId);
    }

    public override void DrawEditor(RENMETIX.EditorGUI gui)
    {
        gui.Text($"Power Lines: {powerLines.Count}");

        if (gui.Button("GatherMeshStats"))
        {
            // One scratch mesh is cleared and rebaked for each line. The totals add to the
            // existing counts on each press rather than starting from zero.
            Mesh mesh = new Mesh();
            foreach (PowerLineGO powerLine in powerLines.Values)
            {
                mesh.Clear();
                powerLine.lineRenderer.BakeMesh(mesh, true);
                meshVertexCount += mesh.vertexCount;
                // Adds the length of the triangle index array.
                meshTriangleCount += mesh.triangles.Length;
            }
            hasMeshStats = true;
        }

        if (hasMeshStats)
        {
            gui.Text($"Mesh Vertex Count: {meshVertexCount}");
            gui.Text($"Mesh Triangle Count: {meshTriangleCount}");
        }

        // The flag is applied only when the checkbox reports a change, and then to every line
        // currently in the map.
        if (gui.Checkbox("Renderers: ", ref areRenderersEnabled))
        {
            foreach (PowerLineGO powerLine in powerLines.Values)
            {
                powerLine.lineRenderer.enabled = areRenderersEnabled;
            }
        }

        if (gui.Checkbox("Collision: ", ref isCollisionEnabled))
        {
            foreach (PowerLineGO powerLine in powerLines.Values)
            {
                powerLine.meshCollider_powerLine.enabled = isCollisionEnabled;
            }
        }
    }
}
