/*
 * Runs after prefab warmup to move instancing-capable meshes onto the VisualSM rendering path. It
 * sorts the prefab's MeshRenderers by how many of their material shaders support Foundry
 * instancing: all, some or none. If any renderer qualifies and the prefab's BuildableObjectGO
 * yields a VisualSM, the state machine is stored on the template and the fully capable renderers,
 * their LOD entries and optionally their MeshFilters are destroyed. Then PolyFew components and
 * renderer-free helper children are removed. List fields act as scratch buffers reused on every
 * call.
 */
using System;
using System.Collections.Generic;
using BrainFailProductions.PolyFew;
using UnityEngine;
using RENMETIX;
using ComputeRendering;

public sealed class VisualSMProcessor : AssetProcessor
{
    public override void OnWarmupPrefabPostProcess(BuildableObjectTemplate template, GameObject warmedUpPrefab)
    {
        BuildableObjectGO bgo = warmedUpPrefab.GetComponent<BuildableObjectGO>();
        if (bgo == null)
        {
            // The error is only logged; processing continues.
            Debug.LogError("Prefab for template " + template.identifier + " is missing a BuildableGameObject component.", template);
        }

        // The lists are fields reused across prefabs, so leftovers from the previous prefab are
        // cleared first.
        meshRenderers.Clear();
        meshRenderersThatSupportInstancing.Clear();
        meshRenderersWithMixedInstancingSupport.Clear();

        // Passing true includes inactive children.
        warmedUpPrefab.GetComponentsInChildren(true, meshRenderers);
        foreach (MeshRenderer mr in meshRenderers)
        {
            Material[] materials = mr.sharedMaterials;
            int supportedCount = 0;

            // Renderers with disableBatching, or with a component found by the type name
            // ProBuilderMesh, land in neither list, so they are never removed.
            if (mr.TryGetComponent(out ComputeRendering_RenderSettings renderSettings) && renderSettings.disableBatching)
            {
                continue;
            }

            if (mr.GetComponent("ProBuilderMesh") != null)
            {
                continue;
            }

            foreach (var material in materials)
            {
                // An empty material slot counts as supported. Example: slots {null, supported
                // shader, unsupported shader} give 2 of 3, so the renderer is mixed.
                if (material == null)
                {
                    supportedCount++;
                }
                else if (PrototypeTemplate.DoesShaderSupportFoundryInstancing(material.shader))
                {
                    supportedCount++;
                }
            }

            // A renderer with no material slots gives 0 == 0 and counts as fully supported.
            if (supportedCount == materials.Length)
            {
                meshRenderersThatSupportInstancing.Add(mr);
            }
            else if (supportedCount > 0)
            {
                meshRenderersWithMixedInstancingSupport.Add(mr);
            }
        }

        // Can't do any processing without any instancing compatible mesh renderers.
        if (meshRenderersThatSupportInstancing.Count == 0 && meshRenderersWithMixedInstancingSupport.Count == 0)
        {
            // This return also skips the PolyFew and helper-object cleanup below.
            return;
        }

        // Check if prefab has any state machines.
        VisualSM sm = bgo.setupVisualSM(warmedUpPrefab);
        // A null result leaves the template without a VisualSM and keeps all renderers.
        if (sm != null)
        {
            // Mixed renderers are not removed; they keep their own MeshRenderer and only produce a
            // warning.
            foreach (MeshRenderer mr in meshRenderersWithMixedInstancingSupport)
            {
                Debug.LogWarning(warmedUpPrefab.name + " has mesh " + mr.name + " with some materials that support batching and some that do not. This will cause batching to be disabled.");
            }

            // Checks the prefab asset on disk, not the warmed-up copy, and only logs.
            if (template.prefabOnDisk.transform.localPosition != Vector3.zero)
            {
                Debug.LogError("Prefab " + template.prefabOnDisk.name + " needs it's position to be set to (0,0,0) to work with the visual state system.", template.prefabOnDisk);
            }

            template.visualSM = sm;
            RemoveRenderingComponentsFromPrefab(warmedUpPrefab, meshRenderersThatSupportInstancing, sm.destroyMeshFilters);
        }

        polyFews.Clear();
        // This overload without includeInactive only finds components on active objects.
        warmedUpPrefab.GetComponentsInChildren(polyFews);
        foreach (PolyFew polyFew in polyFews)
        {
            GameObject.Destroy(polyFew);
        }

        DestroyTransformsThatStartWith(warmedUpPrefab.transform, "(POLY FEW)");
        DestroyTransformsThatStartWith(warmedUpPrefab.transform, "(LOD GEN)");
    }

