/*
 * Draws the prefabs named in a MeshBatchingTuning asset on each late update, using their original
 * meshes, the batched meshes, or both, so the two results can be compared. The draw list is
 * rebuilt only when the spacing or the prefab array changes. A rebuild registers every
 * MeshRenderer's mesh with MeshBatchingSystem and records one DrawInfo per material. Batched
 * drawing calls getMesh, which merges queued meshes on first use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MeshBatchingTestSystem : RENMETIX.SystemManager.System
{
    private MeshBatchingSystem meshBatching;
    private List<MeshRenderer> gatheredMeshRenderers;
    private List<DrawInfo> drawInfos;
    private MeshBatchingTuning tuning;

    private GameObject[] prefabs;
    private float spacing;

    [EventHandler]
    private void handle(OnLateUpdate ignored)
    {
        setupDrawInfos();

        if (tuning.drawOriginalMeshes)
        {
            drawOriginalMeshes();
        }

        if (tuning.drawBatchedMeshes)
        {
            drawBatchedMeshes();
        }
    }

    private void drawOriginalMeshes()
    {
        foreach (var drawInfo in drawInfos)
        {
            // Material i is drawn with submesh i of the original mesh.
            Graphics.DrawMesh(drawInfo.originalMesh, drawInfo.matrix,drawInfo.material, layer: 0, camera: null, submeshIndex: drawInfo.originalSubMeshIdx);
        }
    }

    private void drawBatchedMeshes()
    {
        foreach (var drawInfo in drawInfos)
        {
            var batchedMesh = drawInfo.meshBatchingInfo.batch.getMesh();
            // The original submesh index is mapped through the batch entries to that submesh's
            // index inside the merged mesh.
            Graphics.DrawMesh(batchedMesh, drawInfo.matrix, drawInfo.material, layer: 0, camera: null, submeshIndex: drawInfo.meshBatchingInfo.subMeshEntries[drawInfo.originalSubMeshIdx].subMeshIdx);
        }
    }

    private void setupDrawInfos()
    {
        if (!doDrawCallsNeedToBeRebuilt())
            return;
        
        spacing = tuning.spacing;
        
        drawInfos.Clear();
        // A snapshot of the tuning array that doDrawCallsNeedToBeRebuilt compares against on later
        // frames.
        prefabs = new GameObject[tuning.prefabs.Length];
        for (var i = 0; i < tuning.prefabs.Length; ++i)
        {
            var prefab = tuning.prefabs[i];
            if (prefab != null)
            {
                // Centres the row of prefabs on the origin along X; for example, 3 prefabs with
                // spacing 10 are placed at x = -10, 0 and 10. Null slots keep their place in the
                // row.
                var matrix = Matrix4x4.Translate(new Vector3(-tuning.spacing * (tuning.prefabs.Length - 1) / 2.0f + i * tuning.spacing,0,0));
                setupPrefabDrawCalls(prefab, matrix);    
            }
            prefabs[i] = prefab;
        }
    }

    private void setupPrefabDrawCalls(GameObject prefab, Matrix4x4 prefabMatrix)
    {
        gatheredMeshRenderers.Clear();
        prefab.GetComponentsInChildren<MeshRenderer>(gatheredMeshRenderers);

        foreach (var meshRenderer in gatheredMeshRenderers)
        {
            setupRendererDrawCalls(meshRenderer, prefabMatrix);
        }
    }

    private void setupRendererDrawCalls(MeshRenderer meshRenderer, Matrix4x4 prefabMatrix)
    {
        var materials = meshRenderer.sharedMaterials;
        var mesh = meshRenderer.GetComponent<MeshFilter>().sharedMesh;
        var meshBatchInfo = meshBatching.registerMesh(mesh);

        // The prefab's row offset is applied after the renderer's own transform.
        var matrix = prefabMatrix * meshRenderer.transform.localToWorldMatrix;
        
        for (int i = 0; i < materials.Length; ++i)
        {
            drawInfos.Add(new DrawInfo()
            {
                meshBatchingInfo = meshBatchInfo,
                material = materials[i],
                originalMesh = mesh,
                originalSubMeshIdx = i,
                matrix = matrix,
            });
        }
    }

    /// <summary>
    /// Returns true on the first call, when the snapshot is null, when the spacing differs, or when
    /// the array length or any slot reference differs from the snapshot.
    /// </summary>
    private bool doDrawCallsNeedToBeRebuilt()
    {
        if (this.spacing != tuning.spacing)
        {
            return true;
        }

        if (prefabs != null)
        {
            if (prefabs.Length == tuning.prefabs.Length)
            {
                for (var i = 0; i < tuning.prefabs.Length; ++i)
                {
                    if (prefabs[i] != tuning.prefabs[i])
                    {
                        return true;
                    }
                }
            }
            else
            {
                return true;
            }
        }
        else
        {
            return true;
        }

        return false;
    }
}
