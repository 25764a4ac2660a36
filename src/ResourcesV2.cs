/*
 * Registry of Unity assets keyed by their path under a "/ResourcesV2/" folder, without extension,
 * grouped by type. Registration files each asset under its runtime type and every base type below
 * System.Object, creating typed collections on demand through reflection, so LoadAll<T> with a
 * base type also finds derived assets. Lookups match by path prefix.
 */
using System.Collections.Generic;
using System;
using RENMETIX;

public static class ResourcesV2
{
    public abstract class ResourceCollection
    {
        public abstract void RegisterResource(string resourcePath, UnityEngine.Object resource);
        public abstract void DrawEditor(RENMETIX.EditorGUI gui);
    }
    public class ResourceCollection<T> : ResourceCollection where T : UnityEngine.Object
    {
        /// <summary>
        /// Reused by every LoadAll call; ToArray copies it, so returned arrays are not affected by
        /// later calls.
        /// </summary>
        List<T> tempList = new List<T>();
        Dictionary<string, T> resources = new Dictionary<string, T>();
        
        public override void RegisterResource(string resourcePath, UnityEngine.Object resource)
        {
            // Registering the same path again replaces the earlier asset.
            resources[resourcePath] = resource as T;
        }

        public override void DrawEditor(EditorGUI gui)
        {
            gui.TreeNode(typeof(T).Name + ":",  () =>
            {
                foreach (var path in resources.Keys)
                {
                    gui.Text(path);
                }
            });
        }

        public T[] LoadAll(string path)
        {
            tempList.Clear();
            foreach (var kv in resources)
            {
                // Plain prefix test: "Beamz" matches "Beamz/Indus/..." and also "BeamzOld/...".
                // Result order follows dictionary enumeration.
                if (kv.Key.StartsWith(path))
                {
                    tempList.Add(kv.Value);
                }
            }
            return tempList.ToArray();
        }
    }

    static bool isInitialized = false;

    static Dictionary<Type, ResourceCollection> resourceCollections = new Dictionary<Type, ResourceCollection>();
    
    public static void Initialize()
    {
        if (isInitialized) return;
    }

    public static void DrawEditor(EditorGUI gui)
    {
        gui.TreeNode("ResourcesV2",  () =>
        {
            foreach (var designCollection in resourceCollections.Values)
            {
                designCollection.DrawEditor(gui);
            }
        });
    }
    
    public static T[] LoadAll<T>(string path) where T : UnityEngine.Object
    {
        Initialize();

        if (resourceCollections.TryGetValue(typeof(T), out var collection))
        {
            // The cast holds because a collection stored under typeof(T) was built with
            // MakeGenericType of that same type.
            return ((ResourceCollection<T>)collection).LoadAll(path);
        }
        
        // Unregistered types give an empty array, never null.
        return Array.Empty<T>();
    }
    
    /// fullAssetPath = "Assets/FoundryAssets/ResourcesV2/Beamz/Indus/Beamz_LOD_0.msh"
    public static void TryRegisterResource(string fullAssetPath, UnityEngine.Object resource)
    {
        // Example: "Assets/FoundryAssets/ResourcesV2/Beamz/Indus/Beamz_LOD_0.msh" starts after the
        // last "/ResourcesV2/" and ends at the last '.', giving "Beamz/Indus/Beamz_LOD_0".
        var resourcesIndex = fullAssetPath.LastIndexOf("/ResourcesV2/");

        // Check if "/ResourcesV2/" is found
        if (resourcesIndex < 0) return;
        
        var extensionIndex = fullAssetPath.LastIndexOf('.');
        if (extensionIndex < 0) extensionIndex = fullAssetPath.Length;
        
        // Extract the path after "/ResourcesV2/" and before the extension
        var startIndex = resourcesIndex + "/ResourcesV2/".Length;
        var endIndex = extensionIndex;
        var resourcePath = fullAssetPath.Substring(startIndex, endIndex - startIndex);

        var type = resource.GetType();
        // A Texture2D is filed under Texture2D, Texture and UnityEngine.Object, stopping before
        // System.Object.
        while (type != null && type != typeof(object))
        {
            if (!resourceCollections.TryGetValue(type, out var collection))
            {
                var collectionType = typeof(ResourceCollection<>).MakeGenericType(type);
                collection = (ResourceCollection)Activator.CreateInstance(collectionType);
                resourceCollections[type] = collection;
            }

            collection.RegisterResource(resourcePath, resource);
            type = type.BaseType;
        }
    }

    /// <summary>
    /// Assets inside a "/_DO_NOT_EXPORT/" folder are excluded even when they sit under ResourcesV2.
    /// </summary>
    public static bool IsAssetInResourcesFolder(string assetPath)
    {
        return assetPath.Contains("/ResourcesV2/") && !assetPath.Contains("/_DO_NOT_EXPORT/");
    }
}
