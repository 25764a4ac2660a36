/*
 * Serves Resources-style loads from assets registered out of asset bundles, and falls back to
 * UnityEngine.Resources.Load when a path is unknown. Each type gets its own path dictionary,
 * created lazily by reflection. registerResource files an object under its runtime type and each
 * base type, so both Load<Object> and a load by the concrete type see it. Keys come from
 * AssetManager, which cuts everything through "/Resources/" and also the extension. So
 * "Assets/Mods/Resources/Icons/gear.png" is stored as "Icons/gear", the path form Resources.Load
 * expects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RENMETIX
{
    internal class AssetManagerResourcesImpl : IAssetManagerResources
    {
        public UnityEngine.Object Load(string path, Type resourceType)
        {
            return getOrCreateCollection(resourceType).Load(path, resourceType);
        }

        public T Load<T>(string path) where T : UnityEngine.Object
        {
            return getOrCreateCollection<T>().Load(path);
        }

        private ResourceCollection<T> getOrCreateCollection<T>() where T : UnityEngine.Object
        {
            return (ResourceCollection<T>)getOrCreateCollection(typeof(T));
        }

        private IResourceCollection getOrCreateCollection(Type resourceType)
        {
            if (resourceCollections.TryGetValue(resourceType, out var collection) == false)
            {
                // Generic and non-generic loads share this one collection per Type; the generic
                // overload depends on the entry being a ResourceCollection of that same type.
                collection = (IResourceCollection)Activator.CreateInstance(typeof(ResourceCollection<>).MakeGenericType(resourceType));
                resourceCollections[resourceType] = collection;
            }
            return collection;
        }

        internal void registerResource(string path, UnityEngine.Object resource)
        {
            Type type = resource.GetType();
            // The do-while registers the concrete type first and then each base type; the walk
            // ends before System.Object.
            do
            {
                var resourceCollection = getOrCreateCollection(type);
                resourceCollection.registerResource(path, resource);
                type = type.BaseType;
            }
            while (type != typeof(object));
        }

        public void drawEditor(EditorGUI gui)
        {
            gui.TreeNode("Resources", delegate ()
            {
                foreach (var kvp in resourceCollections)
                {
                    kvp.Value.drawEditor(gui);
                }
            });
        }

        private Dictionary<Type, IResourceCollection> resourceCollections = new Dictionary<Type, IResourceCollection>();

        public interface IResourceCollection
        {
            UnityEngine.Object Load(string path, Type resourceType);
            void registerResource(string path, UnityEngine.Object resource);
            void drawEditor(EditorGUI gui);
        }

        private sealed class ResourceCollection<T> : IResourceCollection where T : UnityEngine.Object
        {
            private Dictionary<string, T> resourcesById = new Dictionary<string, T>();
            private List<T> matchingResources = new List<T>();

            public UnityEngine.Object Load(string path, Type resourceType)
            {
                if (resourcesById.TryGetValue(path, out var resource))
                {
                    return resource;
                }
                // Registered entries take priority over built-in resources at the same path; only
                // misses reach Unity's own loader.
                return UnityEngine.Resources.Load(path, resourceType);
            }

            public T Load(string path)
            {
                if (resourcesById.TryGetValue(path, out var resource))
                {
                    return resource;
                }
                return UnityEngine.Resources.Load<T>(path);
            }

            public void registerResource(string path, UnityEngine.Object resource)
            {
                // Re-registering a path replaces the earlier object for this type.
                resourcesById[path] = (T)resource;
            }

            public void drawEditor(EditorGUI gui)
            {
                // Labels each type's node with its entry count, for example "Texture2D(3)" for
                // three registered textures.
                gui.TreeNode($"{typeof(T).Name}({resourcesById.Count})", delegate ()
                {
                    foreach (var kvp in resourcesById)
                    {
                        using (var ah = gui.AutoHorizontal())
                        {
                            gui.Text("id=" + kvp.Key);
                            gui.Object(kvp.Value);
                        }
                    }
                });
            }
        }
    }
}
