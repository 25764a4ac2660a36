/*
 * Removes mergeable window parts from buildable-object prefabs during warmup and records, per
 * template, what is needed to draw them later as merged batches. For each window, OnWarmupPrefab
 * finds or creates a WindowBatchDef shared by every window with the same mesh and material, and
 * adds one MergeableWindowData. It then strips the window's rendering from the prefab. Batch
 * definitions accumulate across every warmed-up prefab. Both batch definitions and per-template
 * arrays are read back through the two public getters.
 */
using System.Collections.Generic;
using RENMETIX;
using UnityEngine;

public class WindowMergingProcessor : AssetProcessor
{
    /// <summary>
    /// Scratch lists cleared at the start of each warmup call; the result is copied out with
    /// ToArray, so reusing them does not change stored arrays.
    /// </summary>
    private List<MergeableWindowData> mergeableWindowData = new List<MergeableWindowData>();
    private List<MergeableWindow> mergeableWindows = new List<MergeableWindow>();
    private Dictionary<BuildableObjectTemplate, MergeableWindowData[]> templateToWindowData = new Dictionary<BuildableObjectTemplate, MergeableWindowData[]>();
    
    /// <summary>
    /// This class only adds entries, numbering them 0, 1, 2 and so on, so Count is the next free
    /// batch id.
    /// </summary>
    private Dictionary<ushort, WindowBatchDef> windowBatchDefs = new Dictionary<ushort, WindowBatchDef>();
    private List<Component> childComponents = new List<Component>();

    /// <summary>
    /// Placeholders lose only their MergeableWindow components, including on inactive children;
    /// their MeshFilter and MeshRenderer stay in place.
    /// </summary>
    public override void OnWarmupPlaceholderPrefab(BuildableObjectTemplate bot, GameObject warmedUpPlaceholderPrefab)
    {
        mergeableWindows.Clear();
        warmedUpPlaceholderPrefab.GetComponentsInChildren(true, mergeableWindows);

        foreach (MergeableWindow mergeableWindow in mergeableWindows)
        {
            Object.Destroy(mergeableWindow);
        }
    }
    
    public override void OnWarmupPrefab(BuildableObjectTemplate bot, GameObject warmedUpPrefab)
    {
        mergeableWindows.Clear();
        mergeableWindowData.Clear();
        warmedUpPrefab.GetComponentsInChildren(true, mergeableWindows);

        // Templates without windows get no entry, so TryGetMergeableWindowData returns false for
        // them.
        if (mergeableWindows.Count == 0)
            return;

        foreach (MergeableWindow mergeableWindow in mergeableWindows)
        {
            MeshFilter meshFilter = mergeableWindow.GetComponent<MeshFilter>();
            MeshRenderer meshRenderer = mergeableWindow.GetComponent<MeshRenderer>();

            Mesh mesh = mergeableWindow.GetComponent<MeshFilter>().sharedMesh;
            Material material = mergeableWindow.GetComponent<MeshRenderer>().sharedMaterial;

            // Example: with batches 0 and 1 defined, a window whose mesh and material match
            // neither becomes batch 2, while one matching batch 1's pair reuses id 1.
            ushort batchId = (ushort)windowBatchDefs.Count;
            bool foundBatchDef = false;
            foreach (KeyValuePair<ushort, WindowBatchDef> kvp in windowBatchDefs)
            {
                if (kvp.Value.mesh != mesh || kvp.Value.material != material)
                    continue;

                batchId = kvp.Value.batchId;
                foundBatchDef = true;
                break;
            }

            if (!foundBatchDef)
            {
                windowBatchDefs[batchId] = new WindowBatchDef
                {
                    batchId = batchId,
                    mesh = mesh,
                    material = material,
                };
            }

            // localWindowId is the window's index within this prefab, which WindowPlane later
            // combines with the instance id.
            mergeableWindowData.Add(new MergeableWindowData
            {
                batchId = batchId,
                localWindowId = mergeableWindowData.Count,
                windowSize = mergeableWindow.windowSize,
            });

            // Object.Destroy takes effect at the end of the frame, so components read above stay
            // usable for the rest of this loop.
            if (mergeableWindow.destroyGameObjectAfterMerging)
            {
                Object.Destroy(mergeableWindow.gameObject);
                continue;
            }
            
            Object.Destroy(mergeableWindow);
            Object.Destroy(meshFilter);
            Object.Destroy(meshRenderer);
        }

        templateToWindowData[bot] = mergeableWindowData.ToArray();
    }

    public override void DrawEditor(EditorGUI gui)
    {
        foreach (var kvp in templateToWindowData)
        {
            gui.Object(kvp.Key);
        }
    }

    public bool TryGetMergeableWindowData(BuildableObjectTemplate bot, out MergeableWindowData[] mergeableWindowData)
    {
        return templateToWindowData.TryGetValue(bot, out mergeableWindowData);
    }

    public Dictionary<ushort, WindowBatchDef> GetWindowBatchDefs()
    {
        return windowBatchDefs;
    }
}