    void DestroyTransformsThatStartWith(Transform transform, string prefix)
    {
        // A matching object is destroyed only when no active MeshRenderer is below it, and its
        // children are not searched further; Destroy is deferred, so renderers destroyed earlier
        // in this warmup still count here.
        if (transform.name.StartsWith(prefix))
        {
            if (transform.GetComponentsInChildren<MeshRenderer>().Length == 0)
            {
                GameObject.Destroy(transform.gameObject);
            }
        }
        else
        {
            for (int i = 0; i < transform.childCount; ++i)
            {
                Transform child = transform.GetChild(i);
                DestroyTransformsThatStartWith(child, prefix);
            }
        }
    }

    void RemoveRenderingComponentsFromPrefab(GameObject prefab, List<MeshRenderer> meshRenderers, bool destroyMeshFilters)
    {
        // Remove renderers from lod groups.
        lodGroups.Clear();
        prefab.GetComponentsInChildren(true, lodGroups);
        // Declared once for all groups and only ever cleared: after one group keeps a renderer,
        // every later group is updated with SetLODs instead of being destroyed.
        bool destroyLodGroupComponent = true; // Destrol lod groups when all renderers are removed.
        List<Renderer> tmpRendererList = new List<Renderer>();
        foreach (LODGroup lodGroup in lodGroups)
        {
            LOD[] lods = lodGroup.GetLODs();
            for (int i = 0; i < lods.Length; i++)
            {
                tmpRendererList.Clear();
                LOD lod = lods[i];

                // Null entries are dropped, and any Renderer not in the removal list, including
                // non-mesh renderers, is kept.
                foreach (Renderer renderer in lod.renderers)
                {
                    if (renderer == null)
                    {
                        continue;
                    }

                    // If this is a mesh renderer, check if it should be removed.
                    if (renderer is MeshRenderer meshRenderer)
                    {
                        if (meshRenderers.Contains(meshRenderer))
                        {
                            continue;
                        }
                    }

                    // Renderer should not be removed.
                    tmpRendererList.Add(renderer);
                }

                if (tmpRendererList.Count > 0)
                {
                    // If there is ANY lod left, dont destroy lod group.
                    destroyLodGroupComponent = false;
                }

                // Apply new list.
                lod.renderers = tmpRendererList.ToArray();
                // LOD is a struct, so the edited copy has to be written back into the array before
                // SetLODs.
                lods[i] = lod;
            }

            if (!destroyLodGroupComponent)
            {
                lodGroup.SetLODs(lods);
            }
            else
            {
                GameObject.Destroy(lodGroup);
            }
        }

        foreach (var mr in meshRenderers)
        {
            // MeshFilters go too only when the state machine asks for it through
            // destroyMeshFilters.
            if (destroyMeshFilters && mr.TryGetComponent(out MeshFilter mf))
            {
                GameObject.Destroy(mf);
            }
            GameObject.Destroy(mr);
        }
    }

    // Remove PolyFew objects, since they require mesh renderer components.
    List<PolyFew> polyFews = new List<PolyFew>();
    List<LODGroup> lodGroups = new List<LODGroup>();
    List<MeshRenderer> meshRenderers = new List<MeshRenderer>(), meshRenderersThatSupportInstancing = new List<MeshRenderer>(), meshRenderersWithMixedInstancingSupport = new List<MeshRenderer>();
}
