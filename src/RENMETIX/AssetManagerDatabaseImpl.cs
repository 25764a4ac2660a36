/*
 * Maps asset paths to loaded assets, with one dictionary per asset type, for path-based lookups.
 * AssetManager fills it from bundle database entries through registerAsset. That method files each
 * asset under its runtime type and every base type, so a lookup by any ancestor type finds it.
 * Collections are created lazily by reflection on the first registration or lookup. A lookup for
 * an unregistered path returns null, with no fallback loader.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RENMETIX
{
    [NoStrip]
    internal class AssetManagerDatabaseImpl : IAssetManagerDatabase
    {
        [NoStrip]
        public UnityEngine.Object LoadAssetAtPath(string path, Type assetType)
        {
            // The passed type only selects which per-type collection is searched; the collection's
            // own lookup ignores it.
            return getOrCreateCollection(assetType).LoadAssetAtPath(path, assetType);
        }

        [NoStrip]
        public T LoadAssetAtPath<T>(string path) where T : UnityEngine.Object
        {
            return getOrCreateCollection<T>().LoadAssetAtPath(path);
        }

        private AssetCollection<T> getOrCreateCollection<T>() where T : UnityEngine.Object
        {
            return (AssetCollection<T>)getOrCreateCollection(typeof(T));
        }

        private IAssetCollection getOrCreateCollection(Type assetType)
        {
            if (assetCollections.TryGetValue(assetType, out var collection) == false)
            {
                // Builds the closed generic collection for a runtime Type. The generic overload
                // casts the result back, which holds because both overloads key the dictionary by
                // the same Type.
                collection = (IAssetCollection)Activator.CreateInstance(typeof(AssetCollection<>).MakeGenericType(assetType));
                assetCollections[assetType] = collection;
            }
            return collection;

        }

        internal void registerAsset(string path, UnityEngine.Object asset)
        {
            Type type = asset.GetType();
            // Walks from the concrete type up through its bases, stopping before System.Object.
            // For example, a GameObject is filed under GameObject and UnityEngine.Object, so the
            // cast to T in each collection succeeds.
            do
            {
                var assetCollection = getOrCreateCollection(type);
                assetCollection.registerAsset(path, asset);
                type = type.BaseType;
            }
            while (type != typeof(object));
        }

        private Dictionary<Type, IAssetCollection> assetCollections = new Dictionary<Type, IAssetCollection>();

        private sealed class AssetCollection<T> : IAssetCollection where T : UnityEngine.Object
        {
            /// <summary>
            /// Our bookkeeping where each path is mapped to the asset that can be loaded.
            /// </summary>
            private Dictionary<string, T> assetsById = new Dictionary<string, T>();

            private List<T> matchingDatabase = new List<T>();

            // Asset loading
            [NoStrip]
            public UnityEngine.Object LoadAssetAtPath(string path, Type assetType)
            {
                if (assetsById.TryGetValue(path, out var asset))
                {
                    return asset;
                }
                return null;
            }

            [NoStrip]
            public T LoadAssetAtPath(string path)
            {
                if (assetsById.TryGetValue(path, out var asset))
                {
                    return asset;
                }
                return default;
            }

            public void registerAsset(string path, UnityEngine.Object asset)
            {
                // Registering the same path twice for one type keeps only the last asset.
                assetsById[path] = (T)asset;
            }
        }

        private interface IAssetCollection
        {
            UnityEngine.Object LoadAssetAtPath(string path, Type assetType);
            void registerAsset(string path, UnityEngine.Object asset);
        }
    }
}
