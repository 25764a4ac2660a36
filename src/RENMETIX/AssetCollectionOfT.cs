using System;
using System.Collections.Generic;
using UnityEngine;

namespace RENMETIX
{
    /// <summary>
    /// Provides runtime access to a collection of assets with a specific type.
    /// </summary>
    internal sealed class AssetCollection<T> : AssetCollection where T : UnityEngine.Object, AssetManager.IAsset
    {
        /// <summary>
        /// Returns all assets by id.
        /// </summary>
        public Dictionary<ulong, T> getAssets() => assets;

        /// <summary>
        /// Registers an asset by the id provided by calling <see cref="AssetManager.IAsset.initId"/>
        /// </summary>
        /// <param name="asset">Asset to register, which must be of type <typeparamref name="T"/></param>
        /// <param name="enableAssetOverwriting">Override existing assets with a duplicate id.</param>
        public override void registerAsset(UnityEngine.Object asset, bool enableAssetOverwriting)
        {
            // The cast throws if a caller routes an asset of another type here; AssetManager picks
            // the collection by the asset's runtime type.
            T assetImpl = (T)asset;
            ulong id = assetImpl.initId();
            T existingAsset;
            // A duplicate id is only logged; the later asset still replaces the earlier one below,
            // so the last bundle registered wins either way.
            if (enableAssetOverwriting == false && assets.TryGetValue(id, out existingAsset) == true)
            {
                Debug.LogError($"Duplicate {typeof(T).Name} with id '{id}' detected: asset1={assetImpl.name}, asset2={existingAsset.name}");
            }

            // With overwriting enabled, a duplicate id silently replaces the earlier asset.
            assets[id] = assetImpl;
        }

        /// <summary>
        /// This is used during the validation stage of the warmup step to find all assets the specific type.
        /// </summary>
        /// <param name="requestedType">The type to fetch. (Example: Template)</param>
        /// <param name="requestedAssets">The assets of that type.</param>
        public override void getAllAssetsOfTypeSlow<RequestedType>(List<RequestedType> requestedAssets)
        {
            // Every collection is asked during a slow search, so collections whose type cannot be
            // cast to the requested type add nothing.
            if (typeof(RequestedType).IsAssignableFrom(typeof(T)) == false)
            {
                return;
            }

            foreach (var kvp in assets)
            {
                // The double cast goes through UnityEngine.Object because the compiler cannot
                // prove T converts to RequestedType; the check above makes it succeed at runtime.
                var item = (RequestedType)((UnityEngine.Object)kvp.Value);
                requestedAssets.Add(item);
            }
        }

        /// <summary>
        /// Draws all registered assets of this type.
        /// </summary>
        public override void drawEditor(EditorGUI gui)
        {
            // Each asset row shows its hashed id followed by the object itself.
            gui.TreeNode(typeof(T).Name, delegate ()
            {
                foreach (KeyValuePair<ulong, T> kvp in assets)
                {
                    using (var ah = gui.AutoHorizontal())
                    {
                        gui.Text($"{kvp.Key}:");
                        gui.Object($"{kvp.Value}", kvp.Value);
                    }
                }
            });
        }

        /// <summary>
        /// Reverse of registerAsset, removes all references.
        /// </summary>
        public override void cleanup()
        {
            // Only drops references held here; the objects stay owned by their asset bundles.
            assets.Clear();
        }

        private Dictionary<ulong, T> assets = new Dictionary<ulong, T>();
    }
}
