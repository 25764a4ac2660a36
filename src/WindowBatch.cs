/*
 * Draws one mesh with one material for many window planes, using a VisibilityBatch for culling.
 * Draw calls arrive in lists keyed by WindowPlaneId; updating an id frees its old visibility
 * handles, allocates a bounding sphere per new call and stores the new list, while removal frees
 * and forgets them. Render draws only the items the VisibilityBatch reports as visible.
 * WindowBatchDef only bundles an id, a material and a mesh.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using RENMETIX;

public class WindowBatchDef
{
    public ushort batchId;
    public Material material;
    public Mesh mesh;
}

class WindowBatch
{
    public WindowBatch(Material material, Mesh mesh, VisibilityBatchSystem visibilityBatchSystem)
    {
        this.material = material;
        this.mesh = mesh;
        this.name = mesh.name + "." + material.name;
        this.visibilityBatch = new VisibilityBatch<WindowPlaneDrawCall>("WindowPlanes: " + name, visibilityBatchSystem);

        // The local bounds corners are kept so each draw call's culling sphere can be derived from
        // its own matrix.
        Vector3 meshExtents = mesh.bounds.extents;
        Vector3 meshCenter = mesh.bounds.center;
        localMeshP0 = meshCenter - meshExtents;
        localMeshP1 = meshCenter + meshExtents;
    }

    public void UpdateWindowPlaneDrawCalls(WindowPlaneId windowPlaneId, List<WindowPlaneDrawCall> newWindowPlaneDrawCalls, out List<WindowPlaneDrawCall> previousWindowPlaneDrawCalls)
    {
        // The previous list, or null when the id is new, is handed back through the out parameter
        // after its handles are freed.
        if (windowPlaneDrawCallLists.TryGetValue(windowPlaneId, out previousWindowPlaneDrawCalls))
        {
            foreach (var wpdc in previousWindowPlaneDrawCalls)
            {
                visibilityBatch.Free(wpdc.visibilityBatchHandle);
            }
        }

        for (int i = 0; i < newWindowPlaneDrawCalls.Count; ++i)
        {
            WindowPlaneDrawCall newWindowPlaneDrawCall = newWindowPlaneDrawCalls[i];

            Vector3 nonAaqPos = newWindowPlaneDrawCall.rootMatrix.MultiplyPoint(localMeshP0);
            Vector3 nonAaqPos1 = newWindowPlaneDrawCall.rootMatrix.MultiplyPoint(localMeshP1);
            // The sphere spans the two transformed corners: radius is half their distance, center
            // their midpoint. Example: a unit cube centered at the origin under identity gives
            // corners at ±0.5, radius sqrt(3)/2 ≈ 0.87 and center at the origin.
            float cullingRadius = (nonAaqPos1 - nonAaqPos).magnitude * 0.5f;
            Vector3 aggregrateNonAqPos = (nonAaqPos1 + nonAaqPos) * 0.5f;  

            newWindowPlaneDrawCall.visibilityBatchHandle = visibilityBatch.Allocate(aggregrateNonAqPos, cullingRadius, newWindowPlaneDrawCall);
            // Written back so the stored list carries each new handle, which is later used to free
            // it.
            newWindowPlaneDrawCalls[i] = newWindowPlaneDrawCall;
        }

        // The caller's list object itself is stored, so it belongs to this batch from here on.
        windowPlaneDrawCallLists[windowPlaneId] = newWindowPlaneDrawCalls;
    }

    public void RemoveWindowPlaneDrawCalls(WindowPlaneId windowPlaneId, out List<WindowPlaneDrawCall> previousWindowPlaneDrawCalls)
    {
        // Frees every handle stored for the id, then forgets the id; the list is returned to the
        // caller.
        windowPlaneDrawCallLists.TryGetValue(windowPlaneId, out previousWindowPlaneDrawCalls);
        foreach (var wpdc in previousWindowPlaneDrawCalls)
        {
            visibilityBatch.Free(wpdc.visibilityBatchHandle);
        }
        windowPlaneDrawCallLists.Remove(windowPlaneId);
    }

    public void Render(Transform globalProbeAnchor)
    {
        var visibleItems = visibilityBatch.VisibleItems;
        for (int i = 0; i < visibleItems.Length; ++i)
        {
            WindowPlaneDrawCall drawCall = visibleItems[i];
            // Submesh 0 on layer 0 for all cameras, no property block, no shadow casting, shadows
            // received, and light probes sampled at globalProbeAnchor.
            Graphics.DrawMesh(mesh, drawCall.rootMatrix, material, 0, null, 0, null, ShadowCastingMode.Off, true, globalProbeAnchor);
        }
    }

    public void DrawEditor(EditorGUI gui)
    {
        gui.Object("Mesh " + mesh.name, mesh);
        gui.Object("Material " + material.name + ":", material);
        gui.TreeNode(string.Format("Draw Call Lists: {0}", windowPlaneDrawCallLists.Count), delegate
                                          {
                                              foreach (var kvp in windowPlaneDrawCallLists)
                                              {
                                                  // Prints both id parts back to back with no
                                                  // separator, followed by that id's draw call count.
                                                  gui.Text(string.Format("{0}{1} (count={2})", kvp.Key.idPart0, kvp.Key.idPart1, kvp.Value.Count));
                                              }
                                          });
    }

    public override string ToString()
    {
        return name;
    }

    /// <summary>
    /// Counts calls across all window planes, visible or not.
    /// </summary>
    public int GetDrawCallCount()
    {
        int count = 0;
        foreach (var kvp in windowPlaneDrawCallLists)
        {
            count += kvp.Value.Count;
        }

        return count;
    }

    Vector3 localMeshP0, localMeshP1;
    string name;
    Material material;
    Mesh mesh;
    VisibilityBatch<WindowPlaneDrawCall> visibilityBatch;
    Dictionary<WindowPlaneId, List<WindowPlaneDrawCall>> windowPlaneDrawCallLists = new Dictionary<WindowPlaneId, List<WindowPlaneDrawCall>>();
}
